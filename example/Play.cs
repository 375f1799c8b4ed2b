// Plays "Stage1" from its start: steps frames, presses keys at their times, and reports what the
// game's code did (coins, checkpoints, deaths and respawns, completion, stars, the saved totals).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityHost;

public static class Play
{
	/// <summary>
	/// Seconds per stepped frame; the run time after n frames is n × 0.02, so 50 frames make 1.00
	/// s.
	/// </summary>
	public const float FrameTime = 0.02f;

	public static string Run(IEnumerable<(float time, KeyCode key)> presses, Action<string> log, float limit = 40)
	{
		Host.LoadScene("Stage1");
		// Sorted by time so the queue drains from its front: a press at 1.5 s goes out on the
		// first pass where t has reached 1.5, before that pass's frame is stepped.
		Queue<(float time, KeyCode key)> due = new Queue<(float, KeyCode)>(presses.OrderBy(p => p.time));
		HashSet<int> reached = new HashSet<int>();
		// dead starts true, so the first frame with a live player logs "spawned"; spawned then
		// stays true, and every later revival reads as a respawn.
		bool dead = true, complete = false, spawned = false;
		int frames = 0;
		float t = 0, completedAt = -1;
		// Besides the time limit and a quit request, the loop also ends two seconds after
		// completion, so frames keep running briefly once the stage is done.
		while (t < limit && !Host.QuitRequested && (completedAt < 0 || t < completedAt + 2))
		{
			while (due.Count > 0 && due.Peek().time <= t) Host.PressKey(due.Dequeue().key);
			Host.Step(1, FrameTime);
			t = ++frames * FrameTime;
			LevelManager lm = LevelManager.instance;
			// Until the LevelManager and its player exist there is nothing to report, so the frame
			// is only stepped.
			if (lm == null || lm.player == null) continue;

			// reached.Add is false for a number already seen, so each checkpoint is logged once,
			// on the first frame it shows as collected.
			foreach (Checkpoint c in Checkpoints().Where(c => c.collected && reached.Add(c.checkpoint)))
				log($"{t,6:0.00}s  {(c.startCheckpoint ? "start checkpoint" : "checkpoint " + c.checkpoint)} reached ({lm.coins} coins so far)");
			if (lm.playerDead != dead)
			{
				dead = lm.playerDead;
				if (dead && !complete) log($"{t,6:0.00}s  died at x = {lm.player.transform.position.x:0.0} (deaths: {lm.deaths})");
				else if (!dead) log($"{t,6:0.00}s  {(spawned ? "respawned at the checkpoint" : "spawned")} at x = {lm.player.transform.position.x:0.0} ({lm.coins} coins)");
				spawned = true;
			}
			if (!complete && PlayerManager.levelsComplete[1] && completedAt < 0 && lm.completeWindow != null && lm.completeWindow.activeSelf)
			{
				complete = true;
				completedAt = t;
				int[] reqs = PlayerManager.levelStarReqs[1];
				// One star for finishing, one for the coin requirement and one for the death
				// limit; with reqs[1] = 20 and reqs[2] = 3, 24 coins and 5 deaths give 1 + 1 + 0 =
				// 2.
				int stars = 1 + (lm.coins >= reqs[1] ? 1 : 0) + (lm.deaths <= reqs[2] ? 1 : 0);
				log($"{t,6:0.00}s  stage 1 complete: {lm.coins} coins, {lm.deaths} deaths, {stars} star{(stars == 1 ? "" : "s")} this run (finish; {reqs[1]} coins; at most {reqs[2]} deaths)");
			}
		}
		if (!complete) log($"{t,6:0.00}s  stage 1 not completed");
		// Turns the saved flags into 1-based names, so {true, false, true} gives "star 1, star 3".
		string[] got = PlayerManager.levelStarsGot[1].Select((g, i) => g ? "star " + (i + 1) : null).Where(s => s != null).ToArray();
		return $"Saved: {PlayerPrefs.GetInt("coins")} coins, stage 1 {(PlayerPrefs.GetInt("level1Complete") == 1 ? "complete" : "not complete")}"
			+ $", its deaths {PlayerPrefs.GetInt("level1Deaths")}, stars got: {(got.Length == 0 ? "none" : string.Join(", ", got))}.";
	}

	/// <summary>
	/// The start checkpoint, found by name, comes first, then every object tagged "Checkpoint";
	/// objects without a Checkpoint component are dropped.
	/// </summary>
	static IEnumerable<Checkpoint> Checkpoints()
	{
		GameObject start = GameObject.Find("Start Checkpoint");
		IEnumerable<GameObject> all = GameObject.FindGameObjectsWithTag("Checkpoint");
		if (start != null) all = all.Prepend(start);
		return all.Select(g => g.GetComponent<Checkpoint>()).Where(c => c != null);
	}
}
