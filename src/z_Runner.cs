using System.Collections.Generic;
using UnityEngine;
using SWS;

/// <summary>
/// A runner car that opens and closes a level. The first car (ballManager set) leads along the
/// track and reports to its ball manager at the end; every other car keeps distance behind its
/// targetRunner.
/// </summary>
public class z_Runner : MonoBehaviour
{
    public float pathLength;
    public z_Runner targetRunner;
    public z_BallManager ballManager;
    public List<GameObject> children = new List<GameObject>();
    public float distance;
    public int lastId;
    public float tweenPosition;
    splineMove path;

    void Start()
    {
        // The car leaves the prefab root, which the ball manager destroys a second later.
        transform.parent = null;
        path = GetComponent<splineMove>();
        path.StartMove();
        if (ballManager != null)
        {
            // The whole track takes the leader two seconds; a closing run starts where the last
            // ball was.
            path.ChangeSpeed(pathLength / 2f);
            path.tween.fullPosition = tweenPosition;
        }
        else
        {
            path.ChangeSpeed(0);
        }
    }

    void Update()
    {
        if (ballManager == null)
        {
            path.tween.fullPosition = targetRunner.path.tween.fullPosition - distance;
        }
        else if (path.currentPoint >= lastId)
        {
            if (ballManager.gameManager.goalReachedAndBallsDestroyed)
            {
                ballManager.RegisterFinalRunner();
            }
            else
            {
                ballManager.RegisterRunner();
            }
            foreach (GameObject child in children)
            {
                Destroy(child);
            }
            Destroy(gameObject);
        }
    }
}
