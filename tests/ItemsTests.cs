/*
 * Checks picking up, the inventory screen, corpse loot, planting and the bag's stacking rules
 * against both the "screen" dump and the live InventoryContent. NewGame starts an unlocked host
 * and plays 300 frames of a new game. Village loads a saved village field with a fixed bag, a dead
 * NPC carrying loot and optional plants. Some rule tests call ItemsManager.MoveToBag or
 * PlantingArea directly and skip the UI. Slot and CountInBag look things up at call time, so they
 * keep up as items move between stacks, slots and the world.
 */
using System.Linq;
using System.Threading;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using Xunit;

// Items (issue 6): pick up (J14), the inventory screen (J15), corpse loot (J16), planting (J19).
public class ItemsTests : GameTest
{
	void NewGame()
	{
		Start();
		Run("call MainMenuManager.ButtonNewGame_Click", "frames 300");
	}

	// The village field in phase Planting, from a save loaded through the menu's list: sprouts, a bandage, a worn jacket,
	// bolts and a crossbow in the bag, a dead bandit with loot 2 m east of the player, and the given plants.
	void Village(string planted = "")
	{
		// The corpse is appended with "+=", so the start file's NPCs stay. It stands 2 m east of
		// the player at 70;50;356, with health 0 and died five minutes before the world date. The
		// axe entry carries 0.5, which the loot panel shows as 50%.
		Play(120, "world/main@loc=l1_vilage", "world/main@date=06/07/2016 12:00:00", "params/placement@pos=70;50;356",
			"bag=<item0 id=\"nouse_sprouts_food_start_game\" st=\"1\" c=\"3\"/><item1 id=\"bangage\" st=\"1\" c=\"1\"/>"
			+ "<item2 id=\"outfit_jacket\" st=\"0.8\" c=\"1\"/><item3 id=\"ammo_bolt\" st=\"1\" c=\"2\"/><item4 id=\"weapon_crossbow\" st=\"1\" c=\"1\"/>",
			"characters/l1_vilage+=" + Npc("npc_people_enemy_forest_1", "72;50;356", "health=0", "corpseItems=food_meat:1;ammo_bolt:1;weapon_axe:0.5", "timeDead=06/07/2016 11:55:00"),
			"planted/l1_vilage=" + planted, "behaviour@currentPhase=" + (int)StoryManager.StoryPhase.Planting);
	}

	static InventoryContent Inv { get { return ItemsManager.Instance.ItemsInInventory; } }
	static string T(string key) { return UIText.Instance.GetTextFromDict(key); }
	static string Name(string id) { return ItemsText.Instance.GetItemName(id); }
	/// <summary>
	/// IndexItemInBag is zero-based and the buttons are numbered from 1, so the index is shifted by
	/// one.
	/// </summary>
	static string Slot(string id) { return "Bag/Slot" + (ItemsManager.Instance.IndexItemInBag(id) + 1); }
	static Transform Player { get { return PlayerStats.Instance.cacheTransform.parent; } }

	/// <summary>
	/// One ID can fill several slots (stacks of ten, or different states), so counts are summed
	/// across every slot that matches.
	/// </summary>
	static int CountInBag(string id)
	{
		int n = 0;
		for (int i = 0; i < Inv.ItemsInBag.Count; i++)
			if (Inv.ItemsInBag[i].GetComponent<Item>().ID == id)
				n += Inv.CountInBagSlot[i];
		return n;
	}

	// The items lying in the level (collider on), by ID.
	static Item[] Lying(string id)
	{
		// Only items with an enabled collider are counted, which leaves out items held in
		// inventories and counts only those lying in the world.
		return UnityEngine.Object.FindObjectsOfType<Item>().Where(i => i.ID == id && i.GetComponent<Collider>().enabled).ToArray();
	}

	[Fact]
	public void J14_LookedAtItemIsPickedIntoTheBag()
	{
		NewGame();
		Assert.Single(Lying("bangage"));
		Assert.Contains("[Button] ActionButton: " + T("actionPick"), Run("look bangage(Clone)", "screen"));
		Run("click ActionButton", "frames 2");
		Assert.Equal(1, CountInBag("bangage"));
		Assert.Empty(Lying("bangage"));

		Run("look weapon_pipe(Clone)", "click ActionButton", "frames 2");
		// Picked items are appended, so the bag keeps pickup order.
		Assert.Equal(new[] { "bangage", "weapon_pipe" }, Inv.ItemsInBag.Select(i => i.GetComponent<Item>().ID));
		Assert.Empty(Lying("weapon_pipe"));
	}

