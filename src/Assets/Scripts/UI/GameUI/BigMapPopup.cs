using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// UI для большой карты
/// </summary>
public class BigMapPopup : MyBehaviour
{
    [SerializeField]
    private Text locationName;      // Название текущей локации
    [SerializeField]
    private Image locationMapImage; // Спрайт карты
    [SerializeField]
    private RectTransform minimapTransform;  // Трансформ миникаритны
    [SerializeField]
    private RectTransform playerPicTransform;// Ссылка на иконку игрока
    [SerializeField]
    private RectTransform targetPicTransform; // Ссылка на иконку цели

    // Use this for initialization
    void Start()
    {
        // Start runs only once, so the map sprite and the localized scene name are set on the
        // first activation. The icons are refreshed in OnEnable on every opening.
        locationMapImage.sprite = MinimapManager.Instance.CurrentMapSprite;
        locationName.text = UIText.Instance.GetTextFromDict(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Выполняется при активации
    /// </summary>
    void OnEnable()
    {
        // OnEnable runs on each activation, including the one in OpenPopup, so both icons are
        // repositioned every time the map is shown.
        SetPlayerPosition();
        SetTarget();
    }

    /// <summary>
    /// Отобразить текущую координату игрока
    /// </summary>
    void SetPlayerPosition()
    {
        // The position is a fraction of the map per axis, or null, in which case the icon keeps
        // its last position and rotation. Example: sizeDelta 400x300 and fraction (0.5, 0.25) give
        // anchoredPosition (199, 74). The icon is rotated by the player rotation plus 90 degrees.
        Vector2? playerPositionPersent = MinimapManager.Instance.GetPlayerPosition();
        // Если нужно отобразить координату игрока
        if (playerPositionPersent != null)
        {
            // Получаем координаты игрока
            Vector2 newPlayerPicPosition = new Vector2(minimapTransform.sizeDelta.x * playerPositionPersent.Value.x - 1, minimapTransform.sizeDelta.y * playerPositionPersent.Value.y - 1);
            // Устанавливаем позицию
            this.playerPicTransform.anchoredPosition = newPlayerPicPosition;
            // Нужно выполнить поворот иконки
            this.playerPicTransform.rotation = Quaternion.Euler(0, 0, MinimapManager.Instance.GetPlayerRotation() + 90f);
        }
    }

    /// <summary>
    /// Отобразить иконку цели
    /// </summary>
    void SetTarget()
    {
        // This uses the same fraction-to-pixel mapping as the player icon. A null target hides the
        // icon instead of leaving it at its old place.
        Vector2? targetPositionPercent = MinimapManager.Instance.TargetPosition;
        // Если нужно отоюразить иконку цели
        if (targetPositionPercent != null)
        {
            // Делаем объект видимым
            targetPicTransform.gameObject.SetActive(true);
            // Получаем координаты цели
            Vector2 newTargetPicPosition = new Vector2(minimapTransform.sizeDelta.x * targetPositionPercent.Value.x - 1, minimapTransform.sizeDelta.y * targetPositionPercent.Value.y - 1);
            // Устанавливаем позицию
            this.targetPicTransform.anchoredPosition = newTargetPicPosition;
        }
        // Нужно спрятать иконку
        else
        {
            // Делаем объект невидимым
            targetPicTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Открыть попап
    /// </summary>
    public void OpenPopup()
    {
        // FreezeGame is a single flag that the loot and dialog windows also set. Closing any of
        // them clears it.
        GameManager.Instance.FreezeGame = true;
        cacheGameObject.SetActive(true);
    }

    /// <summary>
    /// Закрыть попап
    /// </summary>
    public void ClosePopup()
    {
        GameManager.Instance.FreezeGame = false;
        cacheGameObject.SetActive(false);
    }

    /// <summary>
    /// activeInHierarchy is also false when a parent is inactive, even if this object is itself
    /// active.
    /// </summary>
    public bool Visible
    {
        get { return cacheGameObject.activeInHierarchy; }
    }
}
