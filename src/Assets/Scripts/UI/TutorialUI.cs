/*
 * Freezes the game when enabled and steps through a timed sequence of tutorial phases, each moving
 * a focus highlight and a help text and filling the text from a localized template. The phases
 * come in a fixed order: one for the current movement control setting, one for the rotation
 * control setting, then every entry of otherPhases. Each phase stays up for 7.5 seconds of real
 * time, so the waits don't depend on Time.timeScale. When the sequence ends, or when two taps
 * reach CheckDoubleTouchAndClose within one second, ClosePopup unfreezes the game and hides the
 * popup. Two coroutine handles are the shared state: one tracks the running sequence, the other
 * marks the open double-tap window.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialUI : MyBehaviour
{
    /// <summary>
    /// Seconds each phase stays on screen; with both control phases and three other phases the
    /// tutorial lasts 5 × 7.5 = 37.5 s.
    /// </summary>
    private const float timeOnOnePhase = 7.5f;

    [SerializeField]
    private UiTutorialInterfacePhase phaseForMovementJoystick;
    [SerializeField]
    private UiTutorialInterfacePhase phaseForMovementArrows;
    [SerializeField]
    private UiTutorialInterfacePhase phaseForRotationJoystick;
    [SerializeField]
    private UiTutorialInterfacePhase phaseForRotationTouchpad;
    [SerializeField]
    private UiTutorialInterfacePhase[] otherPhases;

    [SerializeField]
    private RectTransform imageFocus;
    [SerializeField]
    private RectTransform helpText;

    /// <summary>
    /// Handle of the running phase sequence, kept so a new activation can stop an older run.
    /// </summary>
    private Coroutine coroutineMainCycle;

    /// <summary>
    /// Non-null only during the one-second window after a first tap; a second tap while it is set
    /// closes the popup.
    /// </summary>
    private Coroutine coroutineDoubleTouch;

    public bool IsCalledFromStartGame { get; set; }

    void OnEnable()
    {
        GameManager.Instance.FreezeGame = true;

        SoundManager.Instance.BackroundPlayed(true);

        // After a double-tap close this handle is still set, so the old sequence is stopped here
        // and the new one restarts from the first phase.
        if (coroutineMainCycle != null)
            StopCoroutine(coroutineMainCycle);
        
        coroutineMainCycle = StartCoroutine(CoroutineMainCycle());
    }

    /// <summary>
    /// Stored only as the presence of a PlayerPrefs key; the saved empty string is never read, and
    /// false deletes the key.
    /// </summary>
    bool wasShown
    {
        get
        {
            return PlayerPrefs.HasKey("wasShownTutorialPopup");
        }

        set
        {
            if (value)
                PlayerPrefs.SetString("wasShownTutorialPopup", string.Empty);
            else
                PlayerPrefs.DeleteKey("wasShownTutorialPopup");
        }
    }

    IEnumerator CoroutineMainCycle()
    {
        // A setting that matches neither case adds no phase and no wait; the rotation switch below
        // works the same way.
        switch (GameSettings.MovementControl)
        {
            case GameSettings.TypeMovementControll.Joystick:
                SetNewPhase(phaseForMovementJoystick);
                yield return new WaitForSecondsRealtime(timeOnOnePhase);
                break;
            case GameSettings.TypeMovementControll.Arrows:
                SetNewPhase(phaseForMovementArrows);
                yield return new WaitForSecondsRealtime(timeOnOnePhase);
                break;
        }

        switch (GameSettings.RotationControll)
        {
            case GameSettings.TypeRotationControll.Joystick:
                SetNewPhase(phaseForRotationJoystick);
                yield return new WaitForSecondsRealtime(timeOnOnePhase);
                break;   
            case GameSettings.TypeRotationControll.Touchpad:
                SetNewPhase(phaseForRotationTouchpad);
                yield return new WaitForSecondsRealtime(timeOnOnePhase);
                break;
        }

        int nowPhaseIndex = 0; 
        while (nowPhaseIndex < otherPhases.Length)
        {
            SetNewPhase(otherPhases[nowPhaseIndex]);

            yield return new WaitForSecondsRealtime(timeOnOnePhase);
            
            nowPhaseIndex++;
        }

        // Cleared before closing so the handle no longer refers to a finished sequence.
        coroutineMainCycle = null;
        
        ClosePopup();
    }

    void SetNewPhase(UiTutorialInterfacePhase currentPhase)
    {
        // The focus image gets anchors, position, size and scale from the phase, while the help
        // text below gets only anchors and position and keeps its own size.
        imageFocus.anchorMin = currentPhase.AnchorMinFocusImage;
        imageFocus.anchorMax = currentPhase.AnchorMaxFocusImage;
        imageFocus.anchoredPosition = currentPhase.AnchoredPositionFocusImage;
        imageFocus.sizeDelta = currentPhase.AnchoredSizeFocusImage;
        imageFocus.localScale = currentPhase.ScaleFocusImage;

        helpText.anchorMin = currentPhase.AnchorMinInfoText;
        helpText.anchorMax = currentPhase.AnchorMaxInfoText;
        helpText.anchoredPosition = currentPhase.AnchoredPositionInfoText;

        // The localized string is a format template: {0} and {1} receive the colour tags, so "Tap
        // {0}here{1}" becomes "Tap <color=#FFB700>here</color>"; a placeholder above {1} makes
        // string.Format throw.
        helpText.GetComponent<Text>().text =
            string.Format(UIText.Instance.GetTextFromDict(currentPhase.KeyInUiText),
                "<color=#FFB700>",
                "</color>");
    }
    
    /// <summary>
    /// Unfreezes the game, hides the popup and cancels any pending double-tap window, so the next
    /// opening needs a fresh first tap.
    /// </summary>
    public void ClosePopup()
    {
        GameManager.Instance.FreezeGame = false;

        cacheGameObject.SetActive(false);
        
        if (coroutineDoubleTouch != null)
            StopCoroutine(coroutineDoubleTouch);
        
        coroutineDoubleTouch = null;
    }

    /// <summary>
    /// With taps at 0.0 s and 0.6 s the second call finds the window open and closes the popup;
    /// with taps at 0.0 s and 1.2 s the second call only starts a new window.
    /// </summary>
    public void CheckDoubleTouchAndClose()
    {
        if (coroutineDoubleTouch == null)
            coroutineDoubleTouch = StartCoroutine(CoroutineDoubleTouch());
        else
            ClosePopup();
    }

    IEnumerator CoroutineDoubleTouch()
    {
        // Unscaled wait, so a zero Time.timeScale doesn't keep the window open forever.
        yield return new WaitForSecondsRealtime(1f);
        
        coroutineDoubleTouch = null;
    }

    /// <summary>
    /// Inspector-edited layout for one phase: rect values for the focus image and help text, plus
    /// the text key that SetNewPhase reads.
    /// </summary>
    [System.Serializable]
    class UiTutorialInterfacePhase
    {
        [SerializeField]
        [Header("Focus image rectTransform info")]
        private Vector2 anchorMinFocusImage;
        [SerializeField]
        private Vector2 anchorMaxFocusImage;
        [SerializeField]
        private Vector2 anchoredPositionFocusImage;
        /// <summary>
        /// Applied as sizeDelta, so when the anchors differ it is added to the anchored area rather
        /// than being an absolute size.
        /// </summary>
        [SerializeField]
        private Vector2 anchoredSizeFocusImage;
        [SerializeField]
        private Vector3 scaleFocusImage;

        [SerializeField]
        [Header("Text rectTransform info")]
        private Vector2 anchorMinInfoText;
        [SerializeField]
        private Vector2 anchorMaxInfoText;
        [SerializeField]
        private Vector2 anchoredPositionInfoText;

        /// <summary>
        /// Key looked up in UIText; its text is used as a format string with two colour-tag
        /// arguments.
        /// </summary>
        [SerializeField]
        private string keyInUiText;

        [SerializeField]
        private float time;

        public Vector2 AnchorMinFocusImage
        {
            get
            {
                return anchorMinFocusImage;
            }
        }

        public Vector2 AnchorMaxFocusImage
        {
            get
            {
                return anchorMaxFocusImage;
            }
        }

        public Vector2 AnchoredPositionFocusImage
        {
            get
            {
                return anchoredPositionFocusImage;
            }
        }

        public Vector2 AnchoredSizeFocusImage
        {
            get
            {
                return anchoredSizeFocusImage;
            }
        }
        public Vector3 ScaleFocusImage
        {
            get
            {
                return scaleFocusImage;
            }
        }

        public Vector2 AnchorMinInfoText
        {
            get
            {
                return anchorMinInfoText;
            }
        }

        public Vector2 AnchorMaxInfoText
        {
            get
            {
                return anchorMaxInfoText;
            }
        }

        public Vector2 AnchoredPositionInfoText
        {
            get
            {
                return anchoredPositionInfoText;
            }
        }

        public string KeyInUiText
        {
            get
            {
                return keyInUiText;
            }
        }
    }
}
