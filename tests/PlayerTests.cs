/*
 * Loads the village or the forest from edited start files and checks the player's systems. These
 * cover weapon damage, ammo, wear, jams and levelling, and the stats panel with its ad bonus and
 * settings. They also cover enemy hits against the outfit, hunger, lighting that follows game
 * time, the sleep zone, and moving and turning by each kind of input. Village and Forest are base
 * edit lists that the tests extend. InVillage always puts Village first, so Forest's edits follow
 * it and set some of the same paths again.
 */
using System;
using System.Linq;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The player's jobs (J20-J25): fight, stats panel, health and hunger, time of day, sleep, movement.
public class PlayerTests : GameTest
{
	// The village at noon in a quiet story phase, full health.
	static readonly string[] Village = { "world/main@loc=l1_vilage", "world/main@date=06/06/2016 12:00:00", "params/placement@pos=100;50;300",
		"params/main@health=100", "behaviour@currentPhase=3" };

	// The forest, out of the story's way (no villagers: faster frames).
	static readonly string[] Forest = { "world/main@loc=l2_forest", "params/placement@pos=100;0;260", "behaviour@currentPhase=2" };

	// The village with the test's changes, saved and loaded from the menu.
	void InVillage(params string[] edits)
	{
		// The test's edits are placed after the Village list. Where both set the same path, as
		// Forest's loc and placement do, the test's edit is the later one.
		Play(2, Village.Concat(edits).ToArray());
	}

	// An armed bandit with half his health in the village, facing south.
	static string Bandit(string pos)
	{
		// With the player at 100;50;300, pos 100;50;310 puts the bandit 10 m north, 100;50;304
		// puts him 4 m north, and 103;50;300 puts him 3 m east.
		return "characters/l1_vilage+=" + Npc("npc_people_enemy_forest_1", pos, "rot=0;180;0", "health=50");
	}

	static string[] Bolts(int n)
	{
		// Builds one belt attribute per bolt: Bolts(3) gives a0, a1 and a2, each set to ammo_bolt.
		return Enumerable.Range(0, n).Select(i => "belt@a" + i + "=ammo_bolt").ToArray();
	}

	static Transform Player { get { return PlayerStats.Instance.cacheTransform.parent; } }

	/// <summary>
	/// Counted from the belt, so the number falls by one for each bolt fired.
	/// </summary>
	static int BoltsOnBelt { get { return ItemsManager.Instance.GetCountAmmoOnBelt("ammo_bolt"); } }

