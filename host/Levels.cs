// Each level's own part: ground height, entry points, exits, spawn zones, quest places and the story phase scripts it holds.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Kit;

static class Levels
{
	/// <summary>
	/// The order matters: Story takes the letter at a scene's index here from "VFSMC". For example,
	/// l4_sawmill at index 3 reads 'M'.
	/// </summary>
	public static readonly string[] Names = { "l1_vilage", "l2_forest", "l3_swamp", "l4_sawmill", "l5_cave" };

	// The phase scripts and the scenes (Village, Forest, Swamp, sawMill, Cave) that hold them: the scene a phase plays in
	// (STORY.md) and every scene its Start handles by name.
	static readonly string[,] Phases =
	{
		{ "PickMedAndPipe", "F" }, { "SpawnMonsterInForest", "F" }, { "AfterWolfInForestDead", "F" }, { "VilageBaseBlackout", "F" },
		{ "CaveSpawn", "C" }, { "BlockPlayerInCave", "C" }, { "Planting", "V" }, { "AfterPlanting", "V" }, { "CommandantAfterPlanting", "C" },
		{ "SpawnTrader", "V" }, { "FindingTrader", "V" }, { "FindingTraderItems", "V" }, { "DialogWithComendant", "V" },
		{ "ForestGroupMeeting", "V" }, { "SpawnGroupInForest", "F" }, { "KillMonstersInForest", "F" },
		{ "SpawnGroupFromForestAfterVilage", "V" }, { "SpeakWithCommendantAfterKillMonsters", "V" }, { "SpeakWithMechanic", "V" },
		{ "FindMechanicKit", "VFMC" }, { "GiveKitMechanic", "VFMC" }, { "SpeakFirstWithHiller", "VFMC" }, { "FindSproutsForHealer", "VFMC" },
		{ "GiveSproutsForHealer", "VFMC" }, { "SpeakBeforeEastBattle", "VFMC" }, { "FightOnEastVilage", "VFMC" }, { "AfterEastFight", "VFM" },
		{ "ClosingEnterToCave1", "VFM" }, { "ClosingEnterToCave2", "VFM" }, { "ClosingEnterToCave3", "VFM" }, { "AfterClosingEntersToCave", "VFM" },
		{ "KillEnemiesInCave", "VFMC" }, { "AfterFightInCave", "VFMC" }, { "SpeakWithGroupInForestAfterCave", "VFC" },
		{ "FightWithSwampPeoplesInForest", "F" }, { "SpeakWithWoundedInForest", "F" }, { "SpeakWithWoundedInCave", "VFMC" },
		{ "SpeakWithComendantBeforeSwamp", "VFMC" }, { "MeetWithGroupOnSwamp", "VFSMC" }, { "ShootingOnSwamp", "S" }, { "RetreatOnSwamp", "VFSMC" },
		{ "MeetWithAgroInVilage", "VFSMC" }, { "EscortAgroToSwamp", "V" }, { "MeetWithBoatLeader", "VFSMC" }, { "WaitSpawnGuardForKillAgro", "VS" },
		{ "ProtectedAgroOnSwamp", "V" }, { "SpeakWithNewLeaderAfterGuard", "VFSMC" }, { "KillLeader", "VFSMC" }, { "LastSpeakWithCommandant", "C" },
		{ "JailDelivery", "C" }, { "FightWithCommandant", "C" }, { "SpeakWithNewLeaderAfterKillCommandant", "VFSMC" },
		{ "SpeakWithSwampLeaderAfterKillCommandant", "VFSMC" }, { "SpeakWithCommandantForProtectSwamp", "VFSMC" },
		{ "WaitSpawnEnemiesOnSawmill", "VFSMC" }, { "KillEnemiesOnSawmill", "VFSMC" }, { "LastSpeakWithSwampLeader", "VFSMC" },
	};

	public static void Register()
	{
		PlayerLoop.RegisterScene("MainMenu", MenuScene.Build);
		PlayerLoop.RegisterScene("l1_vilage", Village);
		PlayerLoop.RegisterScene("l2_forest", Forest);
		PlayerLoop.RegisterScene("l3_swamp", Swamp);
		PlayerLoop.RegisterScene("l4_sawmill", Sawmill);
		PlayerLoop.RegisterScene("l5_cave", Cave);
	}

