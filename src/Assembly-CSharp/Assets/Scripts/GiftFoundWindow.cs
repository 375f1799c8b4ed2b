/*
 * Drives a reward popup used for in-level gifts, daily bonuses, marathon results and help
 * messages. Start styles the window, sets up the marathon win or loss layout, reports a marathon
 * time to a leaderboard and subscribes to rewarded-video events. ClaimReward grants the prize
 * once. ClaimRewardDouble requests a rewarded video; the event handler only sets flags, Update
 * acts on them, and on the close event VideoWatched pays double if the reward event came first.
 * CloseWindow, ReturnToMenu and RestartGame each unsubscribe the handler.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using Facebook.Unity;

public class GiftFoundWindow : MonoBehaviour {
	
	public Prize prize;

	private int reward;

	bool bonus;

	/// <summary>
	/// These are shared across instances. rewardWaiting blocks both claim paths while a video is
	/// pending, and rewarded records that the reward event arrived so VideoWatched can pay double.
	/// </summary>
	public static bool rewardWaiting = false;
	public static bool rewarded, subbed;

	bool adFailed;
	string failReason;

	/// <summary>
	/// Each flag is set by onRewardedVideoEvent and cleared by Update once handled.
	/// </summary>
	bool adLoaded;
	bool adRewarded;
	bool adClosed;
	bool adStarted;

	public bool marathonWindow = false;
	public bool helpWindow = false;
	public GameObject claimButton;
	public GameObject doubleButton;

	private GameObject adLoading;

	public GameObject confetti;

	[Header ("Leaderboards")]
	public GameObject timePanel;
	public RectTransform connectingWindow;
	public Text time;

	// Use this for initialization
	void Start () 
	{
		GetComponent<Animator>().Play("Gift Found Enter");

		//Style Colours
		if(!helpWindow)
		{
			// The window takes its colour from the "Deaths" image when that object exists,
			// otherwise from "Back Button". The colour goes on a "Window" child if there is one,
			// or on this object's own Image.
			if(GameObject.Find("Deaths") != null)
			{
				if(transform.FindChild("Window") != null)
				{
					transform.FindChild("Window").GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
				}
				else
				{
					GetComponent<Image>().color = GameObject.Find("Deaths").GetComponent<Image>().color;
				}

				if(marathonWindow)
				{
					// Both panels copy this object's own Image colour, not the "Window" child's.
					timePanel.GetComponent<Image>().color = GetComponent<Image>().color;
					connectingWindow.GetComponent<Image>().color = GetComponent<Image>().color;
				}
			}
			else
			{
				if(transform.FindChild("Window") != null)
				{
					transform.FindChild("Window").GetComponent<Image>().color = GameObject.Find("Back Button").GetComponent<Image>().color;
				}
				else
				{
					GetComponent<Image>().color = GameObject.Find("Back Button").GetComponent<Image>().color;
				}
			}
		}

		if(marathonWindow)
		{
			// Zero lives left means a failed marathon: the win buttons and time panel are hidden
			// and the prize becomes the coins collected.
			if(LevelManager.instance.livesRemaining == 0)
			{
				transform.FindChild("Win Buttons").gameObject.SetActive(false);
				prize.SetPrize(1, LevelManager.marathonCoins);
				timePanel.SetActive(false);
			}
			else
			{
				transform.FindChild("Lose Buttons").gameObject.SetActive(false);
				transform.FindChild("Title").GetComponent<Text>().text = "Marathon Success";

				SetMarathonPrize();

				AudioManager.instance.Play("Quest Done");

				//Time
				float playTime = LevelManager.GetMarathonTime();

				// Formats minutes:seconds:hundredths. 83.456 seconds gives 1, 23 and floor(45.6) =
				// 45, shown as 01:23:45.
				int minutes = Mathf.FloorToInt(playTime / 60F);
				int seconds = Mathf.FloorToInt(playTime - minutes * 60);
				int milliseconds = Mathf.FloorToInt(playTime % 1f * 100.0f);
		
				string displayText = minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + milliseconds.ToString("00");
				time.text = displayText;

				//Leaderboards
				if(NPBinding.GameServices.IsAvailable())
				{
					Debug.Log("Available");

					if(NPBinding.GameServices.LocalUser.IsAuthenticated)
					{
						Debug.Log("Sign-In Successfully");
						connectingWindow.FindChild("Connecting Text").GetComponent<Text>().text = "Sending score...";
						// The score is the time in hundredths, so 83.456 seconds becomes 8345.
						SendScore(Mathf.FloorToInt(playTime * 100));
					}
					else
					{
						// When the user is not signed in, the score is sent only after
						// authentication succeeds; failure shows the cannot-connect panel instead.
						NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error)=>
                              {
                              if(_success)
                              {
                              Debug.Log("Sign-In Successfully");
                              connectingWindow.FindChild("Connecting Text").GetComponent<Text>().text = "Sending score...";
                              SendScore(Mathf.FloorToInt(playTime * 100));
                              }
                              else
                              {
                              Debug.Log("Sign-In Failed with error " + _error);
                              UnableToConnect();
                              }
                              });
					}
				}
				else
				{
					UnableToConnect();
				}
			}
		}
		else
		{
			Debug.Log("Confetti Created: " + marathonWindow);
			CreateConfetti();

			if(!helpWindow)
				AudioManager.instance.Play("Quest Done");
		}

		if(helpWindow)
			return;

		//Ray and glow colours
		string currentLevelName = Application.loadedLevelName;

		Color ray = transform.FindChild("Ray").GetComponent<Image>().color;
		Color glow = transform.FindChild("Glow").GetComponent<Image>().color;

		// Ray and glow alpha are halved in the bonus window and on the listed stages, and halved
		// again, to a quarter, on Stage20 to Stage23 and Stage32 to Stage35. bonus here reflects a
		// DisplayReward call made before Start runs; otherwise it is false.
		if(bonus || currentLevelName == "Bonus Stage I" || currentLevelName == "Stage12" || currentLevelName == "Stage13" || currentLevelName == "Stage14" || currentLevelName == "Stage15" || currentLevelName == "Stage16" || currentLevelName == "Stage17" || currentLevelName == "Stage18" || currentLevelName == "Stage19" ||  currentLevelName == "Stage20" || currentLevelName == "Stage21" || currentLevelName == "Stage22" || currentLevelName == "Stage23" || currentLevelName == "Stage32" || currentLevelName == "Stage33" || currentLevelName == "Stage34" || currentLevelName == "Stage35")
		{
			glow.a *= 0.5f;
			ray.a *= 0.5f;

			if(currentLevelName == "Stage20" || currentLevelName == "Stage21" || currentLevelName == "Stage22" || currentLevelName == "Stage23" || currentLevelName == "Stage32" || currentLevelName == "Stage33" || currentLevelName == "Stage34" || currentLevelName == "Stage35")
			{
				glow.a *= 0.5f;
				ray.a *= 0.5f;
			}
		}

		// Color is a struct, so the edited copies must be written back to take effect.
		transform.FindChild("Ray").GetComponent<Image>().color = ray;
		transform.FindChild("Glow").GetComponent<Image>().color = glow;

		// Resets the shared flags so state left by an earlier window cannot block ClaimReward or
		// trigger a double payout.
		rewardWaiting = rewarded = false;

		// The handler is removed only in CloseWindow, ReturnToMenu and RestartGame, so the window
		// must leave through one of these to stop receiving ad events.
		admob.Admob.Instance().rewardedVideoEventHandler += onRewardedVideoEvent;

		// When no ad can be shown, or the prize type is 6, the double button is hidden and the
		// claim button is centred horizontally at its current height.
		if(!PlayerManager.CanShowAd() || prize.prize == 6)
		{
			if(doubleButton != null)
				doubleButton.SetActive(false);

			if(claimButton != null)
				claimButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, claimButton.GetComponent<RectTransform>().anchoredPosition.y);
		}
		
	}

	void Update()
	{
		// Update handles one flag per frame, in this order: failed, loaded, rewarded, closed,
		// started. Any other set flags wait for later frames, so a reward and a close arriving
		// together pay out on consecutive frames.
		if(adFailed)
		{
			rewardWaiting = false;
			rewarded = false;

			// The failure message stored by the event handler is shown on the loading overlay only
			// while the overlay is active.
			if(adLoading.activeInHierarchy)
				adLoading.transform.FindChild("Back out").GetComponent<Text>().text = "Failed: " + failReason;

			adFailed = false;

			FB.LogAppEvent("ClaimRewardDouble_Failed");
		} else if(adLoaded)
		{
			// A load event comes from ClaimRewardDouble's request when no video was ready, so the
			// video is shown now and the music is silenced.
			admob.Admob.Instance().showRewardedVideo();
			AudioManager.instance.backgroundTrack.volume = 0;
			AudioManager.instance.mute = true;
			adLoaded = false;

			FB.LogAppEvent("ClaimRewardDouble_Loaded");
		} else if(adRewarded)
		{
			rewarded = true;
			rewardWaiting = false;
			adRewarded = false;

			FB.LogAppEvent("ClaimRewardDouble_Rewarded");
		} else if(adClosed)
		{
			// VideoWatched runs before the flags are cleared, so it still sees rewarded from an
			// earlier reward event. A video closed without that event grants nothing.
			VideoWatched();
			PlayerManager.adWatchedTime = System.DateTime.Now;
			AudioManager.instance.backgroundTrack.volume = 1;
			AudioManager.instance.mute = false;
			Destroy(adLoading);
			rewardWaiting = rewarded = false;
			adClosed = false;

			FB.LogAppEvent("ClaimRewardDouble_Closed");
		} else if(adStarted)
		{
			AudioManager.instance.backgroundTrack.volume = 0;
			AudioManager.instance.mute = true;
			adStarted = false;
		}
	}

	void UnableToConnect()
	{
		// Hides child 0 of connectingWindow and shows child 1, the same switch SendScore makes on
		// failure; on success SendScore shows child 2 instead.
		connectingWindow.GetChild(0).gameObject.SetActive(false);
		connectingWindow.GetChild(1).gameObject.SetActive(true);
	}

	void SendScore(int score)
	{
		// The digits after the five-character "Stage" prefix map to a marathon number. Stage15
		// gives (15 - 3) / 4 = 3, so the leaderboard ID is "marathon3".
		int stageID = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length-5));

		stageID = (stageID - 3) / 4;

		NPBinding.GameServices.ReportScoreWithGlobalID("marathon" + stageID, score, (bool _success, string _error)=>{
			if(_success)
			{
				Debug.Log(string.Format("New score= {0}.", score));
				connectingWindow.GetChild(0).gameObject.SetActive(false);
				connectingWindow.GetChild(2).gameObject.SetActive(true);
			}
			else
			{
				Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", "marathon" + stageID));
				Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));

				connectingWindow.GetChild(0).gameObject.SetActive(false);
				connectingWindow.GetChild(1).gameObject.SetActive(true);
			}
		});
	}

	public void SetHelpText(string Help)
	{
		// Each of the three help panels is hidden unless it matches Help, and the matching one is
		// recorded in PlayerManager.helpSeen.
		if(Help != "locked")
			transform.FindChild("Help1").gameObject.SetActive(false);
		else
			PlayerManager.helpSeen[(int)HelpMessageEvent.LOCKED] = 1;

		if(Help != "bonus")
			transform.FindChild("Help2").gameObject.SetActive(false);
		else
			PlayerManager.helpSeen[(int)HelpMessageEvent.BONUS] = 1;

		if(Help != "gift")
		{
			transform.FindChild("Help3").gameObject.SetActive(false);
			transform.FindChild("Backdrop Gift").gameObject.SetActive(false);
		}
		else
		{
			// The gift help hides the claim button and backdrop and moves the window to y 48. It
			// then places the bottom panel and then this window last among their siblings, so both
			// draw on top. The banner ad is removed when adFree is 0.
			transform.FindChild("Claim Button").gameObject.SetActive(false);

			if(transform.FindChild("Backdrop") != null)
				transform.FindChild("Backdrop").gameObject.SetActive(false);

			GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 48);
			transform.FindChild("Help3").transform.FindChild("Desc").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			GameObject.Find("Bottom Panel").GetComponent<RectTransform>().SetAsLastSibling();
			GetComponent<RectTransform>().SetAsLastSibling();

			PlayerManager.helpSeen[(int)HelpMessageEvent.GIFT] = 1;

			if(PlayerManager.adFree == 0)
				admob.Admob.Instance().removeBanner("defaultBanner");
		}
	}

	void SetMarathonPrize()
	{
		int levelID = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length-5));

		Debug.Log("Stage: " + levelID);

		// Uses the same mapping as SendScore: Stage3 to Stage6 give 0 and Stage7 gives 1. An ID
		// outside 0 to 8 leaves the prize unchanged.
		levelID = (levelID - 3) / 4;

		Debug.Log("Marathon ID: " + levelID);

		switch(levelID)
		{
			case 0:
				prize.SetPrize(1, 100);
				break;
			
			case 1:
				prize.SetPrize(3, 1);
				break;
			
			case 2:
				prize.SetPrize(1, 500);
				break;
			
			case 3:
				prize.SetPrize(1, 850);
				break;
			
			case 4:
				prize.SetPrize(4, 1);
				break;
			
			case 5:
				prize.SetPrize(1, 1250);
				break;
			
			case 6:
				prize.SetPrize(1, 1750);
				break;
			
			case 7:
				prize.SetPrize(1, 2500);
				break;
			
			case 8:
				prize.SetPrize(6, 1);
				break;
		}

		// The marathon is marked done as soon as the success window opens, before any claim.
		PlayerManager.marathonsDone[levelID] = true;

		FB.LogAppEvent("MarathonComplete", levelID);
	}

	public void ReturnToMenu()
	{
		LevelManager.instance.GotoSceneInstant("Stage Select");
		
		AudioManager.instance.Play("Menu Back", 0.75f);

		admob.Admob.Instance().rewardedVideoEventHandler -= onRewardedVideoEvent;
	}

	public void RestartGame()
	{
		LevelManager.instance.ReloadScene();

		SceneSwitcher.reloadingMarathon = true;

		admob.Admob.Instance().rewardedVideoEventHandler -= onRewardedVideoEvent;
	}

	/// <summary>
	/// Must run before a claim, because ClaimReward and VideoWatched read reward and bonus. A daily
	/// bonus shows child 0 and takes its prize from PlayerManager's current bonus. Otherwise reward
	/// picks one of six fixed prizes; index 5, for example, is 5000 coins.
	/// </summary>
	public void DisplayReward(int Reward = 0, bool DailyBonus = false) 
	{
		reward = Reward;
		bonus = DailyBonus;

		if(bonus)
		{
			transform.GetChild(0).gameObject.SetActive(true);

			transform.FindChild("Title").GetComponent<Text>().text = "Daily Bonus!";
			prize.SetPrize(PlayerManager.GetDailyBonusType(PlayerManager.currentBonus), PlayerManager.GetDailyBonusAmount(PlayerManager.currentBonus));
			FB.LogAppEvent("OpenedDailyBonus");

			return;
		}

		switch(reward)
		{
			case 0:
				prize.SetPrize(1, 100);
				break;
			case 1:
				prize.SetPrize(1, 250);
				break;
			case 2:
				prize.SetPrize(3, 1);
				break;
			case 3:
				prize.SetPrize(4, 1);
				break;
			case 4:
				prize.SetPrize(5, 1);
				break;
			case 5:
				prize.SetPrize(1, 5000);
				break;
		}
	}

	public void PlaySound()
	{
		if(marathonWindow && LevelManager.instance.livesRemaining <= 0) AudioManager.instance.Play("losetempo", 0.25f, 0.5f);
		else AudioManager.instance.Play("win");
	}

	public void RespawnPlayer()
	{
		Player.instance.KillPlayer(false, false);
		LevelManager.gamePaused = false;

		Debug.Log("Player killed");
	}

	public void ClaimReward()
	{
		if(!rewardWaiting)
		{
			// Daily bonus and marathon prizes are paid from the Prize type and amount. Other gifts
			// are paid from the reward index, with amounts matching those set in DisplayReward.
			if(bonus || marathonWindow)
			{
				switch(prize.prize)
				{
					case 0:
						PlayerManager.badges += prize.amount;
					break;
					case 1:
						PlayerManager.coins += prize.amount;
						break;
					case 2:
						PlayerManager.commonPacks ++;
						break;
					case 3:
						PlayerManager.uncommonPacks ++;
						break;
					case 4:
						PlayerManager.rarePacks ++;
						break;
					case 5:
						PlayerManager.ultraRarePacks ++;
						break;
					case 6:
						PlayerManager.legendaryPacks ++;
						break;
				}

				if(bonus)
				{
					// Stores today's day of the year as the unlock day. A startDay of -1 marks the
					// first claim, which opens a window ending 30 days later. currentBonus then
					// advances to the next prize.
					PlayerManager.dailyBonusUnlockDay = System.DateTime.Today.DayOfYear;
					if(PlayerManager.startDay == -1)
					{
						PlayerManager.startDay = System.DateTime.Today.DayOfYear;
						PlayerManager.endDay = PlayerManager.startDay + 30;
					}
					PlayerManager.currentBonus ++;

					LevelManager.instance.CallDailyBonus();
				}
			}
			else
			{
				switch(reward)
				{
					case 0:
						PlayerManager.coins += 100;
						break;
					case 1:
						PlayerManager.coins += 250;
						break;
					case 2:
						PlayerManager.uncommonPacks ++;
						break;
					case 3:
						PlayerManager.rarePacks ++;
						break;
					case 4:
						PlayerManager.ultraRarePacks ++;
						break;
					case 5:
						PlayerManager.coins += 5000;
						break;
				}
			}

			if(!marathonWindow)
			{
				if(Player.instance != null)
				{
					// The player respawn and unpause run 0.25 seconds later through Invoke, after
					// the window has started closing.
					Invoke("RespawnPlayer", 0.25f);
				}

				CloseWindow();

				// A scene named "StageN" marks prize N as found, N being the digits after the
				// prefix; menu scenes are skipped.
				if(Application.loadedLevelName.Substring(0, 5) == "Stage" && !LevelManager.instance.onMenu)
				{
					int levelID = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length-5));
					PlayerManager.prizesFound[levelID] = true;
				}

				// Ordinary gifts advance each of quests 26 to 29 by one; daily bonuses do not.
				if(!bonus)
				{
					PlayerManager.IncreaseQuest(26, 1);
					PlayerManager.IncreaseQuest(27, 1);
					PlayerManager.IncreaseQuest(28, 1);
					PlayerManager.IncreaseQuest(29, 1);
				}
			}
			else
			{
				LevelManager.instance.GotoSceneInstant("Stage Select");

				CloseWindow();
			}

			AudioManager.instance.Play("Claim Gift");
			AudioManager.instance.backgroundTrack.volume = 1;

			PlayerManager.SaveGame();

			FB.LogAppEvent("ClaimRewardStandard");
		}
	}

	public void ClaimRewardDouble()
	{
		// Music is silenced at once. rewardWaiting then blocks further taps and ClaimReward until
		// Update handles a failure, reward or close.
		if(!rewardWaiting)
		{
			AudioManager.instance.backgroundTrack.volume = 0;

			// A ready video is shown directly. Otherwise one is requested and an "Ad Loading"
			// overlay is placed under the Canvas, and Update shows the video when the load event
			// arrives.
			if(admob.Admob.Instance().isRewardedVideoReady())
			{
				admob.Admob.Instance().showRewardedVideo();
			}
			else
			{
				string adUnitID = "ca-app-pub-0000000000000000/0000000000";

				// iPhone builds use a separate ad unit ID from other platforms.
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					adUnitID = "ca-app-pub-0000000000000000/1111111111";
				}

				admob.Admob.Instance().loadRewardedVideo(adUnitID);

				var adLoadingView = Resources.Load("Prefabs/Ad Loading") as GameObject;

				adLoading = Instantiate(adLoadingView, GameObject.Find("Canvas").transform);

				adLoading.name = "Ad Loading";
			}

			rewardWaiting = true;
		}

		FB.LogAppEvent("ClaimRewardDouble");
	}

	void onRewardedVideoEvent(string eventName, string msg)
	{
		// Only records flags and the failure message; all other work on these events happens in
		// Update.
		Debug.Log("handler onRewardedVideoEvent---"+eventName + "   " + msg);
		
		if (eventName == admob.AdmobEvent.onRewarded) {
			//reward
			adRewarded = true;
		} else if (eventName == admob.AdmobEvent.onRewardedVideoStarted) {
			adStarted = true;
		} else if (eventName == admob.AdmobEvent.onAdLoaded) {
			//load
			adLoaded = true;
		} else if (eventName == admob.AdmobEvent.onAdFailedToLoad) {
			//fail
			adFailed = true;

			failReason = msg;
		} else if (eventName == admob.AdmobEvent.onAdClosed) {
			//close
			adClosed = true;
		}
	}

	public void CloseWindow()
	{
		// Closing also unpauses the game and restores the Canvas animator speed to 1.
		GetComponent<Animator>().Play("Daily Quest Complete Exit");
		
		if(transform.FindChild("Backdrop") != null)
			transform.FindChild("Backdrop").gameObject.SetActive(false);

		LevelManager.gamePaused = false;
		GameObject.Find("Canvas").GetComponent<Animator>().speed = 1;

		// Unsubscribing here stops ad events from reaching a window that has closed.
		admob.Admob.Instance().rewardedVideoEventHandler -= onRewardedVideoEvent;
	}

	public void CreateConfetti()
	{
		// No confetti is spawned for a lost marathon or a help window.
		if((marathonWindow && LevelManager.instance.livesRemaining <= 0) || helpWindow)
			return;

		GameObject newConfetti = Instantiate (confetti, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 4.8f, 0), new Quaternion()) as GameObject;

		// The confetti ends 4.8 units above the "Main Camera" object, with z set to 0 by the
		// Vector2 assignment.
		newConfetti.transform.position = GameObject.Find("Main Camera").transform.position;

		newConfetti.transform.position = new Vector2(newConfetti.transform.position.x, newConfetti.transform.position.y + 4.8f);
	}

	public void VideoWatched()
	{
		// Pays double only after the reward event has been handled and the wait cleared. Update
		// calls this on the close event.
		if(!rewardWaiting && rewarded) // If not waiting, reward granted and player watched the video
		{
			if(bonus || marathonWindow)
			{
				switch(prize.prize)
				{
					case 0:
						PlayerManager.badges += (prize.amount * 2);
						break;
					case 1:
						PlayerManager.coins += prize.amount * 2;
						break;
					case 2:
						PlayerManager.commonPacks += 2;
						break;
					case 3:
						PlayerManager.uncommonPacks += 2;
						break;
					case 4:
						PlayerManager.rarePacks += 2;
						break;
					case 5:
						PlayerManager.ultraRarePacks += 2;
						break;
					case 6:
						PlayerManager.legendaryPacks += 2;
						break;
				}

				if(bonus)
				{
					PlayerManager.dailyBonusUnlockDay = System.DateTime.Today.DayOfYear;
					if(PlayerManager.startDay == -1)
					{
						PlayerManager.startDay = System.DateTime.Today.DayOfYear;
						PlayerManager.endDay = PlayerManager.startDay + 30;
					}
					PlayerManager.currentBonus ++;

					LevelManager.instance.CallDailyBonus();
				}
			}
			else
			{
				// Ordinary gifts pay twice the ClaimReward amounts, so reward 1 gives 500 coins
				// instead of 250.
				switch(reward)
				{
					case 0:
						PlayerManager.coins += 200;
						break;
					case 1:
						PlayerManager.coins += 500;
						break;
					case 2:
						PlayerManager.uncommonPacks += 2;
						break;
					case 3:
						PlayerManager.rarePacks += 2;
						break;
					case 4:
						PlayerManager.ultraRarePacks += 2;
						break;
					case 5:
						PlayerManager.coins += 10000;
						break;
				}
			}

			if(!marathonWindow)
			{
				if(Player.instance != null)
				{
					Invoke("RespawnPlayer", 0.25f);
				}

				CloseWindow();

				if(Application.loadedLevelName.Substring(0, 5) == "Stage" && !LevelManager.instance.onMenu)
				{
					int levelID = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length-5));
					PlayerManager.prizesFound[levelID] = true;
				}

				if(!bonus)
				{
					PlayerManager.IncreaseQuest(26, 1);
					PlayerManager.IncreaseQuest(27, 1);
					PlayerManager.IncreaseQuest(28, 1);
					PlayerManager.IncreaseQuest(29, 1);
				}
			}
			else
			{
				LevelManager.instance.GotoSceneInstant("Stage Select");

				CloseWindow();
			}

			AudioManager.instance.Play("Claim Gift");
			AudioManager.instance.backgroundTrack.volume = 1;

			PlayerManager.SaveGame();

			// Clears the shared flags so a later close event cannot pay out again.
			rewardWaiting = false;
			rewarded = false;
		}
	}

	public void CallLeaderboards()
	{
		LevelManager.instance.CallStatisticsPane();
	}

	public void ShareToFacebook()
	{
		// Uses the time text written in Start's marathon success branch.
		PluginManager.instance.FeedShare("I just got " + time.text + " on a Vex marathon!", "Think you can beat me?", "Play Vex Mobile at: https://apps.example/vex-mobile", "https://images.example/share");
	}
}
