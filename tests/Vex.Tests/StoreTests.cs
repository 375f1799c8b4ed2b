/*
 * Exercises the IAP screen and the options menu. OpenIAP loads stage select and calls CallIAP, and
 * Price reads a purchase button's "Value Text" by matching its "Name" label. While
 * NPBinding.Billing.purchasesPaid is false, purchases and restores grant nothing; once it is true,
 * packs grant badges, legendary packs or ad removal, and these are saved. OpenOptions loads the
 * main menu and opens options. The option buttons are found by object name and toggled to cover
 * power saver, audio, credits, Facebook and Google Play sign-out, ad removal, and a hold-to-clear
 * save.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using UnityStandardAssets.ImageEffects;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Vex.Tests
{
	public class StoreTests : GameTest
	{
		static IAPScreen OpenIAP()
		{
			Menus.StageSelect();
			Host.LoadScene("Stage Select");
			Host.Step();
			LevelManager.instance.CallIAP();
			Host.Step();
			return GameObject.Find("IAP").GetComponent<IAPScreen>();
		}

		/// <summary>
		/// Single throws if no button, or more than one button, carries the product name.
		/// </summary>
		static string Price(IAPScreen iap, string product) => iap.purchaseButtons.Single(b => b.transform.Find("Name").GetComponent<Text>().text == product).transform.Find("Value Text").GetComponent<Text>().text;

		[Fact]
		public void J12_TheIAPScreenShowsTheStorePrices_APurchaseIsRefusedUnpaid_APaidOneGrantsItsGoodsAndSaves()
		{
			IAPScreen iap = OpenIAP();
			// Prices start empty, so the test waits up to 1.5 seconds for them to fill.
			Assert.True(RunUntil(() => Price(iap, "Starter Pack") != "", 1.5f));
			Assert.Equal("$0.99", Price(iap, "Starter Pack"));
			Assert.Equal("$1.99", Price(iap, "Remove Ads"));
			// Once the prices are filled, UpdatePrices is no longer scheduled.
			Assert.False(iap.IsInvoking("UpdatePrices"));

			iap.BuyProduct("Hero's Pack");
			iap.BuyProduct("Remove Ads");
			// Unpaid purchases of both products must leave the badges and ad-free flag at zero.
			Assert.Equal((0, 0), (PlayerManager.badges, PlayerManager.adFree));
			iap.RestorePurchases();
			Assert.Equal(0, PlayerManager.adFree);

			NPBinding.Billing.purchasesPaid = true;
			iap.BuyProduct("Hero's Pack");
			Assert.Equal(100, PlayerManager.badges);
			iap.BuyProduct("Legend Pack");
			Assert.Equal(1, PlayerManager.legendaryPacks);
			iap.BuyProduct("Remove Ads");
			Assert.Equal(1, PlayerManager.adFree);
			Assert.False(iap.adFreeButton.activeSelf);
			Assert.Equal((100, 1, 1), (PlayerPrefs.GetInt("badges"), PlayerPrefs.GetInt("adFree"), PlayerPrefs.GetInt("legendaryPacks")));
		}

		[Fact]
		public void BadgePacksRiseInSize()
		{
			// Paid purchases are enabled before the screen opens, so every pack in the loop grants
			// its goods.
			NPBinding.Billing.purchasesPaid = true;
			IAPScreen iap = OpenIAP();
			int before = 0;
			// Each pack must give more badges than the one before it; before starts at 0, so the
			// first pack has to give at least one.
			foreach (string pack in new[] { "Starter Pack", "Standard Pack", "Premium Pack", "Hero's Pack", "Winner's Pack", "Champ's Pack" })
			{
				int badges = PlayerManager.badges;
				iap.BuyProduct(pack);
				Assert.True(PlayerManager.badges - badges > before);
				before = PlayerManager.badges - badges;
			}
		}

		static OptionButton Option(string name) => GameObject.Find(name).GetComponent<OptionButton>();

		static void OpenOptions()
		{
			Menus.MainMenu();
			Host.LoadScene("Main Menu");
			Host.Step();
			LevelManager.instance.CallOptions();
			// Two steps let the options UI appear before any button is looked up.
			Host.Step(2);
		}

		[Fact]
		public void J13_OptionsToggleByName_PowerSaverAudioCreditsFacebookRemoveAds_AndAHeldClearSaveWipesAndQuits()
		{
			// The Facebook login happens before options open, so the Facebook option shows "On".
			FB.Init();
			FB.LogInWithReadPermissions(new[] { "public_profile" });
			PlayerManager.coins = 99;
			PlayerManager.SaveGame();
			OpenOptions();
			// PlayerManager.android is not set in this test, so the Google Play option is absent.
			Assert.Null(GameObject.Find("Google Play"));
			Assert.Equal("$1.99", Option("Remove Ads").activeText.text);

			Option("Power Saver Mode").ToggleOption();
			Assert.True(PlayerManager.powerSaver);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.False(Camera.main.GetComponent<BloomOptimized>().enabled);
			Option("Power Saver Mode").ToggleOption();
			// Turning power saver off restores 50 fps and bloom.
			Assert.Equal(50, Application.targetFrameRate);
			Assert.True(Camera.main.GetComponent<BloomOptimized>().enabled);

			Option("Audio").ToggleOption();
			Assert.True(AudioListener.pause);
			Assert.Equal("Off", Option("Audio").activeText.text);

			Option("Credits").ToggleOption();
			Host.Run(1);
			// After a second, the credits panel must have moved into the x range -570 to -540.
			Assert.InRange(GameObject.Find("Panel").GetComponent<RectTransform>().anchoredPosition.x, -570, -540);
			LevelManager.instance.BackButton();
			Assert.False(OptionButton.creditsOpen);

			Assert.Equal("On", Option("Facebook").activeText.text);
			Option("Facebook").ToggleOption();
			Assert.False(FB.IsLoggedIn);
			Assert.Equal("Not logged into Facebook", Option("Facebook").optionTitle.text);

			Option("Remove Ads").ToggleOption();
			Assert.Equal(0, PlayerManager.adFree);
			Option("Restore Purchases").ToggleOption();
			Assert.Equal(0, PlayerManager.adFree);

			OptionButton clear = Option("Clear Save");
			// Held for 1.5 seconds, the progress fill must be between 0.4 and 0.6, and releasing
			// early must leave the saved 99 coins in place.
			clear.StartHold();
			Host.Run(1.5f);
			Assert.InRange(clear.timedProgress.fillAmount, 0.4f, 0.6f);
			clear.EndHold();
			Host.Run(0.5f);
			Assert.Equal(99, PlayerPrefs.GetInt("coins"));
			// A longer hold deletes the "coins" key and asks the host to quit.
			clear.StartHold();
			Host.Run(3.1f);
			Assert.False(PlayerPrefs.HasKey("coins"));
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void OnAndroidGooglePlayShowsAndSignsOut_RemoveAdsIsHiddenOnceAdFree()
		{
			// Android mode and ad-free status are saved before options open, so Remove Ads is
			// hidden and Google Play is shown.
			PlayerManager.android = true;
			PlayerManager.adFree = 1;
			PlayerManager.SaveGame();
			NPBinding.GameServices.LocalUser.Authenticate(null);
			OpenOptions();
			Assert.Null(GameObject.Find("Remove Ads"));
			Option("Google Play").ToggleOption();
			Assert.False(NPBinding.GameServices.LocalUser.IsAuthenticated);
			Assert.Equal("Not logged into Google Play", Option("Google Play").optionTitle.text);
		}
	}
}