	[Fact]
	public void J15_InventoryScreenShowsSelectsEquipsUsesMovesAndDrops()
	{
		Village();
		Run("click ButtonInventory");
		Assert.Equal(0f, Time.timeScale);
		string screen = Run("screen");
		Assert.Contains("[Text] Title: " + T("inventoryTitle"), screen);
		// Slot 1 holds the three start sprouts.
		Assert.Contains("[Button] Slot1: x3", screen);

		// A provision: name, cost, use: health rises, one fewer.
		screen = Run("click " + Slot("bangage"), "screen");
		Assert.Contains("[Text] Name: " + Name("bangage"), screen);
		Assert.Contains("[Text] Cost: " + string.Format(T("inventoryCost"), 10), screen);
		Assert.Contains("[Button] DescButton1: " + T("inventoryUse"), screen);
		Run("click DescButton1");
		// The bag held one bangage, so using it leaves 0, and health reads 55 afterwards.
		Assert.Equal(55, PlayerStats.Instance.Health);
		Assert.Equal(0, CountInBag("bangage"));

		// An outfit: its state shows; wear it, take it off.
		screen = Run("click " + Slot("outfit_jacket"), "screen");
		Assert.Contains("[Image] State fill=0.8", screen);
		Assert.Contains("[Button] DescButton1: " + T("inventoryEqiup"), screen);
		Run("click DescButton1");
		Assert.Equal("outfit_jacket", Inv.Outfit.GetComponent<Item>().ID);
		Assert.Equal(0, CountInBag("outfit_jacket"));
		Assert.Contains("[Button] DescButton1: " + T("inventoryDeactive"), Run("click Outfit", "screen"));
		Run("click DescButton1");
		Assert.Null(Inv.Outfit);
		Assert.Equal(1, CountInBag("outfit_jacket"));

		// A weapon to slot 2: its model shows; ammo to the belt and back; the counter follows.
		Assert.Contains("[Button] DescButton2: " + T("inventoryInSecondSlot"), Run("click " + Slot("weapon_crossbow"), "screen"));
		Run("click DescButton2");
		Assert.Equal("weapon_crossbow", Inv.ItemInSlot2.GetComponent<Item>().ID);
		// Moving the crossbow to slot 2 enables its model under the weapon camera.
		Assert.True(WeaponController.Instance.WeaponCamera.Find("weapon_crossbow").gameObject.activeSelf);
		Assert.Contains("[Button] DescButton1: " + T("inventoryOnBelt"), Run("click " + Slot("ammo_bolt"), "screen"));
		Run("click DescButton1");
		Assert.Single(Inv.ItemsOnBelt);
		// One of the two bolts goes to the belt, and the ammo counter follows the belt.
		Assert.Equal(1, CountInBag("ammo_bolt"));
		Assert.Contains("[Text] CountAmmo: 1", Run("screen"));
		Assert.Contains("[Button] DescButton1: " + T("inventoryToBag"), Run("click Belt/Slot1", "screen"));
		Run("click DescButton1");
		Assert.Empty(Inv.ItemsOnBelt);
		Assert.Equal(2, CountInBag("ammo_bolt"));

		// Quest sprouts can't be dropped; the jacket can: it lies half a metre in front of the player.
		Assert.DoesNotContain("DescButton3", Run("click " + Slot("nouse_sprouts_food_start_game"), "screen"));
		Run("click " + Slot("outfit_jacket"), "click DescButton3");
		Assert.Equal(0, CountInBag("outfit_jacket"));
		var jacket = Assert.Single(Lying("outfit_jacket"));
		// Height is ignored, so only the horizontal offset is checked: 0.5 m, along the player's
		// forward direction to within a dot of 0.999.
		var dropped = jacket.transform.position - Player.position;
		dropped.y = 0f;
		Assert.Equal(0.5f, dropped.magnitude, 2);
		Assert.True(Vector3.Dot(dropped.normalized, Player.forward) > 0.999f);

		Run("click ButtonClose");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("[Button] ActionButton: " + T("actionPick"), Run("look " + jacket.name, "screen"));
	}

