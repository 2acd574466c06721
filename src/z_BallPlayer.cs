/*
 * Drives a launched ball. An impulse sends it flying, and on contact with a ball on the Balls
 * layer it attaches to that ball, then eases toward it and copies its position, rotation and scale
 * each frame. Launch turns on the collider and the active flag, and OnTriggerStay2D needs both.
 * Contact clears them, and from then on Update follows lerpTarget. Electric and rainbow modes swap
 * the visible sphere, the lightning particles and the material. A ball with no target that leaves
 * the camera's bounds resets the manager's combo and returns to the object pool, and OnDisable
 * restores the defaults for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class z_BallPlayer : MonoBehaviour
{
	public int myType;
	public Material[] mats;
	public Renderer rend;
	private CircleCollider2D circle;
	private Rigidbody2D body;
	public Transform lerpTarget;
	public z_Ball lerpTargetBall;
	private LayerMask goalLayer;
	private LayerMask protectionLayer;
	private Transform sphere;
	private ParticleSystem lightning;
	private bool active = true;
	public bool electric;
	public bool rainbow;
	public Material rainbowMaterial;
	public z_GameManager gameManager;
	private float limitVertical;
	private float limitHorizontal;
	private SpriteRenderer[] sprs;
	// Use this for initialization
	void Awake ()
	{
		// Cached once so that Update and OnDisable can switch every child sprite together.
		sprs = GetComponentsInChildren<SpriteRenderer>();

		body = GetComponent<Rigidbody2D> ();
		sphere = transform.GetChild (0);
		circle = GetComponent<CircleCollider2D> ();
		// Kept off until Launch, so an idle ball triggers nothing.
		circle.enabled = false;
		rend = transform.GetChild (0).GetComponent<Renderer> ();

		goalLayer = LayerMask.NameToLayer ("Balls");
		protectionLayer = LayerMask.NameToLayer ("Protection");
		lightning = GetComponentInChildren<ParticleSystem>();
		lightning.gameObject.SetActive(false);
		limitVertical = Camera.main.orthographicSize;
		// Half-width of a 16:9 view; an orthographic size of 6 gives about 10.67.
		limitHorizontal = (limitVertical * 16f / 9f);
	}

	void OnTriggerStay2D (Collider2D other)
	{
		if (active && other.gameObject.layer == goalLayer) {
			z_Ball ball = other.GetComponent<z_Ball> ();
			if (ball.activeCollider) {

				bool front;

				// direction points from the hit ball to this one. An angle under 90 degrees to the
				// hit ball's right axis means this ball lies on that side, and that is passed on
				// as front.
				Vector2	direction = transform.position - other.transform.position;
				float angle = Vector2.Angle (direction, other.transform.right);
				if (angle < 90) {
					front = true;
				} else {
					front = false;
				}

				lerpTarget = ball.transform;
				ball.BallCollide (myType, this, front);

				// Stopping and going inactive hands movement over to the follow code in Update,
				// and clearing active also keeps later frames from hitting again.
				body.velocity = Vector2.zero;
				circle.enabled = false;
				active = false;

			}
		} else {
			// Protection only disarms the ball: velocity is kept and lerpTarget stays null, so it
			// flies on until the bounds check in Update pools it.
			if (active && other.gameObject.layer == protectionLayer) {
				circle.enabled = false;
				active = false;
			}
		}
	}

	public void ChangeColor ()
	{
		// MakeRainbow sets myType to -1, so this guard also keeps mats from being indexed with a
		// negative value.
		if (!rainbow && myType > -1) {
			if (rend == null) {
				rend = transform.GetChild (0).GetComponent<Renderer> ();
			}
			rend.sharedMaterial = mats [myType];
		}
	}

	public void Launch (float force)
	{
		AkSoundEngine.PostEvent ("ballShoot", gameObject);

		circle.enabled = true;
		active = true;
		Vector2 forceVector = force * transform.up;
		body.AddForce (forceVector, ForceMode2D.Impulse);
	}

	public void MakeElectric ()
	{
		electric = true;
		rainbow = false;
		sphere.gameObject.SetActive (false);
		lightning.gameObject.SetActive (true);
		// Stop followed by Play restarts the effect from its beginning.
		lightning.Stop ();
		lightning.Play ();
	}

	public void MakeRainbow ()
	{
		AkSoundEngine.PostEvent ("puGayBall", gameObject);

		myType = -1;
		rainbow = true;
		electric = false;
		sphere.gameObject.SetActive (true);

		lightning.gameObject.SetActive (false);

		Renderer rend = sphere.GetComponent<Renderer> ();
		if (rend != null) {
			rend.sharedMaterial = rainbowMaterial;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (rainbow) {
			sphere.Rotate (0, 0, Time.deltaTime * 180f);
		}

		if (!active && lerpTarget != null) {

			// Follows the target one unit nearer the camera in z, at up to 20 units per second.
			transform.position = Vector3.MoveTowards (transform.position, lerpTarget.position + new Vector3 (0, 0, -1f), 20f * Time.deltaTime);
			sphere.localRotation = Quaternion.Lerp (sphere.localRotation, lerpTarget.GetComponent<z_Ball> ().sphere.localRotation, 20f * Time.deltaTime);
			transform.rotation = Quaternion.Lerp (transform.rotation, lerpTarget.transform.rotation, 20f * Time.deltaTime);
			transform.localScale = Vector3.Lerp (transform.localScale, lerpTarget.localScale, 10f * Time.deltaTime);

			if (lerpTargetBall != null) {
				// Mirrors the target's visibility: this ball hides while the target's
				// activeCollider is off, as it is under a bridge.
				if (!lerpTargetBall.activeCollider) {
					sphere.gameObject.SetActive (false);
					foreach (SpriteRenderer spr in sprs) {
						spr.enabled = false;
					}
				} else {
					sphere.gameObject.SetActive (true);
					foreach (SpriteRenderer spr in sprs) {
						spr.enabled = true;
					}
				}
			}
		
		}


		// Only balls without a target are checked against the view bounds.
		if ((lerpTarget == null) && (transform.position.x > limitHorizontal || transform.position.x < -limitHorizontal || transform.position.y > limitVertical || transform.position.y < -limitVertical)) {
			transform.parent = null;
			gameManager.playerCombo = 0;
			ObjectPool.instance.PoolObject (gameObject);

		}
	}

	IEnumerator Suicide ()
	{
		yield return new WaitForSeconds (0.2f);
		// Expects the target to have at least three children.
		if (lerpTarget != null) {
			for (int i = 0; i < 3; i++) {
				lerpTarget.GetChild (i).gameObject.SetActive(true);
			}
		}
		transform.parent = null;
		ObjectPool.instance.PoolObject (gameObject);
	}

	void OnDisable ()
	{
		// Clears all attachment and mode state so a pooled ball starts plain on its next use.
		transform.localScale = Vector3.one;
		body.velocity = Vector2.zero;
		active = false;
		electric = false;
		circle.enabled = true;
		lerpTarget = null;
		sphere.gameObject.SetActive (true);
		rainbow = false;
		lightning.Stop ();
		lightning.gameObject.SetActive (false);
		foreach (SpriteRenderer spr in sprs) {
			spr.enabled = true;
		}
	}
}
