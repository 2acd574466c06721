using UnityEngine;

public class z_Bridge : MonoBehaviour
{
	public z_BallManager ballManager;
	// Use this for initialization
	void Start ()
	{
		// Set in Start, before z_BridgeScale.Init resumes a frame later and reads manager.
		GetComponentInChildren<z_BridgeScale> ().manager = ballManager;
	}

}
