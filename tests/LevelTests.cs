/*
 * Drives levels through the host and checks each level job against the game's state, saved prefs,
 * sound switches, ads and the log. Each test starts with Start or StartChain, which give it a
 * fresh prefs file. It then moves time with host.Wait, WaitFor or host commands, and reads balls,
 * player and canvas through GameTest's helpers. Calling Start again inside a test replaces the
 * host and prefs, so later asserts see only the new run.
 */
using System.Linq;
using CyneVik.Ads;
using CyneVik.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each level job of JOBS.md, through the host's commands.
/// </summary>
public class LevelTests : GameTest
{
    [Fact]
    public void Job01_LevelStartsAfterItsRunnerInItsWorld()
    {
        // hasRated=1 keeps the rating prompt shut; Job11 shows it opening on level ten without it.
        Start("Level35", "Level=35 hasRated=1");
        // The balls' waypoint path has one waypoint for each raw vertex of the first ferr path.
        Assert.Equal(Manager.ferrPath[0].GetVertsRaw().Count, Manager.swsPath.waypoints.Length);
        host.Wait(0.5f);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Runner"));
        Assert.Empty(Balls);
        WaitFor(() => Balls.Count > 0, 5);
        Assert.Null(GameObject.FindGameObjectWithTag("Runner"));
        host.Wait(1);
        // A second after the first balls they roll at startBallSpeed, and after ballsRollingTime
        // more at ballsSpeed.
        Assert.Equal(Game.startBallSpeed, Balls[0].path.speed);
        host.Wait(Game.ballsRollingTime);
        Assert.Equal(Game.ballsSpeed, Balls[0].path.speed);
        Assert.True(Game.levelTime > 3);
        Assert.Equal(3, GameObject.FindGameObjectWithTag("Background").GetComponent<z_CanvasBackground>().finalNum);
        Assert.Equal("lava", AkSoundEngine.Switches["levelWorld"]);
    }

    [Fact]
    public void Job02_ShotJoinsTheChainAndThreeOfAColourBurst()
    {
        // Chain 0,0,1,1: a colour 0 shot at the second ball makes three 0s, which burst and leave
        // 1,1; the 30 points, slider value 3 and totalBalls 3 all come from those three balls.
        StartChain("Level1", "", 0, 0, 1, 1);
        Shoot(Balls[1], 0);
        Assert.Equal(new[] { 1, 1 }, Types);
        Assert.Equal(30, Game.score);
        Assert.Equal(3, Game.canvas.slider.value);
        Assert.Equal(3, Pref("totalBalls"));
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "+30");
        Assert.Equal(1, Slot(Player.firstPosition).myType);
        Assert.Equal(1, Slot(Player.secondPosition).myType);

