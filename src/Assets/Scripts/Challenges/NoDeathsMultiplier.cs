/*
 * Shows and pays the no-deaths bonus. On Start and on each enable it works out a multiplier from
 * the current stage, or uses a fixed one for a bonus scene, and writes it into the prize label.
 * Success or Failure plays the matching animation. After Success, one tap on the multiplier adds
 * the extra coins to the player's total; the tapped flag lets this instance pay only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoDeathsMultiplier : MonoBehaviour {

	private float multiplier = 1.5f;

	public Text prize;
	public Text coinValue;

	public GameObject tapToWin;

	public static NoDeathsMultiplier instance;

	private bool tapped;

	/// <summary>
	/// Set by Success; MultiplierTapped pays nothing until it is true.
	/// </summary>
	public bool success;

	void Start(){
		instance = this;
		GetMultiplier ();
	}

	public void Failure(){
		Debug.Log ("Failure called");
		GetComponent<Animator> ().Play ("No_Deaths_Failure", 0, 0f);
	}

	public void Success(){
		Debug.Log ("Success called");
		GetComponent<Animator> ().Play ("No_Deaths_Success", 0, 0f);
		success = true;

		// The tap hint appears only while this help entry is unseen, and MultiplierTapped marks it
		// seen.
		if (PlayerManager.helpSeen [(int)HelpMessageEvent.NO_DEATHS] == 0) {
			tapToWin.SetActive (true);
			tapToWin.GetComponent<RectTransform> ().SetParent (transform.parent);
		}
	}

	public void MultiplierTapped(){
		if (!tapped && success) {
			tapped = true;
			GetComponent<Animator> ().Play ("No_Deaths_Success_Check", 0, 0f);
			AudioManager.instance.Play ("Won Bonus", 1f, 1f);
			// Pays only the part above x1. With 40 level coins and x1.5, 40 * 0.5 = 20 coins are
			// added and shown as +20.
			PlayerManager.coins += Mathf.RoundToInt (LevelManager.instance.coins * (multiplier - 1));
			coinValue.text = "+" + Mathf.RoundToInt(LevelManager.instance.coins * (multiplier - 1));
			GameObject.Find ("Currency Panel").GetComponent<CurrencyPanel> ().IncreasePanel ();
			PlayerManager.helpSeen [(int)HelpMessageEvent.NO_DEATHS] = 1;

			if (tapToWin.activeInHierarchy)
				tapToWin.GetComponent<Animator> ().Play ("Small_Help_Window_Exit");
		}
	}

	public void noDeathDone(){
		StageWindow.instance.noDeathRewardDone = true;
	}

	public void PlaySoundFX(string Sound){
		if (Sound == "losetempo") {
			AudioManager.instance.Play (Sound, 0.5f, 0.5f);
		} else {
			AudioManager.instance.Play (Sound, 1f, 1f);
		}
	}

	void GetMultiplier(){
		int level = 0;

		// Without a stage window the multiplier keeps its previous value (1.5 at first) and the
		// prize label is left as it is.
		if(StageWindow.instance == null){
			return;
		}

		if(LevelManager.instance.onMenu && StageWindow.instance.gameObject.activeInHierarchy){
			level = LevelManager.instance.onLevel;
		}
		// Stage scenes take the level from the text after their first five characters, so Stage12
		// gives 12, which lands in the 1.6 band. Other scenes outside the menu get a fixed 10 or
		// 25 and skip the bands.
		if (Application.loadedLevelName.Substring (0, 5) == "Stage" && !LevelManager.instance.onMenu) {
			level = int.Parse (Application.loadedLevelName.Substring (5, Application.loadedLevelName.Length - 5));
		} else if(!LevelManager.instance.onMenu) {
			if (Application.loadedLevelName == "Bonus Stage I") {
				multiplier = 10f;
			} else {
				multiplier = 25f;
			}
			prize.text = "x" + multiplier;

			return; //challenges not included
		}

		// Bands are four levels wide: 0–3 give 1.2, rising to 10 for level 32 and above. On the
		// menu with the stage window inactive, level stays 0.
		if (level < 4) {
			multiplier = 1.2f;
		} else if (level < 8) {
			multiplier = 1.4f;
		} else if (level < 12) {
			multiplier = 1.5f;
		} else if (level < 16) {
			multiplier = 1.6f;
		} else if (level < 20) {
			multiplier = 2f;
		} else if (level < 24) {
			multiplier = 2.5f;
		} else if (level < 28) {
			multiplier = 3f;
		} else if (level < 32) {
			multiplier = 5f;
		} else {
			multiplier = 10f;
		}

		prize.text = "x" + multiplier;
	}

	void OnEnable(){
		GetMultiplier ();
	}
}
