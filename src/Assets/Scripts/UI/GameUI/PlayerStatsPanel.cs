/*
 * Panel that freezes the game while open and shows the player's stats, with buttons to spend free
 * points on two of them, plus a settings tab whose buttons cycle options. OnEnable fills both tabs
 * from PlayerStats and GameSettings and records the quality level, so OnDisable applies a quality
 * update only if it changed. Each settings button writes the next enum value into GameSettings,
 * tells the affected managers, then refills the labels. SetTab rebuilds the gamepad navigation
 * list for the tab that is shown. While free points remain and no boost was used on this level, a
 * rewarded-ad popup offers to multiply them, and a coroutine polls ad readiness.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class PlayerStatsPanel : MyBehaviour 
{
	/// <summary>
	/// Multiplier applied to unspent free points after a finished rewarded ad; the result is
	/// floored, so 4 points become 6 and 1 point stays 1.
	/// </summary>
	private const float increaseFreeScoresForAds = 1.5f;

	[SerializeField] private Text levelInfo;
	[SerializeField] private Text scoresCount;
	[SerializeField] private Text moneyText;

	[Header("Tabs managment")]
	[SerializeField] private GameObject tabStats;
	[SerializeField] private GameObject tabSettings;
	[SerializeField] private Font fontRegular;
	[SerializeField] private Font fontBold;
	[SerializeField] private Text textButtonTabStats;
	[SerializeField] private Text textButtonTabSettings;

	[Header("Ads popup")]
	[SerializeField] private GameObject adsPopup;
	[SerializeField] private Button showAdsButton;
	[SerializeField] private Text showAdsButtonText;
	[SerializeField] private Color showAdsButtonTextColorAviable;
	[SerializeField] private Color showAdsButtonTextColorDisable;

	[Header("Not upgredable")]
	[SerializeField] private Image healthLineImage;
	[SerializeField] private Image agilityLineImage;
	[SerializeField] private Image satietyLineImage;
	[Header("Upgredable")]
	[SerializeField] private Image accuracyLineImage;
	[SerializeField] private GameObject accuracyAddButton;
	[SerializeField] private Image intervalLineImage;
	[SerializeField] private GameObject intervalAddButton;

	[Header("Settings")]
	[SerializeField] private Text musicValue;
	[SerializeField] private Text graphicValue;
	[SerializeField] private Text languageValue;
	[SerializeField] private Text textMovementControlButton;
	[SerializeField] private Text textRotaionControlButton;
	[SerializeField] private Text textSensitivityMode;

	[Header("Gamepad")]
	[SerializeField] private Button[] mainTopButtons;
	[SerializeField] private Button[] mainBottomButtons;
	[SerializeField] private Button[] playerStatsButtons;
	[SerializeField] private Button[] settingsButtons;

	/// <summary>
	/// Quality level captured on open and compared on close, so the quality update runs only when
	/// the player changed it.
	/// </summary>
	private GameSettings.TypeQualityLevel graphicLevelWhenOpen;
	/// <summary>
	/// Starts false, so the first SetTab(true) from Start passes the change check and builds the
	/// stats tab.
	/// </summary>
	private bool statsTabOpened;
	private GamepadUIList playerStatsGamepadList;
	/// <summary>
	/// Handle of the polling coroutine; null means none is running, which stops SetAdsPopupVisible
	/// from starting a second one.
	/// </summary>
	private Coroutine coroutineUpdateButtonAdsStatus;

	void Awake() 
	{
		playerStatsGamepadList = GetComponent<GamepadUIList>();
	}

	void OnEnable()
	{
		SetStatsValues();
		FillSettings();
		graphicLevelWhenOpen = GameSettings.QualityLevel;
		GameManager.Instance.FreezeGame = true;
		// The ad offer appears only when there are points to multiply and the boost has not yet
		// been used on this level.
		SetAdsPopupVisible(PlayerStats.Instance.FreeScores > 0 && !PlayerStats.Instance.GetOnThisLevelIncreasedFreeScoresForAds);

	}

	void Start() 
	{
		SetTab(true);
	}

	void OnDisable()
	{
		GameManager.Instance.FreezeGame = false;
		// Clearing the handle lets the next open start polling again instead of treating the old
		// coroutine as still running.
		coroutineUpdateButtonAdsStatus = null;
		if (GameSettings.QualityLevel != graphicLevelWhenOpen)
			GameManager.Instance.UpdateQualityLevel();
	}

	void SetStatsValues() 
	{
		// Stats use a 0 to 100 scale; e.g. Health 75 fills three quarters of the bar.
		healthLineImage.fillAmount = PlayerStats.Instance.Health / 100f;
		agilityLineImage.fillAmount = PlayerStats.Instance.Agility / 100f;
		satietyLineImage.fillAmount = PlayerStats.Instance.Hunger / 100f;

		accuracyLineImage.fillAmount = PlayerStats.Instance.Accuracy / 100f;
		// Both add buttons hide once free points run out.
		accuracyAddButton.SetActive (PlayerStats.Instance.FreeScores > 0);
		intervalLineImage.fillAmount = PlayerStats.Instance.Interval / 100f;
		intervalAddButton.SetActive (PlayerStats.Instance.FreeScores > 0);

		levelInfo.text = string.Format(UIText.Instance.GetTextFromDict("playerStatsLevel"), PlayerStats.Instance.Level, PlayerStats.Instance.ScoresToNextLevel, PlayerStats.Instance.NeedScoresToUpLevel);
		scoresCount.text = string.Format(UIText.Instance.GetTextFromDict("playerStatsFreeScores"), PlayerStats.Instance.FreeScores);
		moneyText.text = PlayerStats.Instance.Money.ToString ();
	}

	public void ButtonAddAccuracy_Click()
	{
		// Spending is refused at zero points or when the stat has already reached the cap of 100.
		if (PlayerStats.Instance.FreeScores > 0 && PlayerStats.Instance.Accuracy < 100) 
		{
			PlayerStats.Instance.Accuracy++;
			ReduceFreeScores ();
		}
	}

	public void ButtonAddInterval_Click()
	{
		if (PlayerStats.Instance.FreeScores > 0 && PlayerStats.Instance.Interval < 100) 
		{
			PlayerStats.Instance.Interval++;
			ReduceFreeScores ();
		}
	}

	/// <summary>
	/// Takes one point, then refreshes the shared free-experience display and this panel, so the
	/// add buttons hide when the count reaches zero.
	/// </summary>
	void ReduceFreeScores()
	{
		PlayerStats.Instance.FreeScores--;
		GameUIManager.Instance.UpdateFreeExperience ();
		SetStatsValues ();
	}

	void FillSettings()
	{
		switch (GameSettings.QualityLevel) 
		{
		case GameSettings.TypeQualityLevel.Low:
			graphicValue.text = UIText.Instance.GetTextFromDict ("graphicsLow");
			break;
		case GameSettings.TypeQualityLevel.Middle:
			graphicValue.text = UIText.Instance.GetTextFromDict ("graphicsMiddle");
			break;
		case GameSettings.TypeQualityLevel.High:
			graphicValue.text = UIText.Instance.GetTextFromDict ("graphicsHigh");
			break;
		}

		musicValue.text = GameSettings.MusicEnabled ? UIText.Instance.GetTextFromDict ("soundOn") : UIText.Instance.GetTextFromDict ("soundOff");
		languageValue.text = UIText.Instance.GetTextFromDict ("language" + GameSettings.LanguagePrefix);
		// Label keys are built from setting values, e.g. movement control value 1 reads the key
		// ending in 1, so every enum value needs a matching text entry.
		textMovementControlButton.text = UIText.Instance.GetTextFromDict ("controlMovementType" + ((int)GameSettings.MovementControl).ToString());
		textRotaionControlButton.text = UIText.Instance.GetTextFromDict ("controlRotationType" + ((int)GameSettings.RotationControll).ToString());

		switch (GameSettings.SensetivityMovementAndRotation) 
		{
		case GameSettings.TypeSensetivityMovementAndRotation.Low:
			textSensitivityMode.text = UIText.Instance.GetTextFromDict ("graphicsLow");
			break;
		case GameSettings.TypeSensetivityMovementAndRotation.Middle:
			textSensitivityMode.text = UIText.Instance.GetTextFromDict ("graphicsMiddle");
			break;
		case GameSettings.TypeSensetivityMovementAndRotation.High:
			textSensitivityMode.text = UIText.Instance.GetTextFromDict ("graphicsHigh");
			break;
		}
	}

	public void ButtonMusic_Click()
	{
		GameSettings.MusicEnabled = !GameSettings.MusicEnabled;
		FillSettings ();
		AudioManager.Instance.UpdateAllSoundsAviable();
	}

	public void ButtonGraphic_Click()
	{
		// Moves to the next level and wraps after the last; with three levels, index 2 wraps to 0.
		// The wrap relies on enum values running from 0 to count minus 1.
		int type = (int)GameSettings.QualityLevel + 1;
		if (type > Enum.GetNames (typeof(GameSettings.TypeQualityLevel)).Length - 1)
			type = 0;
		GameSettings.QualityLevel = (GameSettings.TypeQualityLevel)type;
		FillSettings ();
	}

	public void ButtonLanguage_Click()
	{
		// FindIndex returns -1 if the current language is not in the list, so the increment then
		// selects the first language.
		int languageId = new List<SystemLanguage>(GameSettings.AviableLanguages).FindIndex (lang => lang == GameSettings.CurrentLanguage);
		languageId++;
		if (languageId >= GameSettings.AviableLanguages.Length)
			languageId = 0;
		GameSettings.CurrentLanguage = GameSettings.AviableLanguages [languageId];
		// Stats labels are localized too, so both tabs are refilled after the language changes.
		SetStatsValues ();
		FillSettings ();
	}

	public void ButtonMovementControll_Click()
	{
		int type = (int)GameSettings.MovementControl + 1;
		if (type >= Enum.GetNames (typeof(GameSettings.TypeMovementControll)).Length)
			type = 0;
		GameSettings.MovementControl = (GameSettings.TypeMovementControll)type;
		GameUIManager.Instance.SetMovingControlType ();
		FillSettings ();
	}

	public void ButtonRotationControll_Click()
	{
		int type = (int)GameSettings.RotationControll + 1;
		if (type >= Enum.GetNames (typeof(GameSettings.TypeRotationControll)).Length)
			type = 0;
		GameSettings.RotationControll = (GameSettings.TypeRotationControll)type;
		// A rotation mode change affects both the on-screen controls and the rotation controller,
		// so both are refreshed before the labels.
		GameUIManager.Instance.SetMovingControlType ();
		MoveControl.Instance.UpdateRotationController ();
		FillSettings ();
	}

	public void ButtonSensetivityMode_Click()
	{
		int type = (int)GameSettings.SensetivityMovementAndRotation;
		type++;
		if (type >= Enum.GetNames (typeof(GameSettings.TypeSensetivityMovementAndRotation)).Length)
			type = 0;

		GameSettings.SensetivityMovementAndRotation = (GameSettings.TypeSensetivityMovementAndRotation)type;
		MoveControl.Instance.UpdateSensetivity();
		FillSettings ();
	}

	public void ButtonSaveGame_Click()
	{
		SaveGameManager.Instance.SaveGame ("quicksave");
	}

	public void SetTab(bool stats)
	{
		// Repeated calls for the tab that is already open do nothing, so the gamepad focus is not
		// reset.
		if (stats != statsTabOpened)
		{
			statsTabOpened = stats;

			tabSettings.SetActive (false);
			tabStats.SetActive (false);
			textButtonTabSettings.font = fontRegular;
			textButtonTabStats.font = fontRegular;

			// Gamepad order is the top buttons, then the open tab's buttons, then the bottom
			// buttons.
			List<Button> listButtons = new List<Button> ();
			listButtons.AddRange (mainTopButtons);
			if (statsTabOpened) 
			{
				listButtons.AddRange (playerStatsButtons);
				tabStats.SetActive (true);
				textButtonTabStats.font = fontBold;
			} 
			else 
			{
				listButtons.AddRange (settingsButtons);
				tabSettings.SetActive (true);
				textButtonTabSettings.font = fontBold;
			}
			listButtons.AddRange (mainBottomButtons);
			playerStatsGamepadList.FillButtonsArray (listButtons.ToArray ());
			// An index equal to the top-button count focuses the first button of the open tab;
			// with 3 top buttons that is index 3.
			playerStatsGamepadList.SetButtonFocused ((short)mainTopButtons.Length);
		}
	}

	public void SetAdsPopupVisible(bool visible)
	{
		adsPopup.SetActive (visible);
		// Gamepad navigation of the panel is switched off while the popup covers it.
		playerStatsGamepadList.ControllAviable = !visible;
		if (visible)
		{
			if (coroutineUpdateButtonAdsStatus == null)
			{
				coroutineUpdateButtonAdsStatus = StartCoroutine (CoroutineUpdateButtonAdsStatus());
			}
		}
		else
		{
			if (coroutineUpdateButtonAdsStatus != null)
			{
				StopCoroutine (coroutineUpdateButtonAdsStatus);
				coroutineUpdateButtonAdsStatus = null;
			}
		}
	}

	IEnumerator CoroutineUpdateButtonAdsStatus()
	{
		float timer = 0f;
		while(true)
		{
			// The timer is reset to exactly 0, so this test passes on the first frame and again on
			// the frame after each half second has passed.
			if (timer == 0f)
				UpdateAdsButtonStatus ();
			// Unscaled time keeps the timer running even when the time scale is changed.
			timer += Time.unscaledDeltaTime;
			if (timer >= 0.5f)
				timer = 0f;

			yield return new WaitForEndOfFrame ();
		}
	}

	void UpdateAdsButtonStatus()
	{
		// Ad readiness decides whether the button is clickable and which text and color it shows.
		bool adsReady = Advertisement.IsReady (GameSettings.RewardedAdsKey);
		showAdsButton.enabled = adsReady;
		showAdsButtonText.text = adsReady ? UIText.Instance.GetTextFromDict ("increaseFreeScoresForAds") : UIText.Instance.GetTextFromDict ("needInternet");
		showAdsButtonText.color = adsReady ? showAdsButtonTextColorAviable : showAdsButtonTextColorDisable;
	}

	public void ButtonShowAds_Click()
	{
		// Readiness is checked again because it can change between polls.
		if (Advertisement.IsReady (GameSettings.RewardedAdsKey)) 
		{
			ShowOptions options = new ShowOptions ();
			options.resultCallback = HandleShowResult;
			Advertisement.Show (GameSettings.RewardedAdsKey, options);
		}
	}

	void HandleShowResult (ShowResult result)
	{
		if (result == ShowResult.Finished) 
		{
			// E.g. 5 free points become floor(7.5) = 7.
			int increasedFreeScores = Mathf.FloorToInt (PlayerStats.Instance.FreeScores * PlayerStatsPanel.increaseFreeScoresForAds) ;
			PlayerStats.Instance.FreeScores = increasedFreeScores;
			// Marks the boost as used, so OnEnable does not offer it again on this level.
			PlayerStats.Instance.SetIncreasedFreeScoresForAdsOnThisLevel ();
			GameUIManager.Instance.UpdateFreeExperience();
			AnalyticsHelper.Instance.SendEvent (AnalyticsHelper.EventType.Ads, AnalyticsHelper.EventNameAds.FreeExp.ToString (), 0);
			SetStatsValues();
        }
		// The popup closes on every result, including skipped and failed ads, but only a finished
		// ad grants points.
		SetAdsPopupVisible (false);
	}
}
