/*
 * Builds a village save by editing the start file and loading it from the menu, then talks to NPCs
 * and checks two things: the text dump that "screen" returns and the game's singletons. Load turns
 * a compact bag string and a list of dialog phases into GameTest.Play edits, and Play restarts the
 * host each time. Talk is the common first step of every test, and the Answer/Trade/Fix clicks
 * that follow depend on the dialog phase each NPC was given. A second Load in one test starts
 * again on a fresh host.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// J26 talk, J17 trade, J18 repair: a village save loaded from the menu, the player walks up to the NPC and talks.
public class DialogTests : GameTest
{
	/// <summary>
	/// The first three names are scene object names and also the ids written into the save;
	/// Merchant is a hierarchy path that is only passed to the look command.
	/// </summary>
	const string Trader = "npc_people_trader", Mechanic = "npc_people_mechanic", Healer = "npc_people_healer", Merchant = "noncombatants_vilage_trader_1/NPC";
	static int Money { get { return PlayerStats.Instance.Money; } }
	static bool InBag(string id, int count = 1) { return ItemsManager.Instance.ContainItemInBag(id, count); }
	/// <summary>
	/// This one-argument overload finds the live NPC in the scene; the three-argument Npc inherited
	/// from GameTest builds save XML instead, and Load calls that one.
	/// </summary>
	static PeopleController Npc(string id) { return GameObject.Find(id).GetComponent<PeopleController>(); }

	// The village in the story phase given: bag "id:count[:state];...", the pipe in slot 1 at half state, the trader,
	// mechanic, healer (and commandant, further) guarding in their dialog phases (dlg) and a villager merchant, all within
	// reach (2.5 m) of the player; loaded from the menu.
	void Load(int phase, int money, int health, string bag, int[] dlg, string outfit = "")
	{
		// Each non-empty "id:count[:state]" entry becomes a numbered item element, with state "1"
		// when it is left out; for example "weapon_axe:1:0.5" gives <item0 id="weapon_axe"
		// st="0.5" c="1"/>. An empty bag string gives no items, because the Where drops the single
		// empty piece before Select numbers them.
		string items = string.Concat(bag.Split(';').Where(s => s.Length > 0).Select((s, i) =>
		{
			string[] p = s.Split(':');
			return string.Format("<item{0} id=\"{1}\" st=\"{2}\" c=\"{3}\"/>", i, p[0], p.Length > 2 ? p[2] : "1", p[1]);
		}));
		// ids and places are paired by index, and dlg decides how many NPCs are written: new[] { 1
		// } writes only the trader, and more than four entries would index past these arrays.
		// Relative to the player at 100;50;300, the trader stands 2.5 m east, the mechanic 2.5 m
		// west and the healer 2.5 m north, while the commandant is far off.
		string[] ids = { Trader, Mechanic, Healer, "npc_people_comendant" };
		string[] places = { "102.5;50;300", "97.5;50;300", "100;50;302.5", "140;50;330" };
		// Edits apply in order; "bag=" and "characters/l1_vilage=" replace the whole inner XML, so
		// the start file's own bag and NPCs are dropped. The merchant's dialog phase is 1 from
		// story phase 16 on, otherwise 0.
		Play(60, "world/main@loc=l1_vilage", "world/nonCombatantsDialogs/noncombatants_vilage_trader_1@phase=" + (phase >= 16 ? 1 : 0), "params/main@health=" + health,
			"params/upgrade@money=" + money, "params/placement@pos=100;50;300", "slots/outfit@id=" + outfit, "slots/outfit@st=0.5", "slots/slot1@id=weapon_pipe",
			"slots/slot1@st=0.5", "bag=" + items, "characters/l1_vilage=" + string.Concat(dlg.Select((d, i) => Npc(ids[i], places[i], "agg=False", "st=3", "gPos=" + places[i], "gRot=0;0;0", "dPh=" + d))),
			"nonCombatants/l1_vilage=<npc name=\"noncombatants_vilage_trader_1\" pos=\"100;50;297.5\" rot=\"0;0;0\" got=\"True\" index=\"0\" date=\"06/10/2016 20:00:00\"/>",
			"behaviour@currentPhase=" + phase);
	}

	// Look at the NPC and press the action button ("Speak").
	static string Talk(string npc)
	{
		Run("look " + npc);
		// Checking the speak label before clicking makes a failed look show up as a clear
		// assertion failure, not as a later wrong screen.
		Assert.Contains("[Button] ActionButton: " + Ui("actionSpeak"), Run("screen"));
		Run("click ActionButton");
		return Run("screen");
	}

	[Fact]
	public void J26_TalkShowsNameLineAndNumberedAnswersFrozenUntilExit()
	{
		Load(19, 50, 40, "food_meat:2", new[] { 3, 2, 0, 6 });
		string screen = Talk(Trader);
		// A time scale of 0 while the dialog is open is the freeze the test name refers to.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("[Text] NpcName: " + NamesText.Instance.GetTextFromDict(Trader), screen);
		Assert.Contains(Npc(Trader).GetDialogPhrase("1.1").NPCPhrase, screen);
		Assert.Contains("[Button] Answer1: 1. " + Npc(Trader).GetDialogPhrase("1.1").PlayerAnswers[0].Title, screen);
		// Only the numbered prefix of the second answer is checked; clicking it closes this
		// dialog.
		Assert.Contains("[Button] Answer2: 2. ", screen);

		Run("click Answer2");
		Assert.False(DialogScreen.Instance.IsDialogVisible);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J26_LaunchAnswerAddsItsScriptWhichMovesTheStory()
	{
		Load(19, 50, 40, "nouse_case_kit:1", new[] { 3, 2, 0, 6 });
		// The mechanic is in dialog phase 2 and the kit is in the bag: the first Answer1 takes the
		// kit and shows the lost-items line, and the next two Answer1 clicks reach the answer that
		// adds SpeakWithHiller.
		Talk(Mechanic);
		Run("click Answer1");
		Assert.False(InBag("nouse_case_kit"));
		Assert.Contains(Ui("dialogsLostItems") + " [" + ItemsText.Instance.GetItemName("nouse_case_kit") + "]", Run("screen"));
		Run("click Answer1");
		Run("click Answer1");

		Assert.NotNull(PlayerStats.Instance.GetComponent<SpeakWithHiller>());
		Assert.Equal(StoryManager.StoryPhase.SpeakFirstWithHiller, StoryManager.Instance.CurrentPhase);
		Assert.Equal(1, Npc(Healer).NowDialogPhase);
		Assert.Equal(3, Npc(Mechanic).NowDialogPhase);
		// The story step writes its own named save into the test's saves folder.
		Assert.True(File.Exists(SavePath("speakFirstWithHiller")));
		Assert.False(DialogScreen.Instance.IsDialogVisible);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GetItemAndGiveMoneyAnswersThenTheTraderSendsToTheCommandant()
	{
		// Only the trader is written (phase 1); the commandant's phase is still read below, so it
		// must come from the start file's characters edit being replaced by this one NPC plus
		// whatever the story step sets.
		Load(10, 5, 100, "nouse_photo_quest:1;nouse_music_quest:1", new[] { 1 });
		Run("frames 60");
		Talk(Trader);
		Run("click Answer1");
		Assert.False(InBag("nouse_photo_quest") || InBag("nouse_music_quest"));
		Run("click Answer1");
		// 5 starting coins plus the 30 given equals 35, which matches the "[30]" line on screen.
		Assert.Equal(35, Money);
		Assert.Contains(Ui("dialogsGiveMoney") + " [30]", Run("screen"));
		Run("click Answer1");

		Assert.Equal(StoryManager.StoryPhase.DialogWithComendant, StoryManager.Instance.CurrentPhase);
		Assert.Equal(3, Npc(Trader).NowDialogPhase);
		Assert.Equal(3, Npc("npc_people_comendant").NowDialogPhase);
	}

	[Fact]
	public void GiveItemAnswerNeedsBagSpace()
	{
		// A full bag: the reward does not fit, the dialog closes with the no-space message and nothing is taken.
		Load(22, 5, 100, "food_meat:190;nouse_sprouts_for_healer:3", new[] { 3, 3, 3, 7 });
		Talk(Healer);
		Run("click Answer1");
		Assert.False(DialogScreen.Instance.IsDialogVisible);
		Assert.Contains("[Text] InventoryMessage: " + Ui("inventoryNoFreeSpace"), Run("screen"));
		// All three sprouts are still in the bag and the story phase has not moved, so the failed
		// answer changed nothing.
		Assert.True(InBag("nouse_sprouts_for_healer", 3));
		Assert.Equal(StoryManager.StoryPhase.GiveSproutsForHealer, StoryManager.Instance.CurrentPhase);
	}

	[Fact]
	public void HealCostsOneCoinOnlyWhenHurtAndAffordable()
	{
		Load(19, 1, 40, "", new[] { 3, 2, 0, 6 });
		Talk(Healer);
		// Money 1 and health 40: one coin heals to 100 and leaves 0. A second ask at full health
		// gives the not-needed line.
		Run("click Answer1");
		Assert.Equal(100, PlayerStats.Instance.Health);
		Assert.Equal(0, Money);
		Assert.Contains(Ui("dialogsHealing"), Run("screen"));
		Run("click Answer1");
		Assert.Contains(Ui("dialogsHealingNotNeed"), Run("screen"));

		// Load restarts the host with 0 coins, so the same answer leaves health at 40.
		Load(19, 0, 40, "", new[] { 3, 2, 0, 6 });
		Talk(Healer);
		Run("click Answer1");
		Assert.Equal(40, PlayerStats.Instance.Health);
		Assert.Contains(Ui("dialogsNotEnoughMoneyForHealing"), Run("screen"));
	}

	[Fact]
	public void J17_TradeBuysAndSellsWithMoneyAndBagOnScreen()
	{
		Load(19, 50, 100, "food_meat:2", new[] { 3, 2, 0, 6 });
		Talk(Trader);
		Run("click Answer1");
		Run("frames 60");
		Run("click TraderItems/Slot1");
		string screen = Run("screen");
		Assert.Contains("[Text] ItemName: " + ItemsText.Instance.GetItemName("bangage"), screen);
		Assert.Contains("[Text] ItemCost: " + string.Format(Ui("inventoryCost"), 10), screen);
		// This test never sets Advertisement.TestAdReady, and GameTest.Dispose resets it to false
		// after each test, so the ad button shows the need-internet label.
		Assert.Contains("[Button] AdsButton: " + Ui("needInternet"), screen);
		Run("click ActionSelected");
		// 50 - 10 for the bangage in trader slot 1.
		Assert.Equal(40, Money);
		Assert.True(InBag("bangage"));
		Assert.Contains("[Text] PlayerMoney: 40", Run("screen"));

		Run("click PlayerItems/Slot1");
		// One PlusCount from 1 makes 2 meat for 16, that is 8 each; 40 + 16 = 56.
		Run("click PlusCount");
		Assert.Contains("[Text] ItemCost: " + string.Format(Ui("inventoryCost"), 16), Run("screen"));
		Run("click ActionSelected");
		Assert.False(InBag("food_meat"));
		Assert.Contains("[Text] PlayerMoney: 56", Run("screen"));
	}

	// The worn axe in the bag and jacket worn, loaded from the save, leave the ones bought after new.
	[Fact]
	public void ItemsBoughtAfterALoadAreNew()
	{
		// The two purchases are appended after the axe, so the bag reads axe (0.5) and then two
		// new items (1 and 1).
		Load(19, 200, 100, "weapon_axe:1:0.5", new[] { 3, 2, 0, 6 }, "outfit_jacket");
		Talk(Trader);
		Run("click Answer1", "click TraderItems/Slot5", "click ActionSelected", "click TraderItems/Slot8", "click ActionSelected");
		Assert.Equal(new[] { 0.5f, 1, 1 }, ItemsManager.Instance.ItemsInInventory.ItemsInBag.Select(i => i.GetComponent<Item>().State));
	}

	[Fact]
	public void BuyChecksMoneyThenBagSpace()
	{
		Load(19, 30, 100, "food_meat:200", new[] { 3, 2, 0, 6 });
		Talk(Trader);
		Run("click Answer1");
		Run("click TraderItems/Slot2");
		// Trader slot 2 costs more than 30, so money fails first. Slot 1 is the 10-coin bangage,
		// which is affordable, but a 200-meat bag has no room, so the second alert is about space.
		Run("click ActionSelected");
		Assert.Contains("[Text] Alert: " + Ui("tradingNotMoney"), Run("screen"));
		Run("click TraderItems/Slot1");
		Run("click ActionSelected");
		Assert.Contains("[Text] Alert: " + Ui("tradingNotSpace"), Run("screen"));
		Assert.Equal(30, Money);
		Assert.False(InBag("bangage"));
	}

	[Fact]
	public void SellRulesPriceByStateCountLimitsAndWhatTheTraderBuys()
	{
		// Bag: worn axe, food x3, bolts (the trader's notBuy), the mechanic's kit (never sold).
		Load(19, 0, 100, "weapon_axe:1:0.5;food_meat:3;ammo_bolt:2;nouse_case_kit:1", new[] { 3, 2, 0, 6 });
		Talk(Trader);
		Run("click Answer1");
		// Bag order is axe, meat, bolts, kit, so Slot2 is the meat. Three PlusCount clicks stop at
		// the stack's 3, and MinCount brings it to 2, priced 16 (8 each).
		Run("click PlayerItems/Slot2");
		Run("click PlusCount");
		Run("click PlusCount");
		Run("click PlusCount");
		Assert.Contains("[Text] CountItems: 3", Run("screen"));
		Run("click MinCount");
		Assert.Contains("[Text] ItemCost: " + string.Format(Ui("inventoryCost"), 16), Run("screen"));
		Run("click PlayerItems/Slot1");
		// The half-worn axe sells for 30, and once it is sold money goes from 0 to 30.
		Assert.Contains("[Text] ItemCost: " + string.Format(Ui("inventoryCost"), 30), Run("screen"));
		Run("click ActionSelected");
		Assert.Equal(30, Money);
		foreach (string slot in new[] { "Slot2", "Slot3" })   // bolts and kit, now first two after the food
		{
			Run("click PlayerItems/" + slot);
			Assert.DoesNotContain("[Button] ActionSelected", Run("screen"));
		}

		// The villager merchant buys only what its buyList names: food, not the kit or the bolts.
		Run("click TradingPanel/ButtonClose");
		// With the trade panel closed, Answer2 ends the trader's dialog as in J26, so the merchant
		// 2.5 m south can be addressed.
		Run("click Answer2");
		Talk(Merchant);
		Run("click Answer1");
		// The trader name shows the raw id.
		Assert.Contains("[Text] TraderName: noncombatants_vilage_trader_1", Run("screen"));
		Run("click PlayerItems/Slot2");
		Assert.DoesNotContain("[Button] ActionSelected", Run("screen"));
		Run("click PlayerItems/Slot1");
		Run("click ActionSelected");
		// One meat sold to the merchant for 8: 30 + 8 = 38.
		Assert.Equal(38, Money);
	}

	[Fact]
	public void FinishedRewardedAdPaysOneToThreeAndWaitsTwentyMinutes()
	{
		// These make the rewarded ad ready and finished; Dispose puts both back afterwards.
		Advertisement.TestAdReady = true;
		Advertisement.TestShowResult = ShowResult.Finished;
		Load(19, 10, 100, "", new[] { 3, 2, 0, 6 });
		Talk(Trader);
		Run("click Answer1");
		Run("frames 60");
		Assert.Contains("[Button] AdsButton: " + Ui("tradingGetMoneyForAds"), Run("screen"));
		Run("click AdsButton");
		Run("frames 60");
		// Money started at 10, so the reward of 1 to 3 lands in 11..13, and the description
		// repeats that difference and 20 minutes.
		Assert.InRange(Money, 11, 13);
		string screen = Run("screen");
		Assert.Contains("[Text] Description: " + string.Format(Ui("tradingAdsResult"), Money - 10, 20), screen);
		Assert.DoesNotContain("[Button] AdsButton", screen);
		var bonuses = new XmlDocument();
		// The next bonus date is read from the encrypted bonuses.xml in the test's data folder and
		// parsed with the invariant culture. Allowing 19–20 minutes covers the time that has
		// passed since the ad.
		bonuses.LoadXml(ProtectionManager.Decrypt(File.ReadAllText(Path.Combine(data, "bonuses.xml"))));
		var next = DateTime.Parse(bonuses.SelectSingleNode("section/dateForUseBonus").Attributes["value"].Value, System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange((next - DateTime.Now).TotalMinutes, 19, 20);
	}

	[Fact]
	public void J18_RepairChargesForTheWearOnlyWhenAffordable()
	{
		Load(19, 12, 100, "", new[] { 3, 2, 0, 6 }, "outfit_jacket");
		Talk(Mechanic);
		Run("click Answer2");
		// The pipe in slot 1 is at 0.5, so repair costs 10; 12 - 10 leaves 2, and the pipe goes
		// back to state 1.
		Run("click FixSlot1");
		string screen = Run("screen");
		Assert.Contains("[Text] CostSelected: " + string.Format(Ui("fixPopupCost"), 10), screen);
		Assert.Contains("[Image] StateBar fill=0.5", screen);
		Run("click ButtonFix");
		Assert.Equal(2, Money);
		Assert.Equal(1f, ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>().State);

		Run("click FixOutfit");
		screen = Run("screen");
		// The jacket is also at 0.5 but costs 40, more than the 2 coins left, so no fix button is
		// offered.
		Assert.Contains("[Text] CostSelected: " + string.Format(Ui("fixPopupCost"), 40), screen);
		Assert.DoesNotContain("[Button] ButtonFix", screen);
	}
}
