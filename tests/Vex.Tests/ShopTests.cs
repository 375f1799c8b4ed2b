/*
 * Runs pack purchases in the Shop scene end to end. OpenShop loads the scene once the player
 * sprites are ready, Spin opens a machine for a pack and waits for it to settle, and Winner picks
 * the item left on it. Tests then check coin and pack balances, unlocks saved to PlayerPrefs,
 * equipping, and the back-button order from machine to grid to previous scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Vex.Tests
{
	public class ShopTests : GameTest
	{
		static int Unlocked(int rank) => PlayerManager.CharactersUnlocked(rank);

		// The shop with the player's sprites loaded, as after the few seconds the Character Slot takes to load them
		static LevelManager OpenShop()
		{
			// The unlock help is marked seen and saved before the scene loads.
			PlayerManager.helpSeen[(int)HelpMessageEvent.UNLOCK] = 1;
			PlayerManager.SaveGame();
			Menus.Shop();
			Host.LoadScene("Shop");
			Assert.True(RunUntil(SlotItem.IsPlayerSpritesLoaded, 6));
			return LevelManager.instance;
		}

		static SlotMachine Spin(LevelManager lm, int pack)
		{
			lm.OpenSlotMachine(pack);
			SlotMachine machine = null;
			// Waits up to 1 for the newest machine in allSlots, then up to 12 for its Items
			// container to drop below three children.
			Assert.True(RunUntil(() => (machine = SlotMachine.allSlots.LastOrDefault()?.GetComponent<SlotMachine>()) != null, 1));
			Assert.True(RunUntil(() => machine.transform.Find("Items").childCount < 3, 12));
			return machine;
		}

		/// <summary>
		/// The winner is the only item parented to the machine itself; Single fails on none or
		/// several.
		/// </summary>
		static SlotItem Winner(SlotMachine machine) => machine.items.Select(i => i.GetComponent<SlotItem>()).Single(i => i.transform.parent == machine.transform);

		[Fact]
		public void J11_APackBoughtWithCoinsSpinsANewCharacter_WhichCanBeEquipped_TheGridSelectsIt_AndBackLeavesTheMachineThenTheShop()
		{
			PlayerManager.coins = 400;
			PlayerManager.lastScene = "Main Menu";
			Menus.MainMenu();
			LevelManager lm = OpenShop();
			// Button 1 shows the price of pack 2, so 400 coins less 250 leaves the 150 asserted
			// after the spin.
			Assert.Equal("250", lm.packButtons[1].transform.Find("Coins Text").GetComponent<Text>().text);
			Assert.Equal("0/" + PlayerManager.CharactersInTier(1), GameObject.Find("Uncommon Button").transform.Find("Progress Text").GetComponent<Text>().text);

			SlotMachine machine = Spin(lm, 2);
			Assert.Equal(150, PlayerManager.coins);
			SlotItem won = Winner(machine);
			int character = won.GetActualCharacter();
			Assert.Equal("1", PlayerManager.skinDetails[character][(int)CharacterInfo.RANK]);
			Assert.True(PlayerManager.skinsUnlocked[character]);
			Assert.Equal(1, Unlocked(1));
			Assert.Equal(1, PlayerPrefs.GetInt("skin" + character + "Unlocked"));
			Assert.Equal("1/" + PlayerManager.CharactersInTier(1), GameObject.Find("Uncommon Button").transform.Find("Progress Text").GetComponent<Text>().text);

			won.EquipCharacter();
			Assert.Equal(character, PlayerManager.skin);
			Assert.Equal(character, PlayerPrefs.GetInt("skin"));

			lm.BackButton();
			Assert.True(GameObject.Find("Canvas").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Slot_Machine_Silver_Exit"));
			Assert.True(RunUntil(() => !SlotMachine.slotMachineActive, 0.5f));
			GameObject.Find("Character Chooser").GetComponent<CharacterButton>().SelectCharacter(0);
			Host.Step(2);
			ShopButton[] grid = GameObject.Find("Common Characters").GetComponentsInChildren<ShopButton>();
			Assert.Equal(PlayerManager.CharactersInTier(0), grid.Length);
			grid.Single(b => b.skin == 0).ButtonPressed();
			Assert.Equal(0, PlayerManager.skin);
			// A locked character's button leaves the equipped skin unchanged.
			grid.First(b => !PlayerManager.skinsUnlocked[b.skin]).ButtonPressed();
			Assert.Equal(0, PlayerManager.skin);

			lm.BackButton();
			// The first back clears the selected tier to -1, and the second leaves the Shop.
			Assert.Equal(-1, CharacterButton.characterSelected);
			lm.BackButton();
			Assert.True(RunUntil(() => Host.SceneName == "Main Menu", 4));

			// The exited machine is gone: the next visit's pack spins a machine of its own
			lm = OpenShop();
			// Pack 1 costs 100 here, taking 150 to 50, and only this new machine is listed.
			Assert.Same(Spin(lm, 1).gameObject, Assert.Single(SlotMachine.allSlots));
			Assert.Equal(50, PlayerManager.coins);
		}

		[Fact]
		public void PacksCostCoinsOrAnOwnedPack_ARespinIsThirtyPercentOff_ShortOfCoinsTheIAPOpens_TheLegendPackGoesThroughBilling()
		{
			PlayerManager.coins = 250;
			PlayerManager.commonPacks = 1;
			LevelManager lm = OpenShop();
			Assert.Equal("USE", lm.packButtons[0].transform.Find("Coins Text").GetComponent<Text>().text);
			Spin(lm, 1);
			// An owned common pack makes the button read USE and is spent instead of coins.
			Assert.Equal((250, 0), (PlayerManager.coins, PlayerManager.commonPacks));
			lm.OpenSlotMachine(-1);
			// A respin (-1) costs 70, thirty percent off pack 1's 100.
			Assert.Equal(250 - 70, PlayerManager.coins);

			PlayerManager.coins = 10;
			lm.OpenSlotMachine(3);
			Assert.Equal(10, PlayerManager.coins);
			Assert.NotNull(GameObject.Find("IAP"));

			// Without a paid billing purchase, pack 5 adds nothing.
			lm.OpenSlotMachine(5);
			Assert.Equal(0, PlayerManager.legendaryPacks);
			NPBinding.Billing.purchasesPaid = true;
			lm.OpenSlotMachine(5);
			Assert.Equal(1, PlayerManager.legendaryPacks);
		}

		[Fact]
		public void ALegendaryPackWithEveryLegendAlreadyUnlockedIsANullWin()
		{
			// Every rank "4" character is unlocked first, so the legendary spin has nothing new to
			// award.
			for (int i = 0; i < PlayerManager.skinsUnlocked.Length; i++) if (PlayerManager.skinDetails[i][(int)CharacterInfo.RANK] == "4") PlayerManager.skinsUnlocked[i] = true;
			PlayerManager.legendaryPacks = 1;
			LevelManager lm = OpenShop();
			SlotMachine machine = Spin(lm, 5);
			Assert.True(Winner(machine).nullWin);
			Assert.Equal(0, PlayerManager.legendaryPacks);
			Assert.Equal(PlayerManager.CharactersInTier(4), Unlocked(4));
		}
	}
}
