/*
 * Wraps a loading panel and its progress bar fill, with a scene-wide instance whose Visible
 * toggles the panel and whose LoadProgress sets the fill.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Лоадер смен уровня.
/// </summary>
public class LoadLevelProgress : MyBehaviour {

    public static LoadLevelProgress Instance { get; private set; }

    [SerializeField]
    private GameObject loadGame;

    [SerializeField]
    private Image pbValue;


    private void Awake() {
        Instance = this;
    }

    public bool Visible {
        set {
            loadGame.SetActive(value);
        }
        get {
            return loadGame.activeInHierarchy;
        }
    }

    /// <summary>
    /// Значение пробела от 0 до 1.
    /// </summary>
    public float LoadProgress {
        set {
            // Values are clamped first, so 1.3 fills the bar completely and -0.2 empties it.
            pbValue.fillAmount = Mathf.Clamp(value, 0f, 1f);
        }
        get {
            return pbValue.fillAmount;
        }
    }
}
