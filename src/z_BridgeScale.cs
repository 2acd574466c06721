/*
 * Swells balls as they cross the bridge, peaking midway. Init finds the path waypoints nearest two
 * child markers and turns them into tween positions, using a temporary pooled ball.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class z_BridgeScale : MonoBehaviour
{
	private LayerMask msk;
	public z_BallManager manager;

	int firstPointId;
	int secondPointId;

	public float maxScale;
	Vector3 maxScaleVec;
	float firstPointPos;
	float middlePointPos;
	float secondPointPos;

	Transform point1;
	Transform point2;

	void Awake ()
	{
		msk = LayerMask.NameToLayer ("Balls");
		maxScaleVec = new Vector3 (maxScale, maxScale, maxScale);

		point1 = transform.GetChild (0);
		point2 = transform.GetChild (1);

		// Init needs the pool and manager, so it is deferred one frame.
		StartCoroutine ("Init");
	}

	/// <summary>
	/// The pooled ball is sent to each waypoint only so its tween position can be read, and then it
	/// is returned to the pool.
	/// </summary>
	IEnumerator Init ()
	{
		yield return null;
		GameObject ball = ObjectPool.instance.GetObjectForType ("Ball3D", true);

		SWS.splineMove splMov = ball.GetComponent<SWS.splineMove> ();

		splMov.pathContainer = manager.swsPath;

		splMov.ChangeSpeed (1f);

		splMov.StartMove ();
		List<Transform> allTrans = new List<Transform> ();
		for (int j = 0; j < manager.cont.transform.childCount; j++) {

			allTrans.Add (manager.cont.transform.GetChild (j));
		}
		Transform[] allTransArray = allTrans.ToArray ();

		firstPointId = GetClosestPoint (allTransArray, point1).GetComponent<z_PointId> ().pointId;
		secondPointId = GetClosestPoint (allTransArray, point2).GetComponent<z_PointId> ().pointId; 

		splMov.GoToWaypoint (firstPointId);
		firstPointPos = splMov.tween.fullPosition;
		splMov.GoToWaypoint (secondPointId);
		secondPointPos = splMov.tween.fullPosition;

		middlePointPos = (firstPointPos + secondPointPos) / 2;

		ObjectPool.instance.PoolObject (ball);

	}

	void OnTriggerStay2D (Collider2D other)
	{
		if (other.gameObject.layer == msk) {
			z_Ball ball = other.gameObject.GetComponent<z_Ball> ();

			// Scaling applies only to balls on the segment that starts at the first waypoint and
			// still have activeCollider on.
			int currPoint = ball.path.currentPoint;
			if (ball.activeCollider && currPoint == firstPointId) {

				float currentPos = ball.path.tween.fullPosition;

				if (currentPos < middlePointPos) {
					// The multiplier rises from 0 to 1 between the first point and the middle,
					// then falls back to 0 at the second point. With first 10 and second 20
					// (middle 15), a position of 12.5 or 17.5 gives 0.5, so the scale is 1 +
					// 0.5·maxScale and the z offset is 5·maxScale.
					float multiplier = (currentPos - firstPointPos) / (middlePointPos - firstPointPos);
					other.gameObject.transform.localScale = Vector3.one + maxScaleVec * multiplier;
					ball.zOffsetImmediate = 10 * maxScale * multiplier;
				} else {
					float multiplier = (currentPos - middlePointPos) / (secondPointPos - middlePointPos);
					multiplier = 1f - multiplier;
					other.gameObject.transform.localScale = Vector3.one + maxScaleVec * multiplier;
					ball.zOffsetImmediate = 10 * maxScale * multiplier; 
				}
			}
		}
	}

	void OnTriggerExit2D (Collider2D other)
	{
		if (other.gameObject.layer == msk) {
			z_Ball ball = other.gameObject.GetComponent<z_Ball> ();
			if (ball.activeCollider) {
				// The ball returns to normal size and depth when it leaves the trigger.
				other.gameObject.transform.localScale = Vector3.one;
				ball.zOffsetImmediate = 0;
			}
		}
	}

	/// <summary>
	/// Linear scan by squared distance. Ties keep the earlier point, and an empty array returns
	/// null.
	/// </summary>
	Transform GetClosestPoint (Transform[] points, Transform searchStart)
	{
		Transform bestTarget = null;
		float closestDistanceSqr = Mathf.Infinity;
		Vector3 currentPosition = searchStart.position;
		foreach (Transform potentialTarget in points) {
			Vector3 directionToTarget = potentialTarget.position - currentPosition;
			float dSqrToTarget = directionToTarget.sqrMagnitude;
			if (dSqrToTarget < closestDistanceSqr) {
				closestDistanceSqr = dSqrToTarget;
				bestTarget = potentialTarget;
			}
		}

		return bestTarget;
	}
}
