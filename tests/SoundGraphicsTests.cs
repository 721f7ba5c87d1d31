/*
 * Checks sound, graphics quality, screenshots, the FPS text and analytics with ads. Each test
 * starts new games from the menu and reads the host's sound, graphics and screen dumps. NewGame
 * and ToMenu are the round trip most tests repeat. Dispose restores a 1280x720 full screen after
 * each test, the size J35 expects at its first level start.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// J34-J38: sound, graphics quality, screenshot, FPS counter, analytics and interstitial ads, through the host's levels.
public class SoundGraphicsTests : GameTest
{
	// From the menu: a new game in the start level.
	static string NewGame()
	{
		return Run("call MainMenuManager.ButtonNewGame_Click", "frames 10");
	}

	// Back to the menu, unlocked.
	static string ToMenu()
	{
		return Run("call GameUIManager.ExitToMenu") + Unlock();
	}

	public override void Dispose()
	{
		base.Dispose();
		Screen.SetResolution(1280, 720, true);
	}

	[Fact]
	public void J34_MusicAmbienceAndEffectsPlayFadeWhileFrozenAndMute()
	{
		Start();
		NewGame();
		Assert.Contains("[Audio] BackTheme: forestTheme playing loop volume 1\n", Run("sounds"));
		var ambience = GameObject.Find("BackEffects").GetComponent<AudioSource>();
		// The ambience may start late, so up to 660 frames run until its source is playing.
		for (int i = 0; i < 660 && !ambience.isPlaying; i++)
			PlayerLoop.Frame();
		Assert.Contains("[Audio] BackEffects: backSFX playing", Run("sounds"));

		Run("look weapon_pipe(Clone)", "click ActionButton", "click ButtonInventory");
		Assert.Contains("[Audio] SourceUI: one-shot clipOpenInv", Run("sounds"));
		// With the inventory open, the theme stops and its volume drops to 0.03 within 40 frames.
		// Closing the inventory and attacking brings it back to full volume.
		Assert.Contains("[Audio] BackTheme: forestTheme not playing loop volume 0.03", Run("frames 40", "sounds"));
		Run("click Bag/Slot1", "click DescButton1", "click InventoryPanel/ButtonClose", "frames 10");
		string sounds = Run("call GameUIManager.ButtonAttack_Click", "sounds");
		Assert.Contains("[Audio] SourceSFX: one-shot swing", sounds);
		Assert.Contains("[Audio] BackTheme: forestTheme playing loop volume 1\n", sounds);

		// The end game popup leaves the theme playing but muted. Back in the menu, the UI source
		// must not be muted.
		Run("call GameUIManager.ShowEndGamePopup");
		Assert.Contains("[Audio] BackTheme: forestTheme playing loop volume 1 muted", Run("sounds"));
		ToMenu();
		Assert.False(GameObject.Find("SourceUI").GetComponent<AudioSource>().mute);
	}

	[Fact]
	public void J35_QualityLevelAppliedOnLevelStart()
	{
		Start();
		NewGame();
		Assert.Contains("screen 1280x720, fog 70..75, LOD bias 1.2, far clip: Main Camera 80,", Run("graphics"));
		// The fog plane sits at the fog's far end, 75 at this quality.
		Assert.Equal(75f, GameObject.Find("FogPlane").transform.localPosition.z);

		ToMenu();
		// Each press of the graphics button switches the quality used by the next new game: first
		// 640x360 with fog ending at 40, then 854x480 with fog ending at 50.
		Run("call MainMenuManager.ButtonSettings_Click", "call MenuSettingsPopup.ButtonGraphic_Click");
		NewGame();
		Assert.Contains("screen 640x360, fog 35..40, LOD bias 0.94, far clip: Main Camera 45,", Run("graphics"));
		Assert.Equal(40f, GameObject.Find("FogPlane").transform.localPosition.z);

		ToMenu();
		Run("call MainMenuManager.ButtonSettings_Click", "call MenuSettingsPopup.ButtonGraphic_Click");
		NewGame();
		Assert.Contains("screen 854x480, fog 45..50, LOD bias 1.01, far clip: Main Camera 55,", Run("graphics"));
	}

	[Fact]
	public void J36_F12WritesABlankPngNamedByDateAndTime()
	{
		Start();
		NewGame();
		string log = Run("key F12");
		string folder = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "screenshots");
		// The expected name starts with the folder, a fixed prefix and the current short date with
		// slashes turned into dots. The time that follows is not matched.
		string file = Path.Combine(folder, "nuclear screenshot (" + DateTime.Now.ToShortDateString().Replace("/", ".") + " ");
		int at = log.IndexOf(file);
		Assert.True(at >= 0, log);
		// The path runs from where the prefix is found to the end of .png, with the extra 4
		// covering that suffix; the file is then deleted.
		string path = log.Substring(at, log.IndexOf(".png", at) + 4 - at);
		Assert.True(File.Exists(path));
		File.Delete(path);
	}

	[Fact]
	public void J37_FpsCounterShowsTheFrameRate()
	{
		Start();
		NewGame();
		Assert.Contains("[Text] FPS: 60\n", Run("frames 2", "screen"));
	}

	[Fact]
	public void J38_AnalyticsAndEveryThirdLoadShowsAnInterstitial()
	{
		Assert.Contains("Analytics: LogScreen MainMenu", Start());
		string log = NewGame();
		Assert.Contains("Analytics: LogScreen l2_forest", log);
		Assert.Contains("Analytics: LogEvent Story/StartGame/", log);
		Assert.Contains("Analytics: StopSession", Run("pause on"));
		Assert.Contains("Analytics: StartSession", Run("pause off"));
		Assert.Contains("Analytics: LogEvent BuyItem/", Run("call TradingScreen.Open npc_people_trader", "click TraderItems/Slot1", "click ActionSelected"));
		Assert.Equal(0, PlayerPrefs.GetInt("adsCounter"));

		Advertisement.TestAdReady = true;
		// With a test ad ready, three menu round trips run, and only the third logs the mandatory
		// ad event.
		for (int load = 1; load <= 3; load++)
		{
			ToMenu();
			log = NewGame();
			Assert.Equal(load == 3, log.Contains("Analytics: LogEvent Ads/Mandatory/0/0"));
		}
	}
}
