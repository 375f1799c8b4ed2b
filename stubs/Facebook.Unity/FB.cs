// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, a local sign-in with the asked
// permissions (answered on the next frame, as the SDK answers after its dialog), log out, feed share
// and app events, all on this machine. A plain stand-in written for this project, not the Facebook
// SDK: nothing reaches Facebook.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult { string Error { get; } bool Cancelled { get; } }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }

	class Result : ILoginResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class FB
	{
		/// <summary>App events logged, in order (name and value).</summary>
		public static readonly List<(string name, float? value)> LoggedEvents = new List<(string, float?)>();
		/// <summary>Feed shares, in order, with all they were given.</summary>
		public static readonly List<(Uri link, string name, string caption, string description)> Shares = new List<(Uri, string, string, string)>();
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}
		public static void ActivateApp() => LoggedEvents.Add(("fb_mobile_activate_app", null));

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (!IsInitialized) throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
			List<string> asked = (permissions ?? Enumerable.Empty<string>()).ToList();
			UnityEngine.World.AnswerLater(0, () =>
			{
				AccessToken token = AccessToken.CurrentAccessToken;
				AccessToken.CurrentAccessToken = new AccessToken
				{
					UserId = token?.UserId ?? "local-user",
					Permissions = (token?.Permissions ?? Enumerable.Empty<string>()).Union(asked).ToList()
				};
				callback?.Invoke(new Result());
			});
		}
		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Shares.Add((link, linkName, linkCaption, linkDescription));
			callback?.Invoke(new Result());
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) => LoggedEvents.Add((logEvent, valueToSum));

		/// <summary>Back to a fresh install: not initialised, logged out, nothing recorded.</summary>
		public static void ResetStandIn() { IsInitialized = false; AccessToken.CurrentAccessToken = null; LoggedEvents.Clear(); Shares.Clear(); }
	}
}
