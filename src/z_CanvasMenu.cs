/*
 * Drives the main menu canvas. On start it reads saved progress, sound settings and lifetime stats
 * from PlayerPrefs and applies them to child objects found by fixed sibling indices, so the
 * hierarchy order under this object must match those indices. It builds the 100 level buttons of
 * ten worlds, wires each one to OpenLevelRequest, and gates both worlds and levels on the highest
 * unlocked level. The public methods act as UI handlers that switch between the menu panel, world
 * map, world screens, stats screen and a four-slide guide. They pause the player while a panel is
 * open and unpause it a frame after it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CyneVik.Ads;
using CyneVik.Utils;

public class z_CanvasMenu : MonoBehaviour
{
    public Color pathColorLocked;
    /// <summary>
    /// Colour given to each path segment on the world map once the world beyond it is open.
    /// </summary>
    public Color pathColorUnlocked;
    Transform soundContainer;
    Transform musicContainer;
    Transform worldsContainer;
    Transform lockedWorldsContainer;
    Transform pathContainer;
    Transform statsContainer;
    Transform guideContainer;
    Transform worldMap;
    z_MenuDecor decor;
    /// <summary>
    /// Copied from PlayerPrefs once in Start, and every later gate compares against this copy, so a
    /// change to the saved value takes effect only after Start runs again.
    /// </summary>
    int lastUnlockedLevel;
    /// <summary>
    /// Lock overlays of all 100 level buttons in level order: index n belongs to level n+1.
    /// </summary>
    List<Transform> lockers;
    /// <summary>
    /// Index of the guide slide now shown, from 0 to 3. GuideSlide advances it and resets it to 0
    /// when the guide closes.
    /// </summary>
    int slide;
    /// <summary>
    /// Stays null until FindPlayer finishes, about 0.1 s after Start.
    /// </summary>
    z_Player player;
    /// <summary>
    /// "Level" holds the highest unlocked level. A missing key reads as 1, so a new game has the
    /// first world and its first level open.
    /// </summary>
    void Start () {
        // The coroutine runs alongside the rest of Start and fills in the player reference later,
        // so nothing in Start may use player.
        StartCoroutine("FindPlayer");
        lockers = new List<Transform>();
        lastUnlockedLevel = PlayerPrefs.GetInt("Level", 1);
        // Fixed child indices: child 0 is the menu panel holding the music (5) and sound (6)
        // toggles, 1 the decor, 2 the world screens, 3 stats, 4 the guide, and 5 the world map
        // with its paths (0) and world locks (1).
        soundContainer = transform.GetChild(0).GetChild(6);
        musicContainer = transform.GetChild(0).GetChild(5);
        decor = transform.GetChild(1).GetComponent<z_MenuDecor>();
        worldsContainer = transform.GetChild(2);
        pathContainer = transform.GetChild(5).GetChild(0);
        lockedWorldsContainer = transform.GetChild(5).GetChild(1);
        guideContainer = transform.GetChild(4);
        worldMap = transform.GetChild(5);

        Toggle guideToggle = guideContainer.GetComponentInChildren<Toggle>();
        // A missing key reads as 0, so the guide toggle starts ticked. GuideToggle writes with the
        // same mapping, where ticked means 0.
        int toggleVal = PlayerPrefs.GetInt("needGuide");
        if (toggleVal == 0) {
            guideToggle.isOn = true;
        }
        else {
            guideToggle.isOn = false;
        }
        #region Music
        // Each container has an "on" child (0) and an "off" child (1), and only the one that does
        // not match the saved state is hidden. A missing key reads as 0, so sound effects start
        // off until toggled.
        if (PlayerPrefs.GetInt("Sounds") == 1)
        {
            soundContainer.GetChild(1).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("sfxState", 1);
        }
        else
        {
            soundContainer.GetChild(0).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("sfxState", 0);
        }

        // Same scheme as sounds: a missing key means music off.
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            musicContainer.GetChild(1).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("musicState", 1);
        }
        else
        {
            musicContainer.GetChild(0).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("musicState", 0);
        }
        #endregion
        // World n+1 opens once level 10n+1 is unlocked. Path segment n-1 takes the unlocked colour
        // and the lock on world child n is hidden. For example, a saved level of 21 passes the 10
        // and 20 checks, which colours paths 0 and 1 and unlocks world children 1 and 2. World
        // child 0 has no check here.
        if (lastUnlockedLevel > 10)
        {
            pathContainer.GetChild(0).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(1).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 20)
        {
            pathContainer.GetChild(1).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(2).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 30)
        {
            pathContainer.GetChild(2).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(3).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 40)
        {
            pathContainer.GetChild(3).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(4).GetChild(2).gameObject.SetActive(false);

        }
        if (lastUnlockedLevel > 50)
        {
            pathContainer.GetChild(4).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(5).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 60)
        {
            pathContainer.GetChild(5).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(6).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 70)
        {
            pathContainer.GetChild(6).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(7).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 80)
        {
            pathContainer.GetChild(7).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(8).GetChild(2).gameObject.SetActive(false);
        }
        if (lastUnlockedLevel > 90)
        {
            pathContainer.GetChild(8).GetComponent<Image>().color = pathColorUnlocked;
            lockedWorldsContainer.GetChild(9).GetChild(2).gameObject.SetActive(false);
        }
        // Builds the grid world by world, so lockers ends up indexed by level number minus one.
        // For world i=2 and slot k=4, the button shows and opens level 25.
        for (int i = 0; i < 10; i++) {
            for (int k = 0; k < 10; k++) {
                Transform curElement = worldsContainer.GetChild(i).GetChild(1).GetChild(k);
                lockers.Add(curElement.GetChild(2));
                // Declared inside the loop so each listener captures its own value. A lambda that
                // captured i or k would read the shared loop variables after the loops had
                // finished.
                int assignLevelNum = i * 10 + (k + 1);
                curElement.GetChild(1).GetComponent<Text>().text = string.Empty + assignLevelNum;
                curElement.GetComponent<Button>().onClick.AddListener(() => { OpenLevelRequest(assignLevelNum); });
            }
        }
        // Hides the lock overlays of level 1 up to the saved level. With a saved level of 25,
        // lockers 0 to 24 are cleared.
        for (int k = 0; k < lastUnlockedLevel; k++) {
            lockers[k].gameObject.SetActive(false);
        }
        // Each stats row shows one PlayerPrefs counter in its child 1. Keys never written read as
        // 0.
        statsContainer = transform.GetChild(3).GetChild(3).GetChild(1);
        statsContainer.GetChild(0).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalScore").ToString();
        statsContainer.GetChild(1).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalBalls").ToString();
        statsContainer.GetChild(2).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("maxCombo").ToString();
        statsContainer.GetChild(3).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalLaser").ToString();
        statsContainer.GetChild(4).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalSlowdown").ToString();
        statsContainer.GetChild(5).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalKnockback").ToString();
        statsContainer.GetChild(6).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalExplosion").ToString();
        statsContainer.GetChild(7).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalLightning").ToString();
        statsContainer.GetChild(8).GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("totalRainbowBall").ToString();
    }
    /// <summary>
    /// Waits 0.1 s before looking up the object tagged Player, so that object must exist by then.
    /// Handlers that touch player need this lookup to have finished.
    /// </summary>
    IEnumerator FindPlayer () {
        yield return new WaitForSeconds(0.1f);
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<z_Player>();
    }
    public void QuitGame()
    {
        ButtonClick();
        // Only plays the click and calls the ad manager's pre-exit method. This method does not
        // quit the application itself.
        AdManager.Instance.ShowBeforeExit();
    }

    public void MusicSwitch()
    {
        ButtonClick();
        // Flips the saved flag, both icons and the sound engine parameter together. A stored value
        // other than 0 or 1 matches neither branch and leaves everything unchanged.
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            PlayerPrefs.SetInt("Music", 0);
            musicContainer.GetChild(0).gameObject.SetActive(false);
            musicContainer.GetChild(1).gameObject.SetActive(true);
            AkSoundEngine.SetRTPCValue("musicState", 0);
        }
        else if (PlayerPrefs.GetInt("Music") == 0)
        {
            PlayerPrefs.SetInt("Music", 1);
            musicContainer.GetChild(0).gameObject.SetActive(true);
            musicContainer.GetChild(1).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("musicState", 1);
        }
    }

    public void SoundsSwitch()
    {
        ButtonClick();
        // Same toggle logic as MusicSwitch, applied to the Sounds key and the sfxState parameter.
        if (PlayerPrefs.GetInt("Sounds") == 1)
        {
            PlayerPrefs.SetInt("Sounds", 0);
            soundContainer.GetChild(0).gameObject.SetActive(false);
            soundContainer.GetChild(1).gameObject.SetActive(true);
            AkSoundEngine.SetRTPCValue("sfxState", 0);
        }
        else if (PlayerPrefs.GetInt("Sounds") == 0)
        {
            PlayerPrefs.SetInt("Sounds", 1);
            soundContainer.GetChild(0).gameObject.SetActive(true);
            soundContainer.GetChild(1).gameObject.SetActive(false);
            AkSoundEngine.SetRTPCValue("sfxState", 1);
        }
    }
    public void OpenChapterRequest (int chapterNum) {
        ButtonClick();
        // World n is open when its first level, 10(n-1)+1, is unlocked. With a saved level of 11,
        // world 2 passes (10 < 11) and world 3 fails (20 < 11 is false). A locked world only plays
        // the click.
        if ((chapterNum - 1) * 10 < lastUnlockedLevel) {
            OpenWorldScreen(chapterNum);
        }
    }
    /// <summary>
    /// worldNum is 1-based. The method hides the menu panel and the map, then shows the world panel
    /// at index worldNum-1.
    /// </summary>
    void OpenWorldScreen (int worldNum) {
        transform.GetChild(0).gameObject.SetActive(false);
        worldMap.gameObject.SetActive(false);
        worldsContainer.GetChild(worldNum - 1).gameObject.SetActive(true);
    }
    public void CloseWorldScreen () {
        ButtonClick();
        // Which world is open is not stored, so all ten world panels are hidden.
        for (int i = 0; i < 10; i++) {
            worldsContainer.GetChild(i).gameObject.SetActive(false);
        }
        transform.GetChild(0).gameObject.SetActive(true);
        worldMap.gameObject.SetActive(true);
    }
    public void CloseWorldMap() {
        ButtonClick();
        decor.CloseAllBackgrounds();
        worldMap.gameObject.SetActive(false);
        // Unpauses the player through EnablePlayerDelay instead of directly.
        StartCoroutine("EnablePlayerDelay");
    }
    public void OpenWorldMap() {
        // Pauses the player and brings back the main decor background before showing the map. No
        // click sound is played here.
        player.paused = true;
        decor.ShowMainBackground();
        worldMap.gameObject.SetActive(true);
    }
    public void OpenLevelRequest(int levelNum)
    {
        print(levelNum);
        ButtonClick();
        // Same rule as the level locks: any level up to the saved one can be played. The chosen
        // level is saved as CurrentLevel, then the scene named "Level" plus the number loads
        // ("Level25" for 25). That scene must be in the build settings.
        if (lastUnlockedLevel >= levelNum)
        {
            PlayerPrefs.SetInt("CurrentLevel", levelNum);
            SceneManager.LoadScene("Level" + levelNum);
        }

    }
    public void OpenStatsScreen() {
        ButtonClick();
        player.paused = true;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(true);
    }
    public void CloseStatsScreen () {
        ButtonClick();
        StartCoroutine("EnablePlayerDelay");
        transform.GetChild(3).gameObject.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
    }
    void ButtonClick () {
        AkSoundEngine.PostEvent("buttonClick", gameObject);
    }
    public void OpenGuide () {
        ButtonClick();
        player.paused = true;
        // Hides all four slides and then shows the first, so only slide 0 is visible when the
        // guide opens.
        for (int i = 0; i < 4; i++) {
            guideContainer.GetChild(i).gameObject.SetActive(false);
        }
        guideContainer.GetChild(0).gameObject.SetActive(true);
        guideContainer.gameObject.SetActive(true);
    }
    public void GuideSlide () {
        ButtonClick();
        // Each click hides the current slide and shows the next. The click on the last slide
        // closes the whole guide, resets slide to 0 and unpauses the player a frame later.
        switch (slide) {
            case 0:
                guideContainer.GetChild(0).gameObject.SetActive(false);
                guideContainer.GetChild(1).gameObject.SetActive(true);
                slide++;
                break;
            case 1:
                guideContainer.GetChild(1).gameObject.SetActive(false);
                guideContainer.GetChild(2).gameObject.SetActive(true);
                slide++;
                break;
            case 2:
                guideContainer.GetChild(2).gameObject.SetActive(false);
                guideContainer.GetChild(3).gameObject.SetActive(true);
                slide++;
                break;
            case 3:
                guideContainer.gameObject.SetActive(false);
                slide = 0;
                StartCoroutine("EnablePlayerDelay");
                break;
        }
    }
    public void GuideToggle (bool val) {
        // A ticked toggle stores 0 and an unticked one stores 1, matching how Start reads
        // needGuide.
        if (val) {            
            PlayerPrefs.SetInt("needGuide", 0);
            print("needGuide is flase");
        }
        else {                        
            PlayerPrefs.SetInt("needGuide", 1);
            print("needGuide is true");
        }
    }
    /// <summary>
    /// Waits one frame before clearing player.paused, so the unpause lands on the frame after the
    /// closing click.
    /// </summary>
    IEnumerator EnablePlayerDelay () {
        yield return null;
        player.paused = false;
    }
    public void MoreGames()
    {
        // Opens the store's developer page, using the app's company name as the developer id.
        Application.OpenURL("https://play.google.com/store/apps/dev?id=" + Application.companyName);
    }
    public void RateUs()
    {
        // Sets hasRated to 1 and reports the click to analytics before opening the store page for
        // this app's bundle identifier.
        PlayerPrefs.SetInt("hasRated", 1);
        GameAnalytics.OnButtonClicked("rateUs", null);
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }
}
