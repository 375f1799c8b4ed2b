// Stand-in for UnityEngine.SocialPlatforms: the game only imports the namespace. A plain stand-in, not Unity.
namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global, FriendsOnly }
}
