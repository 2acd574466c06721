/*
 * Tests the game rules by starting real levels through the helpers of GameTest and checking the
 * score, chain state, saved prefs and opened menus that result. Each test builds its own chain
 * with StartChain or Start and then acts through shots, taps and scripted Run steps. Some tests
 * clear the shared recorders (AdManager.Instance.Shown, GpGames.Scores) before acting, so that
 * emptiness afterwards means nothing was sent.
 */
using System.Linq;
using CyneVik.Ads;
using CyneVik.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the jobs rest on: scoring, gaps, power-ups, the win's bonuses and the tries.
/// </summary>
public class RulesTests : GameTest
{
    [Fact]
    public void CombosScoreFromTheThirdBurstInARowAndEndWhenAShotMisses()
    {
        StartChain("Level1", "", 0, 0, 1, 1, 2, 2, 3, 3);
        // Two bursts in a row give 60 points in total and no combo bonus yet.
        Shoot(Balls[0], 0);
        Shoot(Balls[0], 1);
        Assert.Equal(60, Game.score);
        Shoot(Balls[0], 2);
        // The third burst adds its own 30 points plus a 100-point combo bonus, and the text "Combo
        // x 3" is shown.
        Assert.Equal(60 + 30 + 100, Game.score);
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Combo x 3");
        Assert.Equal(3, Pref("maxCombo"));
        // After a tap at this point and a one-second wait, the combo count must be back at 0.
        Run("tap 0.75 -5.9", "wait 1");
        Assert.Equal(0, Game.playerCombo);
    }

