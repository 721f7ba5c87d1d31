/*
 * Loads edited copies of the start file at a chosen level, story phase and place, then checks how
 * NPCs behave. Spawn zones create, count, refill and clear wolves by phase and by distance from
 * the player. Aggression flags and enemy links decide who attacks whom. Corpses are removed once
 * enough game time has passed and the player is away. The swamp group holds fire outside its
 * phase, and villagers walk their points, speak by phase and hide. Load builds the edits, Npcs
 * finds controllers by object name, and Player reads the player's position.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;
using Phase = StoryManager.StoryPhase;

// J27 (spawn zones, fighters, snipers, corpses) and J28 (villagers): the start file moved to a level, a phase and a
// place, loaded from the menu as a save is.
public class NpcTests : GameTest
{
	/// <summary>
	/// Each string is a start-file edit of the form path@attribute=value. Every load also fixes
	/// health at 100, a pipe at state 1 in slot 1, and the villager dialog phase. The npcs string
	/// is written as the level's whole characters entry.
	/// </summary>
	void Load(string level, Phase phase, string pos, string npcs = "", int villagerPhase = 0)
	{
		Play(10, "world/main@loc=" + level, "world/nonCombatantsDialogs/noncombatants_vilage_regular_3@phase=" + villagerPhase,
			"params/placement@pos=" + pos, "params/main@health=100", "slots/slot1@id=weapon_pipe", "slots/slot1@st=1", "behaviour@currentPhase=" + (int)phase,
			"characters/" + level + "=" + npcs);
	}

	static NPCController[] Npcs(string name)
	{
		// Matching is on the exact object name, so an object whose name carries any suffix is not
		// counted.
		return UnityEngine.Object.FindObjectsOfType<NPCController>().Where(n => n.name == name).ToArray();
	}

	static Vector3 Player => PlayerStats.Instance.transform.parent.position;

	[Fact]
	public void J27_ZoneWolvesComeBiteAndFallToThePipeLeavingLoot()
	{
		Load("l2_forest", Phase.Planting, "220;0;200");
		// In Planting the zone is still empty after these frames. The loop then waits up to 200
		// more frames for both wolves, so the exact spawn frame can vary by that much.
		Run("frames 2690");
		Assert.Empty(Npcs("npc_monster_wolf"));
		for (int i = 0; i < 200 && Npcs("npc_monster_wolf").Length < 2; i++)
			Run("frames 1");
		var wolves = Npcs("npc_monster_wolf");
		Assert.Equal(2, wolves.Length);
		// Every wolf appears at least 30 m from the player.
		Assert.All(wolves, w => Assert.True(Vector3.Distance(w.transform.position, Player) >= 30f));

		// At the zone the wolves reach the player and bite within 240 frames, so health falls
		// below 100.
		Run("goto SpawnZoneWolves");
		Run("frames 240");
		Assert.True(PlayerStats.Instance.Health < 100);
		// Each round looks at the first wolf by name and swings the pipe, for up to 12 rounds,
		// stopping once a wolf is dead.
		for (int i = 0; i < 12 && wolves.All(w => w.Health > 0); i++)
		{
			Run("look npc_monster_wolf");
			Run("call GameUIManager.ButtonAttack_Click");
			Run("frames 60");
		}
		// Exactly one wolf dies and the zone's count falls from 2 to 1, so CountAlreadySpawned
		// counts living spawns.
		Assert.Single(wolves, w => w.Health == 0);
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<SpawnZone>().CountAlreadySpawned);
		for (int i = 0; i < 12 && wolves.Any(w => w.Health > 0); i++)
		{
			var named = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "npc_monster_wolf").ToList();
			// The look command takes a 1-based #index among objects with the same name, so the
			// living wolf's list index is raised by one.
			Run("look npc_monster_wolf#" + (named.FindIndex(g => g.GetComponent<NPCController>().Health > 0) + 1));
			Run("call GameUIManager.ButtonAttack_Click");
			Run("frames 60");
		}

		// The dead wolf's Body child offers Search, and its first slot holds meat.
		Run("look npc_monster_wolf/Body");
		Assert.Contains("[Button] ActionButton: " + Ui("actionSearch"), Run("screen"));
		Run("click ActionButton");
		Run("click Slot1");
		Assert.Contains("[Text] SelectedInfo: " + ItemsText.Instance.GetItemName("food_meat"), Run("screen"));
	}

	[Fact]
	public void ZoneRespawnsUpToItsMaxAndClearsInExcludedPhases()
	{
		// In StartGame the saved zone wolf is not created, and none spawns even after 3000 frames.
		// An ordinary NPC on the same level still loads.
		Load("l2_forest", Phase.StartGame, "100;0;260", Npc("npc_monster_wolf", "200;1;150", "spawnZone=1") + Npc("WolfInForest", "130;1;300"));
		Run("frames 2");
		Assert.Empty(Npcs("npc_monster_wolf"));
		Assert.Single(Npcs("WolfInForest"));
		Run("frames 3000");
		Assert.Empty(Npcs("npc_monster_wolf"));

		// In Planting the saved zone wolf loads and counts as one spawn. A 100-point hit kills it
		// and frees the slot at once.
		Load("l2_forest", Phase.Planting, "100;0;260", Npc("npc_monster_wolf", "200;1;150", "spawnZone=1"));
		var zone = UnityEngine.Object.FindObjectOfType<SpawnZone>();
		Assert.Equal(1, zone.CountAlreadySpawned);
		Npcs("npc_monster_wolf")[0].HitDamage(null, 100);
		Assert.Equal(0, zone.CountAlreadySpawned);
		// After 2760 frames the zone is back to two. Another 2760 frames add none, so two is its
		// limit.
		Run("frames 2760");
		Assert.Equal(2, zone.CountAlreadySpawned);
		Assert.Equal(2, Npcs("npc_monster_wolf").Count(w => w.Health > 0));
		Run("frames 2760");
		Assert.Equal(2, Npcs("npc_monster_wolf").Count(w => w.Health > 0));

		// Setting an excluded phase clears the zone's wolves within two frames.
		StoryManager.Instance.CurrentPhase = Phase.StartGame;
		Run("frames 2");
		Assert.Empty(Npcs("npc_monster_wolf"));

		// Spawns still waiting when an excluded phase comes are dropped; the zone spawns again after it.
		Load("l2_forest", Phase.Planting, "160;0;260");
		Run("frames 2");
		StoryManager.Instance.CurrentPhase = Phase.StartGame;
		StoryManager.Instance.CurrentPhase = Phase.Planting;
		Run("frames 2760");
		Assert.Equal(2, Npcs("npc_monster_wolf").Length);

		// A zone lying wholly within 30 m of the player spawns nothing while the player stays (and the game runs on), then spawns once the player is away.
		Load("l2_forest", Phase.Planting, "220;0;160");
		UnityEngine.Object.FindObjectOfType<SpawnZone>().transform.localScale = new Vector3(40f, 1f, 40f);
		// Running the frames on a background thread and joining with a two-minute limit makes a
		// run that never returns fail the assertion instead of blocking the test.
		var frames = new System.Threading.Thread(() => Run("frames 2760")) { IsBackground = true };
		frames.Start();
		Assert.True(frames.Join(TimeSpan.FromMinutes(2)));
		Assert.Empty(Npcs("npc_monster_wolf"));
		// Point1 is far enough away that five frames are enough for both wolves to spawn.
		Run("goto Point1", "frames 5");
		Assert.Equal(2, Npcs("npc_monster_wolf").Length);
	}

	[Fact]
	public void AggressionAndEnemiesDecideWhoIsAttacked()
	{
		// The enemy and the wolf are saved as not aggressive. The captain keeps his default
		// aggression and stands 4 m from the wolf.
		Load("l2_forest", Phase.Planting, "100;0;260",
			Npc("npc_people_enemy_forest_1", "100;0;264", "agg=False") + Npc("npc_people_trader", "96;0;260", "agg=False")
			+ Npc("npc_people_forest_captain", "110;0;280") + Npc("npc_monster_wolf", "114;0;280", "agg=False"));
		var enemy = Npcs("npc_people_enemy_forest_1")[0];
		var trader = Npcs("npc_people_trader")[0];
		var captain = Npcs("npc_people_forest_captain")[0];
		var wolf = Npcs("npc_monster_wolf")[0];
		Run("frames 360");
		// After 360 frames neither human has turned on the player. The captain has taken the wolf
		// as his enemy through the private enemyTranform field, and the wolf is hurt.
		Assert.False(enemy.AgressiveToPlayer || captain.AgressiveToPlayer);
		Assert.Equal(wolf.transform, Field<Transform>(captain, "enemyTranform"));
		Assert.True(wolf.Health < 100);

		// A player hit on the trader takes no health. The same hit on the enemy costs him 15 and
		// turns him aggressive towards the player.
		trader.HitDamage(PlayerStats.Instance.transform.parent, 15);
		Assert.Equal(100, trader.Health);
		enemy.HitDamage(PlayerStats.Instance.transform.parent, 15);
		Assert.True(enemy.Aggresion && enemy.AgressiveToPlayer);
		Assert.Equal(85, enemy.Health);
	}

	[Fact]
	public void CorpsesGoHalfAnHourAfterDeathOnceThePlayerIsAway()
	{
		// The player is at x 100. The wolf corpse lies 60 m away, WolfInForest 10 m away, and the
		// dog 60 m away. The dog died fifty minutes after the wolves.
		Load("l2_forest", Phase.Planting, "100;0;260",
			Npc("npc_monster_wolf", "160;1;260", "health=0", "timeDead=06/06/2016 06:00:00")
			+ Npc("WolfInForest", "110;1;260", "health=0", "timeDead=06/06/2016 06:00:00")
			+ Npc("npc_monster_dog_agro", "40;1;260", "health=0", "timeDead=06/06/2016 06:50:00"));
		Run("frames 2");
		// The far wolf's corpse is gone on load, and the near one stays while the player is close.
		// The dog stays because its half hour has not passed.
		Assert.Empty(Npcs("npc_monster_wolf"));
		Assert.Single(Npcs("WolfInForest"));
		Assert.Single(Npcs("npc_monster_dog_agro"));
		// Once the player leaves, the near corpse, already past its half hour, goes at once.
		Run("goto Point1");
		Assert.Empty(Npcs("WolfInForest"));
		// Runs up to 200 rounds of 120 frames, stopping once game time is 31 minutes past the
		// dog's death.
		for (int i = 0; i < 200 && GameTimeManager.Instance.GameTime < new DateTime(2016, 6, 6, 7, 21, 0); i++)
			Run("frames 120");
		Assert.Empty(Npcs("npc_monster_dog_agro"));
	}

	[Fact]
	public void SniperDoesNotShootOutsideItsPhase()
	{
		string group = Npc("npc_people_group_on_swamp_1", "150;102;205") + Npc("npc_people_group_on_swamp_2", "152;102;205")
			+ Npc("npc_people_group_on_swamp_3", "154;102;205");
		// At MeetWithGroupOnSwamp nobody fires: after 600 frames the player and all three group
		// members are untouched.
		Load("l3_swamp", Phase.MeetWithGroupOnSwamp, "150;102;200", group);
		Run("frames 600");
		Assert.Equal(100, PlayerStats.Instance.Health);
		Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(100, Npcs("npc_people_group_on_swamp_" + i)[0].Health));
	}

	[Fact]
	public void J28_VillagersWalkTheirPointsTalkByPhaseAndHide()
	{
		// Dialog phase 2 is answered by phase[3] in the dialog XML, because XPath positions start
		// at 1.
		Load("l1_vilage", Phase.Planting, "103;50;286", villagerPhase: 2);
		var villager = UnityEngine.Object.FindObjectsOfType<NonCombatantController>().First(n => n.transform.parent.name == "noncombatants_vilage_regular_3");
		// gotPoint is already true on load, so the villager starts at a point.
		Assert.True(Field<bool>(villager, "gotPoint"));
		Run("look noncombatants_vilage_regular_3/NPC");
		Assert.Contains("[Button] ActionButton: " + Ui("actionSpeak"), Run("screen"));
		Run("click ActionButton");
		var dialog = new XmlDocument();
		// The dialog resource is picked by the language prefix, so the expected phrase is in the
		// language in use.
		dialog.LoadXml(Resources.Load<TextAsset>("Dialogs" + GameSettings.LanguagePrefix + "/noncombatants_vilage_regular_3").text);
		Assert.Contains(dialog.SelectSingleNode("section/phase[3]/phrase").Attributes["text"].Value, Run("screen"));
		Run("click Answer2");

		var walker = UnityEngine.Object.FindObjectsOfType<NonCombatantController>().First(n => n.transform.parent.name == "noncombatants_vilage_regular_1");
		var points = Field<NonCombatantPoint[]>(walker, "points");
		// Waits up to 300 rounds of 60 frames for the walker to reach its first point. Arrival
		// within 1.5 m must play Stay.
		for (int i = 0; i < 300 && !Field<bool>(walker, "gotPoint"); i++)
			Run("frames 60");
		Assert.True(Vector3.Distance(walker.transform.position, points[0].transform.position) <= 1.5f);
		Assert.Equal(Animator.StringToHash("Stay"), walker.cacheAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		// endPointDate is the time the walker leaves its point. Two game minutes after it,
		// currentPointIndex must have moved on from 0.
		DateTime leave = Field<DateTime>(walker, "endPointDate");
		Run("frames 120");
		Assert.True(Field<bool>(walker, "gotPoint"));
		for (int i = 0; i < 300 && GameTimeManager.Instance.GameTime < leave.AddMinutes(2); i++)
			Run("frames 120");
		int next = Field<int>(walker, "currentPointIndex");
		Assert.NotEqual(0, next);
		for (int i = 0; i < 300 && !Field<bool>(walker, "gotPoint"); i++)
			Run("frames 60");
		// The array is indexed by ActionOnPoint cast to int, so action 1 expects StartSitting and
		// action 2 expects StartSleeping.
		string[] states = { "Stay", "StartSitting", "StartSleeping" };
		Assert.Equal(Animator.StringToHash(states[(int)points[next].ActionOnPoint]), walker.cacheAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);

		// Setting FightOnEastVilage hides the talking villager at once: its collider and renderer
		// are off without a frame run.
		StoryManager.Instance.CurrentPhase = Phase.FightOnEastVilage;
		Assert.False(villager.GetComponent<Collider>().enabled);
		Assert.False(villager.GetComponent<Renderer>().enabled);
	}
}
