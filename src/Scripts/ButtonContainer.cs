/*
 * Builds a grid of shop buttons for one rarity. Start first collects the matching skin indices
 * from PlayerManager.skinDetails, then instantiates one buttonPrefab per index under this
 * transform. Each ShopButton is kept in allButtons so RefreshCharacters can update them later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonContainer : MonoBehaviour
{
	public int rarity;
	public GameObject buttonPrefab;

	private List<int> characters = new List<int>();
	public List<ShopButton> allButtons = new List<ShopButton>();

	// Use this for initialization
	void Start ()
	{
		GetCharacters ();
		CreateCharacters ();
	}

	void CreateCharacters ()
	{
		int row = 0;
		int column = 0;

		for (int i = 0; i < characters.Count; i++) {
			GameObject button = Instantiate (buttonPrefab) as GameObject;
			button.GetComponent<RectTransform>().SetParent (transform, false);
			// Buttons sit ten per row, 36 units apart, offset from the prefab's own anchored
			// position; e.g. i = 13 gives column 3, row 1, so +108 x and -36 y.
			button.GetComponent<RectTransform>().anchoredPosition = new Vector2 (button.GetComponent<RectTransform>().anchoredPosition.x + (36 * column), button.GetComponent<RectTransform>().anchoredPosition.y - (36 * row));
			button.GetComponent<ShopButton> ().skin = characters [i];
			allButtons.Add (button.GetComponent<ShopButton> ());
			column++;
			if (column >= 10) {
				column = 0;
				row++;		
			}
		}
	}

	public void RefreshCharacters ()
	{
		for (int i = 0; i < allButtons.Count; i++) {
			allButtons [i].Refresh ();
		}
	}

	void GetCharacters ()
	{
		characters = new List<int> ();
		for (int i = 0; i < PlayerManager.skinDetails.Count; i++) {
			// Rank is parsed from text, so a non-integer entry throws; rarity 4 also takes rank-5
			// skins, but only those already unlocked.
			if (int.Parse (PlayerManager.skinDetails [i] [(int)CharacterInfo.RANK]) == rarity) {
				characters.Add (i);
			} else if (rarity == 4 && int.Parse (PlayerManager.skinDetails [i] [(int)CharacterInfo.RANK]) == 5 && PlayerManager.skinsUnlocked [i] == true) {
				characters.Add (i);
			}
		}
	}
}
