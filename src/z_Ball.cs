using System.Collections;
using UnityEngine;
using SWS;

/// <summary>
/// A ball on the track, the component of the pooled "Ball3D" prefab. It runs on its splineMove and
/// takes the pushes its manager gives it (moving). A waiting ball is the rear ball of a held front
/// chain; it joins the chain behind it once that one comes within one spacing.
/// </summary>
public class z_Ball : MonoBehaviour
{
    public int myType;
    public int myId;
    public int myManagerId;
    public z_BallManager manager;
    public splineMove path;
    public Transform sphere;
    public Material[] mats;
    public SpriteRenderer[] sprs;
    [Tooltip("Marks for the five power-ups, shown by the second sprite part")]
    public Sprite[] powerupSprites;
    public bool waiting;
    public bool magnet;
    public bool rainbow;
    public bool activeCollider = true;
    public bool underBridge;
    public bool zOffsetDown;
    public float zOffsetImmediate;
    public int moving;
    [Tooltip("Step along the path for each frame of moving: a fifth of the spacing")]
    public float pathShift = 0.2f;
    public int powerupNum;
    public int lastPointId;
    float startPathShift;
    float lastPosition;
    ParticleSystem electric;

    void Awake()
    {
        path = GetComponent<splineMove>();
        sphere = transform.GetChild(0);
        sprs = GetComponentsInChildren<SpriteRenderer>();
        electric = GetComponentInChildren<ParticleSystem>();
        startPathShift = pathShift;
    }

    /// <summary>
    /// Type -1 is a rainbow ball.
    /// </summary>
    public void ManagerCreate(int type)
    {
        myType = type;
        Renderer rend = sphere.GetComponent<Renderer>();
        if (type < 0)
        {
            rend.sharedMaterial = manager.gameManager.rainbowMaterial;
        }
        else
        {
            rend.sharedMaterial = mats[type];
        }
    }

    /// <summary>
    /// 1 laser, 2 slowdown, 3 knockback, 4 explosion, 5 electric.
    /// </summary>
    public void GivePowerUp(int num)
    {
        powerupNum = num;
        sprs[1].sprite = powerupSprites[num - 1];
        sprs[1].enabled = true;
        if (num == 5)
        {
            electric.gameObject.SetActive(true);
            electric.Play();
        }
    }

    /// <summary>
    /// front is true when the shot is on the side the ball travels toward, nearer the gate.
    /// </summary>
    public void BallCollide(int type, z_BallPlayer shot, bool front)
    {
        manager.AddNewBall(myId, type, shot, front);
    }

    void Update()
    {
        if (moving != 0)
        {
            path.tween.fullPosition += moving > 0 ? pathShift : -pathShift;
            moving += moving > 0 ? -1 : 1;
            if (moving == 0)
            {
                pathShift = startPathShift;
            }
        }

        // A shot's new ball joins the list one frame after it is taken from the pool.
        if (waiting && myId < manager.balls.Count - 1 && manager.balls[myId] == this)
        {
            z_Ball behind = manager.balls[myId + 1];
            if (path.tween.fullPosition - behind.path.tween.fullPosition <= manager.distanceBetweenPoints)
            {
                // The chains meet, so the ball behind no longer marks a cut. A front chain that was
                // being knocked back hands its push on to the rear chain.
                waiting = false;
                behind.gameObject.tag = "Ball";
                if (moving < 0)
                {
                    manager.AddBackwardsMoving(myId, moving);
                }
                else
                {
                    manager.StartFrontBalls(myId);
                }
                if (magnet)
                {
                    manager.MagnetEnd();
                }
            }
        }

        int point = path.currentPoint;
        if (manager.gameManager.sceneName != "Menu" && myId == 0 && manager.gameManager.offerAd && point >= lastPointId - 1)
        {
            manager.gameManager.AdsGameover();
        }
        if (point >= lastPointId)
        {
            // The level is lost when a ball reaches the gate; the menu's balls only leave there.
            if (manager.gameManager.sceneName != "Menu")
            {
                manager.gameManager.Gameover();
            }
            manager.balls.Remove(this);
            manager.BallsGiveId();
            ObjectPool.instance.PoolObject(gameObject);
            return;
        }

        // The sphere rolls with the travel: with a radius of 0.5 it turns 114.6 degrees a unit.
        float position = path.tween.fullPosition;
        sphere.Rotate(0f, (lastPosition - position) * 114.6f, 0f);
        lastPosition = position;

        // Drawn below a bridge while under it, and raised as it grows on one.
        Vector3 pos = transform.position;
        pos.z = path.pathContainer.waypoints[point].position.z + (zOffsetDown ? 1f : 0f) - zOffsetImmediate;
        transform.position = pos;
    }

    /// <summary>
    /// Started last by z_BallManager.NewBallAdded: once the pushes it gave the balls ahead have run,
    /// the new ball settles one spacing ahead of the ball behind it, when that ball is in its chain.
    /// </summary>
    IEnumerator SelfAlign()
    {
        yield return null;
        while (myId > 0 && manager.balls[myId - 1].moving > 0)
        {
            yield return null;
        }
        if (!waiting && myId < manager.balls.Count - 1)
        {
            path.tween.fullPosition = manager.balls[myId + 1].path.tween.fullPosition + manager.distanceBetweenPoints;
        }
    }

    void OnDisable()
    {
        // Pooled balls are reused, so all per-ball state is reset here.
        waiting = false;
        magnet = false;
        moving = 0;
        pathShift = startPathShift;
        powerupNum = 0;
        sprs[1].enabled = false;
        electric.Stop();
        electric.gameObject.SetActive(false);
        rainbow = false;
        activeCollider = true;
        underBridge = false;
        zOffsetDown = false;
        zOffsetImmediate = 0;
        gameObject.tag = "Ball";
        transform.localScale = Vector3.one;
        for (int i = 0; i < 3; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        foreach (SpriteRenderer spr in sprs)
        {
            spr.sortingLayerName = "BallsUp";
        }
    }
}
