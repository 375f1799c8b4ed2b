/*
 * Runs the end-of-stage summary window. Start lays out the window: it swaps a "Stage" or "Act"
 * title text for a sprite, adds a no-deaths multiplier under Star3 during play, sizes the ticks
 * and the coin icon, and sets one font. Reenabled runs Start again and then adds the marathon
 * wording. Update then runs a frame-by-frame sequence. Once the window's own animation ends, each
 * star flagged in unlocksPending plays its unlock animation in turn, and PlayStarSound adds sound
 * and glows for it. The buttons animate in only after every star is done and the no-deaths check
 * has reported back.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageWindow : MonoBehaviour {

    public GameObject title;

    public Image[] skulls;
    public Color[] skullColours;
    public Text[] goals;
    public GameObject[] checks;

    public Text deaths;
    public Text coins;

    /// <summary>
    /// Loaded in Start and reused by Reenabled for the title, which skips the font change while
    /// this is still null.
    /// </summary>
    private Font newFont;

    /// <summary>
    /// Reassigned on every Start call, so it points at whichever window ran Start last.
    /// </summary>
    public static StageWindow instance;

    /// <summary>
    /// Makes sure CheckMultiplierWin is scheduled only once per window.
    /// </summary>
    private bool noDeathRewardStarted;
    /// <summary>
    /// Update will not show the buttons until this is true, and nothing in this class sets it, so
    /// another component has to.
    /// </summary>
    public bool noDeathRewardDone;
    
    // Use this for initialization
    void Start() {

        instance = this;

        // Falls back to the child named "Name" when no title was assigned in the inspector.
        if (!title) {
            title = transform.FindChild("Name").gameObject;
        }

        if (LevelManager.marathonMode) {
            title.GetComponent<Text>().text = "Marathon";
        } else {
            // act is true for titles starting with "Stage" and false for titles starting with
            // "Act". Any other text, or a title with no Text component, makes Start return here
            // and skip every later step. This also happens on a second run after the Text has
            // already been replaced.
            bool act = true; 

            if (!title.GetComponent<Text>()) {
                return;
            }

            if (title.GetComponent<Text>().text.Substring(0, 3) == "Act") {
                act = false;
            } else if (title.GetComponent<Text>().text.Substring(0, 5) != "Stage") {
                return;
            }

            if (!LevelManager.marathonMode) {
                // DestroyImmediate is used because a GameObject cannot hold two UI graphics.
                // Destroy would only remove the Text at the end of the frame, and the
                // AddComponent<Image> on the next line would then fail.
                DestroyImmediate(title.GetComponent<Text>());
                title.AddComponent<Image>();

                Sprite newSprite;

                // A "Stage" title loads the "sc" sprite and an "Act" title loads the "ac" sprite,
                // and the image then takes the sprite's own pixel size.
                if (act) {
                    newSprite = Resources.Load<Sprite>("sc");
                } else {
                    newSprite = Resources.Load<Sprite>("ac");
                }

                title.GetComponent<Image>().sprite = newSprite;
                title.GetComponent<Image>().SetNativeSize();
            }
        }

		// GameObject.Find searches the whole scene for Star3, not just this window. The child-name
		// check means repeated Start calls add at most one multiplier. On the menu no multiplier
		// is added.
		if (!LevelManager.instance.onMenu && !GameObject.Find("Star3").transform.FindChild("No deaths multiplier")) {

            // The window is moved to anchored position (0, 10) only when the multiplier is added.
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 10f);

            GameObject NoDeaths = Resources.Load("Prefabs/No deaths multiplier") as GameObject;

            GameObject multiplier = Instantiate(NoDeaths);
            multiplier.gameObject.name = "No deaths multiplier";
            multiplier.transform.SetParent(GameObject.Find("Star3").transform, false);
            multiplier.GetComponent<RectTransform>().anchoredPosition = new Vector2(260f, 0f);
		}

        GetComponent<Image>().SetNativeSize();

        // Each tick is switched on briefly so it can be sized to its sprite, then left hidden.
        for (int i = 0; i < checks.Length; i++) {
            checks[i].SetActive(true);
            checks[i].GetComponent<Image>().SetNativeSize();
            checks[i].SetActive(false);
        }

        if (!LevelManager.instance.onMenu) {
            // The coin icon copies its sprite from Canvas/Coins/Icon so it matches the coin
            // counter, then is shown at 0.75 scale.
            transform.FindChild("Coin Icon").GetComponent<Image>().sprite = GameObject.Find("Canvas").transform.FindChild("Coins").transform.FindChild("Icon").GetComponent<Image>().sprite;
            transform.FindChild("Coin Icon").GetComponent<Image>().SetNativeSize();

            transform.FindChild("Coin Icon").GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 0.75f);
        }

        newFont = Resources.Load("Skater3") as Font;
        
        // The same font goes on the "How to" text and on all three star goal texts.
        transform.FindChild("How to").GetComponent<Text>().font = newFont;

        transform.FindChild("Star1").FindChild("Goal").GetComponent<Text>().font = newFont;
        transform.FindChild("Star2").FindChild("Goal").GetComponent<Text>().font = newFont;
        transform.FindChild("Star3").FindChild("Goal").GetComponent<Text>().font = newFont;
    }

    /// <summary>
    /// Reruns the whole Start layout first. On the menu it stops there; in play it continues with
    /// the marathon result wording.
    /// </summary>
    public void Reenabled() {
        Start();

        if (LevelManager.instance.onMenu)
            return;

        if (!title) {
            title = transform.FindChild("Name").gameObject;
        }
        
        Debug.Log(title, title);

        Debug.Log(LevelManager.marathonMode);

        if (LevelManager.marathonMode) {

            // playerDead chooses between "Marathon Failed" and "Marathon Complete".
            if (LevelManager.instance.playerDead) {
                Debug.Log("Re-enabled failed");
                title.GetComponent<Text>().text = "Marathon Failed";
            } else {
                title.GetComponent<Text>().text = "Marathon Complete";
            }

            // A marathon has no star goals, so the star rows, instructions, locked-star display
            // and ticks are all hidden.
            transform.FindChild("Star1").gameObject.SetActive(false);
            transform.FindChild("Star2").gameObject.SetActive(false);
            transform.FindChild("Star3").gameObject.SetActive(false);

            transform.FindChild("How to").gameObject.SetActive(false);

            transform.FindChild("Locked Stars").gameObject.SetActive(false);

            transform.FindChild("Ticks").gameObject.SetActive(false);
        }

        // This only applies while the title still has a Text component. In a normal stage Start
        // has already replaced it with an Image, so this step is skipped there.
        if (newFont != null && title.GetComponent<Text>()) {
            title.GetComponent<Text>().font = newFont;
            title.GetComponent<Text>().fontSize = 36;
        }
    }

    /// <summary>
    /// Every skull is first reset to skullColours[5], then the first Difficulty skulls get the
    /// colour at their own index. For example, Difficulty 2 colours skull 0 with skullColours[0]
    /// and skull 1 with skullColours[1], and the rest keep colour 5. Difficulty must not exceed
    /// skulls.Length, and skullColours needs at least six entries.
    /// </summary>
    public void SetDifficulty(int Difficulty) {
        for (int i = 0; i < skulls.Length; i++) {
            skulls[i].color = skullColours[5];
        }

        for (int i = 0; i < Difficulty; i++) {
            skulls[i].color = skullColours[i];
        }
    }

    /// <summary>
    /// Update does all of its star and button sequencing only while this is true.
    /// </summary>
    public bool onStage = true;

    /// <summary>
    /// Index i stands for Star(i+1). These flags are set from outside this class, and Update clears
    /// each one once its star's unlock animation has finished.
    /// </summary>
    public bool[] unlocksPending = new bool[3];

    /// <summary>
    /// Marks that a star's unlock animation has started, so the next frames wait for it to end
    /// instead of starting it again.
    /// </summary>
    public bool[] unlocksPlaying = new bool[3];

    // Update is called once per frame
    private void Update() {

        if (onStage) {

            // Because of the else-if chain, only one star is handled per frame, in order. Star1
            // waits for the window animation to finish. Star2 and Star3 start as soon as the star
            // before them has cleared both of its flags.
            if (unlocksPending[0]) {
                if (!unlocksPlaying[0]) {
                    if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                        transform.FindChild("Star1").GetComponent<Animator>().Play("Star_Unlock", 0, 0);
                        unlocksPlaying[0] = true;

                        // The sound and glows come 0.3 s later. targetStar and targetTick are set
                        // in this same frame, so PlayStarSound uses this star's positions.
                        Invoke("PlayStarSound", 0.3f);

                        targetStar = transform.FindChild("Star1").FindChild("Star");
                        targetTick = checks[0].transform;
                    }
                } else {
                    if (transform.FindChild("Star1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                        // Clearing both flags lets the next pending star's branch run on the next
                        // frame.
                        unlocksPlaying[0] = unlocksPending[0] = false;
                    }
                }
            } else if (unlocksPending[1] && !unlocksPlaying[0]) {
                if (!unlocksPlaying[1]) {
                    transform.FindChild("Star2").GetComponent<Animator>().Play("Star_Unlock", 0, 0);
                    unlocksPlaying[1] = true;

                    Invoke("PlayStarSound", 0.3f);

                    targetStar = transform.FindChild("Star2").FindChild("Star");
                    targetTick = checks[1].transform;
                } else {
                    if (transform.FindChild("Star2").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                        unlocksPlaying[1] = unlocksPending[1] = false;
                    }
                }
            } else if (unlocksPending[2] && !unlocksPlaying[1] && !unlocksPlaying[0]) {
                if (!unlocksPlaying[2]) {
                    transform.FindChild("Star3").GetComponent<Animator>().Play("Star_Unlock", 0, 0);
                    unlocksPlaying[2] = true;

                    Invoke("PlayStarSound", 0.3f);
                    
                    targetStar = transform.FindChild("Star3").FindChild("Star");
                    targetTick = checks[2].transform;
                } else {
                    if (transform.FindChild("Star3").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                        unlocksPlaying[2] = unlocksPending[2] = false;
                    }
                }
            }
        }

        // The buttons appear only once. This needs the window animation to be finished, no star
        // still pending, and noDeathRewardDone set.
        if (!buttonsOn) {
            if (onStage) {
                if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {

                    if (!unlocksPending[0] && !unlocksPending[1] && !unlocksPending[2]) {

                        if (!noDeathRewardStarted) {
                            // Scheduled 0.05 s ahead, and only once, thanks to
                            // noDeathRewardStarted.
                            Invoke("CheckMultiplierWin", 0.05f);
                            noDeathRewardStarted = true;
                        }

                        if (noDeathRewardDone) {
                            if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {

                                // buttonsOn is set right away, so this block never runs again for
                                // this window.
                                GetComponent<Animator>().Play("Stage Summary Buttons", 0, 0);
                                buttonsOn = true;

                                // Each button is resized only if this window has it, so the same
                                // script works with any mix of the three buttons.
                                if (transform.FindChild("Play Button") != null) {
                                    transform.FindChild("Play Button").GetComponent<Image>().SetNativeSize();
                                }

                                if (transform.FindChild("Retry Button") != null) {
                                    transform.FindChild("Retry Button").GetComponent<Image>().SetNativeSize();
                                }

                                if (transform.FindChild("Menu Button") != null) {
                                    transform.FindChild("Menu Button").GetComponent<Image>().SetNativeSize();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// A level named "Stage" plus a number uses that number as the row in
    /// PlayerManager.levelStarReqs and compares deaths with entry [2]. For example, "Stage7" gives
    /// LevelID 7, and the check passes when deaths is at most levelStarReqs[7][2]. Any other level
    /// passes only when progress has reached 100.
    /// </summary>
    private void CheckMultiplierWin() {

        string LevelName = Application.loadedLevelName;

        if (LevelName.Substring(0, 5) == "Stage") {
            int LevelID = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));

            if (LevelManager.instance.deaths <= PlayerManager.levelStarReqs[LevelID][2]) {
                NoDeathsMultiplier.instance.Success();
            } else {
                NoDeathsMultiplier.instance.Failure();
            }
        } else {
            if (LevelManager.instance.progress >= 100f) {
                NoDeathsMultiplier.instance.Success();
            } else {
                NoDeathsMultiplier.instance.Failure();
            }
        }
    }

    private Transform targetStar;
    private Transform targetTick;

    /// <summary>
    /// Rises by 0.1 for each star played: 1.0, then 1.1, then 1.2.
    /// </summary>
    private float soundPitch = 1;

    private bool buttonsOn;

    /// <summary>
    /// Plays the star sound at the current pitch, then places a glow behind the star and a glow
    /// behind its tick, and replays the window's star animation.
    /// </summary>
    private void PlayStarSound() {
        AudioManager.instance.Play("win", 1f, soundPitch, false, false, false);

        // SecondStarSound runs after the pitch below has been raised, so the second sound is
        // always 0.1 higher than the first.
        Invoke("SecondStarSound", 0.25f);

        soundPitch = soundPitch + 0.1f;

        GameObject glowObj = Resources.Load("Prefabs/Glow") as GameObject;

        GameObject glow = Instantiate(glowObj, transform) as GameObject;
        // Moving the glow to first sibling draws it behind the window's other children.
        glow.GetComponent<RectTransform>().SetAsFirstSibling();

        glow.transform.position = targetStar.transform.position;

        Color col = glow.GetComponent<Image>().color;
        // Glow alpha is cut to 90%, then halved for the listed levels, then halved again for the
        // later subset. For example, an alpha of 1 becomes 0.9, then 0.45, then 0.225.
        col.a = col.a * 0.9f;

        string levelName = Application.loadedLevelName;
        if (levelName == "Bonus Stage I" || levelName == "Stage12" || levelName == "Stage13" || levelName == "Stage14" || levelName == "Stage15" || levelName == "Stage16" || levelName == "Stage17" || levelName == "Stage18" || levelName == "Stage19" || levelName == "Stage20" ||
            levelName == "Stage21" || levelName == "Stage22" || levelName == "Stage23" || levelName == "Stage32" || levelName == "Stage33" || levelName == "Stage34" || levelName == "Stage35") {
            col.a = col.a * 0.5f;

            if (levelName == "Stage20" || levelName == "Stage21" || levelName == "Stage22" || levelName == "Stage23" || levelName == "Stage32" || levelName == "Stage33" || levelName == "Stage34" || levelName == "Stage35") {
                col.a = col.a * 0.5f;
            }
        }
        glow.GetComponent<Image>().color = col;

        GameObject glowObj2 = Resources.Load("Prefabs/Tick Glow") as GameObject;

        GameObject glow2 = Instantiate(glowObj2, transform) as GameObject;
        glow2.GetComponent<RectTransform>().SetAsFirstSibling();

        glow2.transform.position = targetTick.transform.position;

        // Restarting this animation resets the window animator's normalizedTime, so Update's
        // button step waits for it to finish.
        GetComponent<Animator>().Play("Stage Summary Star", 0, 0);
    }
    
    private void SecondStarSound() {
        AudioManager.instance.Play("win2", 0.25f, soundPitch, false, false, false);
    }
}
