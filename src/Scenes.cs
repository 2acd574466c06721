/*
 * Builds each scene's objects in code. Register lists the scene names and passes Build along with
 * them; Build takes a name and creates the camera, game manager, background, shooter, pooled
 * prefabs, track with its ball manager and the bridge, then either the menu canvas and the duck,
 * or the gameplay canvas. The helpers Make, Label, Button and Switch create objects and their UI
 * parts, and most buttons are wired straight to methods of z_CanvasGameplay or z_CanvasMenu. The
 * order in which children are made matters, because other code finds some of them by child index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using SWS;

/// <summary>
/// Builds the scenes in code, as the Unity scenes hold them: the objects, their child order and
/// their inspector values. The build order is Menu, then Level1..Level100; one track layout serves
/// every level. Art is blank placeholders. Setting BALLS_DEBUG to 1 turns on the ball manager's
/// debug mode, the inspector's checkbox.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// colourNames and colours are parallel arrays: index i of one names index i of the other, and
    /// GameManager walks colours.Length while indexing colourNames, so both must keep the same
    /// length.
    /// </summary>
    static readonly string[] colourNames = { "Red", "Green", "Blue", "Yellow", "Purple", "Orange" };
    static readonly Color[] colours = { Color.red, new Color(0, 0.8f, 0), new Color(0, 0.3f, 1), Color.yellow, new Color(0.6f, 0, 0.8f), new Color(1, 0.5f, 0) };

    public static void Register()
    {
        // The list puts Menu at index 0 and LevelN at index N, 101 names in all.
        List<string> order = new List<string> { "Menu" };
        for (int i = 1; i <= 100; i++)
        {
            order.Add("Level" + i);
        }
        Engine.RegisterScenes(order, Build);
    }

    static void Build(string scene)
    {
        // Any scene other than "Menu" counts as a level and gets the gameplay canvas.
        bool menu = scene == "Menu";
        GameObject cam = Make("Main Camera", null);
        cam.tag = "MainCamera";
        // The camera sits at z = -10, in front of everything built here, which lies between z = 0
        // and z = -2.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 6;
        cam.AddComponent<z_CameraGameplay>();

        z_GameManager gameManager = GameManager(menu);
        GameObject background = Make("Background", null);
        background.tag = "Background";
        background.AddComponent<z_CanvasBackground>();
        Make("Image", background.transform).AddComponent<Image>();
        // The game manager keeps a reference to the shooter made here.
        gameManager.player = Player();
        Pool();
        z_BallManager manager = BallManager();
        // The bridge is given the ball manager, so the manager is made first.
        Bridge(manager);
        if (menu)
        {
            MenuCanvas();
            GameObject duck = Make("Duck", null);
            duck.transform.position = new Vector3(4, -1.5f, -2);
            duck.AddComponent<SpriteRenderer>();
            duck.AddComponent<Animator>();
            duck.AddComponent<CircleCollider2D>().radius = 0.8f;
            duck.AddComponent<z_Duck>();
        }
        else
        {
            GameplayCanvas();
        }
    }

    /// <summary>
    /// SetParent with false keeps the local values, so positions set afterwards on children are
    /// local to the parent; a null parent leaves the object at the scene root. Passing active =
    /// false is how panels start hidden until opened.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Text Label(Transform parent, string name, string text)
    {
        // The label is a child object named name, carrying a Text with the given string.
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    // A button whose OnClick entry calls click, as the scene wires it.
    static GameObject Button(Transform parent, string name, UnityAction click)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        // The listener is added in code, so it does not appear among the button's persistent
        // OnClick entries.
        go.AddComponent<Button>().onClick.AddListener(click);
        return go;
    }

    // A switch button with its on and off icons as children 0 and 1.
    static void Switch(Transform parent, string name, UnityAction click)
    {
        // The On and Off icons are made after the button itself, which makes them children 0 and
        // 1.
        Transform sw = Button(parent, name, click).transform;
        Make("On", sw).AddComponent<Image>();
        Make("Off", sw).AddComponent<Image>();
    }

    static Material Paint(string name, Color color)
    {
        // The material's name is what Host prints as a ball's colour.
        return new Material { name = name, color = color };
    }

    static z_GameManager GameManager(bool menu)
    {
        GameObject go = Make("GameManager", null);
        go.tag = "GameManager";
        z_GameManager gm = go.AddComponent<z_GameManager>();
        // The menu's balls roll on behind it and its goal is never reached.
        gm.ballGoal = menu ? 100000 : 50;
        gm.possibleTypes = 4;
        gm.chanceOfSameType = 0.3f;
        // MinMaxRange.GetRandomValue draws a float between 10 and 20.
        gm.PowerUpTime = new MinMaxRange { rangeStart = 10, rangeEnd = 20 };
        gm.ballsRollingTime = 2.5f;
        gm.startBallSpeed = 8;
        gm.ballsSpeed = 1;
        gm.firstBorder = 15;
        gm.secondBorder = 7;
        gm.slowdownMultiplier = 0.6f;
        gm.triggerRainbowBalls = 5;
        gm.triggerRainbowChance = 0.3f;
        gm.laserDuration = 5;
        gm.powerupSlowdownMultiplier = 0.5f;
        gm.powerupSlowdownDuration = 5;
        gm.knockbackAmount = 15;
        gm.explosionRadius = 1.6f;
        gm.lightningSize = new Vector2(0.5f, 0.5f);
        gm.lightningDistance = 20;
        // One material is made for each entry in colours, named after the matching colour name.
        gm.ballMaterials = new Material[colours.Length];
        for (int i = 0; i < colours.Length; i++)
        {
            gm.ballMaterials[i] = Paint(colourNames[i], colours[i]);
        }
        // The rainbow material is white and is named "Rainbow", so Host reports it by that name.
        gm.rainbowMaterial = Paint("Rainbow", Color.white);
        return gm;
    }

    static z_Player Player()
    {
        GameObject go = Make("Player", null);
        go.tag = "Player";
        // With the shooter at (0.75, -0.5, -2), FirstPosition sits at world (0.75, 0.1, -2) and
        // SecondPosition at (0.75, -1.1, -2).
        go.transform.position = new Vector3(0.75f, -0.5f, -2);
        go.AddComponent<SpriteRenderer>();
        z_Player player = go.AddComponent<z_Player>();
        player.firstPosition = Make("FirstPosition", go.transform).transform;
        player.firstPosition.localPosition = new Vector3(0, 0.6f, 0);
        player.secondPosition = Make("SecondPosition", go.transform).transform;
        player.secondPosition.localPosition = new Vector3(0, -0.6f, 0);
        // The laser starts inactive, and Host reports "laser on" only while it is active.
        player.laser = Make("Laser", go.transform, false);
        player.laser.AddComponent<SpriteRenderer>();
        return player;
    }

    static void Pool()
    {
        GameObject ball = Make("Ball3D", null);
        ball.tag = "Ball";
        // The ball prefab's layer is the same "Balls" layer that BallManager builds ballMask from.
        ball.layer = LayerMask.NameToLayer("Balls");
        splineMove move = ball.AddComponent<splineMove>();
        move.pathType = PathType.CatmullRom;
        move.pathMode = PathMode.TopDown2D;
        ball.AddComponent<CircleCollider2D>().isTrigger = true;
        z_Ball zBall = ball.AddComponent<z_Ball>();
        // powerupSprites is indexed by power-up number minus one in z_Ball.GivePowerUp, so this
        // order must follow the numbers 1 to 5: for example number 4, explosion, maps to index 3,
        // "Explosion".
        zBall.powerupSprites = new Sprite[5];
        string[] marks = { "Laser", "Slowdown", "Knockback", "Explosion", "Electric" };
        for (int i = 0; i < marks.Length; i++)
        {
            zBall.powerupSprites[i] = new Sprite { name = marks[i] };
        }
        // The child order Sphere, Shine, Mark matters: z_Ball takes child 0 as its sphere, and its
        // sprite list holds Shine at index 0 and Mark at index 1, the renderer it uses for the
        // power-up mark.
        Make("Sphere", ball.transform).AddComponent<Renderer>();
        Make("Shine", ball.transform).AddComponent<SpriteRenderer>().sortingLayerName = "BallsUp";
        SpriteRenderer mark = Make("Mark", ball.transform).AddComponent<SpriteRenderer>();
        mark.sortingLayerName = "BallsUp";
        mark.enabled = false;
        // The electric effect starts inactive and is turned on only for a ball given power-up 5.
        GameObject electric = Make("Electric", ball.transform, false);
        electric.AddComponent<ParticleSystem>();
        electric.AddComponent<Renderer>().sortingLayerName = "BallsUp";

        GameObject shot = Make("BallPlayer", null);
        Rigidbody2D body = shot.AddComponent<Rigidbody2D>();
        // A gravity scale of 0 keeps the shot from falling.
        body.gravityScale = 0;
        shot.AddComponent<CircleCollider2D>().isTrigger = true;
        shot.AddComponent<z_BallPlayer>();
        Make("Sphere", shot.transform).AddComponent<Renderer>();
        Make("Shine", shot.transform).AddComponent<SpriteRenderer>();
        GameObject lightning = Make("Lightning", shot.transform);
        lightning.AddComponent<ParticleSystem>();
        lightning.AddComponent<Renderer>();

        GameObject text = Make("TextInfo", null);
        // Host prints messages from TextMesh objects named "Text", so this child is the one that
        // gets reported.
        Make("Text", text.transform).AddComponent<TextMesh>();
        Make("Shadow", text.transform).AddComponent<TextMesh>();

        ObjectPool pool = Make("ObjectPool", null).AddComponent<ObjectPool>();
        // ObjectPool looks prefabs up by name, so these object names are the strings callers ask
        // for.
        pool.objectPrefabs = new GameObject[] { ball, shot, Explosion("ExplodeForBall"), Explosion("ExplodeForBomb"), text };
        // amountToBuffer is read by the same index as objectPrefabs: 120 balls, 4 shots, 20 ball
        // explosions, 3 bomb explosions and 10 messages are made ready.
        pool.amountToBuffer = new int[] { 120, 4, 20, 3, 10 };
        foreach (GameObject prefab in pool.objectPrefabs)
        {
            Engine.MakePrefab(prefab);
        }
    }

    static GameObject Explosion(string name)
    {
        GameObject go = Make(name, null);
        go.AddComponent<ParticleSystem>();
        Make("Flash", go.transform).AddComponent<ParticleSystem>();
        Make("Sparks", go.transform).AddComponent<ParticleSystem>();
        return go;
    }

    /// <summary>
    /// The track comes in from the left, circles the shooter, crosses under its own bridge and
    /// winds outward to the gate. Balls spawn at waypoint 2, off screen, with room behind it for
    /// the debug chain. Other vertices are about two units apart, save the bridge, which is one
    /// segment from its first point to its second.
    /// </summary>
    static z_BallManager BallManager()
    {
        Ferr2D_Path track = Make("Track", null).AddComponent<Ferr2D_Path>();
        // The first three vertices lie 6 units apart on y = 2.5, so waypoint 2 is (-11, 2.5).
        track.pathVerts = new List<Vector2> { new Vector2(-23, 2.5f), new Vector2(-17, 2.5f), new Vector2(-11, 2.5f) };
        // From (-11, 2.5) to (7.5, 2.5) is 18.5 units, which Line splits into 10 steps of 1.85.
        Line(track.pathVerts, 7.5f, 2.5f);
        Line(track.pathVerts, 7.5f, -3.5f);
        Line(track.pathVerts, -6, -3.5f);
        Line(track.pathVerts, -6, 0);
        // Adding (-6, 5) directly keeps the bridge as one 5-unit segment; Line would have split it
        // into 3 steps.
        track.pathVerts.Add(new Vector2(-6, 5));
        Line(track.pathVerts, 9.5f, 5);
        Line(track.pathVerts, 9.5f, -5.2f);
        Line(track.pathVerts, -9.5f, -5.2f);
        // The track ends at (-9.5, 0.5), the same point as the gate below.
        Line(track.pathVerts, -9.5f, 0.5f);

        GameObject gate = Make("Gate", null);
        gate.transform.position = new Vector3(-9.5f, 0.5f, 0);
        gate.AddComponent<SpriteRenderer>();
        gate.AddComponent<Animator>();

        GameObject runner = Make("Runner", null);
        for (int i = 1; i <= 4; i++)
        {
            Make("Car" + i, runner.transform).AddComponent<SpriteRenderer>();
        }
        Engine.MakePrefab(runner);

        GameObject go = Make("BallManager", null);
        go.AddComponent<PathManager>();
        z_BallManager manager = go.AddComponent<z_BallManager>();
        manager.debug = Environment.GetEnvironmentVariable("BALLS_DEBUG") == "1";
        manager.types = new int[] { 0, 0, 1, 1, 0, 0, 2, 2, 3, 3, 2, 2 };
        manager.ferrPath = new Ferr2D_Path[] { track };
        manager.gameover = gate.AddComponent<z_Gameover>();
        // A bitmask with only the "Balls" layer's bit set.
        manager.ballMask = 1 << LayerMask.NameToLayer("Balls");
        manager.runnerPrefab = runner;
        return manager;
    }

    /// <summary>
    /// Appends points from the last vertex to (x, y) in equal steps of at most 2 units, leaving out
    /// the start (already in the list) and ending exactly on (x, y). From (7.5, 2.5) to (7.5, -3.5)
    /// is 6 units, so 3 points are added: y = 0.5, -1.5 and -3.5.
    /// </summary>
    static void Line(List<Vector2> verts, float x, float y)
    {
        Vector2 from = verts[verts.Count - 1], to = new Vector2(x, y);
        int steps = (int)Math.Ceiling(Vector2.Distance(from, to) / 2f);
        for (int i = 1; i <= steps; i++)
        {
            verts.Add(from + (to - from) * ((float)i / steps));
        }
    }

    /// <summary>
    /// The bridge carries the track over its own entry at (-6, 2.5): the balls on it grow, and the
    /// balls passing under it go in at BridgeEnter and come out at BridgeExit.
    /// </summary>
    static void Bridge(z_BallManager manager)
    {
        GameObject bridge = Make("Bridge", null);
        // (-6, 2.5) is where the entry line on y = 2.5 crosses the vertical segment from (-6, 0)
        // to (-6, 5).
        bridge.transform.position = new Vector3(-6, 2.5f, -1.5f);
        bridge.AddComponent<SpriteRenderer>();
        bridge.AddComponent<z_Bridge>().ballManager = manager;

        GameObject scale = Make("BridgeScale", bridge.transform);
        // The trigger is 1.2 wide and 5.5 tall around y = 2.5, covering y -0.25 to 5.25, a little
        // more than the 5-unit segment between Point1 and Point2.
        scale.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 5.5f);
        scale.GetComponent<BoxCollider2D>().isTrigger = true;
        scale.AddComponent<z_BridgeScale>().maxScale = 0.5f;
        Make("Point1", scale.transform).transform.position = new Vector3(-6, 0, 0);
        Make("Point2", scale.transform).transform.position = new Vector3(-6, 5, 0);

        // The entry straight runs left to right, so a ball passes BridgeEnter at x = -7.5 before
        // BridgeExit at x = -4.5, 1.5 units on either side of the bridge.
        Zone("BridgeEnter", bridge.transform, -7.5f).AddComponent<z_BridgeEnter>();
        Zone("BridgeExit", bridge.transform, -4.5f).AddComponent<z_BridgeExit>();
    }

    static GameObject Zone(string name, Transform parent, float x)
    {
        GameObject zone = Make(name, parent);
        zone.transform.position = new Vector3(x, 2.5f, 0);
        BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
        // Each zone is a 0.4 by 1 trigger on the entry line.
        box.size = new Vector2(0.4f, 1);
        box.isTrigger = true;
        return zone;
    }

    static void GameplayCanvas()
    {
        // The canvas's direct children are HUD, PauseMenu, WinMenu, LoseMenu, Guide, the three
        // offers and Congrats; only HUD starts active. These are the panels Host.Show lists.
        GameObject go = Make("CanvasGameplay", null);
        go.tag = "CanvasGameplay";
        go.AddComponent<Canvas>();
        z_CanvasGameplay c = go.AddComponent<z_CanvasGameplay>();
        c.sliderTiling = 0.5f;
        Transform root = go.transform;

        Transform top = Make("Top", Make("HUD", root).transform).transform;
        Button(top, "Pause", c.Pause);
        GameObject slider = Make("ProgressSlider", top);
        slider.tag = "ProgressSlider";
        slider.AddComponent<Slider>();
        Make("Fill", slider.transform).AddComponent<Image>().material = new Material { name = "SliderFill" };
        Make("Stripes", slider.transform).AddComponent<Image>().material = new Material { name = "SliderStripes" };
        // The score label carries the "Score" tag as well as its name.
        Label(top, "Score", "00000").gameObject.tag = "Score";
        Make("Frame", top).AddComponent<Image>();
        Transform level = Make("Level", top).transform;
        Make("Icon", level).AddComponent<Image>();
        Label(level, "Number", "Lvl");

        Transform pause = Make("PauseMenu", root, false).transform;
        Label(pause, "Title", "Pause");
        Button(pause, "Resume", c.Unpause);
        Switch(pause, "Sound", c.SoundsSwitch);
        Switch(pause, "Music", c.MusicSwitch);
        Button(pause, "Restart", c.RestartLevel);
        Button(pause, "Menu", c.GotoMenu);
        Button(pause, "Rate", c.FinalRate);
        Button(pause, "MoreGames", c.MoreGames);
        Button(pause, "Leaderboard", c.ShowLeaderboard);

        Transform win = Make("WinMenu", root, false).transform;
        Label(win, "Title", "Level complete!");
        Transform winPanel = Make("Panel", win).transform;
        Make("Stars", winPanel);
        Transform scores = Make("Scores", winPanel).transform;
        // An empty row makes a separator object named "Line" with no labels; the other rows get a
        // Name label and an empty Value label.
        string[] rows = { "Score", "Combo bonus", "Time", "Time bonus", "", "Total", "Best" };
        foreach (string row in rows)
        {
            Transform r = Make(row == "" ? "Line" : row, scores).transform;
            if (row != "")
            {
                Label(r, "Name", row);
                Label(r, "Value", "");
            }
        }
        Button(win, "Next", c.NextLevel);
        Button(win, "Restart", c.RestartLevel);
        Button(win, "Menu", c.GotoMenu);

        Transform lose = Make("LoseMenu", root, false).transform;
        Label(lose, "Title", "Level failed");
        Button(lose, "Restart", c.RestartLevel);
        Button(lose, "Menu", c.GotoMenu);

        Guide(root, c.GuideSlide, c.GuideToggle);
        Offer(root, "AdsGameover", "Watch an ad to push the balls back?", c.AdsGameoverButton);
        Offer(root, "AdsPowerups", "Watch an ad to get power-ups more often?", c.AdsPowerupsButton);
        Offer(root, "RatePopup", "Do you like the game? Rate it!", c.RateUsButton);

        // The panel holds the closing text and the three social buttons; its Menu button sits
        // outside that inner panel.
        Transform congrats = Make("Congrats", root, false).transform;
        Label(congrats, "Title", "Congratulations!");
        Transform panel = Make("Panel", congrats).transform;
        Label(panel, "Text", "You have finished every level.");
        Label(panel, "Follow", "Follow us:");
        Make("Icons", panel);
        Transform social = Make("Social", panel).transform;
        Button(social, "Twitter", c.GoToTwitter);
        Button(social, "Vk", c.GoToVk);
        Button(social, "Facebook", c.GoToFacebook);
        Button(congrats, "Menu", c.GotoMenu);
    }

    // Four slides, each with its next button, and the "don't show again" toggle.
    static void Guide(Transform root, UnityAction next, UnityAction<bool> toggle)
    {
        // The guide starts hidden; each slide is a child named "Slide" in display order.
        Transform guide = Make("Guide", root, false).transform;
        string[] slides =
        {
            "Tap to aim, release to shoot.",
            "Three balls of a colour burst.",
            "Burst the power-up balls for laser, slowdown, knockback, explosion and lightning.",
            "Don't let the balls reach the gate!"
        };
        foreach (string slide in slides)
        {
            Transform s = Make("Slide", guide).transform;
            Label(s, "Text", slide);
            Button(s, "GuideNext", next);
        }
        // onValueChanged passes the new bool state to the toggle handler.
        Make("DontShowAgain", guide).AddComponent<Toggle>().onValueChanged.AddListener(toggle);
    }

    // A question with its yes and no buttons.
    static void Offer(Transform root, string name, string question, UnityAction<bool> answer)
    {
        // The yes and no buttons are named after their panel, such as "AdsGameoverYes", so their
        // names do not repeat across the offers.
        Transform offer = Make(name, root, false).transform;
        Label(offer, "Question", question);
        // The lambdas adapt the one bool handler into two parameterless click actions, true for
        // yes and false for no.
        Button(offer, name + "Yes", () => answer(true));
        Button(offer, name + "No", () => answer(false));
    }

    static void MenuCanvas()
    {
        GameObject go = Make("CanvasMenu", null);
        go.AddComponent<Canvas>();
        z_CanvasMenu c = go.AddComponent<z_CanvasMenu>();
        // The locked colour is also used below as the starting colour of every map path piece.
        c.pathColorLocked = Color.gray;
        c.pathColorUnlocked = Color.yellow;
        Transform root = go.transform;

        Transform main = Make("MainPanel", root).transform;
        Button(main, "Play", c.OpenWorldMap);
        Button(main, "Statistics", c.OpenStatsScreen);
        Button(main, "Guide", c.OpenGuide);
        Button(main, "MoreGames", c.MoreGames);
        Button(main, "RateUs", c.RateUs);
        Switch(main, "Music", c.MusicSwitch);
        Switch(main, "Sound", c.SoundsSwitch);
        Button(main, "Quit", c.QuitGame);

        Transform decor = Make("Decor", root).transform;
        decor.gameObject.AddComponent<z_MenuDecor>();
        // Both decor images start inactive.
        Make("MapBackdrop", decor, false).AddComponent<Image>();
        Make("Clouds", decor, false).AddComponent<Image>();

        Transform worlds = Make("Worlds", root).transform;
        for (int w = 1; w <= 10; w++)
        {
            // Every world screen starts hidden and has its own close button and ten level buttons.
            Transform world = Make("World" + w, worlds, false).transform;
            Button(world, "CloseWorld", c.CloseWorldScreen);
            Transform levels = Make("Levels", world).transform;
            for (int k = 1; k <= 10; k++)
            {
                // The button's listener is added by z_CanvasMenu.Start.
                Transform level = Make("Level" + ((w - 1) * 10 + k), levels).transform;
                // The level button's children are Frame, Number and Lock, as indexes 0, 1 and 2;
                // Host relies on that order to spot a locked level.
                level.gameObject.AddComponent<Button>();
                Make("Frame", level).AddComponent<Image>();
                Label(level, "Number", "");
                Make("Lock", level).AddComponent<Image>();
            }
        }

        Transform stats = Make("Statistics", root, false).transform;
        Label(stats, "Title", "Statistics");
        Button(stats, "CloseStats", c.CloseStatsScreen);
        Make("Frame", stats).AddComponent<Image>();
        Transform table = Make("Table", stats).transform;
        Make("Header", table);
        Transform statRows = Make("Rows", table).transform;
        // Each statistic row has a Name label and a Value label that starts at "0".
        string[] names = { "Total score", "Balls burst", "Best combo", "Lasers", "Slowdowns", "Knockbacks", "Explosions", "Lightnings", "Rainbow balls" };
        foreach (string name in names)
        {
            Transform r = Make(name, statRows).transform;
            Label(r, "Name", name);
            Label(r, "Value", "0");
        }

        // The menu gets the same guide as the levels, wired to z_CanvasMenu's handlers.
        Guide(root, c.GuideSlide, c.GuideToggle);

        Transform map = Make("WorldMap", root, false).transform;
        Transform path = Make("Path", map).transform;
        // Nine path pieces lie between the ten chapters, and all start in the locked colour.
        for (int i = 1; i <= 9; i++)
        {
            Make("Piece" + i, path).AddComponent<Image>().color = c.pathColorLocked;
        }
        Transform chapters = Make("Chapters", map).transform;
        for (int n = 1; n <= 10; n++)
        {
            // The copy is taken because a C# for loop shares one variable across iterations:
            // lambdas capturing n directly would all see 11 once the loop ends, while chapter
            // gives each button its own number.
            int chapter = n;
            Transform button = Button(chapters, "Chapter" + n, () => c.OpenChapterRequest(chapter)).transform;
            Make("Icon", button).AddComponent<Image>();
            Label(button, "Number", n.ToString());
            // The first world is never locked.
            Make("Lock", button, n > 1).AddComponent<Image>();
        }
        Button(map, "CloseMap", c.CloseWorldMap);
    }
}
