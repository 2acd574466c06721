using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shooter. While the pointer is held it turns its up axis to it, and on release it fires the
/// ball waiting in firstPosition; the ball in secondPosition moves up and a new one takes its slot.
/// </summary>
public class z_Player : MonoBehaviour
{
    [HideInInspector]
    public bool ready;
    [HideInInspector]
    public bool paused;
    public Transform firstPosition;
    public Transform secondPosition;
    [Tooltip("Laser sight, shown while the laser power-up lasts")]
    public GameObject laser;
    [Tooltip("Impulse given to a fired ball")]
    public float shotForce = 15f;
    [Tooltip("Time (in seconds) before the next shot")]
    public float cooldown = 0.3f;
    z_GameManager gameManager;
    bool locked;
    bool gameover;

    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<z_GameManager>();
    }

    /// <summary>
    /// Started by z_GameManager once every ball manager's runner is through.
    /// </summary>
    IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (z_BallManager manager in gameManager.ballManagers)
        {
            manager.StartCoroutine("SpawnBalls");
            manager.StartCoroutine("SpeedStart");
            manager.StartCoroutine("GivePowerUp");
        }
        gameManager.countTime = true;
        NewBall(firstPosition);
        NewBall(secondPosition);
        ready = true;
    }

    void Update()
    {
        if (paused || locked || gameover)
        {
            return;
        }
        if (Input.GetMouseButton(0))
        {
            Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f);
        }
        else if (Input.GetMouseButtonUp(0) && ready)
        {
            Fire();
        }
    }

    void Fire()
    {
        z_BallPlayer shot = firstPosition.GetComponentInChildren<z_BallPlayer>();
        shot.transform.parent = null;
        if (shot.electric)
        {
            // An electric ball is spent on a lightning along the aim, which activates the shooter
            // again when it is done.
            ObjectPool.instance.PoolObject(shot.gameObject);
            Deactivate();
            gameManager.PowerUpLightning();
        }
        else
        {
            shot.Launch(shotForce);
        }
        Transform next = secondPosition.GetComponentInChildren<z_BallPlayer>().transform;
        next.parent = firstPosition;
        next.localPosition = Vector3.zero;
        NewBall(secondPosition);
        ready = false;
        StartCoroutine("Cooldown");
    }

    IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(cooldown);
        ready = true;
    }

    void NewBall(Transform slot)
    {
        GameObject ball = ObjectPool.instance.GetObjectForType("BallPlayer", true);
        ball.transform.parent = slot;
        ball.transform.localPosition = Vector3.zero;
        ball.transform.localRotation = Quaternion.identity;
        z_BallPlayer bp = ball.GetComponent<z_BallPlayer>();
        bp.gameManager = gameManager;
        bp.mats = gameManager.ballMaterials;
        bp.rainbowMaterial = gameManager.rainbowMaterial;
        bp.myType = RandomType();
        bp.ChangeColor();
    }

    /// <summary>
    /// A colour still on the track, or any colour while the track is empty.
    /// </summary>
    int RandomType()
    {
        List<int> types = gameManager.curBallTypes.FindAll(t => t > -1);
        if (types.Count == 0)
        {
            return Random.Range(0, gameManager.possibleTypes);
        }
        return types[Random.Range(0, types.Count)];
    }

    /// <summary>
    /// Called after every change on the track: a slot ball whose colour has left the track takes
    /// one that is still there. Rainbow balls keep theirs.
    /// </summary>
    public void CheckBothBallTypes()
    {
        foreach (Transform slot in new Transform[] { firstPosition, secondPosition })
        {
            z_BallPlayer bp = slot.GetComponentInChildren<z_BallPlayer>();
            if (bp != null && !bp.rainbow && !gameManager.curBallTypes.Contains(bp.myType) && gameManager.curBallTypes.Exists(t => t > -1))
            {
                bp.myType = RandomType();
                bp.ChangeColor();
            }
        }
    }

    public void GiveLaser(float time)
    {
        PlayerPrefs.SetInt("totalLaser", PlayerPrefs.GetInt("totalLaser") + 1);
        StopCoroutine("Laser");
        StartCoroutine("Laser", time);
    }

    IEnumerator Laser(float time)
    {
        laser.SetActive(true);
        yield return new WaitForSeconds(time);
        laser.SetActive(false);
    }

    /// <summary>
    /// The input lock that z_BallManager sets on each hit and lifts when its check is done.
    /// </summary>
    public void Activate()
    {
        locked = false;
    }

    public void Deactivate()
    {
        locked = true;
    }

    public void Gameover()
    {
        gameover = true;
    }
}
