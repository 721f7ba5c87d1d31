using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Inventory panel: draws bag, equipped slots and belt from ItemsManager, and shows a description
/// with up to three action buttons for the selected item. Every redraw rebuilds all slot visuals
/// and click listeners from scratch.
/// </summary>
public class InventoryScreen : MyBehaviour
{
    #region Singleton

    public static InventoryScreen Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        // Instance is assigned in Awake with no check, so the last InventoryScreen to wake becomes
        // the one every caller reaches.
        Instance = this;
    }
    #endregion

    private PlayerStats playerStats;

    [SerializeField]
    private GameObject inventoryPanel;
    [SerializeField]
    private GameObject inventoryMessage;
    [SerializeField]
    private Transform bagContent;
    [SerializeField]
    private Transform selectedContent;
    [SerializeField]
    private Transform slotsContent;
    [SerializeField]
    private Transform beltContent;
    [SerializeField]
    private GameObject gamepadHelp;
    [SerializeField]
    private UnityEngine.UI.Button descButton1;
    [SerializeField]
    private UnityEngine.UI.Button descButton2;
    [SerializeField]
    private UnityEngine.UI.Button descButton3;

    [Header("Audio clips")]
    [SerializeField]
    private AudioClip clipOpenInv;
    [SerializeField]
    private AudioClip clipCloseInv;
    [SerializeField]
    private AudioClip clipSlotClick;
    [SerializeField]
    private AudioClip clipActionUsualy;
    [SerializeField]
    private AudioClip clipActionOutfit;
    [SerializeField]
    private AudioClip clipActionProvision;
    [SerializeField]
    private AudioClip clipActionAmmo;


    [Header("Gamepad controll")]
    [SerializeField]
    private GamepadUIList[] gamepadUILists;

    private Coroutine coroutineTutorialPickAndUse;

    /// <summary>
    /// Opening is a silent no-op while the game is already frozen, the player camera is off, or a
    /// corpse, dialog or notepad panel is visible. Closing has no such guard: it always fires
    /// OnCloseInventory and the close clip, even if the panel is already hidden.
    /// </summary>
    public bool Visbily
    {
        get
        {
            return inventoryPanel.activeInHierarchy;
        }
        set
        {
            if (value)
            {
                if (!GameManager.Instance.FreezeGame && GameUIManager.Instance.playerCamera.enabled && !CorpseItemsPanel.Instance.Visible && !DialogScreen.Instance.IsDialogVisible && !NotepadScreen.Instance.Visible)
                {
                    // Freeze first so nothing in the world changes while DrawItems reads inventory
                    // state.
                    GameManager.Instance.FreezeGame = value;

                    inventoryPanel.SetActive(value);

                    if (value)
                        DrawItems();

                    AudioManager.Instance.PlayUIClip(clipOpenInv);

                    CheckPickAndUseTutorial();
                    // Gamepad focus is set one frame later, not here, so it lands after the panel
                    // has been activated.
                    StartCoroutine(CoroutineSetStartUIList());
                }
            }
            else
            {
                // The tutorial pointer coroutine must stop on close, or it would keep moving the
                // help pointer over a hidden panel.
                if (coroutineTutorialPickAndUse != null)
                    StopCoroutine(coroutineTutorialPickAndUse);
                coroutineTutorialPickAndUse = null;

                // Listeners run before the panel is hidden and the game unfrozen, so they still
                // see the inventory open.
                OnCloseInventory.Invoke();

                GameManager.Instance.FreezeGame = value;
                inventoryPanel.SetActive(value);

                if (value)
                    DrawItems();

                AudioManager.Instance.PlayUIClip(clipCloseInv);
            }
        }
    }

    public UnityEngine.Events.UnityEvent OnCloseInventory = new UnityEngine.Events.UnityEvent();

    void Start()
    {
        // Start resolves this by type. Everything else in this class reads PlayerStats through its
        // Instance.
        playerStats = FindObjectOfType<PlayerStats>();

        // Draws once so every slot starts in a consistent state, then hides the panel until
        // Visbily is set.
        DrawItems();
        inventoryPanel.SetActive(false);
    }

    private void OnEnable()
    {
        gamepadHelp.SetActive(GameSettings.GamepadEnabled);
    }

    private void Update()
    {
        GamepadControll();
    }

    /// <summary>
    /// Clearing must come before drawing. Each Draw method adds onClick listeners, and only
    /// ClearContent removes them, so skipping it would stack duplicate handlers on every redraw.
    /// </summary>
    public void DrawItems()
    {
        if (GameSettings.GamepadEnabled)
            CurrentGamepadControllIndex = 0;

        ClearContent();
        DrawInBag();
        DrawInSlots();
        DrawInBelt();
    }

    #region Draw items

    /// <summary>
    /// Slot index 0 is the outfit, 1 is Weapon1 and 2 is Weapon2. SelectItem, EquipItem and
    /// DeactivingItem all use the same numbering.
    /// </summary>
    private void DrawInSlots()
    {
        if (ItemsManager.Instance.ItemsInInventory.Outfit != null)
        {
            slotsContent.Find("Outfit/Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>().Icon;
            slotsContent.Find("Outfit/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            slotsContent.Find("Outfit").GetComponent<Button>().onClick.AddListener(() => SelectItem(SelectedType.Slot, 0));
            slotsContent.Find("Outfit").GetComponent<Button>().onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipSlotClick));
        }

        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot1 != null)
        {
            slotsContent.Find("Weapon1/Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>().Icon;
            slotsContent.Find("Weapon1/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            slotsContent.Find("Weapon1").GetComponent<Button>().onClick.AddListener(() => SelectItem(SelectedType.Slot, 1));
            slotsContent.Find("Weapon1").GetComponent<Button>().onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipSlotClick));
        }

        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null)
        {
            slotsContent.Find("Weapon2/Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>().Icon;
            slotsContent.Find("Weapon2/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            slotsContent.Find("Weapon2").GetComponent<Button>().onClick.AddListener(() => SelectItem(SelectedType.Slot, 2));
            slotsContent.Find("Weapon2").GetComponent<Button>().onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipSlotClick));
        }
    }

    /// <summary>
    /// Child names are one-based ("Slot1" for list index 0). bagContent needs a SlotN child for
    /// every bag item, or Find returns null and the line throws. CountInBagSlot is read in parallel
    /// with ItemsInBag and must be at least as long.
    /// </summary>
    private void DrawInBag()
    {
        for (int i = 0; i < ItemsManager.Instance.ItemsInInventory.ItemsInBag.Count; i++)
        {
            bagContent.Find("Slot" + (i + 1) + "/Count").GetComponent<Text>().text = "x" + ItemsManager.Instance.ItemsInInventory.CountInBagSlot[i].ToString();
            bagContent.Find("Slot" + (i + 1) + "/Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemsInBag[i].GetComponent<Item>().Icon;
            bagContent.Find("Slot" + (i + 1) + "/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            // The lambda captures this per-iteration copy. Capturing i directly would make every
            // button use the loop's final value of i.
            int index = i;
            bagContent.Find("Slot" + (i + 1)).GetComponent<Button>().onClick.AddListener(() => SelectItem(SelectedType.Bag, index));
            bagContent.Find("Slot" + (i + 1)).GetComponent<Button>().onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipSlotClick));
        }
    }

    private void DrawInBelt()
    {
        for (int i = 0; i < ItemsManager.Instance.ItemsInInventory.ItemsOnBelt.Count; i++)
        {
            beltContent.Find("Slot" + (i + 1) + "/Icon").GetComponent<Image>().sprite = ItemsManager.Instance.ItemsInInventory.ItemsOnBelt[i].GetComponent<Item>().Icon;
            beltContent.Find("Slot" + (i + 1) + "/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 1);
            int index = i;
            beltContent.Find("Slot" + (i + 1)).GetComponent<Button>().onClick.AddListener(() => SelectItem(SelectedType.Belt, index));
            beltContent.Find("Slot" + (i + 1)).GetComponent<Button>().onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipSlotClick));
        }
    }

    #endregion

    /// <summary>
    /// Resets every child, not just the occupied ones, so slots emptied since the last draw do not
    /// keep an old icon or listener. Alpha 0 hides the empty icon.
    /// </summary>
    private void ClearContent()
    {
        for (int i = 0; i < bagContent.childCount; i++)
        {
            bagContent.GetChild(i).Find("Count").GetComponent<Text>().text = string.Empty;
            bagContent.GetChild(i).Find("Icon").GetComponent<Image>().sprite = null;
            bagContent.GetChild(i).Find("Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
            bagContent.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
        }

        ClearSelectedDescription();

        slotsContent.Find("Outfit/Icon").GetComponent<Image>().sprite = null;
        slotsContent.Find("Outfit/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        slotsContent.Find("Outfit").GetComponent<Button>().onClick.RemoveAllListeners();

        slotsContent.Find("Weapon1/Icon").GetComponent<Image>().sprite = null;
        slotsContent.Find("Weapon1/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        slotsContent.Find("Weapon1").GetComponent<Button>().onClick.RemoveAllListeners();

        slotsContent.Find("Weapon2/Icon").GetComponent<Image>().sprite = null;
        slotsContent.Find("Weapon2/Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        slotsContent.Find("Weapon2").GetComponent<Button>().onClick.RemoveAllListeners();

        for (int i = 0; i < beltContent.childCount; i++)
        {
            beltContent.GetChild(i).Find("Icon").GetComponent<Image>().sprite = null;
            beltContent.GetChild(i).Find("Icon").GetComponent<Image>().color = new Color(1, 1, 1, 0);
            beltContent.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    private void ClearSelectedDescription()
    {
        selectedContent.Find("Name").GetComponent<Text>().text = string.Empty;
        selectedContent.Find("Description").GetComponent<Text>().text = string.Empty;
        HideDescriptionButtons();
        selectedContent.Find("Cost").GetComponent<Text>().text = string.Empty;
        selectedContent.Find("StateProgressBar/State").GetComponent<Image>().fillAmount = 0;
    }

    /// <summary>
    /// Slot index 0, 1 or 2 picks outfit, first weapon or second weapon. The chosen slot or list
    /// entry must be non-null, because GetComponent is called on it directly.
    /// </summary>
    private void SelectItem(SelectedType type, int index)
    {
        Item nowItem = new Item();
        switch (type)
        {
            case SelectedType.Bag:
                nowItem = ItemsManager.Instance.ItemsInInventory.ItemsInBag[index].GetComponent<Item>();
                break;
            case SelectedType.Belt:
                nowItem = ItemsManager.Instance.ItemsInInventory.ItemsOnBelt[index].GetComponent<Item>();
                break;
            case SelectedType.Slot:
                if (index == 0)
                {
                    nowItem = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>();
                }
                if (index == 1)
                {
                    nowItem = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>();
                }
                if (index == 2)
                {
                    nowItem = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>();
                }
                break;

        }
        selectedContent.Find("Name").GetComponent<Text>().text = ItemsText.Instance.GetItemName(nowItem.ID);
        selectedContent.Find("Description").GetComponent<Text>().text = DescriptionForSelectedItem(nowItem);
        DrawButtonsForSelectedItem(type, index, nowItem);
        selectedContent.Find("Cost").GetComponent<Text>().text = string.Format(UIText.Instance.GetTextFromDict("inventoryCost"), nowItem.Cost);
        selectedContent.Find("StateProgressBar/State").GetComponent<Image>().fillAmount = nowItem.State;

    }

    /// <summary>
    /// Type checks run in order and the first match wins. Equipment and provisions show their
    /// stats; any other item falls back to its localized description text.
    /// </summary>
    string DescriptionForSelectedItem(Item nowItem)
    {
        if (nowItem is Melee)
        {

            return string.Format("<color=#BBC1FFFF>{0}: {1}\n{2}: {3}</color>", UIText.Instance.GetTextFromDict("inventoryDamage"), (nowItem as Melee).Damage,
                UIText.Instance.GetTextFromDict("inventoryInterval"), (nowItem as Melee).Interval);
        }
        if (nowItem is Ranged)
        {
            return string.Format("<color=#BBC1FFFF>{0}: {1}\n{2}: {3}\n{4}: {5}</color>", UIText.Instance.GetTextFromDict("inventoryDamage"), (nowItem as Ranged).Damage,
                UIText.Instance.GetTextFromDict("inventoryInterval"), (nowItem as Ranged).Interval,
                UIText.Instance.GetTextFromDict("inventoryAccuracy"), (nowItem as Ranged).Accuracy);
        }
        if (nowItem is Provision)
        {
            // A provision shows hunger recovery when that value is non-zero, and health recovery
            // only otherwise.
            if ((nowItem as Provision).HungryRecovery != 0)
                return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryHungry"), (nowItem as Provision).HungryRecovery);
            return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryHealth"), (nowItem as Provision).HealthRecovery);
        }
        if (nowItem is Outfit)
        {
            return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryGuard"), (nowItem as Outfit).Guard);
        }
        return ItemsText.Instance.GetItemDescription(nowItem.ID);
    }

    /// <summary>
    /// Button 3 is Drop, button 2 is only the second weapon slot, and button 1 is the primary
    /// action. Each block clears button 1's listeners before adding its own, so if an item matches
    /// several types, the last block wins.
    /// </summary>
    private void DrawButtonsForSelectedItem(SelectedType type, int index, Item item)
    {
        HideDescriptionButtons();

        bool canDrop = true;
        if (item is NoUse)
        {
            // NoUse and Sprout items can opt out of dropping through IsDroped. Every other item
            // type is always droppable.
            canDrop = (item as NoUse).IsDroped;
        }
        if (item is Sprout)
        {
            canDrop = (item as Sprout).IsDroped;
        }
        if (canDrop)
        {
            descButton3.gameObject.SetActive(true);
            descButton3.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryDrop");
            descButton3.onClick.RemoveAllListeners();

            var _type = type;
            var _index = index;
            descButton3.onClick.AddListener(() => ItemsManager.Instance.DropItem(_type, _index));
            descButton3.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionUsualy));
        }

        if (item is Sprout && PlantingArea.Instance.InLandingZone)
        {
            descButton1.gameObject.SetActive(true);
            descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryLand");
            descButton1.onClick.RemoveAllListeners();

            // Planting support is checked when the item is selected, not when the button is
            // clicked. The Land button stays visible either way and shows a message when planting
            // is not possible.
            if (PlantingArea.Instance.PlantSupport())
            {
                var _newSprout = item as Sprout;
                var _type = type;
                var _index = index;
                descButton1.onClick.AddListener(() => PlantingArea.Instance.LandingPlant(_newSprout));
                // The sprout object is captured before it is removed from the inventory, so
                // LandingPlant receives it regardless of the removal.
                descButton1.onClick.AddListener(() => ItemsManager.Instance.RemoveFromInventory(_type, _index));
                descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionUsualy));
            }
            else
            {
                descButton1.onClick.AddListener(() => ShowImposibleLanding());
                descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionUsualy));
            }
        }

        if (item is Weapon)
        {
            if (type == SelectedType.Bag)
            {
                descButton1.gameObject.SetActive(true);
                descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryInFirstSlot");
                descButton1.onClick.RemoveAllListeners();
                descButton2.gameObject.SetActive(true);
                descButton2.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryInSecondSlot");
                descButton2.onClick.RemoveAllListeners();

                int _index = index;
                descButton1.onClick.AddListener(() => ItemsManager.Instance.EquipItem(_index, 1));
                descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionUsualy));
                descButton2.onClick.AddListener(() => ItemsManager.Instance.EquipItem(_index, 2));
                descButton2.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionUsualy));
            }
            if (type == SelectedType.Slot)
            {
                descButton1.gameObject.SetActive(true);
                descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryDeactive");
                descButton1.onClick.RemoveAllListeners();

                int _index = index;
                descButton1.onClick.AddListener(() =>
                {
                    // A false return from DeactivingItem shows the no-free-space message instead
                    // of the action clip.
                    if (!ItemsManager.Instance.DeactivingItem(_index))
                        ShowNoFreeSpaceMessage();
                    else
                        AudioManager.Instance.PlayUIClip(clipActionUsualy);
                });
            }
        }

        if (item is Outfit)
        {
            if (type == SelectedType.Bag)
            {
                descButton1.gameObject.SetActive(true);
                descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryEqiup");
                descButton1.onClick.RemoveAllListeners();

                int _index = index;
                descButton1.onClick.AddListener(() => ItemsManager.Instance.EquipItem(_index, 0));
                descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionOutfit));
            }
            if (type == SelectedType.Slot)
            {
                descButton1.gameObject.SetActive(true);
                descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryDeactive");
                descButton1.onClick.RemoveAllListeners();

                int _index = index;
                descButton1.onClick.AddListener(() =>
                {
                    if (!ItemsManager.Instance.DeactivingItem(_index))
                    {
                        ShowNoFreeSpaceMessage();
                        AudioManager.Instance.PlayUIClip(clipActionOutfit);
                    }
                    else
                        AudioManager.Instance.PlayUIClip(clipActionUsualy);
                });
            }
        }

        if (item is Provision && type == SelectedType.Bag)
        {
            // Only bag provisions marked AviableToUse get a Use button. Provisions elsewhere show
            // only Drop.
            if ((item as Provision).AviableToUse)
            {
                int _index = index;
                descButton1.gameObject.SetActive(true);
                descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryUse");
                descButton1.onClick.RemoveAllListeners();
                descButton1.onClick.AddListener(() => ItemsManager.Instance.UseProvision(_index));
                descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionProvision));

            }
        }

        // Ammo moves between bag and belt. The same button 1 is labelled by direction.
        if (item is Ammo)
        {
            int _index = index;

            switch (type)
            {
                case SelectedType.Bag:
                    descButton1.gameObject.SetActive(true);
                    descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryOnBelt");
                    descButton1.onClick.RemoveAllListeners();
                    descButton1.onClick.AddListener(() => ItemsManager.Instance.MoveToBeltFromBag(_index));
                    descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionAmmo));
                    break;
                case SelectedType.Belt:
                    descButton1.gameObject.SetActive(true);
                    descButton1.transform.Find("Text").GetComponent<Text>().text = UIText.Instance.GetTextFromDict("inventoryToBag");
                    descButton1.onClick.RemoveAllListeners();
                    descButton1.onClick.AddListener(() => ItemsManager.Instance.MoveToBagFromBelt(_index));
                    descButton1.onClick.AddListener(() => AudioManager.Instance.PlayUIClip(clipActionAmmo));
                    break;
            }

        }

    }

    #region Inventory messages

    private void ShowImposibleLanding()
    {
        ShowInventoryHelp(UIText.Instance.GetTextFromDict("inventoryNoLand"), 2);
    }

    public void ShowNoFreeSpaceMessage()
    {
        ShowInventoryHelp(UIText.Instance.GetTextFromDict("inventoryNoFreeSpace"), 2);
    }

    /// <summary>
    /// Counts down in scaled frame time. The message hides after roughly `time` seconds of
    /// Time.deltaTime, e.g. 2 for the canned messages.
    /// </summary>
    System.Collections.IEnumerator DoInventoryHelp(string content, float time)
    {
        float timer = time;
        inventoryMessage.SetActive(true);
        inventoryMessage.GetComponent<Text>().text = content;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        inventoryMessage.SetActive(false);
    }

    public void ShowInventoryHelp(string content, float time)
    {
        // This stops every coroutine on this behaviour: the previous message, the tutorial pointer
        // and the pending gamepad focus. The tutorial handle is cleared so it can be restarted
        // while the panel is visible.
        StopAllCoroutines();
        coroutineTutorialPickAndUse = null;
        if (Visbily)
            CheckPickAndUseTutorial();
        StartCoroutine(DoInventoryHelp(content, time));
    }

    private void HideDescriptionButtons()
    {
        descButton1.gameObject.SetActive(false);
        descButton2.gameObject.SetActive(false);
        descButton3.gameObject.SetActive(false);
    }

    #endregion

    #region Pick and Use Tutorial

    /// <summary>
    /// The tutorial only runs during the StartGame story phase. The null check keeps it from
    /// starting a second copy of the pointer coroutine.
    /// </summary>
    private void CheckPickAndUseTutorial()
    {
        if (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.StartGame)
        {
            if (coroutineTutorialPickAndUse == null)
                coroutineTutorialPickAndUse = StartCoroutine(CoroutineTutorialPickAndUse());
        }
        else
        {
            if (coroutineTutorialPickAndUse != null)
                StopCoroutine(coroutineTutorialPickAndUse);
            coroutineTutorialPickAndUse = null;
        }
    }

    /// <summary>
    /// Runs until no tutorial item remains anywhere in the inventory. It points at the action
    /// button once one is shown, otherwise at the first bag slot.
    /// </summary>
    private System.Collections.IEnumerator CoroutineTutorialPickAndUse()
    {
        while (InventoryContainTutorialItems)
        {
            if (descButton1.gameObject.activeInHierarchy)
            {
                GameUIManager.Instance.SetHelpPointerScreenPosition(descButton1.transform.position);
            }
            else
            {
                GameUIManager.Instance.SetHelpPointerScreenPosition(bagContent.Find("Slot1").transform.position);
            }
            // Real-time wait, so the pointer keeps updating regardless of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.5f);
        }
        coroutineTutorialPickAndUse = null;
    }

    private bool InventoryContainTutorialItems { get { foreach (var itemID in PickMedAndPipe.NeedToPickItemsID) { if (ItemsManager.Instance.ContainItemAnywhere(itemID)) return true; } return false; } }

    #endregion

    private System.Collections.IEnumerator CoroutineSetStartUIList()
    {
        if (!GameSettings.GamepadEnabled)
            yield break;

        yield return new WaitForEndOfFrame();
        CurrentGamepadControllIndex = 0;
    }

    #region Gamepad controll

    /// <summary>
    /// Gamepad button 3 cycles focus. It skips lists with nothing to focus: 0 bag (always), 1
    /// equipped slots, 2 description buttons, 3 belt. Because case 0 always matches, the search
    /// always ends. Any list index above 3 has no case and is skipped.
    /// </summary>
    private void GamepadControll()
    {
        if (GameSettings.GamepadEnabled && Input.GetKeyDown("joystick button 3"))
        {
            int next = CurrentGamepadControllIndex;
            bool nextFound = false;
            while (!nextFound)
            {
                next++;
                if (next >= gamepadUILists.Length)
                    next = 0;

                switch (next)
                {
                    case 0:
                        nextFound = true;
                        break;
                    case 1:
                        nextFound = ItemsManager.Instance.ItemsInInventory.ItemInSlot1 != null || ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null || ItemsManager.Instance.ItemsInInventory.Outfit != null;
                        break;
                    case 2:
                        nextFound = descButton1.IsActive() || descButton2.IsActive() || descButton3.IsActive();
                        break;
                    case 3:
                        nextFound = ItemsManager.Instance.ItemsInInventory.ItemsOnBelt.Count > 0;
                        break;
                        
                }
            }
            CurrentGamepadControllIndex = next;
        }
    }

    /// <summary>
    /// Exactly one list holds control. The getter returns the first list with control, or -1 if
    /// none does; from -1 the cycle in GamepadControll starts at 0.
    /// </summary>
    private int CurrentGamepadControllIndex
    {
        get
        {
            for(int i = 0; i < gamepadUILists.Length; i++)
            {
                if (gamepadUILists[i].ControllAviable)
                    return i;
            }
            return -1;
        }

        set
        {
            foreach(var list in gamepadUILists)
            {
                list.ControllAviable = false;
            }
            gamepadUILists[value].ControllAviable = true;
        }
    }
    #endregion
}
