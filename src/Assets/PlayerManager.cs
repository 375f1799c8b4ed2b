/*
 * Keeps the player's progress as static state shared by every scene: level completion, stars,
 * gifts, skins, acts, currencies, packs, daily quests and bonus-day timers. The static constructor
 * builds the fixed tables (star requirements, skin names and ranks, the quest catalogue) before
 * any member is read, so later code can index them freely. SaveGame writes each value to
 * PlayerPrefs under a string key, and LoadGame reads the same keys back, then refreshes hidden
 * characters, picks the day's quests, recounts stars and reloads the active scene. IncreaseQuest
 * advances quest counters, pays prizes and awards a pack once every picked daily quest is done.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// All members are static, so their values last for the whole run across scene loads and no
/// instance of this component is needed to read them.
/// </summary>
public class PlayerManager : MonoBehaviour {
	
	//LEVEL COMPLETION
	public static	bool[] levelsComplete = new bool[36]{ false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false
	};
	
	/// <summary>
	/// One gift flag per level slot, 36 in all; GetAllGiftsFound counts the true ones and SaveGame
	/// stores each under "level{i}Gift" as 0 or 1.
	/// </summary>
	public static	bool[] prizesFound = new bool[36]{ false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false,
		false, false, false, false
	};			

	/// <summary>
	/// Indexed by skin id, with the same ids 0–78 as skinDetails; only skin 0 starts unlocked, and
	/// ids 75–78 are switched on by RefreshHiddenCharacters.
	/// </summary>
	public static bool[] skinsUnlocked = new bool[79]{ true, false, false, false, false, false, false, false, false, false, 
		false, false, false, false, false, false, false, false, false, false, 
		false, false, false, false, false, false, false, false, false, false, 
		false, false, false, false, false, false, false, false, false, false, 
		false, false, false, false, false, false, false, false, false, false,
		false, false, false, false,	false, false, false, false, false, false,
		false, false, false, false, false, false, false, false, false, false,
		false, false, false, false, false, false, false, false, false
	};

	/// <summary>
	/// One flag per act, nine acts, saved as "act{i}Purchased" 0 or 1.
	/// </summary>
	public static bool[] actsPurchased = new bool[]{false, false, false, false, false, false, false, false, false};
	/// <summary>
	/// One integer per act, saved and loaded as "act{i}Unlocked"; only the first act starts
	/// non-zero.
	/// </summary>
	public static int[] actsUnlocked = new int[] { 2, 0, 0, 0, 0, 0, 0, 0, 0 };
	/// <summary>
	/// Saved as "bonus{i}Unlocked", one integer per bonus level.
	/// </summary>
	public static int[] bonusUnlocked = new int[]{0, 0};
	
	/// <summary>
	/// TotalMarathons counts the true entries into marathons.
	/// </summary>
	public static bool[] marathonsDone = new bool[]{false, false, false, false, false, false, false, false, false};
	/// <summary>
	/// TotalStars adds this on top of the stars earned on levels and bonus levels.
	/// </summary>
	public static int starsPurchased = 0;
	
	/// <summary>
	/// Has 40 slots, but SaveGame and LoadGame walk only the first levelsComplete.Length (36) of
	/// them; GetDeathsInAct sums four at a time.
	/// </summary>
	public static int[] levelDeaths = new int[40];
	/// <summary>
	/// Its length (2) also sizes bonusLevelDates and bonusLevelYears in CreateStageData, so the
	/// bonus arrays line up index by index; RefreshHiddenCharacters checks entry 1 for 100.
	/// </summary>
	public static int[] bonusLevelPercent = new int[2];
	/// <summary>
	/// Per-level star counts, rebuilt by TotalStars from levelStarsGot; with 40 entries,
	/// levelStarsGot must hold keys 0–39.
	/// </summary>
	public static int[] levelStars = new int[40];
	/// <summary>
	/// Added directly into the stars total by TotalStars, with no per-star flags behind them.
	/// </summary>
	public static int[] bonusLevelStars = new int[2];
	
	/// <summary>
	/// One value per act, the same length as actsPurchased, rising with the act index.
	/// </summary>
	public static int[] levelStarUnlock = new int[9]{0, 4, 12, 24, 36, 44, 54, 60, 76};
	public static int[] levelMarathonUnlock = new int[9]{0, 0, 0, 1, 1, 2, 3, 4, 6};
	/// <summary>
	/// Filled by CreateStageData with keys 0–35, three integers per level.
	/// </summary>
	public static Dictionary<int, int[]> levelStarReqs = new Dictionary<int, int[]>();
	/// <summary>
	/// Keys 0–39, three flags per level; TotalStars counts the true flags into levelStars, and
	/// SaveGame stores each as "level{i}Star{j}".
	/// </summary>
	public static Dictionary<int, bool[]> levelStarsGot = new Dictionary<int, bool[]>();
	/// <summary>
	/// Key is the skin id; the value is a two-element array whose rank entry, read through
	/// CharacterInfo.RANK, is a number held as text and parsed with int.Parse by the tier counters.
	/// </summary>
	public static Dictionary<int, string[]> skinDetails = new Dictionary<int, string[]>();
	/// <summary>
	/// Day of year per bonus level, paired with bonusLevelYears; CreateStageData stamps both with
	/// today, and LoadGame overwrites them with saved values.
	/// </summary>
	public static int[] bonusLevelDates;
	public static int[] bonusLevelYears;
	
	//Helpers shown
	public static int[] helpSeen = new int[]{ 0, 0, 0, 0, 0 };
	/// <summary>
	/// Stored as an integer under "countdownWatched".
	/// </summary>
	public static int countdownWatched = 0;
	/// <summary>
	/// Recomputed by TotalStars; LoadGame also reads a saved copy, which stays in place until
	/// TotalStars runs near the end of loading.
	/// </summary>
	public static int stars = 0;
	/// <summary>
	/// Raised by every quest prize whose type is not "b".
	/// </summary>
	public static int coins = 0;
	/// <summary>
	/// Raised by quest prizes of type "b".
	/// </summary>
	public static int badges = 0;
	/// <summary>
	/// Cached result of TotalMarathons.
	/// </summary>
	public static int marathons = 0;
	/// <summary>
	/// IncreaseQuest raises one of the common, uncommon or rare counters according to packRank;
	/// GetUnopenedPacks sums all five counters.
	/// </summary>
	public static int commonPacks = 0;
	public static int uncommonPacks = 0;
	public static int rarePacks = 0;
	public static int ultraRarePacks = 0;
	public static int legendaryPacks = 0;
	/// <summary>
	/// ChangeSkin steps this through 0 to 11 and wraps.
	/// </summary>
	public static int skin = 0;
	public static int todoList = 0;
	public static int facebookActive = 0;
	public static int adFree = 0;
	
	/// <summary>
	/// Keys 0–38 come from CreateQuests; SaveGame, LoadGame and GetDailyQuests use every index from
	/// 0 to Count-1, so the keys must stay contiguous from 0.
	/// </summary>
	public static Dictionary<int, DailyQuest> quests = new Dictionary<int, DailyQuest>();
	//Quest prizes, 'b' = badges, 'c' = coins
	private static string b = "b", c = "c";

	/// <summary>
	/// Four quest ids chosen for the day; on a first run the starting ids 0–3 are kept, because
	/// GetDailyQuests returns early while dailyQuestDay is -1.
	/// </summary>
	public static int[] dailyQuests = new int[]{ 0, 1, 2, 3 };
	/// <summary>
	/// Day of year on which the current dailies were drawn; GetDailyQuests compares it with today
	/// to decide whether to reuse or redraw them.
	/// </summary>
	private static int dailyQuestDay = -1; //-1 == no daily quests given yet
	/// <summary>
	/// Reset to false whenever a new set of dailies is drawn.
	/// </summary>
	public static bool dailyRewardClaimed = false;
	/// <summary>
	/// Set to 0, 1 or 2 by GetDailyQuests from the summed difficulty of the day's quests, and used
	/// by IncreaseQuest to pick which pack to award.
	/// </summary>
	public static int packRank = 1;

	/// <summary>
	/// RefreshHiddenCharacters unlocks skin 78 once GetAllGiftsFound reaches this count; it is
	/// lower than the 36 gift slots.
	/// </summary>
	public static int totalGifts = 28;
	
	//Control Options
	public static bool firstOpen = true, controlsSet = true, controlWithSwipes = true;

	public static string lastScene = "Main Menu";

	public static bool perfectMode = false;	

	//DailyBonus Days
	public static int dailyBonusUnlockDay = 0;
	/// <summary>
	/// A value above 0 marks a running bonus session; LoadGame sets it back to 0 and startDay to -1
	/// once endDay has passed.
	/// </summary>
	public static int currentBonus = 0;

	/// <summary>
	/// -1 means no bonus session has been started.
	/// </summary>
	public static int startDay = -1;
	/// <summary>
	/// Day of year on which the bonus session ends; values above 364 take LoadGame's year-wrap
	/// check.
	/// </summary>
	public static int endDay = 29;

	/// <summary>
	/// CanShowAd needs 30 minutes to have passed since this time; on a first run LoadGame moves it
	/// 31 minutes into the past so the first check passes.
	/// </summary>
	public static DateTime adWatchedTime = new DateTime (2017, 06, 13);

	/// <summary>
	/// SetPlatformSettings sets lowEndPlatform to true on every platform.
	/// </summary>
	public static bool lowEndPlatform = false, powerSaver = false;
	//Platform settings
	public static bool android = false, webGL = false;

	/// <summary>
	/// Set by LoadGame on both its first-run and normal paths.
	/// </summary>
	public static bool initialLoadDone = false;
	/// <summary>
	/// Runs once, before the first access to any static member. CreateStageData has to come before
	/// TotalStars, which indexes levelStarsGot, and CreateQuests has to come before anything that
	/// reads quests. At this point every star flag is false, so stars comes out equal to
	/// starsPurchased.
	/// </summary>
	static PlayerManager(){
		SetPlatformSettings ();
		CreateStageData ();
		CreateSkinData ();
		CreateQuests ();

		TotalStars ();
		TotalMarathons ();
	}

	static void StartAPI() {}

	/// <summary>
	/// Derives the flags from Application.platform; webGL is also set in the macOS editor, so that
	/// path can be tried there.
	/// </summary>
	static void SetPlatformSettings(){
		lowEndPlatform = true;

		if (Application.platform == RuntimePlatform.Android) {
			android = true;
		}
		if(Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXEditor){
			webGL = true;
		}
	}

	/// <summary>
	/// Dictionary.Add throws if a key already exists, so this must run only once, as the static
	/// constructor does. It fills star requirements for levels 0–35, empty star flags for 0–39, and
	/// stamps every bonus level with today's date.
	/// </summary>
	public static void CreateStageData(){
		levelStarReqs.Add (0, new int[] {0, 25, 10});
		levelStarReqs.Add (1, new int[] {0, 30, 8});
		levelStarReqs.Add (2, new int[] {0, 45, 6});
		levelStarReqs.Add (3, new int[] {0, 50, 5});
		levelStarReqs.Add (4, new int[] {0, 60, 1});
		levelStarReqs.Add (5, new int[] {0, 55, 1});
		levelStarReqs.Add (6, new int[] {0, 60, 0});
		levelStarReqs.Add (7, new int[] {0, 80, 0});
		levelStarReqs.Add (8, new int[] {0, 55, 0});
		levelStarReqs.Add (9, new int[] {0, 65, 0});
		levelStarReqs.Add (10, new int[] {0, 75, 0});
		levelStarReqs.Add (11, new int[] {0, 65, 0});
		levelStarReqs.Add (12, new int[] {0, 100, 0});
		levelStarReqs.Add (13, new int[] {0, 110, 0});
		levelStarReqs.Add (14, new int[] {0, 75, 0});
		levelStarReqs.Add (15, new int[] {0, 70, 0});
		levelStarReqs.Add (16, new int[] {0, 80, 0});
		levelStarReqs.Add (17, new int[] {0, 125, 0});
		levelStarReqs.Add (18, new int[] {0, 85, 0});
		levelStarReqs.Add (19, new int[] {0, 80, 0});
		levelStarReqs.Add (20, new int[] {0, 115, 0});
		levelStarReqs.Add (21, new int[] {0, 80, 0});
		levelStarReqs.Add (22, new int[] {0, 120, 0});
		levelStarReqs.Add (23, new int[] {0, 110, 0});
		levelStarReqs.Add (24, new int[] {0, 110, 0});
		levelStarReqs.Add (25, new int[] {0, 100, 0});
		levelStarReqs.Add (26, new int[] {0, 130, 0});
		levelStarReqs.Add (27, new int[] {0, 105, 0});
		levelStarReqs.Add (28, new int[] {0, 105, 0});
		levelStarReqs.Add (29, new int[] {0, 130, 0});
		levelStarReqs.Add (30, new int[] {0, 95, 0});
		levelStarReqs.Add (31, new int[] {0, 115, 0});
		levelStarReqs.Add (32, new int[] {0, 130, 0});
		levelStarReqs.Add (33, new int[] {0, 140, 0});
		levelStarReqs.Add (34, new int[] {0, 150, 0});
		levelStarReqs.Add (35, new int[] {0, 150, 0});

		// 40 entries to match levelStars, so TotalStars can index every level without a missing
		// key.
		for(int i = 0; i < 40; i ++){
			levelStarsGot.Add (i, new bool[]{false, false, false});
		}
		Debug.Log ("Start");
		// Sized from bonusLevelPercent so that the percent, date and year arrays share indices.
		bonusLevelDates = new int[bonusLevelPercent.Length];
		bonusLevelYears = new int[bonusLevelPercent.Length];
		for (int n = 0; n < bonusLevelDates.Length; n++) {
			bonusLevelDates[n] = DateTime.Today.DayOfYear;
			bonusLevelYears[n] = DateTime.Today.Year;
		}

	}
	/// <summary>
	/// Builds 79 entries to match skinsUnlocked. The second string is a rank from 0 to 5 that
	/// CharactersUnlocked, CharactersInTier and GetKnownPlayersLength parse. Rank 5 appears only on
	/// ids 75–78, the skins RefreshHiddenCharacters unlocks.
	/// </summary>
	public static void CreateSkinData(){
		skinDetails.Add (0, new string[] {"Default", "0"});
		skinDetails.Add (1, new string[] {"Sketch", "1"});
		skinDetails.Add (2, new string[] {"Agent", "2"});
		skinDetails.Add (3, new string[] {"Farmer Ted", "1"});
		skinDetails.Add (4, new string[] {"Twinkle", "2"});
		skinDetails.Add (5, new string[] {"Alfie", "3"});
		skinDetails.Add (6, new string[] {"Spike", "1"});
		skinDetails.Add (7, new string[] {"Richie", "0"});
		skinDetails.Add (8, new string[] {"Timmy", "3"});
		skinDetails.Add (9, new string[] {"Rainbow", "0"});
		skinDetails.Add (10, new string[] {"Bolt", "3"});
		skinDetails.Add (11, new string[] {"Mongo", "3"});
		skinDetails.Add (12, new string[] {"Cloud", "1"});
		skinDetails.Add (13, new string[] {"Ron", "1"});
		skinDetails.Add (14, new string[] {"Arcanius", "3"});
		skinDetails.Add (15, new string[] {"Bones", "3"});
		skinDetails.Add (16, new string[] {"Blade", "4"});
		skinDetails.Add (17, new string[] {"VEX Bot", "4"});
		skinDetails.Add (18, new string[] {"Chewy", "2"});
		skinDetails.Add (19, new string[] {"Nominoes", "4"});
		skinDetails.Add (20, new string[] {"Lard", "1"});
		skinDetails.Add (21, new string[] {"Jester", "2"});
		skinDetails.Add (22, new string[] {"King Vex", "3"});
		skinDetails.Add (23, new string[] {"Sir Vex", "4"});
		skinDetails.Add (24, new string[] {"Woody", "2"});
		skinDetails.Add (25, new string[] {"Shine", "0"});
		skinDetails.Add (26, new string[] {"Moo Moo", "2"});
		skinDetails.Add (27, new string[] {"Big Foot", "3"});
		skinDetails.Add (28, new string[] {"Rob", "2"});
		skinDetails.Add (29, new string[] {"Super Vex", "3"});
		skinDetails.Add (30, new string[] {"Rad Red", "0"});
		skinDetails.Add (31, new string[] {"Outrageous", "0"});
		skinDetails.Add (32, new string[] {"Yummy Yellow", "0"});
		skinDetails.Add (33, new string[] {"General Green", "0"});
		skinDetails.Add (34, new string[] {"Baby Blue", "0"});
		skinDetails.Add (35, new string[] {"Violet Vex", "0"});
		skinDetails.Add (36, new string[] {"Pink Playa", "0"});
		skinDetails.Add (37, new string[] {"Polka Dot", "0"});
		skinDetails.Add (38, new string[] {"Red White White Red", "0"});
		skinDetails.Add (39, new string[] {"Diamonds & Rainbows", "0"});
		skinDetails.Add (40, new string[] {"Checkered", "0"});
		skinDetails.Add (41, new string[] {"Scalene", "0"});
		skinDetails.Add (42, new string[] {"Shade", "0"});
		skinDetails.Add (43, new string[] {"Shadow", "0"});
		skinDetails.Add (44, new string[] {"Emoji: Yuck!", "0"});
		skinDetails.Add (45, new string[] {"Emoji: Awh!", "0"});
		skinDetails.Add (46, new string[] {"Emoji: Lit!", "0"});
		skinDetails.Add (47, new string[] {"Cornie", "2"});
		skinDetails.Add (48, new string[] {"Bill", "1"});
		skinDetails.Add (49, new string[] {"Miner Stephen", "1"});
		skinDetails.Add (50, new string[] {"Doc", "1"});
		skinDetails.Add (51, new string[] {"Blossom", "1"});
		skinDetails.Add (52, new string[] {"Brodi", "1"});
		skinDetails.Add (53, new string[] {"Master Chef", "1"});
		skinDetails.Add (54, new string[] {"Rubber Duck", "2"});
		skinDetails.Add (55, new string[] {"Buzz Buzz", "1"});
		skinDetails.Add (56, new string[] {"Glittery", "1"});
		skinDetails.Add (57, new string[] {"Mi-Cro-Wave", "1"});
		skinDetails.Add (58, new string[] {"Bruiser", "1"});
		skinDetails.Add (59, new string[] {"Pecky", "1"});
		skinDetails.Add (60, new string[] {"Amy", "3"});
		skinDetails.Add (61, new string[] {"Chief", "1"});
		skinDetails.Add (62, new string[] {"Noel", "1"});
		skinDetails.Add (63, new string[] {"Pirate Pete", "2"});
		skinDetails.Add (64, new string[] {"Clint", "2"});
		skinDetails.Add (65, new string[] {"Tango", "2"});
		skinDetails.Add (66, new string[] {"Plant Life", "2"});
		skinDetails.Add (67, new string[] {"Chill", "2"});
		skinDetails.Add (68, new string[] {"Raymond", "2"});
		skinDetails.Add (69, new string[] {"Brendan", "3"});
		skinDetails.Add (70, new string[] {"Jake", "2"});
		skinDetails.Add (71, new string[] {"Mankrik", "3"});
		skinDetails.Add (72, new string[] {"Yepi", "1"});
		skinDetails.Add (73, new string[] {"Emoji: Smiley!", "0"});
		skinDetails.Add (74, new string[] {"T-Vex", "4"});
		skinDetails.Add (75, new string[] {"Cleeshay", "5"});
		skinDetails.Add (76, new string[] {"General Eric", "5"});
		skinDetails.Add (77, new string[] {"Adam", "5"});
		skinDetails.Add (78, new string[] {"Billy", "5"});
	}

	/// <summary>
	/// Builds the catalogue with keys 0 to 38 in order. The prize type is passed as the shared b or
	/// c string, and IncreaseQuest compares it with "b" to choose between badges and coins.
	/// </summary>
	public static void CreateQuests(){
		quests.Add (0, new DailyQuest ("Welcoming Party", "Play 4 games of Vex today", 4, c, 150, 0, 0, false, 0));
		quests.Add (1, new DailyQuest ("Gettin' By", "Collect 250 coins today", 250, c, 50, 0, 0, false, 3));
		quests.Add (2, new DailyQuest ("Hey, Good Looking!", "Unlock a new character", 1, b, 1, 0, 0, false, 2));
		quests.Add (3, new DailyQuest ("See-No Saw", "Complete Stage 8 with no deaths", 1, c, 200, 1, 8, true, 1));

		quests.Add (4, new DailyQuest ("Bling Bling", "Collect 500 coins today", 500, b, 1, 1, 0, false, 3));
		quests.Add (5, new DailyQuest ("Fat Stacks", "Collect 1000 coins today", 1000, b, 1, 2, 0, false, 3));
		quests.Add (6, new DailyQuest ("Lock 'n' Loaded", "Collect 1500 coins today", 1500, b, 2, 3, 0, false, 3));
		quests.Add (7, new DailyQuest ("Bank of Vex", "Collect 2500 coins today", 2500, b, 2, 4, 0, false, 3));
		quests.Add (8, new DailyQuest ("Quintillionaire", "Collect 5000 coins today", 5000, b, 3, 5, 0, false, 3));

		quests.Add (9, new DailyQuest ("Hooked", "Play 6 games of Vex today", 6, c, 500, 1, 0, false, 0));
		quests.Add (10, new DailyQuest ("Top Runner", "Play 8 games of Vex today", 8, c, 500, 1, 0, false, 0));
		quests.Add (11, new DailyQuest ("Addicted", "Play 10 games of Vex today", 10, c, 750, 2, 0, false, 0));
		quests.Add (12, new DailyQuest ("Rehab Time", "Play 25 games of Vex today", 25, c, 1500, 5, 0, false, 0));
		quests.Add (13, new DailyQuest ("Slayin'", "Unlock a Rare character", 1, b, 1, 1, 0, false, 2));
		quests.Add (14, new DailyQuest ("On Fleek", "Unlock an Ultra Rare character", 1, b, 2, 2, 0, false, 2));
		quests.Add (15, new DailyQuest ("You Are Legend", "Unlock a Legendary character", 1, b, 3, 5, 0, false, 2));

		quests.Add (16, new DailyQuest ("Red Winner", "Complete Stage 5 with no deaths", 1, c, 100, 0, 5, true, 1));
		quests.Add (17, new DailyQuest ("Alive Fourways", "Complete Stage 10 with no deaths", 1, c, 250, 1, 10, true, 1));
		quests.Add (18, new DailyQuest ("Swinger", "Complete Stage 13 with no deaths", 1, c, 300, 1, 13, true, 1));
		quests.Add (19, new DailyQuest ("That Ending!", "Complete Stage 18 with no deaths", 1, c, 350, 2, 18, true, 1));
		quests.Add (20, new DailyQuest ("Champion", "Complete Stage 22 with no deaths", 1, c, 400, 3, 22, true, 1));
		quests.Add (21, new DailyQuest ("Top Echelon", "Complete Stage 27 with no deaths", 1, c, 450, 4, 27, true, 1));
		quests.Add (22, new DailyQuest ("One Final Effort", "Complete Stage 32 with no deaths", 1, c, 500, 5, 32, true, 1));
		quests.Add (23, new DailyQuest ("Into the Dark", "Complete Stage 34 with no deaths", 1, c, 500, 7, 34, true, 1));

		quests.Add (24, new DailyQuest ("Victory is a Bonus", "Complete the Bonus Stage", 1, c, 1000, 5, 4, true, 0));
		quests.Add (25, new DailyQuest ("Impossible", "Complete The Vexation", 1, c, 2500, 10, 36, true, 0));

		quests.Add (26, new DailyQuest ("Pirate", "Find a hidden gift on any stage", 1, c, 100, 0, 0, true, 0));
		quests.Add (27, new DailyQuest ("Treasure Hunter", "Find 2 hidden gifts today", 2, c, 200, 2, 0, true, 0));
		quests.Add (28, new DailyQuest ("Get the Freebies", "Find 3 hidden gifts today", 3, c, 250, 4, 0, true, 0));
		quests.Add (29, new DailyQuest ("No Stone Unturned", "Find 5 hidden gifts today", 5, c, 450, 5, 0, true, 0));

		quests.Add (30, new DailyQuest ("Student Master", "Beat Stage 4 in 25 seconds", 1, c, 100, 2, 4, true, 0));
		quests.Add (31, new DailyQuest ("No sweat!", "Beat Stage 7 in 23 seconds", 1, c, 250, 1, 7, true, 0));
		quests.Add (32, new DailyQuest ("Some sweat!", "Beat Stage 11 in 35 seconds", 1, c, 300, 2, 11, true, 0));
		quests.Add (33, new DailyQuest ("Nobody Got Time", "Beat Stage 16 in 30 seconds", 1, c, 450, 3, 16, true, 0));
		quests.Add (34, new DailyQuest ("Cannon Fodder", "Beat Stage 20 in 45 seconds", 1, c, 500, 3, 20, true, 0));
		quests.Add (35, new DailyQuest ("I'm Outta Time", "Beat Stage 23 in 50 seconds", 1, c, 750, 3, 23, true, 0));
		quests.Add (36, new DailyQuest ("Blue Shift", "Beat Stage 28 in 40 seconds", 1, c, 750, 5, 28, true, 0));
		quests.Add (37, new DailyQuest ("For the Pros", "Beat Stage 31 in 50 seconds", 1, c, 1000, 7, 31, true, 0));
		quests.Add (38, new DailyQuest ("Timekeeper", "Beat Stage 35 in 55 seconds", 1, c, 1500, 10, 35, true, 0));
	}
	/// <summary>
	/// For one of today's dailies that is not yet complete, adds amount to dailyProgress and pays
	/// the prize the first time progress reaches required. Any other call, including one for a
	/// daily already done, adds to total instead. Example: required 250, progress 200, amount 80
	/// gives 280, so the prize is paid, and later calls for that quest go to total.
	/// </summary>
	public static void IncreaseQuest(int questID, float amount){
		if (QuestIsADaily (questID) && quests [questID].dailyProgress < quests [questID].required) {
				quests [questID].dailyProgress += amount;
				if (quests [questID].dailyProgress >= quests [questID].required) {
					// Outside the Shop scene the finished quest id is queued on
					// LevelManager.instance.questsUnlocked; in the Shop, the pack interface below
					// is updated instead.
					if (Application.loadedLevelName != "Shop") {
						LevelManager.instance.questsUnlocked.Add (questID);
					}
					// Any prize type other than "b" pays coins.
					if (quests [questID].prize == "b") {
						badges += quests [questID].prizeAmount;
					} else {
						coins += quests [questID].prizeAmount;
					}

					//Check of we've completed all daily quests
					int i = 0;
					// Counts the finished dailies, including the one just completed. Each daily
					// can finish only once, so the pack below is awarded exactly when the last of
					// them completes.
					for (int n = 0; n < dailyQuests.Length; n++) {
						if (quests [dailyQuests [n]].dailyProgress >= quests [dailyQuests [n]].required) {
							i ++;
						}
					}

					//Add packs from finished quests
					if (i >= dailyQuests.Length) {
						// GetDailyQuests sets packRank only to 0, 1 or 2, and these map to common,
						// uncommon and rare packs.
						if (packRank == 0) {
							commonPacks ++;
						} else if (packRank == 1) {
							uncommonPacks ++;
						} else if (packRank == 2) {
							rarePacks ++;
						}
						// In the Shop the live interface objects are found by name and updated to
						// show the new count.
						if (Application.loadedLevelName == "Shop") {
							if (packRank == 0) {
								// A count of 1 means this is the first pack of that kind, so the
								// notification object is switched on and filled; with more, only
								// the existing counter text is updated.
								if (commonPacks == 1) {
									GameObject.Find ("Common Pack").transform.FindChild ("Notification").gameObject.SetActive (true);
									GameObject.Find ("Common Pack").transform.FindChild ("Notification").GetChild (0).GetComponent<Text> ().text = commonPacks.ToString ();

									// When the slot machine has packRank + 1 slots, the Respin
									// button's second child is shown with the pack count and its
									// label becomes "USE".
									if (SlotMachine.allSlots.Count == packRank + 1) {
										GameObject packPlus = GameObject.Find("Respin").transform.GetChild(1).gameObject;
										packPlus.SetActive(true);
										packPlus.transform.GetChild(0).GetComponent<Text>().text = commonPacks.ToString();

										GameObject.Find("Respin").transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
									}
								} else {
									GameObject.Find ("Common Notification").GetComponent<Text> ().text = commonPacks.ToString ();
								}
							} else if (packRank == 1) {
								if (uncommonPacks == 1) {
									GameObject.Find ("Uncommon Pack").transform.FindChild ("Notification").gameObject.SetActive (true);
									GameObject.Find ("Uncommon Pack").transform.FindChild ("Notification").GetChild (0).GetComponent<Text> ().text = uncommonPacks.ToString ();

									if (SlotMachine.allSlots.Count == packRank + 1) {
										GameObject packPlus = GameObject.Find("Respin").transform.GetChild(1).gameObject;
										packPlus.SetActive(true);
										packPlus.transform.GetChild(0).GetComponent<Text>().text = uncommonPacks.ToString();

										GameObject.Find("Respin").transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
									}
								} else {
									GameObject.Find ("Uncommon Notification").GetComponent<Text> ().text = uncommonPacks.ToString ();
								}
							} else if (packRank == 2) {
								if (rarePacks == 1) {
									GameObject.Find ("Rare Pack").transform.FindChild ("Notification").gameObject.SetActive (true);
									GameObject.Find ("Rare Pack").transform.FindChild ("Notification").GetChild (0).GetComponent<Text> ().text = rarePacks.ToString ();

									if (SlotMachine.allSlots.Count == packRank + 1) {
										GameObject packPlus = GameObject.Find("Respin").transform.GetChild(1).gameObject;
										packPlus.SetActive(true);
										packPlus.transform.GetChild(0).GetComponent<Text>().text = rarePacks.ToString();

										GameObject.Find("Respin").transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
									}
								} else {
									GameObject.Find ("Rare Notification").GetComponent<Text> ().text = rarePacks.ToString ();
								}
							} else if (packRank == 3) {
								if (ultraRarePacks == 1) {
									GameObject.Find ("Ultra Rare Pack").transform.FindChild ("Notification").gameObject.SetActive (true);
									GameObject.Find ("Ultra Rare Pack").transform.FindChild ("Notification").GetChild (0).GetComponent<Text> ().text = ultraRarePacks.ToString ();

									if (SlotMachine.allSlots.Count == packRank + 1) {
										GameObject packPlus = GameObject.Find("Respin").transform.GetChild(1).gameObject;
										packPlus.SetActive(true);
										packPlus.transform.GetChild(0).GetComponent<Text>().text = ultraRarePacks.ToString();

										GameObject.Find("Respin").transform.FindChild("Coins Text").GetComponent<Text>().text = "USE";
									}
								} else {
									GameObject.Find ("Ultra Rare Notification").GetComponent<Text> ().text = ultraRarePacks.ToString ();
								}
							}
						}
					}
				}
		} else {
			//Non-Daily Quests
			quests[questID].total += amount;
		}
	}

	/// <summary>
	/// Linear search over the four daily ids.
	/// </summary>
	public static bool QuestIsADaily(int questID){
		for (int i = 0; i < dailyQuests.Length; i ++) {
			if (dailyQuests [i] == questID) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// First rebuilds each level's star count from its flags, then sums level stars, bonus stars
	/// and starsPurchased. Example: two levels with all three flags set, bonus stars {2, 0} and 1
	/// purchased give 6 + 2 + 1 = 9.
	/// </summary>
	public static void TotalStars(){
		for (int i = 0; i < PlayerManager.levelStars.Length; i ++) {
			levelStars [i] = 0;
			for (int j = 0; j < levelStarsGot[i].Length; j ++) {
				if (levelStarsGot [i] [j]) {
					levelStars [i] ++;
				}
			}
		}
		stars = 0;
		for (int i = 0; i < levelStars.Length; i ++) {
			stars += levelStars [i];
		}
		for(int i = 0; i < bonusLevelStars.Length; i ++){
			stars += bonusLevelStars[i];
		}

		stars += starsPurchased;
	}
	/// <summary>
	/// Stores the count in marathons and returns it.
	/// </summary>
	public static int TotalMarathons(){
		marathons = 0;
		for(int i = 0; i < marathonsDone.Length; i ++){
			if(marathonsDone[i]){
				Debug.Log("Marathon " + i + " done");
				marathons ++;
			}
		}
		return marathons;
	}
	public static int GetAllGiftsFound(){
		int giftsFound = 0;
		for(int i = 0; i < prizesFound.Length; i ++){
			if(prizesFound[i]){ giftsFound ++; }
		}
		return giftsFound;
	}

	/// <summary>
	/// Sums levels 4·Act to 4·Act+3; Act 2 covers levels 8–11. levelStars has 40 entries, so Act
	/// must lie between 0 and 9.
	/// </summary>
	public static int GetStarsInAct(int Act){
		int stars = 0;
		for(int i = Act*4; i < (Act*4)+4; i ++){
			stars += levelStars[i];
		}
		return stars;
	}
	/// <summary>
	/// Each completed level adds a quarter and the total is floored, so 9 completed levels give
	/// 2.25, which becomes 2. Completions anywhere count, whether or not they are in order.
	/// </summary>
	public static int GetNextAct(){
		float act = 0;
		for(int i = 0; i < levelsComplete.Length; i ++){
			if(levelsComplete[i]){
				act += 0.25f;
			}
		}
		return Mathf.FloorToInt(act);
	}
	/// <summary>
	/// Uses the same four-level windows as GetStarsInAct; Act must lie between 0 and 9 for the
	/// 40-entry array.
	/// </summary>
	public static int GetDeathsInAct(int Act){
		int deaths = 0;
		for(int i = Act*4; i < (Act*4)+4; i ++){
			deaths += levelDeaths[i];
		}
		return deaths;
	}

	/// <summary>
	/// Writes every persisted value to PlayerPrefs, storing flags as 0 or 1; LoadGame must read
	/// back exactly the same key strings.
	/// </summary>
	public static void SaveGame(){
		PlayerPrefs.SetInt ("coins", coins);
		PlayerPrefs.SetInt ("badges", badges);
		PlayerPrefs.SetInt ("stars", stars);
		PlayerPrefs.SetInt ("skin", skin);
		
		PlayerPrefs.SetInt ("commonPacks", commonPacks);
		PlayerPrefs.SetInt ("uncommonPacks", uncommonPacks);
		PlayerPrefs.SetInt ("rarePacks", rarePacks);
		PlayerPrefs.SetInt ("ultraRarePacks", ultraRarePacks);
		PlayerPrefs.SetInt ("legendaryPacks", legendaryPacks);
		PlayerPrefs.SetInt ("todoList", todoList);
		PlayerPrefs.SetInt ("facebookActive", facebookActive);
		PlayerPrefs.SetInt ("adFree", adFree);
		PlayerPrefs.SetInt ("countdownWatched", countdownWatched);
		
		// The time is split into six integers from seconds up to year, so any fraction of a second
		// is lost.
		PlayerPrefs.SetInt ("adWatchedTime0", adWatchedTime.Second);
		PlayerPrefs.SetInt ("adWatchedTime1", adWatchedTime.Minute);
		PlayerPrefs.SetInt ("adWatchedTime2", adWatchedTime.Hour);
		PlayerPrefs.SetInt ("adWatchedTime3", adWatchedTime.Day);
		PlayerPrefs.SetInt ("adWatchedTime4", adWatchedTime.Month);
		PlayerPrefs.SetInt ("adWatchedTime5", adWatchedTime.Year);
		
		// Runs over levelsComplete.Length (36), so the deaths and star flags of levels 36–39 are
		// not written.
		for(int i = 0; i < levelsComplete.Length; i++){
			if(levelsComplete[i] == false){
				PlayerPrefs.SetInt("level" + i + "Complete", 0);
			} else {
				PlayerPrefs.SetInt("level" + i + "Complete", 1);
			}
			PlayerPrefs.SetInt("level" + i + "Deaths", levelDeaths[i]);
			for(int j = 0; j < levelStarsGot[i].Length; j ++){
				if(levelStarsGot[i][j] == false){
					PlayerPrefs.SetInt("level" + i + "Star" + j, 0);
				} else {
					PlayerPrefs.SetInt("level" + i + "Star" + j, 1);
				}
			}
		}
		for(int i = 0; i < PlayerManager.prizesFound.Length; i ++){
			if(PlayerManager.prizesFound[i] == false){
				PlayerPrefs.SetInt("level" + i + "Gift", 0);
			} else {
				PlayerPrefs.SetInt("level" + i + "Gift", 1);
			}
		}
		for(int i = 0; i < actsPurchased.Length; i ++){
			if(!actsPurchased[i]){
				PlayerPrefs.SetInt("act" + i + "Purchased", 0);
			} else {				
				PlayerPrefs.SetInt("act" + i + "Purchased", 1);
			}
		}
		for(int i = 0; i < actsUnlocked.Length; i ++){
			PlayerPrefs.SetInt("act" + i + "Unlocked", actsUnlocked[i]);
		}
		for(int i = 0; i < bonusUnlocked.Length; i ++){
			PlayerPrefs.SetInt("bonus" + i + "Unlocked", bonusUnlocked[i]);
		}
		for(int i = 0; i < PlayerManager.helpSeen.Length; i ++){
			PlayerPrefs.SetInt("help" + i + "Seen", PlayerManager.helpSeen[i]);
		}
		for(int i = 0; i < PlayerManager.marathonsDone.Length; i ++){
			if(PlayerManager.marathonsDone[i] == false){
				PlayerPrefs.SetInt("marathon" + i + "Done", 0);
			} else {
				PlayerPrefs.SetInt("marathon" + i + "Done", 1);
			}
		}
		for(int i = 0; i < PlayerManager.skinsUnlocked.Length; i ++){
			if(PlayerManager.skinsUnlocked[i] == false){
				PlayerPrefs.SetInt("skin" + i + "Unlocked", 0);
			} else {
				PlayerPrefs.SetInt("skin" + i + "Unlocked", 1);
			}
		}
		if(PlayerManager.controlsSet == false){
			PlayerPrefs.SetInt("controlsSet", 0);
		} else {
			PlayerPrefs.SetInt("controlsSet", 1);
		}
		if(PlayerManager.controlWithSwipes == false){
			PlayerPrefs.SetInt("controlWithSwipes", 0);
		} else {
			PlayerPrefs.SetInt("controlWithSwipes", 1);
		}

		PlayerPrefs.SetInt ("DailyQuestDay", dailyQuestDay);
		if (dailyRewardClaimed) {
			PlayerPrefs.SetInt ("dailyRewardClaimed", 1);
		} else {
			PlayerPrefs.SetInt ("dailyRewardClaimed", 0);
		}
		PlayerPrefs.SetInt ("packRank", packRank);
		// Reads quests[i] by index, which relies on keys running contiguously from 0.
		for (int i = 0; i < quests.Count; i ++) {
			PlayerPrefs.SetFloat("QuestTotal" + i, quests [i].total);
			PlayerPrefs.SetFloat("QuestProgress" + i, quests [i].dailyProgress);
		}
		for(int i = 0; i < dailyQuests.Length; i ++){
			PlayerPrefs.SetInt("DailyQuest" + i, dailyQuests[i]);
		}
		for(int i = 0; i < bonusLevelPercent.Length; i ++){
			PlayerPrefs.SetInt("bonusLevel" + i + "Score", bonusLevelPercent[i]);
			PlayerPrefs.SetInt("bonusLevel" + i + "Stars", bonusLevelStars[i]);

			// Persists the bonus dates so that LoadGame can replace the today stamps set by
			// CreateStageData.
			PlayerPrefs.SetInt("bonusLevel" + i + "Day", bonusLevelDates[i]);
			PlayerPrefs.SetInt("bonusLevel" + i + "Year", bonusLevelYears[i]);
		}

		PlayerPrefs.SetInt ("startDay", startDay);
		PlayerPrefs.SetInt ("endDay", endDay);

		PlayerPrefs.SetInt ("dailyBonusUnlockDay", dailyBonusUnlockDay);
		PlayerPrefs.SetInt ("currentBonus", currentBonus);
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so an empty store, such as one left after
	/// ClearSave, takes the first-run branch.
	/// </summary>
	public static void LoadGame(){
		Debug.Log ("LOAD GAME");

		// First run: seeds defaults and saves them, then returns without reading any other keys or
		// reloading the scene.
		if(PlayerPrefs.GetInt("firstOpen") == 0) {
			PlayerPrefs.SetInt ("firstOpen", 1);
			//Seed playerprefs
			PlayerManager.adWatchedTime = DateTime.Now.AddMinutes(-31);
			SceneSwitcher.adLastSeen = DateTime.Now.AddMinutes(-31);
			// With dailyQuestDay still -1, this keeps the starting ids 0–3 and stamps today;
			// SaveGame then writes everything.
			GetDailyQuests ();
			SaveGame ();
			initialLoadDone = true;
			return;
		} 
		PlayerManager.coins = PlayerPrefs.GetInt ("coins");
		PlayerManager.badges = PlayerPrefs.GetInt ("badges");
		PlayerManager.stars = PlayerPrefs.GetInt ("stars");

		PlayerManager.commonPacks = PlayerPrefs.GetInt("commonPacks");
		PlayerManager.uncommonPacks = PlayerPrefs.GetInt("uncommonPacks");
		PlayerManager.rarePacks = PlayerPrefs.GetInt("rarePacks");
		PlayerManager.ultraRarePacks = PlayerPrefs.GetInt("ultraRarePacks");
		PlayerManager.legendaryPacks = PlayerPrefs.GetInt("legendaryPacks");
		
		PlayerManager.skin = PlayerPrefs.GetInt ("skin");
		PlayerManager.todoList = PlayerPrefs.GetInt ("todoList");
		PlayerManager.facebookActive = PlayerPrefs.GetInt ("facebookActive");
		
		PlayerManager.adFree = PlayerPrefs.GetInt ("adFree");
		PlayerManager.countdownWatched = PlayerPrefs.GetInt ("countdownWatched");
		//Last ad seen
		PlayerManager.adWatchedTime = new DateTime (PlayerPrefs.GetInt ("adWatchedTime5"), PlayerPrefs.GetInt ("adWatchedTime4"), PlayerPrefs.GetInt ("adWatchedTime3"),
		                                            PlayerPrefs.GetInt ("adWatchedTime2"), PlayerPrefs.GetInt ("adWatchedTime1"), PlayerPrefs.GetInt ("adWatchedTime0"));
		// Restores the per-level values for indices 0–35, matching the range SaveGame writes.
		for(int i = 0; i < levelsComplete.Length; i++){
			if(PlayerPrefs.GetInt("level" + i + "Complete") == 0){
				levelsComplete[i] = false;
			} else {
				levelsComplete[i] = true;
			}
			levelDeaths[i] = PlayerPrefs.GetInt("level" + i + "Deaths");
			for(int j = 0; j < levelStarsGot[i].Length; j ++){
				if(PlayerPrefs.GetInt("level" + i + "Star" + j) == 0){
					levelStarsGot[i][j] = false;
				} else {
					levelStarsGot[i][j] = true;
				}
			}
		}				
		// The saved day and year overwrite the today stamps set by CreateStageData.
		for(int i = 0; i < bonusLevelStars.Length; i ++){
			bonusLevelPercent[i] = PlayerPrefs.GetInt("bonusLevel" + i + "Score");
			Debug.Log("Bonus " + i + ": " + bonusLevelPercent[i]);
			bonusLevelStars[i] = PlayerPrefs.GetInt("bonusLevel" + i + "Stars");

			bonusLevelDates[i] = PlayerPrefs.GetInt("bonusLevel" + i + "Day");
			bonusLevelYears[i] = PlayerPrefs.GetInt("bonusLevel" + i + "Year");
		}
		for(int i= 0; i < PlayerManager.prizesFound.Length; i ++){
			if(PlayerPrefs.GetInt("level" + i + "Gift") == 0){
				PlayerManager.prizesFound[i] = false;
			} else {
				PlayerManager.prizesFound[i] = true;
			}
		}
		for(int i = 0; i < actsPurchased.Length; i ++){
			if(PlayerPrefs.GetInt("act" + i + "Purchased") == 0){
				actsPurchased[i] = false;
			} else {				
				actsPurchased[i] = true;
			}
		}
		for(int i = 0; i < actsUnlocked.Length; i ++){
			actsUnlocked[i] = PlayerPrefs.GetInt("act" + i + "Unlocked");
		}
		for(int i = 0; i < bonusUnlocked.Length; i ++){
			bonusUnlocked[i] = PlayerPrefs.GetInt("bonus" + i + "Unlocked");
		}
		for(int i = 0; i < PlayerManager.helpSeen.Length; i ++){
			PlayerManager.helpSeen[i] = PlayerPrefs.GetInt("help" + i + "Seen");
		}
		for(int i= 0; i < PlayerManager.marathonsDone.Length; i ++){
			if(PlayerPrefs.GetInt("marathon" + i + "Done") == 0){
				PlayerManager.marathonsDone[i] = false;
			} else {
				PlayerManager.marathonsDone[i] = true;
			}
		}
		for(int i= 0; i < PlayerManager.skinsUnlocked.Length; i ++){
			if(PlayerPrefs.GetInt("skin" + i + "Unlocked") == 0){
				PlayerManager.skinsUnlocked[i] = false;
			} else {
				PlayerManager.skinsUnlocked[i] = true;
			}
		}
		if(PlayerPrefs.GetInt("controlsSet") == 0){
			PlayerManager.controlsSet = false;
		} else {
			PlayerManager.controlsSet = true;
		}
		if(PlayerPrefs.GetInt("controlWithSwipes") == 0){
			PlayerManager.controlWithSwipes = false;
		} else {
			PlayerManager.controlWithSwipes = true;
		}

		dailyQuestDay = PlayerPrefs.GetInt ("DailyQuestDay");
		if (PlayerPrefs.GetInt ("dailyRewardClaimed") == 0) {
			dailyRewardClaimed = false;
		} else {
			dailyRewardClaimed = true;
		}

		// Restores each quest's lifetime total and daily progress by contiguous index.
		for(int i = 0; i < quests.Count; i ++){
			quests[i].total = PlayerPrefs.GetFloat("QuestTotal" + i);
			quests[i].dailyProgress = PlayerPrefs.GetFloat("QuestProgress" + i);
		}
		// Read back as saved; GetDailyQuests below may still replace it if a new day has started.
		packRank = PlayerPrefs.GetInt ("packRank");

		startDay = PlayerPrefs.GetInt ("startDay");
		endDay = PlayerPrefs.GetInt ("endDay");

		dailyBonusUnlockDay = PlayerPrefs.GetInt ("dailyBonusUnlockDay");
		currentBonus = PlayerPrefs.GetInt ("currentBonus");

		//New day since last bonus, clear off the bonus.
		if (currentBonus > 0) {
			// The session ends once today's day of year is past endDay; with endDay 40 and today
			// on day 41, it is cleared.
			if(DateTime.Today.DayOfYear > endDay){
				currentBonus = 0;
				startDay = -1;
				Debug.Log ("New bonus session 101");
			}
			else if(endDay > 364){
				//New year
				if(DateTime.Today.DayOfYear < startDay && 364 + DateTime.Today.DayOfYear > endDay){
					currentBonus = 0;
					startDay = -1;
					Debug.Log ("New bonus session 102");
				}
			}
		}

		// RefreshHiddenCharacters runs before TotalStars, so its all-stars check sees the stars
		// value read from PlayerPrefs.
		RefreshHiddenCharacters ();
		GetDailyQuests ();
		TotalStars ();

		initialLoadDone = true;
		// Reloads the active scene once loading is complete; the first-run branch returns before
		// reaching this.
		Application.LoadLevel (Application.loadedLevelName);
	}
	
	//CLEAR SAVE
	public static void ClearSave() {
		// Clears every key, including firstOpen, so the next LoadGame follows the first-run path.
		PlayerPrefs.DeleteAll();
		// Try to log out without calling a method before log in is done, which cause an exception error
		if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn) {
			Facebook.Unity.FB.LogOut();
		}
		// Quit game
		Application.Quit();
	}

	/// <summary>
	/// Has three cases: no quests given yet (keep the current ids and stamp today), same saved day
	/// (reload the saved ids), or a new day (draw four new ids, reset their progress and recompute
	/// packRank).
	/// </summary>
	public static void GetDailyQuests() {
		if (dailyQuestDay == -1) {
			//First dailies for player
			//Keep the quests we've already generated.
			Debug.Log ("FIRST DAILIES!");
			dailyQuestDay = DateTime.Today.DayOfYear;
			return;
		} 

		// Re-reads the saved day instead of using the value already in memory.
		dailyQuestDay = PlayerPrefs.GetInt ("DailyQuestDay");
		if (dailyQuestDay == DateTime.Today.DayOfYear) {
			//Same day, reload today's quests
			for(int i = 0; i < dailyQuests.Length; i ++){
				dailyQuests[i] = PlayerPrefs.GetInt("DailyQuest" + i);
			}
			Debug.Log ("OLD DAILIES!");
		}else{
			Debug.Log ("NEW DAILIES!");

			//Assign new random daily quests
			List<int> all = new List<int>();
			for(int i = 0; i < quests.Count; i ++){
				all.Add (i);
			}
			for(int i = 0; i < dailyQuests.Length; i ++){
				// Random.Range with integer arguments excludes its maximum, so r lies between 0
				// and all.Count-1; removing each pick makes the four ids distinct.
				int r = UnityEngine.Random.Range(0, all.Count);
				dailyQuests[i] = all[r];
				quests[all[r]].dailyProgress = 0;
				all.RemoveAt(r);
			}
			dailyQuestDay = DateTime.Today.DayOfYear;
			dailyRewardClaimed = false;

			//Adjust rank
			int dailyQuestsTotal = 0;
			// Sums the difficulties: below 5 gives rank 0, below 10 gives rank 1, otherwise rank
			// 2. Example: difficulties 1, 2, 3 and 5 give 11, so rank 2.
			for(int i = 0; i < dailyQuests.Length; i ++){
				dailyQuestsTotal += quests[dailyQuests[i]].difficulty;
			}
			if(dailyQuestsTotal < 5){
				packRank = 0;
			} else if(dailyQuestsTotal < 10){
				packRank = 1;
			} else {
				packRank = 2;
			}
			// Saves the new draw so that a reload on the same day reuses it.
			SaveGame ();
		}

	}
	public static int GetUnopenedPacks(){
		return commonPacks + uncommonPacks + rarePacks + ultraRarePacks + legendaryPacks;
	}
	/// <summary>
	/// Counts the picked dailies whose progress is still below required.
	/// </summary>
	public static int GetUnfinishedQuests(){
		int unfinished = 0;
		for(int i = 0; i < dailyQuests.Length; i ++){
			if(quests[dailyQuests[i]].dailyProgress < quests[dailyQuests[i]].required){
				unfinished ++;
			}
		}
		return unfinished;
	}
	/// <summary>
	/// Tier -1 counts every unlocked skin; any other tier counts unlocked skins whose parsed rank
	/// equals it.
	/// </summary>
	public static int CharactersUnlocked(int Tier = -1){
		int unlocked = 0;
		for(int i = 0; i < skinsUnlocked.Length; i ++){
			if(Tier == -1){
				if(skinsUnlocked[i]){ unlocked ++; }
				continue;
			}
			if(int.Parse(skinDetails[i][(int)CharacterInfo.RANK]) == Tier && skinsUnlocked[i]){
				unlocked ++;
			}
		}
		return unlocked;
	}
	/// <summary>
	/// Counts every skin of the given rank whether or not it is unlocked; Tier 5 gives 4, for ids
	/// 75–78.
	/// </summary>
	public static int CharactersInTier(int Tier = 0){
		int unlocked = 0;
		for(int i = 0; i < skinsUnlocked.Length; i ++){
			if(int.Parse(skinDetails[i][(int)CharacterInfo.RANK]) == Tier){
				unlocked ++;
			}
		}
		return unlocked;
	}
	/// <summary>
	/// True only if each of the act's four levels has at least 3 stars.
	/// </summary>
	public static bool GetAllStarsInAct(int Act = 0){
		bool qualified = true;;
		for(int i = (Act * 4); i < ((Act * 4) + 4); i ++){
			if(levelStars[i] < 3){
				qualified = false;
			}
		}
		return qualified;
	}

	/// <summary>
	/// Cycles through 0 to 11, wrapping after 11.
	/// </summary>
	public static void ChangeSkin(){
		skin ++;
		if(skin > 11){ skin = 0; }
	}
	/// <summary>
	/// Maps days 0–23 to a bonus type code and returns 0 for any other day; it pairs with
	/// GetDailyBonusAmount at the same index, so day 13 gives type 1 with amount 2500.
	/// </summary>
	public static int GetDailyBonusType(int Day){
		switch(Day){
		case 0:
			return 1;
		case 1:
			return 0;
		case 2:
			return 1;
		case 3:
			return 4;
		case 4:
			return 1;
		case 5:
			return 0;
		case 6:
			return 5;
		case 7:
			return 1;
		case 8:
			return 0;
		case 9:
			return 6;
		case 10:
			return 1;
		case 11:
			return 0;
		case 12:
			return 1;
		case 13:
			return 1;
		case 14:
			return 4;
		case 15:
			return 1;
		case 16:
			return 1;
		case 17:
			return 0;
		case 18:
			return 1;
		case 19:
			return 4;
		case 20:
			return 5;
		case 21:
			return 1;
		case 22:
			return 0;
		case 23:
			return 6;
		default:
			return 0;
		}
	}
	/// <summary>
	/// Uses the same day indices as GetDailyBonusType; days outside 0–23 give 0.
	/// </summary>
	public static int GetDailyBonusAmount(int Day){
		switch(Day){
		case 0:
			return 150;
		case 1:
			return 1;
		case 2:
			return 250;
		case 3:
			return 1;
		case 4:
			return 150;
		case 5:
			return 1;
		case 6:
			return 1;
		case 7:
			return 150;
		case 8:
			return 1;
		case 9:
			return 1;
		case 10:
			return 150;
		case 11:
			return 1;
		case 12:
			return 150;
		case 13:
			return 2500;
		case 14:
			return 1;
		case 15:
			return 150;
		case 16:
			return 150;
		case 17:
			return 1;
		case 18:
			return 200;
		case 19:
			return 1;
		case 20:
			return 1;
		case 21:
			return 500;
		case 22:
			return 2;
		case 23:
			return 1;
		default:
			return 0;
		}
	}
	/// <summary>
	/// False while fewer than 30 minutes have passed since adWatchedTime, or when no Admob instance
	/// exists; 29.5 minutes still returns false.
	/// </summary>
	public static bool CanShowAd(){
		Debug.Log ("Last ad shown: " + (DateTime.Now - adWatchedTime).TotalMinutes + " minutes ago");

		if ((DateTime.Now - adWatchedTime).TotalMinutes < 30 || admob.Admob.Instance () == null) {
			return false;
		}

		return true;
	}
	/// <summary>
	/// Only ever sets flags to true, so a hidden skin, once unlocked, stays unlocked.
	/// </summary>
	public static void RefreshHiddenCharacters(){
		//100% bonus levels
		if (bonusLevelPercent [1] == 100) {
			skinsUnlocked[75] = true;
		}
		//Finished the Vexation
		if (levelsComplete [35]) {
			skinsUnlocked[76] = true;
		}
		//Got all 3 stars on all levels
		if ((levelsComplete.Length + bonusLevelStars.Length) * 3f == stars) {
			skinsUnlocked[77] = true; 
		}
		//Got all gifts in game
		if (GetAllGiftsFound () >= totalGifts) {
			skinsUnlocked[78] = true;
		}
	}
	/// <summary>
	/// Counts every skin below rank 5, plus each rank-5 skin that is unlocked: 75 with none of the
	/// hidden ones unlocked, 79 with all of them.
	/// </summary>
	public static int GetKnownPlayersLength(){
		int unlocked = 0;
		for(int i = 0; i < skinsUnlocked.Length; i ++){
			if(int.Parse(skinDetails[i][(int)CharacterInfo.RANK]) < 5){
				unlocked ++;
				continue;
			}
			if(skinsUnlocked[i]){ unlocked ++; }
		}
		return unlocked;
	}


}
