/*
 * Shows a completed-quest popup. Start matches colours to the scene's Deaths and Coins images, and
 * SetQuest fills the text, icon and a Prize panel. ClaimReward spawns badge or coin particles,
 * plays the exit animation and, 0.25 s later, completes the stage and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestComplete : MonoBehaviour
{
		/// <summary>
		/// Set only by SetQuest, which must run before ClaimReward reads the prize type.
		/// </summary>
		private DailyQuest quest;

		public Text title;
		public Text desc;
		public Image icon;

		public GameObject confetti;
		public GameObject coinParticles;
		public GameObject badgeParticles;

		// Use this for initialization
		void Start ()
		{
				GetComponent<Image> ().color = GameObject.Find ("Deaths").GetComponent<Image> ().color;

				transform.FindChild ("Quest").GetComponent<Image> ().color = GameObject.Find ("Canvas").transform.FindChild ("Coins").GetComponent<Image> ().color;
		}

		public void PlaySound ()
		{
				AudioManager.instance.Play ("Reward");
		}

		public void SetQuest (int questID = 0)
		{
				quest = PlayerManager.quests [questID];
				title.text = quest.name;
				desc.text = quest.desc;

				Sprite[] icons = Resources.LoadAll<Sprite> ("Quest_Icons");

				// iconID indexes the sprites loaded from Resources/Quest_Icons, so it must be
				// below their count.
				icon.sprite = icons [quest.iconID];

				GameObject ui = Resources.Load ("Prefabs/Prize") as GameObject;
				GameObject prizeUI = Instantiate (ui) as GameObject;
				prizeUI.transform.SetParent (transform, false);
				prizeUI.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
				// Prize "b" maps to 0 and any other prize to 1 for Prize.SetPrize.
				int intPrize = quest.prize == "b" ? 0 : 1;
				prizeUI.GetComponent<Prize> ().SetPrize (intPrize, quest.prizeAmount);
		}

		public void CreateConfetti ()
		{
				GameObject newConfetti = Instantiate (confetti, new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, 0), new Quaternion ()) as GameObject;
				if (GameObject.Find ("GUI+ Camera") != null) {
						// A GUI+ Camera, if present, replaces the main camera position; either way
						// the confetti is then raised 4.8 units.
						newConfetti.transform.position = GameObject.Find ("GUI+ Camera").transform.position;
				}
				newConfetti.transform.position = new Vector2 (newConfetti.transform.position.x, newConfetti.transform.position.y + 4.8f);
				AudioManager.instance.Play ("win");
		}

		public void GameOverAgain ()
		{
				LevelManager.instance.CompleteStage ();
				gameObject.SetActive (false);
		}

		public void ClaimReward ()
		{
				GameObject claimedParticles;
				if (quest.prize == "b") {
						claimedParticles = Instantiate (badgeParticles) as GameObject;
				} else {
						claimedParticles = Instantiate (coinParticles) as GameObject;
				}
				claimedParticles.transform.position = GameObject.Find ("Main Camera").transform.position;
				claimedParticles.transform.position = new Vector2 (claimedParticles.transform.position.x, claimedParticles.transform.position.y + 5.0f);
				AudioManager.instance.Play ("Claim Gift");
				// Invoke calls GameOverAgain by name after the delay, letting the exit animation
				// start first.
				Invoke ("GameOverAgain", 0.25f);
				GetComponent<Animator> ().Play ("Daily Quest Complete Exit");
		}
}