	[Fact]
	public void J15_WithAGamepadTheArrowsInTheActionsListOfAnItemWithoutActionsDoNotHang()
	{
		// A forest save with the pipe in slot 1 and a bag that holds only NouseBook.
		Play(60, "world/main@loc=l2_forest", "behaviour@currentPhase=2", "slots/slot1@id=weapon_pipe", "slots/slot1@st=1", "bag=<item0 id=\"NouseBook\" st=\"1\" c=\"1\"/>");
		Run("joystick Xbox Controller", "frames 2", "click ButtonInventory", "frames 2", "click Weapon1", "key JoystickButton3", "key JoystickButton3");
		Assert.Contains("[Button] DescButton1: " + T("inventoryDeactive") + " (tint", Run("screen"));
		Assert.DoesNotContain("DescButton", Run("click " + Slot("NouseBook"), "screen"));   // a touch on the book: no action for it
		// The arrow input runs on a background thread, with a 10 s Join, so a hang fails the
		// assert and does not block the run; IsBackground keeps a stuck thread from holding the
		// process open.
		var arrows = new Thread(() => Run("axis GamepadArrowsVertical 1", "frames 1", "axis GamepadArrowsVertical -1", "frames 1", "axis GamepadArrowsVertical 0", "frames 1"));
		arrows.IsBackground = true;
		arrows.Start();
		Assert.True(arrows.Join(10000));   // up, then down: over no active button, and back
	}

