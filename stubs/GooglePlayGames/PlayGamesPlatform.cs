// Stand-in for Google Play Games for Unity (GooglePlayGames): the game only imports the namespace.
// A plain stand-in, not Google's plugin.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
	}
}
