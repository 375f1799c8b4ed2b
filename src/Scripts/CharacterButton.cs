/*
 * Animates a shop screen's rarity buttons and character panel each frame from two shared flags:
 * SlotMachine.slotMachineActive and the static characterSelected. SelectCharacter toggles that
 * selection, shows only the chosen container and refreshes its ButtonContainer. Every instance
 * reads the same static value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterButton : MonoBehaviour
{
	public GameObject[] characterButtons;
	/// <summary>
	/// Filled in Start from each button's layout position, so buttons can slide back to it when
	/// nothing is selected.
	/// </summary>
	Vector2[] startPositions;

	public int rarity;

	public static int characterSelected = -1;

	public GameObject characters;

	public GameObject[] characterContainers;

	// Use this for initialization
	void Start ()
	{
		startPositions = new Vector2[characterButtons.Length];
		for (int i = 0; i < startPositions.Length; i++) {
			startPositions [i] = characterButtons [i].GetComponent<RectTransform> ().anchoredPosition;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (SlotMachine.slotMachineActive == true) {
			for (int i = 0; i < characterButtons.Length; i++) {
				Vector2 targetPosition = new Vector2 (characterButtons [i].GetComponent<RectTransform> ().anchoredPosition.x, -320f);
				// Lerp by Time.deltaTime * 6 closes a share of the remaining gap each frame, so
				// the slide eases out and its pace depends on frame rate.
				characterButtons [i].GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characterButtons [i].GetComponent<RectTransform> ().anchoredPosition, targetPosition, Time.deltaTime * 6f);
			}
			characters.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characters.GetComponent<RectTransform> ().anchoredPosition, new Vector2 (-200f, -480f), Time.deltaTime * 8f);
			// The slot machine forces the selection off, so buttons return to their start
			// positions once it stops.
			characterSelected = -1;
		} else if (characterSelected == -1) {
			for (int i = 0; i < characterButtons.Length; i++) {
				characterButtons [i].GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characterButtons [i].GetComponent<RectTransform> ().anchoredPosition, startPositions [i], Time.deltaTime * 6f);
			}
			characters.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characters.GetComponent<RectTransform> ().anchoredPosition, new Vector2 (-200f, -480f), Time.deltaTime * 8f);
		} else {
			for (int i = 0; i < characterButtons.Length; i++) {
				Vector2 targetPos;
				// Buttons before the selection move left to x -380, later ones right to 380, and
				// the selected one takes the first button's start position; e.g. selecting 1 sends
				// 0 left and 2 right.
				if (i < characterSelected) {
					targetPos = new Vector2 (-380f, startPositions [i].y);
				} else if (i == characterSelected) {
					targetPos = startPositions [0];
				} else {
					targetPos = new Vector2 (380f, startPositions [i].y);
				}
				characterButtons [i].GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characterButtons [i].GetComponent<RectTransform> ().anchoredPosition, targetPos, Time.deltaTime * 6f);
			}
			characters.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (characters.GetComponent<RectTransform> ().anchoredPosition, new Vector2 (-200f, -149f), Time.deltaTime * 4f);
		}
			
	}

	/// <summary>
	/// The argument is both the index into characterContainers and LevelManager.onStage; choosing
	/// the current selection again clears it and re-enables the Canvas Animator.
	/// </summary>
	public void SelectCharacter (int rarity = 0)
	{
		if (characterSelected != rarity) {
			characterSelected = rarity;
			LevelManager.instance.onStage = rarity;
			GameObject.Find ("Canvas").GetComponent<Animator> ().enabled = false;
			for (int i = 0; i < characterContainers.Length; i++) {
				characterContainers [i].SetActive (false);
			}
			characterContainers [rarity].SetActive (true);
			// Each container's first child must carry a ButtonContainer.
			characterContainers [rarity].transform.GetChild (0).GetComponent<ButtonContainer> ().RefreshCharacters ();
		} else {
			characterSelected = -1;
			LevelManager.instance.onStage = -1;
			GameObject.Find ("Canvas").GetComponent<Animator> ().enabled = true;
		}
		AudioManager.instance.Play ("Small Tap");
		ShopButton.RefreshSelectedCircle ();
	}

	public static void DeselectAllCharacters ()
	{
		characterSelected = -1;
	}


}
