/*
 * Marks a ball as under the bridge when it enters, turning off its activeCollider and moving its
 * sprites and particles to the lower "Balls" sorting layer.
 */
using UnityEngine;

public class z_BridgeEnter : MonoBehaviour
{
	private LayerMask msk;
	
	void Awake ()
	{
		msk = LayerMask.NameToLayer ("Balls");
	}
	
	void OnTriggerStay2D (Collider2D other)
	{
		if (other.gameObject.layer == msk) {
			z_Ball ball = other.gameObject.GetComponent<z_Ball> ();

			// Requiring activeCollider makes this run once per crossing, until z_BridgeExit turns
			// it back on.
			if (ball.activeCollider) {

				ball.underBridge = true;
				ball.activeCollider = false;
				foreach (SpriteRenderer spr in ball.sprs) {
					spr.sortingLayerName = "Balls";
				}
				ball.zOffsetDown = true;

				ParticleSystem ps = ball.GetComponentInChildren<ParticleSystem> ();

				if (ps != null) {
					ps.GetComponent<Renderer> ().sortingLayerName = "Balls";
				}
			}
		}
	}
}
