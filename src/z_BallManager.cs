using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SWS;
using UnityEngine.SceneManagement;

/// <summary>
/// Главный компонент, который управляет всеми путями, а также распределяет, где и какой шарик будет спавнится и как далеко он движется
/// </summary>
public class z_BallManager : MonoBehaviour
{
    public bool debug; // дебаг режим
    [HideInInspector] public z_GameManager gameManager; // ссылка на GameManager
    [Tooltip("Последовательный список путей, которые контролирует данный BallManager")]
    public Ferr2D_Path[] ferrPath; // список 2D путей
    [Tooltip("Решетка, к которой ведут пути данного BallManager")]
    public z_Gameover gameover; // решетка, где заканчивают свой путь шарики
    [HideInInspector] public SWS.PathManager swsPath; // список 3D путей
    private List<Transform> resPath; // список с конечными точками, где будут спавнится шарики

    [Space(10)]
    [Header("Дальше ничего трогать не надо")]
    public LayerMask ballMask; // маска для шариков
    int cachedType=0, prevType; // раннее спавнившиеся шарики
    public z_Player player; // игрок
    public GameObject ballPrefab; // префаб шарика
    public GameObject runnerPrefab; // префаб шаблона

    float spawnDelay, speed;

    public float pathLength; // длина текущего пути
    splineMove curSpline; // курсовой шарик, выпущенный пользователем
    z_Ball curZBall; // зет-шарик, курсовой шарик, выпущенный пользователем
    z_BallPlayer curInvader; // компонент шарика игрока, который отправляет шарик в путь
    bool curInFront; // положение выпущенного шарика, до или после
    int tempId; // временный id
    [HideInInspector]
    public float distanceBetweenPoints; // расстояние между точками, количество точек по сути
    float hitBallSpeed; // текущая скорость хит. шарика

    int curHitBallType; // текущий тип хит. шарика, 1.Хит. шарик в замешательстве, 2.Хит. шарик спереди
    float curGap; // текущее расстояние примерно между шариками до и после
    public int[] types; // дебаг режим, типы шариков
    bool curStartFront; // снова начинать путь для передних шариков?
    public int curMoveBackId; // текущий id для движения назад шариков
    public List<z_Ball> balls; // список всех шариков на сцене

    [HideInInspector]
    public bool curNeedMagnetCheck; // нужно ли делать доп. проверки при каждом добавлении шарика
    float magnetPower; // текущая сила "магнита", или скорость шариков с магнитным действием
    bool afterMagnetCheck, magnetCombo, magnetBackwards; // разные проверки для магнита
    int numAlign, curDestroyedBalls;
    [HideInInspector]
    public int curMagnetTrigger = -1; // магни-триггер
    [HideInInspector]
    public GameObject cont; // пустой объект, дочерний для BallManager, который содержит в себе все возможные путевые точки

    int pathLastPointId;
    float defaultBallCheckTime = 0.2f, curBallCheckTime; // разные проверки для шариков
    bool curNegativeMoving, canSpawn = true; // разные проверки для шариков
    IEnumerator disThing; // раннее запущенные рутины
    int dangerState, dangerStateMusic; // разные проверки для шариков
    float limitVertical, limitHorizontal; // разные проверки для шариков
    bool started, magnetComboCheck; // разные проверки для шариков
    int myManagerId;
    public float lastBallPosition; // переменная для шаблона, который выпускается после удачного прохождения уровня
    public float correctLastPathPosition; // переменная для шаблона, который выпускается после удачного прохождения уровня
    float firstPos; // первый шарик на оси
    string sceneName; // имя текущей сцены
    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<z_GameManager>(); // находим GameManager

        if (gameManager.ballManagers.Count == 0) myManagerId = 0; // ставим id и добавляем в список
        else myManagerId = 1; // ставим id и добавляем в список
        gameManager.ballManagers.Add(this); // ставим id и добавляем в список

        sceneName = gameManager.sceneName; // sceneName

        limitVertical = Camera.main.orthographicSize; // Высота камеры
        limitHorizontal = limitVertical * 16 / 9; // Ширина камеры

        resPath = new List<Transform>(); // создаем новый список
        swsPath = GetComponent<PathManager>(); // получаем компонент пути

        cont = new GameObject("PathContainer"); // создаем новый контейнер для путевых точек

        int id = 0;
        for (int c = 0; c < ferrPath.Length; c++)
        {

            // Ferr2D vertices of every path are copied into one SWS waypoint list, so the ids keep
            // counting across paths and form one continuous route in array order.
            var ferrPoints = ferrPath[c].GetVertsRaw();
            // Waypoints sit one unit in front of the path sprite on z, so balls render above the
            // track.
            float zPos = ferrPath[c].transform.position.z-1f;

            for (int i = 0; i < ferrPoints.Count; i++) // создаем копию точек в Container-е для 3D пути
            {
                Transform a = new GameObject().transform;
                a.position = new Vector3(ferrPoints[i].x, ferrPoints[i].y, zPos); // изменяем координаты
                a.parent = cont.transform;
                a.gameObject.AddComponent<z_PointId>();
                a.gameObject.GetComponent<z_PointId>().pointId = id;
                a.gameObject.name = "Point " + id; // задаем "номер" в качестве id
                resPath.Add(a); // добавляем в список
                id++;
            }

        }

        // The merged list becomes the spline's waypoints, and the last index marks the goal end of
        // the route for every ball and runner.
        swsPath.waypoints = resPath.ToArray();
        pathLastPointId = resPath.Count-1;

        // A temporary mover runs the spline at speed 1 and jumps to the last waypoint, so its
        // tween position there is the path length in tween units.
        GameObject d = new GameObject();
        var measure =  d.AddComponent<splineMove>();

        measure.pathContainer = swsPath;
        measure.pathType = PathType.CatmullRom;
        measure.pathMode = PathMode.TopDown2D;
        measure.ChangeSpeed(1); // изменяем скорость трансляции
        measure.StartMove();
        measure.Pause();

        measure.GoToWaypoint(pathLastPointId);

        // pathLength is the unit for all danger borders and for the runner, so it must be measured
        // before any ball or runner is created.
        pathLength = measure.tween.fullPosition;
        Destroy(d);

        speed = 1; // изменяем скорость трансляции

        spawnDelay = 0.03f; // задержка между спавном шариков на старте

        // At speed 1 the gap between neighbouring balls is 1 tween unit. A higher speed at this
        // point would shrink it, since the gap is 1 / speed.
        distanceBetweenPoints = 1f / speed;

        balls = new List<z_Ball>(); // создаем список с шариками

