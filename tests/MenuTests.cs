/*
 * Drives the Menu scene through the host and checks menu jobs against open panels, saved prefs,
 * logged sounds and links, ads and the host's quit flag. Menu gives the menu canvas's transform,
 * and several checks walk its children by index, so they follow the panel order of the scene.
 */
using System.Linq;
using CyneVik.Ads;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each menu job of JOBS.md, through the host's commands.
/// </summary>
public class MenuTests : GameTest
{
    static Transform Menu => Object.FindObjectsOfType<z_CanvasMenu>()[0].transform;

    [Fact]
    public void Job16_MenuShowsProgressWithBallsRollingBehind()
    {
        Start("Menu", "Level=35");
        host.Wait(4);
        Assert.Contains("[sound] menuMusic", log.ToString());
        Assert.InRange(GameObject.FindGameObjectWithTag("Background").GetComponent<z_CanvasBackground>().finalNum, 0, 3);
        // With Level=35 saved, the map's colours and markers and the level page show progress:
        // level 35 is open and the next level shows its lock.
        Transform map = Menu.GetChild(5);
        Assert.Equal(Color.yellow.ToString(), map.GetChild(0).GetChild(2).GetComponent<Image>().color.ToString());
        Assert.Equal(Color.gray.ToString(), map.GetChild(0).GetChild(3).GetComponent<Image>().color.ToString());
        Assert.False(map.GetChild(1).GetChild(3).GetChild(2).gameObject.activeSelf);
        Assert.True(map.GetChild(1).GetChild(4).GetChild(2).gameObject.activeSelf);
        Transform levels = Menu.GetChild(2).GetChild(3).GetChild(1);
        Assert.Equal("35", levels.GetChild(4).GetChild(1).GetComponent<Text>().text);
        Assert.False(levels.GetChild(4).GetChild(2).gameObject.activeSelf);
        Assert.True(levels.GetChild(5).GetChild(2).gameObject.activeSelf);
        Assert.NotEmpty(Balls);
        // A colour 5 shot at the middle of the menu's chain joins it; over 30 s no menu ball gets
        // a power-up.
        Shoot(Balls[Balls.Count / 2], 5);
        Assert.Single(Balls, b => b.myType == 5);
        host.Wait(30);
        Assert.DoesNotContain(Balls, b => b.powerupNum > 0);
    }

    [Fact]
    public void Job17_ChaptersAndLevelsOpenOnlyWhenUnlocked()
    {
        Start("Menu");
        Run("wait 0.2", "click Play", "click Chapter1", "click Level1", "wait 0.1");
        Assert.Contains("Lvl 1", Shown());
        // With Level=15 the locked Chapter3 leaves the map open, Chapter2 opens its level page,
        // and the locked Level16 keeps the Menu scene.
        Start("Menu", "Level=15");
        Run("wait 0.2", "click Play", "click Chapter3");
        Assert.True(Open("WorldMap"));
        Run("click Chapter2");
        Assert.False(Open("WorldMap"));
        Assert.False(Open("MainPanel"));
        Assert.True(Menu.GetChild(2).GetChild(1).gameObject.activeSelf);
        Run("click Level16", "wait 0.1");
        Assert.Equal("Menu", Scene);
        Run("click CloseWorld");
        Assert.True(Open("WorldMap"));
        Assert.True(Open("MainPanel"));
        Run("click CloseMap");
        Assert.False(Open("WorldMap"));
        Run("click Play", "click Chapter2", "click Level15", "wait 0.1");
        Assert.Equal("Level15", Scene);
        Assert.Equal(15, Pref("CurrentLevel"));
    }

    [Fact]
    public void Job18_StatisticsShowTheSavedTotals()
    {
        Start("Menu", "totalScore=1234 totalBalls=56 maxCombo=7 totalLaser=1 totalSlowdown=2 totalKnockback=3 totalExplosion=4 totalLightning=5 totalRainbowBall=6");
        Run("wait 0.2", "click Statistics");
        Assert.Contains("panel Statistics: Statistics | Total score | 1234 | Balls burst | 56 | Best combo | 7 | Lasers | 1 | Slowdowns | 2 | Knockbacks | 3 | Explosions | 4 | Lightnings | 5 | Rainbow balls | 6", Shown());
        Run("click CloseStats", "wait 0.1");
        Assert.True(Open("MainPanel"));
        Assert.False(Player.paused);
    }

    [Fact]
    public void Job19_SettingsSwitchesGuideLinksAndQuit()
    {
        Start("Menu", "Music=1");
        // With no Sounds key saved, the Sound click leaves Sounds and sfxState at 1, while Music
        // goes from 1 to 0.
        Run("wait 0.2", "click Music", "click Sound");
        Assert.Equal(0, Pref("Music"));
        Assert.Equal(1, Pref("Sounds"));
        Assert.Equal(1, AkSoundEngine.RtpcValues["sfxState"]);
        // Opened from the menu, the guide leaves needGuide at 1 after the toggle, unlike Job09 in
        // a level, where it saves 0.
        Run("click Guide", "click GuideNext", "click GuideNext", "click GuideNext", "toggle DontShowAgain", "click GuideNext");
        Assert.False(Open("Guide"));
        Assert.Equal(1, Pref("needGuide"));
        Run("click MoreGames", "click RateUs");
        Assert.Contains("OpenURL https://play.google.com/store/apps/dev?id=" + Application.companyName, log.ToString());
        Assert.Equal(1, Pref("hasRated"));
        AdManager.Instance.Shown.Clear();
        // Quit shows only the before-exit ad and sets the host's quit flag.
        Run("click Quit");
        Assert.Equal(new[] { "before exit" }, AdManager.Instance.Shown);
        Assert.True(host.Quit);
    }

    [Fact]
    public void Job20_DuckCountsATapEveryHalfSecond()
    {
        Start("Menu");
        // Two taps on the duck at (4, -1.5) in one moment count once and trigger its say
        // animation; half a second later a tap counts again, and the duck sound plays once per
        // count.
        Run("wait 0.2", "tap 4 -1.5", "tap 4 -1.5");
        Assert.Equal(1, Pref("duck"));
        Assert.True(Object.FindObjectsOfType<z_Duck>()[0].GetComponent<Animator>().GetBool("say"));
        Run("wait 0.5", "tap 4 -1.5");
        Assert.Equal(2, Pref("duck"));
        Assert.Equal(2, log.ToString().Split("[sound] duck").Length - 1);
    }
}
