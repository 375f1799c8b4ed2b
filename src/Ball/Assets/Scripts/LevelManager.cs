/*
 * Runs a single scene controller that sets up each scene and handles stage play: death and
 * respawn, coins, lives, the progress bar, timers, pause and pop-up windows, wipe transitions,
 * awarding stars and quests at the end of a stage, and buying shop packs. Awake runs on every
 * scene load, and again through ReloadAwake with reload set. It branches on the loaded scene name,
 * and for stage scenes it calls FindAllReferences to find or create the HUD objects. FixedUpdate
 * walks a dead player back to the checkpoint and then calls RespawnPlayer. Update reads keys,
 * computes progress, runs delayed scene changes, and runs the windowCallDelay countdown that banks
 * coins and calls CompleteStage. Static fields such as instance, gamePaused, gameSpeed,
 * transitionColour and the marathon counters outlive scene loads, so marathon state and the wipe
 * colour carry from one scene into the next. A scene change starts with StartTransitionOut, and
 * the new scene only loads when TransitionDone is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

using Facebook.Unity;

/// <summary>
/// Awake stores this component in the static instance, except when Awake is re-run through
/// ReloadAwake. Other methods such as CallHelp and OpenSlotMachine go through instance.
/// </summary>
public class LevelManager : MonoBehaviour 
{
    public bool cutscene = false;
	/// <summary>
	/// Starts true, so the first FixedUpdate steps walk the player to playerCheckpoint and call
	/// RespawnPlayer. While true it also lets SetMarathonBar move the bar backwards after a death.
	/// </summary>
	public bool playerDead = true;
	/// <summary>
	/// When true, deaths are counted and shown without limit. When false, the scene plays as a
	/// lives-limited run: a progress bar toward the Portal, livesRemaining shown in place of
	/// deaths, and OutOfLives ending the run. FindAllReferences forces false in marathon mode.
	/// </summary>
	public bool unlimitedLives = true;
	/// <summary>
	/// Lowered once per real death when lives are limited, and OutOfLives runs when it reaches 0.
	/// Marathon mode sets it to 1, so the first death ends the run. RefreshGUI shows it as "1 life"
	/// or "N lives".
	/// </summary>
	public int livesRemaining = 3;
	
	/// <summary>
	/// Deaths in this scene load. CompleteStage compares it with levelStarReqs[level][2] for the
	/// third star and keeps the lowest value in levelDeaths.
	/// </summary>
	public int deaths = 0;
	/// <summary>
	/// Reset by PlayerCheckpoint. PlayerDeath offers the skip pop-up when this count is a multiple
	/// of 7, so on the 7th, 14th and later deaths at the same checkpoint.
	/// </summary>
	public int deathsThisCheckpoint = 0;
	/// <summary>
	/// Coins picked up in this scene. They are added to PlayerManager.coins when windowCallDelay
	/// runs out or in OutOfLives, and in marathon mode they also pile up into marathonCoins.
	/// </summary>
	public int coins = 0;
	public Vector2 playerCheckpoint;
	/// <summary>
	/// Percent of the way from the start point to the Portal, rounded to a whole number from 0 to
	/// 100. It is set in Update only when lives are limited and is compared against bestProgress
	/// and the saved bonusLevelPercent.
	/// </summary>
	public float progress;
	/// <summary>
	/// Straight-line distance from player to Portal, measured once in Awake. It is the divisor for
	/// progress: with a start of 40 units and 10 units left, 1 - 10/40 = 0.75, so progress is 75.
	/// </summary>
	private float startDistance = 0f;
	/// <summary>
	/// Seeded in Awake from the saved percent of the two bonus stages. PlayerDeath raises it
	/// whenever a death happens at or past it, and completion sets it to 100. OutOfLives turns it
	/// into stars and saves it back.
	/// </summary>
	private float bestProgress = 0f;
	/// <summary>
	/// Static, so the marathon clock keeps running across the stage loads of one run. It is cleared
	/// when heading to Stage Select, when a marathon is reloaded, and by ResetMarathonTime.
	/// </summary>
	private static float marathonTime = 0f;
	/// <summary>
	/// Seconds of unpaused play in a timed stage. EndGameQuestUpdates grants each timed quest when
	/// this is below secondsNeeded plus one. For example, Stage3 shows 25 seconds and grants quest
	/// 30 when playTime is under 26.
	/// </summary>
	private float playTime;
	/// <summary>
	/// Target shown in the Time panel as "0:" followed by this number, so it reads correctly only
	/// for two-digit values.
	/// </summary>
	private int secondsNeeded;

	/// <summary>
	/// Set by FindAllReferences when this stage's timed quest is one of today's dailies and has no
	/// progress yet. It enables the playTime clock in Update.
	/// </summary>
	public bool timedGame = false;
	
	/// <summary>
	/// True only while ReloadAwake runs Awake. It skips the one-time setup (instance, references,
	/// managers) and makes the Shop refresh the respin button instead of replaying the idle
	/// animation. Awake clears it at the end.
	/// </summary>
	private bool   reload     = false;
	/// <summary>
	/// The scene TransitionDone will load. ReloadScene refuses to act once it has been set to
	/// "Stage Select", so a retry cannot override a pending exit.
	/// </summary>
	public string sceneDestination = "";
	private static string lastScene = "";
	/// <summary>
	/// Countdown set by GotoScene when given a non-zero time. Update lowers it each frame and calls
	/// GotoScene(sceneDestination) once it reaches zero.
	/// </summary>
	private float transitionDelay = 0f;
	/// <summary>
	/// Update lowers this each frame while it is positive. The frame it reaches zero, that frame
	/// runs the quest updates, recounts stars, banks coins, saves and calls CompleteStage. A
	/// positive value therefore schedules stage completion that many seconds ahead.
	/// </summary>
	public float windowCallDelay = 0.5f;
	/// <summary>
	/// Queue of quest ids waiting to be shown. Each CompleteStage call shows a completion window
	/// for the first id, removes it and returns. The stage summary appears only on a call made once
	/// the list is empty.
	/// </summary>
	public List<int> questsUnlocked = new List<int>();
	
	/// <summary>
	/// Velocity state for Mathf.SmoothDamp. It must persist between frames for the easing of
	/// gameSpeed to stay smooth.
	/// </summary>
	private float gameSpeedEase = 0.5f;
	
	/// <summary>
	/// Remembers the loop picked for a stage, which may be random, so later PlayBackgroundTrack
	/// calls in the same scene replay that loop instead of rolling a new one.
	/// </summary>
	private string previousTrack;
	
	/// <summary>
	/// Eased toward targetGameSpeed in Update with a 0.1 second smoothing time. Both are static, so
	/// they hold across scenes.
	/// </summary>
	public static float gameSpeed = 1f;
	public static float targetGameSpeed = 1f;
	
	/// <summary>
	/// Colour of the last wipe, saved by TransitionDone so the next scene's StartTransitionIn opens
	/// in the same colour. Color.clear means none has been saved yet, and the scene's own colour
	/// code is used.
	/// </summary>
	public static Color transitionColour = Color.clear;
	
	
	public static LevelManager instance;
	
	public Player player;
	private GameObject portal;
	public GameObject dailyBonusButton;
	public GameObject currentPanel;
	
	/// <summary>
	/// Five shop buttons indexed by tier from 0 (common) to 4 (legendary), matching the
	/// 100/250/1000/2500/real-money prices in UpdateCurrencyGUI.
	/// </summary>
	public GameObject[] packButtons;
	/// <summary>
	/// Count badges for the same five tiers. UpdateSlotMachineButtons shows one only when the
	/// player holds unopened packs of that tier.
	/// </summary>
	public GameObject[] slotMachineButtonNotifications;
	/// <summary>
	/// Its child 1 is the badge that RefreshRespinButton switches between a pack count and a
	/// discount tag.
	/// </summary>
	public GameObject respinButton;
		
	/// <summary>
	/// Static pause flag read by FixedUpdate and by the Update timers. Window openers set it, and
	/// BackButton, ClosePopUp and TogglePause clear it.
	/// </summary>
	public static bool gamePaused = false;
	
	//GUI elements
	public Text coinText;
	public Text deathText;
	public Text   badgesText;
	public Image  progressBar;
	public Text   progressText;
	public GameObject newBest;
	
	public GameObject transition;
	
	public Text livesText;
	
	public GameObject completeWindow;
	private GameObject retryPopUp;
	public GameObject skipPopUp;
	public GameObject slotMachine;
	public GameObject pausedQuests;
	public GameObject stageGoals;
	/// <summary>
	/// Created in Awake for every lives-limited scene. It is the progress bar in bonus stages and
	/// the four-part run bar in marathon mode.
	/// </summary>
	public GameObject marathonBar;
	
	private GameObject adLoadingScreen;
	
	
	/// <summary>
	/// Assigned only when FindAllReferences creates the Time panel, so the timed clock skips its
	/// text update while this is null.
	/// </summary>
	private Text textTime;

	private Text marathonTextTime;

	/// <summary>
	/// Static, so PlayerManager.LoadGame runs only on the first Awake after the app starts.
	/// </summary>
	public static bool firstOpened = true;
	
	/// <summary>
	/// Increased each time FindAllReferences runs, meaning once per stage scene load.
	/// </summary>
	public static int levelsPlayedSinceReturnedToMenu = 0;

	public static bool marathonMode = false;
	/// <summary>
	/// Counts stages cleared in the current run. Each one is a quarter of the marathon bar, and
	/// reaching 4 ends the run with the Marathon Window.
	/// </summary>
	public static int marathonStagesComplete = 0;
	public static int marathonCoins = 0;

	/// <summary>
	/// Marks menu-style scenes. It blocks the in-stage keys in RunKeyboard, the marathon clock, and
	/// the background gradient component in Awake.
	/// </summary>
	public bool onMenu = false;
	/// <summary>
	/// onStage is the open act in Stage Select and the open pack tier (0 to 4) in the Shop, with -1
	/// for none; BackButton reads it to decide what to close. onLevel is the stage number GotoLevel
	/// loads.
	/// </summary>
	public int onStage = -1, onLevel = -1;

	void Awake()
	{
		// Power saver turns off the main camera's bloom and caps the frame rate at 30. Otherwise
		// the cap is 50.
		if(PlayerManager.powerSaver) //Power saver, turn post processing off
		{
			Camera.main.GetComponent<BloomOptimized>().enabled = false;
			Application.targetFrameRate = 30;
		}
		else //High end, energy hog
		{
			Application.targetFrameRate = 50;
		}
		
		if(Application.loadedLevelName == "Main Menu")
		{
			// Ads are started only once PlayerManager reports its first load is done. Returning to
			// the Main Menu from the Main Menu freezes the canvas animator so the opening
			// animation does not replay.
			if(PlayerManager.initialLoadDone)
			{
				Debug.Log("Init admob");
				if(PlayerManager.android)
				{
					admob.Admob.Instance().initAdmob("ANDROID_AD_UNIT_ID_1", "ANDROID_AD_UNIT_ID_2");
				}
				else
				{
					admob.Admob.Instance().initAdmob("IOS_AD_UNIT_ID_1", "IOS_AD_UNIT_ID_2");
				}
				
				if(PlayerManager.lastScene == "Main Menu")
				{
					GameObject.Find("Canvas").GetComponent<Animator>().speed = 0;
				}
			}
			
			// When the player sprites have not been loaded yet, the Transition_Load animation
			// covers the menu. Because the transition is then active, the StartTransitionIn call
			// later in Awake returns without replaying a wipe.
			if(!SlotItem.IsPlayerSpritesLoaded()) //App opened in main menu
			{
				transition.gameObject.SetActive(true);
				transition.GetComponent<Animator>().Play("Transition_Load", 0, 0);
			}
		}
		
		// One-time setup that ReloadAwake skips: keep the screen awake, take over instance, clear
		// the pause, find the stage HUD, and make sure the billing and plugin managers exist.
		if(!reload)
		{
			
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			instance = this;
			LevelManager.gamePaused = false;

            // FindAllReferences must run before StartTransitionIn near the end of Awake, because
            // in stage scenes it is what finds the Transition object that StartTransitionIn uses.
            if(NeedReferences())
            {
                FindAllReferences();
            }
			
			
			//Billing Manager
			if(BillingManager.instance == null)
			{
				GameObject billingManager = Resources.Load("BillingManager") as GameObject;
				GameObject billing = Instantiate(billingManager) as GameObject;
				billing.name = "Billing Manager";
			}
			
			// The plugin manager is looked up by both its static instance and its object name. It
			// is kept with DontDestroyOnLoad so it lives on across scenes, which the billing
			// manager here is not.
			if(PluginManager.instance == null && GameObject.Find("Plugin Manager") == null)
			{
				GameObject billingManager = Resources.Load("Plugin Manager") as GameObject;
				GameObject billing = Instantiate(billingManager) as GameObject;
				billing.name = "Plugin Manager";
				
				DontDestroyOnLoad(billing);
			}
		}


		if(Application.loadedLevelName == "Shop")
		{
			
			if(!reload)
			{
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Idle");
			}
			else
			{
				// On a reload, the respin button is refreshed for the tier of the first slot reel
				// if that reel is showing.
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy)
					{
						RefreshRespinButton(SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank);
					}
				}
			}
			UpdateSlotMachineButtons();
		}
		else if(Application.loadedLevelName == "Stage Select")
		{
			// Stage Select shows the to-do entry, a bouncing count of unopened packs with the gift
			// help shown while its helpSeen entry is 0, and a count of unfinished quests. Each
			// badge is hidden when its count is zero.
			Debug.Log(PlayerManager.GetUnopenedPacks());
			DisplayToDo();
			if(PlayerManager.GetUnopenedPacks() > 0)
			{	
				GameObject.Find("Shop Button").transform.GetChild(2).gameObject.SetActive(true);
				GameObject.Find("Shop Notifications").GetComponent<Text>().text = PlayerManager.GetUnopenedPacks().ToString();
				GameObject.Find("Shop Button").GetComponent<Animator>().Play("Shop Button Bounce");

				if(PlayerManager.helpSeen[(int)HelpMessageEvent.GIFT] == 0)
				{
					instance.CallHelp("gift");
				}
			}
			else
			{
				if(GameObject.Find("Shop Notifications") != null)
				{
					GameObject.Find("Shop Notifications").transform.parent.gameObject.SetActive(false);
				}
			}
			
			if(PlayerManager.GetUnfinishedQuests() > 0)
			{
				GameObject.Find("Quest Notifications").GetComponent<Text>().text = PlayerManager.GetUnfinishedQuests().ToString();
			}
			else
			{
				GameObject.Find("Quest Notifications").transform.parent.gameObject.SetActive(false);
			}
			
			// Overall completion, as a share from 0 to 1: earned stars, gifts and marathons over
			// the maximum possible. The 3f makes it float division. With 10 levels, 2 bonus
			// stages, 4 gifts and 2 marathons, the maximum is 12*3+4+2 = 42, so 21 earned gives
			// 0.5 and "Progress: 50%".
			float progressToComplete = (PlayerManager.stars + PlayerManager.GetAllGiftsFound() + PlayerManager.TotalMarathons()) / ((PlayerManager.levelsComplete.Length + PlayerManager.bonusLevelStars.Length) * 3f + PlayerManager.totalGifts + PlayerManager.marathonsDone.Length);
			if(GameObject.Find("Progress Bar") != null)
			{
				GameObject.Find("Progress").GetComponent<Text>().text = "Progress: " + (Mathf.RoundToInt(progressToComplete * 100f)) + "%";
				GameObject.Find("Bar").GetComponent<Image>().fillAmount = progressToComplete;
			}
		}
		else if(Application.loadedLevelName == "Main Menu")
		{
			if(PlayerManager.lastScene != "Main Menu")
			{
				// Arriving from another scene jumps Menu_Open_Modes to its end (normalized time
				// 1), so the menu appears already open.
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Menu_Open_Modes", 0, 1f);
			}
			
			if(GameObject.Find("Character Progress") != null)
			{
				GameObject.Find("Character Progress").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(-1).ToString() + "/" + PlayerManager.GetKnownPlayersLength();
			}
			
			GameObject shopNotifications = GameObject.Find("Shop Notifications");
			if(shopNotifications != null)
			{
				if(PlayerManager.GetUnopenedPacks() > 0)
				{
					shopNotifications.GetComponent<Text>().text = PlayerManager.GetUnopenedPacks().ToString();
				}
				else
				{
					shopNotifications.transform.parent.gameObject.SetActive(false);
				}
				
				// After the pack count is set, the grandparent of the badge is hidden in every
				// case on the Main Menu.
				shopNotifications.transform.parent.parent.gameObject.SetActive(false);
			}

			
			// Same completion share as on Stage Select, shown here as a bare percent on the story
			// bar.
			float progressToComplete = (PlayerManager.stars + PlayerManager.GetAllGiftsFound() + PlayerManager.TotalMarathons()) / ((PlayerManager.levelsComplete.Length + PlayerManager.bonusLevelStars.Length) * 3f + PlayerManager.totalGifts + PlayerManager.marathonsDone.Length);
			if(GameObject.Find("Story Progress Text") != null)
			{
				GameObject.Find("Story Progress Text").GetComponent<Text>().text =  Mathf.RoundToInt(progressToComplete * 100f) + "%";
				GameObject.Find("Story Progress Bar").GetComponent<Image>().fillAmount = progressToComplete;
			}

			//Daily Bonus
			if(PlayerManager.dailyBonusUnlockDay != System.DateTime.Today.DayOfYear)
			{
				dailyBonusButton.transform.GetChild(2).gameObject.SetActive(false);
				dailyBonusButton.transform.GetChild(3).gameObject.SetActive(true);
				dailyBonusButton.transform.GetChild(3).GetComponent<Prize>().SetPrize(
					PlayerManager.GetDailyBonusType(PlayerManager.currentBonus),
					PlayerManager.GetDailyBonusAmount(PlayerManager.currentBonus));
			}
			dailyBonusButton.SetActive(false);
		}
		// Plays the incoming wipe unless the transition is already active.
		StartTransitionIn();
		
		// Lives-limited scenes: measure the starting distance to the Portal, load the saved best
		// percent for the two bonus stages outside marathon mode, then build the marathon bar.
		if(!unlimitedLives)
		{
			//Get best attempt as progress
			portal = GameObject.Find("Portal");
			startDistance = Mathf.Abs(Vector2.Distance(player.transform.position, portal.transform.position));
			if(!marathonMode)
			{
				switch(Application.loadedLevelName)
				{
					case "Bonus Stage I":
						bestProgress = PlayerManager.bonusLevelPercent[0];
						break;
					case "The Vexation":
						bestProgress = PlayerManager.bonusLevelPercent[1];
						break;
				}
			}
			
			
			//Init marathon
			Sprite[] playerSkins = Resources.LoadAll<Sprite>("Player Skins/PlayerSkin_" + PlayerManager.skin);
			
			GameObject barPrefab = Resources.Load("Prefabs/Marathon Bar") as GameObject;
			marathonBar = Instantiate(barPrefab, GameObject.Find("Canvas").transform, false) as GameObject;
			
			marathonBar.transform.FindChild("Head").GetComponent<Image>().sprite = playerSkins[0];
			marathonBar.transform.FindChild("Head").GetComponent<Image>().SetNativeSize();

			// Moved to the first sibling so the bar draws behind the rest of the canvas. Its
			// colour is copied from the Deaths panel, which matches the stage's theme.
			marathonBar.GetComponent<RectTransform>().SetAsFirstSibling();

			marathonBar.name = "Marathon Bar";
			marathonBar.GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
			if(marathonMode)
			{
				// In a marathon the bar starts at 0.25 per stage already cleared, so the third
				// stage starts at 0.5.
				SetMarathonBar(0.25f * marathonStagesComplete);
				marathonTextTime = marathonBar.transform.FindChild("Time").GetComponent<Text>();
				marathonBar.transform.FindChild("Icon").GetComponent<Image>().color = marathonBar.GetComponent<Image>().color;

				// Formats the marathon clock as minutes:seconds:centiseconds, each padded to two
				// digits. 75.37 seconds gives 01:15:37.
				int minutes = Mathf.FloorToInt(marathonTime / 60f);
				int seconds = Mathf.FloorToInt(Mathf.FloorToInt(marathonTime) % 60);
				int centiseconds = Mathf.FloorToInt((marathonTime % 1) * 100);
				string timeFormat = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0') + ":" + centiseconds.ToString().PadLeft(2, '0');
				marathonTextTime.text = timeFormat;
			}
			else
			{
				marathonBar.transform.FindChild("Time").gameObject.SetActive(false);
				marathonBar.transform.FindChild("Icon").gameObject.SetActive(false);
			}

			// Stages after the first in a run jump the canvas and bar intro animations to their
			// end, so the run continues without replaying the entry.
			if(marathonMode && marathonStagesComplete > 0)
			{
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level Start", 0, 1);
				marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Enter", 0, 1);
			}
		}
		
		
		if(completeWindow)
		{
			completeWindow.SetActive(false);
		}


		//Is app just opening, if so load game.
		if(firstOpened)
		{
			// Loads the save once per app run, before the currency and quest calls below read
			// PlayerManager.
			PlayerManager.LoadGame();
			firstOpened = false;
		}

		// Only Stage Select and the Shop have coin and badge texts assigned, so UpdateCurrencyGUI
		// is limited to those scenes.
		if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop")
		{
			UpdateCurrencyGUI();
			PlayerManager.RefreshHiddenCharacters();
		}
		PlayerManager.GetDailyQuests();

		//Background
		if(!onMenu)
		{
			// Stage scenes get a BackgroundColourMaintain component on the Gradient object, added
			// on every Awake of a stage.
			GameObject.Find("Gradient").AddComponent<BackgroundColourMaintain>();
		}


		// Cleared so the next normal scene load does the full setup.
		reload = false;
	}
	
	/// <summary>
	/// Re-runs Awake's scene-specific refresh without taking over instance, searching for
	/// references again or spawning managers.
	/// </summary>
	public void ReloadAwake()
	{
		reload = true;
		Awake();
	}
	
	//Bootstrap
	void Start()
	{
		// The first stage of a marathon run skips starting music here; later stages and all other
		// scenes start their track.
		if(marathonMode)
		{
			if(marathonStagesComplete == 0)
			{
				return;
			}
		}
		PlayBackgroundTrack();
	}


	/// <summary>
	/// For each of the five tiers, shows the badge with the number of unopened packs or hides it
	/// when there are none, then refreshes the coin and pack button texts.
	/// </summary>
	void UpdateSlotMachineButtons()
	{
		if(PlayerManager.commonPacks > 0)
		{
			slotMachineButtonNotifications[0].SetActive(true);
			slotMachineButtonNotifications[0].transform.GetChild(0).GetComponent<Text>().text = PlayerManager.commonPacks.ToString();
		}
		else
		{
			slotMachineButtonNotifications[0].SetActive(false);
		}
		
		if(PlayerManager.uncommonPacks > 0)
		{
			slotMachineButtonNotifications[1].SetActive(true);
			slotMachineButtonNotifications[1].transform.GetChild(0).GetComponent<Text>().text = PlayerManager.uncommonPacks.ToString();
		}
		else
		{
			slotMachineButtonNotifications[1].SetActive(false);
		}
		
		if(PlayerManager.rarePacks > 0)
		{
			slotMachineButtonNotifications[2].SetActive(true);
			slotMachineButtonNotifications[2].transform.GetChild(0).GetComponent<Text>().text = PlayerManager.rarePacks.ToString();
		}
		else
		{
			slotMachineButtonNotifications[2].SetActive(false);
		}

		
		if(PlayerManager.ultraRarePacks > 0)
		{
			slotMachineButtonNotifications[3].SetActive(true);
			slotMachineButtonNotifications[3].transform.GetChild(0).GetComponent<Text>().text = PlayerManager.ultraRarePacks.ToString();
		}
		else
		{
			slotMachineButtonNotifications[3].SetActive(false);
		}

		if(PlayerManager.legendaryPacks > 0)
		{
			slotMachineButtonNotifications[4].SetActive(true);
			slotMachineButtonNotifications[4].transform.GetChild(0).GetComponent<Text>().text = PlayerManager.legendaryPacks.ToString();
		}
		else
		{
			slotMachineButtonNotifications[4].SetActive(false);
		}

		UpdateCurrencyGUI();
	}
	
	//Move progress bar and marathon head in stage
	void SetMarathonBar(float amount = 0f)
	{
		if(marathonBar == null)
		{
			return;
		}
		
		if(amount >= marathonBar.transform.FindChild("Bar").GetComponent<Image>().fillAmount || playerDead)
		{
			marathonBar.transform.FindChild("Bar").GetComponent<Image>().fillAmount = amount;
			marathonBar.transform.FindChild("Head").GetComponent<RectTransform>().anchoredPosition = new Vector2((-150 + (300 * amount)), 0);
			
			if(!marathonMode)
			{
				marathonBar.transform.FindChild("Title").GetComponent<Text>().text = Mathf.FloorToInt(amount * 100f) + "%";
            }
            else if(marathonBar.transform.FindChild("Title") != null)
            {
                marathonBar.transform.FindChild("Title").gameObject.SetActive(false);
            }
        }
    }
	
	//Resize GUI elements
	void FixStageGUI()
	{
        //Disable pixel perfect
		GameObject.Find("Canvas").GetComponent<Canvas>().pixelPerfect = false;
        
        if(!gamePaused)
        {
		    Font skaterFont = Resources.Load("Skater3") as Font;
		    // Pop-ups are matched by name with GameObject.Find, which finds only active objects,
		    // so each block runs only if that pop-up is currently showing.
		    if(GameObject.Find("Skip Pop Up") != null)
		    {
			    GameObject.Find("Skip Pop Up").GetComponent<Image>().SetNativeSize();
			    GameObject.Find("Skip Pop Up").transform.FindChild("Close Button").GetComponent<Image>().SetNativeSize();
			    GameObject.Find("Skip Pop Up").transform.FindChild("Text").GetComponent<Text>().font = skaterFont;
			    GameObject.Find("Skip Pop Up").transform.FindChild("Text").GetComponent<Text>().fontSize = 22;
			    GameObject.Find("Skip Pop Up").transform.FindChild("Badge Icon").GetComponent<Image>().SetNativeSize();
		    }

            if(GameObject.Find("Retry Pop Up") != null)
		    {
			    GameObject.Find("Retry Pop Up").GetComponent<Image>().SetNativeSize();
			    GameObject.Find("Retry Pop Up").transform.FindChild("Close Button").GetComponent<Image>().SetNativeSize();
			    GameObject.Find("Retry Pop Up").transform.FindChild("Close Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(75, 60);
			    GameObject.Find("Retry Pop Up").transform.FindChild("Text").GetComponent<Text>().font = skaterFont;
			    GameObject.Find("Retry Pop Up").transform.FindChild("Text").GetComponent<Text>().fontSize = 22;
			    GameObject.Find("Retry Pop Up").transform.FindChild("Confirm").GetComponent<Text>().font = skaterFont;
			    GameObject.Find("Retry Pop Up").transform.FindChild("Confirm").GetComponent<Text>().fontSize = 22;
		    }

		    GameObject.Find("Small Pause Button").GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Small Retry Button").GetComponent<Image>().SetNativeSize();

            if(marathonMode)
            {
                // Marathon runs hide the small retry button, since ReloadScene restarts the whole
                // run.
                GameObject.Find("Small Retry Button").SetActive(false);
            }

		    // Star1's sprite is copied onto an inner child of each star slot: child 0 for Star1,
		    // child 2 for Star2 and Star3.
		    Sprite starSprite = GameObject.Find("Star1").GetComponent<Image>().sprite;
		    GameObject.Find("Star1").GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Star2").GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Star3").GetComponent<Image>().SetNativeSize();

		    GameObject.Find("Star1").transform.GetChild(0).GetComponent<Image>().sprite = starSprite;
		    GameObject.Find("Star1").transform.GetChild(0).GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Star2").transform.GetChild(2).GetComponent<Image>().sprite = starSprite;
		    GameObject.Find("Star2").transform.GetChild(2).GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Star3").transform.GetChild(2).GetComponent<Image>().sprite = starSprite;
		    GameObject.Find("Star3").transform.GetChild(2).GetComponent<Image>().SetNativeSize();

		    GameObject.Find("Deaths").transform.FindChild("Icon").GetComponent<Image>().SetNativeSize();
		    GameObject.Find("Canvas").transform.FindChild("Coins").transform.FindChild("Icon").GetComponent<Image>().SetNativeSize();

		    if(GameObject.Find("Death Icon") != null)
		    {
			    GameObject.Find("Death Icon").GetComponent<Image>().SetNativeSize();
		    }
        }
        else //Paused
		{
			GameObject.Find("Canvas").transform.FindChild("Paused").transform.FindChild("Paused Buttons").GetChild(0).GetComponent<Image>().SetNativeSize();
			GameObject.Find("Canvas").transform.FindChild("Paused").transform.FindChild("Paused Buttons").GetChild(1).GetComponent<Image>().SetNativeSize();
			GameObject.Find("Canvas").transform.FindChild("Paused").transform.FindChild("Paused Buttons").GetChild(2).GetComponent<Image>().SetNativeSize();
			// The title shadow is the title colour moved 25% toward black at full alpha. A colour
			// of (0.8, 0.4, 0.4) becomes (0.6, 0.3, 0.3, 1).
			Color shadeColour = Color.Lerp(GameObject.Find("Canvas").transform.FindChild("Paused").transform.FindChild("Paused").GetChild(0).GetComponent<Text>().color, Color.black, 0.25f);
			shadeColour.a = 1f;
			GameObject.Find("Canvas").transform.FindChild("Paused").transform.FindChild("Paused").GetChild(0).GetComponent<Shadow>().effectColor = shadeColour;
		}
	}
	
	/// <summary>
	/// Stage-scene setup. Styles the HUD, finds and hides the transition and windows, builds the
	/// currency panel, the quest panel and the goals panel under the pause window, applies marathon
	/// lives and a timed quest, then refreshes coin and death texts.
	/// </summary>
	void FindAllReferences()
	{
		FixStageGUI();
		
		//Fade Screen
		if(transition == null)
		{
			transition = GameObject.Find("Transition");
			if(transition != null)
			{
				transition.SetActive(false);
			}
		}
		
		// Counts stage loads; stage scenes are the only callers of this method.
		levelsPlayedSinceReturnedToMenu++;
		
		////////Normal stage GUI
		coinText = GameObject.Find("Coins Text").GetComponent<Text>();
		deathText = GameObject.Find("Deaths Text").GetComponent<Text>();
		
		
		
		completeWindow = GameObject.Find("Stage Window");
		if(completeWindow != null)
		{
			completeWindow.SetActive(false);
		}
		retryPopUp = GameObject.Find("Retry Pop Up");
		skipPopUp = GameObject.Find("Skip Pop Up");
		
		if(retryPopUp != null)
		{
			retryPopUp.SetActive(false);
		}
		if(skipPopUp != null)
		{
			skipPopUp.SetActive(false);
		}
		
		// Builds the bottom currency panel under Canvas, tinted with the stage colour, and hidden
		// until a pop-up or the stage summary shows it. The panel's target colour is set to match
		// so its own colour change starts from the same value.
		GameObject prefabObject = Resources.Load("Prefabs/Bottom Panel") as GameObject;
		currentPanel = Instantiate(prefabObject) as GameObject;
		currentPanel.gameObject.name = "Currency Panel";
		currentPanel.transform.SetParent(GameObject.Find("Canvas").transform, false); //Always a child of this canvas
		currentPanel.GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
		currentPanel.GetComponent<CurrencyPanel>().targetColor = currentPanel.GetComponent<Image>().color;
		currentPanel.SetActive(false);


		
		//Daily quests
		GameObject pausedWindow = GameObject.Find("Canvas").transform.FindChild("Paused").gameObject;
		if(pausedQuests == null)
		{
			prefabObject = Resources.Load("Prefabs/Daily Quests Small") as GameObject;
			pausedQuests = Instantiate(prefabObject) as GameObject;
			pausedQuests.name = "Daily Quests Small";
			pausedQuests.GetComponent<RectTransform>().SetParent(pausedWindow.transform, false);
			for(int i = 0; i < pausedQuests.transform.childCount; i++)
			{
				pausedQuests.transform.GetChild(i).GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
			}
			
			// The goals panel uses three star slots. Each earned goal gets the earned text colour
			// and sprite taken from Star1 before any change. An unearned Star1 borrows the look of
			// another slot that has not been changed.
			prefabObject = Resources.Load("Prefabs/Stage Goals") as GameObject;
			stageGoals = Instantiate(prefabObject) as GameObject;
			stageGoals.name = "Stage Goals";
			stageGoals.GetComponent<RectTransform>().SetParent(pausedWindow.transform, false);
			for(int i = 0; i < pausedQuests.transform.childCount; i++)
			{
				pausedQuests.transform.GetChild(i).GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
			}
			stageGoals.GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
			
			Sprite star = stageGoals.transform.FindChild("Star1").GetComponent<Image>().sprite;
			Color onColour = stageGoals.transform.FindChild("Star1").GetChild(0).GetComponent<Text>().color;
			int num = 0;
			// The two bonus stages use percent goals and a star count. Index 0 is "Bonus Stage I"
			// and index 1 is "The Vexation", the same indexes OutOfLives and ProgressMet use.
			if(Application.loadedLevelName == "Bonus Stage I" || Application.loadedLevelName == "The Vexation")
			{
				switch(Application.loadedLevelName)
				{
					case "Bonus Stage I":
						num = 0;
						break;
					case "The Vexation":
						num = 1;
						break;
				}
				
				stageGoals.transform.FindChild("Star1").GetChild(0).GetComponent<Text>().text = "Reach 50%";
				stageGoals.transform.FindChild("Star2").GetChild(0).GetComponent<Text>().text = "Reach 75%";
				stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().text = "Complete the stage";

				// The checks run from 3 stars down to 1, and only earned ones are lit. With fewer
				// than one star Star2 has not been changed, so copying it gives Star1 the unearned
				// look.
				if(PlayerManager.bonusLevelStars[num] >= 3)
				{
					stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().color = onColour;
					stageGoals.transform.FindChild("Star3").GetComponent<Image>().sprite = star;
					stageGoals.transform.FindChild("Star3").GetComponent<Image>().SetNativeSize();
				}
				if(PlayerManager.bonusLevelStars[num] >= 2)
				{
					stageGoals.transform.FindChild("Star2").GetChild(0).GetComponent<Text>().color = onColour;
					stageGoals.transform.FindChild("Star2").GetComponent<Image>().sprite = star;
					stageGoals.transform.FindChild("Star2").GetComponent<Image>().SetNativeSize();
				}
				if(PlayerManager.bonusLevelStars[num] >= 1)
				{
					stageGoals.transform.FindChild("Star1").GetChild(0).GetComponent<Text>().color = onColour;
					stageGoals.transform.FindChild("Star1").GetComponent<Image>().sprite = star;
					stageGoals.transform.FindChild("Star1").GetComponent<Image>().SetNativeSize();
				}
				else
				{
					stageGoals.transform.FindChild("Star1").GetChild(0).GetComponent<Text>().color = stageGoals.transform.FindChild("Star2").GetChild(0).GetComponent<Text>().color;
					stageGoals.transform.FindChild("Star1").GetComponent<Image>().sprite = stageGoals.transform.FindChild("Star2").GetComponent<Image>().sprite;
				}

			}
			else
			{
				// Normal stages are named "Stage" plus a number, and Substring(5) keeps the
				// number, so "Stage12" gives 12. That number indexes levelStarReqs, levelStarsGot
				// and prizesFound.
				num = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));

				stageGoals.transform.FindChild("Star2").GetChild(0).GetComponent<Text>().text = "Collect " + PlayerManager.levelStarReqs[num][1] + " coins";
				if(PlayerManager.levelStarReqs[num][2] == 0)
				{
					stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().text = "Get no deaths at all!";
				}
				else if(PlayerManager.levelStarReqs[num][2] == 1)
				{
					stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().text = "Get no more than 1 death";
				}
				else
				{
					// Goal text for the deaths limit: 0 reads "no deaths at all", 1 reads "no more
					// than 1", and any higher N reads "N or less".
					stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().text = "Get " + PlayerManager.levelStarReqs[num][2] + " or less deaths";
				}
				
				if(PlayerManager.levelStarsGot[num][2])
				{
					stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().color = onColour;
					stageGoals.transform.FindChild("Star3").GetComponent<Image>().sprite = star;
					stageGoals.transform.FindChild("Star3").GetComponent<Image>().SetNativeSize();
				}
				if(PlayerManager.levelStarsGot[num][1])
				{
					stageGoals.transform.FindChild("Star2").GetChild(0).GetComponent<Text>().color = onColour;
					stageGoals.transform.FindChild("Star2").GetComponent<Image>().sprite = star;
					stageGoals.transform.FindChild("Star2").GetComponent<Image>().SetNativeSize();
				}
				// An unearned first star borrows Star3's current text colour and sprite.
				if(!PlayerManager.levelStarsGot[num][0])
				{
					stageGoals.transform.FindChild("Star1").GetChild(0).GetComponent<Text>().color = stageGoals.transform.FindChild("Star3").GetChild(0).GetComponent<Text>().color;
					stageGoals.transform.FindChild("Star1").GetComponent<Image>().sprite = stageGoals.transform.FindChild("Star3").GetComponent<Image>().sprite;
					stageGoals.transform.FindChild("Star1").GetComponent<Image>().SetNativeSize();
				}

				
				int level = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));
				// Once this stage's hidden prize has been found, its Bonus Portal is turned off so
				// it cannot be entered again.
				if(PlayerManager.prizesFound[level])
				{
					if(GameObject.Find("Bonus Portal") != null)
					{
						GameObject.Find("Bonus Portal").SetActive(false);
					}
				}
			}
		}
		
		
		//Timer challenge
		if(marathonMode)
		{
			// A marathon is a one-life run, which routes every death and every finish through
			// OutOfLives.
			unlimitedLives = false;
			livesRemaining = 1;
		}
		
		// Timed daily quests: each stage below is tied to a quest id and a target time. Stage 3 →
		// quest 30, 25 s; 6 → 31, 23 s; 10 → 32, 35 s; 15 → 33, 30 s; 19 → 34, 45 s; 22 → 35, 50
		// s; 27 → 36, 40 s; 30 → 37, 50 s; 34 → 38, 55 s. The timer is armed only when the quest
		// is a daily with no progress yet.
		if(Application.loadedLevelName.Substring(0, 5) == "Stage")
		{
			switch(int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5)))
			{
				case 3:
					if(PlayerManager.QuestIsADaily(30))
					{
						if(PlayerManager.quests[30].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 25;
						}
					}
					break;
				case 6:
					if(PlayerManager.QuestIsADaily(31))
					{
						if(PlayerManager.quests[31].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 23;
						}
					}
					break;
				case 10:
					if(PlayerManager.QuestIsADaily(32))
					{
						if(PlayerManager.quests[32].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 35;
						}
					}
					break;
				case 15:
					if(PlayerManager.QuestIsADaily(33))
					{
						if(PlayerManager.quests[33].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 30;
						}
					}
					break;
				case 19:
					if(PlayerManager.QuestIsADaily(34))
					{
						if(PlayerManager.quests[34].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 45;
						}
					}	
					break;
				case 22:
					if(PlayerManager.QuestIsADaily(35))
					{
						if(PlayerManager.quests[35].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 50;
						}
					}	
					break;
				case 27:
					if(PlayerManager.QuestIsADaily(36))
					{
						if(PlayerManager.quests[36].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 40;
						}
					}	
					break;						
				case 30:
					if(PlayerManager.QuestIsADaily(37))
					{
						if(PlayerManager.quests[37].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 50;
						}
					}	
					break;	
				case 34:
					if(PlayerManager.QuestIsADaily(38))
					{
						if(PlayerManager.quests[38].dailyProgress <= 0f)
						{
							timedGame = true;
							secondsNeeded = 55;
						}
					}	
					break;						
			}
			
		}
		
		// The Time panel appears only in normal unlimited-lives play. Its colour comes from the
		// Deaths panel, and its To Beat text shows the target.
		if(timedGame && unlimitedLives)
		{
			GameObject timePrefab = Resources.Load("Time") as GameObject;
			GameObject time = Instantiate(timePrefab) as GameObject;
			
			time.name = "Time";
			time.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
			time.GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
			
			textTime = time.transform.FindChild("Time Text").GetComponent<Text>();
			time.transform.FindChild("To Beat Text").GetComponent<Text>().text = "0:" + secondsNeeded.ToString();
		}
		

		//Pause window
		pausedWindow.SetActive(false);


		RefreshGUI();
	}
	
	/// <summary>
	/// On capable devices, moves the stage summary onto the GUI+ canvas and UI+ layer above the
	/// blurred main camera, and starts the blur half a second later. On low-end platforms nothing
	/// changes.
	/// </summary>
	public void PrepareEndGame()
	{
        if(!PlayerManager.lowEndPlatform) //Highend; pimp that window
        {
		    CreateNewCameraLayer();
		    completeWindow.transform.SetParent(GameObject.Find("GUI+ Canvas").transform, false);
		    completeWindow.layer = LayerMask.NameToLayer("UI+");
		    Invoke("BlurCamera", 0.5f);
        }
	}
	
	/// <summary>
	/// Builds up the blur over time. The first call adds BlurOptimized at size 0, copying its
	/// shader from the GUI+ Camera, so CreateNewCameraLayer must already have run. Later calls add
	/// 0.1 every 0.02 s until the size reaches 1.5, about 15 steps or roughly 0.3 s.
	/// </summary>
	void BlurCamera()
	{
        if(PlayerManager.lowEndPlatform)
        {
            return;
        }
        
		Camera camOriginal = Camera.main;
		if(camOriginal.GetComponent<BlurOptimized>() != null)
		{
			if(camOriginal.GetComponent<BlurOptimized>().blurSize < 1.5f)
			{
				camOriginal.GetComponent<BlurOptimized>().blurSize += 0.1f;
				Invoke("BlurCamera", 0.02f);
			}
		}
		else
		{
			camOriginal.gameObject.AddComponent<BlurOptimized>();
			var camEffect = camOriginal.gameObject.GetComponent<BlurOptimized>();
			camEffect.blurShader = GameObject.Find("GUI+ Camera").GetComponent<BlurOptimized>().blurShader;
			camEffect.blurSize = 0f;
			camEffect.blurIterations = 2;
			camEffect.downsample = 0;
			
			Invoke("BlurCamera", 0.02f);
		}
	}
	
	/// <summary>
	/// Makes sure a GUI+ camera and a GUI+ canvas linked to it exist. It copies the main camera's
	/// bloom settings to the new camera and turns off bloom on the main camera. Window openers call
	/// this before BlurCamera, which needs that camera's shader.
	/// </summary>
	void CreateNewCameraLayer()
	{
        if(PlayerManager.lowEndPlatform)
        {
            return;
        }
        
		var mainOrigin = Camera.main.GetComponent<BloomOptimized>();
		
		GameObject newCamera = GameObject.Find("GUI+ Camera");
		if(newCamera == null)
		{
			GameObject cameraPrefab = Resources.Load("Prefabs/GUI+ Camera") as GameObject;
			newCamera = Instantiate(cameraPrefab) as GameObject;
			newCamera.name = "GUI+ Camera";
		}
			
		if(GameObject.Find("GUI+ Canvas") == null)
		{
			GameObject guiCanvas = Resources.Load("Prefabs/GUI+ Canvas") as GameObject;
			GameObject guiCanvasNew = Instantiate(guiCanvas) as GameObject;
			guiCanvasNew.name = "GUI+ Canvas";
			guiCanvasNew.GetComponent<Canvas>().worldCamera = newCamera.GetComponent<Camera>();
		}
			
		
		newCamera.GetComponent<BloomOptimized>().blurIterations = mainOrigin.blurIterations;
		newCamera.GetComponent<BloomOptimized>().blurSize = mainOrigin.blurSize;
		newCamera.GetComponent<BloomOptimized>().intensity = mainOrigin.intensity;
		
		GameObject.Find("Main Camera").GetComponent<BloomOptimized>().enabled = false;
	}


	
	//GUI POP UPS
	public void CallIAP()
	{
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}

        gamePaused = true;
        CreateNewCameraLayer();
        BlurCamera();
        AudioManager.instance.Play("IAP_Open");
        // The name check also guards CreateIAPScreen. That check is still needed because the
        // delayed Invoke could otherwise add a second screen if this runs twice within 0.25 s.
        if(GameObject.Find("IAP") == null)
        {
            if(PlayerManager.lowEndPlatform)
            {
                CreateIAPScreen();
            }
            else
            {
                Invoke("CreateIAPScreen", 0.25f);
            }


            if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Main Menu")
            {
                Invoke("ClearPreviousCanvas", 0.3f);
            }
            else
            {
                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
            }
        }
	}

	/// <summary>
	/// Opens the statistics pane with the same pause, blur, delay and HUD handling as CallIAP.
	/// BackButton closes it or steps back through its leaderboards.
	/// </summary>
	public void CallStatisticsPane()
	{
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}

        gamePaused = true;
		CreateNewCameraLayer();
        BlurCamera();
		AudioManager.instance.Play("Open Stage Tap");
		

        if(GameObject.Find("Statistics Pane") == null)
        {
            if(PlayerManager.lowEndPlatform)
            {
                CreateStatsScreen();
            }
            else
            {
                Invoke("CreateStatsScreen", 0.25f);
            }
            
            if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Main Menu")
            {
                Invoke("ClearPreviousCanvas", 0.3f);
            }
            else
            {
                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
            }
        }
    }
	
	/// <summary>
	/// Opens the options screen with the same pause, blur, delay and HUD handling as CallIAP.
	/// </summary>
	public void CallOptions()
	{
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}

        gamePaused = true;
		CreateNewCameraLayer();
        BlurCamera();
		AudioManager.instance.Play("Open Stage Tap");
		
        if(GameObject.Find("Options") == null)
        {
            if(PlayerManager.lowEndPlatform)
            {
                CreateOptionsScreen();
            }
            else
            {
                Invoke("CreateOptionsScreen", 0.25f);
            }
            
            if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Main Menu")
            {
                Invoke("ClearPreviousCanvas", 0.3f);
            }
            else
            {
                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
            }
        }
    }

	/// <summary>
	/// Shows a help window whose text is chosen by the key passed in ("bonus" by default, "gift"
	/// from Stage Select). It is attached to Canvas on low-end platforms and to GUI+ Canvas
	/// otherwise. Setting the Canvas animator speed to 0 freezes the HUD behind it. Other window
	/// openers, the pause and scene changes return early while it exists.
	/// </summary>
	public void CallHelp(string Help = "bonus")
	{
		gamePaused = true;
		CreateNewCameraLayer();
        BlurCamera();
		AudioManager.instance.Play("Small Tap");
		
		if(GameObject.Find("Help Window") == null)
		{

			if(GameObject.Find("Help Window") != null)
			{
				return;
			}

			GameObject helpPrefab = Resources.Load("Prefabs/Help Window") as GameObject;
			GameObject help = Instantiate(helpPrefab) as GameObject;
			help.name = "Help Window";
			help.GetComponent<GiftFoundWindow>().SetHelpText(Help);

            if(PlayerManager.lowEndPlatform)
            {
                help.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
            }
            else
            {
			    help.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
            }

			if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Main Menu")
			{
				Invoke("ClearPreviousCanvas", 0.3f);
			}
			
			GameObject.Find("Canvas").GetComponent<Animator>().speed = 0;
		}
	}
	
	/// <summary>
	/// When today is the unlock day, opens the daily bonus screen like the other windows. Otherwise
	/// it shows a Gift Found window with reward 0 and swaps the button's child 3 back to child 2.
	/// It does not set gamePaused.
	/// </summary>
	public void CallDailyBonus()
	{
		CreateNewCameraLayer();
        BlurCamera();
		AudioManager.instance.Play("Small Tap");
		if(GameObject.Find("Daily Bonus Screen") == null)
		{
			if(PlayerManager.dailyBonusUnlockDay == System.DateTime.Today.DayOfYear)
			{
				
                if(PlayerManager.lowEndPlatform)
                {
                    CreateDailyBonus();
                }
                else
                {
				    Invoke("CreateDailyBonus", 0.25f);
                }
				
				if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Main Menu")
				{
					Invoke("ClearPreviousCanvas", 0.3f);
				}
				else
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
				}
			}
			else
			{
				if(GameObject.Find("Gift Found") != null)
				{
					return;
				}
				GameObject windowPrefab = Resources.Load("Prefabs/Gift Found") as GameObject;
				GameObject window = Instantiate(windowPrefab) as GameObject;
				window.name = "Gift Found";
				if(GameObject.Find("GUI+ Canvas") != null)
				{
					window.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
				}
				else
				{
					window.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
				}
				
				window.GetComponent<GiftFoundWindow>().DisplayReward(0, true);
				
				dailyBonusButton.transform.GetChild(2).gameObject.SetActive(true);
				dailyBonusButton.transform.GetChild(3).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Opens the daily quests screen. Only Stage Select and the Main Menu hide the logo; every
	/// other scene, including the Shop, plays Canvas_Level End. GotoSceneInstant refuses to leave
	/// while this screen is open.
	/// </summary>
	public void CallDailyQuests()
	{
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}

		gamePaused = true;
		CreateNewCameraLayer();
        BlurCamera();
		AudioManager.instance.Play("Quests");

        if(GameObject.Find("Daily Quests") == null)
        {
            if(PlayerManager.lowEndPlatform)
            {
                CreateDailyScreen();
            }
            else
            {
                Invoke("CreateDailyScreen", 0.25f);
            }
            
            if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Main Menu")
            {
                Invoke("ClearPreviousCanvas", 0.3f);
            }
            else
            {
                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
            }
        }
    }
	
	/// <summary>
	/// Each Create method returns when a screen with its name already exists, then instantiates the
	/// prefab from Resources, renames it so later Find checks match, and attaches it to Canvas on
	/// low-end platforms or to GUI+ Canvas otherwise.
	/// </summary>
	void CreateIAPScreen()
	{
		
		if(GameObject.Find("IAP") != null)
		{
			return;
		}

		GameObject screenPrefab = Resources.Load("Prefabs/IAP") as GameObject;
		GameObject screen = Instantiate(screenPrefab) as GameObject;
		screen.name = "IAP";

        if(PlayerManager.lowEndPlatform)
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
		    screen.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
        }
	}
	
	void CreateStatsScreen()
	{
		if(GameObject.Find("Statistics Pane") != null)
		{
			return;
		}

		GameObject screenPrefab = Resources.Load("Prefabs/Statistics Pane") as GameObject;
		GameObject screen = Instantiate(screenPrefab) as GameObject;
		screen.name = "Statistics Pane";

        if(PlayerManager.lowEndPlatform)
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
		    screen.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
        }
	}
	
	void CreateOptionsScreen()
	{
		if(GameObject.Find("Options") != null)
		{
			return;
		}

		GameObject screenPrefab = Resources.Load("Prefabs/Options") as GameObject;
		GameObject screen = Instantiate(screenPrefab) as GameObject;
		screen.name = "Options";

        if(PlayerManager.lowEndPlatform)
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
        }
    }

	void CreateDailyBonus()
	{
		
		if(GameObject.Find("Daily Bonus Screen") != null)
		{
			return;
		}

		GameObject screenPrefab = Resources.Load("Prefabs/Daily Bonus Screen") as GameObject;
		GameObject screen = Instantiate(screenPrefab) as GameObject;
		screen.name = "Daily Bonus Screen";
        
        if(PlayerManager.lowEndPlatform)
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
		    screen.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
        }
	}


	void CreateDailyScreen()
	{
		if(GameObject.Find("Daily Quests") != null)
		{
			return;
		}

		GameObject screenPrefab = Resources.Load("Prefabs/Daily Quests") as GameObject;
		GameObject screen = Instantiate(screenPrefab) as GameObject;
		screen.name = "Daily Quests";
        
        if(PlayerManager.lowEndPlatform)
        {
            screen.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
		    screen.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
        }
	}
	
	/// <summary>
	/// Invoked 0.3 s after a menu window opens. It turns off the menu logo's Image, and BackButton
	/// turns it back on.
	/// </summary>
	void ClearPreviousCanvas()
	{
		if(GameObject.Find("Logo") != null && GameObject.Find("Logo").GetComponent<Image>() != null)
		{
			GameObject.Find("Logo").GetComponent<Image>().enabled = false;
		}
	}


	
	//Core
	void FixedUpdate()
	{
		if(gamePaused)
		{
			return;
		}
		if(playerDead)
		{
			if(player.deathParticles.activeInHierarchy)
			{
				ParticleSystem deathParticles = player.deathParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
				if(deathParticles.time < deathParticles.duration * 0.25f)
				{
					return;
				}
			}
			
			if(!unlimitedLives && livesRemaining <= 0)
			{
				return;
			}
			
			if(newBest != null)
			{
				newBest.SetActive(false);
			}
			
			//Particles and camera
			Camera cam = Camera.main;
			
			//Move player to checkpoint
			Vector2 camOffset = cam.GetComponent<TrackingCamera>().cameraOffset2 * player.checkPointDirection;
			camOffset.y = cam.GetComponent<TrackingCamera>().cameraOffset2.y;
			Vector3 playerOffset = cam.GetComponent<TrackingCamera>().cameraOffset3 * player.checkPointDirection;
			playerOffset.y = cam.GetComponent<TrackingCamera>().cameraOffset3.y;
			
			TrackingCamera.instance.target = player.transform;
			cam.GetComponent<TrackingCamera>().MoveCamera(Vector2.Lerp(cam.transform.position, playerCheckpoint + camOffset, 0.2f));
			player.transform.position = Camera.main.transform.position - playerOffset;
			player.SetDirection(player.checkPointDirection);
			
			Vector2 camPosBefore = Camera.main.transform.position;
			float dist = Vector2.Distance(player.transform.position, playerCheckpoint);
			Debug.Log(dist);
			if(dist < 0.1f)
			{
				RespawnPlayer();
			}
		}
	}

	/// <summary>
	/// Key handling, called first in every Update. On Android, Escape quits. Outside WebGL, Space
	/// in a stage moves the player onto the Portal. On WebGL there are keys for retry, pause, mute,
	/// confirm and close.
	/// </summary>
	void RunKeyboard()
	{
        
        if(PlayerManager.android)
        {			
        	if (Input.GetKeyDown(KeyCode.Escape)) 
			{
                 Application.Quit();
            }
        }

		if(!PlayerManager.webGL)
		{
			if(Input.GetKeyDown(KeyCode.Space) && !onMenu)
			{
				portal = GameObject.Find("Portal");
				player.transform.position = portal.transform.position;
			}
		}
		else
		{
			// R asks before retrying: the first press opens the retry pop-up, and a second press
			// while it shows reloads. When already paused it reloads at once.
			if(unlimitedLives && Input.GetKeyDown(KeyCode.R) && !onMenu)
			{
				if (gamePaused) 
				{
					ReloadScene();
				}
				else
				{
					if (retryPopUp.activeInHierarchy) 
					{
						ReloadScene();
					}
					else
					{
						CallPopUp("Retry");
					}
				}
			}

			if(Input.GetKeyDown(KeyCode.P) && !onMenu)
			{
				TogglePause();
			}

			if(Input.GetKeyDown(KeyCode.M))
			{
				ToggleMute();
			}

			//Ad Windows
			if(Input.GetKeyDown(KeyCode.Space))
			{
				if(retryPopUp != null)
				{
					if(retryPopUp.activeInHierarchy)
					{
						ReloadScene();
						return;
					}
				}
				if(skipPopUp != null)
				{
					if(skipPopUp.activeInHierarchy)
					{
						player.GotoNextCheckpoint();
						return;
					}
				}
				if(gamePaused)
				{
					TogglePause();
				}
			}
			
			// Escape closes a pop-up only when both pop-up references exist, then unpauses if
			// still paused.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				if(retryPopUp != null && skipPopUp != null)
				{
					if(retryPopUp.activeInHierarchy || skipPopUp.activeInHierarchy)
					{
						ClosePopUp();
					}
				}

				if (gamePaused) 
				{
					TogglePause();
				}
			}
		}
	}
	
	//Gameplay events
    void Update()
	{
		RunKeyboard();
		
		// Lives-limited progress is 1 minus remaining distance over start distance. In a marathon,
		// each cleared stage fills a quarter of the bar and this stage fills its own quarter: with
		// 2 cleared and half way through, 0.5 + 0.125 = 0.625.
		if(!unlimitedLives && player.gameObject.activeInHierarchy)
		{
			//Percents
			float hPercent = 0f;
			if(marathonBar != null)
			{
				float distance = Mathf.Abs(Vector2.Distance(player.transform.position, portal.transform.position));
				hPercent = 1 - (distance / startDistance);
				
				if(marathonMode)
				{
					SetMarathonBar((0.25f * marathonStagesComplete) + (hPercent * 0.25f));
				}
				else
				{
					SetMarathonBar(hPercent);
				}
			}
			// Set whenever lives are limited and the player object is active; it stays 0 if there
			// is no marathon bar.
			progress = Mathf.RoundToInt(hPercent * 100f);
		}

		if(transitionDelay > 0f)
		{
			transitionDelay -= Time.deltaTime;
			if(transitionDelay <= 0)
			{
				GotoScene(sceneDestination);
			}
		}

        // Fires once, on the frame the countdown crosses zero. The order matters: quests first,
        // then the star recount, then coins banked and saved before CompleteStage builds the
        // summary.
        if(windowCallDelay > 0f)
        {
            windowCallDelay -= Time.deltaTime;
            if(windowCallDelay <= 0)
            {
                EndGameQuestUpdates();
                PlayerManager.TotalStars();
                PlayerManager.coins += coins;
                PlayerManager.SaveGame();
                CompleteStage();
            }
        }
        
        //Timed game
		if(timedGame && !gamePaused && player.gameObject.activeInHierarchy)
		{
			playTime += Time.deltaTime;
			int minutes = Mathf.FloorToInt(playTime / 60f);
			int seconds = Mathf.FloorToInt(Mathf.FloorToInt(playTime) % 60);
			string time = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
			if(textTime != null)
			{
				textTime.text = time;
			}
		}
		
		//Marathon timer
		if(marathonMode && !onMenu && !gamePaused && player.gameObject.activeInHierarchy)
		{
			// The marathon clock counts up across the run's stages through the static marathonTime
			// and shows centiseconds too.
			marathonTime += Time.deltaTime;

			int minutes = Mathf.FloorToInt(marathonTime / 60f);
			int seconds = Mathf.FloorToInt(Mathf.FloorToInt(marathonTime) % 60);
			int centiseconds = Mathf.FloorToInt((marathonTime % 1) * 100);
			string timeFormat = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0') + ":" + centiseconds.ToString().PadLeft(2, '0');
			marathonTextTime.text = timeFormat;
		}
		
		//Ease
		gameSpeed = Mathf.SmoothDamp(gameSpeed, targetGameSpeed, ref gameSpeedEase, 0.1f);
	
		// Countdown to local midnight for the daily bonus, found by subtracting the current time
		// from 23:59:59. At 14:20:05 it shows 09:39:54. A "Time Text" object in the scene shows
		// the same value.
		if(Application.loadedLevelName == "Main Menu" && GameObject.Find("DB Time Text") != null)
		{
			int hours = 23 - System.DateTime.Now.Hour;
			int minutes = 59 - System.DateTime.Now.Minute;
			int seconds = 59 - System.DateTime.Now.Second;
			string timeConversion = hours.ToString().PadLeft(2, '0') + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
			string timeText = "Come back in: " + timeConversion;
			GameObject.Find("DB Time Text").GetComponent<Text>().text = timeText;

            //Shop time text
            if(GameObject.Find("Time Text") != null)
            {
                GameObject.Find("Time Text").GetComponent<Text>().text = "Return in " + timeConversion;
            }
		}
		
	}

	/// <summary>
	/// Leaves for Dest by a wipe. It is blocked while daily quests are open, while a help window is
	/// open (unless heading to the Shop from the Help3 step), and while the purchase screen is open
	/// (unless heading to the Shop). The wipe colour comes from the current scene, or from the
	/// destination when leaving Stage Select. Going to Stage Select ends any marathon.
	/// </summary>
	public void GotoSceneInstant(string Dest)
	{
		//Daily quests blocking
		if(GameObject.Find("Daily Quests") != null)
		{
			return;
		}

		if(GameObject.Find("Help Window") != null)
		{
			if(Dest != "Shop" || GameObject.Find("Help3") == null)
			{
				return;
			}
		}
		if(GameObject.Find("IAP") != null)
		{
			if(Dest == "Shop")
			{
				transition.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
			}
			else
			{
				return;
			}
		}
		

		if(GameObject.Find("GUI+ Canvas") != null)
		{
			// With a GUI+ canvas present, the wipe is moved onto it and its UI+ layer so it covers
			// blurred windows too.
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI+");
		}
		
		sceneDestination = Dest;
		if(Application.loadedLevelName != "Stage Select")
		{
			Dest = Application.loadedLevelName;
		}

		if(sceneDestination == "Stage Select")
		{
			marathonMode = false;
			marathonCoins = marathonStagesComplete = 0;
			marathonTime = playTime = 0f;
		}
		
		//Save Last Scene
		if(sceneDestination == "Shop")
		{
			if(Application.loadedLevelName == "Main Menu" || Application.loadedLevelName == "Stage Select")
			{
				PlayerManager.lastScene = Application.loadedLevelName;
			}
		}
		
		// The scene-change sound is skipped when heading to the Main Menu, when going back to the
		// scene recorded in lastScene before this call, and when leaving the Opening Scene.
		if(sceneDestination != "Main Menu" && sceneDestination != PlayerManager.lastScene && Application.loadedLevelName != "Opening Scene")
		{			
			AudioManager.instance.Play("Scene Change Tap", 0.75f);
		}
		
		PlayerManager.lastScene = Application.loadedLevelName;
		StartTransitionOut(GetColourCodeFromString(Dest));
	}

    /// <summary>
    /// Restarts the current stage. In a marathon it restarts the whole run at its first stage,
    /// worked out by subtracting the stages cleared: Stage12 with 2 cleared goes back to Stage10,
    /// with coins and clocks reset. Music stops and the reverse effect plays.
    /// </summary>
    public void ReloadScene()
    {
		if(sceneDestination == "Stage Select")
		{
			return;
		}

		if(!marathonMode)
		{
			sceneDestination = Application.loadedLevelName;
		}
		else
		{
			int l = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));
			l -= marathonStagesComplete;
			sceneDestination = "Stage" + l;
			marathonCoins = 0;
			marathonStagesComplete = 0;
			marathonTime = 0f;
            playTime = 0f;
            gamePaused = true;
        }
		StartTransitionOut(GetColourCodeFromString(sceneDestination));
		
		AudioManager.instance.StopAll();
		AudioManager.instance.Play("reverse", 0.75f);
		
    }
	
	/// <summary>
	/// Shows the retry or skip pop-up and pauses. Retry is not shown over a visible skip pop-up.
	/// Skip is refused in Stage0 to Stage3 and in lives-limited play, and those cases unpause
	/// again. Skip also shows the currency panel and a fixed badge price of 3.
	/// </summary>
	public void CallPopUp(string popUpName)
	{
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}

		gamePaused = true;
		if(popUpName == "Retry")
		{
			if(retryPopUp != null)
			{
				if(skipPopUp != null)
				{
					if(skipPopUp.activeInHierarchy)
					{
						return;
					}
				}
				retryPopUp.SetActive(true);
				AudioManager.instance.Play("Small Tap");
			}
		}
		
		else if(popUpName == "Skip")
		{
			string thisLevel = Application.loadedLevelName;
			if(thisLevel == "Stage0" || thisLevel == "Stage1" || thisLevel == "Stage2" || thisLevel == "Stage3" || !unlimitedLives)
			{
				gamePaused = false;
				return;
			}
			if(skipPopUp != null)
			{
				skipPopUp.SetActive(true);
				skipPopUp.transform.FindChild("Badge Amount").GetComponent<Text>().text = "3";
				currentPanel.SetActive(true);
				AudioManager.instance.Play("Small Tap");
			}
		}
	}
	
	/// <summary>
	/// Hides both pop-ups and the currency panel, then unpauses.
	/// </summary>
	public void ClosePopUp()
	{
		if(retryPopUp != null)
		{
			retryPopUp.SetActive(false);
		}
		if(skipPopUp != null)
		{
			skipPopUp.SetActive(false);
		}
		currentPanel.SetActive(false);
		gamePaused = false;
		AudioManager.instance.Play("Menu Back");
	}
	
   	/// <summary>
   	/// Flips the pause state. While paused with the retry pop-up open, it turns that into the pause
   	/// menu. A visible skip pop-up blocks unpausing. Unpausing also waits until the canvas
   	/// animation has finished (normalized time 1).
   	/// </summary>
   	public void TogglePause()
    {
		if(GameObject.Find("Help Window") != null)
		{
			return;
		}
		
		if(LevelManager.gamePaused) 
		{
			if(retryPopUp != null)
			{
				if(retryPopUp.activeInHierarchy)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
					GameObject.Find("Canvas").GetComponent<Animator>().SetBool("Paused", true);
					retryPopUp.SetActive(false);
					AudioManager.instance.Play("Small Tap");
					Invoke("FixStageGUI", 0.25f);
					return;
				}
			}
			if(skipPopUp != null)
			{
				if(skipPopUp.activeInHierarchy)
				{
					return;
				}
			}
			
			if(GameObject.Find("Canvas").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				return;
			}


			LevelManager.gamePaused = false;
			
			GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level Start");
			GameObject.Find("Canvas").GetComponent<Animator>().SetBool("Paused", false);
			AudioManager.instance.Play("Small Tap");
			
			if(marathonBar != null)
			{
				marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Enter");
			}
		} 
		else 
		{
			LevelManager.gamePaused = true;
			GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");
			GameObject.Find("Canvas").GetComponent<Animator>().SetBool("Paused", true);
			// The quest and goals panels are placed above and below the pause window each time it
			// opens, and FixStageGUI styles it 0.25 s later.
			pausedQuests.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, 380);
			stageGoals.GetComponent<RectTransform>().anchoredPosition = new Vector2(200, -380);
			AudioManager.instance.Play("Small Tap");
			Invoke("FixStageGUI", 0.25f);
			
			if(marathonBar != null)
			{
				marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
			}
		}
    }
	
	//Level Loading
	public void GotoNextStage()
	{
		sceneDestination = "Stage" + (int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5)) + 1);
		StartTransitionOut(GetColourCodeFromString(sceneDestination));
		
		if(GameObject.Find("GUI+ Canvas") != null)
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI+");
		}
		else
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI");
		}
		if(!marathonMode)
		{
			AudioManager.instance.StopAll();
			AudioManager.instance.Play("Scene Change Tap", 0.75f);
		}
	}
	
	/// <summary>
	/// Loads the stage chosen in onLevel and logs it as an app event through the Facebook SDK.
	/// Stage 0 is reached through the Opening Scene.
	/// </summary>
	public void GotoLevel()
	{
		sceneDestination = "Stage" + onLevel;
		Facebook.Unity.FB.LogAppEvent("GotoLevel", (float?) onLevel);
		
		if(sceneDestination == "Stage0")
		{
			sceneDestination = "Opening Scene";
		}
        
        GotoSceneInstant(sceneDestination);
	}

	
	/// <summary>
	/// With time 0 the wipe starts now, coloured by the current scene unless leaving Stage Select.
	/// Any other time is stored in transitionDelay, and Update later calls back here with time 0.
	/// </summary>
	public void GotoScene(string Dest, float time = 0f)
	{
		
		if(GameObject.Find("GUI+ Canvas") != null)
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI+");
		}
		else
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI");
		}
		
		sceneDestination = Dest;
		
		if(time == 0f)
		{
			if(Application.loadedLevelName != "Stage Select")
			{
				Dest = Application.loadedLevelName;
			}
			StartTransitionOut(GetColourCodeFromString(Dest));
		}
		else
		{
			transitionDelay = time;
		}
	}

	/// <summary>
	/// Flips AudioListener.pause, which pauses or resumes all game audio.
	/// </summary>
	public void ToggleMute()
	{
		if(AudioListener.pause)
		{
			AudioListener.pause = false;
		}
		else
		{
			AudioListener.pause = true;
		}
	}

	//Gameplay
	public void PlayerCheckpoint(Vector2 newCheckpoint)
	{
		playerCheckpoint = newCheckpoint;
		deathsThisCheckpoint = 0;
	}
	
    /// <summary>
    /// Handles a real death, or with WasDeath false a reset that plays the level start. A real
    /// death counts deaths, may record a new best, offers skip on every 7th death at one
    /// checkpoint, and uses up a life. Both kinds then hide the player's children and set
    /// playerDead so FixedUpdate respawns.
    /// </summary>
    public void PlayerDeath(bool WasDeath = true)
    {
		if(WasDeath)
		{
			deaths++;
			
			if(!unlimitedLives)
			{
				// A death at or past the best so far (not in marathons) shows the New Best marker
				// and raises bestProgress.
				if(progress >= bestProgress && !marathonMode)
				{
					Debug.Log("BP: " + bestProgress + " NP: " + progress);
					newBest.SetActive(true);
					bestProgress = progress;
				}
			}
			
			//In the off chance someones going around in circles
			deathsThisCheckpoint++;
			if(deathsThisCheckpoint % 7 == 0)
			{
				CallPopUp("Skip");
			}
			
			GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Death", 0, 0);
			if(!unlimitedLives)
			{
				livesRemaining--;
				if(livesRemaining <= 0)
				{
					OutOfLives();
				}
			}
		}


        RefreshGUI();
		
		//Disable child elements
		for(int i = 0; i < player.transform.childCount; i++)
		{
			player.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		playerDead = true;
		
		
		// Unpauses whatever pause is in effect. If the skip pop-up just opened, TogglePause
		// returns because it is showing, so the pop-up and the pause stay.
		if(LevelManager.gamePaused)
		{
			TogglePause();
		}
		
		if(!WasDeath)
		{
			GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level Start", 0, 0);
		}
		
		if(marathonBar != null)
		{
			marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Enter");
		}
    }
	
	/// <summary>
	/// Each coin plays the Canvas_Coin pulse from the start and refreshes the HUD count.
	/// </summary>
	public void CollectCoin()
	{
		coins++;
		GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Coin", 0, 0);
        RefreshGUI();
	}

    public void DeductCoins(int amount = 1)
    {
        coins -= amount;
        RefreshGUI();
    }
	
	/// <summary>
	/// The coin text adds coins banked from earlier marathon stages. The death slot shows deaths
	/// when lives are unlimited and remaining lives otherwise.
	/// </summary>
	public void RefreshGUI()
	{
		//Bottom left coins text

        if(marathonMode)
        {
            coinText.text = (marathonCoins + coins).ToString();
        }
        else
        {
            coinText.text = coins.ToString();
        }

        //Bottom right deaths text
        if(unlimitedLives)
        {
            deathText.text = deaths.ToString();
        }
        else
        {
			if(livesRemaining == 1)
			{
				deathText.text = livesRemaining + " life";
			}
			else
			{
            	deathText.text = livesRemaining + " lives";
			}
        }
	}
	
	/// <summary>
	/// Reactivates the player, resets it through Player.Respawn, and clears playerDead and
	/// progress.
	/// </summary>
	public void RespawnPlayer() //Death scene finished, respawn player
	{
		player.gameObject.SetActive(true);
		player.Respawn();
		playerDead = false;
		progress = 0;
	}
	
	
	//Transitions
	public void TransitionDone()
	{
		transitionColour = transition.transform.GetChild(0).GetComponent<Image>().color;
        SceneSwitcher.reloadingMarathon = false;
		Application.LoadLevel(sceneDestination);
	}
	
	/// <summary>
	/// Starts the closing wipe unless it is already playing, which stops a second call from
	/// restarting it. The wipe goes to the top of the GUI+ canvas or the Canvas, and background
	/// audio fades. Colour -1 reuses the saved colour or the current scene's code. Any other code
	/// maps through GetColour, so "Stage9" gives 3, an orange of (0.96, 0.53, 0.22).
	/// </summary>
	void StartTransitionOut(int Colour = -1)
	{
		if(transition.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Wipe Transition"))
		{
			return;
		}
		
		if(GameObject.Find("GUI+ Canvas") != null)
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI+");
		}
		else
		{
			transition.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
			transition.layer = LayerMask.NameToLayer("UI");
		}
		transition.SetActive(true);
		
		transition.GetComponent<RectTransform>().SetAsLastSibling();
		
		
		transition.GetComponent<Animator>().Play("Wipe Transition", 0, 0);
		
		AudioManager.instance.FadeBackground();
		
		// This loop leaves out the last child; the opening wipe below colours every child.
		for(int i = 0; i < transition.transform.childCount - 1; i++)
		{
			if(transition.transform.GetChild(i).GetComponent<Image>() == null)
			{
				continue;
			}
			
			if(Colour == -1)
			{
				if(transitionColour == Color.clear)
				{
					transition.transform.GetChild(i).GetComponent<Image>().color = GetColour(GetColourCode());
				}
				else
				{
					transition.transform.GetChild(i).GetComponent<Image>().color = transitionColour;
				}
			}
			else
			{
				transition.transform.GetChild(i).GetComponent<Image>().color = GetColour(Colour);
			}
		}
	}
	
	/// <summary>
	/// Starts the opening wipe unless the transition is already active. On the first run of Stage0
	/// the wipe is frozen and play paused while the Control Selection stays up. After that the
	/// selection object is destroyed.
	/// </summary>
	void StartTransitionIn(int Colour = -1)
	{
		
		if(transition.activeInHierarchy)
		{
			return;
		}
		
		transition.SetActive(true);
		transition.GetComponent<Animator>().Play("Wipe Out", 0, 0);
		
		for(int i = 0; i < transition.transform.childCount; i++)
		{
			if(transition.transform.GetChild(i).GetComponent<Image>() == null)
			{
				continue;
			}
			
			if(Colour == -1)
			{
				if(transitionColour == Color.clear)
				{
					transition.transform.GetChild(i).GetComponent<Image>().color = GetColour(GetColourCode());
				}
				else
				{
					transition.transform.GetChild(i).GetComponent<Image>().color = transitionColour;
				}
			}
			else
			{
				transition.transform.GetChild(i).GetComponent<Image>().color = GetColour(Colour);
			}
		}
		
		if(Application.loadedLevelName == "Stage0")
		{
			if(!PlayerManager.controlsSet)
			{
				transition.GetComponent<Animator>().speed = 0;
				PlayerManager.controlsSet = true;
				gamePaused = true;
			}
			else
			{
				Destroy(GameObject.Find("Control Selection"));
			}
		}
	}

	//GAME EVENTS
    public void CompleteStage()
    {
		if(questsUnlocked.Count > 0)
		{
			GameObject questPrefab = Resources.Load("Prefabs/Daily Quest Complete") as GameObject;
			GameObject questWindow = Instantiate(questPrefab) as GameObject;

            if(PlayerManager.lowEndPlatform)
            {
                questWindow.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
            }
            else
            {
                questWindow.GetComponent<RectTransform>().SetParent(GameObject.Find("GUI+ Canvas").transform, false);
            }

			questWindow.GetComponent<DailyQuestComplete>().SetQuest(questsUnlocked[0]);
			
			questsUnlocked.RemoveAt(0);
			return;
		}
		
		//Lives
        if(!unlimitedLives)
        {
			bestProgress = 100;
			
            OutOfLives();
            return;
        }
		
		//Facebook Metrics

		int level = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));
		Facebook.Unity.FB.LogAppEvent("fb_mobile_level_achieved", (float?) level);
		
        
        //Show Window
        if(completeWindow)
        {
            completeWindow.SetActive(true);
			completeWindow.GetComponent<Animator>().Play("Stage Summary Open", 0, 0);
        }
		
        
		currentPanel.SetActive(true);
		
		if(GameObject.Find("GUI+ Canvas") != null)
		{
			currentPanel.transform.SetParent(GameObject.Find("GUI+ Canvas").transform, false);
		}
		// Sibling index 0 puts the panel behind the summary window on whichever canvas it now sits
		// on.
		currentPanel.transform.SetSiblingIndex(0);
			
        //Stars
		StageWindow sw = completeWindow.GetComponent<StageWindow>();

		sw.goals[1].text = "Collect " + PlayerManager.levelStarReqs[level][1] + " coins";
		if(PlayerManager.levelStarReqs[level][2] == 0)
		{
			sw.goals[2].text = "Get no deaths at all!";
		}
		else if(PlayerManager.levelStarReqs[level][2] == 1)
		{
			sw.goals[2].text = "Get no more than 1 death";
		}
		else
		{
			sw.goals[2].text = "Get " + PlayerManager.levelStarReqs[level][2] + " or less deaths";
		}
		
		// Star 1 is for finishing. A first clear marks the stage done, queues the star animation
		// through unlocksPending, and records the deaths. A replay only lowers the best death
		// count.
		if(PlayerManager.levelsComplete[level]) //Already got stage once, play star anim instead
		{
			completeWindow.transform.FindChild("Star1").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);

			if(deaths < PlayerManager.levelDeaths[level])
			{
				PlayerManager.levelDeaths[level] = deaths;
			}
		}
		else
		{
			PlayerManager.levelsComplete[level] = true;
			sw.unlocksPending[0] = true;
			PlayerManager.levelStarsGot[level][0] = true;
			PlayerManager.levelDeaths[level] = deaths;

		}
		
		// Stars already earned replay their Star_Unlocked animation. New ones are queued when
		// coins reach the requirement or deaths are at or below the limit: a limit of 2 accepts 0,
		// 1 or 2 deaths.
		if(PlayerManager.levelStarsGot[level][1]) //Replay
		{
			completeWindow.transform.FindChild("Star2").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);
		}
		else if(coins >= PlayerManager.levelStarReqs[level][1])
		{
			sw.unlocksPending[1] = true;
			PlayerManager.levelStarsGot[level][1] = true;
		}
		
		
		if(PlayerManager.levelStarsGot[level][2]) //Replay
		{
			completeWindow.transform.FindChild("Star3").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);
		}
		else if(deaths <= PlayerManager.levelStarReqs[level][2])
		{
			sw.unlocksPending[2] = true;
			PlayerManager.levelStarsGot[level][2] = true;
		}
		
		completeWindow.GetComponent<StageWindow>().deaths.text = deaths.ToString();
		completeWindow.GetComponent<StageWindow>().coins.text = "+" + coins.ToString();

		PlayerManager.TotalStars(); //Recalc total stars
		PlayerManager.SaveGame();
		
	}

    /// <summary>
    /// Ends lives-limited play, whether lives ran out or the stage was finished (CompleteStage sets
    /// bestProgress to 100 first). Marathons tally the run. Bonus stages award percent stars, bank
    /// coins and save the best percent.
    /// </summary>
    public void OutOfLives()
    {
		int bonusLevel;
        switch(Application.loadedLevelName)
		{
			case "Bonus Stage I":
				bonusLevel = 0;
				break;
			case "The Vexation":
				bonusLevel = 1;
				break;
			default:
				bonusLevel = 0;
				break;
		}
		
        if(marathonMode)
        {
            // A marathon death banks this stage's coins and shows the Marathon Window. A finish
            // counts the stage: the 4th finish ends the run with the window, and earlier finishes
            // move on to the next stage with the canvas animator frozen.
            if(livesRemaining <= 0)
            {
                marathonCoins += coins;
                PlayerManager.coins += coins; //Earlier stages banked theirs on completion
                PlayerManager.SaveGame();
                
                GameObject endPrefab = Resources.Load("Prefabs/Marathon Window") as GameObject;
                GameObject end = Instantiate(endPrefab, GameObject.Find("Canvas").transform) as GameObject;
                end.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                end.GetComponent<RectTransform>().SetAsFirstSibling();

                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End", 0, 0);
                
                if(marathonBar != null)
                {
                    marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
                }
            }
            else
            {
                marathonStagesComplete++;
                if(marathonStagesComplete >= 4)
                {
                    marathonCoins += coins;
                    PlayerManager.SaveGame();
                    
                    GameObject endPrefab = Resources.Load("Prefabs/Marathon Window") as GameObject;
                    GameObject end = Instantiate(endPrefab, GameObject.Find("Canvas").transform) as GameObject;
                    end.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 32);
                    end.GetComponent<RectTransform>().SetAsFirstSibling();
                    
                    if(marathonBar != null)
                    {
                        marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
                    }
                    GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End", 0, 0);
                }
                else
                {
                    marathonCoins += coins;
					GameObject.Find("Canvas").GetComponent<Animator>().speed = 0f;
					GotoNextStage();
                }

            }
            return;
        }
        
		//End of stage window
        if(completeWindow)
		{
			completeWindow.SetActive(true);
			completeWindow.GetComponent<StageWindow>().Invoke("Reenabled", 0.02f);
			completeWindow.GetComponent<Animator>().Play("Stage Summary Open", 0, 0);

			//Show completed anyway for noobs.
			currentPanel.SetActive(true);
			// Lives still left means the stage was finished, so it reads "Great job!", both
			// progress values become 100, and the achievement is logged.
			if(!marathonMode && livesRemaining > 0)
            {
				completeWindow.transform.FindChild("Name").GetComponent<Text>().text = "Great job!";
				progress = bestProgress = 100;
				//Achieved Bonus Stage!
				Facebook.Unity.FB.LogAppEvent("AchievedBonusStage", (float?) bonusLevel);
				
			}
		}
		
		StageWindow sw = completeWindow.GetComponent<StageWindow>();
		// Thresholds are 50, 75 and 100 percent. A threshold already passed in the save replays
		// its star. One newly passed by bestProgress queues the animation and sets the star count.
		// With 60 saved and a best of 80, star 1 replays and star 2 becomes new, giving 2 stars.
		if(PlayerManager.bonusLevelPercent[bonusLevel] >= 50)
		{
			completeWindow.transform.FindChild("Star1").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);
		}
        else if(bestProgress >= 50)
        {
            sw.unlocksPending[0] = true;
            PlayerManager.bonusLevelStars[bonusLevel] = 1;
        }
		
		if(PlayerManager.bonusLevelPercent[bonusLevel] >= 75)
		{
			completeWindow.transform.FindChild("Star2").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);
		}
        else if(bestProgress >= 75)
        {
            sw.unlocksPending[1] = true;
            PlayerManager.bonusLevelStars[bonusLevel] = 2;
        }
		
		if(PlayerManager.bonusLevelPercent[bonusLevel] >= 100)
		{
			completeWindow.transform.FindChild("Star3").GetComponent<Animator>().Play("Star_Unlocked", 0, 0);
		}
        else if(bestProgress >= 100)
        {
            sw.unlocksPending[2] = true;
            PlayerManager.bonusLevelStars[bonusLevel] = 3;
        }
        PlayerManager.TotalStars();
        
        
		// Coins are banked here only when lives ran out; a finished stage banks its coins through
		// the windowCallDelay step.
		if(livesRemaining <= 0) //A finished stage banked its coins on completion
			PlayerManager.coins += coins;
		PlayerManager.SaveGame();



        completeWindow.GetComponent<StageWindow>().deaths.text = "Best: " + bestProgress + "%";
        completeWindow.GetComponent<StageWindow>().coins.text = "+" + coins.ToString();
		
		// The saved percent only ever rises, stored as a rounded whole number.
		if(bestProgress > PlayerManager.bonusLevelPercent[bonusLevel])
		{
			PlayerManager.bonusLevelPercent[bonusLevel] = Mathf.RoundToInt(bestProgress);
		}
		
		PlayerManager.TotalStars(); //Recalc total stars
		PlayerManager.SaveGame();
		

		// Out of lives slides the HUD and bar out; a finish leaves them for the summary.
		if(livesRemaining <= 0)
		{
			GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End", 0, 0);
			
			if(marathonBar != null)
			{
				marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
			}
		}
    }
	
	//UTIL MEHTODS
	
	private int GetColourCode()
	{
		int colour = 0;
		switch(Application.loadedLevelName)
		{
			case "Opening Scene":
			case "Stage0":
			case "Stage1":
			case "Stage2":
			case "Stage3":
				colour = 1;
				break;
			case "Stage4":
			case "Stage5":
			case "Stage6":
			case "Stage7":
				colour = 2;
				break;
			case "Stage8":
			case "Stage9":
			case "Stage10":
			case "Stage11":
				colour = 3;
				break;
			case "Stage12":
			case "Stage13":
			case "Stage14":
			case "Stage15":
				colour = 4;
				break;
			case "Stage16":
			case "Stage17":
			case "Stage18":
			case "Stage19":
				colour = 5;
				break;
			case "Stage20":
			case "Stage21":
			case "Stage22":
			case "Stage23":
				colour = 6;
				break;
			case "Stage24":
			case "Stage25":
			case "Stage26":
			case "Stage27":
				colour = 7;
				break;
			case "Stage28":
			case "Stage29":
			case "Stage30":
			case "Stage31":
				colour = 8;
				break;
			case "Stage32":
			case "Stage33":
			case "Stage34":
			case "Stage35":
				colour = 9;
				break;
			case "The Vexation":
				colour = 10;
				break;
		}
		
		return colour;
	}
	
	/// <summary>
	/// The same table as GetColourCode, applied to any scene name.
	/// </summary>
	private int GetColourCodeFromString(string String)
	{
		int colour = 0;
		switch(String)
		{
			case "Opening Scene":
			case "Stage0":
			case "Stage1":
			case "Stage2":
			case "Stage3":
				colour = 1;
				break;
			case "Stage4":
			case "Stage5":
			case "Stage6":
			case "Stage7":
				colour = 2;
				break;
			case "Stage8":
			case "Stage9":
			case "Stage10":
			case "Stage11":
				colour = 3;
				break;
			case "Stage12":
			case "Stage13":
			case "Stage14":
			case "Stage15":
				colour = 4;
				break;
			case "Stage16":
			case "Stage17":
			case "Stage18":
			case "Stage19":
				colour = 5;
				break;
			case "Stage20":
			case "Stage21":
			case "Stage22":
			case "Stage23":
				colour = 6;
				break;
			case "Stage24":
			case "Stage25":
			case "Stage26":
			case "Stage27":
				colour = 7;
				break;
			case "Stage28":
			case "Stage29":
			case "Stage30":
			case "Stage31":
				colour = 8;
				break;
			case "Stage32":
			case "Stage33":
			case "Stage34":
			case "Stage35":
				colour = 9;
				break;
			case "The Vexation":
				colour = 10;
				break;
		}
		
		return colour;
	}
	
	/// <summary>
	/// Turns a colour code into the wipe colour. Codes 1 to 10 have their own colours, and 0 or
	/// anything unknown gives light blue (0.11, 0.75, 1.00).
	/// </summary>
	private Color GetColour(int Colour = 0)
	{
		Color c;
		switch(Colour)
		{
			case 1:
				c = new Color(0.64f, 0.64f, 0.64f);
				break;
			case 2:
				c = new Color(0.90f, 0.29f, 0.29f);
				break;
			case 3:
				c = new Color(0.96f, 0.53f, 0.22f);
				break;
			case 4:
				c = new Color(0.96f, 0.76f, 0.22f);
				break;
			case 5:
				c = new Color(0.75f, 0.95f, 0.15f);
				break;
			case 6:
				c = new Color(0.10f, 0.90f, 0.90f);
				break;
			case 7:
				c = new Color(0.10f, 0.50f, 0.80f);
				break;
			case 8:
				c = new Color(0.50f, 0.10f, 0.85f);
				break;
			case 9:
				c = new Color(0.85f, 0.35f, 0.90f);
				break;
			case 10:
				c = new Color(0.25f, 0.25f, 0.25f);
				break;
			default:
				c = new Color(0.11f, 0.75f, 1.00f);
				break;
		}
		
		return c;
	}
	
	/// <summary>
	/// Closes the topmost thing in a fixed order: credits, options, purchase screen, statistics, ad
	/// loading, daily bonus, daily quests. Failing those it steps back in Stage Select or the Shop,
	/// or leaves the scene. Closing a window also removes the blur and the GUI+ camera and usually
	/// unpauses.
	/// </summary>
	public void BackButton()
	{
		AudioManager.instance.Play("Menu Back", 0.75f);
		Debug.Log("Back");
		if(OptionButton.creditsOpen)
		{
			OptionButton.creditsOpen = false;
			return;
		}
		Debug.Log("Back2");
		
		//Windows only
		if(GameObject.Find("Options") != null)
		{
			Destroy(GameObject.Find("Options"));
			Destroy(Camera.main.GetComponent<BlurOptimized>());
			Destroy(GameObject.Find("GUI+ Camera"));
			LevelManager.gamePaused = false;
			return;
		}
		
		Debug.Log("Back3");
		if(GameObject.Find("IAP") != null)
		{
			Destroy(GameObject.Find("IAP"));
			Destroy(Camera.main.GetComponent<BlurOptimized>());
			Destroy(GameObject.Find("GUI+ Camera"));
			
			// The purchase screen unpauses only on menu scenes.
			if(onMenu)
			{
				LevelManager.gamePaused = false;
			}
			
			if(Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Main Menu")
			{
				if(GameObject.Find("Logo") != null && GameObject.Find("Logo").GetComponent<Image>() != null)
				{
					GameObject.Find("Logo").GetComponent<Image>().enabled = true;
				}
			}
			else
			{
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level Start");
			}
			return;
		}
		

		Debug.Log("Back4");
		if(GameObject.Find("Statistics Pane") != null)
		{
			// The statistics pane closes only from leaderboard 0. Panel 4 reconnects, and any
			// other leaderboard goes back to 0.
			if(StatisticsWindow.instance.currentLeaderboardOpenID == 0)
			{
				Destroy(GameObject.Find("Statistics Pane"));
				Destroy(Camera.main.GetComponent<BlurOptimized>());
				Destroy(GameObject.Find("GUI+ Camera"));
				LevelManager.gamePaused = false;
			}
			else
			{
				if(StatisticsWindow.instance.currentPanel == 4)
				{
					StatisticsWindow.instance.Connect();
				}
				else
				{
					StatisticsWindow.instance.OpenLeaderboard(0);
				}
			}
			return;
		}
			
		
		Debug.Log("Back7");
		if(GameObject.Find("Ad Loading") != null)
		{
			// Cancelling the ad loader drops any reward waiting for it and unmutes the audio.
			Destroy(GameObject.Find("Ad Loading"));
			GiftFoundWindow.rewardWaiting = false;
			AudioManager.instance.mute = false;


			return;
		}
		

		Debug.Log("Back5");
		if(GameObject.Find("Daily Bonus Screen") != null)
		{
			Destroy(GameObject.Find("Daily Bonus Screen"));
			Destroy(Camera.main.GetComponent<BlurOptimized>());
			Destroy(GameObject.Find("GUI+ Camera"));
			LevelManager.gamePaused = false;
			if(Application.loadedLevelName == "Shop" || Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Main Menu")
            {
                if(GameObject.Find("Logo") != null && GameObject.Find("Logo").GetComponent<Image>() != null)
                {
                    GameObject.Find("Logo").GetComponent<Image>().enabled = true;
                }
            }
            else
            {
                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level Start");
            }
			if(Application.loadedLevelName == "Stage Select")
			{
				GameObject.Find("Logo").SetActive(false);
			}
			return;
		}
		
		Debug.Log("Back6");
		if(GameObject.Find("Daily Quests") != null)
		{
			Destroy(GameObject.Find("Daily Quests"));
			Destroy(Camera.main.GetComponent<BlurOptimized>());
			Destroy(GameObject.Find("GUI+ Camera"));
			LevelManager.gamePaused = false;
			if(Application.loadedLevelName == "Stage Select" || Application.loadedLevelName == "Main Menu")
            {
                if(GameObject.Find("Logo") != null)
                {
                    GameObject.Find("Logo").GetComponent<Image>().enabled = true;
                }
            }
			
			return;
		}
		
		Debug.Log("Back8");
		
		//Stage select and shop navigation
		if(Application.loadedLevelName == "Stage Select" && onStage != -1)
		{
			if(GameObject.Find("Stage Window") != null)
			{
				GameObject.Find("Stage Window").GetComponent<Animator>().Play("Stage Window Close");
			}
			else
			{
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Stage_Select_CloseAct" + onStage, 0, 0);
				GameObject.Find("Diamonds").GetComponent<Animator>().Play("Diamonds_ZoomOut");
				switch(onStage)
				{
					case 0:
						GameObject.Find("Tutorial").SetActive(false);
						break;
					default:
						GameObject.Find("Act " + onStage).SetActive(false);
						break;
				}
				onStage = -1;
				
				if(GameObject.Find("Progress Bar") != null)
				{
					GameObject.Find("Progress Bar").GetComponent<Animator>().Play("Marathon_Bar_Enter");
				}
			}
		}
		else if(Application.loadedLevelName == "Shop")
		{
			// In the Shop: a selected character is cleared first; next an active slot machine
			// plays the exit for its tier, read from the camera animator, and is flagged inactive
			// 0.25 s later. With neither, it returns to lastScene, and a lastScene of Shop becomes
			// the Main Menu.
			if(CharacterButton.characterSelected != -1)
			{
				CharacterButton.DeselectAllCharacters();
				onStage = -1;
				return;
			}
			
			bool exitToMenu = true;
			if(SlotMachine.slotMachineActive)
			{
				exitToMenu = false;
			}
			UpdateSlotMachineButtons();
			
			if(!exitToMenu)
			{
				int packOpened = Camera.main.GetComponent<Animator>().GetInteger("Pack Opened");
				Camera.main.GetComponent<Animator>().SetInteger("Pack Opened", 0);


				Invoke("HideSlotGUI", 0.25f);
				if(packOpened == 1)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Bronze_Exit");
				}
				else if(packOpened == 2)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Silver_Exit");
				}
				else if(packOpened == 3)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Gold_Exit");
				}
				else if(packOpened == 4)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Ultra_Exit");
				}
				else if(packOpened == 5)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Legend_Exit");
				}
				GameObject.Find("Canvas").GetComponent<Animator>().SetBool("SlotToIdle", true);

				for(int i = 0; i < SlotMachine.allSlots.Count; i++)
				{
					SlotMachine.allSlots[i].GetComponent<Animator>().Play("Slot_Exit");
				}
				
				onStage = -1;
				
			}
			else
			{
				if(PlayerManager.lastScene == "Shop")
				{
					PlayerManager.lastScene = "Main Menu";
				}
				GotoSceneInstant(PlayerManager.lastScene);
			}
		}
		else
		{
			if(Application.loadedLevelName == "Characters")
			{
				GotoSceneInstant("Shop");
			}
			else
			{
				GotoSceneInstant("Main Menu");
			}
		}
	}
	
	/// <summary>
	/// Invoked 0.25 s after the slot exit starts, so the slot machine stays flagged active until
	/// then.
	/// </summary>
	void HideSlotGUI()
	{
		SlotMachine.slotMachineActive = false;
	}

	/// <summary>
	/// Refreshes the coin and badge counts. In the Shop each tier's price turns green and shows
	/// "USE" when packs are held, green with its price when affordable, and red with its price
	/// otherwise. The legendary tier shows the store's local price when billing is available.
	/// </summary>
	public void UpdateCurrencyGUI()
	{
		//Coins
		coinText.text = PlayerManager.coins.ToString();
		
		//Hidden badges
		badgesText.text = PlayerManager.badges.ToString();
				
		//Shop pack buttons
		if(Application.loadedLevelName == "Shop")
		{
			
			if(PlayerManager.coins >= 100 || PlayerManager.commonPacks > 0)
			{
				packButtons[0].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);

				if(PlayerManager.commonPacks > 0)
				{
					packButtons[0].transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
				}
				else
				{
					packButtons[0].transform.FindChild("Coins Text").GetComponent<Text>().text = "100";
				}
			}
			else
			{
				packButtons[0].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				packButtons[0].transform.FindChild("Coins Text").GetComponent<Text>().text = "100";
			}
			
			
			if(PlayerManager.coins >= 250 || PlayerManager.uncommonPacks > 0)
			{
				packButtons[1].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);

				if(PlayerManager.uncommonPacks > 0)
				{
					packButtons[1].transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
				}
				else
				{
					packButtons[1].transform.FindChild("Coins Text").GetComponent<Text>().text = "250";
				}
			}
			else
			{
				packButtons[1].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				packButtons[1].transform.FindChild("Coins Text").GetComponent<Text>().text = "250";
			}
			
			
			if(PlayerManager.coins >= 1000 || PlayerManager.rarePacks > 0)
			{
				packButtons[2].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				
				if(PlayerManager.rarePacks > 0)
				{
					packButtons[2].transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
				}
				else
				{
					packButtons[2].transform.FindChild("Coins Text").GetComponent<Text>().text = "1000";
				}
			}
			else
			{
				packButtons[2].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				packButtons[2].transform.FindChild("Coins Text").GetComponent<Text>().text = "1000";
			}
			
			
			if(PlayerManager.coins >= 2500 || PlayerManager.ultraRarePacks > 0)
			{
				packButtons[3].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);

				if(PlayerManager.ultraRarePacks > 0)
				{
					packButtons[3].transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
				}
				else
				{
					packButtons[3].transform.FindChild("Coins Text").GetComponent<Text>().text = "2500";
				}
			}
			else
			{
				packButtons[3].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				packButtons[3].transform.FindChild("Coins Text").GetComponent<Text>().text = "2500";
			}

			if(PlayerManager.legendaryPacks > 0)
			{
				packButtons[4].transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				packButtons[4].transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
			}
			else if(NPBinding.Billing.IsAvailable() && BillingManager.instance != null)
			{
				packButtons[4].transform.FindChild("Coins Text").GetComponent<Text>().text = BillingManager.instance.FindProduct("Legend Pack").LocalizedPrice;
			}
			respinButton.SetActive(true);
			
			
			//Unlocks progression
			GameObject.Find("Common Button").transform.FindChild("Progress Text").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(0).ToString() + "/" + PlayerManager.CharactersInTier(0).ToString();
			// A tier's unlock bar is unlocked over total. When it is full (12/12 gives 1), that
			// tier's pack button is hidden, and so is the respin button if the open slot is that
			// tier.
			GameObject.Find("Common Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount = (float)PlayerManager.CharactersUnlocked(0) / (float)PlayerManager.CharactersInTier(0);
			if(GameObject.Find("Common Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount == 1f)
			{
				packButtons[0].SetActive(false);
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy && SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank == 0)
					{
						respinButton.SetActive(false);
					}
				}
			}
			
			GameObject.Find("Uncommon Button").transform.FindChild("Progress Text").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(1).ToString() + "/" + PlayerManager.CharactersInTier(1).ToString();
			GameObject.Find("Uncommon Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount = (float)PlayerManager.CharactersUnlocked(1) / (float)PlayerManager.CharactersInTier(1);
			if(GameObject.Find("Uncommon Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount == 1f)
			{
				packButtons[1].SetActive(false);
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy && SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank == 1)
					{
						respinButton.SetActive(false);
					}
				}
			}
			
			GameObject.Find("Rare Button").transform.FindChild("Progress Text").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(2).ToString() + "/" + PlayerManager.CharactersInTier(2).ToString();
			GameObject.Find("Rare Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount = (float)PlayerManager.CharactersUnlocked(2) / (float)PlayerManager.CharactersInTier(2);
			if(GameObject.Find("Rare Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount == 1f)
			{
				packButtons[2].SetActive(false);
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy && SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank == 2)
					{
						respinButton.SetActive(false);
					}
				}
			}
			
			GameObject.Find("Ultra Rare Button").transform.FindChild("Progress Text").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(3).ToString() + "/" + PlayerManager.CharactersInTier(3).ToString();
			GameObject.Find("Ultra Rare Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount = (float)PlayerManager.CharactersUnlocked(3) / (float)PlayerManager.CharactersInTier(3);
			if(GameObject.Find("Ultra Rare Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount == 1f)
			{
				packButtons[3].SetActive(false);
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy && SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank == 3)
					{
						respinButton.SetActive(false);
					}
				}
			}
			
			GameObject.Find("Legends Button").transform.FindChild("Progress Text").GetComponent<Text>().text = PlayerManager.CharactersUnlocked(4).ToString() + "/" + PlayerManager.CharactersInTier(4).ToString();
			GameObject.Find("Legends Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount = (float)PlayerManager.CharactersUnlocked(4) / (float)PlayerManager.CharactersInTier(4);
			if(GameObject.Find("Legends Button").transform.FindChild("Progress Bar").GetComponent<Image>().fillAmount == 1f)
			{
				packButtons[4].SetActive(false);
				if(SlotMachine.allSlots.Count > 0)
				{
					if(SlotMachine.allSlots[0].activeInHierarchy && SlotMachine.allSlots[0].GetComponent<SlotMachine>().slotRank == 4)
					{
						respinButton.SetActive(false);
					}
				}
			}
		}
	}


	public void ClearSavedGame()
	{
		PlayerManager.ClearSave();
	}
	
	public void ChangeSkin()
	{
		PlayerManager.ChangeSkin();
	}
	
	/// <summary>
	/// Picks the scene's music. A stored previousTrack replays first. Menus loop "menu loop", and
	/// the Main Menu plays "intro" without looping.
	/// </summary>
	public void PlayBackgroundTrack()
	{
		if(AudioManager.instance == null)
		{
			return;
		}
		
		if(previousTrack != null)
		{
			AudioManager.instance.Play(previousTrack, 1.0f, 1.0f, true, false, true);
			return;
		}
		
		if(Application.loadedLevelName == "Main Menu")
		{
			AudioManager.instance.Play("intro", 1, 1, false, false, true);
		}
		else if(Application.loadedLevelName == "Stage Select")
		{
			AudioManager.instance.Play("menu loop", 1, 1, true, false, true);
		}
		else if(Application.loadedLevelName == "Shop")
		{
			AudioManager.instance.Play("menu loop", 1, 1, true, false, true);
		}
		else if(Application.loadedLevelName == "Characters")
		{
			AudioManager.instance.Play("menu loop", 1, 1, true, false, true);
		}
		else if(Application.loadedLevelName == "Options")
		{
			AudioManager.instance.Play("menu loop", 1, 1, true, false, true);
		}
		else if(Application.loadedLevelName == "Opening Scene")
		{
			AudioManager.instance.Play("intro track", 1, 1, true, false, true);
		}
		else
		{
			Debug.Log("Audio Manager3");
			if(Application.loadedLevelName == "Bonus Stage I")
			{
				AudioManager.instance.Play("hard loop 1", 1.0f, 1.0f, true, false, true);
				previousTrack = "hard loop 1";
				return;
			}
			else if(Application.loadedLevelName == "The Vexation")
			{
				AudioManager.instance.Play("vexation loop", 1f, 1f, true, false, true);
				previousTrack = "vexation loop";
				return;
			}
			else
			{
				// Stage tracks by number: below 2 easy 1, 2 easy 2, 3 or 4 easy 3, up to 15 a
				// random medium 1 to 4, up to 30 a random hard 1 to 3, 31 hardcore 2, and above
				// that a random hardcore 1 or 2. The int Random.Range leaves out its upper bound.
				int num = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));
				if(num < 2)
				{
					AudioManager.instance.Play("easy loop 1", 1.0f, 1.0f, true, false, true);
					previousTrack = "easy loop 1";
				}
				else if(num == 2)
				{
					AudioManager.instance.Play("easy loop 2", 1.0f, 1.0f, true, false, true);
					previousTrack = "easy loop 2";
				}
				else if(num == 3)
				{
					AudioManager.instance.Play("easy loop 3", 1.0f, 1.0f, true, false, true);
					previousTrack = "easy loop 3";
				}
				else if(num == 4)
				{
					AudioManager.instance.Play("easy loop 3", 1.0f, 1.0f, true, false, true);
					previousTrack = "easy loop 3";
				}
				else if(num <= 15)
				{
					int rand = UnityEngine.Random.Range(1, 5);
					AudioManager.instance.Play("medium loop " + rand, 1, 1, true, false, true);
					previousTrack = "medium loop " + rand;
				}
				else if(num < 31)
				{
					int rand = UnityEngine.Random.Range(1, 4);
					AudioManager.instance.Play("hard loop " + rand, 1.0f, 1.0f, true, false, true);
					previousTrack = "hard loop " + rand;
				}
				else if(num == 31)
				{
					AudioManager.instance.Play("hardcore loop 2", 1.0f, 1.0f, true, false, true);
					previousTrack = "hardcore loop 2";
				}
				else
				{
					int rand = UnityEngine.Random.Range(1, 3);
					AudioManager.instance.Play("hardcore loop " + rand, 1.0f, 1.0f, true, false, true);
					previousTrack = "hardcore loop " + rand;
				}
			}
		}
		Debug.Log("Audio Manager Done");
	}
	
	/// <summary>
	/// Opens a pack of tier packRank (1 to 5). It uses a held pack first and otherwise pays coins
	/// of 100, 250, 1000 or 2500; legendary can only use a held pack. packRank -1 means respin: the
	/// tier is read from the camera animator at 70% price, so a rare respin costs 700.
	/// </summary>
	public void OpenSlotMachine(int packRank = 1)
	{
		float priceReduction = 1f;
		GameObject.Find("Canvas").GetComponent<Animator>().SetBool("SlotToIdle", false);
		
		if(packRank == -1)
		{
			packRank = SlotMachine.allSlots.Count;
			packRank = Camera.main.GetComponent<Animator>().GetInteger("Pack Opened");
			priceReduction = 0.7f;

			Facebook.Unity.FB.LogAppEvent("SpinAgain");
		}
		
		
		GameObject respinNotification = respinButton.transform.GetChild(1).gameObject;
		bool successfulPurchase = false;

		if(packRank == 1)
		{
			if(PlayerManager.coins >= 100f * priceReduction || PlayerManager.commonPacks > 0)
			{
				successfulPurchase = true;
				if(PlayerManager.commonPacks > 0)
				{
					PlayerManager.commonPacks--;
				}
				else
				{
					PlayerManager.coins -= Mathf.RoundToInt(100f * priceReduction);
				}
				priceReduction = 0.7f;

				RefreshRespinButton(packRank - 1);
			}
		}
		if(packRank == 2)
		{
			if(PlayerManager.coins >= 250f * priceReduction || PlayerManager.uncommonPacks > 0)
			{
				successfulPurchase = true;
				if(PlayerManager.uncommonPacks > 0)
				{
					PlayerManager.uncommonPacks--;
				}
				else
				{
					PlayerManager.coins -= Mathf.RoundToInt(250f * priceReduction);
				}
				priceReduction = 0.7f;

				RefreshRespinButton(packRank - 1);
			}
		}
		if(packRank == 3)
		{
			if(PlayerManager.coins >= 1000f * priceReduction || PlayerManager.rarePacks > 0)
			{
				successfulPurchase = true;
				if(PlayerManager.rarePacks > 0)
				{
					PlayerManager.rarePacks--;
				}
				else
				{
					PlayerManager.coins -= Mathf.RoundToInt(1000f * priceReduction);
				}
				priceReduction = 0.7f;

				RefreshRespinButton(packRank - 1);
			}
		}
		if(packRank == 4)
		{
			if(PlayerManager.coins >= 2500f * priceReduction || PlayerManager.ultraRarePacks > 0)
			{
				successfulPurchase = true;
				if(PlayerManager.ultraRarePacks > 0)
				{
					PlayerManager.ultraRarePacks--;
				}
				else
				{
					PlayerManager.coins -= Mathf.RoundToInt(2500f * priceReduction);
				}
				priceReduction = 0.7f;

				RefreshRespinButton(packRank - 1);
			}
		}
		if(packRank == 5)
		{
			if(PlayerManager.legendaryPacks > 0)
			{
				successfulPurchase = true;
				PlayerManager.legendaryPacks--;
				RefreshRespinButton(packRank - 1);
			}
		}


		// The first purchase records the tier on the camera animator and creates a slot machine
		// with a 2 s delay. Later purchases play the current tier's exit and reset every slot.
		// Either way onStage becomes the tier index.
		if(successfulPurchase)
		{
			GameObject.Find("Canvas").GetComponent<Animator>().enabled = true;

			if(SlotMachine.allSlots.Count == 0)
			{
				Camera.main.GetComponent<Animator>().SetInteger("Pack Opened", packRank); //How many packs?
				GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Open");


				GameObject slot = Instantiate(slotMachine) as GameObject;
				slot.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform.FindChild("Slots"), false);
				slot.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				slot.GetComponent<SlotMachine>().delay = 2f;
				slot.GetComponent<SlotMachine>().slotRank = packRank - 1;
			}
			else
			{
				

				if(packRank == 1)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Bronze_Exit");
				}
				else if(packRank == 2)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Silver_Exit");
				}
				else if(packRank == 3)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Gold_Exit");
				}
				else if(packRank == 4)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Ultra_Exit");
				}
				else if(packRank == 5)
				{
					GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Legend_Exit");
				}

				Facebook.Unity.FB.LogAppEvent("BuyPack", (float?) packRank);

				for(int i = 0; i < SlotMachine.allSlots.Count; i++)
				{
					SlotMachine.allSlots[i].GetComponent<SlotMachine>().Reset();
				}
			}
			
			AudioManager.instance.Play("open slot", 1, 0.9f + (0.1f * packRank));
			instance.onStage = packRank - 1;
			AudioManager.instance.FadeBackground();
		}
		else
		{
			if(packRank == 5)
			{
				BillingManager.instance.BuyItem("Legend Pack");
				Facebook.Unity.FB.LogAppEvent("BuyProductLegend");
			}
			else
			{
				CallIAP();
				Facebook.Unity.FB.LogAppEvent("CantAffordPack", (float?) packRank);
			}
		}
		UpdateCurrencyGUI(); //Bottom coins
	}
	
	/// <summary>
	/// True when the current progress is above the saved best for this bonus stage; other scenes
	/// are checked against bonus index 0.
	/// </summary>
	public bool ProgressMet()
	{
		int bonusLevel;
        switch(Application.loadedLevelName)
		{
			case "Bonus Stage I":
				bonusLevel = 0;
				break;
			case "The Vexation":
				bonusLevel = 1;
				break;
			default:
				bonusLevel = 0;
				break;
		}
		
		if(progress > PlayerManager.bonusLevelPercent[bonusLevel])
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs before CompleteStage: coin-count quests get the coins, completion quests get 1, the
	/// bonus stages count when finished at 100%, and stage-specific no-death and timed quests are
	/// checked.
	/// </summary>
	void EndGameQuestUpdates()
	{
		PlayerManager.IncreaseQuest(1, coins);
		PlayerManager.IncreaseQuest(4, coins);
		PlayerManager.IncreaseQuest(5, coins);
		PlayerManager.IncreaseQuest(6, coins);
		PlayerManager.IncreaseQuest(7, coins);
		PlayerManager.IncreaseQuest(8, coins);
		
		PlayerManager.IncreaseQuest(0, 1f);
		PlayerManager.IncreaseQuest(9, 1f);
		PlayerManager.IncreaseQuest(10, 1f);
		PlayerManager.IncreaseQuest(11, 1f);
		PlayerManager.IncreaseQuest(12, 1f);
		if(Application.loadedLevelName == "Bonus Stage I" && progress >= 100f)
		{
			PlayerManager.IncreaseQuest(24, 1f);
		}
		else if(Application.loadedLevelName == "The Vexation" && progress >= 100f)
		{
			PlayerManager.IncreaseQuest(25, 1f);	
		}
		
		if(Application.loadedLevelName.Substring(0, 5) == "Stage")
		{
			switch(int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5)))
			{
				// Timed quests pass under their target plus one second (Stage3: under 26 s).
				// No-death quests need a deaths count of 0.
				case 3:
					if(playTime < 26f)
					{
						PlayerManager.IncreaseQuest(30, 1f);
					}
					break;
				case 4:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(16, 1f);
					}
					break;
				case 6:
					if(playTime < 24f)
					{
						PlayerManager.IncreaseQuest(31, 1f);
					}
					break;
				case 7:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(3, 1f);
					}
					break;
				case 9:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(17, 1f);
					}
					break;
				case 10:
					if(playTime < 36f)
					{
						PlayerManager.IncreaseQuest(32, 1f);
					}
					break;
				case 12:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(18, 1f);
					}
					break;
				case 15:
					if(playTime < 31f)
					{
						PlayerManager.IncreaseQuest(33, 1f);
					}
					break;
				case 17:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(19, 1f);
					}
					break;
				case 19:
					if(playTime < 46f)
					{
						PlayerManager.IncreaseQuest(34, 1f);
					}
					break;	
				case 21:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(20, 1f);
					}
					break;
				case 22:
					if(playTime < 51f)
					{
						PlayerManager.IncreaseQuest(35, 1f);
					}
					break;
				case 26:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(21, 1f);
					}
					break;
				case 27:
					if(playTime < 41f)
					{
						PlayerManager.IncreaseQuest(36, 1f);
					}
					break;
				case 30:
					if(playTime < 51f)
					{
						PlayerManager.IncreaseQuest(37, 1f);
					}
					break;	
				case 31:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(22, 1f);
					}
					break;
				case 33:
					if(deaths == 0)
					{
						PlayerManager.IncreaseQuest(23, 1f);
					}
					break;

				case 34:
					if(playTime < 61f)
					{
						PlayerManager.IncreaseQuest(38, 1f);
					}
					break;						
			}
		}	
	}
	
	/// <summary>
	/// Sets the respin button for tier index 0 to 4. When packs are held it shows the count with
	/// "USE". Otherwise it shows 70% of the full price with a "30% off!" tag, coloured green when
	/// affordable. Legendary shows held packs or the store price.
	/// </summary>
	void RefreshRespinButton(int PackRank = 0)
	{
		GameObject respinNotification = respinButton.transform.GetChild(1).gameObject;
		float priceReduction = 1f - 0.3f;
		switch(PackRank)
		{
			case 0:
				if(PlayerManager.commonPacks > 0)
				{
					respinNotification.SetActive(true);
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = PlayerManager.commonPacks.ToString();
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
					
					Sprite notification = Resources.Load<Sprite>("Notification_Large");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(54f, 28f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = (100f * priceReduction).ToString();
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = "30% off!";
					
					Sprite notification = Resources.Load<Sprite>("Discount_Small");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, 34f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
					
				}
				if(PlayerManager.coins >= 100f * priceReduction || PlayerManager.commonPacks > 0)
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				}
				break;
			case 1:
				if(PlayerManager.uncommonPacks > 0)
				{
					respinNotification.SetActive(true);
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = PlayerManager.uncommonPacks.ToString();
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
					
					Sprite notification = Resources.Load<Sprite>("Notification_Large");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(54f, 28f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = (250f * priceReduction).ToString();
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = "30% off!";
					
					Sprite notification = Resources.Load<Sprite>("Discount_Small");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, 34f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
					
				}
				if(PlayerManager.coins >= 250f * priceReduction || PlayerManager.uncommonPacks > 0)
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				}
				break;
			case 2:
				if(PlayerManager.rarePacks > 0)
				{
					respinNotification.SetActive(true);
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = PlayerManager.rarePacks.ToString();
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
					
					Sprite notification = Resources.Load<Sprite>("Notification_Large");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(54f, 28f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = (1000f * priceReduction).ToString();
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = "30% off!";
					
					Sprite notification = Resources.Load<Sprite>("Discount_Small");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, 34f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
					
				}
				if(PlayerManager.coins >= 1000f * priceReduction || PlayerManager.rarePacks > 0)
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				}
				break;
			case 3:
				if(PlayerManager.ultraRarePacks > 0)
				{
					respinNotification.SetActive(true);
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = PlayerManager.ultraRarePacks.ToString();
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
					
					Sprite notification = Resources.Load<Sprite>("Notification_Large");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(54f, 28f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = (2500f * priceReduction).ToString();
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = "30% off!";
					
					Sprite notification = Resources.Load<Sprite>("Discount_Small");
					
					respinNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, 34f);
					respinNotification.GetComponent<Image>().sprite = notification;
					respinNotification.GetComponent<Image>().SetNativeSize();
					
				}
				if(PlayerManager.coins >= 2500f * priceReduction || PlayerManager.ultraRarePacks > 0)
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				}
				else
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(1.00f, 0.45f, 0.45f);
				}
				break;
			case 4:
				if(PlayerManager.legendaryPacks > 0)
				{
					respinNotification.SetActive(true);
					respinNotification.transform.GetChild(0).GetComponent<Text>().text = PlayerManager.legendaryPacks.ToString();
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
				}
				else if(NPBinding.Billing.IsAvailable() && BillingManager.instance != null)
				{
					respinButton.transform.FindChild("Coins Text").GetComponent<Text>().text = BillingManager.instance.FindProduct("Legend Pack").LocalizedPrice;
					respinNotification.SetActive(false);
				}
				
				respinButton.transform.FindChild("Coins Text").GetComponent<Text>().color = new Color(0.50f, 1.00f, 0.45f);
				break;
		}
	}
	
	public static float GetMarathonTime()
	{
		return marathonTime;
	}
	
	public static void ResetMarathonTime()
	{
		marathonTime = 0f;
	}

    /// <summary>
    /// True for every scene not listed as a menu or opening scene, and those scenes need the stage
    /// HUD found by FindAllReferences.
    /// </summary>
    private bool NeedReferences()
    {

        if(Application.loadedLevelName != "Stage Select" && Application.loadedLevelName != "Main Menu" && Application.loadedLevelName != "Shop" && Application.loadedLevelName != "Characters" && Application.loadedLevelName != "Opening Scene")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Steps through a two-entry to-do list. Step 0 gives a rare pack and opens the social page;
    /// step 1 asks for a rating and gives 500 coins. Each saves and advances the index first.
    /// </summary>
    public void ToDoList()
    {
        switch(PlayerManager.todoList)
        {
            case 0:
                PlayerManager.todoList++;
                PlayerManager.rarePacks++;
                PlayerManager.SaveGame();
                DisplayToDo();
                Application.OpenURL(@"https://m.facebook.com/examplegamestudio");
                break;
            case 1:
                PlayerManager.todoList++;
                NPBinding.Utility.RateMyApp.AskForReviewNow();
                PlayerManager.coins += 500;
                PlayerManager.SaveGame();
                DisplayToDo();
                break;
        }
    }
	
	//Ads
	private static bool pluginsInit = false;
	
	static bool firstOpen = false;
    
	public void ShowMediation()
	{
	}

    private void DisplayToDo()
    {
        if(GameObject.Find("Generic's Dirty Work") != null)
        {
            for(int i = 0; i < 3; i++)
            {
                GameObject.Find("Generic's Dirty Work").transform.GetChild(i).gameObject.SetActive(false);
            }

            GameObject.Find("Generic's Dirty Work").transform.GetChild(PlayerManager.todoList).gameObject.SetActive(true);
        }
    }
	
	//Social
	public void LogInToFacebookBasic()
	{
		// Hands login to the plugin manager, which must already exist.
		PluginManager.instance.FacebookLogOn();
	}
}
