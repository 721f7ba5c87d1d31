/*
 * Checks the ways into the main menu and a new game. The lock screen opens only for the right
 * word. The help tip advances with each start, and its list opens an article. A new game writes
 * the start save and loads its level, and the test compares the level's time, hint, story phase,
 * position, health and items against that file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void J1_LockScreenOpensOnlyForTheRightWord()
	{
		// Start(false) leaves the lock screen up. While it shows, a wrong word keeps ButtonEnter
		// on screen, and calling New game directly still stays in the MainMenu scene.
		Start(false);
		Assert.Contains("[Button] ButtonEnter", Run("screen"));

		Run("type field wrong");
		Run("call LockScreen.ButtonEnter_Click");
		Assert.Contains("[Button] ButtonEnter", Run("screen"));
		Run("call MainMenuManager.ButtonNewGame_Click");
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

		// Unlock enters the right word. The lock screen is then gone and the menu buttons show.
		Unlock();
		string screen = Run("screen");
		Assert.DoesNotContain("ButtonEnter", screen);
		Assert.Contains("[Button] ButtonNewGame", screen);
	}

	[Fact]
	public void J2_MenuShowsTheNextTipEachStartAndTheListOpensAnArticle()
	{
		// Each Start moves the tip on by one, so the first start shows help1 and the second help2.
		Start();
		Assert.Contains("[Text] ArticleText: " + Ui("mainMenuHelp1Body"), Run("screen"));

		Start();
		Assert.Contains("[Text] ArticleText: " + Ui("mainMenuHelp2Body"), Run("screen"));

		Run("click ButtonLearnMore");
		string list = Run("screen");
		for (int i = 1; i <= 7; i++)
			Assert.Contains(Ui("mainMenuHelp" + i + "Head"), list);
		// The #5 picks the fifth clone of the list field, whose article is help 5.
		Run("click HelpListField(Clone)#5");
		Assert.Contains("[Text] ArticleText: " + Ui("mainMenuHelp5Body"), Run("screen"));
	}

	[Fact]
	public void J3_NewGameStartsTheFirstLevelFromTheStartFile()
	{
		Start();
		Run("call MainMenuManager.ButtonNewGame_Click");
		// The level gets 300 frames to load before its save is read.
		Run("frames 300");

		string save = Path.Combine(data, "saves", "start.xml");
		Assert.True(File.Exists(save));
		string startFile = Resources.Load<TextAsset>("start").text;
		// The save on disk is encrypted. Once decrypted, it must equal the bundled start resource
		// exactly.
		Assert.Equal(startFile, ProtectionManager.Decrypt(File.ReadAllText(save)));
		string level = XML.getValueFromSingleNode(save, "/world", "main", "loc");
		Assert.Equal(level, SceneManager.GetActiveScene().name);

		DateTime start = Convert.ToDateTime(XML.getValueFromSingleNode(save, "/world", "main", "date"));
		DateTime now = GameTimeManager.Instance.GameTime;
		// Game time may have run on since the load, so up to five minutes past the saved date is
		// accepted.
		Assert.InRange(now, start, start.AddMinutes(5));
		string screen = Run("screen");
		Assert.Contains("[Text] TextDate: " + now.ToString("dd.MM.yyyy"), screen);
		Assert.Contains("[Text] TextTime: " + now.ToString("HH:mm"), screen);
		Assert.Contains("[Text] HintText: " + HelpText.Instance.GetTextFromDict("help11"), screen);

		Assert.Equal(StoryManager.StoryPhase.StartGame, StoryManager.Instance.CurrentPhase);
		Assert.Contains("the game blocks movement", Run("goto ExitToVilage"));   // phase 0 holds the player
		Vector3 placement = TypeConverter.StringToVector3(XML.getValueFromSingleNode(save, "/params", "placement", "pos"));
		Vector3 player = PlayerStats.Instance.cacheTransform.parent.position;
		// Only x and z are compared, with a half-metre limit, so a different settled height does
		// not fail the check.
		Assert.True(new Vector2(player.x - placement.x, player.z - placement.z).magnitude < 0.5f);
		Assert.Equal(int.Parse(XML.getValueFromSingleNode(save, "/params", "main", "health")), PlayerStats.Instance.Health);
		// Item IDs are collected from every Item in the scene, where the start file places bangage
		// and weapon_pipe.
		var items = UnityEngine.Object.FindObjectsOfType<NuclearSunset.Behaviour.Inventory.Types.Item>().Select(i => i.ID).ToList();
		Assert.Contains("bangage", items);
		Assert.Contains("weapon_pipe", items);
	}
}
