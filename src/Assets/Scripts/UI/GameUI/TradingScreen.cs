/*
 * Runs the trade window between the player and a named trader. Open loads that trader's XML from
 * Resources and fills up to twenty trader slots and twenty bag slots. Clicking a slot fills the
 * description panel, whose action button then buys or sells the chosen count. Money and inventory
 * change through PlayerStats and ItemsManager, and both grids are redrawn after each trade. A
 * finished rewarded ad pays 1 to 3 money and locks the offer for 20 minutes; the unlock time is
 * kept in bonuses.xml under persistentDataPath, tied to the device identifier, and two coroutines
 * started in Awake poll every half second to update the ad controls.
 */
using NuclearSunset.Behaviour.Inventory.Types;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using System.IO;
using Item = NuclearSunset.Behaviour.Inventory.Types.Item;
using UnityEngine.Advertisements;
using System;

/// <summary>
/// Singleton-style trading controller; Instance points at the last instance that ran Awake.
/// </summary>
public class TradingScreen : MyBehaviour
{
    [Header("General")]
    [SerializeField]
    GameObject tradingScreen;
    [SerializeField]
    AudioClip audioClipSlot;
    [SerializeField]
    [Header("Info")]
    Text traderMoney;
    [SerializeField]
    Text playerMoney;
    [SerializeField]
    Text traderName;
    [SerializeField]
    Text alert;

    [SerializeField]
    [Header("Slots")]
    Transform traderItems;
    [SerializeField]
    Transform playerItems;

    [Header("Description")]
    [SerializeField]
    Text itemName;
    [SerializeField]
    Text itemDescription;
    [SerializeField]
    Text itemCost;
    [SerializeField]
    Image itemIcon;
    [SerializeField]
    Button actionSelected;
    [SerializeField]
    Text countItems;
    [SerializeField]
    GameObject minCount;
    [SerializeField]
    GameObject plusCount;

    /// <summary>
    /// Upper bound of the count selector when buying from the trader; when selling, the bound is
    /// the stack size of the chosen bag slot.
    /// </summary>
    [SerializeField]
    int maxItemsCount = 10;

    [SerializeField]
    [Header("Ads popup")]
    GameObject adsPropositionContent;
    [SerializeField]
    GameObject adsResultContent;
    [SerializeField]
    GameObject adsRemaningCaption;
    [SerializeField]
    GameObject adsButtonShow;
    [SerializeField]
    Color adsButtonColorAvailable;
    [SerializeField]
    Color adsButtonColorUnavailable;

    /// <summary>
    /// Trader key: it is shown as the trader name and also names the XML asset under
    /// Resources/Trading, so it must be set before either load runs.
    /// </summary>
    string npcID;
    /// <summary>
    /// Item shown in the description panel; it is null between trades and after each buy or sell.
    /// </summary>
    Item selected;
    TypeSelected typeSelected;
    /// <summary>
    /// Index of the clicked slot: a bag index when typeSelected is Player, or an index into
    /// tradingRange when it is NPC. currentMax reads it only in the Player case.
    /// </summary>
    int indexInPlayer;
    /// <summary>
    /// Items the trader offers, in the order of the range node's children; slot i+1 shows entry i.
    /// </summary>
    Item[] tradingRange;
    /// <summary>
    /// Optional deny-list and allow-list of item IDs the trader will buy; null means that list is
    /// absent from the XML and imposes no rule.
    /// </summary>
    List<string> notBuyItems;
    List<string> buyListItems;
    /// <summary>
    /// In-memory copy of the persisted unlock time, so the half-second timer does not reread and
    /// decrypt the file on every tick.
    /// </summary>
    DateTime nowAvailableDateBonusUse;
    /// <summary>
    /// Pending hide timer for the alert, kept so that a newer warning can cancel it and get a full
    /// two seconds.
    /// </summary>
    Coroutine coroutineHideWarning;

