/*
 * Runs one level's rules each frame. It tracks destroyed balls against ballGoal, decides win or
 * loss, and passes power-ups to every ball manager in ballManagers. Update polls public counters
 * such as readyManagers, numFinalRunners and destroyedBalls to release the player, finish the
 * level and open the win or lose popup on the gameplay canvas. Level music is picked from the
 * background's world number and switched between calm and danger by a counter. Lifetime stats such
 * as totals and the best combo are written straight to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CyneVik.Utils;

public class z_GameManager : MonoBehaviour
{
    [HideInInspector]
    public z_CanvasGameplay canvas;
    /// <summary>
    /// Also becomes the slider's maximum in Start. When destroyedBalls reaches it, goalReached is
    /// set.
    /// </summary>
    [Header("Основные настройки")]
    [Space(10)]
    [Tooltip("Количество шаров, которое необходимо уничтожить, чтобы заполнить шкалу прогресса")]
    public int ballGoal;
    [Tooltip("Количество возможных типов шаров")]
    public int possibleTypes;
    [Tooltip("Вероятность того, что тип следующего заспавненного шара будет совпадать с предыдущим")]
    [Range(0, 1f)]
    public float chanceOfSameType;
    [HideInInspector]
    public bool goalReached;
    [HideInInspector]
    public bool goalReachedAndBallsDestroyed;
    [HideInInspector]
    public int destroyedBalls;
    [Tooltip("Рандомный диапазон времени (в секундах), через которое появится следующий бонус")]
    [MinMaxRange(0, 50)]
    public MinMaxRange PowerUpTime;
    [Tooltip("Время (в секундах), которое шары выкатываются в начале уровня")]
    public float ballsRollingTime;
    [Tooltip("Скорость выкатывания шаров в начале уровня")]
    public float startBallSpeed;
    [Tooltip("Основная скорость шаров")]
    public float ballsSpeed;
    [Tooltip("Первая граница для замедления шаров")]
    public float firstBorder;
    [Tooltip("Вторая граница для замедления шаров")]
    public float secondBorder;
    [Tooltip("Коэффициент замедления")]
    public float slowdownMultiplier;
    [Header("Настройки бонусов")]
    [Space(10)]
    [Tooltip("Минимальное количество шаров, которое необходимо уничтожить одним взрывом для возможного получения радужного шара")]
    public int triggerRainbowBalls;
    [Tooltip("Вероятность получения радужного шара при взрыве определенного количества шаров")]
    public float triggerRainbowChance;
    [Tooltip("Время действия лазера")]
    public float laserDuration;
    [Tooltip("Коэффициент замедления")]
    public float powerupSlowdownMultiplier;
    [Tooltip("Время замедления")]
    public float powerupSlowdownDuration;
    [Tooltip("Сила отталкивания назад")]
    public int knockbackAmount;
    [Tooltip("Радиус взрыва")]
    public float explosionRadius;
    [Tooltip("Размер молнии")]
    public Vector2 lightningSize;
    [Tooltip("Дальность молнии")]
    public float lightningDistance;

    [Header("Дальше ничего трогать не надо")]
    [Space(10)]
    public Material[] ballMaterials;
    public Material rainbowMaterial;
    [HideInInspector]
    public int playerCombo;
    [HideInInspector]
    public int chainCombo;
    [HideInInspector]
    public bool gameoverBool;
    public int score;
    public z_Player player;
    /// <summary>
    /// Distinct ball types now on the field, rebuilt by CollectTypes.
    /// </summary>
    [HideInInspector]
    public List<int> curBallTypes;
    /// <summary>
    /// Created empty in Start, and nothing in this class adds to it. Every loop and the start, win
    /// and lose checks depend on its entries.
    /// </summary>
    [HideInInspector]
    public List<z_BallManager> ballManagers;
    bool losePopup;
    [HideInInspector]
    private bool playerStarted;
    /// <summary>
    /// Compared with ballManagers.Count to release the player once. This class only reads it.
    /// </summary>
    public int readyManagers;
    bool waitFinalRunners;
    /// <summary>
    /// Compared with ballManagers.Count after FinalRunner has started on each manager. Reaching the
    /// count opens the win popup.
    /// </summary>
    public int numFinalRunners;
    bool musicStarted;
    int maxComboEver;
    public int maxComboLevel;
    /// <summary>
    /// Seconds added while countTime is true. It stops growing when the last balls are gone after
    /// the goal.
    /// </summary>
    public float levelTime;
    public bool countTime;
    /// <summary>
    /// Number of open danger requests. Danger music plays while it is above 0.
    /// </summary>
    int dangerMusicPlaying;
    bool dangerDebug;
    [HideInInspector]
    public string sceneName;
    z_CanvasBackground background;
    [HideInInspector]
    public bool offerAd = true;
    void Start()
    {
        sceneName = SceneManager.GetActiveScene().name;
        score = 0;
        // Requires an object tagged Background carrying z_CanvasBackground, whose finalNum
        // StartLevelMusic reads.
        background = GameObject.FindGameObjectWithTag("Background").GetComponent<z_CanvasBackground>();
        maxComboEver = PlayerPrefs.GetInt("maxCombo");
        curBallTypes = new List<int>();
        ballManagers = new List<z_BallManager>();
        GameObject canv = GameObject.FindGameObjectWithTag("CanvasGameplay");
        // The canvas is optional at this point: without it the slider and score updates are
        // skipped. The Win, Lose and AdsGameover calls do need it.
        if (canv != null)
        {
            canvas = canv.GetComponent<z_CanvasGameplay>();
            canvas.gameManager = this;
        }
        if (canvas != null && canvas.slider != null)
        {
            canvas.slider.maxValue = ballGoal;
            canvas.slider.value = 0;
        }

    }
    public void StartLevelMusic()
    {
        // The guard makes music start only once per instance, however often this method is called.
        if (!musicStarted)
        {
            musicStarted = true;
            if (SceneManager.GetActiveScene().name == "Menu")
            {
                AkSoundEngine.PostEvent("menuMusic", gameObject);
                // Entering the menu also resets the saved curTry counter to 0.
                PlayerPrefs.SetInt("curTry", 0);
            }
            else
            {
                // Calm is selected before the world switch and the post, so level music starts in
                // its calm state.
                AkSoundEngine.SetSwitch("levelMusic", "calmMusic", gameObject);
                // Maps the background's world number to a music world: 0 and 9 give forest, 1 and
                // 4 stone, 2 beach, 3 and 6 lava, 5 desert, 7 sky, 8 underwater. Any other value
                // gives lava.
                if (background.finalNum == 0)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "forest", gameObject);
                    print("forestMusic");
                }
                else if (background.finalNum == 1)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "stone", gameObject);
                    print("stoneMusic");
                }
                else if (background.finalNum == 2)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "beach", gameObject);
                    print("beachMusic");
                }
                else if (background.finalNum == 3)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "lava", gameObject);
                    print("lavaMusic");
                }
                else if (background.finalNum == 4)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "stone", gameObject);
                    print("stoneMusic");
                }
                else if (background.finalNum == 5)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "desert", gameObject);
                    print("desertMusic");
                }
                else if (background.finalNum == 6)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "lava", gameObject);
                    print("lavaMusic");
                }
                else if (background.finalNum == 7)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "sky", gameObject);
                    print("skyMusic");
                }
                else if (background.finalNum == 8)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "underwater", gameObject);
                    print("underwaterMusic");
                }
                else if (background.finalNum == 9)
                {
                    AkSoundEngine.SetSwitch("levelWorld", "forest", gameObject);
                    print("forestMusic");
                }
                else
                {
                    AkSoundEngine.SetSwitch("levelWorld", "lava", gameObject);
                }
                AkSoundEngine.PostEvent("levelMusic", gameObject);
            }
        }
    }
    public void NeedDangerMusic()
    {
        // Counts requests so that overlapping dangers nest. Two NeedDangerMusic calls need two
        // NeedCalmMusic calls (2 to 1 stays danger, 1 to 0 turns calm) before calm music returns.
        dangerMusicPlaying++;
        if (dangerMusicPlaying > 0)
        {
            AkSoundEngine.SetSwitch("levelMusic", "dangerMusic", gameObject);
        }
    }
    public void NeedCalmMusic()
    {
        dangerMusicPlaying--;
        if (dangerMusicPlaying <= 0)
        {
            AkSoundEngine.SetSwitch("levelMusic", "calmMusic", gameObject);
        }
    }

    void Update()
    {
        // Keyboard shortcuts: Space fills the goal, Q grants a laser, W slows, E knocks back, and
        // R and F explode at the ball under the cursor with radius 3 or 0.2. R and F call the
        // managers directly, so they skip the totalExplosion counter. T and Y use ballManagers[0],
        // which must exist.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            destroyedBalls = ballGoal;
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            player.GiveLaser(laserDuration);
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            PowerUpSlow();
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            PowerUpBackwards();
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            // A zero-length ray from the cursor's world point returns only a collider lying under
            // that point.
            RaycastHit2D raycast = Physics2D.Raycast(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Vector2.zero, 0);
            if (raycast)
            {
                Vector3 pos = raycast.transform.position;
                foreach (z_BallManager manager in ballManagers)
                {
                    manager.PowerUpExplode(pos, 3f, null);
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            RaycastHit2D raycast = Physics2D.Raycast(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Vector2.zero, 0);
            if (raycast)
            {
                Vector3 pos = raycast.transform.position;
                foreach (z_BallManager manager in ballManagers)
                {
                    manager.PowerUpExplode(pos, 0.2f, null);
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            ballManagers[0].MakeElectricBall();
        }
        else if (Input.GetKeyDown(KeyCode.Y))
        {
            ballManagers[0].MakeRainbowBall();
        }

        if (countTime)
        {
            levelTime += Time.deltaTime;
        }
        // Releases the player once, when every manager has reported ready. With no managers the
        // check passes on the first frame.
        if (!playerStarted && readyManagers >= ballManagers.Count)
        {
            playerStarted = true;
            player.StartCoroutine("StartDelay");
        }
        // Before the goal, this waits for destroyedBalls to reach ballGoal. After it, once no
        // manager has balls left, the level ends, unless the game is already lost.
        if (!goalReached)
        {
            if (destroyedBalls >= ballGoal)
            {
                goalReached = true;
                AkSoundEngine.PostEvent("progress", gameObject);
                if (canvas != null)
                {
                    canvas.SliderColorize(Color.green);
                }
            }
        }
        else
        {
            if (!gameoverBool)
            {
                int ballsCounter = 0;
                foreach (z_BallManager manager in ballManagers)
                {
                    ballsCounter += manager.balls.Count;
                }
                if (ballsCounter < 1)
                {
                    // While the board is empty after the goal, this clears player.ready and stops
                    // the player's Cooldown coroutine.
                    if (player.ready)
                    {
                        player.StopCoroutine("Cooldown");
                        player.ready = false;
                    }
                    // Runs once: it stops the level timer, starts FinalRunner on each manager and
                    // arms the wait below.
                    if (!goalReachedAndBallsDestroyed)
                    {
                        goalReachedAndBallsDestroyed = true;
                        waitFinalRunners = true;
                        countTime = false;
                        foreach (z_BallManager manager in ballManagers)
                        {
                            manager.StartCoroutine("FinalRunner");
                        }
                    }
                }
            }
        }
        // Win fires once, when numFinalRunners reaches the manager count. canvas must be set by
        // then.
        if (waitFinalRunners)
        {
            if (numFinalRunners >= ballManagers.Count)
            {
                waitFinalRunners = false;
                canvas.Win();
            }
        }
        // After a loss, the lose popup waits until every manager's balls are gone. losePopup makes
        // it appear only once.
        if (gameoverBool && !losePopup)
        {
            int num = 0;
            foreach (z_BallManager manager in ballManagers)
            {
                num += manager.balls.Count;
            }
            if (num == 0)
            {
                losePopup = true;
                canvas.Lose();
            }
        }
    }
    /// <summary>
    /// Adds to the running score and sends the new total to the canvas as scoreTarget.
    /// </summary>
    public void IncreaseScore(int val)
    {
        score += val;
        UpdateCanvasScore(score);
    }
    public void UpdateCanvasScore(int score)
    {
        if (canvas != null)
        {
            canvas.scoreTarget = score;
        }
    }
    public void CollectTypes()
    {
        // Rebuilds the list in order of first appearance: balls typed 2, 0, 2, 1 give [2, 0, 1].
        curBallTypes.Clear();
        foreach (z_BallManager manager in ballManagers)
        {
            foreach (z_Ball ball in manager.balls)
            {
                int ballType = ball.myType;
                if (!curBallTypes.Contains(ballType))
                {
                    curBallTypes.Add(ballType);
                }
            }
        }
        // Skipped once the level is finished with no balls left.
        if (!goalReachedAndBallsDestroyed)
        {
            player.CheckBothBallTypes();
        }
    }
    public void Gameover()
    {
        // Guarded so that a second call does nothing: the sound, the analytics event and the
        // manager changes happen once.
        if (!gameoverBool)
        {
            AkSoundEngine.PostEvent("lose", gameObject);
            gameoverBool = true;
            GameAnalytics.OnLevelFail(null);
            if (canvas != null)
            {
                canvas.SliderColorize(Color.red);
            }
            // Each manager stops spawning and gets the gameover speed of 30. Update then waits for
            // every ball to be gone before showing the lose popup.
            foreach (z_BallManager manager in ballManagers)
            {
                manager.StopCoroutine("SpawnBalls");
                manager.ChangeSpeedGameover(30f);
                manager.gameover.anim.SetInteger("dangerState", 2);
            }
            player.Gameover();
        }
    }
    public void PowerUpSlow()
    {
        // Each power-up adds one to its lifetime counter in PlayerPrefs, with a missing key
        // counting from 0, then applies to every manager.
        int totalSlow = PlayerPrefs.GetInt("totalSlowdown");
        totalSlow += 1;
        PlayerPrefs.SetInt("totalSlowdown", totalSlow);
        foreach (z_BallManager manager in ballManagers)
        {
            manager.PowerUpSlow();
        }
    }
    public void PowerUpBackwards()
    {
        int totalKnock = PlayerPrefs.GetInt("totalKnockback");
        totalKnock += 1;
        PlayerPrefs.SetInt("totalKnockback", totalKnock);
        foreach (z_BallManager manager in ballManagers)
        {
            manager.PowerUpBackwards();
        }
    }
    public void PowerUpExplode(Vector3 pos, List<z_Ball> bls)
    {
        int totalExplode = PlayerPrefs.GetInt("totalExplosion");
        totalExplode += 1;
        PlayerPrefs.SetInt("totalExplosion", totalExplode);
        foreach (z_BallManager manager in ballManagers)
        {
            // Every manager receives the same centre, explosionRadius and ball list.
            manager.PowerUpExplode(pos, explosionRadius, bls);
        }
    }
    public void PowerUpLightning()
    {
        foreach (z_BallManager manager in ballManagers)
        {
            manager.PowerUpLightning();
        }
    }
    public void IncreasePlayerCombo()
    {
        playerCombo += 1;
        // Records are kept only outside the Menu scene. maxComboEver, loaded in Start, is saved
        // the moment it is beaten: with 7 stored, a combo of 8 writes 8.
        if (sceneName != "Menu")
        {
            if (maxComboLevel < playerCombo)
            {
                maxComboLevel = playerCombo;
            }
            if (playerCombo > maxComboEver)
            {
                maxComboEver = playerCombo;
                PlayerPrefs.SetInt("maxCombo", maxComboEver);
            }
        }
    }
    public void AddTotalBalls(int val)
    {
        // Adds val to the lifetime ball total stored in PlayerPrefs.
        int balls = PlayerPrefs.GetInt("totalBalls");
        balls += val;
        PlayerPrefs.SetInt("totalBalls", balls);
    }
    public void AdsGameover()
    {
        canvas.AdsGameover();
    }
}
