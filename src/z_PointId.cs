using UnityEngine;

/// <summary>
/// A waypoint of the ball manager's route; pointId is its index there.
/// </summary>
public class z_PointId : MonoBehaviour
{
    public int pointId;
}
