/*
 * Holds one quest's definition and saved progress; LoadItem refreshes dailyProgress and total from
 * PlayerPrefs keys built from the quest name.
 */
using UnityEngine;

public class DailyQuest
{
		public string name;
		public string desc;
		public string prize = "r";
		public int prizeAmount;
		public int difficulty = 1;
		public float required;
		public float total;
		public float dailyProgress;
		public int unlockRequirement;
		public int iconID;
		public bool gameSpecific = false;

		public DailyQuest (string Name, string Description, int Required, string Prize, int PrizeAmount, int Difficulty, int StageReq = 0, bool gs = false, int icon = 0)
		{
				name = Name;
				desc = Description;
				required = Required;
				prize = Prize;
				prizeAmount = PrizeAmount;
				difficulty = Difficulty;
				unlockRequirement = StageReq;
				gameSpecific = gs;
				iconID = icon;
		}

		public void LoadItem ()
		{
				// Keys are "DQ_" + name + "_DP" and "_Total", so quests sharing a name share
				// saves; missing keys read as 0.
				dailyProgress = PlayerPrefs.GetFloat ("DQ_" + name + "_DP");
				total = PlayerPrefs.GetInt ("DQ_" + name + "_Total");
		}
}
