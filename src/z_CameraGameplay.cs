/*
 * Widens the orthographic size on screens narrower than 16:9, keeping the visible half-width near
 * 10.66.
 */
using UnityEngine;

public class z_CameraGameplay : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{
		int width = Screen.width;
		int height = Screen.height;
		
		
		float aspect = (float)width / height;
		float camSize = 1.777f;
		
		if (camSize / aspect >= 1) {
			// For example, at 4:3 the aspect is 1.333, so the size becomes 1.333 × 6 = 8.
			float camSizeValue = (camSize / aspect) * 6;
			GetComponent<Camera> ().orthographicSize = camSizeValue;
		}
	}
}
