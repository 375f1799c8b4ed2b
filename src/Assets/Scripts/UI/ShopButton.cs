/*
 * Renders one skin button in a character grid and lets the player equip that skin. All buttons
 * share two static fields: the selection circle, which is found by name on the first Start, and
 * the currently selected button. Start reads unlock state, rank and equipped skin from
 * PlayerManager to tint the button and set its sprite, and for the equipped skin it places and
 * tints the circle. ButtonPressed runs SelectSkin, which moves the selection from the previous
 * button to this one, then refreshes the slot display and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour 
{
	public int skin;
	public bool unlocked;
	public bool selected;
	public Image head;
	public Sprite unlockedSprite;
	public Sprite lockedSprite;
	/// <summary>
	/// Shared by every ShopButton; Start fills it once with the object named "Character Selected".
	/// </summary>
	public static GameObject selectedCircle;
	/// <summary>
	/// The button whose skin is equipped; SelectSkin clears its selected flag before taking its
	/// place.
	/// </summary>
	public static ShopButton selectedButton;

	// Use this for initialization
	void Start () 
	{
		// If the circle selector is not set, find it
		if (selectedCircle == null)
		{
			selectedCircle = GameObject.Find("Character Selected");
		}
		// If the item is unlocked
		if (PlayerManager.skinsUnlocked[skin])
		{
			// Only ever set to true here, so calling Refresh cannot relock a button.
			unlocked = true;
		}
		// If this skin is the player's skin
		if (PlayerManager.skin == skin)
		{
			// Select this skin
			selected = true;
			selectedButton = this;
			// The circle snaps to the button's world position, then its anchored y is raised by
			// 0.5.
			selectedCircle.transform.position = transform.position;
			selectedCircle.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                selectedCircle.GetComponent<RectTransform>().anchoredPosition.x, 
                selectedCircle.GetComponent<RectTransform>().anchoredPosition.y + 0.5f);

			// Swap the color of the circle selector
			switch (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[skin][(int)CharacterInfo.RANK]), 0, 4))
			{
				// Based on rank
				case 0:
					selectedCircle.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
					break;
				case 1:
					selectedCircle.GetComponent<Image>().color = new Color(10/100f, 75/100f, 25/100f, 1);
					break;
				case 2:
					selectedCircle.GetComponent<Image>().color = new Color(0/100f, 40/100f, 70/100f, 1);
					break;
				case 3:
					selectedCircle.GetComponent<Image>().color = new Color(20/100f, 15/100f, 40/100f, 1);
					break;
				case 4:
					selectedCircle.GetComponent<Image>().color = new Color(77/100f, 65/100f, 15/100f, 1);
					break;
				default:
					break;
			}
		}
		// If the skin has been unlocked
		if (unlocked)
		{
			// Set the color to unlocked
			switch (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[skin][(int)CharacterInfo.RANK]), 0, 4))
			{
				// The rank string is parsed with int.Parse, which throws on non-numeric text, and
				// clamped to 0..4, so a rank of 7 tints like rank 4 and a rank of -1 like rank 0.
				case 0:
					GetComponent<Image>().color = new Color(85/100f, 85/100f, 85/100f, 1);
					break;
				case 1:
					GetComponent<Image>().color = new Color(30 / 100f, 95 / 100f, 45 / 100f, 1);
					break;
				case 2:
					GetComponent<Image>().color = new Color(0 / 100f, 60 / 100f, 90 / 100f, 1);
					break;
				case 3:
					GetComponent<Image>().color = new Color(40/100f, 35/100f, 60/100f, 1);
					break;
				case 4:
					GetComponent<Image>().color = new Color(97/100f, 85/100f, 35/100f, 1);
					break;
				default:
					break;
			}
			head.gameObject.SetActive(true);
			GetComponent<Image>().sprite = unlockedSprite;
		}
		// If the skin is locked
		else
		{
			head.gameObject.SetActive(false);
			GetComponent<Image>().sprite = lockedSprite;
			// Only the locked sprite is resized to its native size; the unlocked sprite keeps the
			// button's current size.
			GetComponent<Image>().SetNativeSize();
		}

		// Setting the head sprite
		Sprite[] playerSprites = Resources.LoadAll<Sprite>("Player Skins/PlayerSkin_" + skin);
		// Uses the first sprite of the skin's resource folder, e.g. skin 3 loads Player
		// Skins/PlayerSkin_3, so that folder needs at least one sprite.
		head.GetComponent<Image>().sprite = playerSprites[0];
		head.GetComponent<Image>().SetNativeSize();
	}
	
	public void ButtonPressed()
	{
		if (unlocked)
		{
			SelectSkin();
			// The slot item showing the equipped character is found by name and redrawn with its
			// change animation.
			GameObject.Find("Character Slot").GetComponent<SlotItem>().RefreshItem(true);
			AudioManager.instance.Play("New Character", 0.75f);
			PlayerManager.SaveGame();
		}
	}

	public void SelectSkin()
    {
		selectedButton.selected = false;
		// The new skin is stored before RefreshSelectedCircle runs so that its visibility check
		// reads the new skin's rank.
		PlayerManager.skin = skin;
		RefreshSelectedCircle();

		selected = true;
		selectedButton = this;

		selectedCircle.transform.position = transform.position;
		selectedCircle.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                selectedCircle.GetComponent<RectTransform>().anchoredPosition.x,
                selectedCircle.GetComponent<RectTransform>().anchoredPosition.y + 0.5f);
		switch (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[skin][(int)CharacterInfo.RANK]), 0, 4))
		{
			case 0:
				selectedCircle.GetComponent<Image>().color = new Color(65 / 100f, 65 / 100f, 65 / 100f, 1);
				break;
			case 1:
				selectedCircle.GetComponent<Image>().color = new Color(10 / 100f, 75 / 100f, 25 / 100f, 1);
				break;
			case 2:
				selectedCircle.GetComponent<Image>().color = new Color(0 / 100f, 40 / 100f, 70 / 100f, 1);
				break;
			case 3:
				selectedCircle.GetComponent<Image>().color = new Color(20 / 100f, 15 / 100f, 40 / 100f, 1);
				break;
			case 4:
				selectedCircle.GetComponent<Image>().color = new Color(77 / 100f, 65 / 100f, 15 / 100f, 1);
				break;
			default:
				break;
		}
	}

	public void Refresh()
    {
		// Reruns all of Start, re-reading unlock and equipped state and reloading the head sprite.
		Start();
	}

	public static void RefreshSelectedCircle()
    {
		// Shows the shared circle only when the equipped skin's clamped rank equals
		// CharacterButton.characterSelected, and hides it otherwise.
		if (Mathf.Clamp(int.Parse(PlayerManager.skinDetails[PlayerManager.skin][(int)CharacterInfo.RANK]), 0, 4) == CharacterButton.characterSelected)
		{
			selectedCircle.SetActive(true);
		}
        else
        {
			selectedCircle.SetActive(false);
		}
    }
}
