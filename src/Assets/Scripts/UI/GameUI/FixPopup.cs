/*
 * Repair window for the items in both equipment slots and the outfit. Each enable clears the
 * selection, binds the three slot buttons and redraws the window. Picking an item shows its icon,
 * name, state bar and repair cost. The fix button appears only when the player can pay and the
 * item is below full state. Repairing charges the cost, sets State to 1 and runs OnEnable again to
 * reset the view.
 */
using UnityEngine;
using UnityEngine.UI;
using NuclearSunset.Behaviour.Inventory.Types;

public class FixPopup : MyBehaviour
{
    /// <summary>
    /// Index 0 is the first slot, 1 the second slot and 2 the outfit; each entry needs a Button and
    /// a child "Icon" Image.
    /// </summary>
    [SerializeField]
    private Transform[] itemsForFix;    // Предметы для ремонта
    [SerializeField]
    private GameObject selctedDescription;  // Контейнер для показа выбраного предмета
    [SerializeField]
    private GameObject unselectedMessage;   // Сообщение о том, что предмет не выбран
    [SerializeField]
    private Image iconSelected;
    [SerializeField]
    private Text nameSelected;
    [SerializeField]
    private Text costSelected;
    [SerializeField]
    private Image stateProgresBar;
    [SerializeField]
    private GameObject fixButton;

    private Item selectedItem;  // Выбранный предмет
    
    void OnEnable()
    {
        selectedItem = null;
        DrawItems();
        DrawContent();
    }

    /// <summary>
    /// Отображаем наши предметы
    /// </summary>
    void DrawItems()
    {
        // Clearing first keeps listeners from piling up across enables and keeps the icons of
        // empty slots hidden.
        ClearSlotsItems();
        // Первый слот
        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot1 != null)
        {
            Item itemInFirstSlot = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>();
            // The lambda captures this Item, so a later click selects it even after the slot
            // changes, until the next redraw.
            itemsForFix[0].GetComponent<Button>().onClick.AddListener(() => SelectItem(itemInFirstSlot));
            itemsForFix[0].Find("Icon").GetComponent<Image>().enabled = true;
            itemsForFix[0].Find("Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>().Icon;
        }

        // Второй слот
        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null)
        {
            Item itemInSecondSlot = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>();
            itemsForFix[1].GetComponent<Button>().onClick.AddListener(() => SelectItem(itemInSecondSlot));
            itemsForFix[1].Find("Icon").GetComponent<Image>().enabled = true;
            itemsForFix[1].Find("Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>().Icon;
        }

        // Комбез
        if (ItemsManager.Instance.ItemsInInventory.Outfit != null)
        {
            Item outfitItem = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>();
            itemsForFix[2].GetComponent<Button>().onClick.AddListener(() => SelectItem(outfitItem));
            itemsForFix[2].Find("Icon").GetComponent<Image>().enabled = true;
            itemsForFix[2].Find("Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>().Icon;
        }
    }

    /// <summary>
    /// Очистка иконок и кнопок
    /// </summary>
    void ClearSlotsItems()
    {
        foreach(Transform itemForFix in itemsForFix)
        {
            itemForFix.GetComponent<Button>().onClick.RemoveAllListeners();
            itemForFix.Find("Icon").GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Рисуем только то, что нужно
    /// </summary>
    void DrawContent()
    {
        // Показываем объект только если предмет выбран
        selctedDescription.SetActive(selectedItem != null);
        // Показываем объект только если предмет не выбран
        unselectedMessage.SetActive(selectedItem == null);

        // Если предмет выбран
        if(selectedItem != null)
        {
            iconSelected.sprite = selectedItem.Icon;
            nameSelected.text = ItemsText.Instance.GetItemName(selectedItem.ID);
            // The "fixPopupCost" text is a format string whose {0} receives the cost.
            costSelected.text = string.Format(UIText.Instance.GetTextFromDict("fixPopupCost"), fixCost);
            stateProgresBar.fillAmount = selectedItem.State;
            // State below 1 hides the button for items that are already fully repaired.
            fixButton.SetActive(fixCost <= PlayerStats.Instance.Money && selectedItem.State < 1);
        }
    }

    /// <summary>
    /// Стоимость ремонта для выбранного предмета
    /// </summary>
    int fixCost
    {
        get
        {
            if(selectedItem == null)
            {
                // Every read inside DrawContent happens only when an item is selected, so this
                // throw marks a call made with no item selected.
                throw new System.NullReferenceException("Has'nt selected item for calculate fixing cost.");
            }
            // The cost is the lost share of the price, rounded up: Cost 50 at State 0.73 gives 50
            // − 36.5 = 13.5, which becomes 14.
            float fixCost = selectedItem.Cost - selectedItem.Cost * selectedItem.State;
            return Mathf.CeilToInt(fixCost);
        }
    }

    /// <summary>
    /// Выбор определённого предмета
    /// </summary>
    void SelectItem(Item selected)
    {
        selectedItem = selected;
        DrawContent();
    }

    /// <summary>
    /// Починить выбранный предмет
    /// </summary>
    public void ButtonFix_Click()
    {
        // Money is taken before State is set to 1, because fixCost depends on State and would drop
        // to 0 afterward.
        PlayerStats.Instance.Money -= fixCost;
        selectedItem.State = 1f;
        selectedItem = null;
        // Re-running OnEnable clears the selection, rebinds the slots and hides the details panel.
        this.OnEnable();
    }
}
