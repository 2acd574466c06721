/*
 * Reverses z_BridgeEnter: a ball that leaves the bridge gets activeCollider back and its sprites
 * return to the "BallsUp" sorting layer.
 */
using UnityEngine;

public class z_BridgeExit : MonoBehaviour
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

			if (!ball.activeCollider) {
				ball.underBridge = false;
				ball.activeCollider = true;

					foreach (SpriteRenderer spr in ball.sprs) {
						spr.sortingLayerName = "BallsUp";
					}
					ball.zOffsetDown = false;

					// Particle sorting is restored only for powerup 5.
					if (ball.powerupNum == 5) {
					ParticleSystem ps = ball.GetComponentInChildren<ParticleSystem> ();
					if (ps != null) {
						ps.GetComponent<Renderer> ().sortingLayerName = "BallsUp";
					}
				}
			}
		}
	}
}
