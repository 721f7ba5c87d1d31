using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main quest (J29), the map (J30), the notepad (J31), hints and tutorials (J32) and the camp gate (J33).
public class QuestTests : GameTest
{
	// Looks at the hint line every frame: the Help texts GraduallyTextWritten has shown.
	class HintWatch : MonoBehaviour
	{
		/// <summary>
		/// Static so it outlives scene loads; each test clears it first.
		/// </summary>
		public static readonly HashSet<string> Seen = new HashSet<string>();

		void Update()
		{
			// Scenes without the hint line are skipped.
			if (GraduallyTextWritten.Instance != null)
				Seen.Add(Field<Text>(GraduallyTextWritten.Instance, "textField").text);
		}
	}

	/// <summary>
	/// The compiler fills in this file's path, so quest.txt is found beside it whatever the working
	/// directory.
	/// </summary>
	static string Here([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

	static string Help(string key) { return HelpText.Instance.GetTextFromDict(key); }

	static bool Shown(string name) { return GameObject.Find(name) != null; }

	// The k-th marker of the name on the screen's maps: its place and its turn (z).
	static Vector3 Marker(string screen, string name, int k = 0)
	{
		// Throws if the screen has fewer than k + 1 markers of the name; the turn group is
		// optional.
		var m = Regex.Matches(screen, @"\[Image\] " + name + @" at \((.+?), (.+?)\)(?: turned (\d+))?")[k].Groups;
		// With no turn the z is 0.
		return new Vector3(float.Parse(m[1].Value, CultureInfo.InvariantCulture), float.Parse(m[2].Value, CultureInfo.InvariantCulture), m[3].Success ? float.Parse(m[3].Value) : 0f);
	}

	// The notepad's fields as listed (phase numbers, top first).
	static List<int> NotepadFields(string screen)
	{
		return Regex.Matches(screen, @"\[Text\] (\d+): ").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
	}

	static List<int> PhasesSet(string output)
	{
		// Enum.Parse throws on a name that is not a phase, failing the test.
		return Regex.Matches(output, @"Phase check: (\w+)").Cast<Match>()
			.Select(m => (int)(StoryManager.StoryPhase)Enum.Parse(typeof(StoryManager.StoryPhase), m.Groups[1].Value)).ToList();
	}

	// The whole chain from tests/quest.txt, line by line; at each location the map shows the target the phase set and the
	// notepad lists the phases reached, newest first; it ends on the end-game popup and its movie.
	[Fact]
	public void J29_TheQuestPlaysFromANewGameToTheEndMovie()
	{
		Start(false);
		HintWatch.Seen.Clear();
		var watch = new GameObject("HintWatch");
		watch.AddComponent<HintWatch>();
		// The watch must live through every scene the chain loads.
		UnityEngine.Object.DontDestroyOnLoad(watch);
		var phases = new List<int>();
		string last = "", output = "";
		int notepads = 0, targets = 0;
		// Empty lines and lines starting with # are skipped.
		foreach (string line in File.ReadAllLines(Path.Combine(Here(), "quest.txt")).Where(l => l.Length > 0 && !l.StartsWith("#")))
		{
			output = HostCommands.Run(line);
			phases.AddRange(PhasesSet(output));
			Assert.DoesNotContain("Exception", output);
			// The notepad is checked only on a screen taken right after N opened it.
			if (line == "screen" && last == "key N")
			{
				int phase = (int)StoryManager.Instance.CurrentPhase;
				// Phases from the current one down to 0, without those with empty text: at phase 2
				// with all texts set, [2, 1, 0].
				var expected = Enumerable.Range(0, phase + 1).Reverse().Where(i => NotepadText.Instance.GetTextForPhase(i) != "").ToList();
				Assert.Equal(expected, NotepadFields(output));
				// The screen shows newlines as \n.
				Assert.Contains(NotepadText.Instance.GetTextForPhase(phase).Replace("\n", "\\n"), output);
				notepads++;
			}
			else if (line == "screen" && MinimapManager.Instance != null && Shown("Minimap"))
			{
				var target = MinimapManager.Instance.TargetPosition;
				// The target marker is shown exactly when a target is set.
				Assert.Equal(target != null, output.Contains("[Image] TargetPic at"));
				targets += target != null ? 1 : 0;
			}
			last = line;
		}

		// Every phase in order, the popup typing the end movie, then the credits.
		Assert.Equal(Enumerable.Range(0, 56), phases.Distinct());
		Assert.Equal(55, (int)StoryManager.Instance.CurrentPhase);
		Assert.True(Shown("EndGamePopup"));
		Assert.Contains("[Text] Typewriter: " + Ui("endMovie3"), output);
		Assert.Contains("[Text] Title: " + Ui("endGameTitle"), output);
		Assert.True(notepads > 50 && targets > 50);

		// The named checkpoints the chain wrote, and the hints it typed (help19 is replaced by help21 the frame it shows).
		var names = new System.Xml.XmlDocument();
		// Every checkpoint named in the localized list but the quicksave must have a save file.
		names.LoadXml(Resources.Load<TextAsset>("Localization/Saves" + GameSettings.LanguagePrefix).text);
		foreach (System.Xml.XmlNode name in names.DocumentElement.ChildNodes)
			if (name.Name != "quicksave")
				Assert.True(File.Exists(SavePath(name.Name)), name.Name);
		foreach (int i in Enumerable.Range(1, 21).Where(i => i != 19))
			Assert.Contains(Help("help" + i), HintWatch.Seen);
	}

	// A save in the village or the forest at a story phase, with the people given there.
	void LoadAt(string loc, string pos, int phase, string people = "")
	{
		// With no people the edit adds no one to the location.
		Play(60, "world/main@loc=" + loc, "params/placement@pos=" + pos, "behaviour@currentPhase=" + phase, "params/main@health=100", "slots/slot1@id=weapon_pipe",
			"slots/slot1@st=1", "characters/" + loc + "+=" + people);
	}

	[Fact]
	public void J29_AnAgronomistLostOnTheEscortEndsTheGame()
	{
		LoadAt("l1_vilage", "150;50;298", (int)StoryManager.StoryPhase.RetreatOnSwamp, Npc("npc_people_comendant", "150;50;300", "agg=False"));
		Run("look npc_people_comendant", "click ActionButton", "click Answer1", "click Answer1", "frames 5",
			"goto npc_people_new_leader", "drag MovementJoystick 0 -60 10", "look npc_people_new_leader", "click ActionButton", "click Answer1", "frames 60");
		Assert.Equal(StoryManager.StoryPhase.EscortAgroToSwamp, StoryManager.Instance.CurrentPhase);
		Assert.False(Shown("DeadScreen"));
		GameObject.Find("npc_people_agro_2").GetComponent<NPCController>().HitDamage(null, 1000);
		Run("frames 40");
		Assert.True(Shown("DeadScreen"));
		Assert.Contains("[Text] DeadReason: " + Help("dead1"), Run("screen"));

		// One gone before the escort: the dogs still come and the group and the player still leave the camp; then the loss ends the game.
		LoadAt("l1_vilage", "150;50;298", (int)StoryManager.StoryPhase.RetreatOnSwamp, Npc("npc_people_comendant", "150;50;300", "agg=False"));
		Run("look npc_people_comendant", "click ActionButton", "click Answer1", "click Answer1", "frames 5");
		// Destroy takes effect at the end of the frame; the frames run below see it gone.
		UnityEngine.Object.Destroy(GameObject.Find("npc_people_agro_3"));
		Run("goto npc_people_new_leader", "drag MovementJoystick 0 -60 10", "look npc_people_new_leader", "click ActionButton", "click Answer1", "frames 60");
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<NPCController>().Count(n => n.name == "npc_monster_dog_agro"));
		Assert.InRange(Vector3.Distance(PlayerStats.Instance.cacheTransform.parent.position, new Vector3(40.3f, 51.16f, 231.93f)), 0f, 1f);
		Assert.True(Shown("DeadScreen"));
	}

	// The guards come for the group when the player nears its leader, even with its other members gone.
	[Fact]
	public void J29_TheGuardsComeWithTheAgronomistsGone()
	{
		LoadAt("l1_vilage", "56;51;260", (int)StoryManager.StoryPhase.WaitSpawnGuardForKillAgro, Npc("npc_people_new_leader", "56;51;229", "agg=False"));
		Run("goto npc_people_new_leader", "frames 60");
		Assert.Equal(StoryManager.StoryPhase.ProtectedAgroOnSwamp, StoryManager.Instance.CurrentPhase);
		Assert.All(WaitSpawnGuardForKillAgro.GuardNames, name => Assert.True(Shown(name)));
	}

	// After the planting the player is turned to the commandant, also when he comes later than the cave's first frame.
	[Fact]
	public void J29_ThePlayerTurnsToACommandantComingLate()
	{
		LoadAt("l5_cave", "0;1;0", (int)StoryManager.StoryPhase.CommandantAfterPlanting);
		Run("frames 30");
		// Spawned after 30 frames, so the cave's first frame passes without him.
		var commandant = NPCSpawner.Instance.SpawnSingleCharacter("npc_people_comendant", new Vector3(5f, 1f, 0f), Vector3.zero);
		Run("frames 5");
		// He stands to +x: 90 degrees, within 1.
		Assert.Equal(90f, PlayerStats.Instance.cacheTransform.parent.eulerAngles.y, 1f);
		Assert.Equal(2, commandant.GetComponent<PeopleController>().NowDialogPhase);
	}

	[Fact]
	public void J29_TheSniperHittingTheSwampGroupTurnsItToRetreat()
	{
		// Three members at x 134, 138 and 142, each at 15 health.
		string group = string.Concat(Enumerable.Range(1, 3).Select(n => Npc("npc_people_group_on_swamp_" + n, (130 + 4 * n) + ";102;150", "health=15", "agg=False")));
		LoadAt("l3_swamp", "131;102;150", (int)StoryManager.StoryPhase.MeetWithGroupOnSwamp, group);
		Run("look npc_people_group_on_swamp_1", "click ActionButton", "click Answer1", "frames 5");
		Assert.Equal(StoryManager.StoryPhase.ShootingOnSwamp, StoryManager.Instance.CurrentPhase);
		// 5 of 15: a hit that does not kill still turns the phase.
		GameObject.Find("npc_people_group_on_swamp_3").GetComponent<NPCController>().HitDamage(null, 5);
		Run("frames 5");
		Assert.Equal(StoryManager.StoryPhase.RetreatOnSwamp, StoryManager.Instance.CurrentPhase);
		Assert.Contains("[Text] HintText: " + Help("help18"), Run("frames 30", "screen"));
	}

	// The forest's barrier thickens the fog while the player is in it; stepping out and back in before it clears still gives the fog back.
	[Fact]
	public void J29_TheForestBarrierFogClearsAfterTheLastExit()
	{
		LoadAt("l2_forest", "143;0;62", (int)StoryManager.StoryPhase.BetweenForestAndCamp);
		float fog = RenderSettings.fogEndDistance;
		Run("goto BarrierFog", "frames 900");
		Assert.Equal(0f, RenderSettings.fogEndDistance);
		// Out, in and out again: the fog must come back only after the last exit.
		Run("goto MonsterPoint3", "goto BarrierFog", "goto MonsterPoint3", "frames 900");
		Assert.Equal(fog, RenderSettings.fogEndDistance);
	}

	// The minimap and the big map: the player's place and heading, the phase's target; no marker once it is cleared.
	[Fact]
	public void J30_TheMapsShowThePlayerAndTheTargetUntilItIsCleared()
	{
		// Two metres short of the camp's gate, the phase's target, in the forest.
		LoadAt("l2_forest", "122;0;292", (int)StoryManager.StoryPhase.BetweenForestAndCamp);
		Transform player = PlayerStats.Instance.cacheTransform.parent;
		string screen = Run("screen");
		Vector3 at = Marker(screen, "PlayerPic");
		Assert.InRange(Vector2.Distance(Marker(screen, "TargetPic"), at), 0f, 3f);
		screen = Run("click ButtonMap", "screen");
		Assert.Contains("[Text] LocationName: " + Ui("l2_forest"), screen);
		// Index 1 is the big map's marker; the minimap's comes first.
		Assert.InRange(Vector2.Distance(Marker(screen, "TargetPic", 1), Marker(screen, "PlayerPic", 1)), 0f, 8f);
		Assert.Equal(0f, Time.timeScale);
		Run("click BigMapPopup/ButtonClose");

		// Ten metres back south the marker is lower; it turns against the player's turn (the map's angles run counter-clockwise).
		float yaw = player.eulerAngles.y;
		Vector3 moved = Marker(Run("axis GamepadVerticalMovement -1", "frames 100", "axis GamepadVerticalMovement 0", "axis GamepadHorizontalRotation 1", "frames 20",
			"axis GamepadHorizontalRotation 0", "screen"), "PlayerPic");
		Assert.InRange(at.y - moved.y, 4f, 6f);
		// The difference wrapped to -180..180: 0 gives (0 + 900) % 360 - 180 = 0, and 900 keeps
		// the operand positive down to -900.
		Assert.InRange((at.z - moved.z - (player.eulerAngles.y - yaw) + 900f) % 360f - 180f, -1f, 1f);

		Run("goto VilageBaseBlackout", "frames 200");
		Assert.Equal(StoryManager.StoryPhase.BlockPlayerInCave, StoryManager.Instance.CurrentPhase);
		Assert.Null(MinimapManager.Instance.TargetPosition);
		screen = Run("screen");
		Assert.Contains("[Image] PlayerPic at", screen);
		Assert.DoesNotContain("TargetPic", screen);
	}

	// The notepad lists the phases reached, newest first; the button's mark shows a new entry until it is read.
	[Fact]
	public void J31_TheNotepadListsThePhasesReachedAndMarksANewEntry()
	{
		Start();
		Run("call MainMenuManager.ButtonNewGame_Click", "frames 100");
		Assert.Contains("[Button] ButtonNotepad (Mark)", Run("screen"));
		string screen = Run("key N", "screen");
		Assert.Equal(new List<int> { 0 }, NotepadFields(screen));
		Assert.DoesNotContain("(Mark)", screen);
		Assert.Equal(0f, Time.timeScale);
		Run("click NotepadPanel/ButtonClose");
		Assert.False(NotepadScreen.Instance.Visible);
		Assert.DoesNotContain("(Mark)", Run("screen"));

		// The pickups and the inventory steps take the story to phase 2, checked below.
		Run("look bangage(Clone)", "click ActionButton", "look weapon_pipe(Clone)", "click ActionButton", "frames 250",
			"click ButtonInventory", "click Bag/Slot1", "click DescButton1", "click Bag/Slot1", "click DescButton1", "click InventoryPanel/ButtonClose");
		Assert.Contains("[Button] ButtonNotepad (Mark)", Run("screen"));
		screen = Run("click ButtonNotepad", "screen");
		Assert.Equal(new List<int> { 2, 1, 0 }, NotepadFields(screen));
		Assert.Contains(NotepadText.Instance.GetTextForPhase(2).Replace("\n", "\\n"), screen);
		Assert.DoesNotContain("(Mark)", Run("click NotepadPanel/ButtonClose", "screen"));
	}

	// The tutorial cycles its phases for the control scheme in use and closes; with a gamepad its own tutorial;
	// the help pointer; the typed hints.
	[Fact]
	public void J32_TutorialsPointerAndHints()
	{
		Start();
		Run("call MainMenuManager.ButtonNewGame_Click", "frames 100");
		Assert.Contains("[Text] HintText: " + Help("help11"), Run("screen"));
		Assert.Equal(1f, GraduallyTextWritten.Instance.GetComponent<CanvasGroup>().alpha);

		// The key's placeholders 0 and 1 take the highlight colour tags.
		Func<string, string> tip = key => "[Text] HelpText: " + string.Format(Ui(key), "<color=#FFB700>", "</color>");
		Assert.Contains(tip("tutorialMovementJoystick"), Run("click ButtonTutorial", "screen"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains(tip("tutorialRotationTouchpad"), Run("frames 675", "screen"));
		foreach (string key in new[] { "tutorialAction", "tutorialAttack", "tutorialInventory", "tutorialMinimap", "tutorialNotepad", "tutorialStats" })
			Assert.Contains(tip(key), Run("frames 450", "screen"));
		Run("frames 300");
		Assert.False(Shown("TutorialUI"));
		Assert.Equal(1f, Time.timeScale);

		Run("click ButtonStats", "click ButtonTabSettings", "click ButtonMovement", "click ButtonRotation", "click PlayerStatsPanel/ButtonClose");
		Assert.Contains(tip("tutorialMovementArrows"), Run("click ButtonTutorial", "screen"));
		Assert.Contains(tip("tutorialRotationJoystick"), Run("frames 675", "screen"));
		Run("click TutorialUI/ButtonClose", "click TutorialUI/ButtonClose");
		Assert.False(Shown("TutorialUI"));

		Run("joystick Xbox Controller", "frames 60", "click ButtonTutorial");
		Assert.True(Shown("GamepadTutorial"));
		Assert.Equal(0f, Time.timeScale);
		Run("key JoystickButton9");
		Assert.False(Shown("GamepadTutorial"));
		Assert.Equal(1f, Time.timeScale);
		Run("joystick ", "frames 60");

		// Both items picked: the pointer shows the inventory button; once a weapon is taken it goes.
		Run("look bangage(Clone)", "click ActionButton", "look weapon_pipe(Clone)", "click ActionButton", "frames 5");
		var pointer = GameObject.Find("HelpPointer");
		Assert.NotNull(pointer);
		// The pointer sits exactly on the inventory button.
		Assert.Equal(GameObject.Find("ButtonInventory").transform.position, pointer.transform.position);
		Run("frames 250", "click ButtonInventory", "click Bag/Slot1", "click DescButton1", "click Bag/Slot1", "click DescButton1", "click InventoryPanel/ButtonClose", "frames 5");
		Assert.False(Shown("HelpPointer"));
		Assert.Contains("[Text] HintText: " + Help("help21"), Run("screen"));
		Assert.Contains("[Text] HintText: " + Help("help20"), Run("frames 500", "screen"));
	}

	// The gate guard's answers: one opens the camp gate, the other kills the player.
	[Fact]
	public void J33_TheGateGuardOpensTheGateOrKillsThePlayer()
	{
		LoadAt("l1_vilage", "60;50;397", (int)StoryManager.StoryPhase.Planting);
		Run("look npc_people_gate_security", "click ActionButton", "click Answer1", "frames 5");
		// Answer1 opens the gate; the player lives.
		Assert.False(Shown("Gate"));
		Assert.False(Shown("DeadScreen"));

		// The same save again: the gate is back.
		LoadAt("l1_vilage", "60;50;397", (int)StoryManager.StoryPhase.Planting);
		Assert.True(Shown("Gate"));
		Run("look npc_people_gate_security", "click ActionButton", "click Answer2", "frames 5");
		Assert.Equal(0, PlayerStats.Instance.Health);
		Assert.True(Shown("DeadScreen"));
		// After the deadly answer the gate stays shut.
		Assert.True(Shown("Gate"));
	}
}