	[Fact]
	public void J16_CorpseLootIsListedAndTakenIntoTheBag()
	{
		Village();
		var corpse = GameObject.Find("npc_people_enemy_forest_1").GetComponent<NPCController>();
		Assert.Contains("[Button] ActionButton: " + T("actionSearch"), Run("look npc_people_enemy_forest_1/Body", "screen"));
		// The loot panel's Slot3 is the axe, shown at 50%.
		string screen = Run("click ActionButton", "click CorpsePanel/Bag/Slot3", "screen");
		Assert.True(CorpseItemsPanel.Instance.Visible);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("[Text] SelectedInfo: " + Name("weapon_axe") + " 50%", screen);

		Run("click ButtonTake");
		// Taking removes only the selected axe from the corpse, and in the bag the axe keeps its
		// 0.5 state.
		Assert.Equal(new[] { "food_meat", "ammo_bolt" }, corpse.CorpseItems.Select(i => i.ID));
		Assert.Equal(0.5f, Inv.ItemsInBag[ItemsManager.Instance.IndexItemInBag("weapon_axe")].GetComponent<Item>().State);
		Assert.Contains("[Text] SelectedInfo: " + Name("food_meat"), Run("click CorpsePanel/Bag/Slot1", "screen"));

		Run("click CorpsePopup/ButtonClose");
		Assert.False(CorpseItemsPanel.Instance.Visible);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J19_SproutIsPlantedMaturesWithGameTimeAndIsCollected()
	{
		// A cabbage planted 9 game hours ago lies 2 m west.
		Village("<plant0 name=\"plant_cabbage\" pos=\"68;50;356\" date=\"06/07/2016 03:00:00\" count=\"2\"/>");
		// The world date is 12:00 and plant0 dates from 03:00, so it has had 9 game hours. The
		// player must stand in the landing zone for the land action to appear.
		Assert.True(PlantingArea.Instance.InLandingZone);
		Assert.Contains("[Button] DescButton1: " + T("inventoryLand"), Run("click ButtonInventory", "click " + Slot("nouse_sprouts_food_start_game"), "screen"));
		Run("click DescButton1", "click ButtonClose");
		Assert.Equal(2, CountInBag("nouse_sprouts_food_start_game"));
		// The new plant is the last child, placed at the player's x, and it uses one of the three
		// sprouts.
		var plant = PlantingArea.Instance.GetComponentsInChildren<LandedPlant>().Last();
		Assert.Equal(Player.position.x, plant.transform.position.x, 3);

		Assert.Contains("[Text] HelpFocused: " + string.Format(T("notMatured"), "8:00"), Run("look plant_cabbage#2", "screen"));
		Run("frames 125");
		// 125 frames move game time enough for the remaining time to drop from 8:00 to 7:59.
		Assert.Contains("[Text] HelpFocused: " + string.Format(T("notMatured"), "7:59"), Run("screen"));

		var old = PlantingArea.Instance.GetComponentsInChildren<LandedPlant>().First();
		Assert.Contains("[Button] ActionButton: " + T("actionCollect"), Run("look plant_cabbage#1", "screen"));
		Run("click ActionButton", "frames 2");
		Assert.Equal(2, CountInBag("food_cabbage"));
		// The plant's count of 2 gives two cabbages, and the collected plant is destroyed; Unity's
		// overloaded == reports destroyed objects as null.
		Assert.True(old == null);
		Assert.Single(PlantingArea.Instance.GetComponentsInChildren<LandedPlant>());
	}

	[Fact]
	public void Rule_AHarvestThatDoesNotFitTheBagLiesAtThePlant()
	{
		Village("<plant0 name=\"plant_cabbage\" pos=\"68;50;356\" date=\"06/07/2016 03:00:00\" count=\"2\"/>");
		var food = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Items/food_meat"));
		// The same object is moved with fifteen distinct states, 0.01 to 0.15, so none of them
		// stack. With the village's five bag items that makes 5 + 15 = 20 slots, a full bag, so
		// both cabbages stay at the plant's position.
		for (int i = 1; i <= 15; i++)
		{
			food.GetComponent<Item>().State = i / 100f;
			ItemsManager.Instance.MoveToBag(food);
		}
		Run("look plant_cabbage", "click ActionButton", "frames 2");
		Assert.Equal(new[] { new Vector3(68, 50, 356), new Vector3(68, 50, 356) }, Lying("food_cabbage").Select(c => c.transform.position));
	}

	[Fact]
	public void Rule_TenOfOneIdAndStateStackInASlot()
	{
		NewGame();
		var bandage = Resources.Load<GameObject>("Items/bangage");
		// Eleven identical bandages fill one stack of 10 and start a second; the half-worn one
		// cannot join either, so the counts are 10, 1, 1.
		for (int i = 0; i < 11; i++)
			ItemsManager.Instance.MoveToBag(bandage);
		var worn = UnityEngine.Object.Instantiate(bandage);
		worn.GetComponent<Item>().State = 0.5f;
		ItemsManager.Instance.MoveToBag(worn);
		Assert.Equal(new[] { 10, 1, 1 }, Inv.CountInBagSlot);
		Assert.Equal(new[] { 1f, 1f, 0.5f }, Inv.ItemsInBag.Select(i => i.GetComponent<Item>().State));
	}

	[Fact]
	public void Rule_FullBagTakesOnlyIntoAStackWithRoom()
	{
		NewGame();
		var food = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Items/food_meat"));
		// Nineteen distinct states give 19 slots, and picking up the bangage makes 20. A full bag
		// still takes state 0.01, because it joins slot 0, which then counts 2.
		for (int i = 1; i < 20; i++)
		{
			food.GetComponent<Item>().State = i / 100f;
			Assert.True(ItemsManager.Instance.MoveToBag(food));
		}
		Run("look bangage(Clone)", "click ActionButton");
		Assert.Equal(20, Inv.ItemsInBag.Count);
		food.GetComponent<Item>().State = 0.01f;
		Assert.True(ItemsManager.Instance.MoveToBag(food));
		Assert.Equal(2, Inv.CountInBagSlot[0]);

		string screen = Run("look weapon_pipe(Clone)", "click ActionButton", "screen");
		Assert.Contains("[Text] InventoryMessage: " + T("inventoryNoFreeSpace"), screen);
		// The pipe has no stack to join, so it stays lying in the world and the no-space message
		// shows.
		Assert.Single(Lying("weapon_pipe"));
		Assert.Equal(0, CountInBag("weapon_pipe"));
	}

	[Fact]
	public void Rule_NoPlantWithinOneAndAHalfMetres()
	{
		Village();
		// Slot 0 holds the sprouts; the first one is planted where the player stands.
		var sprout = Inv.ItemsInBag[0].GetComponent<Sprout>();
		PlantingArea.Instance.LandingPlant(sprout);
		// At 1.49 m planting is refused, and after 0.02 m more (1.51 m) it is allowed, which puts
		// the limit at 1.5 m.
		Player.position += new Vector3(0f, 0f, 1.49f);
		Assert.False(PlantingArea.Instance.PlantSupport());
		Player.position += new Vector3(0f, 0f, 0.02f);
		Assert.True(PlantingArea.Instance.PlantSupport());
	}
}
