/*
 * Runs the in-level UI canvas. On load it reads saved settings and progress from PlayerPrefs and
 * finds its panels by child index. It pushes the sound and music switches to the sound engine as
 * RTPC values, then decides whether to open the guide, the power-up ad offer or the rating prompt.
 * Each frame it scrolls the progress slider's texture and counts the score text toward
 * scoreTarget. Modal panels freeze Time.timeScale and set player.paused; the handlers that close
 * them restore time and clear paused one frame later through EnablePlayerDelay. Win waits a
 * second, then totals the end score, saves records and reports leaderboard, achievements and
 * analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class z_CanvasGameplay : MonoBehaviour 
{
	/// <summary>
	/// Materials of the first two Images found under the slider. Update scrolls their texture
	/// offset and OnDisable puts it back to zero.
	/// </summary>
	private Material[] sliderMats;
	private Image[] sliderImages;
	/// <summary>
	/// Scroll speed in whole texture widths per second. With 0.5 and Time.time 3.2, the offset is
	/// 1.6 % 1 = 0.6.
	/// </summary>
	public float sliderTiling;
	public Slider slider;
	public Text score;
	/// <summary>
	/// Update moves the displayed score toward this value by at most 6 per frame.
	/// </summary>
	public int scoreTarget;
	/// <summary>
	/// Re-parsed from the score text every frame, so the text itself holds the current displayed
	/// value.
	/// </summary>
	private int intScore;
	private GameObject pauseMenu;
	private GameObject winMenu;
	private GameObject loseMenu;
	public z_Player player;
	/// <summary>
	/// Read from "CurrentLevel" in Awake. It drives the level label, unlocking, the leaderboard
	/// index (curLvl - 1) and the level-milestone achievements and events.
	/// </summary>
	private int curLvl;
	private Transform soundContainer;
	private Transform musicContainer;
	private Transform scoreContainer;
	private Transform guideContainer;
	private Transform adsGameoverContainer;
	private Transform adsPowerupsContainer;
	private Transform rateContainer;
	private Transform congratsContainer;
	public z_GameManager gameManager;
	/// <summary>
	/// Index of the guide page on screen, 0 to 3. GuideSlide advances it and sets it back to 0
	/// after the last page.
	/// </summary>
	private int slide = 0;
	public string googleLink;
	/// <summary>
	/// Set in Awake when the same level is loaded again in a row. It gates both AdsGameover and
	/// AdsPowerups.
	/// </summary>
	private bool showOffer = false;

	void Awake () 
	{
		curLvl = PlayerPrefs.GetInt("CurrentLevel");
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<z_Player>();
		// Panels are found by child position: 0 HUD, 1 pause, 2 win, 3 lose, 4 guide, 5 game-over
		// offer, 6 power-up offer, 7 rating, 8 congratulations. Reordering the canvas children
		// breaks every lookup here.
		pauseMenu = transform.GetChild(1).gameObject;
		winMenu = transform.GetChild(2).gameObject;
		loseMenu = transform.GetChild(3).gameObject;
		scoreContainer = transform.GetChild(2).GetChild(1).GetChild(1);

		transform.GetChild(0).GetChild(0).GetChild(4).GetChild(1).GetComponent<Text>().text = "Lvl " + curLvl.ToString();
	
		soundContainer = transform.GetChild(1).GetChild(2);
		musicContainer = transform.GetChild(1).GetChild(3);

		CyneVik.Utils.GameAnalytics.OnLevelStart(curLvl);
	
		// Each switch container shows one of its two children. A saved 1 hides child 1; any other
		// value, including a missing key read as 0, hides child 0. MusicSwitch and SoundsSwitch
		// keep the same pairing.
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
		
		// Needs at least two Images in the slider's hierarchy, or the indexing below throws.
		sliderMats = new Material[2];
		
		slider = GameObject.FindGameObjectWithTag("ProgressSlider").GetComponent<Slider>();
		score = GameObject.FindGameObjectWithTag("Score").GetComponent<Text>();
	
		sliderImages = slider.GetComponentsInChildren<Image>();
		sliderMats[0] = sliderImages[0].material;
		sliderMats[1] = sliderImages[1].material;
		
		// Points the canvas at the main camera so it renders through that camera.
		GetComponent<Canvas>().worldCamera = Camera.main;

		guideContainer = transform.GetChild(4);
		adsGameoverContainer = transform.GetChild(5);
		adsPowerupsContainer = transform.GetChild(6);
		rateContainer = transform.GetChild(7);
		congratsContainer = transform.GetChild(8);

        string sceneName = SceneManager.GetActiveScene().name;

        // Try counting. A new level stores prevLvl and sets curTry to 1, with no offer. A reload
        // of the same level reads curTry 1, offers, and stores 2.
        if (sceneName != "Menu")
        {
        
			int prevLvl = PlayerPrefs.GetInt("prevLvl");
			if (prevLvl == curLvl)
			{
				int curTry = PlayerPrefs.GetInt("curTry");
				PlayerPrefs.SetInt("curTry", curTry + 1);
				if (curTry >= 1)
				{
					showOffer = true;
				}
			}
			else
			{
				prevLvl = curLvl;
				PlayerPrefs.SetInt("prevLvl", prevLvl);
				PlayerPrefs.SetInt("curTry", 1);
			}
		}
		else
		{
			// Loading the menu sets curTry to 0, so the first replay of the same level after the
			// menu reads 0 and shows no offer.
			PlayerPrefs.SetInt("curTry", 0);
		}

		Toggle tg = guideContainer.GetComponentInChildren<Toggle>();

		// GetInt returns 0 for a missing key, so the guide stays closed unless "needGuide" was
		// stored as 1. GuideToggle(true) stores 0.
		int needGuide = PlayerPrefs.GetInt("needGuide");
        if (needGuide == 0)
        {
        	tg.isOn = true;
			// With the guide skipped, the power-up offer may open at once; otherwise GuideSlide
			// opens it after the last page.
			AdsPowerups();
        }
        else
        {
        	tg.isOn = false;
        	// The guide runs with time frozen and sfx muted. Both are restored only by
        	// GuideSlide's final case.
        	OpenGuide();
			AkSoundEngine.SetRTPCValue("sfxState", 0);
        	Time.timeScale = 0;
        }


        // From level 10 on, every scene load that opens neither the guide nor the power-up offer
        // tries the rating prompt; RateUs returns early once the player has agreed to rate.
        if (curLvl >= 10 && !guideContainer.gameObject.activeSelf && !adsPowerupsContainer.gameObject.activeSelf)
        {
        	RateUs();
        }

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Time.time is scaled time, so the scrolling stops while timeScale is 0.
		float offset = Time.time * sliderTiling % 1;
		foreach(Material sliderMat in sliderMats)
		{
			sliderMat.mainTextureOffset = new Vector2(offset, 0f);
		}
		
		// If parsing fails, intScore becomes 0 and counting restarts from zero. The text is
		// zero-padded to five digits: with "00090" and a target of 100, the next frame shows
		// "00096". A number of five or more digits gets no padding. The step is per frame, so the
		// count speed follows the frame rate.
		int.TryParse(score.text, out intScore);
		if (intScore != scoreTarget)
		{
			string digits = Mathf.MoveTowards(intScore, scoreTarget, 6).ToString();
			string padding = String.Empty;
			for (int a = 0; a < 5 - digits.Length; a++)
			{
				padding += "0";
			}
			
			score.text = padding + digits;
		}
	}

	/// <summary>
	/// Flips the saved "Music" value between 0 and 1 and mirrors it on the icons and the RTPC. Any
	/// other stored value changes nothing apart from the click sound.
	/// </summary>
	public void MusicSwitch()
	{
		ButtonClick();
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

	/// <summary>
	/// Same as MusicSwitch, for the "Sounds" key and the sfx RTPC.
	/// </summary>
	public void SoundsSwitch()
	{
		ButtonClick();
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
			AkSoundEngine.SetRTPCValue("sfxState",1);
		}
	}
	
	void OnDisable()
	{
		foreach(Material sliderMat in sliderMats)
		{
			sliderMat.mainTextureOffset = new Vector2(0f, 0f);
		}
	}
	
	/// <summary>
	/// Tints every Image under the slider, not just the two whose materials scroll.
	/// </summary>
	public void SliderColorize(Color clr)
	{
		foreach (Image img in sliderImages)
		{
			img.color = clr;
		}
	}

	/// <summary>
	/// Freezes the game, shows the pause menu and blocks the player until Unpause.
	/// </summary>
	public void Pause()
	{
		ButtonClick();
		player.paused = true;
		pauseMenu.SetActive(true);
		Time.timeScale = 0.0f;
	}

	/// <summary>
	/// Time resumes now, but player.paused clears only on the next frame.
	/// </summary>
	public void Unpause()
	{
		ButtonClick();
		StartCoroutine("EnablePlayerDelay");
		pauseMenu.SetActive(false);
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Coroutines started by name must match this method name exactly. yield return null resumes on
	/// the next frame.
	/// </summary>
	IEnumerator EnablePlayerDelay()
	{
		yield return null;
		player.paused = false;
	}

	public void Win()
	{
		StartCoroutine("WinDelay");
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so if timeScale is 0 the win screen waits until time runs
	/// again.
	/// </summary>
	IEnumerator WinDelay()
	{
		yield return new WaitForSeconds(1f);

        CyneVik.Ads.AdManager ads = CyneVik.Ads.AdManager.Instance;

        // An interstitial is shown only from level 6 on and only when an AdManager exists.
        if (curLvl > 5 && ads != null)
        {
            ads.ShowFull();
        }

		// Unlocking only raises the saved "Level", never lowers it. With 7 saved, winning level 5
		// leaves 7 and winning level 7 stores 8. No unlock happens at level 100.
		if (curLvl < 100) 
		{
			int lvl = PlayerPrefs.GetInt("Level");
			
			if (lvl <= curLvl)
			{
				PlayerPrefs.SetInt("Level", curLvl + 1);
				print ("Unlocking" + (curLvl + 1).ToString());
			}
		}
		
		AkSoundEngine.PostEvent("win", gameObject);
		player.paused = true;
		winMenu.SetActive(true);

		// The end score is the game score plus 100 per max combo level; for example, score 1500
		// with combo 3 gives 1800 before the time bonus.
		int endScore = gameManager.score;
		scoreContainer.GetChild(0).GetChild(1).GetComponent<Text>().text = gameManager.score.ToString();
		scoreContainer.GetChild(1).GetChild(1).GetComponent<Text>().text = "x" + gameManager.maxComboLevel.ToString() +" (+" + (gameManager.maxComboLevel*100).ToString() + ")";
		endScore += (gameManager.maxComboLevel*100);

		// The time is formatted as mm:ss with a leading zero below 10. For 125.7 s, minutes = 2
		// and seconds = 5.7, giving "02:05".
		float time = gameManager.levelTime;
		float minutes = Mathf.Floor (time / 60);
		float seconds = time % 60;

		string minPlaceholder = "0";
		string secPlaceholder = "0";

		if (minutes > 9 )
		{
			minPlaceholder = string.Empty;
		}
		
		
		if (Mathf.Floor (seconds) > 9)
		{
			secPlaceholder = string.Empty;
		}
	
		string timeText = minPlaceholder + minutes + ":" + secPlaceholder + Mathf.Floor(seconds).ToString();

		// The time bonus is 3000 minus 10 per whole second. At 125.7 s it is 3000 - 1250 = 1750.
		// From 300 s on, the seconds are clamped to 300, so the bonus is 0 and shown in red.
		int intTime = (int)Mathf.Floor(gameManager.levelTime);
		Color timeColor = Color.green;
		if ((intTime*10) >= 3000)
		{
			intTime = 300;
			timeColor = Color.red;
		}
		
		int timeBonus = 3000 - (intTime*10);
		print (timeBonus);
		endScore += timeBonus;


		scoreContainer.GetChild(2).GetChild(1).GetComponent<Text>().text = timeText;
		scoreContainer.GetChild(3).GetChild(1).GetComponent<Text>().text = "3000 - " + (intTime*10).ToString() + " = " + (timeBonus);
		scoreContainer.GetChild(3).GetChild(0).GetComponent<Text>().color = timeColor;
		scoreContainer.GetChild(3).GetChild(1).GetComponent<Text>().color = timeColor;
		
        // The best score is stored per level. A new best turns the best row green and, for levels
        // 1 to 40, is reported to leaderboard curLvl - 1.
        int currentBest = PlayerPrefs.GetInt("bestScoreLevel" + curLvl.ToString());
        if (endScore > currentBest)
        {
        	currentBest = endScore;
        	PlayerPrefs.SetInt("bestScoreLevel" + curLvl.ToString(), currentBest);
			scoreContainer.GetChild(6).GetChild(0).GetComponent<Text>().color = Color.green;
			scoreContainer.GetChild(6).GetChild(1).GetComponent<Text>().color = Color.green;

			if (curLvl < 41)
			{
				CyneVik.Utils.GpGames.ReportLeaderboardScore(curLvl-1, currentBest);
			}
        }
		
		scoreContainer.GetChild(5).GetChild(1).GetComponent<Text>().text = endScore.ToString();
		scoreContainer.GetChild(6).GetChild(1).GetComponent<Text>().text = currentBest.ToString();

		// The lifetime total grows by each win's end score. The else-if chain unlocks only the
		// highest tier reached on this win: a total of 120000 unlocks 18 alone.
		int ts = PlayerPrefs.GetInt("totalScore");
		ts += endScore;
		PlayerPrefs.SetInt("totalScore", ts);
		if(ts >= 1000000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(21);
		}
		else if(ts >= 500000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(20);
		}
		else if(ts >= 200000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(19);
		}
		else if(ts >= 100000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(18);
		}
		else if(ts >= 50000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(17);
		}
		else if(ts >= 20000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(16);
		}

		// These unlock only on winning exactly these levels.
		if(curLvl == 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(0);
		}
		else if(curLvl == 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(1);
		}
		else if(curLvl == 30)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(2);
		}
		else if(curLvl == 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(3);
		}

		// The counters below are read here, not written. Each uses separate ifs, so every tier
		// reached is unlocked on every win, from the highest down.
		int mxc = PlayerPrefs.GetInt("maxCombo");
		if(mxc >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(7);
		}
		if(mxc >= 15)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(6);
		}
		if(mxc >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(5);
		}
		if(mxc >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(4);
		}

		int balls = PlayerPrefs.GetInt("totalBalls");
		if(balls >= 20000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(15);
		}
		if(balls >= 10000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(14);
		}
		if(balls >= 5000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(13);
		}
		if(balls >= 3000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(12);
		}
		if(balls >= 2000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(11);
		}
		if(balls >= 1000)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(10);
		}
		if(balls >= 500)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(9);
		}
		if(balls >= 200)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(8);
		}

		int las = PlayerPrefs.GetInt("totalLaser");
		if(las >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(26);
		}
		if(las >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(25);
		}
		if(las >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(24);
		}
		if(las >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(23);
		}
		if(las >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(22);
		}

		int slo = PlayerPrefs.GetInt("totalSlowdown");
		if(slo >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(31);
		}
		if(slo >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(30);
		}
		if(slo >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(29);
		}
		if(slo >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(28);
		}
		if(slo >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(27);
		}

		int kno = PlayerPrefs.GetInt("totalKnockback");
		if(kno >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(36);
		}
		if(kno >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(35);
		}
		if(kno >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(34);
		}
		if(kno >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(33);
		}
		if(kno >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(32);
		}

		int expl = PlayerPrefs.GetInt("totalExplosion");
		if(expl >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(41);
		}
		if(expl >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(40);
		}
		if(expl >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(39);
		}
		if(expl >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(38);
		}
		if(expl >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(37);
		}

		int lig = PlayerPrefs.GetInt("totalLightning");
		if(lig >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(46);
		}
		if(lig >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(45);
		}
		if(lig >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(44);
		}
		if(lig >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(43);
		}
		if(lig >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(42);
		}

		int rai = PlayerPrefs.GetInt("totalRainbowBall");
		if(rai >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(51);
		}
		if(rai >= 50)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(50);
		}
		if(rai >= 20)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(49);
		}
		if(rai >= 10)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(48);
		}
		if(rai >= 5)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(47);
		}

		// One tier only: 100 or more.
		int du = PlayerPrefs.GetInt("duck");
		if(du >= 100)
		{
			CyneVik.Utils.GpGames.UnlockAchievement(52);
		}

		// Sends a milestone event on winning a level that is a multiple of 10, from 10 through
		// 100.
		if(curLvl == 10)
		{
			Click4OfferEventTracker.SendEvent("finish10lv");
		}
		else if(curLvl == 20)
		{
			Click4OfferEventTracker.SendEvent("finish20lv");
		}
		else if(curLvl == 30)
		{
			Click4OfferEventTracker.SendEvent("finish30lv");
		}
		else if(curLvl == 40)
		{
			Click4OfferEventTracker.SendEvent("finish40lv");
		}
		else if(curLvl == 50)
		{
			Click4OfferEventTracker.SendEvent("finish50lv");
		}
		else if(curLvl == 60)
		{
			Click4OfferEventTracker.SendEvent("finish60lv");
		}
		else if(curLvl == 70)
		{
			Click4OfferEventTracker.SendEvent("finish70lv");
		}
		else if(curLvl == 80)
		{
			Click4OfferEventTracker.SendEvent("finish80lv");
		}
		else if(curLvl == 90)
		{
			Click4OfferEventTracker.SendEvent("finish90lv");
		}
		else if(curLvl == 100)
		{
			Click4OfferEventTracker.SendEvent("finish100lv");
		}






        // The finish event is sent last, after all saving and reporting for this win.
        CyneVik.Utils.GameAnalytics.OnLevelFinish();

	}

	/// <summary>
	/// Uses the same curLvl - 1 index that WinDelay reports scores to.
	/// </summary>
	public void ShowLeaderboard() 
	{
		CyneVik.Utils.GpGames.ShowLeaderboardUI(curLvl - 1);
	}

	/// <summary>
	/// Unlike Pause, this does not freeze time; it only blocks the player and shows the lose menu.
	/// </summary>
	public void Lose()
	{
		player.paused = true;
		loseMenu.SetActive(true);
	}

	/// <summary>
	/// Time.timeScale is global and survives scene loads, so it is set back to 1 before reloading.
	/// Otherwise the new scene would start frozen.
	/// </summary>
	public void RestartLevel()
	{
		ButtonClick();
		if (Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}

        CyneVik.Utils.GameAnalytics.OnLevelRestart();

		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void GotoMenu()
	{
		ButtonClick();

		if (Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}

        CyneVik.Utils.GameAnalytics.OnLevelQuit();

		SceneManager.LoadScene("Menu");
	}

	/// <summary>
	/// Loads the scene named "Level" + (curLvl + 1) and saves it as the current level. At level 100
	/// it instead swaps the win menu for the congratulations panel and hides each share button
	/// whose URL is empty.
	/// </summary>
	public void NextLevel()
	{
		ButtonClick();
		if (curLvl < 100)
		{
			if (Time.timeScale == 0)
			{
				Time.timeScale = 1;
			}
			
			PlayerPrefs.SetInt("CurrentLevel", curLvl + 1);
			SceneManager.LoadScene("Level" + (curLvl + 1));
		}
		else
		{
			congratsContainer.gameObject.SetActive(true);
			winMenu.SetActive(false);

			GameObject twitterButton = congratsContainer.GetChild(1).GetChild(3).GetChild(0).gameObject;
			GameObject vkButton = congratsContainer.GetChild(1).GetChild(3).GetChild(1).gameObject;
			GameObject facebookButton = congratsContainer.GetChild(1).GetChild(3).GetChild(2).gameObject;

			if (CyneVik.GameConstructor.GameConstructor.Instance.urlTwitter == string.Empty)
			{
				twitterButton.SetActive(false);
			}

			if (CyneVik.GameConstructor.GameConstructor.Instance.urlVk == string.Empty)
			{
				vkButton.SetActive(false);
			}

			if (CyneVik.GameConstructor.GameConstructor.Instance.urlFacebook == string.Empty)
			{
				facebookButton.SetActive(false);
			}
		}

		print ("Next Level");
	
	}

	void ButtonClick()
	{
		AkSoundEngine.PostEvent("buttonClick", gameObject);
	}

	/// <summary>
	/// Hides all four pages and shows the first. slide is not reset here; only GuideSlide's last
	/// case sets it to 0.
	/// </summary>
	public void OpenGuide()
	{
		ButtonClick();
		for (int a = 0; a < 4; a++)
		{
			guideContainer.GetChild(a).gameObject.SetActive(false);
		}

		guideContainer.GetChild(0).gameObject.SetActive(true);
		guideContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Each call hides the current page and shows the next. After page 3 it closes the guide,
	/// restores the sfx RTPC from the saved setting, resumes time and may open the power-up offer.
	/// </summary>
	public void GuideSlide()
	{
		ButtonClick();
		switch (slide)
		{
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
			if (PlayerPrefs.GetInt("Sounds") == 1)
			{
				AkSoundEngine.SetRTPCValue("sfxState", 1);
			}
			else
			{
				AkSoundEngine.SetRTPCValue("sfxState", 0);
			}
        	Time.timeScale = 1;
			AdsPowerups();
			break;
		}
	}
	
	/// <summary>
	/// Toggle on stores 0, which Awake reads as "skip the guide" on the next load; off stores 1.
	/// </summary>
	public void GuideToggle(bool val)
	{
		if (val == true)
		{
			PlayerPrefs.SetInt("needGuide", 0);
			print ("needGuide is flase");
		}
		else
		{
			PlayerPrefs.SetInt("needGuide", 1);
			print ("needGuide is true");
		}
 	}

	/// <summary>
	/// Opens only after a repeat try, and only when any ad network is ready. With no AdManager
	/// instance, the readiness check is skipped and the panel still opens. Clears
	/// gameManager.offerAd.
	/// </summary>
	public void AdsGameover()
	{
		if ( 	!showOffer) return;
        CyneVik.Ads.AdManager ads = CyneVik.Ads.AdManager.Instance;
        if (ads != null && !ads.IsReadyAnyNetwork()) return;

		Time.timeScale = 0;
		adsGameoverContainer.gameObject.SetActive(true);
		player.paused = true;
		gameManager.offerAd = false;
	}

	/// <summary>
	/// Accepting calls PowerUpBackwards now and again one second later through SecondKnockback,
	/// then shows a rewarded ad if an AdManager exists. Declining only closes the panel and
	/// resumes.
	/// </summary>
	public void AdsGameoverButton(bool val)
	{
		adsGameoverContainer.gameObject.SetActive(false);
		Time.timeScale = 1;
		StartCoroutine("EnablePlayerDelay");
		if (val == true)
		{
			gameManager.PowerUpBackwards();
			StartCoroutine("SecondKnockback");

            CyneVik.Ads.AdManager ads = CyneVik.Ads.AdManager.Instance;
            if (ads != null)
            {
                ads.ShowRewarded();
            }
		}
	}

	IEnumerator SecondKnockback()
	{
		yield return new WaitForSeconds(1f);
		gameManager.PowerUpBackwards();
	}
	/// <summary>
	/// Same gating as AdsGameover, but it also mutes sfx while the panel is open.
	/// </summary>
	public void AdsPowerups()
	{
		if (	!showOffer) return;
        CyneVik.Ads.AdManager ads = CyneVik.Ads.AdManager.Instance;
        if (ads != null && !ads.IsReadyAnyNetwork()) return;

		AkSoundEngine.SetRTPCValue("sfxState", 0);
		Time.timeScale = 0;
		adsPowerupsContainer.gameObject.SetActive(true);
		player.paused = true;
	}

	/// <summary>
	/// Accepting scales both ends of PowerUpTime's range by 0.75; a range of 20 to 40 becomes 15 to
	/// 30. sfx is restored from the saved setting either way.
	/// </summary>
	public void AdsPowerupsButton(bool val)
	{
		adsPowerupsContainer.gameObject.SetActive(false);
		Time.timeScale = 1;
		StartCoroutine("EnablePlayerDelay");
		if (val == true)
		{
			gameManager.PowerUpTime.rangeEnd = gameManager.PowerUpTime.rangeEnd * 0.75f;
			gameManager.PowerUpTime.rangeStart = gameManager.PowerUpTime.rangeStart * 0.75f;

            CyneVik.Ads.AdManager ads = CyneVik.Ads.AdManager.Instance;
            if (ads != null)
            {
                ads.ShowRewarded();
            }
		}
		if (PlayerPrefs.GetInt("Sounds") == 1)
		{
			AkSoundEngine.SetRTPCValue("sfxState", 1);
		}
		else
		{
			AkSoundEngine.SetRTPCValue("sfxState", 0);
		}
	}

	/// <summary>
	/// Returns at once once "hasRated" is 1. Otherwise it mutes sfx, freezes time and shows the
	/// rating panel.
	/// </summary>
	public void RateUs()
	{
		int hasr = PlayerPrefs.GetInt("hasRated");
		if (hasr == 1) return;

		AkSoundEngine.SetRTPCValue("sfxState", 0);
		Time.timeScale = 0;
		rateContainer.gameObject.SetActive(true);
		player.paused = true;
	}

	public void GoToTwitter()
	{
		CyneVik.GameConstructor.GameConstructor c = CyneVik.GameConstructor.GameConstructor.Instance;
		Application.OpenURL(c.urlTwitter);
	}
	public void GoToVk()
	{
        CyneVik.GameConstructor.GameConstructor c = CyneVik.GameConstructor.GameConstructor.Instance;
        Application.OpenURL(c.urlVk);      
	}
	public void GoToFacebook()
	{
        CyneVik.GameConstructor.GameConstructor c = CyneVik.GameConstructor.GameConstructor.Instance;
        Application.OpenURL(c.urlFacebook);
	}

    public void MoreGames()
    {
        Application.OpenURL("market://developer?id=" + Application.companyName);
    }
	/// <summary>
	/// Opens the store page but, unlike RateUsButton(true), does not set "hasRated", so RateUs can
	/// still open the prompt later.
	/// </summary>
	public void FinalRate()
	{
		CyneVik.Utils.GameAnalytics.OnButtonClicked("rateUs");

		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
	}

	/// <summary>
	/// Accepting stores "hasRated" = 1, which stops RateUs from showing again, and opens the store
	/// page. Both choices resume time, clear paused on the next frame and restore sfx.
	/// </summary>
	public void RateUsButton(bool val)
	{
		rateContainer.gameObject.SetActive(false);

		if (val == true)
		{
			PlayerPrefs.SetInt("hasRated", 1);

			CyneVik.Utils.GameAnalytics.OnButtonClicked("rateUsPopup");

            Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		}
		
		Time.timeScale = 1;
		StartCoroutine("EnablePlayerDelay");
		if (PlayerPrefs.GetInt("Sounds") == 1)
		{
			AkSoundEngine.SetRTPCValue("sfxState", 1);
		}
		else
		{
			AkSoundEngine.SetRTPCValue("sfxState", 0);
		}
	}
}
