/*
 * Draws one daily quest row. Start reads the slot index from the GameObject name, maps it through
 * PlayerManager.dailyQuests to a quest, fills texts and icons, then shows either a completed state
 * or a progress bar. Pressed redraws after advancing one specific quest.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestUI : MonoBehaviour
{
		public DailyQuest quest;
		public int questID;
		public Text title;
		public Text desc;
		public Text prize;
		public Image rewardIcon;
		public Sprite badgeSprite;

		public Image backdrop;
		public Sprite[] backdropStates;

		public Image icon;
		public Image iconBackdrop;
		public Sprite[] iconBackdropStates;

		public GameObject progress;
		public Image progressBar;
		public Text progressText;
		public GameObject doneText;
		public GameObject tick;

		// Use this for initialization
		void Start ()
		{
				GetQuest ();
		}

		void GetQuest ()
		{
				int questIndex;
				// The seventh character of the name is the slot digit, e.g. "Quest_2" gives 2; a
				// non-digit leaves 0, the first slot.
				int.TryParse(gameObject.name.Substring(6, 1), out questIndex);
				questID = PlayerManager.dailyQuests[questIndex];
				Debug.Log(questIndex);
				quest = PlayerManager.quests [questID];
				title.text = quest.name;
				desc.text = quest.desc;
				prize.text = quest.prizeAmount.ToString ();

				if (quest.prize == "b") {
						if (badgeSprite != null) {
								rewardIcon.sprite = badgeSprite;
								rewardIcon.color = Color.white;
								rewardIcon.SetNativeSize ();
								rewardIcon.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
						}
				}

				if (icon != null) {
						Sprite[] icons = Resources.LoadAll<Sprite> ("Quest_Icons");
						icon.sprite = icons [quest.iconID];
				}

				// A finished quest gets a green backdrop and a tick, with progress, prize and
				// reward icon hidden.
				if (quest.dailyProgress >= quest.required) {
						backdrop.color = new Color (0.45f, 0.85f, 0.45f); 
						progress.SetActive (false);
						tick.SetActive (true);
						prize.gameObject.SetActive (false);
						if (rewardIcon != null) {
								rewardIcon.gameObject.SetActive (false);
						}
				} else {
						tick.SetActive (false);
						// Progress shows only when more than one unit is required; e.g. 3 of 5
						// fills 0.6 and reads "3/5 (60%)".
						if (quest.required > 1) {
								Debug.Log ("prog");
								progress.SetActive (true);
								float progressPercent = quest.dailyProgress / quest.required;
								progressBar.fillAmount = progressPercent;

								int percentage = Mathf.RoundToInt (progressPercent * 100);
								progressText.text = quest.dailyProgress.ToString () + "/" + quest.required.ToString () + " (" + percentage + "%)";
						}
				}
		}

		public void Pressed ()
		{
				Debug.Log ("Pressed");
				if (quest.name == "Part of the Family") {
						// Advances quest 30 by 1 and redraws so the row reflects it.
						PlayerManager.IncreaseQuest (30, 1f);
						GetQuest ();
				}
		}
}
