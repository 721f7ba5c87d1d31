/*
 * Settings popup that steps through the GameSettings options (graphics quality, music, language,
 * movement and rotation control) one value per button press. Each option wraps to the first value
 * after the last. After every change, FillSettings rewrites all labels from UIText keys built from
 * the current values. Like the load popup, it blocks the main menu gamepad list while enabled and
 * closes on joystick button 9.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MenuSettingsPopup : MyBehaviour {

    [SerializeField]
    Text graphicValue;
    [SerializeField]
    Text musicValue;
    [SerializeField]
    Text languageValue;
    [SerializeField]
	Text textMovementControlButton;
	[SerializeField]
	Text textRotaionControlButton;

    void OnEnable() {
        MainMenuManager.Instance.SetGamepadListActive(false);
    }

    void OnDisable() {
        MainMenuManager.Instance.SetGamepadListActive(true);
    }

    private void Start() {
        FillSettings();
    }

    void Update() {
        if(Input.GetKeyDown("joystick button 9")) {
            cacheGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Labels are found by key; for example, movement control value 1 reads the key
    /// "controlMovementType1". A quality value outside the three cases leaves the graphics label
    /// unchanged.
    /// </summary>
    void FillSettings() {
        switch(GameSettings.QualityLevel) {
            case GameSettings.TypeQualityLevel.Low:
                graphicValue.text = UIText.Instance.GetTextFromDict("graphicsLow");
                break;
            case GameSettings.TypeQualityLevel.Middle:
                graphicValue.text = UIText.Instance.GetTextFromDict("graphicsMiddle");
                break;
            case GameSettings.TypeQualityLevel.High:
                graphicValue.text = UIText.Instance.GetTextFromDict("graphicsHigh");
                break;
            default:
                break;
        }

        musicValue.text = GameSettings.MusicEnabled ? UIText.Instance.GetTextFromDict("soundOn") : UIText.Instance.GetTextFromDict("soundOff");
        languageValue.text = UIText.Instance.GetTextFromDict("language" + GameSettings.LanguagePrefix);
        textMovementControlButton.text = UIText.Instance.GetTextFromDict("controlMovementType" + (int)GameSettings.MovementControl);
        textRotaionControlButton.text = UIText.Instance.GetTextFromDict("controlRotationType" + (int)GameSettings.RotationControll);
    }

    public void ButtonMusic_Click() {
        GameSettings.MusicEnabled = !GameSettings.MusicEnabled;

        FillSettings();
        // Sounds are refreshed after the flag flips so the new setting applies at once.
        AudioManager.Instance.UpdateAllSoundsAviable();
    }

    public void ButtonGraphic_Click() {
        int newLevel = (int)GameSettings.QualityLevel + 1;

        // Wraps by the number of enum names. With three quality names, High (2) + 1 = 3 exceeds 2
        // and goes back to 0.
        if(newLevel > (System.Enum.GetNames(typeof(GameSettings.TypeQualityLevel)).Length - 1)) {
            newLevel = 0;
        }

        GameSettings.QualityLevel = (GameSettings.TypeQualityLevel)newLevel;
        FillSettings();
    }

    public void ButtonLanugage_Click() {
        // If the current language is not in AviableLanguages, FindIndex returns -1 and the
        // increment selects the first entry.
        int index = new List<SystemLanguage>(GameSettings.AviableLanguages).FindIndex(lang => lang == GameSettings.CurrentLanguage);
        index += 1;
        if(index >= GameSettings.AviableLanguages.Length) {
            index = 0;
        }

        GameSettings.CurrentLanguage = GameSettings.AviableLanguages[index];

        // A language change can show or hide the menu's VK button.
        MainMenuManager.Instance.UpdateVisibleButtonVkontakte();

        FillSettings();
    }

    public void ButtonMovementControll_Click() {
        int index = (int)GameSettings.MovementControl + 1;

        if(index >= System.Enum.GetNames(typeof(GameSettings.TypeMovementControll)).Length)
            index = 0;

        GameSettings.MovementControl = (GameSettings.TypeMovementControll)index;


        FillSettings();
    }

    public void ButtonRotationControll_Click() {
        int index = (int)GameSettings.RotationControll + 1;

        if (index >= System.Enum.GetNames(typeof(GameSettings.TypeRotationControll)).Length)
            index = 0;

        GameSettings.RotationControll = (GameSettings.TypeRotationControll)index;


        FillSettings();
    }
}
