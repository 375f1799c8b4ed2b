using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;

public class StageButton : MonoBehaviour {
    public string name;
    public int stageID;
    public bool actButton = true;
    public bool stageLocked;
    bool halfLock;

    public bool bonusStage;
    public bool marathonButton;
    public int bonusStageID;

    bool animating = false;

    //All the UI and Buttons on each stage
    public Text title;
    public Text deathCount;
    public Text starCount;
    public Image deathIcon;
    public Image[] stars;
    public GameObject locked;
    public Text starsNeeded;
    public Image starsIcon;
    public Text marathonsNeeded;
    public Image marathonsIcon;
    public Text badgesNeeded;
    public Image badgesIcon;
    public GameObject orText;
    public GameObject bestScoreText;

    //Star Unlocked
    public Sprite starUnlocked;

    //Tap To Play
    public GameObject tapToPlay;
    public GameObject screenshot;

    //Stages Included
    public GameObject stagesIncluded;

    //Notifications
    public GameObject giftNotification;

    public static GameObject window;

    public Font lockedFont;

    public int difficulty = 1;

    public GameObject rewardPanel;

    void Awake () {
        //SET THE UI BASED ON THE PLAYERPREFS STUFF

        //GET THE PANEL TO OPEN
        if (window == null)
        {
            // The window is cached in a static and shared by every button. GameObject.Find only
            // returns active objects, so the first Awake must find it before deactivating it.
            // Later buttons rely on the cached reference.
            window = GameObject.Find("Stage Window");
            window.SetActive(false);
        }

        //CHECK TO SEE IF IT IS AN ACT - SET SCORE AND DEATHS
        if (actButton)
        {
            //Making sure it is not the first Act (it can never be locked)
            if (stageID > 0)
            {
                //check the animation state and set correctly
                ForceCorrectAnimation();

                ////////////////////////////
                //if it is a bonus stage!
                if(bonusStage)
                {
                    //check to see if the player has gotten the last level in the act
                    if (!PlayerManager.levelsComplete[((stageID) * 4) - 1])
                    {
                        FullLockStage();
                    }
                    else
                    {
                        if(PlayerManager.bonusLevelYears[bonusStageID] == DateTime.Today.Year)
                        {
                            if(PlayerManager.bonusLevelDates[bonusStageID] > DateTime.Today.DayOfYear)
                            {
                                HalfLockStage();
                            }
                            stageLocked = false;
                        }
                    }

                    //IF the stage is new, set the hold and half locked
                    if(!stageLocked && PlayerManager.bonusUnlocked[bonusStageID] != 2)
                    {
                        ScrollBackground.instance.unlockingStage = this;
                        Debug.Log("Unlocked stage");
                    }




                }
                else
                {
                    //Check whether they have finished their last level
                    if (!PlayerManager.levelsComplete[((stageID) * 4) - 1])
                    {
                        FullLockStage();

                    }
                    //Skull Castle can be locked if player has not unlocked the next bonus level
                    else if (stageID == 1 && PlayerManager.bonusLevelPercent[0] == 0)
                    {
                        FullLockStage();
                    }
                    //Decide whether they need to unlock via stars
                    else if (PlayerManager.stars < PlayerManager.levelStarUnlock[stageID] || PlayerManager.TotalMarathons() < PlayerManager.levelMarathonUnlock[stageID])
                    {
                        // A purchased act skips the star and marathon requirement.
                        if (!PlayerManager.actsPurchased[stageID])
                        {
                            HalfLockStage();
                        }
                        else
                        {
                            stageLocked = false;
                        }
                    }

                    //IF the stage is new, set the hold and half locked
                    if (!stageLocked && PlayerManager.actsUnlocked[stageID] != 2)
                    {
                        ScrollBackground.instance.unlockingStage = this;
                        Debug.Log("Unlocked stage");

                    }
                    else if (halfLock && PlayerManager.actsUnlocked[stageID] != 1)
                    {
                        ScrollBackground.instance.unlockingStage = this;
                        Debug.Log("Unlocked stage");
                    }




                }
            }
            //First Act doesn't need to be locked. Players will always be able to play this.
            else
            {
                //Since it can never be locked, I force it to play the unlock animation. This sets the correct UI
                //and allows it to be immediate interactable (no time in between when they buttons don't work while unlocking)
                GetComponent<Animator>().Play("Stage_Button_Unlock");

                // For stageID 0, the unlock animation is forced so the first act is interactable
                // straight away.
                if (stageID == 1 && !PlayerManager.levelsComplete[((stageID) * 4) - 1])
                {
                    FullLockStage();
                }

            }


            //IF THIS ISN'T LOCKED, ADD THE DEATHS AND STARS
            if (!stageLocked && !bonusStage)
            {
                deathCount.text = PlayerManager.GetDeathsInAct(stageID).ToString();
                // Twelve is four levels times three stars.
                starCount.text = PlayerManager.GetStarsInAct(stageID).ToString() + "/12";
            }
            
            //STARS FOR BONUS STAGE
            if(bonusStage)
            {
                deathCount.text = PlayerManager.bonusLevelPercent[bonusStageID] + "%";

                for (int i = 0; i < stars.Length; i++)
                {
                    // Star i lights when the count reaches i + 1, so two stars light stars[0] and
                    // stars[1].
                    if(PlayerManager.bonusLevelStars[bonusStageID] >= i + 1)
                    {
                        stars[i].sprite = starUnlocked;
                        stars[i].SetNativeSize();
                    }

                }

            }

        }

        //THIS impLIES that this is a NORMAL STAGE, even play the BONUS STAGE will be here AND MARATHON BUTTONS ARE HERE
        else
        {
            //si if this isn't a marathon button...
            if (!marathonButton)
            {

                // Titles are 1-based: stageID 0 shows "1".
                title.text = (stageID + 1).ToString();
                //CHECK "STAGE" LOCK
                if (stageID > 0)
                {
                    if (bonusStage)
                    {
                        // A bonus stage checks its own levelsComplete entry, while a normal stage
                        // checks the previous one.
                        if (!PlayerManager.levelsComplete[stageID])
                        {
                            FullLockStage();
                        }
                    }
                    else
                    {
                        if (!PlayerManager.levelsComplete[stageID - 1])
                        {
                            FullLockStage();
                        }
                    }

                }


                //IF UNLOCKED, SET DEATHS AND STARS 
                if (!stageLocked)
                {
                    //CHECK FOR TAP TO PLAY
                    if (!PlayerManager.levelsComplete[stageID])
                    {
                        // The whole star row is hidden through stars[0]'s parent while the level
                        // has no completion.
                        stars[0].transform.parent.gameObject.SetActive(false);
                        deathIcon.gameObject.SetActive(false);
                        deathCount.gameObject.SetActive(false);

                        //this should never show on the dailyChallenges since daily challenges always have a high score
                        if (!actButton)
                        {
                            tapToPlay.SetActive(true);
                        }
                    }
                    else
                    {
                        deathCount.text = PlayerManager.levelDeaths[stageID].ToString();

                        for (int i = 0; i < stars.Length; i++)
                        {
                            if (PlayerManager.levelStars[stageID] >= i + 1)
                            {
                                stars[i].sprite = starUnlocked;
                                stars[i].SetNativeSize();
                            }
                        }

                    }

                    //VIP TICKETS

                    if(giftNotification.activeInHierarchy)
                    {
                        // The notification turns green once this level's prize is found and purple
                        // otherwise. It is only recoloured if the scene already shows it.
                        if (PlayerManager.prizesFound[stageID])
                        {
                            giftNotification.GetComponent<Image>().color = new Color(0.35f, 0.925f, 0.4f);
                        }
                        else
                        {
                            giftNotification.GetComponent<Image>().color = new Color(0.8f, 0.3f, 0.99f);
                        }
                    }


                }

            }
            ////////////////////////
            //this is for MARATHON BUTTONS
            else
            {
                title.text = name;

                //darken the reward panel slightly from the button's colour
                rewardPanel.GetComponent<Image>().color = Color.Lerp(GetComponent<Image>().color, Color.black, 0.05f);
                rewardPanel.transform.FindChild("Reward Title").GetComponent<Text>().text = "Reward";

                //if you have enough stars
                if (PlayerManager.GetAllStarsInAct(stageID))
                {
                    if (PlayerManager.marathonsDone[stageID])
                    {
                        transform.parent.FindChild("Trophy Icon").FindChild("Incomplete").gameObject.SetActive(false);
                    }
                    else
                    {
                        transform.parent.FindChild("Trophy Icon").FindChild("Completed").gameObject.SetActive(false);
                    }
                }
                else
                {
                    FullLockMarathon();
                }


            }
        }
	}


