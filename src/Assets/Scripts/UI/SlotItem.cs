/*
 * Draws one character in a slot, either the equipped skin in menus or a random skin of one rank in
 * the shop's slot machine. Sprites for every skin are cached in a static list shared by all
 * instances. LoadSprites fills that list one skin per scheduled call, and SetSkin then copies ten
 * sprites onto the body-part images. When machine is set, characterID is an index into
 * possibleWins, the skins of the machine's rank, and GetActualCharacter maps it to a skin index;
 * otherwise characterID is the skin index itself. After a win, EquipCharacter makes an unlocked
 * skin the player's skin and saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SlotItem : MonoBehaviour 
{
	public int characterID;
	private List<int> possibleWins;
	public bool nullWin;
	private bool won;
	public Text title;
	public Sprite[] rankings;
	public SlotMachine machine;
	public ParticleSystem ps;
	/// <summary>
	/// Next skin index LoadSprites will load; shared across instances along with the cache.
	/// </summary>
	static int currentSpriteLoading = 0;
	public Image head;
	public Image body;
	public Image frontArm;
	public Image frontForearm;
	public Image backArm;
	public Image backForearm;
	public Image frontLeg;
	public Image frontCalf;
	public Image backLeg;
	public Image backCalf;
	static List<Sprite[]> playerSprites;

	// Use this for initialization
	void Start()
	{
		// If in the shop, set the animation state
		if (Application.loadedLevelName == "Shop")
		{
			if (machine != null)
			{
				DisplayItem(machine.slotRank);
			}
			else if (title != null)
			{
				RefreshItem();
			}
			else
            {
				transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Slot1");
				RefreshItem();
			}
		}
		// If in the main menu, set the animation state
		else if (Application.loadedLevelName == "Main Menu")
		{
			Debug.Log(transform.parent.gameObject.name);
			if(transform.parent.gameObject.name == "Story Mode")
            {
				transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Char4");
			}
			else
            {
				transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Char1");
			}
			RefreshItem();
		}
		// else set it to game
		else
		{
			transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Char3");
			RefreshItem();
		}
		// Runs after the scene branches, so a slot inside a gift window overrides their animation
		// and refreshes a second time.
		if (transform.parent.GetComponent<GiftFoundWindow>() != null)
		{
			transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Char6");
			RefreshItem();
		}
	}
    private void OnEnable()
    {
		// Start runs once, so re-enabling a Story Mode slot replays its animation here.
		if (Application.loadedLevelName == "Main Menu" && transform.parent.gameObject.name == "Story Mode")
		{
			transform.FindChild("Character").GetComponent<Animator>().Play("Menu_Char4");
			Debug.Log("Animation set");
		}
	}

    void LoadSprites()
    {
		// Each call adds one skin and schedules the next, so loading is spread over frames. With
		// three skins, the calls add skins 0, 1 and 2, and the fourth call finds the count at
		// skinsUnlocked.Length, draws the skin and stops.
		if(playerSprites == null)
        {
			currentSpriteLoading = 0;
			playerSprites = new List<Sprite[]>();
			playerSprites.Add(Resources.LoadAll<Sprite>("Player Skins/PlayerSkin_" + currentSpriteLoading));
			currentSpriteLoading++;
			Invoke("LoadSprites", 0.5f);
		}
		else if(currentSpriteLoading < PlayerManager.skinsUnlocked.Length)
        {
			Debug.Log("Player skin loading: " + currentSpriteLoading);
			playerSprites.Add(Resources.LoadAll<Sprite>("Player Skins/PlayerSkin_" + currentSpriteLoading));
			currentSpriteLoading++;
			Invoke("LoadSprites", 0.05f);
        }
        else
        {
			Debug.Log("Player skins all loaded");
			if(PlayerManager.lastScene == "Main Menu" && Application.loadedLevelName == "Main Menu")
			{
				LevelManager.instance.transition.GetComponent<Animator>().Play("Transition_Load Done", 0, 0);
				Debug.Log("Load Done");
			}
			SetSkin();
			CancelInvoke("LoadSprites");
		}
    }

	/// <summary>
	/// Displays the item of the corresponding rank.
	/// </summary>
	public void DisplayItem(int SlotRank = 0, bool Winner = false)
	{
		if (possibleWins == null)
		{
			// The win pool is built only on the first call; later calls reuse it and ignore
			// SlotRank.
			GetPotentialWins(SlotRank);
		}
		if (!Winner)
		{
			// Random.Range with int bounds excludes the upper bound, so this always picks a valid
			// possibleWins index.
			characterID = Random.Range(0, possibleWins.Count);
		}
		else
		{
			// A rank 4 machine restricts the winner to skins not yet unlocked.
			if(machine.slotRank == 4)
				FindWinner(true);
			else
				FindWinner();
		}

		if (nullWin)
		{
			return;
		}

		title.text = PlayerManager.skinDetails[possibleWins[characterID]][(int)CharacterInfo.NAME];
		int rank = Mathf.Clamp(int.Parse(PlayerManager.skinDetails[possibleWins[characterID]][(int)CharacterInfo.RANK]), 0, 4);
		GetComponent<Image>().sprite = rankings[rank];
		// Sprites are drawn only after PlayerManager reports that its initial load is done.
		if (PlayerManager.initialLoadDone)
		{
			LoadSprites();
			SetSkin();
		}
	}

	/// <summary>
	/// Refreshes the current item.
	/// </summary>
	public void RefreshItem(bool Animate = false)
	{
		int curID = characterID;
		characterID = PlayerManager.skin;
		if(title != null)
			title.text = PlayerManager.skinDetails[characterID][(int)CharacterInfo.NAME];
		int rank = Mathf.Clamp(int.Parse(PlayerManager.skinDetails[characterID][(int)CharacterInfo.RANK]), 0, 4);
		if(GetComponent<Image>() != null)
			GetComponent<Image>().sprite = rankings[rank];
		LoadSprites();
		// If the cache is still filling, LoadSprites draws the skin when it completes.
		if(IsPlayerSpritesLoaded())
			SetSkin();
		// The select animation plays only when the equipped skin differs from the one shown
		// before.
		if (Animate && characterID != curID)
		{
			GetComponent<Animator>().Play("Slot_Select", 0, 0);
		}
	}

	void SetSkin()
	{
		// Shadows the field, because in the slot machine the field indexes possibleWins and must
		// be mapped to a skin.
		int characterID;
		if(machine != null)
        {
			characterID = GetActualCharacter();
		}
        else
        {
			characterID = this.characterID;
        }
		// Each skin's sprite set is read in a fixed order of ten parts, head first and back calf
		// last.
		head.sprite = playerSprites[characterID][0];
		head.SetNativeSize();
		body.sprite = playerSprites[characterID][1];
		body.SetNativeSize();
		frontArm.sprite = playerSprites[characterID][2];
		frontArm.SetNativeSize();
		frontForearm.sprite = playerSprites[characterID][3];
		frontForearm.SetNativeSize();
		backArm.sprite = playerSprites[characterID][4];
		backArm.SetNativeSize();
		backForearm.sprite = playerSprites[characterID][5];
		backForearm.SetNativeSize();
		frontLeg.sprite = playerSprites[characterID][6];
		frontLeg.SetNativeSize();
		frontCalf.sprite = playerSprites[characterID][7];
		frontCalf.SetNativeSize();
		backLeg.sprite = playerSprites[characterID][8];
		backLeg.SetNativeSize();
		backCalf.sprite = playerSprites[characterID][9];
		backCalf.SetNativeSize();
	}

	public void SlotWin()
	{
		switch (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[GetActualCharacter()][(int)CharacterInfo.RANK]), 0, 4))
		{
			case 0:
				// With nullWin set, GetActualCharacter returns 0, so skin 0's rank picks the case
				// and rank 0 gets a separate tint.
				if(nullWin)
					ps.startColor = new Color(1, 25 / 100f, 25 / 100f, 1);
				else
					ps.startColor = new Color(100 / 100f, 100 / 100f, 100 / 100f, 1);
				break;
			case 1:
				ps.startColor = new Color(25 / 100f, 100 / 100f, 25 / 100f, 1);
				break;
			case 2:
				ps.startColor = new Color(25 / 100f, 75 / 100f, 100 / 100f, 1);
				break;
			case 3:
				ps.startColor = new Color(50 / 100f, 0 / 100f, 75 / 100f, 1);
				break;
			case 4:
				ps.startColor = new Color(100 / 100f, 100 / 100f, 50 / 100f, 1);
				break;
			default:
				break;
		}
		ps.Clear();
		ps.Play();
		won = true;
	}

	void GetPotentialWins(int Rank = 0)
	{
		possibleWins = new List<int>();
		for (int i = 0; i < PlayerManager.skinDetails.Count; i++)
		{
			// Raw ranks above 4 are excluded, while negative ranks clamp to 0 and join the rank 0
			// pool.
			if (int.Parse(PlayerManager.skinDetails[i][(int)CharacterInfo.RANK]) > 4)
				continue;
			if (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[i][(int)CharacterInfo.RANK]), 0, 4) == Rank)
			{
				possibleWins.Add(i);
			}
		}
	}

	void FindWinner(bool NewCharacter = false)
	{
		if (NewCharacter)
		{
			for (int i = 0; i < possibleWins.Count; i++)
			{
				if (PlayerManager.skinsUnlocked[possibleWins[i]])
				{
					possibleWins.RemoveAt(i);
					// Steps back so the element shifted into slot i is checked too; for [2, 5, 7]
					// with 2 and 5 unlocked, this leaves [7].
					i--;
				}
			}
		}

		if (possibleWins.Count > 0)
		{
			characterID = Random.Range(0, possibleWins.Count);
		}
		else
		{
			// With no candidates left, the slot shows an empty result instead of a character.
			NullWin();
		}
	}

	void NullWin()
	{
		nullWin = true;
		title.gameObject.SetActive(false);
		transform.FindChild("Character").gameObject.SetActive(false);
		// Uses rankings[5], beyond the 0..4 rank range, so rankings needs at least six entries.
		GetComponent<Image>().sprite = rankings[5];
	}

	public int GetActualCharacter()
    {
		if (nullWin)
			return 0;
		return possibleWins[characterID];
    }

	public void EquipCharacter()
    {
		// Acts only on an unlocked skin that is not already equipped, so repeated taps do nothing.
		if (PlayerManager.skinsUnlocked[GetActualCharacter()] && PlayerManager.skin != GetActualCharacter())
		{
			PlayerManager.skin = GetActualCharacter();
			AudioManager.instance.Play("New Character", 0.75f);
			GameObject.Find("Character Slot").GetComponent<SlotItem>().RefreshItem(true);

			if (won)
            {
				GetComponent<Animator>().Play("Slot_Win_Select");
			}
            else
            {
				GetComponent<Animator>().Play("Slot_Select");
			}
			// Redraws the machine's own display slot so it shows the newly equipped skin.
			machine.transform.GetChild(0).Find("Slot Item").GetComponent<SlotItem>().RefreshItem();
			machine.particles.SetActive(true);
			machine.particles.GetComponent<ParticleSystem>().Clear();
			machine.particles.GetComponent<ParticleSystem>().Play();
			if (machine.tappingTutorial.activeInHierarchy)
			{
				machine.tappingTutorial.GetComponent<Animator>().Play("Small_Help_Window_Exit");
			}
			// Marks the unlock help message as seen before saving, so the flag is stored with the
			// save.
			PlayerManager.helpSeen[(int)HelpMessageEvent.UNLOCK] = 1;
			PlayerManager.SaveGame();
		}
    }

	public static bool IsPlayerSpritesLoaded()
    {
		// True only once the cache holds a sprite set for every skin in skinsUnlocked.
		if (playerSprites == null)
			return false;
		if (playerSprites.Count < PlayerManager.skinsUnlocked.Length)
			return false;
		return true;
    }
}