	static void Near(Color expected, Color actual)
	{
		// Compares r, g and b within 0.01 and ignores alpha. The failure message shows both
		// colours.
		Assert.True(Mathf.Abs(expected.r - actual.r) < 0.01f && Mathf.Abs(expected.g - actual.g) < 0.01f && Mathf.Abs(expected.b - actual.b) < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void J20_TheCrossbowSpendsBoltsThePipeFinishesAndTheKillLevelsUp()
	{
		// a sure shot (accuracy 100), the enemy 10 m ahead and coming
		InVillage(Bolts(10).Concat(new[] { "params/upgrade@accuracy=100", "slots/slot1@id=weapon_pipe", "slots/slot1@st=0.6", "slots/slot2@id=weapon_crossbow",
			"slots/slot2@st=1", Bandit("100;50;310") }).ToArray());
		var enemy = UnityEngine.Object.FindObjectsOfType<NPCController>().First(n => n.name == "npc_people_enemy_forest_1");
		string screen = Run("screen");
		Assert.Contains("[Text] CountAmmo: 10", screen);   // the crossbow, equipped last, is in hand
		Assert.Contains("[Button] ButtonChangeSlot", screen);

		// Attacks every 10 frames until the enemy's health changes, for up to 60 tries, so a miss
		// or a reload just takes another round.
		for (int i = 0; i < 60 && enemy.Health == 50; i++)
			Run("call GameUIManager.ButtonAttack_Click", "frames 10");
		Assert.Equal(10, enemy.Health);   // a bolt does the crossbow's 40
		Assert.Equal(9, BoltsOnBelt);   // the first bolt hits
		// The shot wears the crossbow below its starting state of 1.
		Assert.True(WeaponController.Instance.State < 1f);
		Assert.Contains("[Text] CountAmmo: " + BoltsOnBelt, Run("screen"));

		// The pipe shows no ammo counter, and its hit takes the bandit from 10 to 1.
		Run("call GameUIManager.ButtonChangeSlot_Click");
		Assert.DoesNotContain("CountAmmo", Run("screen"));   // the pipe: no ammo
		for (int i = 0; i < 60 && enemy.Health == 10; i++)
			Run("call GameUIManager.ButtonAttack_Click", "frames 10");
		Assert.Equal(1, enemy.Health);   // 15 x state 0.6
		// The hit leaves a HitObjectEffect parented to the enemy with its Bullet child active.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<HitObjectEffect>(), e => e.transform.parent == enemy.transform && e.transform.Find("Bullet").gameObject.activeSelf);
		Assert.True(WeaponController.Instance.State < 0.6f);
		for (int i = 0; i < 60 && enemy.Health > 0; i++)
			Run("call GameUIManager.ButtonAttack_Click", "frames 10");

		screen = Run("screen");
		// The kill shows 30 experience and the level-up message. At level 2 the panel shows 10
		// free points and 20 to the next level.
		Assert.Contains("[Text] AddedScores: " + string.Format(Ui("addedExperience"), 30), screen);
		Assert.Contains("[Text] NewLevelMessage: " + Ui("newLevel"), screen);
		Assert.Contains("[Text] FreeExperience: +10", screen);
		Assert.Equal(2, PlayerStats.Instance.Level);
		Assert.Equal(20, PlayerStats.Instance.ScoresToNextLevel);
	}

	[Fact]
	public void TheCrossbowShootsAgainAfterASlotChangeInItsShot()
	{
		InVillage(Bolts(3).Concat(new[] { "slots/slot1@id=weapon_pipe", "slots/slot1@st=1", "slots/slot2@id=weapon_crossbow", "slots/slot2@st=1" }).ToArray());
		for (int i = 0; i < 60 && BoltsOnBelt == 3; i++)
			Run("call GameUIManager.ButtonAttack_Click", "frames 5");
		// Two slot changes during the shot go to the pipe and back. The crossbow must still fire,
		// so the loop spends another bolt and one is left.
		Run("call GameUIManager.ButtonChangeSlot_Click", "call GameUIManager.ButtonChangeSlot_Click");
		for (int i = 0; i < 60 && BoltsOnBelt == 2; i++)
			Run("call GameUIManager.ButtonAttack_Click", "frames 10");
		Assert.Equal(1, BoltsOnBelt);
	}

	[Fact]
	public void AWornRangedWeaponJamsAndTheNextPressFixesIt()
	{
		// At state 0.1 the crossbow jams on the first press and shows the broken message.
		InVillage(Bolts(3).Concat(new[] { "slots/slot2@id=weapon_crossbow", "slots/slot2@st=0.1" }).ToArray());
		string broken = "[Text] BreakMessage: " + Ui("weaponBroken");
		Run("call GameUIManager.ButtonAttack_Click");
		Assert.Contains(broken, Run("screen"));
		Run("call GameUIManager.ButtonAttack_Click", "frames 60");   // the fix plays 1.5 s
		Assert.Contains(broken, Run("screen"));
		Run("frames 60");
		Assert.DoesNotContain(broken, Run("screen"));
		Run("call GameUIManager.ButtonAttack_Click");   // at a tenth of its state it jams every time: no bolt spent
		Assert.Contains(broken, Run("screen"));
		Assert.Equal(3, BoltsOnBelt);
	}

	[Fact]
	public void J21_StatsPanelSpendsFreePointsTheAdRaisesThemOnceAndSettingsChange()
	{
		// Level 2, 20 to the next level and 10 free points.
		InVillage("params/main@level=2", "params/main@scoresToLevel=20", "params/upgrade@scores=10");
		// Escape opens the stats panel and sets the time scale to 0. One frame lets the panel
		// fill.
		string screen = Run("key Escape", "frames 1", "screen");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("[Text] LevelInfo: " + string.Format(Ui("playerStatsLevel"), 2, 20, 50), screen);
		Assert.Contains("[Text] ScoresCount: " + string.Format(Ui("playerStatsFreeScores"), 10), screen);
		Assert.Contains("[Button] ButtonShowAds: " + Ui("needInternet") + " (off)", screen);   // no ad ready

		// One accuracy click and two interval clicks spend three points, leaving 10 - 3 = 7. Each
		// click adds 0.01 to its line.
		screen = Run("click ButtonAddAccuracy", "click ButtonAddInterval", "click ButtonAddInterval", "screen");
		Assert.Contains("[Text] ScoresCount: " + string.Format(Ui("playerStatsFreeScores"), 7), screen);
		Assert.Contains("[Image] AccuracyLine fill=0.01", screen);
		Assert.Contains("[Image] IntervalLine fill=0.02", screen);

		Run("key Escape", "key Escape");   // closed and opened again: the offer still follows the ad
		// These flags make an ad ready and report it as watched. The 40 frames let the button pick
		// this up.
		Advertisement.TestAdReady = true;
		Advertisement.TestShowResult = ShowResult.Finished;
		Run("frames 40");
		Assert.Contains("[Button] ButtonShowAds: " + Ui("increaseFreeScoresForAds"), Run("screen"));
		screen = Run("click ButtonShowAds", "screen");
		Assert.Contains("[Text] ScoresCount: " + string.Format(Ui("playerStatsFreeScores"), 10), screen);   // 7 x 1.5
		Assert.DoesNotContain("AdsPopup", screen);
		Assert.DoesNotContain("ButtonShowAds", Run("key Escape", "key Escape", "screen"));   // once a level
		Advertisement.TestAdReady = false;

		// The sensitivity button steps from middle to high, which sets MoveControl's private
		// sensitivity to 180.
		screen = Run("click ButtonTabSettings", "click ButtonSensitivity", "screen");
		Assert.Contains("[Button] ButtonSensitivity: " + Ui("graphicsHigh"), screen);
		Assert.Equal(180f, Field<float>(MoveControl.Instance, "controllsSensetivity"));
		Run("key Escape");
		// Closing the panel puts the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J22_AnEnemysHitIsGuardedByTheOutfitAndHungerStarvesToDeath()
	{
		// A bandit stands 4 m north, and the jacket is worn at full state.
		InVillage("slots/outfit@id=outfit_jacket", "slots/outfit@st=1", Bandit("100;50;304"));
		var jacket = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>();
		// Waits up to 600 frames for the jacket to wear, which happens when a hit lands.
		for (int i = 0; i < 60 && jacket.State == 1f; i++)
			Run("frames 10");
		Assert.True(jacket.State < 1f);
		Assert.InRange(100 - PlayerStats.Instance.Health, 0, 5);   // 5..10 less the guard 5

		// A fresh load in the forest with hunger 1 and health 2.
		InVillage(Forest.Concat(new[] { "params/main@hunger=1", "params/main@health=2" }).ToArray());
		Run("frames 910");   // a point of hunger each 15 s
		string screen = Run("key Escape", "screen", "key Escape");
		// The newline after the 0 keeps a fill such as 0.5 from matching.
		Assert.Contains("[Image] SatietyLine fill=0" + Environment.NewLine, screen);
		Assert.Contains("[Image] HungerIcon", screen);
		Assert.Contains("[Image] BloodHit", screen);
		Run("frames 910");   // starving: a point of health each 15 s
		Assert.Equal(1, PlayerStats.Instance.Health);
		// After two 15 s intervals health is 1, and after a third it is 0 and the dead screen
		// shows.
		screen = Run("frames 910", "screen");
		Assert.Equal(0, PlayerStats.Instance.Health);
		Assert.Contains("[Text] Title: " + Ui("deadTitle"), screen);
		Assert.Contains("[Button] BtnDeadScreen", screen);
	}

	[Fact]
	public void J23_ClockSkyFogLightmapAndTorchFollowTheHour()
	{
		// The forest at 21:55, five minutes before night.
		InVillage(Forest.Concat(new[] { "world/main@date=06/06/2016 21:55:00" }).ToArray());
		var time = GameTimeManager.Instance;
		Func<string, Color> color = name => Field<Color>(time, name);
		// Ten frames let the clock and the lighting apply.
		Run("frames 10");
		Assert.Contains("[Text] TextTime: 21:55", Run("screen"));
		float blend = 55f / 60f;   // from evening (21:00) to night (22:00)
		Near(Color.Lerp(color("eveningLightmap"), color("nightLightmap"), blend), RenderSettings.ambientLight);
		Near(Color.Lerp(color("eveningFog"), color("nightFog"), blend), RenderSettings.fogColor);
		Near(RenderSettings.ambientLight, LightmapSettings.lightmaps[0].lightmapFar.GetPixels()[0]);   // white x ambient
		var torch = Field<GameObject>(time, "playerTorch");
		// Before 22:00 the torch is still off.
		Assert.False(torch.activeSelf);
		// The sky blend is printed rounded: 55/60 is about 0.917, shown as 0.92.
		Assert.Contains("sky blend 0.92, ", Run("graphics"));

		string screen = Run("frames 950", "screen");   // the sky follows every 15 s
		// After 950 frames the clock reads 22:01. Past 22:00 the colours are fully night and the
		// torch is lit and listed among the lights.
		Assert.Contains("[Text] TextTime: 22:01", screen);
		Assert.Contains("[Text] TextDate: 06.06.2016", screen);
		Assert.True(torch.activeSelf);
		Near(color("nightLightmap"), RenderSettings.ambientLight);
		Near(color("nightFog"), RenderSettings.fogColor);
		Near(color("nightLightmap"), LightmapSettings.lightmaps[0].lightmapFar.GetPixels()[0]);
		Assert.Contains("lights: Directional Light, Torch", Run("graphics"));
	}

	[Fact]
	public void J24_TheSleepZoneLetsASleepyPlayerSleepEightHours()
	{
		// Health 40, with the last sleep set less than eight hours before the load.
		InVillage("params/main@health=40", "params/main@lastSleep=06/06/2016 04:05:00");
		string screen = Run("goto SleepZone", "screen");
		Assert.Contains("[Text] SleepText: " + Ui("sleepUnavailable"), screen);   // under 8 h since the last sleep
		Assert.DoesNotContain("SleepButton", screen);
		// Away from the zone, the sleep text is gone.
		Assert.DoesNotContain("SleepText", Run("goto JumpPoints/Point6", "screen"));

		Run("frames 730");   // six game minutes more
		Assert.Contains("[Button] SleepButton: " + Ui("sleepButton"), Run("goto SleepZone", "screen"));
		DateTime before = GameTimeManager.Instance.GameTime;
		// Sleeping sets the time scale to 0 and shows the sleep effect.
		Run("click SleepButton");
		var effect = Field<GameObject>(SleepManager.Instance, "sleepEffect");
		Assert.True(effect.activeSelf && Time.timeScale == 0f);
		Run("wait 2.1");   // the sleep takes 2 s of real time
		// The clock jumps exactly eight hours, and health rises from 40 to 90.
		Assert.Equal(before.AddHours(8), GameTimeManager.Instance.GameTime);
		Assert.Equal(90, PlayerStats.Instance.Health);
		// The extra 59 seconds allow for the clock running on within the same minute during the
		// 130 frames.
		Assert.Contains("[Text] TextTime: " + before.AddHours(8).AddSeconds(59).ToString("HH:mm"), Run("frames 130", "screen"));
	}

	[Fact]
	public void J25_AxesJoysticksTouchpadAndArrowsMoveAndTurnWithStepsBySurface()
	{
		InVillage();
		Vector3 start = Player.position;
		// Full forward axis for 60 frames, about one second.
		Run("axis GamepadVerticalMovement 1", "frames 60", "axis GamepadVerticalMovement 0");
		Assert.InRange(Player.position.z - start.z, 5.8f, 6.2f);   // 6 m/s ahead
		Assert.Contains("[Audio] Steps: one-shot stepGround", Run("sounds"));
		Run("axis GamepadHorizontalRotation 1", "frames 60", "axis GamepadHorizontalRotation 0");
		Assert.InRange(Player.eulerAngles.y, 132f, 138f);   // 135 degrees a second (middle sensitivity)

		start = Player.position;
		Run("drag MovementJoystick 0 100");   // pushed to its rim, held half a second
		Vector3 moved = Player.position - start;
		// Half a second at 6 m/s is about 3 m. The joystick pushed straight up moves the player
		// along his 135 degree heading, so the path's angle is about 135 as well.
		Assert.InRange(moved.magnitude, 2.8f, 3.3f);
		Assert.InRange(Quaternion.LookRotation(moved).eulerAngles.y, 130f, 140f);
		Run("drag RotationArea 200 0");
		// A 200-wide drag across the rotation area adds roughly 62 to 73 degrees to the 135.
		Assert.InRange(Player.eulerAngles.y, 197f, 208f);

		Run("key Escape", "click ButtonTabSettings", "click ButtonMovement", "click ButtonRotation", "key Escape");   // arrows and a rotation joystick
		start = Player.position;
		Run("touch ArrowFront 30");
		// An arrow held for 30 frames moves about 3 m, the same as half a second at 6 m/s.
		Assert.InRange((Player.position - start).magnitude, 2.8f, 3.3f);
		Run("drag RotationJoystick 100 0");
		// The rotation joystick pushed 100 to the right turns roughly another 70 degrees.
		Assert.InRange(Player.eulerAngles.y, 265f, 276f);

		Run("goto SleepZone", "axis GamepadVerticalMovement 1", "frames 2", "axis GamepadVerticalMovement 0");
		// On the sleep zone's surface the steps play the wood sound instead of the ground sound.
		Assert.Contains("[Audio] Steps: one-shot stepWood", Run("sounds"));
	}

	[Fact]
	public void J25_ThePlayerTurnsToANearEnemy()
	{
		InVillage(Bandit("103;50;300"));
		Run("frames 120");
		// After 120 frames the player faces the bandit to the east: 90 degrees, within 30 either
		// way.
		Assert.InRange(Player.eulerAngles.y, 60f, 120f);
	}
}