    /// <summary>
    /// This replays the animation that matches the stored state, so the button shows how it was
    /// last left rather than its default pose. Values other than 0, 1 or 2 play nothing.
    /// </summary>
    void ForceCorrectAnimation ()
    {
        if (bonusStage)
        {
            if (PlayerManager.bonusUnlocked[bonusStageID] == 0)
            {
                GetComponent<Animator>().Play("Stage_Button_Full_Lock");
            }
            else
            {
                GetComponent<Animator>().Play("Stage_Button_Unlock");
            }
        }
        else
        {
            if (PlayerManager.actsUnlocked[stageID] == 0)
            {
                GetComponent<Animator>().Play("Stage_Button_Full_Lock");
            }
            if (PlayerManager.actsUnlocked[stageID] == 1)
            {
                GetComponent<Animator>().Play("Stage_Button_HalfLock");
                HalfLockStats();
            }

            if (PlayerManager.actsUnlocked[stageID] == 2)
            {
                GetComponent<Animator>().Play("Stage_Button_Unlock");
            }
        }
    }

    /// <summary>
    /// Reapplies the stored lock animation each time an act button is re-enabled. Bonus stages only
    /// get it in Awake.
    /// </summary>
    void OnEnable ()
    {
        if (actButton)
        {
            if(!bonusStage)
                ForceCorrectAnimation();
        }
    }