        curBallCheckTime = defaultBallCheckTime; // проверка шарика
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<z_Player>(); // игрок
        StartCoroutine("StartRunner"); 
    }

    IEnumerator StartRunner() // шаблон запускается после спавна шариков на старте
    {
        yield return new WaitForSeconds(0f);
        GameObject runner = Instantiate(runnerPrefab, transform.position, Quaternion.identity); // спавн шаблона

        // cachedRunner is never null after this line, so every runner in the loop takes the branch
        // that links it to the one before. The branch that sets ballManager and children is not
        // reached by the shown loop.
        z_Runner cachedRunner = new z_Runner(); // для того чтобы связать шаблоны в 1 цепочку

        // The runner prefab must have at least 4 children, or GetChild throws.
        for(int i = 0; i<4; i++) // 4 - сколько дочерних шаблонов, "паровозиков" под 1 шаблон
        {
            GameObject a = runner.transform.GetChild(i).gameObject;
            a.tag = "Runner";
            splineMove swsMove = a.AddComponent<splineMove>(); // добавление компонентов движения, как в шариках, и просто для общего стиля
            swsMove.pathContainer = swsPath;
            swsMove.pathType = PathType.CatmullRom;
            swsMove.pathMode = PathMode.TopDown2D;
            swsMove.ChangeSpeed(1);

            z_Runner r = a.AddComponent<z_Runner>(); // добавление компонентов движения, как в шариках, и просто для общего стиля
            r.pathLength = pathLength;
            if (cachedRunner != null) r.targetRunner = cachedRunner;
            else
            {
                r.ballManager = this;
                for (int z = 1; z < 4; z++) r.children.Add(runner.transform.GetChild(z).gameObject);
            }
            cachedRunner = r;
            r.distance = 0.6f;
            r.lastId = pathLastPointId; 
        }
        // The root prefab object is destroyed a second later. Its children keep moving on their
        // own splineMove components.
        Destroy(runner, 1f);
    }

    public void RegisterRunner() // патерн для шаблонов для запуска игры
    {
        gameManager.readyManagers++;
    }
    public void RegisterFinalRunner() // паттерн для шаблонов для закрытия уровня
    {
        gameManager.numFinalRunners++;
    }

    /// <summary>
    /// Same chain setup as StartRunner, started after a half-second pause. The head takes
    /// lastBallPosition as its tween start, so the closing runner starts where the last ball was.
    /// </summary>
    public IEnumerator FinalRunner()
    {

        yield return new WaitForSeconds(0.5f);
        GameObject runner = Instantiate(runnerPrefab, transform.position, Quaternion.identity); // спавн шаблона

        z_Runner cachedRunner = new z_Runner(); // для того чтобы связать шаблоны в 1 цепочку

        for (int i = 0; i < 4; i++) // 4 - сколько дочерних шаблонов, "паровозиков" под 1 шаблон
        {
            GameObject a = runner.transform.GetChild(i).gameObject;
            a.tag = "Runner";
            splineMove swsMove = a.AddComponent<splineMove>(); // добавление компонентов движения, как в шариках, и просто для общего стиля
            swsMove.pathContainer = swsPath;
            swsMove.pathType = PathType.CatmullRom;
            swsMove.pathMode = PathMode.TopDown2D;
            swsMove.ChangeSpeed(1);

            z_Runner r = a.AddComponent<z_Runner>(); // добавление компонентов движения, как в шариках, и просто для общего стиля
            r.pathLength = pathLength;
            if (cachedRunner != null) r.targetRunner = cachedRunner;
            else
            {
                r.ballManager = this;
                r.tweenPosition = lastBallPosition;
                for (int z = 1; z < 4; z++) r.children.Add(runner.transform.GetChild(z).gameObject);
            }
            cachedRunner = r;
            r.distance = 0.6f;
            r.lastId = pathLastPointId;
        }
        Destroy(runner, 1f);
    }

    /// <summary>
    /// The start burst uses startBallSpeed for ballsRollingTime seconds, then switches to the
    /// normal ballsSpeed. Every ball is paused before the change and resumed after it, so the new
    /// speed takes effect on the running tween.
    /// </summary>
    IEnumerator SpeedStart()
    {
        gameManager.StartLevelMusic(); // Запуск Level Music, когда ДЖОЙСТИК запущен
        speed = speed * gameManager.startBallSpeed; // общая скорость шариков
        foreach (z_Ball a in balls)
        {
            a.path.Pause();
            a.path.ChangeSpeed(speed);
            a.path.Resume();
        }
        yield return new WaitForSeconds(gameManager.ballsRollingTime);

        speed = gameManager.ballsSpeed; // общая скорость шариков
        foreach (z_Ball a in balls)
        {
            a.path.Pause();
            a.path.ChangeSpeed(speed);
            a.path.Resume();
        }
    }

    /// <summary>
    /// If immediate is true, the next try comes after 1 second. Otherwise the delay is drawn from
    /// the PowerUpTime range.
    /// </summary>
    IEnumerator GivePowerUp(bool immediate = false)
    {
        if (SceneManager.GetActiveScene().name == "Menu") yield break; // если сцена "Меню"
        float tm;
        if (immediate) tm = 1;
        else tm = gameManager.PowerUpTime.GetRandomValue(); // диапаазон возможного спавна рандомного бонусного шарика
        yield return new WaitForSeconds(tm);
        GiveRandomBallPowerUp();
    }

    /// <summary>
    /// A random ball is chosen. If it can't take a power-up (collider off, already has one, or is
    /// rainbow), the try repeats in 1 second. After a success the next one is scheduled with a
    /// random delay, so the loop keeps going for as long as balls exist.
    /// </summary>
    void GiveRandomBallPowerUp()
    {
        if (!gameManager.gameoverBool && balls.Count>0)
        {
            z_Ball a = balls[Random.Range(0, balls.Count)];
            if(a.activeCollider && a.powerupNum==0 && !a.rainbow) // чтобы шарик не спавнил бонусный шарик, когда в нем уже есть бонусный/радужный шарик
            {
                // The power-up id comes from 1..5; Random.Range with ints leaves out the upper
                // bound 6.
                a.GivePowerUp(Random.Range(1, 6)); // выкидываем рандомный бонусный шарик
                StartCoroutine("GivePowerUp", false);
            }
            else
            {
                if (balls.Count > 0) // если есть хоть 1 шарик на сцене
                    StartCoroutine("GivePowerUp", true);
            }
        }
    }


    void Update()
    {
        if (started && !gameManager.gameoverBool && !gameManager.goalReachedAndBallsDestroyed) // если начали играть, а уровень не закончен
        {
            // можно ли спавнить новые шарики

            if (balls.Count > 0)
            {
                // Spawning stops while the newest ball is still at waypoint 0 or 1, so a new ball
                // never spawns on top of it.
                if (balls[balls.Count - 1].path.currentPoint <= 1) canSpawn = false;
                else canSpawn = true;
            }
            else canSpawn = true;

            /////////////////////


            if (balls.Count < 1) return;
            // firstPos is the first moving ball from the front. Stopped balls held ahead of a gap
            // don't count for the slowdown check, but the danger music below uses balls[0] no
            // matter what.
            for(int i = 0; i< balls.Count; i++) // чтобы найти 1-ый шарик на сцене с ненулевой скоростью
            {
                if (balls[i].path.speed != 0)
                {
                    firstPos = balls[i].path.tween.fullPosition;
                    break;
                }
            }

            
            float pos1 = balls[0].path.tween.fullPosition;


            // проверки для музыки, только для первого шарика на сцене:
            switch (dangerStateMusic)
            {
                case 0:
                    if (pos1 > pathLength - gameManager.firstBorder)
                    {
                        dangerStateMusic = 1;
                        gameover.anim.SetInteger("dangerState", 1);
                        gameManager.NeedDangerMusic();
                    }
                    break;
                case 1:
                    if (pos1 > pathLength - gameManager.secondBorder)
                    {
                        dangerStateMusic = 2;
                        gameover.anim.SetInteger("dangerState", 2);
                    }
                    else if (pos1 < pathLength - gameManager.firstBorder)
                    {
                        dangerStateMusic = 0;
                        gameover.anim.SetInteger("dangerState", 0);
                        gameManager.NeedCalmMusic();
                    }
                    break;
                case 2:
                    if (pos1 < pathLength - gameManager.firstBorder)
                    {
                        dangerStateMusic = 0;
                        gameManager.NeedCalmMusic();
                        gameover.anim.SetInteger("dangerState", 0);
                    }
                    else if (pos1 < pathLength - gameManager.secondBorder)
                    {
                        dangerStateMusic = 1;
                        gameover.anim.SetInteger("dangerState", 1);
                    }
                    break;
            }


            // проверки для замедления всех шариков при приближении к самому началу:
            lastBallPosition = balls[balls.Count - 1].path.tween.fullPosition;

            // Each step into danger multiplies the speed by slowdownMultiplier once, and each step
            // back divides it once. So leaving state 2 for state 0 divides by the square. The
            // steps have to stay in balance or the speed drifts. Example: multiplier 0.5, base
            // speed 4: state 1 gives 2, state 2 gives 1, back to state 0 gives 1 / 0.25 = 4.
            switch (dangerState)
            {
                case 0:
                    if (firstPos > pathLength - gameManager.firstBorder)
                    {
                        dangerState = 1;
                        ChangeGlobalSpeed(speed * gameManager.slowdownMultiplier, true);
                    }
                    break;
                case 1:
                    if (firstPos > pathLength - gameManager.secondBorder)
                    {
                        dangerState = 2;
                        ChangeGlobalSpeed(speed * gameManager.slowdownMultiplier, true);
                    }
                    else if (firstPos < pathLength - gameManager.firstBorder)
                    {
                        dangerState = 0;
                        ChangeGlobalSpeed(speed / gameManager.slowdownMultiplier, true);
                    }
                    break;
                case 2:
                    if (firstPos < pathLength - gameManager.firstBorder)
                    {
                        dangerState = 0;
                        ChangeGlobalSpeed(speed / Mathf.Pow(gameManager.slowdownMultiplier, 2), true);
                    }
                    else if (firstPos < pathLength - gameManager.secondBorder)
                    {
                        dangerState = 1;
                        ChangeGlobalSpeed(speed / gameManager.slowdownMultiplier, true);
                    }
                    break;
            }
        }
        if (!gameManager.gameoverBool)
        {
            // A waiting ball is the front end of a chain that has been cut. The ball right after
            // it gets tagged WaitTarget, and the tag is taken off again once the ball in front is
            // no longer waiting. Chain walks stop at this tag.
            for (int i = 0; i < balls.Count; i++) // изменяем tag у шариков, которые в замешательстве 
            {
                if (balls[i].waiting && i != balls.Count - 1 && balls[i + 1].gameObject.tag != "WaitTarget")
                    balls[i + 1].gameObject.tag = "WaitTarget"; // patter для присвоения tag-а только тем шарикам, которые в 1 цепочке, их необходимо определить, например, при Control Panel
                if (i != 0)
                {
                    if (balls[i].gameObject.tag == "WaitTarget" && balls[i - 1].waiting == false)
                        balls[i].gameObject.tag = "Ball";
                }
                else if (i == 0 && balls[i].gameObject.tag == "WaitTarget")
                    balls[i].gameObject.tag = "Ball";
            }

            if (magnetBackwards)
                MoveBallsBackwards(); // магнит в действии - тащим шарики назад, если магнит включен
        }
        ///////////

    }

    public void PowerUpSlow() // бонус slowdown
    {
        if (!gameManager.gameoverBool)
        StartCoroutine("Slowdown");
    }

    /// <summary>
    /// Slowdown and the speed-up after it are a multiply and a divide, so a danger-state change in
    /// between still gives back the right speed.
    /// </summary>
    IEnumerator Slowdown()
    {
        AkSoundEngine.PostEvent("puSlow", gameObject); // lightning звук активации
        ChangeGlobalSpeed(speed * gameManager.powerupSlowdownMultiplier, true); // замедляем все шарики на сцене
        yield return new WaitForSeconds(gameManager.powerupSlowdownDuration);
        ChangeGlobalSpeed(speed / gameManager.powerupSlowdownMultiplier,false); // ускоряем обратно все шарики на сцене
    }

    public void PowerUpBackwards() // отбрасываем все шарики
    {
        if (!gameManager.gameoverBool)
        StartCoroutine("Backwards");
    }

    /// <summary>
    /// Knockback lowers the moving value only for the front chain, up to the first WaitTarget.
    /// </summary>
    IEnumerator Backwards()
    {
        yield return new WaitForSeconds(0.1f);
        AkSoundEngine.PostEvent("puKnockback", gameObject); // звук отбрасывания шариков
        for (int i = 0; i < balls.Count; i++) // проверка, чтобы не перебрасывать шарики, которые в замешательстве
        {
            if (balls[i].gameObject.tag == "WaitTarget") break;
            balls[i].moving -= gameManager.knockbackAmount;
        }
    }

    public void PowerUpExplode(Vector3 pos, float explosionRadius, List<z_Ball> comboBalls = null) // после разрыва шариков бомбой, или при разрыве шариков во время цепочки, включаем, если есть, бонус внутри шарика (laser, slowdown, knockback или explosion)
    {
        AkSoundEngine.PostEvent("puExplode", gameObject); // bomb взрыв для bomb power up

        GameObject explode = ObjectPool.instance.GetObjectForType("ExplodeForBomb", true); // взрыв бомбы 3D
        explode.transform.position = pos;
        Color clr = Color.red;
        explode.GetComponent<ParticleSystem>().startColor = clr;
        explode.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = clr;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, explosionRadius, ballMask); // находим такое количество шариков, как при разрыве бомбой

        List<z_Ball> possibleDestruction = new List<z_Ball>();
        foreach(Collider2D a in colliders)
        {
            z_Ball s = a.GetComponent<z_Ball>();
            // проверка, чтобы шарики не были за кулисами или в другой части игрового поля, это для разных шарик-комплексов
            if (a.transform.position.x > limitHorizontal || a.transform.position.x < -limitHorizontal || a.transform.position.y > limitVertical || a.transform.position.y < -limitVertical || s.myManagerId != myManagerId) continue;
            possibleDestruction.Add(s);
        }
        if(comboBalls != null) // если это бомба все в 1 цепочке шариков, а не рандомный после взрыва бонусный шарик силы
        {
            foreach(z_Ball a in comboBalls)
            {
                if(!possibleDestruction.Contains(a) && a.myManagerId == myManagerId)
                {
                    possibleDestruction.Add(a);
                }
            }
        }

        // Ids are sorted so that each place where consecutive ids break starts a new chain
        // segment. The first id of each segment goes into vals.
        List<int> ids = new List<int>();
        foreach(z_Ball a in possibleDestruction)
        {
            ids.Add(a.myId);
        }
        ids.Sort(); // сортируем по id (всегда по возрастанию)



        // Блок кода: проверка, сколько разных цепочек шариков по id на сцене, распределяем эти цепочки по спискам
        if (ids.Count < 1) return;
        int farthest = Mathf.Max(ids.ToArray()); // разделяем на цепочки, если есть на определенном id
        List<int> vals = new List<int>();
        vals.Add(ids[0]);
        for(int i = 1; i < ids.Count; i++)
        {
            if (ids[i - 1] != ids[i] - 1)
            {
                vals.Add(ids[i]);
            }
        }
        // possibleBall stays a freshly created z_Ball unless a ball exists behind the farthest
        // hit, so the null check further down never picks the else branch.
        z_Ball possibleBall = new z_Ball(); // задняя цепочка шариков

        if (farthest != balls[balls.Count - 1].myId) // patter для определения, сколько цепочек шариков
        {
            // Read before any removal, so farthest + 1 is still a valid index and still the first
            // ball behind the blast.
            possibleBall = balls[farthest + 1];
        }

        // The ball just in front of each destroyed segment becomes waiting, which splits the chain
        // there.
        foreach (int a in vals)
        {
            if(a!=0)
            balls[a - 1].waiting = true;
        }
        ///////

        gameManager.destroyedBalls += possibleDestruction.Count; // увеличиваем количество уничтоженных шариков

        gameManager.AddTotalBalls(possibleDestruction.Count); // увеличиваем количество шариков, которые в общем сколько уже игрок уничтожил 

        if(gameManager.canvas!=null) // проверяем, открыт ли canvas
        {
            gameManager.canvas.slider.value = gameManager.destroyedBalls; // обновляем прогресс-бар
        }
        gameManager.IncreasePlayerCombo(); // проверяем, совершил ли игрок комбо 

        if(gameManager.playerCombo>=3) // если совершил комбо
        {
            // Combo score: 10 per ball plus 100, plus 10 for each combo level above 3. Example: 5
            // balls at combo 4 gives 50 + 100 + 10 = 160.
            int points = possibleDestruction.Count * 10 + 100 + 10 * (gameManager.playerCombo - 3);
            Message(pos, "+" + points, Color.red); // добавление очков
            Message(pos + new Vector3(0, -0.7f, 0), "Combo x " + gameManager.playerCombo, Color.red); // добавление комбо
            gameManager.IncreaseScore(points); // добавление очков
        }
        else
        {
            int points = possibleDestruction.Count * 10;
            Message(pos, "+" + points, Color.red);
            gameManager.IncreaseScore(points); // добавление очков
        }

        // Power-ups are fired while balls[a.myId] still points at the right ball, that is before
        // the removal and the id reassignment below.
        foreach (z_Ball a in possibleDestruction)
        {
            if (a != null && a.powerupNum > 0)
            {
                if (a.powerupNum == 1)
                {
                    Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Laser Beam!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    PowerUpLaser();
                }
                else if (a.powerupNum == 2)
                {
                    Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Slowdown!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    gameManager.PowerUpSlow();
                }
                else if (a.powerupNum == 3)
                {
                    Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "KnockBack!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    gameManager.PowerUpBackwards();
                }
                else if (a.powerupNum == 5)
                {
                    Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Electric!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    MakeElectricBall();
                }
            }
        }

        foreach (z_Ball a in possibleDestruction) // создаем 3D bomb взрыв для каждого возможного взрыва шариков
        {
            GameObject explode2 = ObjectPool.instance.GetObjectForType("ExplodeForBall", true);
            explode2.transform.position = a.transform.position;
            Color clr1 = a.sphere.GetComponent<Renderer>().sharedMaterial.color;
            explode2.GetComponent<ParticleSystem>().startColor = clr1;
            explode2.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = clr1;

            balls.Remove(a); // удаляем шарик из списка
            ObjectPool.instance.PoolObject(a.gameObject); // пулинг
        }

        AkSoundEngine.PostEvent("puExplode", gameObject); // triple взрыв для explosion 3 value

        // Ids must match list indices again before StopFrontBalls uses them.
        BallsGiveId(); // перераспределение id после взрыва

        gameManager.CollectTypes(); // подсчет количества шариков разных типов

        if (possibleBall != null) // если необходимо, останавливаем кол-во шариков перед магнитом, или все
        {
            Debug.Log("Stopping " + (possibleBall.myId - 1));
            StopFrontBalls(possibleBall.myId - 1);
        }
        else
        {
            Debug.Log("Not Stopping");
            if (balls.Count > 0)
            {
                balls[balls.Count - 1].waiting = false;
                StartFrontBallsAfterExplosion(balls.Count - 1);
            }
        }
        player.Activate();

    }


    public void PowerUpLightning() // когда игрок выпускает lightning бонус
    {

        // An electric shot removes every ball in a box cast along the player's aim.
        RaycastHit2D[] raycastInfos = Physics2D.BoxCastAll(player.transform.position, gameManager.lightningSize, player.transform.eulerAngles.z, player.transform.up, gameManager.lightningDistance, ballMask); // находим шарики как картечка
        List<z_Ball> possibleDestruction = new List<z_Ball>();
        foreach (RaycastHit2D a in raycastInfos)
        {
            z_Ball s = a.collider.GetComponent<z_Ball>();
            // та же проверка, что и при взрыве бомбы
            if (a.transform.position.x > limitHorizontal || a.transform.position.x < -limitHorizontal || a.transform.position.y > limitVertical || a.transform.position.y < -limitVertical || s.myManagerId != myManagerId) continue;
            possibleDestruction.Add(s);
        }

        List<int> ids = new List<int>(); // сортируем
        foreach (z_Ball a in possibleDestruction)
        {
            ids.Add(a.myId);
        }
        ids.Sort();
        // Mathf.Max over an empty array throws when the cast hit nothing, because it runs before
        // the ids.Count check.
        int farthest = Mathf.Max(ids.ToArray());
        List<int> vals = new List<int>();
        if(ids.Count>0)
        {
            vals.Add(ids[0]); // распределяем по цепочкам
            for (int i = 1; i < ids.Count; i++)
            {
                if (ids[i - 1] != ids[i] - 1)
                {
                    vals.Add(ids[i]);
                }
            }
            z_Ball possibleBall = new z_Ball(); // если есть задняя цепочка шариков

            if (farthest != balls[balls.Count - 1].myId)
            {
                possibleBall = balls[farthest + 1];
            }


            foreach (int a in vals)
            {
                if (a != 0)
                    balls[a - 1].waiting = true;// все, кроме первого в решетке, в замешательстве
            }
            //////

            gameManager.destroyedBalls += possibleDestruction.Count;
            gameManager.AddTotalBalls(possibleDestruction.Count);
            if (gameManager.canvas != null)
            {
                gameManager.canvas.slider.value = gameManager.destroyedBalls;
            }
            gameManager.IncreasePlayerCombo(); // проверка, совершил ли игрок комбо


            // The score label goes on the middle ball of the hit list. This index is a hit-list
            // order, taken as a ball id.
            int middle = possibleDestruction[possibleDestruction.Count / 2].myId;

            if (gameManager.playerCombo >= 3) // если совершил комбо
            {
                int points = possibleDestruction.Count * 10 + 100 + 10 * (gameManager.playerCombo - 3);
                Message(balls[middle].transform.position, "+" + points, balls[middle].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                Message(balls[middle].transform.position + new Vector3(0, -0.7f, 0), "Combo x " + gameManager.playerCombo, balls[middle].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                gameManager.IncreaseScore(points);
            }
            else
            {
                int points = possibleDestruction.Count * 10;
                Message(balls[middle].transform.position, "+" + points, balls[middle].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                gameManager.IncreaseScore(points);
            }

            foreach (z_Ball a in possibleDestruction)
            {
                if (a != null && a.powerupNum > 0)
                {
                    if (a.powerupNum == 1)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Laser Beam!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        PowerUpLaser();
                    }
                    else if (a.powerupNum == 2)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Slowdown!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        gameManager.PowerUpSlow();
                    }
                    else if (a.powerupNum == 3)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "KnockBack!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        gameManager.PowerUpBackwards();
                    }
                    else if (a.powerupNum == 5)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Electric!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        MakeElectricBall();
                    }
                }
            }

            foreach (z_Ball a in possibleDestruction)
            {
                GameObject explode = ObjectPool.instance.GetObjectForType("ExplodeForBall", true);
                explode.transform.position = a.transform.position;
                Color clr = a.sphere.GetComponent<Renderer>().sharedMaterial.color;
                explode.GetComponent<ParticleSystem>().startColor = clr;
                explode.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = clr;

                balls.Remove(a);
                ObjectPool.instance.PoolObject(a.gameObject);
            }
            ///


            BallsGiveId();

            gameManager.CollectTypes();

            if (possibleBall != null)
            {
                StopFrontBalls(possibleBall.myId - 1);
            }
            else
            {
                if (balls.Count > 0)
                {
                    balls[balls.Count - 1].waiting = false;
                    StartFrontBallsAfterExplosion(balls.Count - 1);
                }
            }

            player.Activate();
        }
        else
        {
            player.Activate();
        }


    }


    public void PowerUpLaser()
    {
        if (!gameManager.gameoverBool)
        {
            AkSoundEngine.PostEvent("puLaser", gameObject);
            player.GiveLaser(gameManager.laserDuration);
        }

    }


    /// <summary>
    /// Reverses the spline direction of balls from id up to the first WaitTarget. Speed is set to 1
    /// around Reverse and then put back to the current global speed.
    /// </summary>
    public void ReverseBalls(int id) // , патерн для поворота шариков на второй позиции, при закрытии уровня 
    {
        for (int i = id; i < balls.Count; i++)
        {
            if (balls[i].gameObject.tag == "WaitTarget") break; // проверка, чтобы не менять шарики, которые в замешательстве //

            balls[i].path.Pause();
            balls[i].path.ChangeSpeed(1);
            balls[i].path.Reverse();
            balls[i].path.ChangeSpeed(speed);
            balls[i].path.Resume();
        }
    }



    /// <summary>
    /// Stopped balls (speed 0) are left stopped so that held chains stay held, and only balls
    /// already moving take the new speed. stoppedCheck is not read.
    /// </summary>
    void ChangeGlobalSpeed(float val, bool stoppedCheck) // функция, которая меняет глобальную скорость
    {
        speed = val;
        foreach(z_Ball a in balls)
        {
            if (a.path.speed != 0) // проверка, чтобы первый шарик в очереди не запускался, если игрок не запустил джойстиком
            { // так как все поменяется на первой проверке Update
                a.path.Pause();
                a.path.ChangeSpeed(speed);
                a.path.Resume();
            }
        }
    }

    /// <summary>
    /// Unlike ChangeGlobalSpeed, this also starts balls that were stopped.
    /// </summary>
    public void ChangeSpeedGameover(float val) // меняет общую скорость шариков, когда проиграл
    {
        speed = val;
        foreach (z_Ball a in balls)
        {
            a.path.Pause();
            a.path.ChangeSpeed(speed);
            a.path.Resume();
        }
    }

    public void Message(Vector3 loc, string str, Color clr) // сообщения для разных проверок, например комбо
    {
        var mess = ObjectPool.instance.GetObjectForType("TextInfo", true);
        mess.transform.position = loc + new Vector3(0, 0, -2f); // спавн messsage-а
        TextMesh[] txt = mess.GetComponentsInChildren<TextMesh>();
        foreach(TextMesh t in txt)
        {
            t.text = str;
            t.color = clr;
        }
    }


    /// <summary>
    /// Spawns balls until destroyedBalls reaches ballGoal or the game is over. Debug mode instead
    /// spawns the fixed types list once.
    /// </summary>
    IEnumerator SpawnBalls() // спавн шариков
    {
        if (!debug) // если не дебаг режим
        {
            started = true;

            while (gameManager.destroyedBalls < gameManager.ballGoal && !gameManager.gameoverBool) // пока не пройден уровень и игрок не проиграл
            {
                if (canSpawn)
                {
                    GameObject ball3D = ObjectPool.instance.GetObjectForType("Ball3D", true); // спавн шарика 3D использую пулинг
                    splineMove splMov = ball3D.GetComponent<splineMove>();
                    z_Ball zB = ball3D.GetComponent<z_Ball>();

                    splMov.pathContainer = swsPath;
                    splMov.ChangeSpeed(1);
                    splMov.StartMove();
                    splMov.ChangeSpeed(speed);
                    // The tween starts at waypoint 2. Since canSpawn waits until the last ball is
                    // past waypoint 1, new balls don't pile onto the previous one.
                    splMov.GoToWaypoint(2); // гарантия, что шарик пойдет не в 0-ю точку, а со 2-й 
                    zB.lastPointId = pathLastPointId;
                    zB.mats = gameManager.ballMaterials;
                    zB.myManagerId = myManagerId;

                    balls.Add(zB); // добавляем шарик в список

                    if (balls.Count > 1)
                    {
                        // The new ball takes over the moving value of the ball before it, so it
                        // moves together with the tail.
                        zB.moving = balls[balls.Count - 2].moving; 
                    }

                    zB.myId = balls.IndexOf(zB);
                    zB.manager = this;

                    int type = Random.Range(0, gameManager.possibleTypes);
                    // balls.Count is at least 1 here after the Add, so this branch is never taken
                    // and cachedType only comes from the else branch.
                    if (balls.Count <= 0)
                    {
                        zB.ManagerCreate(type);
                        cachedType = type;
                    }
                    else
                    {
                        float r = Random.Range(0f, 1f);
                        // With chance chanceOfSameType the colour of the last ball is repeated,
                        // which makes runs of the same colour.
                        if (r <= gameManager.chanceOfSameType) // небольшой шанс, что шарик будет одинаковым шариком с предыдушим
                        {
                            zB.ManagerCreate(cachedType);
                        }
                        else
                        {
                            zB.ManagerCreate(type);
                            cachedType = type;
                        }
                    }

                    gameManager.CollectTypes(); // Подсчет типов шариков

                    // One frame is waited so the tween exists before it is placed one gap behind
                    // the previous ball. This is skipped when the previous ball is waiting, so a
                    // new ball doesn't jump onto a held chain.
                    yield return null;

                    

                    if (zB.myId > 0 && !balls[zB.myId - 1].waiting) // небольшая разница между старта шариков
                        splMov.tween.fullPosition = balls[zB.myId - 1].path.tween.fullPosition - distanceBetweenPoints;
                }
                yield return new WaitForSeconds(spawnDelay);
            }
        }
        else // дебаг режим ////////
        {
            yield return new WaitForSeconds(1);
            for (int i = 0; i < types.Length; i++)
            {
                GameObject ball3D = ObjectPool.instance.GetObjectForType("Ball3D", true); // спавн шарика 3D использую пулинг
                splineMove splMov = ball3D.GetComponent<splineMove>();
                z_Ball zB = ball3D.GetComponent<z_Ball>();

                splMov.pathContainer = swsPath;
                splMov.ChangeSpeed(1);
                splMov.StartMove();
                splMov.ChangeSpeed(speed);
                splMov.GoToWaypoint(2);
                zB.mats = gameManager.ballMaterials;

                balls.Add(zB); // добавляем шарик в список

                zB.myId = balls.IndexOf(zB);
                zB.myManagerId = myManagerId;
                zB.manager = this;
                zB.lastPointId = pathLastPointId;

                zB.ManagerCreate(types[i]);

                gameManager.CollectTypes(); // Подсчет типов шариков

                yield return null;

                if (zB.myId > 0)
                    splMov.tween.fullPosition = balls[zB.myId - 1].path.tween.fullPosition - distanceBetweenPoints;

                yield return new WaitForSeconds(spawnDelay);
            }
        }
        /////////////
    }

    /// <summary>
    /// Balls from id back toward the front that have negative moving take the speed of the ball
    /// behind. From id + 1 to the first WaitTarget, every ball gets the given moving.
    /// </summary>
    public void AddBackwardsMoving(int id, int moving)
    {
        float ballSpeed = balls[id + 1].path.speed;
        for (int i = id; i > -1; i--)
        {
            if (balls[i].moving >= 0) break;
            balls[i].path.ChangeSpeed(ballSpeed);
        }
        for (int i = id + 1; i < balls.Count; i++)
        {
            if (balls[i].gameObject.tag == "WaitTarget") break;
            balls[i].moving = moving;
        }
    }

    /// <summary>
    /// Puts the fired ball in the chain next to ballId. inFront true means it goes before ballId in
    /// the list (nearer the goal), false means after it. curHitBallType: 0 normal, 1 hit at a gap
    /// behind a waiting ball, 2 hit at the front of a waiting chain, 3 and 4 the same cases with a
    /// gap smaller than two spacings.
    /// </summary>
    public void AddNewBall(int ballId, int newType, z_BallPlayer invader, bool inFront) // функция, которая добавляет новый выпущенный шарик на сцену
    {
        // Input stays off until a check path calls player.Activate. Every branch of BallCheck and
        // of the magnet ends must do so.
        player.Deactivate(); // one time invader for multi-touch

        AkSoundEngine.PostEvent("ballClick", gameObject); // звук для ballClick

        GameObject ball3D = ObjectPool.instance.GetObjectForType("Ball3D", true); // использую pool, новый 3D шарик
        curHitBallType = 0; // сбрасываем тип хит шарика
        curInFront = inFront;
        curSpline = ball3D.GetComponent<splineMove>();
        curZBall = ball3D.GetComponent<z_Ball>();
        curZBall.rainbow = invader.rainbow;
        curZBall.mats = gameManager.ballMaterials;
        curZBall.manager = this;
        curZBall.ManagerCreate(newType);
        curZBall.lastPointId = pathLastPointId;
        curZBall.myManagerId = myManagerId;

        // скрываем дочерние завающие контейнеры

        for(int i=0; i<3; i++)
        curZBall.transform.GetChild(i).gameObject.SetActive(false);
        ///
        curSpline.pathContainer = swsPath;
        curSpline.ChangeSpeed(1);
        curSpline.StartMove();

        // The new ball takes over the speed of the ball it hit, so it doesn't start moving in a
        // stopped chain.
        hitBallSpeed = balls[ballId].path.speed; // запоминаем скорость хит шарика

        if (!inFront) // если игрок кликнул между шариками или после
        {
            if (balls[ballId].waiting) // если выбранный шарик в замешательстве
            {
                curMagnetTrigger = ballId + 1;
                curZBall.waiting = true; // создаем новый в замешательстве
                balls[ballId].waiting = false;
                curHitBallType = 1; // устанавливаем тип хит. шарика
                curNeedMagnetCheck = true; // проверяем, из-за момента расстояния, нужно ли запускать magnet power up
                    // The ball at the tail has no ball behind it. Its gap is set to 3 spacings so
                    // the close-gap case is never chosen.
                    if (ballId == balls.Count - 1)
                    curGap = distanceBetweenPoints*3f; // выкидываем "бесконечность", чтобы не запускать проверку
                    else   // находим расстояние между шариком перед и после
                        curGap = balls[ballId].path.tween.fullPosition - balls[ballId + 1].path.tween.fullPosition;

                    // Example: spacing 1, gap 1.5 < 2: the gap is closed at once as type 3 with no
                    // magnet. The front chain restarts only if the ball behind is moving.
                    if (curGap < distanceBetweenPoints * 2) // если шарики близко друг к другу, не останавливаем хит шарик
                    {
                        curHitBallType = 3;
                        curZBall.waiting = false;
                        curNeedMagnetCheck = false;
                        if (balls[ballId +1].path.speed != 0)
                            curStartFront = true;
                        else
                            curStartFront = false;
                    }
                    else if (ballId != 0 && balls[ballId - 1].myType == balls[ballId].myType && newType == balls[ballId].myType)
                    {
                        curNeedMagnetCheck = false;
                    }             
            }
            else
            {
                curNeedMagnetCheck = false;
            }
        }
        else if(balls[ballId].gameObject.tag=="WaitTarget")
        {
            curHitBallType = 2; // хит шарик перед другим хит шариком
            curMagnetTrigger = ballId - 1;
            curNeedMagnetCheck = true;
            curGap = balls[ballId - 1].path.tween.fullPosition - balls[ballId].path.tween.fullPosition;
            if (curInFront && curGap < distanceBetweenPoints * 2)
            {
                curHitBallType = 4;
                curNeedMagnetCheck = false;
            }
            else if(ballId<balls.Count-1 && balls[ballId+1].myType == balls[ballId].myType && newType == balls[ballId].myType)
            {
                curNeedMagnetCheck = false;
            }
        }
        else if(ballId==0 && curZBall.rainbow)
            {
                curNeedMagnetCheck = false;
        }
        StartCoroutine(NewBallAdded(ballId, invader));
    }

    public void BallsGiveId()
    {
        foreach (z_Ball a in balls)
        {
            a.myId = balls.IndexOf(a);
        }
    }

    /// <summary>
    /// One frame is waited so the new ball's tween exists before fullPosition is set. curZBall,
    /// curSpline and the cur flags are shared, so a second shot before this finishes overwrites
    /// them.
    /// </summary>
    IEnumerator NewBallAdded(int ballId, z_BallPlayer invader)
    {
        yield return null;

        curZBall.moving = balls[ballId].moving; // moving шарика = с предыдуший шариком в списке для корректного хождения по пути

        curNegativeMoving = balls[ballId].moving < 0;

        if (!curInFront) // добавляем курсовой шарик в пути, элементарно, но нужно в общем списке и с определенной скоростью и позицией
        {
            // After the Insert, ids must be reassigned before any index-based placement below.
            balls.Insert(ballId + 1, curZBall);
        }
        else
        {
            balls.Insert(ballId, curZBall);
        }


        tempId = ballId;

        BallsGiveId();

        curInvader = invader;

        // The new front ball is placed one spacing ahead of the old front ball, which is now at
        // index 1.
        if (tempId == 0 && curInFront)
        {
            curSpline.tween.fullPosition = balls[1].path.tween.fullPosition + distanceBetweenPoints;
        }
        else if (tempId == balls.Count - 2 && !curInFront)
        {
            curSpline.tween.fullPosition = balls[balls.Count - 2].path.tween.fullPosition - distanceBetweenPoints;
        }
        else if(curHitBallType==3 || curHitBallType == 4)
        {
            if (curHitBallType == 3)
            {
                curSpline.tween.fullPosition = balls[tempId+2].path.tween.fullPosition + distanceBetweenPoints;
                // numWait breaks at the first waiting ball, which still gets no shift. The balls
                // behind it up to that point have pathShift scaled by 1 - (gap - spacing) and
                // moving raised by 6. Example: gap 1.5, spacing 1 gives a factor of 0.5.
                int numWait = 0;
                for (int i = tempId; i > -1; i--)
                {
                    if (balls[i].waiting)
                    {
                        numWait++;
                        if (numWait >= 1) break;
                    }
                    float v = 1 - (curGap-distanceBetweenPoints);
                    balls[i].pathShift *= v;
                    balls[i].moving += 6;
                }
            }
            else
            {
                curSpline.tween.fullPosition = balls[tempId+1].path.tween.fullPosition + distanceBetweenPoints;
                AlignBallsAfterCollision(tempId);
            }
        }
        else if (!curInFront)
        {
            if (curHitBallType == 1)
                curSpline.tween.fullPosition = balls[tempId].path.tween.fullPosition - distanceBetweenPoints;
            else
            {
                curSpline.tween.fullPosition = balls[tempId].path.tween.fullPosition;

                // If the chain was moving backwards, the balls ahead are pushed forward one
                // spacing at once. Otherwise they get +5 moving and catch up over time.
                if (curNegativeMoving)
                {
                    curNegativeMoving = false;
                    for (int i = tempId; i > -1; i--)
                    {
                        if (!balls[i].waiting)
                            balls[i].path.tween.fullPosition += distanceBetweenPoints;
                        else break;
                    }
                }
                else
                {
                    for (int i = tempId; i > -1; i--)
                    {
                        if (!balls[i].waiting)
                            balls[i].moving += 5;
                        else break;
                    }
                }
            }
        }
        else if (curHitBallType == 2)
        {
            curSpline.tween.fullPosition = balls[tempId + 1].path.tween.fullPosition + distanceBetweenPoints;
        }
        else
        {
            // The new ball takes the place of the ball in front of it, and that chain is moved
            // forward to make room.
            curSpline.tween.fullPosition = balls[tempId - 1].path.tween.fullPosition;

            if (curNegativeMoving)
            {
                curNegativeMoving = false;
                for (int i = tempId-1; i > -1; i--)
                {
                    if (!balls[i].waiting)
                        balls[i].path.tween.fullPosition += distanceBetweenPoints;
                    else break;
                }
            }
            else
            {
                for (int i = tempId - 1; i > -1; i--)
                {
                    if (!balls[i].waiting)
                        balls[i].moving += 5;
                    else break;
                }
            }
        }

        curSpline.ChangeSpeed(hitBallSpeed);



        if (curZBall != null)
        {
            curInvader.lerpTarget = curZBall.transform; // новый шарик присваивается к мувингу хит шарика, который двигается из руки в путь
            curInvader.lerpTargetBall = curZBall;
        }

        if (curStartFront)
        {
            curStartFront = false;
            StartFrontBalls(tempId + 1); // для третьей curHitBallType, нужно запустить первые n шариков заново
        }

        if (curInvader.gameObject.activeInHierarchy)
            curInvader.StartCoroutine("Suicide"); // уничтожение хит шарика
        if (!curNeedMagnetCheck)
        {
            StartCoroutine("BallCheck"); // если probel тип хит шарика, проверка, сколько шариков уничтожить
        }
        else
        {
            // If the new ball doesn't make a run of three on either side, the player combo is
            // reset. A missing neighbour counts as a match, so shots at the ends don't reset it.
            int myId = curZBall.myId;
            bool sameAhead1 = false, sameAhead2 = false, sameBehind1 = false, sameBehind2 = false;
            if(myId>=1)
            {
                if (balls[myId].myType == balls[myId - 1].myType)
                    sameAhead1 = true;
            }
            else sameAhead1 = true;

            if (myId >= 2)
            {
                if (balls[myId].myType == balls[myId - 2].myType)
                    sameAhead2 = true;
            }
            else sameAhead2 = true;

            if (myId <= balls.Count-2)
            {
                if (balls[myId].myType == balls[myId+1].myType)
                    sameBehind1 = true;
            }
            else sameBehind1 = true;

            if (myId <= balls.Count - 3)
            {
                if (balls[myId].myType == balls[myId + 2].myType)
                    sameBehind2 = true;
            }
            else sameBehind2 = true;
            if ((sameAhead1 && sameAhead2) || (sameBehind1 && sameBehind2)){ }
            else gameManager.playerCombo = 0;

            curNeedMagnetCheck = false;

                // The magnet starts when the two balls at the gap are the same colour, or when the
                // shot was a rainbow ball.
                if (balls[curMagnetTrigger].myType == balls[curMagnetTrigger + 1].myType || curZBall.rainbow) // если одинаковый тип, то запускаем магнит для растаскивания шариков 
                {
                    curMoveBackId = curMagnetTrigger;
                    StartCoroutine("StartMoveBallsBackwards");
                }
                else
                {
                    player.Activate();
            }
        }
        // SelfAlign runs last, after the chain has been reordered and the ids reassigned.
        curZBall.StartCoroutine("SelfAlign"); // патерн для выравнивания в линию на пути, учитывая все остальные шарики, что мы понимаем на данный момент
    }

    /// <summary>
    /// Waits curBallCheckTime (0 after a magnet), then collects the run around curZBall. Toward the
    /// tail it stops at WaitTarget, toward the front at a waiting ball. stopIndex is the first ball
    /// in front that doesn't match, or -1.
    /// </summary>
    IEnumerator BallCheck()
    {

        yield return new WaitForSeconds(curBallCheckTime);

        

        int checkedNum = curZBall.myId;
        int checkedType = curZBall.myType;
        List<z_Ball> possibleDestruction = new List<z_Ball>(); // проверяем, что шарики разрушаются, можно и первый шарик в проверку объеденить
        // курсовой шарик добавляем в списки возможных шариков для разрушения
        possibleDestruction.Add(curZBall);
        ///
        int stopIndex = -1;
        if (checkedNum != balls.Count - 1) // если у этого шарика есть мувинг и он не последний шарик в списке
        {
            // A rainbow ball takes the colour of each neighbour on its own, so two different runs
            // can burst at once.
            if(curZBall.rainbow)
            {
                possibleDestruction.Add(balls[checkedNum + 1]);
                checkedType = balls[checkedNum + 1].myType;
                if (checkedNum +1 != balls.Count - 1)
                {
                    for (int i = checkedNum + 2; i < balls.Count; i++)
                    {
                        if (balls[i].myType == checkedType || balls[i].rainbow)
                        {
                            if (balls[i].gameObject.tag != "WaitTarget")
                            {
                                possibleDestruction.Add(balls[i]);
                                continue;
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                for (int i = checkedNum + 1; i < balls.Count; i++)
                {
                    if (balls[i].myType == checkedType || balls[i].rainbow){
                        if(balls[i].gameObject.tag != "WaitTarget")
                        {
                            possibleDestruction.Add(balls[i]);
                            continue;
                        }
                        }
                    break;
                }
            }
        }
        if (checkedNum != 0) // если у этого шарика есть мувинг и он не первый шарик в списке
        {
            if (curZBall.rainbow)
            {
                possibleDestruction.Add(balls[checkedNum -1]);
                checkedType = balls[checkedNum - 1].myType;
                if (checkedNum -1 != 0)
                {
                    for (int i = checkedNum - 2; i > -1; i--)
                    {
                        if (balls[i].myType == checkedType || balls[i].rainbow)
                        {
                            if (!(balls[i].waiting))
                            {
                                possibleDestruction.Add(balls[i]);
                                continue;
                            }
                        }
                        stopIndex = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = checkedNum -1 ; i > -1; i--)
                {
                    if (balls[i].myType == checkedType || balls[i].rainbow){
                        if(!(balls[i].waiting))
                        {
                        possibleDestruction.Add(balls[i]);
                        continue;
                        }
                    }
                    stopIndex = i;
                    break;
                }
            }
        }

        // A run needs 3 balls, or 2 when one of them is the rainbow ball.
        if (possibleDestruction.Count >= 3 || (possibleDestruction.Count >= 2 && curZBall.rainbow)) // если больше трех одинаковых, или двух одинаковых с радужным
        {

            // After a magnet, the count goes on chainCombo and not on the player combo.
            if (magnetComboCheck)
            {
                gameManager.chainCombo++;// combo проверка, учитывая цепочку, шарик ушел назад и задел шарик цепочки
            }

            else
                gameManager.IncreasePlayerCombo();

            if (possibleDestruction.Count >= gameManager.triggerRainbowBalls) // сгенерировать радужный шарик, или нет
            {
                float rand = Random.Range(0f, 1f);
                if (rand <= gameManager.triggerRainbowChance)
                {
                    MakeRainbowBall();
                }
            }

            AkSoundEngine.SetRTPCValue("chainCombo", gameManager.chainCombo); // combo value
            AkSoundEngine.PostEvent("ballExplode", gameObject); // звук взрыва

            gameManager.destroyedBalls += possibleDestruction.Count;

            gameManager.AddTotalBalls(possibleDestruction.Count);
            if (gameManager.canvas != null)
            {
                gameManager.canvas.slider.value = gameManager.destroyedBalls;
            }

            foreach (z_Ball a in possibleDestruction)
            {
                if (a != null && a.powerupNum > 0)
                {
                    if (a.powerupNum == 1)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Laser Beam!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        PowerUpLaser();
                    }
                    else if (a.powerupNum == 2)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Slowdown!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        gameManager.PowerUpSlow();
                    }
                    else if (a.powerupNum == 3)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "KnockBack!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        gameManager.PowerUpBackwards();
                    }
                    else if (a.powerupNum == 4)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Explosion!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        gameManager.PowerUpExplode(a.transform.position, possibleDestruction);
                        // An explosion power-up hands everything to PowerUpExplode and leaves
                        // before scoring and removal here. That call gets the run list as combo
                        // balls, and it is PowerUpExplode that reactivates the player. The magnet
                        // flags and the check delay are reset as at the end of the check.
                        magnetCombo = false;
                        magnetComboCheck = false;
                        curBallCheckTime = defaultBallCheckTime;
                        yield break;
                    }
                    else if (a.powerupNum == 5)
                    {
                        Message(balls[a.myId].transform.position + new Vector3(0, -1.4f, 0), "Electric!", balls[a.myId].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                        MakeElectricBall();
                    }
                }
            }
            ///



            if(magnetComboCheck) // если таким образом начисляем очки а не комбо
            {
                if(gameManager.chainCombo>=2)
                {
                    // Chain score: 10 per ball plus 100 for each chain level above 1. Example: 3
                    // balls at chain 3 gives 30 + 200 = 230.
                    int points = possibleDestruction.Count * 10 + (gameManager.chainCombo-1) * 100;
                    Message(balls[checkedNum].transform.position, "+" + points, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    Message(balls[checkedNum].transform.position + new Vector3(0, -0.7f, 0), "Chain combo x " + gameManager.chainCombo, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    gameManager.IncreaseScore(points);
                }
                else
                {
                    int points = possibleDestruction.Count * 10;
                    Message(balls[checkedNum].transform.position, "+" + points, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                    gameManager.IncreaseScore(points);
                }
            }
            else if (gameManager.playerCombo >= 3) // если комбо считается
            {
                int points = possibleDestruction.Count * 10 + 100 + 10 * (gameManager.playerCombo - 3);
                Message(balls[checkedNum].transform.position, "+" + points, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                Message(balls[checkedNum].transform.position + new Vector3(0, -0.7f, 0), "Combo x " + gameManager.playerCombo, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                gameManager.IncreaseScore(points);
            }
            else
            {
                int points = possibleDestruction.Count * 10;
                Message(balls[checkedNum].transform.position, "+" + points, balls[checkedNum].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color);
                gameManager.IncreaseScore(points);
            }



            foreach (z_Ball a in possibleDestruction)
            {
                if (a != null)
                {
                    GameObject explode = ObjectPool.instance.GetObjectForType("ExplodeForBall", true);
                    explode.transform.position = a.transform.position;
                    Color clr = a.sphere.GetComponent<Renderer>().sharedMaterial.color;
                    explode.GetComponent<ParticleSystem>().startColor = clr;
                    explode.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = clr;

                    balls.Remove(a);
                    ObjectPool.instance.PoolObject(a.gameObject);
                }
            }
            //////

            BallsGiveId();

            gameManager.CollectTypes();


            // After a magnet burst, the balls behind the gap get -30 moving, up to the first
            // WaitTarget.
            if(magnetCombo)
            for(int i = stopIndex+1; i < balls.Count; i++)
            {
                if (balls[i].gameObject.tag == "WaitTarget") break;
                    balls[i].moving -= 30;
            }


            if (stopIndex > -1) // если проверен шарик - перед шариками в замешательстве, то останавливаем их
            {
                // If stopIndex is the tail and the goal is reached, the front balls are started
                // again and not held.
                if (stopIndex != balls.Count - 1 || gameManager.destroyedBalls < gameManager.ballGoal)
                {
                    balls[stopIndex].waiting = true;

                    StopFrontBalls(stopIndex); // останавливаем

                    // The held front chain and the ball behind it are the same colour, so the
                    // magnet is started again.
                    if (stopIndex < balls.Count - 1)
                    {
                        if (balls[stopIndex].myType == balls[stopIndex + 1].myType) // если одинаковый тип переднего и заднего шарика, то запускаем магнит
                        {
                            curMoveBackId = stopIndex;
                            StartCoroutine("StartMoveBallsBackwards");
                        }
                        else
                        {
                            player.Activate();
                        }
                    }
                    else
                    {
                        player.Activate();
                    }
                }
                else if (gameManager.destroyedBalls >= gameManager.ballGoal)
                {
                    StartFrontBalls(stopIndex);
                    balls[balls.Count - 1].waiting = false;
                    player.Activate();
                }
            }
            else
            {
                player.Activate();
            }
        }
        else // если возможный для разрушения шарик не является таковым
        {
            // No burst: the magnet trigger is looked at again so that a gap with the same colour
            // on both sides still closes.
            if (curMagnetTrigger > -1 && curMagnetTrigger < balls.Count - 1)
            {
                if (!magnetCombo)
                {
                    gameManager.playerCombo = 0;
                }

                if (balls[curMagnetTrigger].waiting) // если это передний шарик в замешательстве
                {
                    if (balls[curMagnetTrigger].myType == balls[curMagnetTrigger + 1].myType) // и он того же типа как и задний шарик, включаем магнит
                    {
                        curMoveBackId = curMagnetTrigger;
                        StartCoroutine("StartMoveBallsBackwards");
                    }
                    else
                    {
                        player.Activate();
                    }             
                }
                else if (balls[curMagnetTrigger + 1].gameObject.tag == "WaitTarget") // если это шарик, который идет к решетке и в замешательстве
                {

                            if (balls[curMagnetTrigger].myType == balls[curMagnetTrigger - 1].myType)
                            {
                                curMoveBackId = curMagnetTrigger -1;
                                StartCoroutine("StartMoveBallsBackwards");
                            }
                            else
                            {
                                player.Activate();
                            }

                }
                else
                {
                    player.Activate();
                }
            }
            else
            {
                if (!magnetCombo)
                {
                    gameManager.playerCombo = 0;
                }
                player.Activate(); // активируем player, иначе он перестанет отзываться на нажатия игрока
            }
        }
        
        magnetCombo = false;
        magnetComboCheck = false;
        curBallCheckTime = defaultBallCheckTime;
    }


    /// <summary>
    /// Called every frame while magnetBackwards is set. magnetPower rises 0.1 each frame. The front
    /// chain up to the second waiting ball is pulled to one spacing ahead of the ball behind it.
    /// The trigger ball aims 0.1 closer so that it touches.
    /// </summary>
    public void MoveBallsBackwards()
    {
        int numWaits = 0;
        // Stops as soon as the trigger ball is no longer waiting, which in turn depends on
        // MagnetEnd.
        if (!(balls[curMoveBackId].waiting)) return;
        magnetPower += 0.1f; // сила магнита, его скорость
        for (int i = curMoveBackId; i > -1; i--)
        {
            if (balls[i].waiting)
            {
                numWaits++;
                if (numWaits >= 2) break;
            }

            balls[i].magnet = true; 
            if (i == curMoveBackId)
                balls[i].path.tween.fullPosition = Mathf.MoveTowards(balls[i].path.tween.fullPosition, balls[i + 1].path.tween.fullPosition + distanceBetweenPoints-0.1f, magnetPower * Time.deltaTime);
            else
                balls[i].path.tween.fullPosition = Mathf.MoveTowards(balls[i].path.tween.fullPosition, balls[i + 1].path.tween.fullPosition + distanceBetweenPoints, magnetPower * Time.deltaTime);
        }
    }

    /// <summary>
    /// From id toward the front, each ball is put exactly one spacing ahead of the ball behind it.
    /// This stops at a waiting, forward-moving or magnet ball. It needs a ball at id + 1.
    /// </summary>
    public void AlignBallsAfterCollision(int id) // выравнивание шариков после хит шарика
    {
        numAlign++;
        if (balls.Count <= id) return;
        for (int i = id; i > -1; i--)
        {
            if (balls[i].waiting || balls[i].moving > 0 || balls[i].magnet) break;
            balls[i].path.tween.fullPosition = balls[i + 1].path.tween.fullPosition + distanceBetweenPoints;
        }
    }

    IEnumerator StartMoveBallsBackwards()
    {
        yield return new WaitForSeconds(0);
        // The magnet starts at power 7 and the next BallCheck runs with no delay.
        magnetPower = 7;
        magnetCombo = true;
        curBallCheckTime = 0;
        magnetBackwards = true;
        afterMagnetCheck = true; // после окончания магнита
    }

    /// <summary>
    /// Runs once per magnet, guarded by afterMagnetCheck. The ball at the gap becomes the checked
    /// ball, unless the shot was a rainbow ball, which keeps its own run. Then the chain is aligned
    /// and checked with chain scoring.
    /// </summary>
    public void MagnetEnd() // когда магнит закончил работу
    {
        if (afterMagnetCheck)
        {

            AkSoundEngine.PostEvent("ballClick", gameObject);

            afterMagnetCheck = false;
            if (curZBall.rainbow)
            {

            }
            else
            {
                curZBall = balls[curMoveBackId];
            }
            foreach (z_Ball a in balls)
            {
                a.magnet = false;
            }
            magnetPower = 0;
            magnetComboCheck = true;
            AlignBallsAfterCollision(curMoveBackId);
            magnetBackwards = false;
            StartCoroutine("BallCheck");
        }
    }

    /// <summary>
    /// Sets speed 0 for id and every ball in front of it. Nothing is done after game over, so the
    /// final runs aren't frozen.
    /// </summary>
    void StopFrontBalls(int id)
    {
        if (!gameManager.gameoverBool)
            for (int i = id; i > -1; i--)
            {
                balls[i].path.ChangeSpeed(0);
            }
    }

    public void AddMoving(int id, int mov)
    {
        for (int i = id; i > -1; i--)
        {
            if (!balls[i].waiting)
            {
                balls[i].moving += mov;
            }
            else return;
        }
    }

    /// <summary>
    /// The ball at id is always started, even if it is waiting. Balls in front follow until the
    /// next waiting ball.
    /// </summary>
    public void StartFrontBalls(int id)
    {
        int numtime = 0;
        for (int i = id; i > -1; i--)
        {
            if (!balls[i].waiting || numtime == 0)
            {
                balls[i].path.ChangeSpeed(speed);
                numtime++;
            }
            else return;
        }
    }

    /// <summary>
    /// Same as StartFrontBalls, but the waiting chain further ahead is stopped explicitly, so a
    /// blast inside one run doesn't leave it moving.
    /// </summary>
    public void StartFrontBallsAfterExplosion(int id)
    {
        int numtime = 0;
        for (int i = id; i > -1; i--)
        {
            if (!balls[i].waiting || numtime == 0)
            {
                balls[i].path.ChangeSpeed(speed);
                numtime++;
            }
            else
            {
                StopFrontBalls(i); //patter, чтобы во время цепочки включался взрыв и не внутри 1 цепочки шариков ставил шарик в замешательство
                return;
            }
        }
    }


    public void MakeRainbowBall()
    {
        if(!gameManager.gameoverBool && sceneName!="Menu") // если игрок не проиграл и не на сцене Menu
        {
            int totalRain = PlayerPrefs.GetInt("totalRainbowBall");
            totalRain++;
            PlayerPrefs.SetInt("totalRainbowBall", totalRain); // записываем в sharedPref количество радужных шариков, которые игрок собрал за все время игры
            // A rainbow power-up goes to the ball in the first slot unless that slot is empty or
            // holds an electric ball; then it goes to the second slot. The second slot must have a
            // ball.
            if(player.firstPosition.GetComponentInChildren<z_BallPlayer>()!=null && !player.firstPosition.GetComponentInChildren<z_BallPlayer>().electric)
            player.firstPosition.GetComponentInChildren<z_BallPlayer>().MakeRainbow(); // делаем шарик радужным
            else
                player.secondPosition.GetComponentInChildren<z_BallPlayer>().MakeRainbow();

            Message(player.transform.position, "Rainbow Ball!", Color.white); // сообщение
        }
    }

    public void MakeElectricBall()
    {
        if (!gameManager.gameoverBool) // если игрок не проиграл
        {
            int totalElect = PlayerPrefs.GetInt("totalLightning");
            totalElect++;
            PlayerPrefs.SetInt("totalLightning", totalElect); // записываем, сколько электро бонус шариков получил игрок в sharedPrefs за все время игры
            // An electric power-up works the same way, skipping a first-slot ball that is already
            // rainbow.
            if(player.firstPosition.GetComponentInChildren<z_BallPlayer>()!=null && !player.firstPosition.GetComponentInChildren<z_BallPlayer>().rainbow)  // если в первой интерпретации нет шарика, то работаем во второй
            player.firstPosition.GetComponentInChildren<z_BallPlayer>().MakeElectric(); // делаем шарик электрическим
            else
                player.secondPosition.GetComponentInChildren<z_BallPlayer>().MakeElectric();
        }

    }
}
