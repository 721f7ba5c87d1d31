/*
 * Runs the main menu, exposing itself through a static Instance set in Awake and keeping only one
 * popup open at a time. Loading a game reads the file, decrypts it with ProtectionManager and
 * takes the scene name from the "loc" attribute of /section/world/main. It stores the path in
 * LoadGameManager.SaveGamePath and loads that scene asynchronously behind a progress popup. Two
 * endless coroutines track gamepad connection and rotate the sky. Popups call SetGamepadListActive
 * to block main-list input while they are open.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml;

public class MainMenuManager : MyBehaviour {

    [SerializeField]
    private RectTransform buttonBonuses;
    [SerializeField]
    private Material skyMaterial;
    [SerializeField]
    private GameObject buttonVkontakte;
    [SerializeField]
    private GamepadUIList mainUiList;

    [Header("Popups")]
    [SerializeField]
    private LoadGamePopup loadGamePopup;
    [SerializeField]
    private HelpPopup helpPopup;
    [SerializeField]
    private MenuSettingsPopup settingsPopup;
    [SerializeField]
    private LoadLevelProgress loadLevelProgress;

    public static MainMenuManager Instance { get; private set; }


    void Awake() {
        Instance = this;
    }


	void Start () {
        // The sky rotation uses scaled Time.deltaTime, so it would stand still if the time scale
        // were left at 0.
        Time.timeScale = 1;

        StartCoroutine(CoroutineChangeGamepadEnabled());
        StartCoroutine(CoroutineSkyMoving());


        UpdateVisibleButtonVkontakte();
        // The help popup is opened on startup.
        ButtonHelp_Click();
    }

    /// <summary>
    /// Polls once per real-time second for the life of this object, copying the gamepad connection
    /// state into GameSettings.
    /// </summary>
    IEnumerator CoroutineChangeGamepadEnabled() {
        while (true) {
            GameSettings.GamepadEnabled = GamepadController.IsConnected;

            yield return new WaitForSecondsRealtime(1f);
        }
    }

    public void SetGamepadListActive(bool active) {
        mainUiList.ControllAviable = active;
    }

    /// <summary>
    /// Hides all four popups so that each Button*_Click method leaves only the requested one
    /// visible.
    /// </summary>
    void DisableAllPopups() {
        loadGamePopup.cacheGameObject.SetActive(false);
        helpPopup.cacheGameObject.SetActive(false);
        settingsPopup.cacheGameObject.SetActive(false);
        loadLevelProgress.cacheGameObject.SetActive(false);
    }

    public void ButtonNewGame_Click() {
        if(!Directory.Exists(Application.persistentDataPath + "/saves")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/saves");
        }

        // Overwrites start.xml with the encrypted built-in "start" resource each time. A new game
        // therefore always begins from the same data and then loads through the same path as saved
        // games.
        using(StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/saves/start.xml")) {
            writer.Write(ProtectionManager.Encrypt(Resources.Load<TextAsset>("start").text));            
        }

        LoadGame(Application.persistentDataPath + "/saves/start.xml");
    }

    public void ButtonLoadGame_Click() {
        DisableAllPopups();

        loadGamePopup.cacheGameObject.SetActive(true);
    }

    public void ButtonHelp_Click() {
        DisableAllPopups();

        helpPopup.cacheGameObject.SetActive(true);
    }
    
    public void ButtonSettings_Click() {
        DisableAllPopups();

        settingsPopup.cacheGameObject.SetActive(true);
    }

    public void LoadGame(string path) {

        string gameFile;
        using(StreamReader reader = new StreamReader(path)) {
            gameFile = reader.ReadToEnd();
        }

        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external entities or DTDs.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(ProtectionManager.Decrypt(gameFile));
        // Throws if the node or the attribute is missing; the value is used directly as the scene
        // name.
        string needLevelName = xmlDoc.SelectSingleNode("/section/world/main").Attributes["loc"].Value;

        LoadGameManager.SaveGamePath = path;

        StartCoroutine(AsyncLoadLevel(needLevelName));
    }

    IEnumerator AsyncLoadLevel(string levelName) {
        loadLevelProgress.cacheGameObject.SetActive(true);
        loadLevelProgress.LoadProgress = 0f;        

        // Loading replaces the menu scene, so this loop ends together with the menu.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(levelName);
        while(!asyncLoad.isDone) {
            loadLevelProgress.LoadProgress = asyncLoad.progress;

            yield return null;
        }

    }

    IEnumerator CoroutineSkyMoving() {
        float counter = 0f;

        while(true) {
            // At 0.005 per second the counter goes from 0 to 1 in 200 seconds, so the sky turns a
            // full 360 degrees about every 200 seconds and then wraps to 0.
            counter += Time.deltaTime * 0.005f;

            skyMaterial.SetFloat("_Rotation", Mathf.Lerp(0, 360, Mathf.Clamp01(counter)));
            if(counter > 1f)
                counter = 0f;
                
            yield return new WaitForEndOfFrame();
        }
    }

    void SetButtonVkontakteAnimation() {
        // Only the key's existence matters here. Disabling the Animator would leave the scale
        // wherever the animation stopped, so the scale is reset to 1.
        if(PlayerPrefs.HasKey("buttonVkontaktePressed")) {
            buttonVkontakte.GetComponent<Animator>().enabled = false;
            buttonVkontakte.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else {
            buttonVkontakte.GetComponent<Animator>().enabled = true;
        }
    }

    public void UpdateVisibleButtonVkontakte() {
        // The button is shown only when the current language is Russian.
        buttonVkontakte.SetActive(GameSettings.CurrentLanguage == SystemLanguage.Russian);
        SetButtonVkontakteAnimation();
    }

    public void ButtonVkontakte_Click() {
        AnalyticsHelper.Instance.SendEvent(AnalyticsHelper.EventType.Ads, "Go to VK", 0);

        Application.OpenURL("http://vk.com/zenrirex");
        // Stores the press in PlayerPrefs so the attention animation stays off in later sessions.
        PlayerPrefs.SetString("buttonVkontaktePressed", string.Empty);

        SetButtonVkontakteAnimation();
    }
    
}
