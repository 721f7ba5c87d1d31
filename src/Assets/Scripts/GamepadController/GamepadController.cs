/*
 * Reads gamepad buttons each frame and turns them into the same UI actions the on-screen controls
 * trigger: attack, action or sleep, pause, slot change, and the map, notepad and inventory
 * screens. Nothing runs until a joystick with a non-empty name is reported. On the first such
 * frame a coroutine starts; once per real-time second it copies the connection state into
 * GameSettings.GamepadEnabled and asks GameUIManager to refresh control visibility when that state
 * flips. The movement and rotation properties only read gamepad axes for other callers.
 */
using UnityEngine;
using System.Collections;

public class GamepadController : MyBehaviour {
    [SerializeField] GameObject actionButton;
    [SerializeField] GameObject sleepButton;
    [SerializeField] BigMapPopup bigMapPopup;
    [SerializeField] NotepadScreen notepadScreen;
    [SerializeField] InventoryScreen inventoryScreen;

    /// <summary>
    /// Set on the first connected frame so the watcher coroutine starts only once; it is never
    /// reset, and the coroutine keeps running after a disconnect even though Update returns early.
    /// </summary>
    bool gamepadWatcherStarted;

    void Update () {
        if (!IsConnected) {
            return;
        }

        if (!gamepadWatcherStarted) {
            gamepadWatcherStarted = true;
            StartCoroutine(CoroutineChangeGamepadEnabled());
        }

        CheckAttack();
        CheckAction();
        CheckPause();
        CheckWeaponChange();
        CheckMinimapOpen();
        CheckNotepadOpen();
        CheckInventoryOpen();
    }

    /// <summary>
    /// Uses WaitForSecondsRealtime so polling continues while Time.timeScale is 0; the UI is
    /// refreshed once at start, then only on a change.
    /// </summary>
    IEnumerator CoroutineChangeGamepadEnabled () {
        GameUIManager.Instance.SetControllVisibleByGamepadEnabled();

        bool lastValue = IsConnected;

        while (true) {
            bool nowConnected = IsConnected;

            GameSettings.GamepadEnabled = nowConnected;

            if (lastValue != nowConnected) {
                GameUIManager.Instance.SetControllVisibleByGamepadEnabled();
                lastValue = nowConnected;
            }

            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

    public Vector2 NormalizedMovement {
        get{ return new Vector2(Input.GetAxis("GamepadHorizontalMovement"), Input.GetAxis("GamepadVerticalMovement"));}
    }

    public Vector2 NormalizedRotation {
        // Vertical look input is halved, so a full stick deflection yields 0.5 rather than 1.
        get{return new Vector2(Input.GetAxis("GamepadHorizontalRotation"), Input.GetAxis("GamepadVerticalRotation")*0.5f);}
    }

    public static bool IsConnected {
        get {
            // Empty names are skipped, so an array holding only empty entries counts as
            // disconnected.
            foreach (string name in Input.GetJoystickNames()) {
                if (!string.IsNullOrEmpty(name)) {
                    return true;
                }
            }

            return false;
        }
    }

    void CheckAttack () {
        // Uses GetKey, not GetKeyDown, so the attack click repeats every frame while the button is
        // held.
        if (Input.GetKey(KeyCode.JoystickButton5)) {
            GameUIManager.Instance.ButtonAttack_Click();
        }
    }

    void CheckAction () {
        if (actionButton.activeInHierarchy || sleepButton.activeInHierarchy) {
            // If both buttons are visible, one press clicks both, sleep first.
            if (Input.GetKeyDown(KeyCode.JoystickButton7)) {
                if (sleepButton.activeInHierarchy) {
                    sleepButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                }

                if (actionButton.activeInHierarchy) {
                    actionButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                }
            }
        }
    }

    void CheckPause () {
        if (Input.GetKeyDown(KeyCode.JoystickButton9)) {
            GameUIManager.Instance.VisiblePlayerStatsScreen = !GameUIManager.Instance.VisiblePlayerStatsScreen;
        }
    }

    void CheckWeaponChange () {
        if (Input.GetKeyDown(KeyCode.JoystickButton4)) {
            GameUIManager.Instance.ButtonChangeSlot_Click();
        }
    }

    void CheckMinimapOpen () {
        if (Input.GetKeyDown(KeyCode.JoystickButton6)) {
            // Opening is blocked while time is stopped (timeScale 0), but closing is allowed at
            // any time; the notepad and inventory checks below follow the same rule.
            if (Time.timeScale != 0 && !bigMapPopup.Visible) {
                bigMapPopup.OpenPopup();
            } else if (bigMapPopup.Visible){
                bigMapPopup.ClosePopup();
            }
        }
    }

    void CheckNotepadOpen () {
        if (Input.GetKeyDown(KeyCode.JoystickButton3)) {
            if (Time.timeScale != 0 && !notepadScreen.Visible) {
                notepadScreen.BtnOpenNotepad_Click();
            } else if (notepadScreen.Visible){
                notepadScreen.BtnCloseNotepad_Click();
            }
        }
    }

    void CheckInventoryOpen () {
        if (Input.GetKeyDown(KeyCode.JoystickButton8)) {
            if (Time.timeScale != 0 && !inventoryScreen.Visbily) {
                inventoryScreen.Visbily = true;
            } else if (inventoryScreen.Visbily){
                inventoryScreen.Visbily = false;
            }
        }
    }
}
