using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;
using Phase = StoryManager.StoryPhase;

// J27 (spawn zones, fighters, snipers, corpses) and J28 (villagers): the start file moved to a level, a phase and a
// place, loaded from the menu as a save is.
public class NpcTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "ns-npc-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		PlayerLoop.Reset();
		Directory.Delete(data, true);
	}

	void Load(string level, Phase phase, string pos, string npcs = "", int villagerPhase = 0)
	{
		Directory.CreateDirectory(Path.Combine(data, "saves"));
		Environment.SetEnvironmentVariable("NS_DATA_PATH", data);
		PlayerLoop.Reset();
		HostCommands.Boot();
		var doc = new XmlDocument();
		doc.LoadXml(Resources.Load<TextAsset>("start").text);
		doc.SelectSingleNode("section/world/main").Attributes["loc"].Value = level;
		doc.SelectSingleNode("section/world/nonCombatantsDialogs/noncombatants_vilage_regular_3").Attributes["phase"].Value = villagerPhase.ToString();
		doc.SelectSingleNode("section/params/placement").Attributes["pos"].Value = pos;
		doc.SelectSingleNode("section/params/main").Attributes["health"].Value = "100";
		doc.SelectSingleNode("section/slots/slot1").Attributes["id"].Value = "weapon_pipe";
		doc.SelectSingleNode("section/slots/slot1").Attributes["st"].Value = "1";
		doc.SelectSingleNode("section/behaviour").Attributes["currentPhase"].Value = ((int)phase).ToString();
		doc.SelectSingleNode("section/characters/" + level).InnerXml = npcs;
		string path = Path.Combine(data, "saves", "test.xml");
		File.WriteAllText(path, ProtectionManager.Encrypt(doc.OuterXml));
		HostCommands.Run("type field tobealone");
		HostCommands.Run("call LockScreen.ButtonEnter_Click");
		HostCommands.Run("call MainMenuManager.LoadGame " + path);
		HostCommands.Run("frames 10");
	}

	// A saved NPC line: people ("p") or monster ("m"), alive or dead at timeDead.
	static string Npc(string id, string pos, int health = 100, bool agg = true, string extra = "")
	{
		string type = id.StartsWith("npc_people") ? "p\" st=\"0\" dPh=\"0\" money=\"0" : "m";
		return "<npc id=\"" + id + "\" pos=\"" + pos + "\" rot=\"0;0;0\" health=\"" + health + "\" corpseItems=\"\" type=\"" + type
			+ "\" agg=\"" + agg + "\" " + extra + "/>";
	}

	static NPCController[] Npcs(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<NPCController>().Where(n => n.name == name).ToArray();
	}

	static T Field<T>(object o, string name)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null)
				return (T)f.GetValue(o);
		}
		throw new MissingFieldException(name);
	}

	static Vector3 Player => PlayerStats.Instance.transform.parent.position;

	[Fact]
	public void J27_ZoneWolvesComeBiteAndFallToThePipeLeavingLoot()
	{
		Load("l2_forest", Phase.Planting, "220;0;200");
		HostCommands.Run("frames 2690");
		Assert.Empty(Npcs("npc_monster_wolf"));
		for (int i = 0; i < 200 && Npcs("npc_monster_wolf").Length < 2; i++)
			HostCommands.Run("frames 1");
		var wolves = Npcs("npc_monster_wolf");
		Assert.Equal(2, wolves.Length);
		Assert.All(wolves, w => Assert.True(Vector3.Distance(w.transform.position, Player) >= 30f));

		HostCommands.Run("goto SpawnZoneWolves");
		HostCommands.Run("frames 240");
		Assert.True(PlayerStats.Instance.Health < 100);
		for (int i = 0; i < 12 && wolves.All(w => w.Health > 0); i++)
		{
			HostCommands.Run("look npc_monster_wolf");
			HostCommands.Run("call GameUIManager.ButtonAttack_Click");
			HostCommands.Run("frames 60");
		}
		Assert.Single(wolves, w => w.Health == 0);
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<SpawnZone>().CountAlreadySpawned);
		for (int i = 0; i < 12 && wolves.Any(w => w.Health > 0); i++)
		{
			var named = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "npc_monster_wolf").ToList();
			HostCommands.Run("look npc_monster_wolf#" + (named.FindIndex(g => g.GetComponent<NPCController>().Health > 0) + 1));
			HostCommands.Run("call GameUIManager.ButtonAttack_Click");
			HostCommands.Run("frames 60");
		}

		HostCommands.Run("look npc_monster_wolf/Body");
		Assert.Contains("[Button] ActionButton: " + UIText.Instance.GetTextFromDict("actionSearch"), HostCommands.Run("screen"));
		HostCommands.Run("click ActionButton");
		HostCommands.Run("click Slot1");
		Assert.Contains("[Text] SelectedInfo: " + ItemsText.Instance.GetItemName("food_meat"), HostCommands.Run("screen"));
	}

	[Fact]
	public void ZoneRespawnsUpToItsMaxAndClearsInExcludedPhases()
	{
		Load("l2_forest", Phase.StartGame, "100;0;260", Npc("npc_monster_wolf", "200;1;150", extra: "spawnZone=\"1\"") + Npc("WolfInForest", "130;1;300"));
		HostCommands.Run("frames 2");
		Assert.Empty(Npcs("npc_monster_wolf"));
		Assert.Single(Npcs("WolfInForest"));
		HostCommands.Run("frames 3000");
		Assert.Empty(Npcs("npc_monster_wolf"));

		Load("l2_forest", Phase.Planting, "100;0;260", Npc("npc_monster_wolf", "200;1;150", extra: "spawnZone=\"1\""));
		var zone = UnityEngine.Object.FindObjectOfType<SpawnZone>();
		Assert.Equal(1, zone.CountAlreadySpawned);
		Npcs("npc_monster_wolf")[0].HitDamage(null, 100);
		Assert.Equal(0, zone.CountAlreadySpawned);
		HostCommands.Run("frames 2760");
		Assert.Equal(2, zone.CountAlreadySpawned);
		Assert.Equal(2, Npcs("npc_monster_wolf").Count(w => w.Health > 0));
		HostCommands.Run("frames 2760");
		Assert.Equal(2, Npcs("npc_monster_wolf").Count(w => w.Health > 0));

		StoryManager.Instance.CurrentPhase = Phase.StartGame;
		HostCommands.Run("frames 2");
		Assert.Empty(Npcs("npc_monster_wolf"));
	}

	[Fact]
	public void AggressionAndEnemiesDecideWhoIsAttacked()
	{
		Load("l2_forest", Phase.Planting, "100;0;260",
			Npc("npc_people_enemy_forest_1", "100;0;264", agg: false) + Npc("npc_people_trader", "96;0;260", agg: false)
			+ Npc("npc_people_forest_captain", "110;0;280") + Npc("npc_monster_wolf", "114;0;280", agg: false));
		var enemy = Npcs("npc_people_enemy_forest_1")[0];
		var trader = Npcs("npc_people_trader")[0];
		var captain = Npcs("npc_people_forest_captain")[0];
		var wolf = Npcs("npc_monster_wolf")[0];
		HostCommands.Run("frames 360");
		Assert.False(enemy.AgressiveToPlayer || captain.AgressiveToPlayer);
		Assert.Equal(wolf.transform, Field<Transform>(captain, "enemyTranform"));
		Assert.True(wolf.Health < 100);

		trader.HitDamage(PlayerStats.Instance.transform.parent, 15);
		Assert.Equal(100, trader.Health);
		enemy.HitDamage(PlayerStats.Instance.transform.parent, 15);
		Assert.True(enemy.Aggresion && enemy.AgressiveToPlayer);
		Assert.Equal(85, enemy.Health);
	}

	[Fact]
	public void CorpsesGoHalfAnHourAfterDeathOnceThePlayerIsAway()
	{
		Load("l2_forest", Phase.Planting, "100;0;260",
			Npc("npc_monster_wolf", "160;1;260", 0, extra: "timeDead=\"06/06/2016 06:00:00\"")
			+ Npc("WolfInForest", "110;1;260", 0, extra: "timeDead=\"06/06/2016 06:00:00\"")
			+ Npc("npc_monster_dog_agro", "40;1;260", 0, extra: "timeDead=\"06/06/2016 06:50:00\""));
		HostCommands.Run("frames 2");
		Assert.Empty(Npcs("npc_monster_wolf"));
		Assert.Single(Npcs("WolfInForest"));
		Assert.Single(Npcs("npc_monster_dog_agro"));
		HostCommands.Run("goto Point1");
		Assert.Empty(Npcs("WolfInForest"));
		for (int i = 0; i < 200 && GameTimeManager.Instance.GameTime < new DateTime(2016, 6, 6, 7, 21, 0); i++)
			HostCommands.Run("frames 120");
		Assert.Empty(Npcs("npc_monster_dog_agro"));
	}

	[Fact]
	public void SniperShootsOnlyInItsPhase()
	{
		string group = Npc("npc_people_group_on_swamp_1", "150;102;205") + Npc("npc_people_group_on_swamp_2", "152;102;205")
			+ Npc("npc_people_group_on_swamp_3", "154;102;205");
		Load("l3_swamp", Phase.MeetWithGroupOnSwamp, "150;102;200", group);
		HostCommands.Run("frames 600");
		Assert.Equal(100, PlayerStats.Instance.Health);
		Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(100, Npcs("npc_people_group_on_swamp_" + i)[0].Health));

		Load("l3_swamp", Phase.ShootingOnSwamp, "150;102;200");
		HostCommands.Run("frames 600");
		Assert.True(PlayerStats.Instance.Health < 100);
	}

	[Fact]
	public void J28_VillagersWalkTheirPointsTalkByPhaseAndHide()
	{
		Load("l1_vilage", Phase.Planting, "103;50;286", villagerPhase: 2);
		var villager = UnityEngine.Object.FindObjectsOfType<NonCombatantController>().First(n => n.transform.parent.name == "noncombatants_vilage_regular_3");
		Assert.True(Field<bool>(villager, "gotPoint"));
		HostCommands.Run("look noncombatants_vilage_regular_3/NPC");
		Assert.Contains("[Button] ActionButton: " + UIText.Instance.GetTextFromDict("actionSpeak"), HostCommands.Run("screen"));
		HostCommands.Run("click ActionButton");
		var dialog = new XmlDocument();
		dialog.LoadXml(Resources.Load<TextAsset>("Dialogs" + GameSettings.LanguagePrefix + "/noncombatants_vilage_regular_3").text);
		Assert.Contains(dialog.SelectSingleNode("section/phase[3]/phrase").Attributes["text"].Value, HostCommands.Run("screen"));
		HostCommands.Run("click Answer2");

		var walker = UnityEngine.Object.FindObjectsOfType<NonCombatantController>().First(n => n.transform.parent.name == "noncombatants_vilage_regular_1");
		var points = Field<NonCombatantPoint[]>(walker, "points");
		for (int i = 0; i < 300 && !Field<bool>(walker, "gotPoint"); i++)
			HostCommands.Run("frames 60");
		Assert.True(Vector3.Distance(walker.transform.position, points[0].transform.position) <= 1.5f);
		Assert.Equal(Animator.StringToHash("Stay"), walker.cacheAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		DateTime leave = Field<DateTime>(walker, "endPointDate");
		HostCommands.Run("frames 120");
		Assert.True(Field<bool>(walker, "gotPoint"));
		for (int i = 0; i < 300 && GameTimeManager.Instance.GameTime < leave.AddMinutes(2); i++)
			HostCommands.Run("frames 120");
		int next = Field<int>(walker, "currentPointIndex");
		Assert.NotEqual(0, next);
		for (int i = 0; i < 300 && !Field<bool>(walker, "gotPoint"); i++)
			HostCommands.Run("frames 60");
		string[] states = { "Stay", "StartSitting", "StartSleeping" };
		Assert.Equal(Animator.StringToHash(states[(int)points[next].ActionOnPoint]), walker.cacheAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);

		StoryManager.Instance.CurrentPhase = Phase.FightOnEastVilage;
		Assert.False(villager.GetComponent<Collider>().enabled);
		Assert.False(villager.GetComponent<Renderer>().enabled);
	}
}