    public static TradingScreen Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        // Reading the property loads the saved time from disk once; a missing or rejected file
        // yields DateTime.Now, which makes the bonus available at once.
        this.nowAvailableDateBonusUse = this.dateAvailableBonusUse;
        StartCoroutine(this.CoroutineAdsTimer());
        StartCoroutine(this.CoroutineButtonAdsText());
    }

#region MonoBehaviour
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }
#endregion

#region public
    public void Close()
    {
        tradingScreen.SetActive(false);
    }

    /// <summary>
    /// Order matters here: npcID must be set before the lists and range load, and the buy lists
    /// must load before DrawPlayerItems, because CapableBuy reads them to colour and wire each bag
    /// slot.
    /// </summary>
    public void Open(string npcName)
    {
        tradingScreen.SetActive(true);
        this.ShowAdsPropositionContent();

        npcID = npcName;
        traderName.text = npcName;
        selected = null;

        ClearWarning();
        LoadListsOfItems();
        DrawTraderItems();
        DrawPlayerItems();
        ClearDescription();
    }

    void LoadListsOfItems()
    {
        // Reset first so that lists from the previous trader do not carry over when this trader's
        // XML lacks the node.
        notBuyItems = null;
        buyListItems = null;

        var tradingData = Resources.Load<TextAsset>("Trading/" + npcID);
        var document = new XmlDocument();
        // With no resolver, XmlDocument does not fetch external DTDs or entities referenced by the
        // text.
        document.XmlResolver = null;
        document.LoadXml(tradingData.text);

        var notListNode = document.SelectSingleNode("section/notBuy");
        if (notListNode != null)
        {
            notBuyItems = new List<string>();
            foreach(XmlNode child in notListNode.ChildNodes)
            {
                // Each child of the list node must have an id attribute; its value is compared
                // with Item.ID in CapableBuy.
                notBuyItems.Add(child.Attributes["id"].Value);
            }
        }

        var buyListNode = document.SelectSingleNode("section/buyList");
        if (buyListNode != null)
        {
            buyListItems = new List<string>();
            foreach(XmlNode child in buyListNode.ChildNodes)
            {
                buyListItems.Add(child.Attributes["id"].Value);
            }
        }
    }
    /// <summary>
    /// Rereads the trader XML on every call, so each redraw rebuilds tradingRange from
    /// section/range, loading each child's id from Resources/Items.
    /// </summary>
    void LoadItemsRange()
    {
        var itemsData = Resources.Load<TextAsset>("Trading/" + npcID);
        var document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(itemsData.text);

        var list = new List<Item>();
        var itemsNode = document.SelectSingleNode("section/range");

        foreach(XmlNode child in itemsNode.ChildNodes)
        {
            list.Add(Resources.Load<Item>("Items/" + child.Attributes["id"].Value));
        }

        tradingRange = list.ToArray();
    }
    void DrawTraderItems()
    {
        // Clearing first removes the previous listeners, so each slot has exactly one click
        // handler after the redraw.
        this.ClearTraderItems();
        this.LoadItemsRange();

        for (int i = 0; i < tradingRange.Length; ++i)
        {
            // Slot names are 1-based: range index 0 maps to child "Slot1".
            var slot = traderItems.Find("Slot" + (i + 1));
            slot.Find("Icon").GetComponent<Image>().sprite = tradingRange[i].Icon;
            slot.Find("Icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

            // Copy the loop variable so that each lambda captures its own index and not the final
            // value of i.
            int index = i;
            slot.GetComponent<Button>().onClick.AddListener(() => {
                SelectItem(TypeSelected.NPC, index);
                AudioManager.Instance.PlayUIClip(audioClipSlot);
            });
        }
    }

    void DrawPlayerItems()
    {
        this.ClearPlayerItems();
        
        for (int i = 0; i < ItemsManager.Instance.ItemsInInventory.ItemsInBag.Count; ++i)
        {
            var item = ItemsManager.Instance.ItemsInInventory.ItemsInBag[i].GetComponent<Item>();
            var slot = playerItems.Find("Slot" + (i + 1));
            // The stack size from CountInBagSlot is shown as, for example, "x3".
            slot.Find("Count").GetComponent<Text>().text = "x" + ItemsManager.Instance.ItemsInInventory.CountInBagSlot[i];
            slot.Find("Icon").GetComponent<Image>().sprite = item.Icon;
            // Items the trader will not take are tinted dark red, and clicking them only clears
            // the description instead of selecting them.
            slot.Find("Icon").GetComponent<Image>().color = this.CapableBuy(item) ? new Color(1f, 1f, 1f, 1f) : new Color(0.75f, 0f, 0f, 1f);

            if(this.CapableBuy(item))
            {
                int index = i;
                slot.GetComponent<Button>().onClick.AddListener(() => {
                    SelectItem(TypeSelected.Player, index);
                    AudioManager.Instance.PlayUIClip(audioClipSlot);
                });
            }
            else
            {
                slot.GetComponent<Button>().onClick.AddListener(ClearDescription);
            }
        }

        // Redrawn here so the balance shown after a sale, purchase or ad reward is current.
        playerMoney.text = PlayerStats.Instance.Money.ToString();
    }

    /// <summary>
    /// Always walks all twenty slots, hiding icons through zero alpha rather than removing sprites,
    /// and strips every click listener.
    /// </summary>
    void ClearTraderItems()
    {
        this.traderMoney.text = string.Empty;

        for (int i = 1; i <= 20; ++i)
        {
            var slot = traderItems.Find("Slot" + i);
            slot.GetComponent<Button>().onClick.RemoveAllListeners();
            slot.Find("Icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
    }

    void ClearPlayerItems()
    {
        playerMoney.text = string.Empty;

        for (int i = 1; i <= 20; ++i)
        {
            var slot = playerItems.Find("Slot" + i);
            slot.GetComponent<Button>().onClick.RemoveAllListeners();
            slot.Find("Icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            slot.Find("Count").GetComponent<Text>().text = string.Empty;
        }
    }

    /// <summary>
    /// Hides the action button and count controls, so no buy or sell can fire until a slot is
    /// selected again.
    /// </summary>
    void ClearDescription()
    {
        itemName.text = string.Empty;
        itemCost.text = string.Empty;
        itemDescription.text = string.Empty;
        itemIcon.color = new Color(1f, 1f, 1f, 0f);
        actionSelected.onClick.RemoveAllListeners();
        actionSelected.gameObject.SetActive(false);

        minCount.SetActive(false);
        plusCount.SetActive(false);
        countItems.text = string.Empty;
    }

    void SelectItem(TypeSelected type, int index)
    {
        switch (type)
        {
            case TypeSelected.Player:
                selected = ItemsManager.Instance.ItemsInInventory.ItemsInBag[index].GetComponent<Item>();
                break;
            case TypeSelected.NPC:
                selected = tradingRange[index];
                break;
        }

        // Saved for both sides, since SaleSelected and currentMax need the bag index of a player
        // item.
        indexInPlayer = index;
        typeSelected = type;
        DrawDescription();
    }

    void DrawDescription()
    {
        itemName.text = ItemsText.Instance.GetItemName(selected.ID);
        // The buy price is written first, then replaced with the sale price when the selection
        // came from the bag.
        itemCost.text = string.Format(UIText.Instance.GetTextFromDict("inventoryCost"), selected.Cost);

        if (typeSelected == TypeSelected.Player)
        {
            itemCost.text = string.Format(UIText.Instance.GetTextFromDict("inventoryCost"), this.costSaleItem);
        }

        itemDescription.text = this.GetFullDescription();
        itemIcon.sprite = selected.Icon;
        itemIcon.color = new Color(1f, 1f, 1f, 1f);
        minCount.SetActive(true);
        plusCount.SetActive(true);
        // Each new selection restarts the count at one; the plus and minus handlers parse this
        // text back.
        countItems.text = "1";

        actionSelected.gameObject.SetActive(true);
        // Listeners are removed before adding, otherwise repeated selections would stack several
        // buy or sell calls on one click.
        actionSelected.onClick.RemoveAllListeners();

        if (typeSelected == TypeSelected.Player)
        {
            actionSelected.onClick.AddListener(SaleSelected);
        }
        else
        {
            actionSelected.onClick.AddListener(BuySelected);
        }

        actionSelected.onClick.AddListener(GameUIManager.Instance.PlayButtonSound);
        actionSelected.transform.Find("Text").GetComponent<Text>().text = (typeSelected == TypeSelected.Player) ? UIText.Instance.GetTextFromDict("tradingSell") : UIText.Instance.GetTextFromDict("tradingBuy");
    }

    /// <summary>
    /// Sale price per unit, floored: Cost 10 and State 0.75 give 7.5, which becomes 7.
    /// </summary>
    int costSaleItem
    {
        get
        {
            return Mathf.FloorToInt(this.selected.Cost * this.selected.State);
        }
    }

    /// <summary>
    /// Weapons, provisions and outfits show stat lines in a rich-text colour tag; any other item
    /// falls back to its text description.
    /// </summary>
    string GetFullDescription()
    {
        if (selected is Melee)
        {
            return string.Format("<color=#BBC1FFFF>{0}: {1}\n{2}: {3}</color>", UIText.Instance.GetTextFromDict("inventoryDamage"), (selected as Melee).Damage, UIText.Instance.GetTextFromDict("inventoryInterval"), (selected as Melee).Interval);
        }
        else if (selected is Ranged)
        {
            return string.Format("<color=#BBC1FFFF>{0}: {1}\n{2}: {3}\n{4}: {5}</color>", UIText.Instance.GetTextFromDict("inventoryDamage"), (selected as Ranged).Damage, UIText.Instance.GetTextFromDict("inventoryInterval"), (selected as Ranged).Interval, UIText.Instance.GetTextFromDict("inventoryAccuracy"), (selected as Ranged).Accuracy);
        }
        else if (selected is Provision)
        {
            // Provisions show either hunger or health recovery, with hunger taking priority
            // whenever it is nonzero.
            if ((selected as Provision).HungryRecovery != 0)
                return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryHungry"), (selected as Provision).HungryRecovery);

            return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryHealth"), (selected as Provision).HealthRecovery);
        }
        else if (selected is Outfit)
        {
            return string.Format("<color=#BBC1FFFF>{0}: {1}</color>", UIText.Instance.GetTextFromDict("inventoryGuard"), (selected as Outfit).Guard);
        }

        return ItemsText.Instance.GetItemDescription(selected.ID);
    }
    #endregion

#region buttons-customizers
    /// <summary>
    /// The count is clamped to the range 1 through currentMax, and the cost line shows the total.
    /// For example, selling a stack of 3 worth 7 each stops at 3 and shows 21.
    /// </summary>
    public void PlusItemsCount()
    {
        int count = int.Parse(countItems.text);
        count++;
        count = Mathf.Clamp(count, 1, currentMax);
        countItems.text = count.ToString();
        itemCost.text = string.Format(UIText.Instance.GetTextFromDict("inventoryCost"), count * (typeSelected == TypeSelected.Player ? costSaleItem : selected.Cost));
    }

    /// <summary>
    /// Mirror of PlusItemsCount; the clamp keeps the count from dropping below one.
    /// </summary>
    public void MinItemsCount()
    {
        int count = int.Parse(countItems.text);
        count--;
        count = Mathf.Clamp(count, 1, currentMax);
        countItems.text = count.ToString();
        itemCost.text = string.Format(UIText.Instance.GetTextFromDict("inventoryCost"), count * (typeSelected == TypeSelected.Player ? costSaleItem : selected.Cost));
    }

    /// <summary>
    /// Buying is capped by maxItemsCount, while selling is capped by the number of items stacked in
    /// the chosen bag slot.
    /// </summary>
    int currentMax
    {
        get
        {
            if (typeSelected == TypeSelected.NPC)
                return this.maxItemsCount;
            
            return ItemsManager.Instance.ItemsInInventory.CountInBagSlot[indexInPlayer];
        }
    }

    #endregion

#region buttons

    /// <summary>
    /// Money is credited first, then one item is removed from the same bag slot per unit sold,
    /// before the panel is cleared and both grids are redrawn.
    /// </summary>
    void SaleSelected()
    {
        int count = int.Parse(countItems.text);
        int cost = costSaleItem * count;
        PlayerStats.Instance.Money += cost;

        for (int i = 0; i < count; ++i)
        {
            ItemsManager.Instance.RemoveFromInventory(SelectedType.Bag, indexInPlayer);
        }

        selected = null;
        ClearDescription();
        DrawPlayerItems();
        DrawTraderItems();
    }

    /// <summary>
    /// Nothing changes unless both checks pass: money must cover count times Cost, and ItemsManager
    /// must accept the whole batch, which is passed as count copies of the item. Only then is money
    /// deducted and the items moved into the bag.
    /// </summary>
    void BuySelected()
    {
        int count = int.Parse(this.countItems.text);
        int cost = selected.Cost * count;
        if (PlayerStats.Instance.Money < cost)
        {
            ShowWarning(UIText.Instance.GetTextFromDict("tradingNotMoney"));
            return;
        }

        List<Item> itemsToAdd = new List<Item>();
        for (int i = 0; i < count; ++i)
        {
            itemsToAdd.Add(selected);
        }

        if (ItemsManager.Instance.CapableAddItems(itemsToAdd.ToArray()) == false)
        {
            ShowWarning(UIText.Instance.GetTextFromDict("tradingNotSpace"));
            return;
        }

        PlayerStats.Instance.Money -= cost;

        for (int i = 0; i < count; ++i)
        {
            // Each unit is moved through the item's cacheGameObject, once per unit bought.
            ItemsManager.Instance.MoveToBag(selected.cacheGameObject);
        }
        AnalyticsHelper.Instance.SendEvent(AnalyticsHelper.EventType.BuyItem, selected.ID, count);
        
        selected = null;
        ClearDescription();
        DrawPlayerItems();
        DrawTraderItems();
    }

    #endregion

    /// <summary>
    /// An item can be sold only if IsDroped is true, it is not on the deny-list, and it appears on
    /// the allow-list when one exists. For example, with the allow-list set to "knife", a droppable
    /// "bread" is refused.
    /// </summary>
    bool CapableBuy(Item item)
    {
        if (item.IsDroped == false)
        {
            return false;
        }

        if (this.notBuyItems != null)
        {
            if (this.notBuyItems.Contains(item.ID))
                return false;
        }

        if (this.buyListItems != null)
        {
            if (this.buyListItems.Contains(item.ID) == false)
                return false;
        }
        return true;
    }

    void ShowWarning(string text)
    {
        // Repeating the text already shown neither resets nor extends its timer; a different text
        // restarts the two-second hide.
        if (alert.text != text)
        {
            alert.text = text;
            if (coroutineHideWarning != null)
                StopCoroutine(coroutineHideWarning);
            coroutineHideWarning = StartCoroutine(WaitHideWarning());
        }
    }

    IEnumerator WaitHideWarning()
    {
        // Realtime wait, so the alert still clears when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(2f);
        alert.text = string.Empty;
    }

    void ClearWarning()
    {
        alert.text = string.Empty;
    }

#region Ads features
    void ShowAdsPropositionContent()
    {
        this.adsPropositionContent.SetActive(true);
        this.adsResultContent.SetActive(false);
    }

    IEnumerator CoroutineAdsTimer()
    {
        // Seeding lastValue with the opposite value forces the first loop pass to set the button
        // and caption visibility.
        bool availableToBonusUse = this.nowAvailableDateBonusUse <= DateTime.Now;
        bool lastValue = !availableToBonusUse;

        while(true)
        {
            if(lastValue != availableToBonusUse)
            {
                adsButtonShow.SetActive(availableToBonusUse);
                adsRemaningCaption.SetActive(!availableToBonusUse);
                lastValue = availableToBonusUse;
            }

            // The countdown text is refreshed only while the caption is actually visible.
            if(!availableToBonusUse && adsRemaningCaption.activeInHierarchy)
            {
                adsRemaningCaption.GetComponent<Text>().text = string.Format(UIText.Instance.GetTextFromDict("tradingRemaningToBonus"), this.leftToWaitTime);
            }

            availableToBonusUse = this.nowAvailableDateBonusUse <= DateTime.Now;

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    /// <summary>
    /// Formats minutes and seconds of the remaining time. Five minutes three seconds gives "05:03",
    /// 42 seconds gives "00:42", and once the time has passed the result is empty. TimeSpan.Minutes
    /// is only the minutes component, so hours are not counted.
    /// </summary>
    string leftToWaitTime
    {
        get
        {
            TimeSpan remaining = this.nowAvailableDateBonusUse - DateTime.Now;

            bool hasMinutes = (remaining.Minutes > 0);
            bool hasSeconds = (remaining.Seconds > 0);

            if (hasMinutes)
                return string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
            else if(hasSeconds)
                return string.Format("00:{0:00}", remaining.Seconds); 
            else
                return string.Empty;
        }
    }

    IEnumerator CoroutineButtonAdsText()
    {
        // Opposite seeding again forces a first refresh of the label and colour.
        bool nowAvailable = Advertisement.IsReady(GameSettings.RewardedAdsKey);
        bool lastValue = !nowAvailable;

        while(true)
        {
            // lastValue changes only while the button is in the active hierarchy, so a change that
            // happens while it is hidden is applied once it becomes visible.
            if(lastValue != nowAvailable && adsButtonShow.activeInHierarchy)
            {
                adsButtonShow.transform.Find("Text").GetComponent<Text>().text = nowAvailable ? 
                    UIText.Instance.GetTextFromDict("tradingGetMoneyForAds") : 
                    UIText.Instance.GetTextFromDict("needInternet");
                adsButtonShow.transform.Find("Text").GetComponent<Text>().color = nowAvailable ? 
                    adsButtonColorAvailable : 
                    adsButtonColorUnavailable;

                lastValue = Advertisement.IsReady(GameSettings.RewardedAdsKey);
            }

            nowAvailable = Advertisement.IsReady(GameSettings.RewardedAdsKey);

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    public void ButtonAdsForMoney_Click()
    {
        // The click does nothing when no rewarded ad is ready for the configured placement.
        if(Advertisement.IsReady(GameSettings.RewardedAdsKey))
        {
            var options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };

            Advertisement.Show(GameSettings.RewardedAdsKey, options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a fully watched ad pays; skipped or failed results leave money and the timer
        // unchanged.
        if (result == ShowResult.Finished)
        {
            // The integer overload of Random.Range excludes its maximum, so the reward is 1, 2 or
            // 3.
            byte countMoney = (byte)UnityEngine.Random.Range(1, 4);

            PlayerStats.Instance.Money += countMoney;
            this.DrawPlayerItems();

            this.GotMoneysForAdsMessage(countMoney);
            // The unlock time is persisted to the file and copied to the cached field, which the
            // timer coroutine polls.
            this.dateAvailableBonusUse = DateTime.Now.AddMinutes((double)minutesBetweenUsingBonus);
            this.nowAvailableDateBonusUse = this.dateAvailableBonusUse;
        }
    }

    private void GotMoneysForAdsMessage(byte countMoney)
    {
        this.adsPropositionContent.SetActive(false);
        this.adsResultContent.SetActive(true);
        adsResultContent.transform.Find("Description").GetComponent<Text>().text = string.Format(UIText.Instance.GetTextFromDict("tradingAdsResult"), countMoney, minutesBetweenUsingBonus);
    }

#endregion

#region Getting bonus with delay
    /// <summary>
    /// Lockout after each rewarded ad, used both to set the unlock time and in the result message.
    /// </summary>
    const int minutesBetweenUsingBonus = 20;

    DateTime dateAvailableBonusUse
    {
        get
        {
            string value = GetValueFromFile("dateForUseBonus");
            if (value != null)
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture);

            return DateTime.Now;
        }

        set
        {
            SetValueToFile("dateForUseBonus", value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Returns null when the file is missing, when the key is absent, or when the stored deviceKey
    /// differs from this device; in the last case the file is also deleted.
    /// </summary>
    static string GetValueFromFile(string keyName)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        if (File.Exists(Application.persistentDataPath + "/bonuses.xml"))
        {
            using (var reader = new StreamReader(Application.persistentDataPath + "/bonuses.xml"))
            {
                // The file contents pass through ProtectionManager.Decrypt before being parsed as
                // XML.
                document.LoadXml(ProtectionManager.Decrypt(reader.ReadToEnd()));
            }

            if (document.SelectSingleNode("section/deviceKey").Attributes["value"].Value != SystemInfo.deviceUniqueIdentifier)
            {
                File.Delete(Application.persistentDataPath + "/bonuses.xml");
                return null;
            }

            var parameter = document.SelectSingleNode("section/" + keyName);
            if (parameter != null)
                return parameter.Attributes["value"].Value;
        }

        return null;
    }

    /// <summary>
    /// Builds a new document holding only section/deviceKey when no file exists, or loads the
    /// existing one. It then sets or adds a keyName element with a value attribute and writes the
    /// whole document back through ProtectionManager.Encrypt.
    /// </summary>
    static void SetValueToFile(string keyName, object value)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        if (!File.Exists(Application.persistentDataPath + "/bonuses.xml"))
        {
            XmlNode section = document.CreateNode(XmlNodeType.Element, "section", string.Empty);
            document.AppendChild(section);

            XmlNode deviceKeyNode = document.CreateNode(XmlNodeType.Element, "deviceKey", string.Empty);

            XmlAttribute deviceKeyNodeAttribute = document.CreateAttribute("value");
            deviceKeyNodeAttribute.Value = SystemInfo.deviceUniqueIdentifier;
            deviceKeyNode.Attributes.Append(deviceKeyNodeAttribute);
            section.AppendChild(deviceKeyNode);
        }
        else
        {
            using (var reader = new StreamReader(Application.persistentDataPath + "/bonuses.xml"))
            {
                document.LoadXml(ProtectionManager.Decrypt(reader.ReadToEnd()));
            }
        }

        // A file from another device is deleted and the call repeats; because the file is now
        // gone, the repeat takes the new-document branch and this check passes.
        if (document.SelectSingleNode("section/deviceKey").Attributes["value"].Value != SystemInfo.deviceUniqueIdentifier)
        {
            File.Delete(Application.persistentDataPath + "/bonuses.xml");
            SetValueToFile(keyName, value);
            return;
        }

        var parameter = document.SelectSingleNode("section/" + keyName);
        if (parameter != null)
        {
            parameter.Attributes["value"].Value = value.ToString();
        }
        else
        {
            parameter = document.CreateNode(XmlNodeType.Element, keyName, string.Empty);

            XmlAttribute att = document.CreateAttribute("value");
            att.Value = value.ToString();
            parameter.Attributes.Append(att);

            document.SelectSingleNode("section").AppendChild(parameter);
        }

        using (var streamWriter = new StreamWriter(Application.persistentDataPath + "/bonuses.xml"))
        {
            streamWriter.Write(ProtectionManager.Encrypt(document.InnerXml));
        }
    }
    #endregion

    /// <summary>
    /// Side of the trade the selection came from: NPC items are bought, Player items are sold.
    /// </summary>
    enum TypeSelected
    {
        NPC,
        Player
    }
}