        // A protection collider in the shot's way stops it.
        StartChain("Level1", "", 0, 0, 1, 1);
        // A 20 by 0.5 box on the Protection layer at y 1 lies across the shot's way; with it the
        // chain keeps all four balls.
        GameObject wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Protection") };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(20, 0.5f);
        wall.transform.position = new Vector3(0, 1, 0);
        Shoot(Balls[1], 0);
        Assert.Equal(new[] { 0, 0, 1, 1 }, Types);
    }

    [Fact]
    public void Job03_BurstInsideTheChainHoldsTheFrontAndTheMagnetPullsItBack()
    {
        // A colour 0 shot at the fourth ball, with no wait, bursts the 0s and leaves 1,1 and
        // 1,1,2,2 with a gap between while the front part waits.
        StartChain("Level1", "", 1, 1, 0, 0, 1, 1, 2, 2);
        Shoot(Balls[3], 0, 0);
        WaitFor(() => Balls.Count == 6, 1);
        Assert.Equal(new[] { 1, 1, 1, 1, 2, 2 }, Types);
        Assert.True(Balls[1].waiting);
        // Once the gap closes, the four 1s burst and leave 2,2; the two bursts give chain combo 1
        // and 70 points, and the front still moves back.
        WaitFor(() => Balls.Count == 2, 3);
        Assert.Equal(new[] { 2, 2 }, Types);
        Assert.Equal(1, Game.chainCombo);
        Assert.Equal(70, Game.score);
        Assert.True(Balls[0].moving < 0);

        // A shot at the front while the chain goes back, then one inside it once it goes on: the
        // front part eases forward and is not pushed at once.
        StartChain("Level1", "", 0, 1, 2, 3, 0, 1, 2, 3);
        Run("key E");
        Shoot(Balls[0], 2);
        WaitFor(() => Balls.All(b => b.moving == 0), 3);
        // Key E has sent the chain back; now a colour 3 shot lands inside with no wait, and 1/60 s
        // steps catch the frame the count reaches 10 (eight balls and two shots, none making three
        // of a colour), when the front must already move forward.
        Shoot(Balls[5], 3, 0);
        WaitFor(() => Balls.Count == 10, 1, 1f / 60);
        Assert.True(Balls[0].moving > 0);
    }

    [Fact]
    public void Job04_PowerUpsComeAtRandomAndTheirBallGivesThemWhenItBursts()
    {
        Start("Level1");
        // A range of 1 to 1 second brings power-ups well within the eight second wait.
        Game.PowerUpTime = new MinMaxRange { rangeStart = 1, rangeEnd = 1 };
        WaitFor(() => Balls.Any(b => b.powerupNum > 0), 8);
        z_Ball ball = Balls.First(b => b.powerupNum > 0);
        Assert.InRange(ball.powerupNum, 1, 5);
        Assert.True(ball.sprs[1].enabled);

        StartChain("Level1", "", 0, 0, 0, 1);
        // Power-up 1 on the middle 0 of 0,0,0,1 is given when that ball bursts: the laser, counted
        // in totalLaser.
        Balls[1].GivePowerUp(1);
        Shoot(Balls[1], 0);
        Assert.True(Player.laser.activeSelf);
        Assert.Equal(1, Pref("totalLaser"));

        // The lightning's box turns with the aim: a ball 0.8 from its line, outside the box, stays.
        StartChain("Level1", "", 0, 1, 2, 3, 0, 1, 2, 3);
        Run("key T");
        z_Ball kept = Balls[4];
        Vector3 to = kept.transform.position - Player.transform.position;
        Vector3 aim = Player.transform.position + Quaternion.Euler(0, 0, (float)System.Math.Asin(0.8f / to.magnitude) * Mathf.Rad2Deg) * to;
        host.Tap(aim.x, aim.y);
        Assert.True(Balls.Count < 8);
        Assert.Contains(kept, Balls);
    }

    [Fact]
    public void Job05_DangerNearTheGateSlowsTheBallsUntilTheyArePushedAway()
    {
        Start("Level1");
        // Danger state 1 brings danger music and speed 0.6; state 2 brings 0.36, which is 0.6 ×
        // 0.6.
        WaitFor(() => Manager.gameover.anim.GetInteger("dangerState") == 1, 100);
        Assert.Equal("dangerMusic", AkSoundEngine.Switches["levelMusic"]);
        Assert.Equal(0.6f, Balls[0].path.speed, 3);
        WaitFor(() => Manager.gameover.anim.GetInteger("dangerState") == 2, 30);
        Assert.Equal(0.36f, Balls[0].path.speed, 3);
        // Five knockbacks half a second apart end the danger: state 0, calm music and speed 1.
        for (int i = 0; i < 5; i++)
        {
            Run("key E", "wait 0.5");
        }
        Assert.Equal(0, Manager.gameover.anim.GetInteger("dangerState"));
        Assert.Equal("calmMusic", AkSoundEngine.Switches["levelMusic"]);
        Assert.Equal(1f, Balls[0].path.speed, 3);
    }

    [Fact]
    public void Job06_BallAtTheGateLosesTheLevel()
    {
        Start("Level1");
        WaitFor(() => Game.gameoverBool, 120);
        Assert.Contains("[sound] lose", log.ToString());
        Assert.Contains("level fail", GameAnalytics.Events);
        Assert.All(Game.canvas.slider.GetComponentsInChildren<Image>(), i => Assert.Equal(Color.red.ToString(), i.color.ToString()));
        WaitFor(() => Open("LoseMenu"), 10);
        Assert.Empty(Balls);
        // Restart makes this the second try (curTry 2), which opens the power-up offer, declined
        // next.
        Run("click Restart", "wait 0.1");
        Assert.False(Open("LoseMenu"));
        Assert.Equal(2, Pref("curTry"));
        Run("click AdsPowerupsNo");
        // Speed 20 brings a ball to the gate fast; on the second try that opens the knockback
        // offer, and declining it leads to the lose menu.
        Game.ballsSpeed = 20;
        WaitFor(() => Open("AdsGameover"), 60);
        Run("click AdsGameoverNo");
        WaitFor(() => Open("LoseMenu"), 20);
        Run("click Menu", "wait 0.1");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void Job07_EmptyTrackAfterTheGoalWinsTheLevel()
    {
        StartChain("Level10", "hasRated=1", 0, 0);
        // With a goal of 3, the colour 0 shot bursts with both 0s, reaching the goal and emptying
        // the track.
        Game.ballGoal = 3;
        AdManager.Instance.Shown.Clear();
        Shoot(Balls[0], 0);
        Assert.True(Game.goalReached);
        Assert.Equal(Color.green.ToString(), Game.canvas.slider.GetComponentInChildren<Image>().color.ToString());
        WaitFor(() => Open("WinMenu"), 6);
        Assert.Equal(11, Pref("Level"));
        Transform scores = Game.canvas.transform.GetChild(2).GetChild(1).GetChild(1);
        // The time bonus drops 10 per whole second: at levelTime 12.7 it is 3000 − 120 = 2880, and
        // with 30 for the burst and 100 more the total is 3010.
        int timeBonus = 3000 - (int)Game.levelTime * 10;
        Assert.Equal((30 + 100 + timeBonus).ToString(), scores.GetChild(5).GetChild(1).GetComponent<Text>().text);
        Assert.Equal(30 + 100 + timeBonus, Pref("bestScoreLevel10"));
        // Leaderboard scores are indexed from 0, so level 10 sits at 9, as Job11's "show
        // leaderboard 9" also shows.
        Assert.Equal(30 + 100 + timeBonus, GpGames.Scores[9]);
        Assert.Contains(0, GpGames.Unlocked);
        Assert.Contains("finish10lv", Click4OfferEventTracker.Sent);
        Assert.Contains("full-screen", AdManager.Instance.Shown);
        Run("click Next", "wait 0.1");
        Assert.Equal("Level11", Scene);
        Assert.Equal(11, Pref("CurrentLevel"));
    }

    [Fact]
    public void Job08_PauseMenuStopsTimeAndSavesTheSwitches()
    {
        Start("Level1", "Music=1 Sounds=1");
        Run("wait 5", "click Pause");
        Assert.True(Open("PauseMenu"));
        Assert.Equal(0, Time.timeScale);
        // Time is stopped, so a second later the first ball is where it was.
        Vector3 before = Balls[0].transform.position;
        Run("wait 1", "click Music", "click Sound");
        Assert.Equal(before, Balls[0].transform.position);
        Assert.Equal(0, Pref("Music"));
        Assert.Equal(0, Pref("Sounds"));
        Assert.Equal(0, AkSoundEngine.RtpcValues["musicState"]);
        Assert.Equal(0, AkSoundEngine.RtpcValues["sfxState"]);
        Run("click Resume", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Player.paused);
        Run("click Pause", "click Restart", "wait 0.1");
        Assert.Empty(Balls);
        Run("click Pause", "click Menu", "wait 0.1");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void Job09_GuideStopsTimeForItsFourSlides()
    {
        Start("Level1", "needGuide=1");
        Assert.True(Open("Guide"));
        Assert.Equal(0, Time.timeScale);
        // Three GuideNext reach the fourth slide, whose text Shown checks; the toggle saves
        // needGuide 0, and a fourth GuideNext closes the guide and lets time run.
        Run("click GuideNext", "click GuideNext", "click GuideNext", "toggle DontShowAgain");
        Assert.Contains("panel Guide: Don't let the balls reach the gate!", Shown());
        Assert.Equal(0, Pref("needGuide"));
        Run("click GuideNext");
        Assert.False(Open("Guide"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job10_SecondTryOffersPowerUpsAndAKnockbackAtTheGate()
    {
        Start("Level1");
        Assert.False(Open("AdsPowerups"));
        // No offer on the first try; Restart gives the second, and accepting narrows the power-up
        // gaps to 7.5 to 15 s.
        Run("click Pause", "click Restart", "wait 0.1");
        Assert.True(Open("AdsPowerups"));
        Run("click AdsPowerupsYes");
        Assert.Equal(7.5f, Game.PowerUpTime.rangeStart);
        Assert.Equal(15f, Game.PowerUpTime.rangeEnd);
        Assert.Contains("rewarded", AdManager.Instance.Shown);
        // At the gate time stops with a knockback offer; after accepting, totalKnockback reads 2
        // and the level goes on until lost, with no second offer.
        WaitFor(() => Open("AdsGameover"), 110);
        Assert.Equal(0, Time.timeScale);
        Run("click AdsGameoverYes", "wait 1.5");
        Assert.Equal(2, Pref("totalKnockback"));
        WaitFor(() => Game.gameoverBool, 60);
        Assert.False(Open("AdsGameover"));
    }

    [Fact]
    public void Job11_RatingPromptFromLevelTenAndThePagesOpen()
    {
        Start("Level10");
        // Without hasRated the prompt opens on level 10; accepting saves hasRated and leaves time
        // running.
        Assert.True(Open("RatePopup"));
        Run("click RatePopupYes");
        Assert.Equal(1, Pref("hasRated"));
        Assert.Equal(1, Time.timeScale);
        Run("click Pause", "click Rate", "click MoreGames", "click Leaderboard");
        Assert.Contains("OpenURL market://details?id=" + Application.bundleIdentifier, log.ToString());
        Assert.Contains("OpenURL market://developer?id=" + Application.companyName, log.ToString());
        Assert.Contains("show leaderboard 9", log.ToString());
    }

    [Fact]
    public void Job12_BallsHideUnderTheBridgeAndGrowOnIt()
    {
        Start("Level1");
        // Under the bridge a ball has no active collider and keeps the Balls sorting layer; on the
        // bridge it grows past 1.4, gains a collider and a z offset over 3, then returns to scale
        // 1.
        WaitFor(() => Balls.Any(b => b.underBridge), 10);
        z_Ball under = Balls.First(b => b.underBridge);
        Assert.False(under.activeCollider);
        Assert.All(under.sprs, s => Assert.Equal("Balls", s.sortingLayerName));
        WaitFor(() => Balls.Any(b => b.transform.localScale.x > 1.4f), 60);
        z_Ball top = Balls.First(b => b.transform.localScale.x > 1.4f);
        Assert.True(top.activeCollider);
        Assert.True(top.zOffsetImmediate > 3);
        WaitFor(() => top.transform.localScale.x == 1, 10);
    }

    [Fact]
    public void Job13_DebugKeys()
    {
        StartChain("Level1", "", 0, 1, 2, 3, 0, 1, 2, 3);
        Assert.Equal(new[] { 0, 1, 2, 3, 0, 1, 2, 3 }, Types);
        Run("key Q", "key W", "key E", "wait 0.2");
        Assert.True(Player.laser.activeSelf);
        Assert.Equal(0.5f, Balls[0].path.speed);
        Assert.True(Balls[0].moving < 0);
        // count is the number after the colour 1 shot joins; key F then removes one ball.
        int count = Balls.Count + 1;
        Shoot(Balls[4], 1);
        Run("key F");
        Assert.Equal(count - 1, Balls.Count);
        count = Balls.Count + 1;
        Shoot(Balls[1], 2);
        // Key R removes at least five balls from the count after the colour 2 shot.
        Run("key R");
        Assert.True(Balls.Count < count - 4);
        Run("key T", "key Y");
        Assert.True(Slot(Player.firstPosition).electric);
        Assert.True(Slot(Player.secondPosition).rainbow);
        Run("key Space", "wait 0.1");
        Assert.True(Game.goalReached);
    }

    [Fact]
    public void Job14_NarrowScreensWidenTheCamera()
    {
        // A 4:3 screen gets size 8 and 16:9 gets 6; both give a half width of about 10.67 (8 × 4/3
        // and 6 × 16/9).
        Start("Level1", "", 1024, 768);
        Assert.Equal(8f, Camera.main.orthographicSize, 2);
        Start("Level1");
        Assert.Equal(6f, Camera.main.orthographicSize);
    }

    [Fact]
    public void Job15_HudShowsTheLevelAndCountsTheScoreUp()
    {
        StartChain("Level7", "", 0, 0);
        Assert.Contains("Lvl 7", Shown());
        Material stripes = Game.canvas.slider.GetComponentsInChildren<Image>()[1].material;
        float offset = stripes.mainTextureOffset.x;
        Shoot(Balls[0], 0);
        Assert.NotEqual(offset, stripes.mainTextureOffset.x);
        Assert.Equal("00030", Game.canvas.score.text);
        // After IncreaseScore(100), one frame moves the shown score only from 30 to 36, so it
        // counts up over several frames.
        Game.IncreaseScore(100);
        host.Wait(1f / 60);
        Assert.Equal("00036", Game.canvas.score.text);
    }
}