    /// <summary>
    /// A bonus half lock sets only halfLock, so its percent and stars still show. An act sets
    /// stageLocked as well and shows the unlock requirements.
    /// </summary>
    void HalfLockStage ()
    {
        //if bonus...
        if(bonusStage)
        {
            //You cant play the stage
            halfLock = true;

            //UI
            locked.SetActive(true);
            if(actButton)
                screenshot.SetActive(false);
            title.text = "Locked";
            GetComponent<Image>().color = new Color(0.207f, 0.207f, 0.207f);
            transform.FindChild("Rules").gameObject.SetActive(false);

            //UI just stay the same really
            //there is no specific help needed for bonus stage unlock
        }
        else
        {
            //You cant play the stage
            stageLocked = true;
            halfLock = true;

            //UI
            HalfLockStats();
        }
    }

    void HalfLockStats ()
    {
        starsNeeded.text = PlayerManager.stars + "/" + PlayerManager.levelStarUnlock[stageID].ToString();
        if (PlayerManager.stars >= PlayerManager.levelStarUnlock[stageID])
        {
            starsNeeded.color = new Color(0.5f, 1f, 0.5f, 1f);
        }

        if (PlayerManager.levelMarathonUnlock[stageID] == 0)
        {
            marathonsNeeded.gameObject.SetActive(false);
            marathonsIcon.gameObject.SetActive(false);
        }
        else
        {
            marathonsNeeded.text = PlayerManager.TotalMarathons() + "/" + PlayerManager.levelMarathonUnlock[stageID].ToString();
            if (PlayerManager.TotalMarathons() >= PlayerManager.levelMarathonUnlock[stageID])
            {
                marathonsNeeded.color = new Color(0.5f, 1f, 0.5f, 1f);
            }
        }
        // The unlock cost is the shortfall in stars plus five times the shortfall in marathons,
        // each clamped to 0..100. For example, 22 of 30 stars and 1 of 2 marathons gives 8 + 5 =
        // 13.
        int b = Mathf.Clamp(PlayerManager.levelStarUnlock[stageID] - PlayerManager.stars, 0, 100) + 
            Mathf.Clamp((PlayerManager.levelMarathonUnlock[stageID] - PlayerManager.TotalMarathons()) * 5, 0, 100);
        badgesNeeded.text = b.ToString();
        if (b <= PlayerManager.badges)
        {
            badgesNeeded.color = new Color(0.5f, 1f, 0.5f, 1f);
        }

        // The question mark hint is hidden once the locked help has been seen or any marathon is
        // done.
        if(PlayerManager.helpSeen[(int)HelpMessageEvent.LOCKED] == 1 || PlayerManager.TotalMarathons() > 0)
            transform.Find("Locked").Find("Locked Details").Find("Question Mark").gameObject.SetActive(false);

    }

