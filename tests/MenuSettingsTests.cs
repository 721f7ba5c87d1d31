/*
 * Drives the main menu with host commands and checks four things: the settings popup's labels,
 * mute state, language and stored values; the link button's pulse, log and hiding; and gamepad
 * highlight navigation. Each test opens with Start, which loads the menu fresh. A later Start
 * inside the same test reloads the menu while keeping what the earlier part changed, and this is
 * how persistence is asserted.
 */
using UnityEngine;
using Xunit;

// J5-J7: the main menu's settings, VK button and gamepad list, through the host's MainMenu.
public class MenuSettingsTests : GameTest
{
	/// <summary>
	/// Reads the mute flag of the AudioSource on the named scene object. GameObject.Find returns
	/// null for a missing or inactive object, so a wrong name fails with a NullReferenceException
	/// instead of giving false.
	/// </summary>
	static bool Muted(string source)
	{
		return GameObject.Find(source).GetComponent<AudioSource>().mute;
	}

	[Fact]
	public void J5_SettingsChangeTheirLabelsAndSurviveARestart()
	{
		Start();
		// On first run the popup shows music on, high graphics and Russian.
		string screen = Run("call MainMenuManager.ButtonSettings_Click", "screen");
		Assert.Contains("[Button] ButtonMusic: Вкл", screen);
		Assert.Contains("[Button] ButtonGraphic: Высокое", screen);
		Assert.Contains("[Button] ButtonLanguage: Русский", screen);
		Assert.False(Muted("SourceUI"));

		// Each of the five toggles is clicked once. The language click switches every label to
		// English, and the English checks below rely on that.
		screen = Run("call MenuSettingsPopup.ButtonMusic_Click", "call MenuSettingsPopup.ButtonGraphic_Click", "call MenuSettingsPopup.ButtonLanugage_Click",
			"call MenuSettingsPopup.ButtonMovementControll_Click", "call MenuSettingsPopup.ButtonRotationControll_Click", "screen");
		// Turning music off mutes both the UI source and the SFX source.
		Assert.True(Muted("SourceUI") && Muted("SourceSFX"));
		foreach (string line in new[] { "ButtonNewGame: New game", "ButtonMusic: Off", "ButtonGraphic: Low", "ButtonLanguage: English",
			"ButtonMovement: Arrows", "ButtonRotation: Joystick", "ButtonClose: Close" })
			Assert.Contains("[Button] " + line, screen);
		// Help texts follow the language as well: help11 now comes from the English dictionary.
		Assert.StartsWith("You are wounded", HelpText.Instance.GetTextFromDict("help11"));

		// After the reload the Off, Low and Arrows labels and the muted source are still in place,
		// so the settings were stored and not only held in memory.
		Start();
		screen = Run("call MainMenuManager.ButtonSettings_Click", "screen");
		Assert.Contains("[Button] ButtonMusic: Off", screen);
		Assert.Contains("[Button] ButtonGraphic: Low", screen);
		Assert.Contains("[Button] ButtonMovement: Arrows", screen);
		Assert.True(Muted("SourceUI"));

		// Graphics steps through levels and does not simply toggle: from Low the next click gives
		// Middle. Music toggles back on and unmutes.
		Run("call MenuSettingsPopup.ButtonMusic_Click", "call MenuSettingsPopup.ButtonGraphic_Click");
		Assert.False(Muted("SourceUI"));
		Assert.Contains("[Button] ButtonGraphic: Middle", Run("screen"));
	}

	[Fact]
	public void J6_VkButtonLogsOpensAndStopsPulsingForRussianOnly()
	{
		Start();
		var button = GameObject.Find("ButtonVkontakte");
		// On a first run in Russian the button pulses through its Animator.
		Assert.True(button.GetComponent<Animator>().enabled);
		// One click must both log an analytics event and open the link, and then the pulse stops.
		string log = Run("click ButtonVkontakte");
		Assert.Contains("Analytics: LogEvent Ads/Go to VK/0/0", log);
		Assert.Contains("OpenURL: http://vk.com/zenrirex", log);
		Assert.False(button.GetComponent<Animator>().enabled);

		// After a restart the animator stays off, so the clicked state was saved. Switching to
		// English then removes the button from the screen.
		Start();
		Assert.False(GameObject.Find("ButtonVkontakte").GetComponent<Animator>().enabled);
		Run("call MainMenuManager.ButtonSettings_Click", "call MenuSettingsPopup.ButtonLanugage_Click");
		Assert.DoesNotContain("ButtonVkontakte", Run("screen"));
	}

	[Fact]
	public void J7_GamepadMovesTheHighlightAndPressesTheButton()
	{
		Start();
		// Plugging in a named joystick and running 60 frames lets the game detect it and set
		// GamepadEnabled.
		Run("joystick Xbox Controller", "frames 60");
		Assert.True(GameSettings.GamepadEnabled);

		// Each press sets the axis to -1 for one frame and then releases it to 0. After two
		// presses the highlight is on LoadGame with tint 1;0.72;0.
		Run("axis GamepadArrowsVertical -1", "frames 1", "axis GamepadArrowsVertical 0", "frames 1", "axis GamepadArrowsVertical -1", "frames 1", "axis GamepadArrowsVertical 0");
		string screen = Run("screen");
		Assert.Contains("[Button] ButtonLoadGame: Загрузить (tint 1;0.72;0)", screen);
		// Carriage returns are stripped so the check for a bare newline proves NewGame's label
		// carries no tint suffix, whatever the line endings.
		Assert.Contains("[Button] ButtonNewGame: Новая игра\n", screen.Replace("\r", ""));

		// JoystickButton1 presses the highlighted button and opens the saves popup. Nothing on
		// screen is tinted then, even after another arrow press.
		screen = Run("key JoystickButton1", "screen");
		Assert.Contains("[Text] Title: Сохранения", screen);
		Assert.DoesNotContain("tint", screen);
		Assert.DoesNotContain("tint", Run("axis GamepadArrowsVertical -1", "frames 1", "axis GamepadArrowsVertical 0", "screen"));

		// Closing the popup puts the highlight back on NewGame.
		Assert.Contains("[Button] ButtonNewGame: Новая игра (tint", Run("click LoadGamePopup/ButtonClose", "screen"));
	}
}
