using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loot window for one corpse. It is reached through the static Instance, which the last Awake
/// overwrites.
/// </summary>
public class CorpseItemsPanel : MyBehaviour {

    private const float distToPickItem = 2.5f;  // Допустимая дистанция для поднятия предмета

    [SerializeField]
    private Transform corpsesPanel;
    [SerializeField]
    private Button buttonPickItem;
    [SerializeField]
    private Button buttonClosePopup;
    [SerializeField]
    private GameObject gamepadHelp;
    [SerializeField]
    private AudioClip audioClipSlot;

    [SerializeField]
    private GamepadUIList gamepadListGrid;

    private NPCController corpse;  // Труп с которого взяли лут
    private NuclearSunset.Behaviour.Inventory.Types.Item selectedItem;  // Выбранный предмет в окне лута

    public static CorpseItemsPanel Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Hide returns early when the window is already hidden, so this call only touches
        // FreezeGame if the window starts visible.
        Hide();
    }

    void OnEnable()
    {
        // The gamepad hint is evaluated when this component is enabled, not every frame.
        gamepadHelp.SetActive(GameSettings.GamepadEnabled);
    }

    void Update()
    {
        this.GamepadControll();
    }

    /// <summary>
    /// Показать содержимое трупа
    /// </summary>
    public void ShowCorpseContent(NPCController corpse)
    {
        // ShowCorpseContent is also the redraw after a pickup. It clears first so that no old
        // listeners accumulate and slots past the item count stay blank.
        this.corpse = corpse;
        corpsesPanel.parent.gameObject.SetActive(true);
        corpsesPanel.Find("Icon/Value").GetComponent<Image>().sprite = corpse.NPCIcon;
        ClearItems();
        ShowCorpsesItems();
        GameManager.Instance.FreezeGame = true;
        if (GameSettings.GamepadEnabled)
        {
            gamepadListGrid.SetButtonFocused(0, 0);
        }
    }   
    
    /// <summary>
    /// Очистить панель инвентаря
    /// </summary>
    void ClearItems()
    {
        corpsesPanel.Find("SelectedInfo").GetComponent<Text>().text = string.Empty;
        selectedItem = null;
        // The bag has fixed children Slot1..Slot10, numbered from 1.
        for (int i = 1; i <= 10; i++)
        {
            Transform itemPanel = corpsesPanel.Find("Bag/Slot" + i); // Получаем ссылку на панелиьку для отображения
            // Чистим обработку событий
            itemPanel.GetComponent<Button>().onClick.RemoveAllListeners();
            // Чистим данные о предмете
            itemPanel.Find("Icon").GetComponent<Image>().sprite = null;
            // An alpha of 0 hides an empty slot's icon while the Image stays enabled.
            itemPanel.Find("Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
    }

   
    /// <summary>
    /// Показать предметы, что есть у трупа
    /// </summary>
    void ShowCorpsesItems()
    {
        // This requires CorpseItems.Count to be at most 10, the number of slots. Item i is drawn
        // in Slot(i+1).
        for (int i = 0; i < corpse.CorpseItems.Count; i++)
        {
            Transform itemPanel = corpsesPanel.Find("Bag/Slot" + (i + 1)); // Получаем ссылку на панелиьку для отображения
            // The copy gives each listener its own index. A for-loop variable is shared, so
            // capturing i would give every listener the final value.
            int _index = i;
            itemPanel.GetComponent<Button>().onClick.AddListener(() => { SelectItem(_index); AudioManager.Instance.PlayUIClip(audioClipSlot); });  // Вешаем метод для клика по панельке
            itemPanel.Find("Icon").GetComponent<Image>().sprite = corpse.CorpseItems[i].Icon;
            itemPanel.Find("Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
    }


    /// <summary>
    /// Выбрать предмет
    /// </summary>
    void SelectItem(int selectedIndex)
    {
        // The index is a position in CorpseItems at drawing time. PickItem redraws after every
        // removal, which keeps the two in sync.
        NuclearSunset.Behaviour.Inventory.Types.Item selectedItem = corpse.CorpseItems[selectedIndex];
        // State is shown as a rounded percent, for example 0.734 gives "73%". The suffix is empty
        // when StateActualy is false.
        corpsesPanel.Find("SelectedInfo").GetComponent<Text>().text = ItemsText.Instance.GetItemName(selectedItem.ID) + " " + (selectedItem.StateActualy ? Mathf.RoundToInt(selectedItem.State * 100) + "%" : string.Empty);
        this.selectedItem = selectedItem;
    }

    /// <summary>
    /// Взять предмет в инвентарь
    /// </summary>
    public void PickItem()
    {
        if (selectedItem != null)
        {
            // If the move fails, the item stays on the corpse and only the selection is cleared
            // below.
            if (ItemsManager.Instance.MoveToBag(selectedItem.gameObject)) // Если получилось переместить вещь в инвентарь
            {
                // Removing the entry before the redraw keeps slot indices aligned with
                // CorpseItems.
                int selectedItemIndex = corpse.CorpseItems.IndexOf(selectedItem); // Получаем индекс выбранного предмета
                Destroy(selectedItem.gameObject);  // Уничтожаем выбранный предмет
                corpse.CorpseItems.RemoveAt(selectedItemIndex); // Удаляем ссылку на предмет
                // The redraw sets FreezeGame again and moves gamepad focus back to the first slot.
                ShowCorpseContent(corpse);  // Перерисовываем окно лута
            }
            // After a successful pickup, ClearItems has already done this. It matters on the
            // failed-move path.
            corpsesPanel.Find("SelectedInfo").GetComponent<Text>().text = string.Empty;
            selectedItem = null;
        }
    }

    /// <summary>
    /// Видно ли окно лута
    /// </summary>
    public bool Visible
    {
        // This checks the parent of corpsesPanel, the object that Show and Hide toggle.
        get{ return corpsesPanel.parent.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Прячет окно
    /// </summary>
    public void Hide()
    {
        // Without this guard, hiding an already closed window would unfreeze a game that another
        // popup froze.
        if (!Visible)
        {
            return;
        }
        GameManager.Instance.FreezeGame = false;
        corpsesPanel.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Обработка кнопок геймпада
    /// </summary>
    void GamepadControll()
    {
        if (!GameSettings.GamepadEnabled)
        {
            return;
        }

        // Gamepad presses go through the buttons' onClick, so they run the same handlers as a
        // mouse click.
        if(Input.GetKeyDown("joystick button 1"))
        {
            buttonPickItem.onClick.Invoke();
        }

        if(Input.GetKeyDown("joystick button 9"))
        {
            buttonClosePopup.onClick.Invoke();
        }
    }
}
