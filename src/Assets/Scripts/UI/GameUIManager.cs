/*
 * Drives the in-game HUD and the simple popups layered over it, exposing one scene-wide instance
 * that other game systems call to show or hide panels, update bars and counters, and react to
 * buttons. Most members are thin wrappers that toggle a serialized GameObject or write to a UI
 * component, and they read visibility back through activeInHierarchy. The save list, the
 * jump-to-level alert and the Escape handling work together with GameManager.FreezeGame,
 * LoadGameManager and the other screen singletons. Timed messages and the gamepad exit from the
 * save list run as coroutines started on this component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Отображения ярлыков и основное ui поверх игрового
/// </summary>
public class GameUIManager : MyBehaviour {

    /// <summary>
    /// Assigned in Awake; if the scene held a second instance, whichever Awake ran last would own
    /// it.
    /// </summary>
    public static GameUIManager Instance { get; private set; }

    [SerializeField] private Camera uiCamera;
    /// <summary>
    /// Read-only access to the UI camera; Joystick uses it to convert touch positions into local UI
    /// coordinates.
    /// </summary>
    public Camera UICamera {
        get {
            return uiCamera;
        }
    }

    public Camera playerCamera;

    [SerializeField] private GameObject actionButton;
    [SerializeField] private GameObject sleepButton;

    [SerializeField] private GameObject bloodHit;
    [SerializeField] private Image healthLine;
    [SerializeField] private Image stateLine;
    [SerializeField] private Sprite[] bloodMarks = new Sprite[0];
    [SerializeField] private Animator hitDamageAnim;
    [SerializeField] private Image hitDamageImage;
    [SerializeField] private GameObject deadScreen;
    [SerializeField] private Text deadReason;
    [SerializeField] private Text textDate;
    [SerializeField] private Text textTime;
    [SerializeField] private GameObject landedZone;
    [SerializeField] private Text helpFocusedAction;
    [SerializeField] private Text sleepText;
    [SerializeField] private Text fpsCount;
    [SerializeField] private Text countAmmo;
    [SerializeField] private GameObject breakMessage;
    [SerializeField] private Text addedScoresText;
    /// <summary>
    /// Seconds left before the added-scores message hides. ShowAddedScoresMessage resets it and the
    /// running coroutine counts it down.
    /// </summary>
    private float timerToAddedScores;
    [SerializeField] private GameObject newLevelMessage;
    [SerializeField] private GameObject buttonChangeSlot;
    [SerializeField] private Text textChangeSlotFirst;
    [SerializeField] private Text textChangeSlotSecond;
    [SerializeField] private Font fontBenderRegular;
    [SerializeField] private Font fontBenderBold;
    [SerializeField] private Animator notepadMarkAnimator;
    [SerializeField] private GameObject hungerIcon;
    [SerializeField] private GameObject freeExperiencePoints;
    [SerializeField] private Animator animatorTutorialButton;
    [SerializeField] private GameObject gamepadTutorial;
    [SerializeField] private RectTransform helpPointer;

    [Header("Audio clips")]
    [SerializeField] private AudioClip audioClipButtonClick;
    [SerializeField] private AudioClip audioClipPickItem;

    [Header("Screens Managing")]
    [SerializeField] private GameObject PlayerStatsPanel;
    [SerializeField] private Transform acceptJumpToLevel;
    [SerializeField] private GameObject fixPopup;
    [SerializeField] private GameObject endGamePopup;
    [SerializeField] private GameObject notAviableLocationPopup;
    [SerializeField] private GameObject tutorialUI;
    [SerializeField] private GameObject screenLoadLevelProgress;

    [Header("Movement controlls")]
    [SerializeField] private GameObject controllMovementArrows;
    [SerializeField] private GameObject controllMovementJoystick;
    [SerializeField] private GameObject controllRotationJoystick;
    [SerializeField] private GameObject controllRotationArea;

    [Header("Saves list popup")]
    [SerializeField] private GameObject loadGameScreen;
    [SerializeField] private Transform parentSavesButton;
    [SerializeField] private GameObject savesListPopupGamepadExit;

    /// <summary>
    /// Handle to the gamepad exit watcher, kept so it can be stopped when a save is picked, when
    /// the list is rebuilt or when the screen is hidden.
    /// </summary>
    Coroutine coroutineWaitSelectButtonInLoadGameScreen;

    private bool firstStateShow = true;

    /// <summary>
    /// Типа активного действия на экране.
    /// </summary>
    public enum ActionType {
        /// <summary>
        /// Each value selects a localized label key and a click sound in ShowActionButton.
        /// </summary>
        PickItem,//"Взять"
        Dialog,//"Поговорить"
        SearchCorpse,//"Обыскать"
        CollectHarvest,//"Собрать"
        CloseHatch,//"Закрыть"
    }

    void Awake() {
        // The instance is set first, so calls made from here on and from other scripts find it.
        Instance = this;
        // Passing null clears the ammo counter, so no stale text shows before a weapon is
        // selected.
        UpdateCountAmmo(null);
        SetHelpPointerVisible(false);
    }

    void Start() {
        // StartScreensSet also calls HideAcceptJumpToLevel, which sets GameManager.FreezeGame to
        // false, so the game starts unfrozen.
        StartScreensSet();
        HideHelpFocused();
        SetMovingControlType();
        UpdateFreeExperience();
        UpdateTutorialButtonAnimation();

        // The sleep button's click is wired in code; Start runs once per component, so the
        // listener is added only once.
        sleepButton.GetComponent<Button>().onClick.AddListener(SleepManager.Instance.StartSleep);
    }

    void Update() {
        // Escape handling is checked once per frame.
        UIHotKeys();
    }

    void DrawFPSCount() {
        // Frame rate is estimated from the last frame's duration. A deltaTime of 0.04 s gives 25,
        // which is at or below both thresholds and shows red; 0.03 s gives 33, yellow; 0.02 s
        // gives 50, green.
        int fps = Mathf.RoundToInt(1f / Time.deltaTime);
        Color color = Color.green;
        if(fps <= 35) {
            color = Color.yellow;
        }
        if(fps <= 25) {
            color = Color.red;
        }
        fpsCount.text = Mathf.RoundToInt(1f / Time.deltaTime).ToString();
        fpsCount.color = color;
    }

    /// <summary>
    /// Обновить способ управления на основе IOC (GameSettings).
    /// </summary>
    public void SetMovingControlType() {
        // All four control widgets are hidden first, so at most one movement control and one
        // rotation control end up active. A setting value with no matching case leaves its group
        // hidden.
        controllMovementArrows.SetActive(false);
        controllMovementJoystick.SetActive(false);

        controllRotationJoystick.SetActive(false);
        controllRotationArea.SetActive(false);

        switch(GameSettings.MovementControl) {
            case GameSettings.TypeMovementControll.Arrows:
                controllMovementArrows.SetActive(true);
                break;
            case GameSettings.TypeMovementControll.Joystick:
                controllMovementJoystick.SetActive(true);
                break;
        }

        switch(GameSettings.RotationControll) {
            case GameSettings.TypeRotationControll.Joystick:
                controllRotationJoystick.SetActive(true);
                break;
            case GameSettings.TypeRotationControll.Touchpad:
                controllRotationArea.SetActive(true);
                break;
        }
    }


    public void SetSleepButtonVisible(bool value) {
        sleepButton.SetActive(value);
    }

    //Отобразить кнопку действия с фокусированным предметом.
    public void ShowActionButton(ActionType type, UnityEvent acceptEvent) {
        Button acceptButton = actionButton.GetComponent<Button>();
        actionButton.SetActive(true);
        // RemoveAllListeners drops the runtime listeners from the previous call. Without it, each
        // call would stack another sound and another acceptEvent, and old actions would fire too.
        acceptButton.onClick.RemoveAllListeners();
        switch(type) {
            case ActionType.Dialog:
                actionButton.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("actionSpeak");
                acceptButton.onClick.AddListener(PlayButtonSound);
                break;
            case ActionType.PickItem:
                actionButton.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("actionPick");
                // Picking an item plays its own clip instead of the generic click.
                acceptButton.onClick.AddListener(() => { AudioManager.Instance.PlayUIClip(audioClipPickItem); }); 
                break;
            case ActionType.SearchCorpse:
                actionButton.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("actionSearch");
                acceptButton.onClick.AddListener(PlayButtonSound);
                break;
            case ActionType.CollectHarvest:
                actionButton.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("actionCollect");
                acceptButton.onClick.AddListener(PlayButtonSound);
                break;
            case ActionType.CloseHatch:
                actionButton.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("actionCloseHatch");
                acceptButton.onClick.AddListener(PlayButtonSound);
                break;
        }
        // Added last, so the sound plays before acceptEvent runs. acceptEvent must not be null,
        // because its Invoke is bound as a delegate here.
        acceptButton.onClick.AddListener(acceptEvent.Invoke);
    }

    /// <summary>
    /// Выключить все простые окошки.
    /// </summary>
    public void StartScreensSet() {
        // Called from Start. Setting VisiblePlayerStatsScreen to false always takes effect,
        // because its setter blocks only opening while time is stopped.
        VisiblePlayerStatsScreen = false;
        DeadScreenVisible = false;
        SetDeadReason(string.Empty);
        LandedZoneIcon = false;
        TradingScreen.Instance.Close();
        HideAcceptJumpToLevel();
    }

    /// <summary>
    /// Показать действие с фокусированным предметом.
    /// </summary>
    public void ShowHelpFocused(string message) {
        // Each property is written only when it differs from the current value, so calling this
        // every frame with the same message makes no redundant UI writes.
        if(!this.helpFocusedAction.enabled) {
            this.helpFocusedAction.enabled = true;
        }
        if(this.helpFocusedAction.text != message) {
            this.helpFocusedAction.text = message;
        }
    }

    /// <summary>
    /// Скрыть подсказку действия с предметом.
    /// </summary>
    public void HideHelpFocused() {
        if(this.helpFocusedAction.enabled) {
            this.helpFocusedAction.enabled = false;
        }
        // The action button is hidden along with the hint, so ShowActionButton has to be called
        // again to bring it back.
        if(actionButton.activeInHierarchy) {
            actionButton.SetActive(false);
        }
    }

    /// <summary>
    /// Обработка клавиш для закрытия окон.
    /// </summary>
    void UIHotKeys() {
        // Each Escape press closes only the first open window in this order and then returns: fix
        // popup, inventory, corpse items, notepad. If none of these is open and no blocking screen
        // is showing (dialog, death, save list, level loading, tutorial), the press toggles the
        // player stats panel.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            if(FixPopupVisible) {
                FixPopupVisible = false;
                return;
            }
            if(InventoryScreen.Instance.Visbily) {
                InventoryScreen.Instance.Visbily = false;
                return;
            }
            if(CorpseItemsPanel.Instance.Visible) {
                CorpseItemsPanel.Instance.Hide();
                return;
            }
            if(NotepadScreen.Instance.Visible) {
                NotepadScreen.Instance.Visible = false;
                return;
            }
            if(DialogScreen.Instance.IsDialogVisible || DeadScreenVisible || IsLoadGameScreen
                || screenLoadLevelProgress.activeInHierarchy || tutorialUI.activeInHierarchy
                ) {
                return;
            }
            VisiblePlayerStatsScreen = !VisiblePlayerStatsScreen;
        }
    }


    public bool FixPopupVisible {
        set {
            // Comparing with the getter skips SetActive when nothing changes. The getter uses
            // activeInHierarchy, so it reads false whenever a parent is inactive, even if the
            // popup itself is active.
            if(value != FixPopupVisible) {
                fixPopup.SetActive(value);
            }
        }
        get {
            return fixPopup.activeInHierarchy;
        }
    }

    public bool VisiblePlayerStatsScreen {
        set {
            // Opening is refused while Time.timeScale is 0; closing always goes through.
            if(value && Time.timeScale == 0) {
                return;
            }
            this.PlayerStatsPanel.SetActive(value);
        }
        get {
            return this.PlayerStatsPanel.activeInHierarchy;
        }
    }

    public bool BloodHitVisible {
        set {
            if(value != BloodHitVisible) {
                bloodHit.SetActive(value);
            }
        }
        get {
            return bloodHit.activeInHierarchy;
        }
    }

    public float HealthLineValue {
        set {
            healthLine.fillAmount = value;
        }
        get {
            return healthLine.fillAmount;
        }
    }

    public void ShowDamageAnimation() {
        // The int overload of Random.Range excludes the upper bound, so with 3 sprites the index
        // is 0, 1 or 2.
        int spriteId = UnityEngine.Random.Range(0, bloodMarks.Length);
        hitDamageImage.sprite = bloodMarks[spriteId];
        int hash = Animator.StringToHash("Damage");
        // The animation restarts only when layer 0 is not already in the Damage state, so rapid
        // hits swap the blood sprite without restarting a running animation.
        if(hitDamageAnim.GetCurrentAnimatorStateInfo(0).shortNameHash != hash) {
            hitDamageAnim.Play("Damage");
        }
    }

    public void SetDeadReason(string reason) {
        deadReason.text = reason;
    }

    public bool DeadScreenVisible {
        set {
            deadScreen.SetActive(value);
        }
        get {
            return deadScreen.activeInHierarchy;
        }
    }

    public float WeaponStateValue {
        set {
            // A negative value hides the whole bar by deactivating the line's parent, and 0 or
            // more shows it. For example, 0.5 shows half the bar and -1 hides it.
            this.stateLine.transform.parent.gameObject.SetActive(value >= 0f);
            this.stateLine.fillAmount = value;
        }
        get {
            return this.stateLine.fillAmount;
        }
    }

    /// <summary>
    /// Отобразить окошко с сэйвами.
    /// </summary>
    public void ShowLoadGameScreen() {
        // The game stays frozen while the list is open; HideLoadGameScreen unfreezes it.
        GameManager.Instance.FreezeGame = true;
        loadGameScreen.SetActive(true);
        savesListPopupGamepadExit.SetActive(GameSettings.GamepadEnabled);

        // The saves folder under persistentDataPath is created on first use, so GetFiles below
        // finds a directory to read.
        if(!System.IO.Directory.Exists(Application.persistentDataPath + "/saves")) {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/saves");
        }
        string[] saveFilesPath = System.IO.Directory.GetFiles(Application.persistentDataPath + "/saves");

        List<FileInfo> saveFiles = new List<FileInfo>();
        foreach(string tmpPath in saveFilesPath) {
            // Files named start or autosave, with any extension, are left out of the list.
            if(Path.GetFileNameWithoutExtension(tmpPath) != "start" && Path.GetFileNameWithoutExtension(tmpPath) != "autosave") { //не выводим autosave и start
                saveFiles.Add(new FileInfo(tmpPath));
            }
        }
        //Сортируем по дате, чтобы новые были вверху
        saveFiles.Sort(delegate (FileInfo first, FileInfo second) { return second.LastWriteTime.CompareTo(first.LastWriteTime); });

        // Buttons from a previous opening are removed before the rebuild; Destroy takes effect at
        // the end of the frame.
        Button[] oldButtons = parentSavesButton.GetComponentsInChildren<Button>();
        foreach(Button tmpOldButton in oldButtons) {
            Destroy(tmpOldButton.gameObject);
        }

        //Создаем элементы списка сохранений.
        List<Button> buttonSaves = new List<Button>();
        foreach(FileInfo saveFile in saveFiles) {
            // Each row is a fresh copy of the UI/SaveField prefab from Resources. It is parented
            // without keeping its world position, so it lays out inside the list.
            GameObject saveField = Instantiate(Resources.Load<GameObject>("UI/SaveField"));
            saveField.transform.SetParent(parentSavesButton, false);

            saveField.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(saveFile.FullName);
            //Локализация текста сейва.
            string localizeName = LocalizationSavesNames.Instance.GetTextFromDict(Path.GetFileNameWithoutExtension(saveFile.FullName));
            // The file name is shown unless the localization table has a non-empty entry for it.
            if(!string.IsNullOrEmpty(localizeName)) {
                saveField.GetComponentInChildren<Text>().text = localizeName;
            }

            // A second line adds the last write time in italics through rich text, formatted as
            // day.month hour:minute.
            saveField.GetComponentInChildren<Text>().text += "\n<i>" + saveFile.LastWriteTime.ToString(" dd.MM HH:mm") + "</i>";
            // The full path is copied into a local declared inside the loop, so each button's
            // listener loads its own file.
            string _path = saveFile.FullName;
            saveField.GetComponent<Button>().onClick.AddListener(delegate {
                LoadGameManager.Instance.LoadGame(_path);
                // Picking a save also stops the gamepad exit watcher.
                if(coroutineWaitSelectButtonInLoadGameScreen != null) {
                    StopCoroutine(coroutineWaitSelectButtonInLoadGameScreen);
                }
            });
            buttonSaves.Add(saveField.GetComponent<Button>());
        }

        //Если было подключено управления геймпадом, то добавляем возможность выбора кнопок геймпадом.
        if(GameSettings.GamepadEnabled) {
            GamepadUIList gamepadList = loadGameScreen.GetComponent<GamepadUIList>();
            gamepadList.FillButtonsArray(buttonSaves.ToArray());
            // Any watcher left from an earlier opening is stopped before a new one starts, so only
            // one runs.
            if(coroutineWaitSelectButtonInLoadGameScreen != null) {
                StopCoroutine(coroutineWaitSelectButtonInLoadGameScreen);
            }
            coroutineWaitSelectButtonInLoadGameScreen = StartCoroutine(CoroutineWaitSelectButtonInLoadGameScreen());
        }
    }

    IEnumerator CoroutineWaitSelectButtonInLoadGameScreen() {
        // Polls once per frame until the input named joystick button 9 goes down, then loads the
        // MainMenu scene and ends.
        while(true) {
            if(Input.GetKeyDown("joystick button 9")) {
                ExitToMenu();
                break;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Кнопка очистки от cейвов.
    /// </summary>
    public void ButtonClearOldSaves_Click() {
        // Deletes every file in the saves folder, including the start and autosave files the list
        // hides, then reopens the list so it rebuilds empty.
        string[] saveFilesPath = System.IO.Directory.GetFiles(Application.persistentDataPath + "/saves");

        foreach(string tmpPath in saveFilesPath) {
            File.Delete(tmpPath);
        }
        ShowLoadGameScreen();
    }

    public bool IsLoadGameScreen {
        get {
            return loadGameScreen.activeInHierarchy;
        }
    }

    public void StartGameClick() {
        LoadGameManager.Instance.LoadNewGame();
    }

    public void HideLoadGameScreen() {
        loadGameScreen.SetActive(false);
        // The gamepad watcher is stopped so it cannot load the menu after the screen closes.
        if(coroutineWaitSelectButtonInLoadGameScreen != null) {
            StopCoroutine(coroutineWaitSelectButtonInLoadGameScreen);
        }
        GameManager.Instance.FreezeGame = false;
    }

    public void ShowGameTime(DateTime time) {
        // Time uses a 24-hour HH:mm format, and the date uses day.month.four-digit year.
        textTime.text = time.ToString("HH:mm");
        textDate.text = time.ToString("dd.MM.yyyy");
    }

    /// <summary>
    /// Алерт при вызове wake на новый уровень.
    /// </summary>
    /// <param name="locationName"> название локации на runtime-текущем языке. </param>
    /// <param name="actionSucces">Событие при подтверждении.</param>
    public void ShowAcceptJumpToLevel(string locationName, UnityAction actionSucces) {
        // locationName is looked up as a text key, and the result fills the placeholder in the
        // jumpToLevelDesc template.
        acceptJumpToLevel.Find("Caption").GetComponent<Text>().text = string.Format(UIText.Instance.GetTextFromDict("jumpToLevelDesc"), UIText.Instance.GetTextFromDict(locationName));
        // Old listeners are removed so the OK button runs only the latest actionSucces.
        acceptJumpToLevel.Find("BtnOk").GetComponent<Button>().onClick.RemoveAllListeners();
        acceptJumpToLevel.Find("BtnOk").GetComponent<Button>().onClick.AddListener(actionSucces);
        acceptJumpToLevel.gameObject.SetActive(true);
        // The game stays frozen until HideAcceptJumpToLevel is called.
        GameManager.Instance.FreezeGame = true;
    }

    public void HideAcceptJumpToLevel() {
        // FreezeGame is set to false whether or not this alert was open.
        GameManager.Instance.FreezeGame = false;
        acceptJumpToLevel.gameObject.SetActive(false);
    }


    public bool LandedZoneIcon {
        get {
            return landedZone.activeInHierarchy;
        }
        set {
            if(landedZone.activeInHierarchy != value) {
                landedZone.SetActive(value);
            }
        }
    }

    public void SetUnaviableSleepTextVisible(bool visible) {
        sleepText.gameObject.SetActive(visible);
    }

    
    public void ShowEndGamePopup() {
        endGamePopup.SetActive(true);
    }

    /// <summary>
    /// Кнопка атаки.
    /// </summary>
    public void ButtonAttack_Click() {
        WeaponController.Instance.ActionAttack();
    }

  
    /// <summary>
    /// Обновить количество патрон, для выбранного оружия.
    /// </summary>
    /// <param name="itemID">ID предмета оружия. Null == очистить строку.</param>
    public void UpdateCountAmmo(string itemID) {
        // null stands for no weapon and clears the counter.
        if(itemID ==  null) {
            countAmmo.text = string.Empty;
            return;
        }
        // Only ammo on the belt is counted. For example, 0 shows "0" in red and 12 shows "12" in
        // white.
        int count = ItemsManager.Instance.GetCountAmmoOnBelt(itemID);

        countAmmo.text = count.ToString();
        countAmmo.color = (count > 0) ? Color.white : Color.red;
    }

    /// <summary>
    /// Отображение сообшения о поломки предмета (Оружие, Дроссель).
    /// </summary>
    public void SetBreakMessageVisible(bool visible) {
        breakMessage.SetActive(visible);
    }

    /// <summary>
    /// Показать сообщение о начислении баллов.
    /// </summary>
    /// <param name="countAdded">Количество начисленных баллов.</param>
    public void ShowAddedScoresMessage(int countAdded) {
        // Every call resets the countdown to 2 seconds and replaces the text with the newest count
        // rather than adding to it. The coroutine runs synchronously up to its first yield and
        // activates the text, so a second call finds the text active and starts no new coroutine.
        // For example, calls at 0 s and 1.5 s keep the message up until about 3.5 s.
        timerToAddedScores = 2f;
        if(!addedScoresText.gameObject.activeInHierarchy) {
            StartCoroutine(ShowingAddedScoresMessage());
        }
        addedScoresText.text = string.Format(UIText.Instance.GetTextFromDict("addedExperience"), countAdded);
    }

    IEnumerator ShowingAddedScoresMessage() {
        addedScoresText.gameObject.SetActive(true);
        // Time is subtracted once per frame after rendering, so the message lasts about 2 seconds
        // of scaled time whatever the frame rate.
        while(timerToAddedScores > 0) {
            timerToAddedScores -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        addedScoresText.gameObject.SetActive(false);
    }


    /// <summary>
    /// Сообщение о новом уровне развития.
    /// </summary>
    public void ShowNewLevelMessage() {
        // Each call runs its own 2-second timer; when calls overlap, the first timer to finish
        // hides the message.
        StartCoroutine(ShowingNewLevelMessage());
    }
    IEnumerator ShowingNewLevelMessage() {
        newLevelMessage.SetActive(true);
        float timer = 2f;
        while(timer > 0) {
            timer -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        newLevelMessage.SetActive(false);
    }

    /// <summary>
    /// Обновление видимости кнопки смены оружия (с холодного на огнестрел и обратно).
    /// </summary>
    public void UpdateSlotButtonVisible() {
        // The button shows only when the weapon controller allows switching. The label of the
        // current slot, 1 or 2, is bold and the other is regular.
        buttonChangeSlot.SetActive(WeaponController.Instance.CapableChangeSlot);
        textChangeSlotFirst.font = (WeaponController.Instance.CurrentSlot == 1) ? fontBenderBold : fontBenderRegular;
        textChangeSlotSecond.font = (WeaponController.Instance.CurrentSlot == 2) ? fontBenderBold : fontBenderRegular;
    }

    /// <summary>
    /// Кноки выбора слота с оружием.
    /// </summary>
    public void ButtonChangeSlot_Click() {
        // Visibility and fonts refresh right after the switch, so the bold label follows the new
        // slot.
        WeaponController.Instance.ChangeSlot();
        UpdateSlotButtonVisible();
    }

    /// <summary>
    /// Алерт на недоступную локацию.
    /// </summary>
    public void ShowNotAviableLocationPopup() {
        notAviableLocationPopup.SetActive(true);
    }

    public void CloseNotAviableLocationPopup() {
        notAviableLocationPopup.SetActive(false);
    }

    /// <summary>
    /// Отправить маркер на кнопке дневника.
    /// </summary>
    public bool MarkNotepadButton {
        get {
            // Reports true only while layer 0 of the animator is in the Mark state.
            int hash = Animator.StringToHash("Mark");
            return notepadMarkAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == hash;
        }
        set {
            // true plays Mark and false plays Idle.
            notepadMarkAnimator.Play(value ? "Mark" : "Idle");
        }
    }

    public void ExitToMenu() {
        SceneManager.LoadScene("MainMenu");
    }

    public void PlayButtonSound() {
        AudioManager.Instance.PlayUIClip(audioClipButtonClick);
    }

    public bool HungerIconVisible {
        get {
            return hungerIcon.activeInHierarchy;
        }
        set {
            if(HungerIconVisible != value) {
                hungerIcon.SetActive(value);
            }
        }
    }

    public void UpdateFreeExperience() {
        // FreeScores above zero shows a "+N" label, so 3 gives "+3"; zero or less hides it.
        bool visible = PlayerStats.Instance.FreeScores > 0;
        freeExperiencePoints.SetActive(visible);
        if(visible) {
            freeExperiencePoints.GetComponent<Text>().text = "+" + PlayerStats.Instance.FreeScores;
        }
    }


    public void ShowTutorialUIGamepad() {
        // With a gamepad, the gamepad tutorial opens, the help is recorded as viewed and the
        // tutorial button stops animating. Otherwise the touch tutorial UI opens.
        if(GameSettings.GamepadEnabled) {
            gamepadTutorial.SetActive(true);
            GameSettings.GamepadHelpWasViewed = true;
            UpdateTutorialButtonAnimation();
        } else {
            tutorialUI.SetActive(true);
        }
    }

    public void UpdateTutorialButtonAnimation() {
        if(GameSettings.GamepadEnabled) {
            // The button animates only with a gamepad, and only until the gamepad help has been
            // viewed.
            SetButtonTutorialUIAnimation(GameSettings.GamepadHelpWasViewed == false);
        } else {
            SetButtonTutorialUIAnimation(false);
        }
    }
    private void SetButtonTutorialUIAnimation(bool enabled) {
        animatorTutorialButton.enabled = enabled;
        if(!enabled) {
            // Disabling the animator leaves the button at whatever scale the animation had
            // reached, so the scale is reset to one.
            animatorTutorialButton.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }

    public void SetControllVisibleByGamepadEnabled() {
        // With a gamepad, every on-screen control is hidden; otherwise the controls are restored
        // from the settings.
        if(GameSettings.GamepadEnabled) {
            controllMovementArrows.SetActive(false);
            controllMovementJoystick.SetActive(false);
            controllRotationArea.SetActive(false);
            controllRotationJoystick.SetActive(false);
        } else {
            SetMovingControlType();
        }
    }

    public void SetHelpPointerVisible(bool visible) {
        helpPointer.gameObject.SetActive(visible);
    }

    public void SetHelpPointerScreenPosition(Vector3 worldPosition) {
        // The given position is assigned to the pointer's world position as is, with no
        // conversion.
        helpPointer.position = worldPosition;
    }
}
