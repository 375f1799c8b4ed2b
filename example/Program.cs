// The host: plays Unity's part for the game's scripts (see README). Filled in by the start issue.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("usage: dotnet run --project example -- [seconds:Key ...]");
		return 0;
	}
}
