/*
 * Picks the background sprite by level in groups of ten: the menu draws a random theme up to the
 * one reached, and other scenes show the current level's theme.
 */
using UnityEngine;

public class z_CanvasBackground : MonoBehaviour
{
	public Sprite[] backgrounds;
	private UnityEngine.UI.Image myImage;
	public int finalNum;

	// Use this for initialization
	void Start ()
	{
		// The inspector array is replaced by the shared one, which must hold at least ten sprites.
		backgrounds = SingletonPrefab<CyneVik.GameConstructor.GameConstructor>.Instance.backgrounds;
		myImage = GetComponentInChildren<UnityEngine.UI.Image> ();

		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "Menu") {
			// A missing key reads as 0 and falls to theme 0.
			int currLvl = PlayerPrefs.GetInt ("Level");
			int theme = 0;
			if (currLvl >= 91) {
				theme = 9;
			} else if (currLvl >= 81) {
				theme = 8;
			} else if (currLvl >= 71) {
				theme = 7;
			} else if (currLvl >= 61) {
				theme = 6;
			} else if (currLvl >= 51) {
				theme = 5;
			} else if (currLvl >= 41) {
				theme = 4;
			} else if (currLvl >= 31) {
				theme = 3;
			} else if (currLvl >= 21) {
				theme = 2;
			} else if (currLvl >= 11) {
				theme = 1;
			}

			// The upper bound is exclusive, so level 45 gives theme 4 and a draw from 0 to 4. A
			// draw of 7 is shown as 0.
			int num = Random.Range (0, theme + 1);
			if (num == 7) {
				num = 0;
			}

			myImage.sprite = backgrounds [num];
			finalNum = num;
		} else {
			int currLvl = PlayerPrefs.GetInt ("CurrentLevel");
			// Levels of 10 or below, including 0, use the first background.
			if (currLvl <= 10) {
				myImage.sprite = backgrounds [0];
				finalNum = 0;
			} else if (currLvl <= 20) {
				myImage.sprite = backgrounds [1];
				finalNum = 1;
			} else if (currLvl <= 30) {
				myImage.sprite = backgrounds [2];
				finalNum = 2;
			} else if (currLvl <= 40) {
				myImage.sprite = backgrounds [3];
				finalNum = 3;
			} else if (currLvl <= 50) {
				myImage.sprite = backgrounds [4];
				finalNum = 4;
			} else if (currLvl <= 60) {
				myImage.sprite = backgrounds [5];
				finalNum = 5;
			} else if (currLvl <= 70) {
				myImage.sprite = backgrounds [6];
				finalNum = 6;
			} else if (currLvl <= 80) {
				myImage.sprite = backgrounds [7];
				finalNum = 7;
			} else if (currLvl <= 90) {
				myImage.sprite = backgrounds [8];
				finalNum = 8;
			} else if (currLvl <= 100) {
				myImage.sprite = backgrounds [9];
				finalNum = 9;
			}
		}
	}
}
