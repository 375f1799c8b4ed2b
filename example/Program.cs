// The host: plays Unity's part for the game's scripts. It registers the stage "Stage1" (Stage1.cs),
// loads it, steps the frame loop, presses the arrow keys at the times given on the command line,
// and prints what the game's own code did. Progress is saved in vex-save.prefs, so a second run
// starts from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;

public static class Program
{
	const string Usage = "usage: dotnet run --project example -- [seconds:Key ...]   (Key: UpArrow, DownArrow, LeftArrow, RightArrow; e.g. 1.5:UpArrow 4:DownArrow)";
	static readonly KeyCode[] Keys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

	public static int Main(string[] args)
	{
		List<(float time, KeyCode key)> presses = new List<(float, KeyCode)>();
		foreach (string arg in args)
		{
			string[] parts = arg.Split(':');
			if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float time) || time < 0
				|| !Enum.TryParse(parts[1], out KeyCode key) || !Keys.Contains(key))
			{
				Console.WriteLine(Usage);
				return 2;
			}
			presses.Add((time, key));
		}

		string save = Path.GetFullPath("vex-save.prefs");
		Host.Reset(save);
		Stage1.Register();
		Console.WriteLine(PlayerPrefs.GetInt("firstOpen") == 1
			? $"Continuing from the saved progress in {save}: {PlayerPrefs.GetInt("coins")} coins, stage 1 {(PlayerPrefs.GetInt("level1Complete") == 1 ? "complete" : "not complete")}."
			: $"New game (progress is saved in {save}).");

		Console.WriteLine(Play.Run(presses, Console.WriteLine));
		return 0;
	}
}
