// Stand-in for VoxelBusters Native Plugins (NPBinding, VoxelBusters.NativePlugins, VoxelBusters.Utility):
// game services with a local player and local leaderboards, a billing store that lists the
// products it is asked for and answers every purchase unpaid, and Rate My App. A plain stand-in
// written for this project, not the VoxelBusters plugin: no store or game service is reached.
using System;
using System.Collections.Generic;
using System.Linq;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	public static GameServices GameServices { get; private set; } = new GameServices();
	public static Billing Billing { get; private set; } = new Billing();
	public static Utility Utility { get; private set; } = new Utility();
	/// <summary>A fresh device: signed out, no scores, nothing bought.</summary>
	public static void ResetStandIn() { GameServices = new GameServices(); Billing = new Billing(); Utility = new Utility(); }
}

namespace VoxelBusters.Utility
{
	public static class StringExtensions
	{
		public static string GetPrintableString(this string value) => value ?? "NULL";
	}
}

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardUserScope { GLOBAL, FRIENDS_ONLY }
	public enum eLeaderboardPageDirection { NEXT, PREVIOUS }
	public delegate void LoadScoreCompletion(Score[] _scores, Score _localUserScore, string _error);

	public class User
	{
		public string Identifier { get; internal set; }
		public string Alias { get; internal set; }
		public override string ToString() => "[User: Identifier=" + Identifier + ", Alias=" + Alias + "]";
	}

	public class LocalUser : User
	{
		public bool IsAuthenticated { get; private set; }
		/// <summary>
		/// Succeeds at once, with no dialog or network, and gives every player the same identifier
		/// and alias; a real sign-in goes through the platform's game service and can fail.
		/// </summary>
		public void Authenticate(Action<bool, string> onCompletion)
		{
			IsAuthenticated = true;
			Identifier = "local-player"; Alias = "You";
			onCompletion?.Invoke(true, null);
		}
		public void SignOut(Action<bool, string> onCompletion)
		{
			IsAuthenticated = false;
			onCompletion?.Invoke(true, null);
		}
	}

	public class Score
	{
		public User User { get; internal set; }
		public long Value { get; internal set; }
		public long Rank { get; internal set; }
		public string FormattedValue => Value.ToString();
		public override string ToString() => "[Score: " + User?.Alias + " " + Value + " rank " + Rank + "]";
	}

	public class GameServices
	{
		// Each leaderboard keeps one score per player; lower is better, as the game's leaderboards are times.
		internal readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		public LocalUser LocalUser { get; } = new LocalUser();
		public bool IsAvailable() => true;
		public Leaderboard CreateLeaderboardWithGlobalID(string globalID) => new Leaderboard(this, globalID);

		public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
		{
			if (!LocalUser.IsAuthenticated) { onCompletion?.Invoke(false, "The local user is not authenticated."); return; }
			Record(globalID, LocalUser.Alias, score);
			onCompletion?.Invoke(true, null);
		}
		internal void Record(string globalID, string alias, long score)
		{
			if (!boards.TryGetValue(globalID, out var board)) boards[globalID] = board = new Dictionary<string, long>();
			if (!board.TryGetValue(alias, out long best) || score < best) board[alias] = score;
		}
		internal Score[] Ranked(string globalID)
		{
			if (!boards.TryGetValue(globalID, out var board)) return new Score[0];
			return board.OrderBy(p => p.Value).Select((p, i) => new Score { User = new User { Alias = p.Key, Identifier = p.Key }, Value = p.Value, Rank = i + 1 }).ToArray();
		}
	}

	public class Leaderboard
	{
		readonly GameServices services;
		int page;
		public string GlobalIdentifier { get; }
		public int MaxResults { get; set; } = 25;
		public eLeaderboardUserScope UserScope { get; set; }
		public Score[] Scores { get; private set; }
		public Score LocalUserScore { get; private set; }
		internal Leaderboard(GameServices services, string globalID) { this.services = services; GlobalIdentifier = globalID; }

		public void LoadTopScores(LoadScoreCompletion onCompletion) { page = 0; Load(onCompletion); }
		public void LoadMoreScores(eLeaderboardPageDirection direction, LoadScoreCompletion onCompletion)
		{
			int pages = Math.Max(1, (services.Ranked(GlobalIdentifier).Length + MaxResults - 1) / MaxResults);
			page = Math.Max(0, Math.Min(pages - 1, page + (direction == eLeaderboardPageDirection.NEXT ? 1 : -1)));
			Load(onCompletion);
		}
		void Load(LoadScoreCompletion onCompletion)
		{
			Score[] all = services.Ranked(GlobalIdentifier);
			Scores = all.Skip(page * MaxResults).Take(MaxResults).ToArray();
			LocalUserScore = all.FirstOrDefault(s => services.LocalUser.IsAuthenticated && s.User.Alias == services.LocalUser.Alias);
			onCompletion?.Invoke(Scores, LocalUserScore, null);
		}
	}

	public class BillingProduct
	{
		public string Name { get; set; }
		public string ProductIdentifier { get; set; }
		public float Price { get; set; }
		public bool IsConsumable { get; set; }
		public string LocalizedPrice { get; internal set; }
	}

	public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }

	public class BillingTransaction
	{
		public string ProductIdentifier { get; internal set; }
		public eBillingTransactionState TransactionState { get; internal set; }
		public string Error { get; internal set; }
	}

	public class Billing
	{
		// Every purchase is answered unpaid unless a test sets this (tests see the stand-in's internals).
		internal bool purchasesPaid;
		readonly List<string> bought = new List<string>();
		public bool IsAvailable() => true;

		public void RequestForBillingProducts(BillingProduct[] products, Action<BillingProduct[], string> onCompletion)
		{
			// The shown price is always "$" plus Price to two decimals (for example, 0.99 gives
			// "$0.99"), not a price that the store localizes.
			foreach (BillingProduct p in products) p.LocalizedPrice = "$" + p.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			onCompletion?.Invoke(products, null);
		}
		public void BuyProduct(BillingProduct product, Action<BillingTransaction> onCompletion)
		{
			BillingTransaction t = new BillingTransaction { ProductIdentifier = product.ProductIdentifier };
			if (purchasesPaid) { t.TransactionState = eBillingTransactionState.PURCHASED; if (!product.IsConsumable) bought.Add(product.ProductIdentifier); }
			else { t.TransactionState = eBillingTransactionState.FAILED; t.Error = "Payment not made."; }
			onCompletion?.Invoke(t);
		}
		public void RestorePurchases(Action<BillingTransaction[], string> onCompletion)
		{
			onCompletion?.Invoke(bought.Select(id => new BillingTransaction { ProductIdentifier = id, TransactionState = eBillingTransactionState.RESTORED }).ToArray(), null);
		}
	}

	public class RateMyApp
	{
		public int ReviewsAsked { get; private set; }
		/// <summary>
		/// Only counts the request; unlike the plugin, no review prompt is shown.
		/// </summary>
		public void AskForReviewNow() => ReviewsAsked++;
	}

	public class Utility
	{
		public RateMyApp RateMyApp { get; } = new RateMyApp();
	}
}