    [Fact]
    public void HeldFrontChainGoesOnWithTheRearWhenTheyMeet()
    {
        StartChain("Level1", "", 1, 1, 0, 0, 2, 2);
        Shoot(Balls[3], 0, 0);
        WaitFor(() => Balls.Count == 4, 1);
        // While Balls[1] waits, the front chain, led by Balls[0], is held at speed 0.
        Assert.True(Balls[1].waiting);
        Assert.Equal(0, Balls[0].path.speed);
        WaitFor(() => !Balls[1].waiting, 5);
        Assert.Equal(Game.ballsSpeed, Balls[0].path.speed);
        // Once the chains join, the two touching balls sit exactly 1 apart on the path.
        Assert.Equal(1, Balls[1].path.tween.fullPosition - Balls[2].path.tween.fullPosition, 0);
        Assert.Equal(30, Game.score);

        // A front chain knocked back into the rear hands the rest of its push on.
        StartChain("Level1", "", 1, 1, 0, 0, 2, 2);
        Shoot(Balls[3], 0, 0);
        WaitFor(() => Balls.Count == 4, 1);
        // A knockback of 40 makes the front chain move backwards before it meets the rear one.
        Game.knockbackAmount = 40;
        Run("key E");
        // Stepping at 1/60 lets the check catch the frame at which the chains meet.
        WaitFor(() => !Balls[1].waiting, 1, 1f / 60);
        Assert.True(Balls[3].moving < -10);
        Assert.Equal(Balls[3].path.speed, Balls[0].path.speed);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void BurstBallGivesItsPowerUpAndABigBurstARainbowBall(int powerUp)
    {
        StartChain("Level1", "", 1, 0, 0, 0, 0, 2, 2, 3);
        // Case 0 sets the rainbow chance to 1, so the burst always gives a rainbow ball; the other
        // cases set it to 0 so that only the given power-up acts.
        Game.triggerRainbowChance = powerUp == 0 ? 1 : 0;
        if (powerUp > 0)
        {
            Balls[4].GivePowerUp(powerUp);
        }
        Shoot(Balls[2], 0);
        switch (powerUp)
        {
            case 0:
                Assert.True(Slot(Player.firstPosition).rainbow);
                Assert.Equal(1, Pref("totalRainbowBall"));
                break;
            case 2:
                // The slowed chain moves at the normal speed times the slowdown multiplier.
                Assert.Equal(Game.ballsSpeed * Game.powerupSlowdownMultiplier, Balls.Last().path.speed);
                Assert.Equal(1, Pref("totalSlowdown"));
                break;
            case 3:
                Assert.Contains(Balls, b => b.moving < 0);
                Assert.Equal(1, Pref("totalKnockback"));
                break;
            case 4:
                Assert.True(Balls.Count < 4);
                Assert.Equal(1, Pref("totalExplosion"));
                break;
            case 5:
                Assert.True(Slot(Player.firstPosition).electric);
                Assert.Equal(1, Pref("totalLightning"));
                int count = Balls.Count;
                Vector3 at = Balls.Last().transform.position;
                // Tapping a ball while the shooter is electric must remove balls and use up the
                // charge.
                host.Tap(at.x, at.y);
                Assert.True(Balls.Count < count);
                Assert.False(Slot(Player.firstPosition).electric);
                break;
        }
    }

    [Fact]
    public void SlowWinGetsNoTimeBonusAndKeepsABetterBestAndTheProgress()
    {
        StartChain("Level5", "Level=20 bestScoreLevel5=99999", 0, 0);
        Game.ballGoal = 3;
        Game.levelTime = 400;
        // Both recorders are cleared first, so that Empty at the end proves no score was posted
        // and no ad was shown.
        AdManager.Instance.Shown.Clear();
        GpGames.Scores.Clear();
        Shoot(Balls[0], 0);
        WaitFor(() => Open("WinMenu"), 6);
        // These child indices follow the layout of WinMenu, and changing that layout breaks the
        // checks below.
        Transform scores = Game.canvas.transform.GetChild(2).GetChild(1).GetChild(1);
        // With a level time of 400, the time bonus is reduced to 0 and shown in red.
        Assert.Equal("3000 - 3000 = 0", scores.GetChild(3).GetChild(1).GetComponent<Text>().text);
        Assert.Equal(Color.red.ToString(), scores.GetChild(3).GetChild(1).GetComponent<Text>().color.ToString());
        Assert.Equal("130", scores.GetChild(5).GetChild(1).GetComponent<Text>().text);
        Assert.Equal("99999", scores.GetChild(6).GetChild(1).GetComponent<Text>().text);
        // The stored best of 99999 is higher than this run's 130, so it is kept, and Level stays
        // at 20 because the finished level is below it.
        Assert.Equal(99999, Pref("bestScoreLevel5"));
        Assert.Equal(20, Pref("Level"));
        Assert.Empty(GpGames.Scores);
        Assert.Empty(AdManager.Instance.Shown);
    }

    [Fact]
    public void LastLevelOpensTheCongratulationsWithItsLinks()
    {
        StartChain("Level100", "Level=100 hasRated=1", 0, 0);
        Game.ballGoal = 3;
        Shoot(Balls[0], 0);
        WaitFor(() => Open("WinMenu"), 6);
        Assert.Equal(100, Pref("Level"));
        // Finishing level 100 unlocks achievement 3 and sends the "finish100lv" event.
        Assert.Contains(3, GpGames.Unlocked);
        Assert.Contains("finish100lv", Click4OfferEventTracker.Sent);
        Run("click Next", "wait 0.1");
        // Next stays on Level100 and opens Congrats instead of loading a new level.
        Assert.Equal("Level100", Scene);
        Assert.True(Open("Congrats"));
        Assert.False(Open("WinMenu"));
        Run("click Twitter", "click Vk", "click Facebook");
        Assert.Contains("OpenURL https://twitter.com/", log.ToString());
        Assert.Contains("OpenURL https://www.facebook.com/", log.ToString());
    }

    [Fact]
    public void TriesCountOnALevelAndTheMenuStartsThemOver()
    {
        Start("Level4", "Level=4 prevLvl=4 curTry=1");
        // With curTry=1 on the same level as prevLvl, the power-up offer opens.
        Assert.True(Open("AdsPowerups"));
        Run("click AdsPowerupsNo");
        // Declining the offer sets the power-up range start to 10 and resumes time at scale 1.
        Assert.Equal(10, Game.PowerUpTime.rangeStart);
        Assert.Equal(1, Time.timeScale);
        Run("click Pause", "click Menu", "wait 3");
        // Going to the menu resets the try count, so playing the level again counts as try 1 and
        // the offer does not open.
        Assert.Equal(0, Pref("curTry"));
        Run("click Play", "click Chapter1", "click Level4", "wait 0.1");
        Assert.Equal("Level4", Scene);
        Assert.Equal(1, Pref("curTry"));
        Assert.False(Open("AdsPowerups"));
    }
}