	static void Village()
	{
		var l = LevelScene.Build("l1_vilage", 50f, new Vector3(100f, 50f, 300f));
		Map(l, -20f, 100f, 260f, 500f);
		// A point's index here is what other levels' exits name as their jumpPoint. For example,
		// Swamp's ExitToVilage uses 4, which is (18, 51, 145), next to this level's ExitToSwamp.
		// Reordering the points moves every arrival.
		Points(l, new Vector3(18f, 51f, 445f), new Vector3(62f, 51f, 392f), new Vector3(104f, 51f, 236f), new Vector3(56f, 51f, 226f),
			new Vector3(18f, 51f, 145f), new Vector3(172f, 51f, 318f), new Vector3(100f, 51f, 300f), new Vector3(158f, 51f, 222f));
		Exit(l, "ExitToForest", 12.82f, 51.25f, 462.3f, "l2_forest", 1);
		Exit(l, "ExitToSwamp", 10.44f, 52.14f, 131.15f, "l3_swamp", 0);
		// A way into the cave the story never opens: entering it says so.
		Exit(l, "ExitToCave", 180f, 50f, 330f, "l5_cave", 1, false);
		// The cave's entrance the quest sends the player to (KillEnemiesInCave's village target).
		Exit(l, "CaveEntrance", 71.46f, 51.49f, 219.25f, "l5_cave", 1);
		Obj("PlantingArea", l.World, typeof(PlantingArea)).At(70f, 50f, 360f).Box(20f, 6f, 20f, true);
		Obj("SleepZone", l.World, typeof(SleepZone)).At(120f, 50f, 250f).Box(6f, 4f, 6f, true);
		Obj("WoodenFloor", l.World).Tag("Wood").At(120f, 49.95f, 250f).Box(8f, 0.3f, 8f, false);
		var gate = Obj("GateManager", l.World, typeof(GateManager));
		Set(gate.C<GateManager>(), "gate", Obj("Gate", gate).At(60f, 52f, 408f).Box(12f, 4f, 1f, false).gameObject);
		Story(l, ph =>
		{
			switch (ph.name)
			{
				case "Planting":
					Set(ph.C<Planting>(), "enemyPeopleName", "npc_people_enemy_forest_1");
					Set(ph.C<Planting>(), "enemyPeopleHeath", 50);
					Set(ph.C<Planting>(), "gateSecurityName", "npc_people_gate_security");
					break;
				case "AfterPlanting": ph.At(60f, 50f, 400f); break;
				case "SpawnTrader":
					Set(ph.C<SpawnTrader>(), "traderName", "npc_people_trader");
					Set(ph.C<SpawnTrader>(), "traderPos", new Vector3(108f, 50.5f, 240f));
					Set(ph.C<SpawnTrader>(), "traderRot", new Vector3(0f, 200f, 0f));
					Set(ph.C<SpawnTrader>(), "gateSecurityName", "npc_people_gate_security");
					break;
				case "FindingTrader":
					Set(ph.C<FindingTrader>(), "traderName", "npc_people_trader");
					break;
				case "ClosingEnterToCave1": ph.At(176f, 50f, 322f).Box(4f, 4f, 4f, true); break;
				case "ClosingEnterToCave2": ph.At(196f, 50f, 296f).Box(4f, 4f, 4f, true); break;
				case "ClosingEnterToCave3": ph.At(206f, 50f, 270f).Box(4f, 4f, 4f, true); break;
			}
		});
	}

	static void Forest()
	{
		var l = LevelScene.Build("l2_forest", 0f, new Vector3(100f, 0f, 260f));
		Map(l, 0f, 0f, 300f, 400f);
		Points(l, new Vector3(128f, 1f, 302f), new Vector3(121f, 1f, 308f), new Vector3(140f, 1f, 44f));
		Exit(l, "ExitToVilage", 127.92f, 0f, 320.4f, "l1_vilage", 0);
		Exit(l, "ExitToSawmill", 143.52f, 2.46f, 30.36f, "l4_sawmill", 0);
		// A disc 100 across at (220, 0, 160), holding at most 2 wolves, cleared in the five phases
		// listed.
		Zone(l, "SpawnZoneWolves", 1, 220f, 0f, 160f, 100f, 2, new[] { "npc_monster_wolf" },
			StoryManager.StoryPhase.StartGame, StoryManager.StoryPhase.EnemySpawn, StoryManager.StoryPhase.BetweenForestAndCamp,
			StoryManager.StoryPhase.SpawnGroupInForest, StoryManager.StoryPhase.KillMonstersInForest);
		var barrier = Obj("StartGameBarrier", l.World);
		Obj("BarrierFog", barrier, typeof(BarrierFog)).At(143f, 0f, 52f).Box(30f, 8f, 4f, true);
		// These three are handed to SpawnGroupInForest in this order.
		var monsters = new[] { Obj("MonsterPoint1", l.World).At(150f, 0f, 90f).transform, Obj("MonsterPoint2", l.World).At(132f, 0f, 96f).transform,
			Obj("MonsterPoint3", l.World).At(146f, 0f, 68f).transform };
		Story(l, ph =>
		{
			switch (ph.name)
			{
				case "PickMedAndPipe":
					ph.At(100f, 0f, 260f).Box(12f, 6f, 12f, true);
					Set(ph.C<PickMedAndPipe>(), "animationCamera", l.AnimationCamera);
					Set(ph.C<PickMedAndPipe>(), "inventoryButtonTransform", l.Named["ButtonInventory"].transform);
					break;
				case "AfterWolfInForestDead":
					// Named holds ExitToVilage only because Exit ran before Story, so exits must
					// be made first.
					Set(ph.C<AfterWolfInForestDead>(), "enterToVilage", l.Named["ExitToVilage"].transform);
					break;
				case "VilageBaseBlackout":
					ph.At(124f, 0f, 296f).Box(16f, 6f, 4f, true);
					break;
				case "SpawnGroupInForest":
					Set(ph.C<SpawnGroupInForest>(), "enemyPositions", monsters);
					break;
			}
		});
		Set(l.Story.C<StoryManager>(), "startGameBarrier", barrier);
	}

