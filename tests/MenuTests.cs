using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static: tests that drive it must run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "ns-test-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		PlayerLoop.Reset();
		Directory.Delete(data, true);
	}

	// The test's own data folder (saves, PlayerPrefs) and a fresh engine, then the host's start: MainMenu.
	void Start()
	{
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("NS_DATA_PATH", data);
		PlayerLoop.Reset();
		HostCommands.Boot();
	}

	static string Unlock()
	{
		HostCommands.Run("type field tobealone");
		return HostCommands.Run("call LockScreen.ButtonEnter_Click");
	}

	[Fact]
	public void J1_LockScreenOpensOnlyForTheRightWord()
	{
		Start();
		Assert.Contains("[Button] ButtonEnter", HostCommands.Run("screen"));

		HostCommands.Run("type field wrong");
		HostCommands.Run("call LockScreen.ButtonEnter_Click");
		Assert.Contains("[Button] ButtonEnter", HostCommands.Run("screen"));
		Assert.Contains("lock screen is up", HostCommands.Run("call MainMenuManager.ButtonNewGame_Click"));
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

		Unlock();
		string screen = HostCommands.Run("screen");
		Assert.DoesNotContain("ButtonEnter", screen);
		Assert.Contains("[Button] ButtonNewGame", screen);
	}

	[Fact]
	public void J2_MenuShowsTheNextTipEachStartAndTheListOpensAnArticle()
	{
		Start();
		Unlock();
		Assert.Contains("[Text] ArticleText: " + UIText.Instance.GetTextFromDict("mainMenuHelp1Body"), HostCommands.Run("screen"));

		Start();
		Unlock();
		Assert.Contains("[Text] ArticleText: " + UIText.Instance.GetTextFromDict("mainMenuHelp2Body"), HostCommands.Run("screen"));

		HostCommands.Run("click ButtonLearnMore");
		string list = HostCommands.Run("screen");
		for (int i = 1; i <= 7; i++)
			Assert.Contains(UIText.Instance.GetTextFromDict("mainMenuHelp" + i + "Head"), list);
		HostCommands.Run("click HelpListField(Clone)#5");
		Assert.Contains("[Text] ArticleText: " + UIText.Instance.GetTextFromDict("mainMenuHelp5Body"), HostCommands.Run("screen"));
	}

	[Fact]
	public void J3_NewGameStartsTheFirstLevelFromTheStartFile()
	{
		Start();
		Unlock();
		HostCommands.Run("call MainMenuManager.ButtonNewGame_Click");
		HostCommands.Run("frames 300");

		string save = Path.Combine(data, "saves", "start.xml");
		Assert.True(File.Exists(save));
		string startFile = Resources.Load<TextAsset>("start").text;
		Assert.Equal(startFile, ProtectionManager.Decrypt(File.ReadAllText(save)));
		string level = XML.getValueFromSingleNode(save, "/world", "main", "loc");
		Assert.Equal(level, SceneManager.GetActiveScene().name);

		DateTime start = Convert.ToDateTime(XML.getValueFromSingleNode(save, "/world", "main", "date"));
		DateTime now = GameTimeManager.Instance.GameTime;
		Assert.InRange(now, start, start.AddMinutes(5));
		string screen = HostCommands.Run("screen");
		Assert.Contains("[Text] TextDate: " + now.ToString("dd.MM.yyyy"), screen);
		Assert.Contains("[Text] TextTime: " + now.ToString("HH:mm"), screen);
		Assert.Contains("[Text] HintText: " + HelpText.Instance.GetTextFromDict("help11"), screen);

		Assert.Equal(StoryManager.StoryPhase.StartGame, StoryManager.Instance.CurrentPhase);
		Vector3 placement = TypeConverter.StringToVector3(XML.getValueFromSingleNode(save, "/params", "placement", "pos"));
		Vector3 player = PlayerStats.Instance.cacheTransform.parent.position;
		Assert.True(new Vector2(player.x - placement.x, player.z - placement.z).magnitude < 0.5f);
		Assert.Equal(int.Parse(XML.getValueFromSingleNode(save, "/params", "main", "health")), PlayerStats.Instance.Health);
		var items = UnityEngine.Object.FindObjectsOfType<NuclearSunset.Behaviour.Inventory.Types.Item>().Select(i => i.ID).ToList();
		Assert.Contains("bangage", items);
		Assert.Contains("weapon_pipe", items);
	}
}
