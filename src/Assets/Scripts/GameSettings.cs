/*
 * Keeps player options in PlayerPrefs under fixed string keys. Each getter reads the stored value
 * on every call, falling back to a default when the key was never written, and each setter writes
 * at once. Enums are stored as their int values and booleans as 1 or 0. The sensitivity option is
 * mapped to degrees per second. Setting the language stores its index and makes every text
 * singleton that exists reload its strings, so on-screen text follows the new language.
 */
using UnityEngine;

public static class GameSettings
{
	public enum TypeQualityLevel { Low, Middle, High }
	public enum TypeMovementControll { Joystick, Arrows }
	public enum TypeRotationControll { Joystick, Touchpad }
	public enum TypeSensetivityMovementAndRotation { Low, Middle, High }

	public static readonly SystemLanguage[] AviableLanguages = { SystemLanguage.Russian, SystemLanguage.English };

	public static string RewardedAdsKey { get { return "rewardedVideo"; } }
	public static string NotRewardedAdsKey { get { return "video"; } }

	// Подключен ли геймпад (проверяется меню и уровнем раз в секунду)
	public static bool GamepadEnabled { get; set; }

	public static TypeQualityLevel QualityLevel
	{
		// The stored int is cast without a range check, so a value outside the enum comes back as
		// that raw number.
		get { return (TypeQualityLevel)PlayerPrefs.GetInt("qualityLevel", (int)TypeQualityLevel.High); }
		set { PlayerPrefs.SetInt("qualityLevel", (int)value); }
	}

	public static TypeMovementControll MovementControl
	{
		get { return (TypeMovementControll)PlayerPrefs.GetInt("movementControl", (int)TypeMovementControll.Joystick); }
		set { PlayerPrefs.SetInt("movementControl", (int)value); }
	}

	public static TypeRotationControll RotationControll
	{
		get { return (TypeRotationControll)PlayerPrefs.GetInt("rotationControl", (int)TypeRotationControll.Touchpad); }
		set { PlayerPrefs.SetInt("rotationControl", (int)value); }
	}

	public static TypeSensetivityMovementAndRotation SensetivityMovementAndRotation
	{
		get { return (TypeSensetivityMovementAndRotation)PlayerPrefs.GetInt("sensetivity", (int)TypeSensetivityMovementAndRotation.Middle); }
		set { PlayerPrefs.SetInt("sensetivity", (int)value); }
	}

	// Градусов поворота в секунду при полном отклонении
	public static float MovementAndRotationRealSensetivity
	{
		get
		{
			// Low gives 90 and High gives 180. Middle, and any stored number that is not a defined
			// member, falls to the default of 135.
			switch (SensetivityMovementAndRotation)
			{
				case TypeSensetivityMovementAndRotation.Low: return 90f;
				case TypeSensetivityMovementAndRotation.High: return 180f;
				default: return 135f;
			}
		}
	}

	public static bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt("musicEnabled", 1) == 1; }
		set { PlayerPrefs.SetInt("musicEnabled", value ? 1 : 0); }
	}

	public static bool GamepadHelpWasViewed
	{
		get { return PlayerPrefs.GetInt("gamepadHelpWasViewed", 0) == 1; }
		set { PlayerPrefs.SetInt("gamepadHelpWasViewed", value ? 1 : 0); }
	}

	public static SystemLanguage CurrentLanguage
	{
		// The stored index is clamped to the array, so a stored 5 gives English (the last entry)
		// and -1 gives Russian (the first).
		get { return AviableLanguages[Mathf.Clamp(PlayerPrefs.GetInt("language", 0), 0, AviableLanguages.Length - 1)]; }
		set
		{
			// IndexOf gives -1 for a language missing from AviableLanguages; that -1 is stored,
			// and the getter clamps it to index 0, Russian.
			PlayerPrefs.SetInt("language", System.Array.IndexOf(AviableLanguages, value));
			// Перезагружаем все тексты под новый язык
			if (ItemsText.Instance != null) ItemsText.Instance.FillDictionary();
			if (HelpText.Instance != null) HelpText.Instance.FillDictionary();
			if (NamesText.Instance != null) NamesText.Instance.FillDictionary();
			if (LocalizationSavesNames.Instance != null) LocalizationSavesNames.Instance.FillDictionary();
			if (NotepadText.Instance != null) NotepadText.Instance.FillNotepad();
			if (UIText.Instance != null) UIText.Instance.FillDictionary(true);
		}
	}

	public static string LanguagePrefix
	{
		// Every language except Russian gives "en".
		get { return CurrentLanguage == SystemLanguage.Russian ? "ru" : "en"; }
	}
}
