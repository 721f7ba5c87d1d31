/*
 * Drives the game through its host to check saving and loading. Each test writes a save file or
 * has the game write one, loads it from the menu or from a level, and then compares the live
 * singletons, the scene objects and the decrypted save XML with the values put in. Village builds
 * the shared village save from StartFile entries, with the edits appended after the defaults. Read
 * decrypts a save the game wrote so XPath can check it. Lying and Player read world state back
 * after a load. Each test calls Start before any Run, Write or load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Saving and loading (J4, J8-J13): saves written by the game or in its format, read back through its load lists.
public class SaveLoadTests : GameTest
{
	// The village after the forest fight (story phase 16): the player's state, the commandant, a corpse with loot, an item, a plant
	// and two villagers, as the game saves them; the edits change it.
	static string Village(params string[] edits)
	{
		// The edits come after the defaults, so an edit to the same key lands later; J4 shows
		// params/main@health=55 replacing the default 70. The method returns the document's
		// OuterXml, the string form that Write takes.
		return StartFile(new[] { "world/main@loc=l1_vilage", "world/main@date=06/10/2016 14:00:00", "world/nonCombatantsDialogs/noncombatants_vilage_trader_1@phase=1",
			"params=<main health=\"70\" hunger=\"45\" level=\"3\" scoresToLevel=\"120\" agility=\"2.5\" lastSleep=\"06/10/2016 06:00:00\"/><upgrade scores=\"2\" accuracy=\"1\" interval=\"1\" money=\"250\"/>"
			+ "<placement pos=\"100;50;300\" pRot=\"0;45;0\"/><levelAds><level index=\"2\"/></levelAds>",
			"slots=<outfit id=\"outfit_jacket\" st=\"0.8\"/><slot1 id=\"weapon_pipe\" st=\"0.5\"/><slot2 id=\"weapon_crossbow\" st=\"0.9\"/><activeSlot currentSlot=\"2\"/>",
			"bag=<item0 id=\"bangage\" st=\"1\" c=\"3\"/><item1 id=\"food_meat\" st=\"1\" c=\"2\"/>", "belt@item0=ammo_bolt", "belt@item1=ammo_bolt",
			"items_on_scene/l1_vilage=<item0 id=\"food_canned\" pos=\"104;50;304\" rot=\"0;0;0\" st=\"1\"/>",
			"characters/l1_vilage=" + Npc("npc_people_comendant", "90;50;310", "rot=0;90;0", "agg=False", "money=100", "dPh=5")
			+ Npc("npc_people_enemy_forest_1", "108;50;296", "health=0", "corpseItems=weapon_axe:0.5;food_meat:1", "money=7", "timeDead=06/10/2016 13:50:00"),
			"planted/l1_vilage=<plant0 name=\"plant_cabbage\" pos=\"72;50;362\" date=\"06/10/2016 10:00:00\" count=\"0\"/>",
			"nonCombatants/l1_vilage=<npc name=\"noncombatants_vilage_regular_1\" pos=\"104;50;296\" rot=\"0;0;0\" got=\"False\" index=\"0\" date=\"06/10/2016 14:00:00\"/>"
			+ "<npc name=\"noncombatants_vilage_trader_1\" pos=\"112;50;236\" rot=\"0;200;0\" got=\"True\" index=\"1\" date=\"06/10/2016 16:00:00\"/>",
			"behaviour@currentPhase=16", "behaviour@notepadLastPhase=15" }.Concat(edits).ToArray()).OuterXml;
	}

	/// <summary>
	/// The raw file must not contain a plain section tag, so the XML is not stored as readable
	/// text. Only after ProtectionManager.Decrypt does it parse into a document whose root is
	/// section, and every XPath in these tests starts from that root.
	/// </summary>
	XmlDocument Read(string name)
	{
		string text = File.ReadAllText(SavePath(name));
		Assert.DoesNotContain("<section", text);
		var doc = new XmlDocument();
		doc.LoadXml(ProtectionManager.Decrypt(text));
		return doc;
	}

	/// <summary>
	/// Uses the parent of the player's cached transform. Tests compare only its x and z with an
	/// expected point, within 0.1.
	/// </summary>
	static Vector3 Player { get { return PlayerStats.Instance.cacheTransform.parent.position; } }

	/// <summary>
	/// Any Item whose collider is disabled is left out. In J8 the bandage sits in the bag and is
	/// absent here, while the pipe on the ground is present.
	/// </summary>
	static List<Item> Lying()
	{
		return UnityEngine.Object.FindObjectsOfType<Item>().Where(i => i.GetComponent<Collider>().enabled).ToList();
	}

	[Fact]
	public void J8_F5AndTheStatsButtonWriteTheQuickSaveThatLoadsBack()
	{
		Start();
		// Starts a new game, picks up the bandage and lets the game run before F5 writes the quick
		// save. The pipe is picked up only after saving, so loading must put it back on the
		// ground.
		Run("call MainMenuManager.ButtonNewGame_Click", "frames 300", "look bangage(Clone)", "click ActionButton", "frames 600", "key F5");
		var save = Read("quicksave");
		string date = save.SelectSingleNode("section/world/main").Attributes["date"].Value;
		// The saved date must lie within the minute before the current game time; for example, a
		// game time of 14:30 accepts any saved time from 14:29 up to 14:30.
		Assert.InRange(Convert.ToDateTime(date), GameTimeManager.Instance.GameTime.AddMinutes(-1), GameTimeManager.Instance.GameTime);
		int hunger = PlayerStats.Instance.Hunger;
		Assert.True(hunger < 100);

		// Picking up the pipe and running more time after the save lets the checks after loading
		// tell saved state apart from later state.
		Run("look weapon_pipe(Clone)", "click ActionButton", "frames 1200", "call GameUIManager.ExitToMenu");
		// Unlock's output is prepended to the load menu's screen dump, and the quick save must
		// appear there under its localized name.
		Assert.Contains("[Button] SaveField(Clone): " + LocalizationSavesNames.Instance.GetTextFromDict("quicksave"),
			Unlock() + Run("call MainMenuManager.ButtonLoadGame_Click", "screen"));
		Run("click SaveField(Clone)", "frames 5");

		Assert.Equal("l2_forest", SceneManager.GetActiveScene().name);
		// Game time resumes at the saved date and may have advanced by at most a minute during the
		// five frames after the click.
		Assert.InRange(GameTimeManager.Instance.GameTime, Convert.ToDateTime(date), Convert.ToDateTime(date).AddMinutes(1));
		Assert.Contains("[Text] TextTime: " + Convert.ToDateTime(date).ToString("HH:mm"), Run("screen"));
		Assert.Equal(25, PlayerStats.Instance.Health);
		Assert.Equal(hunger, PlayerStats.Instance.Hunger);
		var bag = ItemsManager.Instance.ItemsInInventory;
		// Only the bandage picked up before F5 is in the bag, with count 1, and the pipe picked up
		// afterwards lies on the ground again.
		Assert.Equal(new[] { "bangage" }, bag.ItemsInBag.Select(i => i.GetComponent<Item>().ID));
		Assert.Equal(1, bag.CountInBagSlot[0]);
		Assert.Equal(new[] { "weapon_pipe" }, Lying().Select(i => i.ID));

		// The stats panel's save button writes the quick save too.
		File.Delete(SavePath("quicksave"));
		// The quick save was deleted first, so the file read next can only come from this button.
		Run("click ButtonStats", "click ButtonSave");
		Assert.Equal("bangage", Read("quicksave").SelectSingleNode("section/bag/item0").Attributes["id"].Value);
	}

	[Fact]
	public void J8_ASaveKeepsThePlayerTheLevelAndTheStoryAndTheDeadWithTheirLoot()
	{
		Start();
		// The village save loads from the menu and F5 writes it back as a quick save. The checks
		// then run on that file and on loading it again, so every value has passed through a save
		// written by the game.
		Write("village", Village());
		LoadFromMenu();
		Run("key F5", "call GameUIManager.ExitToMenu");
		// The corpse keeps its time of death. Its dPh, which Village does not set, is written as
		// 0.
		var corpse = (XmlElement)Read("quicksave").SelectSingleNode("section/characters/l1_vilage/*[@id='npc_people_enemy_forest_1']");
		Assert.Equal("06/10/2016 13:50:00", corpse.GetAttribute("timeDead"));
		Assert.Equal("0", corpse.GetAttribute("dPh"));

		LoadFromMenu(1);
		Assert.Equal("l1_vilage", SceneManager.GetActiveScene().name);
		Assert.InRange(GameTimeManager.Instance.GameTime, new DateTime(2016, 6, 10, 14, 0, 0), new DateTime(2016, 6, 10, 14, 1, 0));
		var p = PlayerStats.Instance;
		// Each value comes from params: health, hunger, level and scoresToLevel from main, then
		// agility 2.5 as a float, free scores 2 from upgrade scores, and then accuracy, interval
		// and money.
		Assert.Equal(new object[] { 70, 45, 3, 120, 2.5f, 2, 1, 1, 250 }, new object[] { p.Health, p.Hunger, p.Level, p.ScoresToNextLevel, p.Agility, p.FreeScores, p.Accuracy, p.Interval, p.Money });
		// The levelAds list, holding the single level index 2, becomes the list of levels whose
		// free scores were raised for ads.
		Assert.Equal(new[] { 2 }, p.LevelsIncreasedFreeScoresForAds);
		// The placement pos 100;50;300 gives x 100 and z 300; the height is not compared.
		Assert.True(new Vector2(Player.x - 100f, Player.z - 300f).magnitude < 0.1f);

		var inv = ItemsManager.Instance.ItemsInInventory;
		Func<GameObject, string> idState = g => g.GetComponent<Item>().ID + ":" + g.GetComponent<Item>().State;
		Assert.Equal(new[] { "outfit_jacket:0.8", "weapon_pipe:0.5", "weapon_crossbow:0.9" }, new[] { inv.Outfit, inv.ItemInSlot1, inv.ItemInSlot2 }.Select(idState));
		Assert.Equal(2, WeaponController.Instance.CurrentSlot);
		// Bag states and counts are stored separately: the meat has state 1 and count 2, and the
		// bandage has state 1 and count 3.
		Assert.Equal(new[] { "bangage:1", "food_meat:1" }, inv.ItemsInBag.Select(idState));
		Assert.Equal(new[] { 3, 2 }, inv.CountInBagSlot.Take(2));
		Assert.Equal(new[] { "ammo_bolt", "ammo_bolt" }, inv.ItemsOnBelt.Select(g => g.GetComponent<Item>().ID));
		// Only the canned food from items_on_scene lies loose; the corpse's loot stays in its
		// CorpseItems.
		Assert.Equal(new[] { "food_canned" }, Lying().Select(i => i.ID));

		// NPCs are keyed by object name, which here matches the id each one has in the save.
		var npcs = UnityEngine.Object.FindObjectsOfType<NPCController>().ToDictionary(n => n.name);
		var commandant = (PeopleController)npcs["npc_people_comendant"];
		// The commandant's health, not set in Village, loads as 100, while dPh=5 and money=100
		// come from the save.
		Assert.Equal(new[] { 100, 5, 100 }, new[] { commandant.Health, commandant.NowDialogPhase, commandant.Money });
		var dead = npcs["npc_people_enemy_forest_1"];
		Assert.Equal(0, dead.Health);
		Assert.Equal(new DateTime(2016, 6, 10, 13, 50, 0), dead.TimeOfDead);
		// The corpseItems entry weapon_axe:0.5;food_meat:1 is split into items that keep their
		// states and their order.
		Assert.Equal(new[] { "weapon_axe:0.5", "food_meat:1" }, dead.CorpseItems.Select(i => i.ID + ":" + i.State));

		// The villagers are found by their parents' names and sorted, so the order in which they
		// are found does not matter.
		Assert.Equal(new[] { "noncombatants_vilage_regular_1", "noncombatants_vilage_trader_1" },
			UnityEngine.Object.FindObjectsOfType<NonCombatantController>().Select(n => n.cacheTransform.parent.name).OrderBy(n => n));
		// The trader's dialog phase comes from the world/nonCombatantsDialogs entry set to 1.
		Assert.Equal(1, StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_trader_1"]);
		// Private fields are read through Field; the single planted cabbage keeps its planting
		// time.
		var plant = Field<List<LandedPlant>>(PlantingArea.Instance, "landedPlants").Single();
		Assert.Equal("plant_cabbage", plant.name);
		Assert.Equal(new DateTime(2016, 6, 10, 10, 0, 0), Field<DateTime>(plant, "plantingDate"));
		// Story phase 16 loads as this enum value, and notepadLastPhase 15 loads as the notepad's
		// last viewed phase for the mark.
		Assert.Equal(StoryManager.StoryPhase.SpeakWithCommendantAfterKillMonsters, StoryManager.Instance.CurrentPhase);
		Assert.Equal(15, Field<int>(NotepadScreen.Instance, "lastViewPhaseForMark"));
	}

	[Fact]
	public void J4_TheMenuListsSavesNewestFirstWithTheirNamesAndLoadsTheOneClicked()
	{
		Start();
		// Writes six saves with different third arguments. Only four are listed, and a lower third
		// argument lists earlier: afterPlanting with 5 comes before quicksave with 10.
		Write("quicksave", Village(), 10);
		Write("afterPlanting", Village("params/main@health=55"), 5);
		Write("start", Village(), 1);
		Write("autosave", Village(), 1);
		Write("plantingOnSwamp", Village(), 20);
		Write("killForestMonsters", Village(), 15);
		string list = Run("call MainMenuManager.ButtonLoadGame_Click", "screen");
		var names = list.Split('\n').Where(l => l.StartsWith("[Button] SaveField")).ToArray();
		Assert.Equal(4, names.Length);
		// The two saves with the highest third arguments, 20 and 15, are the ones left out.
		Assert.DoesNotContain(names, n => n.Contains("plantingOnSwamp") || n.Contains("killForestMonsters"));
		Assert.Contains(LocalizationSavesNames.Instance.GetTextFromDict("afterPlanting"), names[0]);
		Assert.Contains(LocalizationSavesNames.Instance.GetTextFromDict("quicksave"), names[1]);

		// #1 picks the first listed save, afterPlanting, the only one with health 55, so the
		// health check shows which save loaded.
		Run("click SaveField(Clone)#1", "frames 5");
		Assert.Equal("l1_vilage", SceneManager.GetActiveScene().name);
		Assert.Equal(55, PlayerStats.Instance.Health);
	}

	[Fact]
	public void J9_ALevelOpenedWithoutASaveListsTheSavesStartsANewGameAndClearsTheList()
	{
		Start();
		// Opening the sawmill scene directly, with no save chosen, must list the village quick
		// save, and loading it must change the scene.
		Write("quicksave", Village());
		SceneManager.LoadScene("l4_sawmill");
		PlayerLoop.Frame();
		Assert.Contains("[Button] SaveField(Clone): " + LocalizationSavesNames.Instance.GetTextFromDict("quicksave"), Run("screen"));
		Run("click SaveField(Clone)", "frames 5");
		Assert.Equal("l1_vilage", SceneManager.GetActiveScene().name);
		// Loading closes the load screen and brings in the village save's health of 70.
		Assert.False(GameUIManager.Instance.IsLoadGameScreen);
		Assert.Equal(70, PlayerStats.Instance.Health);

		SceneManager.LoadScene("l4_sawmill");
		PlayerLoop.Frame();
		// Starting a new game from the list moves to the forest at the first story phase and
		// writes a start save.
		Run("click ButtonStartGame", "frames 5");
		Assert.Equal("l2_forest", SceneManager.GetActiveScene().name);
		Assert.Equal(StoryManager.StoryPhase.StartGame, StoryManager.Instance.CurrentPhase);
		Assert.True(File.Exists(SavePath("start")));

		SceneManager.LoadScene("l4_sawmill");
		PlayerLoop.Frame();
		// Clearing removes every file in the saves folder under data, and the list on screen
		// empties as well.
		Run("click ButtonClearOldSaves", "frames 1");
		Assert.Empty(Directory.GetFiles(Path.Combine(data, "saves")));
		Assert.DoesNotContain("SaveField", Run("screen"));
	}

	[Fact]
	public void J10_DeathShowsTheDeadScreenWithItsReasonAndRetryReloadsTheLevelWithItsList()
	{
		Start();
		// The starving save puts the player in the village with health 1 and hunger 0. The group
		// save has three forest people dead at the forest fight phase.
		Write("starving", Village("params/main@health=1", "params/main@hunger=0"), 2);
		// Each name becomes a dead NPC placed two units further along x; for example, index 2
		// gives x 124.
		string group = string.Concat(new[] { "forest_captain", "forest_soldier_1", "forest_soldier_2" }.Select((n, i) =>
			Npc("npc_people_" + n, (120 + i * 2) + ";0;250", "health=0", "agg=False", "dPh=1", "timeDead=06/06/2016 06:55:00")));
		Write("groupDead", StartFile("characters/l2_forest=" + group, "behaviour@currentPhase=" + (int)StoryManager.StoryPhase.KillMonstersInForest).OuterXml, 1);
		// #2 loads the starving save, which is listed after groupDead, and a thousand frames run
		// until health reaches 0 there.
		Run("call MainMenuManager.ButtonLoadGame_Click", "click SaveField(Clone)#2", "frames 1000");
		Assert.Equal(0, PlayerStats.Instance.Health);
		Assert.True(GameUIManager.Instance.DeadScreenVisible);
		Assert.Contains("[Text] Title: " + Ui("deadTitle"), Run("screen"));

		// Retry reloads the level of the save that died, the village, and opens its load list with
		// both saves.
		Run("click BtnDeadScreen", "frames 2");
		Assert.Equal("l1_vilage", SceneManager.GetActiveScene().name);
		Assert.True(GameUIManager.Instance.IsLoadGameScreen);
		Assert.Equal(2, Run("screen").Split('\n').Count(l => l.StartsWith("[Button] SaveField")));

		// Loading groupDead goes straight to the dead screen, showing the dead2 reason text.
		Run("click SaveField(Clone)#1", "frames 5");
		Assert.Equal("l2_forest", SceneManager.GetActiveScene().name);
		Assert.True(GameUIManager.Instance.DeadScreenVisible);
		Assert.Contains("[Text] DeadReason: " + HelpText.Instance.GetTextFromDict("dead2"), Run("screen"));
	}

	[Fact]
	public void J11_ExitToMenuReturnsToTheMenuAndQuitStopsTheHost()
	{
		Start();
		Write("village", Village());
		LoadFromMenu();
		Run("click ButtonStats", "click ButtonExitToMenu");
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

		LoadFromMenu();
		Assert.False(PlayerLoop.QuitRequested);
		// Quit only sets the host's QuitRequested flag, false before and true after, so the test
		// process keeps running.
		Run("click ButtonStats", "click ButtonQuit");
		Assert.True(PlayerLoop.QuitRequested);
	}

	[Fact]
	public void J12_AnOldSaveLoadsThroughItsReaderAndTheGameSavesAfterwards()
	{
		Start();
		// version 0.1.01 wrote no plants
		Write("old", StartFile("version@value=0.1.01", "params/main@health=80", "params/main@hunger=60", "params/upgrade@interval=2", "params/upgrade@money=55",
			"params/placement@pos=110;0;250", "slots/slot1@id=weapon_pipe", "slots/slot1@st=0.5", "bag=<item0 id=\"bangage\" st=\"1\" c=\"3\"/>",
			"items_on_scene/l2_forest=<item0 id=\"food_meat\" pos=\"105;0;255\" rot=\"0;0;0\" st=\"1\"/>", "planted=", "behaviour@currentPhase=26",
			"characters/l2_forest=" + Npc("npc_monster_wolf", "150;0;200", "health=40", "corpseItems=bangage:1")).OuterXml);
		// Loading the old-format save gives the params, slot state, bag count, loose meat and wolf
		// health written in that format.
		LoadFromMenu();
		Assert.Equal("l2_forest", SceneManager.GetActiveScene().name);
		Assert.Equal(new[] { 80, 60, 2, 55 }, new[] { PlayerStats.Instance.Health, PlayerStats.Instance.Hunger, PlayerStats.Instance.Interval, PlayerStats.Instance.Money });
		var inv = ItemsManager.Instance.ItemsInInventory;
		Assert.Equal(0.5f, inv.ItemInSlot1.GetComponent<Item>().State);
		Assert.Equal(3, inv.CountInBagSlot[0]);
		Assert.Equal(new[] { "food_meat" }, Lying().Select(i => i.ID));
		Assert.Equal(40, UnityEngine.Object.FindObjectsOfType<NPCController>().Single(n => n.name == "npc_monster_wolf").Health);

		// F5 saves in the current format as version 0.1.02, carrying over the loaded health and
		// slot item.
		Run("key F5");
		var save = Read("quicksave");
		Assert.Equal("0.1.02", save.SelectSingleNode("section/version").Attributes["value"].Value);
		Assert.Equal("80", save.SelectSingleNode("section/params/main").Attributes["health"].Value);
		Assert.Equal("weapon_pipe", save.SelectSingleNode("section/slots/slot1").Attributes["id"].Value);
		// Taking the village exit and confirming puts the player at jump point 0 of the scene it
		// leads to.
		Run("goto ExitToVilage", "click BtnOk", "frames 5");
		Vector3 point = JumpPoints.Instance.Points[0].position;
		Assert.True(new Vector2(Player.x - point.x, Player.z - point.z).magnitude < 0.1f);
	}

	[Fact]
	public void J13_AnOpenExitAsksAndJumpsToItsPointAClosedOneSaysSo()
	{
		Start();
		Write("village", Village());
		LoadFromMenu();
		// The cave exit is closed and shows the not-available caption. The forest exit asks first,
		// with the localized forest name put into the jump text.
		Run("goto ExitToCave");
		Assert.Contains("[Text] Caption: " + Ui("notAviableLocation"), Run("screen"));
		Run("click BtnClose", "goto ExitToForest");
		Assert.Contains("[Text] Caption: " + string.Format(Ui("jumpToLevelDesc"), Ui("l2_forest")), Run("screen"));

		// Confirming writes an autosave that records jump point 1 and the forest as the location,
		// while keeping the village's loose items under the village.
		Run("click BtnOk", "frames 5");
		var jump = Read("autosave");
		Assert.Equal("1", jump.SelectSingleNode("section/jumping").Attributes["point"].Value);
		Assert.Equal("l2_forest", jump.SelectSingleNode("section/world/main").Attributes["loc"].Value);
		Assert.NotNull(jump.SelectSingleNode("section/items_on_scene/l1_vilage/*[@id='food_canned']"));
		Assert.Equal("l2_forest", SceneManager.GetActiveScene().name);
		// The player lands at the point named in the autosave, index 1 of the forest's jump
		// points.
		Vector3 point = JumpPoints.Instance.Points[1].position;
		Assert.True(new Vector2(Player.x - point.x, Player.z - point.z).magnitude < 0.1f);
	}

	[Fact]
	public void AVersion0_1_03SaveLoadsThroughThe0_1_02Reader()
	{
		Start();
		// Replaces the version text in the village save with a newer one. The checks show it still
		// loads with the same health and story phase.
		Write("next", Village().Replace("0.1.02", "0.1.03"));
		LoadFromMenu();
		Assert.Equal(70, PlayerStats.Instance.Health);
		Assert.Equal(StoryManager.StoryPhase.SpeakWithCommendantAfterKillMonsters, StoryManager.Instance.CurrentPhase);
	}
}