    /// <summary>
    /// Plain act buttons only get stageLocked here and rely on their lock animation. The UI changes
    /// below run for stage buttons and bonus acts.
    /// </summary>
    void FullLockStage ()
    {
        //You cant play the stage
        stageLocked = true;


        //UI
        //this part below is for ACTS, it will happen to act stages AND BONUS STAGE
        if (!actButton || (actButton && bonusStage))
        {
            stars[0].transform.parent.gameObject.SetActive(false);

            //the bonus stages have their own kind of details to show
            //acts need to show their death count
            if (!bonusStage)
            {
                deathIcon.gameObject.SetActive(false);
            }
            //whats involved in bonus stage? nothing, so why tell?
            else
            {
                transform.FindChild("Rules").gameObject.SetActive(false);
            }
            
            deathCount.gameObject.SetActive(false);

            locked.SetActive(true);
            title.text = "Locked";

            //this set right down font for daily challenge
            if (!actButton)
            {
                title.font = lockedFont;
            }
            else
            {
                title.transform.GetChild(0).gameObject.SetActive(true);
                screenshot.SetActive(false);
            }

            GetComponent<Image>().color = new Color(0.207f, 0.207f, 0.207f);

            //hide the unlock requirements
            if (!bonusStage)
            {
                starsNeeded.gameObject.SetActive(false);
                starsIcon.gameObject.SetActive(false);
                badgesNeeded.gameObject.SetActive(false);
                badgesIcon.gameObject.SetActive(false);
            }
            else
            {
                bestScoreText.SetActive(false);
            }
            // orText and giftNotification are optional on some buttons, so both are null-checked.
            if (orText != null)
            {
                orText.SetActive(false);
            }

            //move the title down
            if (!actButton)
            {
                title.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            }
            else
            {
                title.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 18f);
            }

            //notifications
            if (giftNotification != null)
            {
                giftNotification.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Setting Animator speed to 0 freezes the button and its saw in place while locked.
    /// </summary>
    void FullLockMarathon ()
    {
        //You cant play the stage
        stageLocked = true;

        //UI
        title.text = "Marathon locked!";
        locked.SetActive(true);
        rewardPanel.SetActive(false);
        if (transform.parent.FindChild("Trophy Icon") != null)
        {
            transform.parent.transform.FindChild("Trophy Icon").gameObject.SetActive(false);
        }
        GetComponent<Image>().color = new Color(0.25f, 0.25f, 0.25f);
        transform.parent.FindChild("Saw Under").GetComponent<Image>().color = new Color(0.15f, 0.15f, 0.15f);
        GetComponent<Animator>().speed = 0;
        transform.parent.FindChild("Saw Under").GetComponent<Animator>().speed = 0;
        locked.transform.FindChild("Stars Needed").GetComponent<Text>().text = PlayerManager.GetStarsInAct(stageID) + "/12";
    }

	/// <summary>
	/// Guard order matters. A half-locked act also has stageLocked set, so the purchase branch must
	/// run before the stageLocked check below, or it could never be reached.
	/// </summary>
	public void OpenStages () {

        if (GameObject.Find("Help Window") != null)
        {
            return;
        }

        //are you scrolling or unlocking a stage - then you cant press the button yet
        if (ScrollBackground.instance.dragging || ScrollBackground.instance.unlockingStage != null)
        {
            return;
        }

        //unlock the stage
        if (!bonusStage && halfLock)
        {
            //show them to the help first
            if (PlayerManager.helpSeen[(int)HelpMessageEvent.LOCKED] == 0)
            {
                LevelManager.instance.CallHelp("locked");
                transform.Find("Locked").Find("Locked Details").Find("Question Mark").gameObject.SetActive(false);
                ScrollBackground.lastOpen = -1;
                ScrollBackground.instance.movedToLevel = false;
                LevelManager.gamePaused = true;
                return;
            }

            //badges needed to unlock
            int skullsToSpend = Mathf.Clamp(PlayerManager.levelStarUnlock[stageID] - PlayerManager.stars, 0, 100) +
            Mathf.Clamp((PlayerManager.levelMarathonUnlock[stageID] - PlayerManager.TotalMarathons()) * 5, 0, 100);

            if (PlayerManager.badges >= skullsToSpend)
            {
                //buy stage
                PlayerManager.badges -= skullsToSpend;
                PlayerManager.actsPurchased[stageID] = true;

                // No animation plays here. AnimationUnlock later finds actsUnlocked still at 1
                // with stageLocked false and plays the half-to-unlock transition.
                stageLocked = halfLock = false;

                //wait until you go back to the main menu to play the unlock animation
                ScrollBackground.instance.unlockingStage = this;

                PlayerManager.SaveGame();
            }
            //buy the stage via IAP
            else
            {
                LevelManager.instance.CallIAP();
            }
            return;
            
        }

        //dont do anything if locked
        if (stageLocked)
        {
            return;
        }

        //dont do anything if we are viewing the stages
        if (!bonusStage && stagesIncluded.activeInHierarchy)
        {
            return;
        }

        //if the IAP or DailyChallenge window is open
        if (GameObject.Find("IAP") != null || GameObject.Find("Daily Quests") != null)
        {
            return;
        }


        //if this is a level of a bonus stage, go straight to it!
        if(bonusStage)
        {
            // A bonus half lock never sets stageLocked, so the check above lets it through and
            // this return is what blocks it.
            if (halfLock)
                return;

            LevelManager.instance.GotoScene(name, 0f);

            // This stores tomorrow as day-of-year plus year. Awake half-locks the button while the
            // stored year is this year and the stored day is later than today. For example, a
            // stage played on day 100 stores 101 and opens again on day 101.
            PlayerManager.bonusLevelDates[bonusStageID] = DateTime.Today.AddDays(1).DayOfYear;
            PlayerManager.bonusLevelYears[bonusStageID] = DateTime.Today.AddDays(1).Year;
            // The Skull Castle lock in Awake reads bonusLevelPercent[0], so starting bonus stage 0
            // once is what lets that act past it.
            PlayerManager.bonusLevelPercent[bonusStageID] = 1;

            Debug.Log(PlayerManager.bonusLevelYears[bonusStageID]);
            Debug.Log(PlayerManager.bonusLevelDates[bonusStageID]);
            Debug.Log("Today: " + DateTime.Today.DayOfYear);

            PlayerManager.SaveGame();
        }
        //if this is an ACT, open the ACT
        else
        {
            AudioManager.instance.Play("Small Tap", 1f, 1f);

            //play the animation
            GameObject.Find("Canvas").GetComponent<Animator>().Play("Stage_Select_OpenAct" + stageID, 0, 0);
            GameObject.Find("Diamonds").GetComponent<Animator>().Play("Diamonds_Zoom");

            //sdd levels included (this opens the correct stage)
            stagesIncluded.SetActive(true);
            stagesIncluded.GetComponent<Animator>().Play("Stages_Open" , 0, 0);

            //open the act -  new "which level the game is on"
            LevelManager.instance.onStage = stageID;

            {
                if (GameObject.Find("Progress Bar") != null)
                {
                    GameObject.Find("Progress Bar").GetComponent<Animator>().Play("Marathon_Bar_Exit");
                }
            }
            
        }
        

        //return to this stage on map unless it's bonus (any value will do for bonus - hacky)
        if (bonusStage)
        {
            ScrollBackground.lastOpen = -1;
        }
        else
        {
            // This turns the button's x position into a map index, with buttons 180 apart and the
            // first at 180. For example, x = 540 gives (540 - 180) / 180 = 2.
            ScrollBackground.lastOpen = Mathf.RoundToInt((((RectTransform)GetComponent<RectTransform>()).anchoredPosition.x - 180) / 180);
        }
	}

    public void OpenWindow ()
    {
        // Only one stage window can be open, since the window is shared through the static.
        if (stageLocked || window.activeInHierarchy)
        {
            return;
        }

        if(marathonButton)
        {
            // A marathon starts from the act's first level. For example, act 2 loads "Stage8" with
            // the marathon counters reset.
            LevelManager.instance.GotoSceneInstant("Stage" + stageID * 4);
            LevelManager.marathonMode = true;
            LevelManager.marathonStagesComplete = 0;
            LevelManager.marathonCoins = 0;
            LevelManager.ResetMarathonTime();


            Facebook.Unity.FB.LogAppEvent("StartMarathon", (float)stageID);

        }
        else
        {

            AudioManager.instance.Play("Open Stage Tap", 1f, 1f);

            LevelManager.instance.onLevel = stageID;

            window.SetActive(true);
            window.GetComponent<Animator>().Play("Stage Window Open", 0, 0);

            StageWindow s = window.GetComponent<StageWindow>();

            //window info needed - title and goals
            s.title.GetComponent<Text>().text = (stageID + 1) + ". " + name;
            // levelStarReqs[stageID][1] is the coin goal and [2] is the death limit. The wording
            // changes for 0 and 1.
            s.goals[1].text = "Collect " + PlayerManager.levelStarReqs[stageID][1] + " coins";
            if (PlayerManager.levelStarReqs[stageID][2] == 0)
            {
                s.goals[2].text = "Get no deaths at all!";
            }
            else if (PlayerManager.levelStarReqs[stageID][2] == 1)
            {
                s.goals[2].text = "Get no more than 1 death";
            }
            else
            {
                s.goals[2].text = "Get " + PlayerManager.levelStarReqs[stageID][2] + " or less deaths";
            }

            //checks for goals are color based on whether they done it or not
            for (int i = 0; i < s.checks.Length; i++)
            {
                // levelStarsGot[stageID] must have at least as many entries as s.checks.
                s.checks[i].SetActive(PlayerManager.levelStarsGot[stageID][i]);
                if (PlayerManager.levelStarsGot[stageID][i])
                {
                    s.goals[i].color = s.skullColours[0];
                }
                else
                {
                    s.goals[i].color = Color.white;
                }
            }
            s.SetDifficulty(difficulty);

            //window background takes the button colour
            window.GetComponent<Image>().color = GetComponent<Image>().color;

        }
    }

    /// <summary>
    /// This is called from unlock animation playback. It moves the stored state 0→2, 0→1 or 1→2 to
    /// match the lock flags set in Awake. The sound and save happen only on the first call until
    /// ReturnMenuActivity clears animating.
    /// </summary>
    public void AnimationUnlock ()
    {
        Debug.Log("Animation Unlock");

        if (bonusStage)
        {
            //UNLOCK THE STAGE!
            if (!stageLocked)
            {
                GetComponent<Animator>().Play("Stage_Button_FulltoUnlock");
                PlayerManager.bonusUnlocked[bonusStageID] = 2;
                GetComponent<RectTransform>().SetAsLastSibling();
                //Play noise
                if (!animating)
                {
                    AudioManager.instance.Play("key", 1f, 1f);
                    PlayerManager.SaveGame();
                }
                animating = true;
            }

            return;
        }
        //CHECK TO SEE IF THIS UNLOCKING OR INSTANTLY UNLOCKING ON THE TIMED ANIMATION IS A THING
        //Probably a pointless check - these stages should never be unlocked when they have ran through these animations. They should always be in a default pos
        //update - no, they should.. packages can unlock it!
        if (PlayerManager.actsUnlocked[stageID] == 0)
        {
            //you can play the stage now! UNLOCK!
            if (!stageLocked)
            {
                GetComponent<Animator>().Play("Stage_Button_FulltoUnlock");
                PlayerManager.actsUnlocked[stageID] = 2;
            }
            //they bought the ID, still locked but need to see quest screen
            else if (halfLock)
            {
                GetComponent<Animator>().Play("Stage_Button_FulltoHalf");
                PlayerManager.actsUnlocked[stageID] = 1;

            }
            //Stay the same if nothing is happening. On top
            GetComponent<RectTransform>().SetAsLastSibling();
        }
        else if (PlayerManager.actsUnlocked[stageID] == 1)
        {
            if (!stageLocked)
            {
                GetComponent<Animator>().Play("Stage_Button_HalftoUnlock");
                PlayerManager.actsUnlocked[stageID] = 2;
                GetComponent<RectTransform>().SetAsLastSibling();
            }
        }


        //Play noise
        if (!animating)
        {
            AudioManager.instance.Play("key", 1f, 1f);
            PlayerManager.SaveGame();
        }
        animating = true;
    }

    /// <summary>
    /// Clearing unlockingStage re-enables taps in OpenStages, which ignores every button while one
    /// is set.
    /// </summary>
    public void ReturnMenuActivity ()
    {
        animating = false;
        ScrollBackground.instance.unlockingStage = null;
        LevelManager.levelsPlayedSinceReturnedToMenu = 0;
        Debug.Log("Return Menu");
    }

    public void PlaySoundFX(string Sound)
    {
        // "losetempo" uses 0.5 for the third Play argument, where every other sound uses 1.
        if (Sound == "losetempo")
        {
            AudioManager.instance.Play("losetempo", 1f, 0.5f);
        }
        else
        {
            AudioManager.instance.Play(Sound, 1f, 1f);
        }
    }

    public void CreateConfetti ()
    {
        GameObject con = Resources.Load("Prefabs/Confetti") as GameObject;

        //Position on camera
        GameObject t = Instantiate(con, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 4.8f, 0), new Quaternion()) as GameObject;
        t.transform.position = GameObject.Find("Main Camera").transform.position;
        // Assigning a Vector2 sets z to 0, so the confetti sits at z 0 above the camera position
        // found by name.
        t.transform.position = new Vector2(t.transform.position.x, t.transform.position.y + 4.8f);

    }
}
