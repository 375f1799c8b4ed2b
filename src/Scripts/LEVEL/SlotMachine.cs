/*
 * Runs one reel of a UI slot machine that spins three items, slows to a stop and unlocks the
 * character shown on the winning item. Start builds the reel and registers the machine in the
 * shared allSlots list. Update then scrolls the items upward each frame and wraps them past the
 * top, picks a winner once the reel is slow enough, and snaps that winner to y = 0. Picking the
 * winner unlocks its skin, bumps quests and saves, and the stop plays win or lose feedback. The
 * shared canvas animation and music are driven only by the machine last in allSlots. Reset needs a
 * picked winner before the reel can spin again, and DestroyThis keeps allSlots in step with the
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachine : MonoBehaviour {

    /// <summary>
    /// Every started machine adds itself here and DestroyThis removes it; the last entry is the one
    /// that drives the shared canvas animation and music when it stops.
    /// </summary>
    public static List<GameObject> allSlots = new List<GameObject>();

    public int slotRank;
    float currentDelay;
    bool winnerReady;
    /// <summary>
    /// True when the winning character was still locked before this spin; it chooses between the
    /// win and lose feedback at the stop.
    /// </summary>
    bool newPlayer;
    public static bool slotMachineActive = false;

    /// <summary>
    /// Speeds are anchored-position units per frame, not per second, since Update adds them without
    /// Time.deltaTime. Start overwrites currentSpeed with startingSpeed, so a spin begins at 45.
    /// </summary>
    private float startingSpeed = 45, currentSpeed = 60, deacceleration = 0.985f;

    /// <summary>
    /// Set to the item that wraps first after winnerReady; null means no winner has been picked
    /// yet, and Reset requires it to be set.
    /// </summary>
    GameObject winnerItem;
    public GameObject itemPrefab;
    public Sprite[] uncommonPieces, rarePieces, ultraRarePieces, legendaryPieces;
    public List<GameObject> items;
    public float delay = 2;
    List<int> possibleWins = new List<int>();
    public GameObject confetti, particles, tappingTutorial;

    /// <summary>
    /// Builds three items spaced 120 apart at y = -120, 0 and 120 under the Items child, so with
    /// the 360 wrap in Update they cover one full cycle.
    /// </summary>
    void Start() {
        allSlots.Add(gameObject);
        currentSpeed = startingSpeed;
        for (int i = 0; i < 3; i++) {
            GameObject item = Instantiate(itemPrefab, GetComponent<RectTransform>().position, new Quaternion());
            item.GetComponent<RectTransform>().SetParent(transform.FindChild("Items"), false);
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120 + 120*i);
            items.Add(item);
            item.GetComponent<SlotItem>().machine = this;
            items[i].GetComponent<SlotItem>().DisplayItem(slotRank, false);

        }
        // Ranks 1 to 4 swap in the matching back and top sprites; rank 0 or any other value keeps
        // the prefab's sprites.
        switch (slotRank) {
            case 1:
                transform.FindChild("Back").GetComponent<Image>().sprite = uncommonPieces[0];
                transform.FindChild("Top").GetComponent<Image>().sprite = uncommonPieces[1];
                break;
            case 2:
                transform.FindChild("Back").GetComponent<Image>().sprite = rarePieces[0];
                transform.FindChild("Top").GetComponent<Image>().sprite = rarePieces[1];
                break;
            case 3:
                transform.FindChild("Back").GetComponent<Image>().sprite = ultraRarePieces[0];
                transform.FindChild("Top").GetComponent<Image>().sprite = ultraRarePieces[1];
                break;
            case 4:
                transform.FindChild("Back").GetComponent<Image>().sprite = legendaryPieces[0];
                transform.FindChild("Top").GetComponent<Image>().sprite = legendaryPieces[1];
                break;
        }
        // Tints the player character image with the colour of the slotRank-th Character Buttons
        // entry, so that object must exist when Start runs.
        transform.Find("Player Character").GetChild(0).GetComponent<Image>().color = GameObject.Find("Character Buttons").transform.GetChild(slotRank).GetChild(4).GetComponent<Image>().color;
        slotMachineActive = true;
    }

    void Update () {
        // Slowing starts only once delay seconds have passed since Start or Reset. After that,
        // speed falls by 0.985 per frame, or by 0.985 squared once it is at or below 6. From 45 it
        // takes about 133 frames to reach 6 and about 36 more to reach 2. At 2 or below it stops
        // decaying, so the reel keeps creeping until the winner lands.
        currentDelay += Time.deltaTime;
        if (currentDelay > delay) {
            if (currentSpeed <= 2) {
                winnerReady = true;
            } else {
                currentSpeed *= deacceleration;
                if (currentSpeed <= 6) {
                    currentSpeed *= deacceleration;
                }
            }
        }

        for (int i = 0; i < items.Count; i++) {

            // prePos lets the stop check below fire only on the frame the winner crosses y = 0
            // from below.
            float prePos = items[i].GetComponent<RectTransform>().anchoredPosition.y;
            items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, items[i].GetComponent<RectTransform>().anchoredPosition.y + currentSpeed);

            // After the snap the winner sits at exactly 0 and speed is 0, so this check cannot
            // fire again on later frames.
            if (items[i].GetComponent<RectTransform>().anchoredPosition.y > 0 && items[i] == winnerItem && prePos <= 0) {
                currentSpeed = 0;
                float lastPos = items[i].GetComponent<RectTransform>().anchoredPosition.y;
                for (int x = 0; x < items.Count; x++) {
                    // Shifts every item by the overshoot and keeps the 120 spacing; e.g. a winner
                    // moving from -1.2 to 0.8 gives lastPos 0.8 and ends at 0.
                    items[x].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, items[x].GetComponent<RectTransform>().anchoredPosition.y - lastPos);
                }
                // Reparenting out of Items lets the winner play its win animation apart from the
                // rest of the reel.
                winnerItem.GetComponent<RectTransform>().SetParent(transform, false);
                winnerItem.GetComponent<Animator>().Play("Slot_Item_Win");
                // Only the machine last in allSlots plays the canvas animation, music and jackpot
                // or shutdown feedback, so with several machines these run when the last-added one
                // stops.
                if (allSlots[allSlots.Count- 1] == gameObject) {
                    if (slotRank == 0)
                        GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Bronze_Win");
                    else if (slotRank == 1)
                        GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Silver_Win");
                    else if (slotRank == 2)
                        GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Gold_Win");
                    else if (slotRank == 3)
                        GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Ultra_Win");
                    else if (slotRank == 4)
                        GameObject.Find("Canvas").GetComponent<Animator>().Play("Slot_Machine_Legend_Win");
                    AudioManager.instance.Play("menu loop", 1, 1, true, false, true);
                    if (newPlayer) {
                        AudioManager.instance.Play("jackpot", 0.75f, 1, false, false, false);
                        GetComponent<Animator>().Play("Slot_Win");
                        CreateConfetti();
                        transform.Find("Player Character").Find("Slot Item").GetChild(0).GetComponent<Animator>().Play("Menu_SlotWin");
                    }
                    else {
                        AudioManager.instance.Play("shutdown", 0.75f, 1, false, false, false);
                        transform.Find("Player Character").Find("Slot Item").GetChild(0).GetComponent<Animator>().Play("Menu_SlotLose");
                    }
                }
                
                transform.Find("Player Character").Find("Slot Item").GetChild(0).GetComponent<Animator>().SetBool("StartingOver", false);
                // Shows the tapping tutorial after 0.75 s while the UNLOCK help entry is still 0.
                if (PlayerManager.helpSeen[(int)HelpMessageEvent.UNLOCK] == 0) {
                    Invoke("ShowTutorial", 0.75f);
                }
                if (newPlayer)
                    AudioManager.instance.Play("win", 1, 1, false, false, false);
                else
                    AudioManager.instance.Play("losetempo", 0.25f, 0.5f, false, false, false);
                PlayerManager.SaveGame();
                // Returning skips the remaining items for this frame, so no wrap or tick follows
                // the stop.
                return;
            }

            // An item past 180 drops by 360 to the bottom, e.g. 181 becomes -179, and each wrap
            // ticks the ticker.
            if (items[i].GetComponent<RectTransform>().anchoredPosition.y > 180) {
                AudioManager.instance.Play("tick", 1, Random.Range(0.9f, 1.1f), false, false, false);
                transform.FindChild("Ticker").GetComponent<Animator>().Play("Ticker_Flick", 0, 0);
                // Ticker animation speed follows reel speed: 1 at the starting 45, 0.5 at 22.5,
                // and floored at 0.25 below 11.25.
                transform.FindChild("Ticker").GetComponent<Animator>().speed = Mathf.Clamp(currentSpeed / startingSpeed, 0.25f, 1);
                items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, items[i].GetComponent<RectTransform>().anchoredPosition.y - 360);
                // The first item to wrap after winnerReady becomes the winner, so it starts near
                // -180 and climbs to 0 at the final slow speed.
                if (winnerReady && winnerItem == null) {
                    winnerItem = items[i];
                }
                items[i].GetComponent<SlotItem>().DisplayItem(slotRank, winnerItem == items[i]);
                if (winnerItem == items[i]) {
                    // newPlayer records whether the skin was locked before the next line unlocks
                    // it; an already owned skin counts as a lose.
                    if (!PlayerManager.skinsUnlocked[items[i].GetComponent<SlotItem>().GetActualCharacter()]) {
                        newPlayer = true;
                    } else {
                        newPlayer = false;
                    }
                    PlayerManager.skinsUnlocked[items[i].GetComponent<SlotItem>().GetActualCharacter()] = true;
                    if (newPlayer) {
                        PlayerManager.IncreaseQuest(2, 1);
                        // Rank comes from the skin's detail string, so int.Parse throws if that
                        // string is not numeric. Ranks stack: a new rank 4 character bumps quests
                        // 2, 13, 14 and 15 by one each.
                        int rank = int.Parse(PlayerManager.skinDetails[items[i].GetComponent<SlotItem>().GetActualCharacter()][(int)CharacterInfo.RANK]);
                        if (rank >= 2) {
                            PlayerManager.IncreaseQuest(13,1);
                        }
                        if (rank >= 3) {
                            PlayerManager.IncreaseQuest(14, 1);
                        }
                        if (rank >= 4) {
                            PlayerManager.IncreaseQuest(15, 1);
                        }
                    }
                    LevelManager.instance.UpdateCurrencyGUI();
                    PlayerManager.SaveGame();
                }
            }
        }
    }

    /// <summary>
    /// Checks items in list order; the first item flagged nullWin ends the search with false even
    /// if a later item shows ID.
    /// </summary>
    public bool CharacterInUse (int ID) {
        for (int i = 0; i < items.Count; i++) {
            if (items[i].GetComponent<SlotItem>().nullWin)
                return false;
            if (items[i].GetComponent<SlotItem>().GetActualCharacter() == ID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Called by name through Invoke. SetAsLastSibling draws the window above its siblings, and the
    /// window takes the same tint as the player character in Start.
    /// </summary>
    void ShowTutorial() {
        tappingTutorial.SetActive(true);
        tappingTutorial.GetComponent<RectTransform>().SetAsLastSibling();
        tappingTutorial.transform.GetChild(0).GetComponent<Image>().color = GameObject.Find("Character Buttons").transform.GetChild(slotRank).GetChild(4).GetComponent<Image>().color;
    }

    /// <summary>
    /// Requires winnerItem to be set, so it only works after a winner is picked. Clearing
    /// winnerReady, winnerItem and currentDelay restarts the wait-then-slow cycle at full speed,
    /// and Slot_Enter is jumped to its end.
    /// </summary>
    public void Reset(float delay = 0) {
        winnerItem.GetComponent<RectTransform>().SetParent(transform.FindChild("Items"), false);
        winnerItem.GetComponent<Animator>().Play("Slot_Item_Idle");
        currentSpeed = startingSpeed;
        winnerReady = false;
        winnerItem = null;
        currentDelay = 0;
        GetComponent<Animator>().Play("Slot_Enter", 0, 1);
        transform.Find("Player Character").Find("Slot Item").GetChild(0).GetComponent<Animator>().SetBool("StartingOver", true);
        if (tappingTutorial.activeInHierarchy) {
            tappingTutorial.GetComponent<Animator>().Play("Small_Help_Window_Exit");
        }
    }

    public void DestroyThis () {
        // Removing from allSlots first keeps the last-entry check in Update pointing at a live
        // machine.
        allSlots.Remove(gameObject);
        Destroy(gameObject);
    }

    public void CreateConfetti() {
        // The local particles hides the field of the same name. The spawn point is then reset from
        // the Main Camera object and moved 4.8 units higher; assigning a Vector2 sets z to 0.
        GameObject particles = Instantiate(confetti, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y) + new Vector3(0, 4.8f), new Quaternion());
        particles.transform.position = GameObject.Find("Main Camera").transform.position;
        particles.transform.position = new Vector2(particles.transform.position.x, particles.transform.position.y + 4.8f);
    }
}