	static void Swamp()
	{
		var l = LevelScene.Build("l3_swamp", 102f, new Vector3(120f, 102f, 150f));
		Map(l, 0f, 0f, 300f, 400f);
		Points(l, new Vector3(124f, 103f, 92f), new Vector3(70f, 103f, 325f));
		Exit(l, "ExitToVilage", 121.97f, 102.73f, 75.99f, "l1_vilage", 4);
		Exit(l, "ExitToSawmill", 62.52f, 102f, 339.06f, "l4_sawmill", 1);
		// The box spans x 70..130 and z 190..250.
		var water = Obj("SwampWater", l.World, typeof(StepTypeTrigger)).At(100f, 102f, 220f).Box(60f, 4f, 60f, true);
		Set(water.gameObject.C<StepTypeTrigger>(), "currentZone", SoundStepsManager.TypeTerrainZone.Swamp);
		Sniper(l);
		Story(l, ph =>
		{
			if (ph.name == "ShootingOnSwamp")
				ph.At(152f, 102f, 196f).Box(24f, 6f, 4f, true);
		});
	}

	static void Sawmill()
	{
		// The sawmill's floor lies under its quest caches (y 99.6..105).
		var l = LevelScene.Build("l4_sawmill", 99.5f, new Vector3(120f, 99.5f, 100f));
		Map(l, 0f, 0f, 250f, 250f);
		Points(l, new Vector3(72f, 103f, 155f), new Vector3(156f, 103f, 46f));
		Exit(l, "ExitToForest", 63.84f, 102.05f, 165.69f, "l2_forest", 2);
		Exit(l, "ExitToSwamp", 164.69f, 102f, 34.14f, "l3_swamp", 1);
		Zone(l, "SpawnZoneDogs", 2, 100f, 102f, 60f, 100f, 2, new[] { "npc_monster_dog_agro" },
			StoryManager.StoryPhase.WaitSpawnEnemiesOnSawmill, StoryManager.StoryPhase.KillEnemiesOnSawmill);
		// The sawmill's 'M' phases are still created, only none is set up here.
		Story(l, null);
	}

	static void Cave()
	{
		var l = LevelScene.Build("l5_cave", 0f, new Vector3(0f, 0f, 0f));
		// A 100 by 100 square around the cave's origin.
		Map(l, -60f, -40f, 40f, 60f);
		Points(l, new Vector3(0.6f, 1f, -10.3f), new Vector3(-8f, 1f, 8f), new Vector3(10f, 1f, -4f), new Vector3(-20f, 1f, -8f),
			new Vector3(-4f, 1f, 20f), new Vector3(2.5f, 1f, -13.5f));
		Exit(l, "ExitToVilage", -15.6f, 2.13f, 3.58f, "l1_vilage", 3);
		Exit(l, "ExitToVilageEast", 19.14f, 2.17f, -8.16f, "l1_vilage", 5);
		Story(l, ph =>
		{
			if (ph.name == "CommandantAfterPlanting")
				Set(ph.C<CommandantAfterPlanting>(), "commandantName", "npc_people_comendant");
		});
	}

	// The map's world bounds (x, z of its bottom-left and top-right corners).
	static void Map(Level l, float x0, float z0, float x1, float z1)
	{
		Set(l.Minimap, "leftBottomCorner", new Vector2(x0, z0));
		Set(l.Minimap, "rightTopCorner", new Vector2(x1, z1));
	}

	// JumpPoints: the places a jump (autosave with a point index) puts the player.
	static void Points(Level l, params Vector3[] points)
	{
		var go = Obj("JumpPoints", null, typeof(JumpPoints));
		var list = new Transform[points.Length];
		for (int i = 0; i < points.Length; i++)
			list[i] = Obj("Point" + i, go).At(points[i].x, points[i].y, points[i].z).transform;
		// Index i here is jump point i.
		go.C<JumpPoints>().Points = list;
	}

