/*
 * Runs a conversation with an NPC reached through the IDialog interface. StartDialog freezes the
 * game, shows the window and draws phrase "1.1". Each phrase's answers are bound to the answer
 * buttons. A click goes to OnAnswerCheck, which fetches the linked phrase and either runs that
 * phrase's Action or, by default, echoes the answer and draws the linked phrase. The history text
 * grows newest-first because every entry is prepended. dialogableNpc is the state every handler
 * reads, so StartDialog must run before any button callback. The GiveItem, GetItem and GiveMoney
 * branches read the phrase's NPCPhrase field as data rather than text, and rebind the buttons
 * themselves.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static DialogTypes;


/// <summary>
/// Окно диалога
/// </summary>
public class DialogScreen : MyBehaviour
{
    private const float minDialogDistance = 5f; // Дистанция для возможности разговаривать
    [SerializeField]
    private GameObject dialogScreen; // Ссылка на окно диалога
    [SerializeField]
    private Text npcName;    // Имя НПС
    [SerializeField]
    private Transform playerAnswers; // Ссылка на список кнопок с ответами игрока
    [SerializeField]
    private Text dialogHisory;  // Скроллкоторый отображает всю историю диалога

    [SerializeField]
    private GamepadUIList gamepadUIList;

    private Camera gameCamera;
    private int layerMask;      // Маска слоя, с которым будет работать рейкаст
    /// <summary>
    /// Set by StartDialog and read by every drawing and action method below; it is null until
    /// StartDialog is first called.
    /// </summary>
    private IDialog dialogableNpc; // Скрипт с текущим собеседником
    private float rayTimer;     // Таймер, для проверки возможности диалога

    public static DialogScreen Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Скрываем окно диалога
        dialogScreen.SetActive(false);
    }

    /// <summary>
    /// Видно ли окно диалога
    /// </summary>
    public bool IsDialogVisible
    {
        get
        {
            // activeInHierarchy is also false when a parent is inactive, so this reports what the
            // player can actually see, not just the window's own flag.
            return dialogScreen.activeInHierarchy;
        }
    }

    /// <summary>
    /// Начать диалог с NPC
    /// </summary>
    public void StartDialog(IDialog dialogableNpc)
    {
        // Замораживаем игру, что бы не портить диалог
        GameManager.Instance.FreezeGame = true;
        // Must be assigned before DrawCurrentPhrase, which reads the NPC for its name and phrases.
        this.dialogableNpc = dialogableNpc;
        dialogScreen.SetActive(true); // Показываем интерфейс диалога
        // Wiping the history keeps text from an earlier conversation out of this one.
        dialogHisory.text = string.Empty;
        ClearPlayerButtons();
        // Every conversation opens at phrase ID "1.1" of the NPC's dialog.
        DrawCurrentPhrase("1.1");
    }

    /// <summary>
    /// Закончить диалог
    /// </summary>
    void ExitDialog()
    {
        // Only unfreezes and hides; the history and buttons are left as they are and are reset by
        // the next StartDialog.
        GameManager.Instance.FreezeGame = false;
        dialogScreen.SetActive(false);
    }

    /// <summary>
    /// Отобразить текущую фразу NPC и список доступных ответов
    /// </summary>
    void DrawCurrentPhrase(string currentID)
    {
        // Removing the old listeners first is required: without it a button would also fire the
        // handlers of earlier phrases when clicked.
        ClearPlayerButtons();
        DialogPhrase npcPhrase = dialogableNpc.GetDialogPhrase(currentID);
        npcName.text = dialogableNpc.CharacterName();

        // The rich-text color and bold tags set the NPC's name apart from the phrase text; the
        // blank line separates entries.
        string npcPhraseFormated = string.Format("<color=#7BFF97FF><b>{0}</b></color>\n{1}\n\n", dialogableNpc.CharacterName(), npcPhrase.NPCPhrase);
        // Prepending puts the newest entry at the top of the history.
        dialogHisory.text = npcPhraseFormated + dialogHisory.text;

        // Sized to the answer count, so the gamepad list receives only the buttons that get an
        // answer.
        Button[] buttonsArray = new Button[npcPhrase.PlayerAnswers.Length];
        int playerAnswerIndex = 0;
        // The answers fill these buttons in order, so a phrase may have no more answers than there
        // are answer buttons.
        Button[] playerAnswerButtons = playerAnswers.GetComponentsInChildren<Button>();
        foreach (PlayerPhrase nowAnswer in npcPhrase.PlayerAnswers)
        {
            // A per-answer copy that the click lambda captures, so each button passes its own
            // answer.
            PlayerPhrase answer = nowAnswer; // Переменная вызов которой будет передан в метод
            // Answers are numbered from 1, so the third answer shows as "3. " followed by its
            // title.
            playerAnswerButtons[playerAnswerIndex].GetComponentInChildren<Text>().text = (playerAnswerIndex + 1) + ". " + nowAnswer.Title;
            playerAnswerButtons[playerAnswerIndex].onClick.AddListener(() => OnAnswerCheck(answer)); // Обработчик нажатия кнопки
            // Each answer button also plays the shared UI click sound.
            playerAnswerButtons[playerAnswerIndex].onClick.AddListener(GameUIManager.Instance.PlayButtonSound);
            buttonsArray[playerAnswerIndex] = playerAnswerButtons[playerAnswerIndex];
            playerAnswerIndex++;
        }

        gamepadUIList.FillButtonsArray(buttonsArray);
    }

    /// <summary>
    /// Очистить кнопки с ответами игрока
    /// </summary>
    void ClearPlayerButtons()
    {
        Button[] playerAnswerButtons = playerAnswers.GetComponentsInChildren<Button>();
        foreach(Button playerButton in playerAnswerButtons)
        {
            playerButton.GetComponentInChildren<Text>().text = string.Empty;
            playerButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Выбор игрока, определяем действия
    /// </summary>
    void OnAnswerCheck(PlayerPhrase nowAnswer)
    {
        // Запрашиваем фразу
        DialogPhrase npcPhrase = dialogableNpc.GetDialogPhrase(nowAnswer.Link);

        // Выполняем в зависимости от указанного действия
        switch(npcPhrase.Action)
        {
            // The switch reads the Action of the phrase the answer links to, not of the phrase now
            // on screen. Here its NPCPhrase field holds the item ID to give.
            case PhraseAction.GiveItem: GiveItem(npcPhrase.NPCPhrase, npcPhrase); break;
            // Here NPCPhrase holds a comma-separated list of item IDs to take from the bag.
            case PhraseAction.GetItem: GetItem(npcPhrase.NPCPhrase, npcPhrase); break;
            // Here NPCPhrase holds the amount of money as a number string.
            case PhraseAction.GiveMoney: GiveMoney(npcPhrase.NPCPhrase, npcPhrase); break;
            case PhraseAction.Exit: ExitDialog(); break;
            case PhraseAction.LaunchScript: LaunchScript(npcPhrase); break;
            // Opens trading with the NPC's schema without closing the dialog or redrawing the
            // answers.
            case PhraseAction.Trading: TradingScreen.Instance.Open(dialogableNpc.TradingSchemaName()); break;
            case PhraseAction.Fix: GameUIManager.Instance.FixPopupVisible = true; break;
            case PhraseAction.Hill: HillPlayer(); break;
            // Ordinary phrases just show the player's answer and move on to the linked phrase.
            default: DrawPlayerAnswer(nowAnswer);   break;
        }
    }

    /// <summary>
    /// Отобразить выбранный ответ игрока
    /// </summary>
    void DrawPlayerAnswer(PlayerPhrase nowAnswer)
    {
        // The player's name comes from the "playerName" text entry, and the entry uses its own tag
        // color.
        string playerPhraseFormated = string.Format("<color=#BBC1FFFF><b>{0}</b></color>\n{1}\n\n", UIText.Instance.GetTextFromDict("playerName"), nowAnswer.Title);
        dialogHisory.text = playerPhraseFormated + dialogHisory.text;
        // The answer's Link is the ID of the next NPC phrase.
        DrawCurrentPhrase(nowAnswer.Link);
    }

    /// <summary>
    /// Выдача предемета
    /// </summary>
    void GiveItem(string itemID, DialogPhrase nowPhrase)
    {
        // Loads the item prefab from Resources at "Items/<itemID>"; the same ID also gives the
        // displayed name.
        GameObject itemOriginal = Resources.Load<GameObject>("Items/" + itemID);  // Объект предмета
        string itemName = ItemsText.Instance.GetItemName(itemID);
        // Добавляем предмет в инвентарь
        bool added = ItemsManager.Instance.MoveToBag(itemOriginal);
        // Built before the result is known but added to the history only when the item fit in the
        // bag.
        string giveItemPTextFormated = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1} [{2}].\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsGiveItems"), itemName);
        if (added)
        {
            dialogHisory.text = giveItemPTextFormated + dialogHisory.text;
            ClearPlayerButtons();
            int playerAnswerIndex = 0;
            Button[] playerAnswerButtons = playerAnswers.GetComponentsInChildren<Button>();
            foreach (PlayerPhrase nowAnswer in nowPhrase.PlayerAnswers)
            {
                PlayerPhrase answer = nowAnswer;
                // Unlike DrawCurrentPhrase, these answers get no number prefix and no click sound.
                playerAnswerButtons[playerAnswerIndex].GetComponentInChildren<Text>().text = nowAnswer.Title;
                playerAnswerButtons[playerAnswerIndex].onClick.AddListener(() => OnAnswerCheck(answer)); // Обработчик нажатия кнопки
                playerAnswerIndex++;
            }
            // Take keeps only the buttons bound above, so empty buttons stay out of gamepad
            // navigation.
            gamepadUIList.FillButtonsArray(playerAnswerButtons.Take(playerAnswerIndex).ToArray());

        }
        else
        {     
            // When the bag is full the dialog closes first, and then the no-free-space message is
            // shown.
            this.ExitDialog();
            InventoryScreen.Instance.ShowNoFreeSpaceMessage();
        }
    }

    /// <summary>
    /// Убираем предмет из инвентаря
    /// </summary>
    void GetItem(string items, DialogPhrase nowPhrase)
    {
        // For example "a,b" gives two IDs; each is removed from the bag at the index
        // IndexItemInBag returns for it.
        string[] itemsID = items.Split(',');
        string getItemPhraseList = string.Empty;
        foreach (string item in itemsID)
        {
            ItemsManager.Instance.RemoveFromInventory(SelectedType.Bag, ItemsManager.Instance.IndexItemInBag(item));
            getItemPhraseList += string.Format("{0}, ", ItemsText.Instance.GetItemName(item));
        }
        // Split always returns at least one ID, so the list always ends in ", " and this trim is
        // safe; for example "A, B, " becomes "A, B".
        getItemPhraseList = getItemPhraseList.Substring(0, getItemPhraseList.Length - 2);
        string getItemPhrase = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1} [{2}].\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsLostItems"), getItemPhraseList);
        dialogHisory.text = getItemPhrase + dialogHisory.text;
        ClearPlayerButtons();
        int playerAnswerIndex = 0;
        Button[] playerAnswerButtons = playerAnswers.GetComponentsInChildren<Button>();
        foreach (PlayerPhrase nowAnswer in nowPhrase.PlayerAnswers)
        {
            PlayerPhrase answer = nowAnswer;
            playerAnswerButtons[playerAnswerIndex].GetComponentInChildren<Text>().text = nowAnswer.Title;
            playerAnswerButtons[playerAnswerIndex].onClick.AddListener(() => OnAnswerCheck(answer)); // Обработчик нажатия кнопки
            playerAnswerIndex++;
        }
        gamepadUIList.FillButtonsArray(playerAnswerButtons.Take(playerAnswerIndex).ToArray());
    }

    /// <summary>
    /// Выдать денег
    /// </summary>
    void GiveMoney(string moneyCount, DialogPhrase nowPhrase)
    {
        // int.Parse throws FormatException for text that is not a whole number; a negative amount
        // lowers the player's money.
        PlayerStats.Instance.Money += int.Parse(moneyCount);
        string acceptMoneyPhrase = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1} [{2}].\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsGiveMoney"), moneyCount);
        dialogHisory.text = acceptMoneyPhrase + dialogHisory.text;
        ClearPlayerButtons();
        int playerAnswerIndex = 0;
        Button[] playerAnswerButtons = playerAnswers.GetComponentsInChildren<Button>();
        foreach (PlayerPhrase nowAnswer in nowPhrase.PlayerAnswers)
        {
            PlayerPhrase answer = nowAnswer;
            playerAnswerButtons[playerAnswerIndex].GetComponentInChildren<Text>().text = nowAnswer.Title;
            playerAnswerButtons[playerAnswerIndex].onClick.AddListener(() => OnAnswerCheck(answer)); // Обработчик нажатия кнопки
            playerAnswerIndex++;
        }
        gamepadUIList.FillButtonsArray(playerAnswerButtons.Take(playerAnswerIndex).ToArray());
    }

    /// <summary>
    /// Запуск скрипта
    /// </summary>
    void LaunchScript(DialogPhrase nowPhrase)
    {
        ILaunchFromDialog scriptLauncher = null;
        // Type.GetType resolves the name stored in NPCPhrase, and the component is added to the
        // GameManager's object, so it stays attached after the dialog.
        Component scriptObject = GameManager.Instance.cacheGameObject.AddComponent(System.Type.GetType(nowPhrase.NPCPhrase));
        // The component is already attached when this check runs; a type that does not implement
        // ILaunchFromDialog ends the call with an exception.
        if(!(scriptObject is ILaunchFromDialog))
        {
            throw new System.ArgumentException(string.Format("Type {0} is not script that launched from dialog", nowPhrase.NPCPhrase));
        }
        scriptLauncher = scriptObject as ILaunchFromDialog;
        // An empty NextAction closes the dialog; any other value is used as the ID of the next
        // phrase to draw.
        if(scriptLauncher.NextAction() == string.Empty)
        {
            this.ExitDialog();
        }
        else
        {
            DrawCurrentPhrase(scriptLauncher.NextAction());
        }
    }

    /// <summary>
    /// Heals to full for 1 money only when health is below 100: Health 40 and Money 5 become Health
    /// 100 and Money 4. Every branch only adds a line to the history, and the current answer
    /// buttons stay bound.
    /// </summary>
    void HillPlayer()
    {
        if(PlayerStats.Instance.Health < 100)
        {
            if(PlayerStats.Instance.Money >= 1)
            {
                string hillPhrase = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1}\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsHealing"));
                dialogHisory.text = hillPhrase + dialogHisory.text;
                PlayerStats.Instance.Health = 100;
                PlayerStats.Instance.Money -= 1;
            }
            else
            {
                string notEnoughMoneyPhrase = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1}\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsNotEnoughMoneyForHealing"));
                dialogHisory.text = notEnoughMoneyPhrase + dialogHisory.text;
            }
        }
        else
        {
            string fullHealthPhrase = string.Format("<color=#6FE889FF><b>{0}</b></color>\n{1}\n\n", dialogableNpc.CharacterName(), UIText.Instance.GetTextFromDict("dialogsHealingNotNeed"));
            dialogHisory.text = fullHealthPhrase + dialogHisory.text;
        }
    }

    private enum TradePhase
    {
        Buy,    // В покупке
        Sale,   // Продажа
        Select, // Выбор (сначала)
    }

    private enum TypeFixingAction
    {
        FirstSlot,  // 1ый слот
        SecondSlot, // 2ой слот
        Outfit,     // Комбез
        Exit        // Выход
    }
}
