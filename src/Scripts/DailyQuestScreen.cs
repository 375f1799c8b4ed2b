/*
 * Counts how many of today's daily quests are complete. If all are, it hides the time panel and
 * shows the reward as got; otherwise it names the pack reward from packRank and shows a countdown
 * to midnight.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestScreen : MonoBehaviour
{
	private int completedQuests;
	private bool rewardClaimed;

	public GameObject timePanel;
	public Text timer;
	public Text rewardText;

	// Use this for initialization
	void Start ()
	{
		for (int i = 0; i < PlayerManager.dailyQuests.Length; i++) {
			DailyQuest q = PlayerManager.quests [PlayerManager.dailyQuests [i]];
			if (q.dailyProgress >= q.required) {
				completedQuests++;
			}
		}

		rewardClaimed = PlayerManager.dailyRewardClaimed;

		if (completedQuests == PlayerManager.dailyQuests.Length) {
			timePanel.SetActive (false);
			rewardText.text = "Reward got!";
		} else {
			UpdateReward ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (timer.gameObject.activeInHierarchy == true) {
			// Subtracting from 23:59:59 gives the time left until local midnight; e.g. 14:30:15
			// shows 09:29:44.
			int hours = 23 - System.DateTime.Now.Hour;
			int minutes = 59 - System.DateTime.Now.Minute;
			int seconds = 59 - System.DateTime.Now.Second;

			string finalTime = hours.ToString ().PadLeft (2, '0') + ":" + minutes.ToString ().PadLeft (2, '0') + ":" + seconds.ToString ().PadLeft (2, '0');
			string displayText = "Only " + finalTime + " left!";
			timer.text = displayText;
		}
	}

	void UpdateReward ()
	{
		// Only pack ranks 0 to 2 set a reward label.
		if (PlayerManager.packRank == 0) {
			rewardText.text = "Reward: Common Pack";
		} else if (PlayerManager.packRank == 1) {
			rewardText.text = "Reward: Uncommon Pack";
		} if (PlayerManager.packRank == 2) {
			rewardText.text = "Reward: Rare Pack";
		}
	}
}