	static void Exit(Level l, string name, float x, float y, float z, string level, int point, bool open = true)
	{
		var exit = Obj(name, l.World, typeof(JumpToLevel)).At(x, y, z);
		exit.Box(4f, 8f, 4f, true);
		Set(exit.C<JumpToLevel>(), "levelName", level);
		Set(exit.C<JumpToLevel>(), "jumpPoint", point);
		Set(exit.C<JumpToLevel>(), "aviable", open);
		// Story setups look exits up by this name. A second exit with the same name replaces the
		// first.
		l.Named[name] = exit;
	}

	// A spawn zone (flat disc of the given diameter, over 60 m: it spawns 30 m from the player) for the NPC prefabs named,
	// cleared in the excluded phases.
	static void Zone(Level l, string name, int index, float x, float y, float z, float size, int max, string[] npcs, params StoryManager.StoryPhase[] excluded)
	{
		// The x and z scale is the disc's diameter; y stays 1.
		var zone = Obj(name, l.World, typeof(MeshRenderer), typeof(SpawnZone)).At(x, y, z).Scale(size, 1f, size).C<SpawnZone>();
		zone.UniqueAreaIndex = index;
		// Resources.Load gives null for a prefab name not under Resources/NPC.
		Set(zone, "spawnedNPC", Array.ConvertAll(npcs, npc => Resources.Load<NPCController>("NPC/" + npc)));
		Set(zone, "maxNPCSpawned", max);
		Set(zone, "exclusionPhases", excluded);
	}

	// A sniper on the swamp tower: shoots the player and the swamp group while the shooting phase lasts.
	static void Sniper(Level l)
	{
		var bullet = Obj("SniperBullet", l.Templates, typeof(Rigidbody), typeof(SphereCollider), typeof(SniperBullet));
		Set(bullet.C<SniperBullet>(), "speed", 2f);
		Set(bullet.C<SniperBullet>(), "liveTime", 3f);
		bullet.C<Rigidbody>().useGravity = false;
		bullet.C<SphereCollider>().radius = 0.1f;
		var sniper = Obj("Sniper", l.World, typeof(SniperController)).At(160f, 106f, 215f);
		sniper.Anim("Idle", "ThrowBullet:1>Idle");
		var s = sniper.C<SniperController>();
		Set(s, "bulletPrefab", bullet.C<SniperBullet>());
		Set(s, "enemiesNames", new[] { "npc_people_group_on_swamp_1", "npc_people_group_on_swamp_2", "npc_people_group_on_swamp_3" });
		// Every phase but ShootingOnSwamp is calm, and a phase later added to the enum is calm
		// too.
		var calm = new List<StoryManager.StoryPhase>((StoryManager.StoryPhase[])Enum.GetValues(typeof(StoryManager.StoryPhase)));
		calm.Remove(StoryManager.StoryPhase.ShootingOnSwamp);
		Set(s, "nonAgresivePhases", calm.ToArray());
		// The ShootingOnSwamp trigger at (152, 102, 196) is about 21 m from the sniper at (160,
		// 106, 215), well inside this range.
		Set(s, "distanceToAttack", 40f);
		Set(s, "rotationSpeed", 4f);
		Set(s, "attackAngle", 20f);
		Set(s, "attackInterval", 2.5f);
		Set(s, "scatterAngle", 6f);
		Set(s, "timeStartThrowInAnimation", 0.5f);
		Set(s, "bullerStartPoint", Obj("BulletStart", sniper).transform);
		// Damage is drawn between these two, 5 to 10.
		Set(s, "damageFrom", 5);
		Set(s, "damageTo", 10);
	}

	// The StoryManager's phase scripts of this scene, one object each (the manager switches them on by phase).
	static void Story(Level l, Action<GameObject> configure)
	{
		// The mark is the letter at this scene's index in Names, so Names and "VFSMC" must stay in
		// the same order. A scene missing from Names gives index -1, which throws here.
		char mark = "VFSMC"[Array.IndexOf(Names, l.Scene)];
		for (int i = 0; i < Phases.GetLength(0); i++)
		{
			if (Phases[i, 1].IndexOf(mark) < 0)
				continue;
			// Only the bare type name is looked up, so a phase type inside a namespace is not
			// found. The null type would then fail at GetField below.
			var type = typeof(StoryManager).Assembly.GetType(Phases[i, 0]);
			var go = Obj(Phases[i, 0], l.Story, type);
			// Only a non-public instance field named blackoutEffect, declared on the phase type
			// itself, gets the level's blackout. A public field is not matched.
			if (type.GetField("blackoutEffect", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
				Set(go.GetComponent(type), "blackoutEffect", l.Blackout);
			// This runs after the object and its blackout are set, so setup may rely on both. A
			// null configure sets nothing.
			if (configure != null)
				configure(go);
		}
	}
}
