/*
 * Drives a townsperson who walks between a set of NonCombatantPoint waypoints, stays half an hour
 * to an hour of game time at each one, and can be talked to through IDialog. Two coroutines pass
 * control back and forth. WaitGetPoint polls until the NPC arrives, turns it to face the point's
 * direction and sets the stay deadline. WaitEndActionOnPoint then waits out that deadline, picks
 * another point and starts WaitGetPoint again. SetActionByState plays the enter or exit animation
 * between these steps, and WaitEndAnimationOfAction starts the NavMeshAgent only once the animator
 * reaches Going. The gotPoint flag is read by all of these, by the step-sound loop and by
 * CapableDialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static DialogTypes;

/// <summary>
/// Гуляющие жители
/// </summary>
public class NonCombatantController : MyBehaviour, IDialog
{
    /// <summary>
    /// Минимальное количество часов на оной точке
    /// </summary>
    const float minHoursOnPoint = .5f;

    /// <summary>
    /// Максимальное количество часов на оной точке
    /// </summary>
    const float maxHoursOnPoint = 1f;

    const float timeBetweenStepsSound = 0.75f;

    /// <summary>
    /// These are the waypoints to walk between. Start and WaitEndActionOnPoint pick indexes from
    /// this array at random, so it needs at least one entry.
    /// </summary>
    [SerializeField]
    private NonCombatantPoint[] points;

    [SerializeField]
    private string dialogSchemaName;

    [SerializeField]
    private StoryManager.StoryPhase[] disablePhases;

    [SerializeField]
    private string dialogNameKey;

    [SerializeField]
    private Collider dialogCollider;

    [SerializeField]
    private AudioClip[] audioClipsSteps;

    /// <summary>
    /// Turned off while the NPC sleeps on a point and turned back on when it gets up.
    /// </summary>
    [SerializeField]
    private GameObject projectorShadow;

    // Индекс точки, на которой находится NPC
    private int currentPointIndex = -1;

    // Находится ли персонаж на точке? Если нет - он идёт к нужной точке.
    private bool gotPoint;
    // До какого времени NPC будет здесь находиться.
    private System.DateTime endPointDate;

    // Фазы диалогов NPC
    private DialogPhase[] dialogPhases;

    private void Awake()
    {
        // The agent stays off except while the NPC walks. It is turned off again on arrival, so it
        // does not work against the scripted turn toward the point's facing.
        cacheNavMeshAgent.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        LoadDialogPhrases();
        // The dialog file is parsed again whenever the language changes.
        UIText.Instance.EventUpdateByNewLanguage.AddListener(LoadDialogPhrases);

        OnChangedPhase();
        StoryManager.Instance.ChangedPhaseEvent.AddListener(OnChangedPhase);

        // A value of -1 means no point has been chosen yet, so the first target is picked at
        // random.
        if (currentPointIndex == -1)
        {
            currentPointIndex = Random.Range(0, points.Length);
        }

        // The coroutine is started before the agent is set up below. WaitGetPoint waits one frame
        // before it first checks, so the destination is already set by then.
        StartCoroutine(gotPoint ? WaitEndActionOnPoint() : WaitGetPoint());

        if (gotPoint)
        {
            SetActionByState(NonCombatantPoint.TypeActionOnPoint.Staying);
        }
        else
        {
            cacheNavMeshAgent.enabled = true;
            cacheNavMeshAgent.SetDestination(points[currentPointIndex].cacheTransform.position);
            endPointDate = GameTimeManager.Instance.GameTime;
            cacheAnimator.Play("Going");
        }

        StartCoroutine(CoroutineStepsSound());
    }

    /// <summary>
    /// Корутина, в которой ждем, пока NPC придет к нужной точке
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitGetPoint()
    {
        yield return new WaitForEndOfFrame();

        // Checks twice a second. The NPC counts as arrived once it is within 1.5 units of the
        // point.
        while (Vector3.Distance(points[currentPointIndex].cacheTransform.position, cacheTransform.position) > 1.5f)
        {
            yield return new WaitForSeconds(.5f);
        }

        cacheNavMeshAgent.enabled = false;

        float rotationCounter = 0F;
        Quaternion startRotation = cacheTransform.rotation;
        while (rotationCounter < 1f)
        {
            cacheTransform.rotation = Quaternion.Lerp(startRotation, points[currentPointIndex].cacheTransform.rotation, rotationCounter);
            rotationCounter += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        gotPoint = true;

        endPointDate = GameTimeManager.Instance.GameTime;
        // Example: arriving at 12:00 game time with a roll of 0.75 hours sets the deadline to
        // 12:45.
        endPointDate = endPointDate.AddHours(Random.Range(minHoursOnPoint, maxHoursOnPoint));

        // With gotPoint now true, the argument is ignored and the enter animation comes from the
        // point's own action.
        SetActionByState(NonCombatantPoint.TypeActionOnPoint.Staying);

        StartCoroutine(WaitEndActionOnPoint());
    }

    /// <summary>
    /// Корутина, в которой ждем, пока NPC не закончит действие на точке и выдаст новые координаты
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitEndActionOnPoint()
    {
        while (GameTimeManager.Instance.GameTime < endPointDate)
        {
            yield return new WaitForSeconds(.5f);
        }

        gotPoint = false;

        // Saved before the index changes, so the exit animation matches the point being left.
        var lastAction = points[currentPointIndex].ActionOnPoint;

        // Builds the list of every index and drops the current one, unless it is the only point.
        // Example: with 3 points and current index 1, the next point is 0 or 2; with a single
        // point, the NPC walks back to that same point.
        List<int> excludedNowPoints = new List<int>();
        int nowPointIndex = 0;
        while (nowPointIndex < points.Length)
        {
            excludedNowPoints.Add(nowPointIndex);
            nowPointIndex++;
        }
        if (excludedNowPoints.Count > 1)
        {
            excludedNowPoints.Remove(currentPointIndex);
        }

        currentPointIndex = excludedNowPoints[Random.Range(0, excludedNowPoints.Count)];

        // Because gotPoint is already false, this plays the exit animation. WaitGetPoint runs at
        // the same time and keeps polling until WaitEndAnimationOfAction starts the agent moving.
        SetActionByState(lastAction);
        StartCoroutine(WaitGetPoint());
    }

    /// <summary>
    /// Установка действия
    /// </summary>
    private void SetActionByState(NonCombatantPoint.TypeActionOnPoint lastAction)
    {
        // On arrival, the point's action picks the enter animation; on departure, lastAction picks
        // the exit one. Leaving a Staying point plays Going directly, while getting up from
        // sitting or sleeping goes through animator triggers.
        if (gotPoint)
        {
            switch (points[currentPointIndex].ActionOnPoint)
            {
                //Если стоит
                case NonCombatantPoint.TypeActionOnPoint.Staying:
                    cacheAnimator.Play("Stay");
                    break;

                //Если сидит
                case NonCombatantPoint.TypeActionOnPoint.Sitting:
                    cacheAnimator.Play("StartSitting");
                    break;

                //Если спит
                case NonCombatantPoint.TypeActionOnPoint.Sleeping:
                    projectorShadow.SetActive(false);
                    cacheAnimator.Play("StartSleeping");
                    break;
            }
        }
        else
        {
            switch (lastAction)
            {
                case NonCombatantPoint.TypeActionOnPoint.Sleeping:
                    projectorShadow.SetActive(true);
                    cacheAnimator.SetTrigger("endSleeping");
                    break;

                case NonCombatantPoint.TypeActionOnPoint.Sitting:
                    cacheAnimator.SetTrigger("endSitting");
                    break;

                case NonCombatantPoint.TypeActionOnPoint.Staying:
                    cacheAnimator.Play("Going");
                    break;
            }

            StartCoroutine(WaitEndAnimationOfAction());
        }

    }

    /// <summary>
    /// Корутина, в которой ждем, пока анимация не закончится 
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitEndAnimationOfAction()
    {
        yield return new WaitForEndOfFrame();

        int goingNameHash = Animator.StringToHash("Going");

        // Checks every frame until the base layer is in the Going state, so movement starts only
        // after the exit animation has finished.
        while (cacheAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != goingNameHash)
        {
            yield return new WaitForEndOfFrame();
        }

        cacheNavMeshAgent.enabled = true;
        cacheNavMeshAgent.SetDestination(points[currentPointIndex].cacheTransform.position);
    }

    /// <summary>
    /// Корутина, в цикле проигрывает звук шагов
    /// </summary>
    /// <returns></returns>
    IEnumerator CoroutineStepsSound()
    {
        while (true)
        {
            // Step sounds play whenever gotPoint is false, and that includes the exit animation
            // before the NPC starts walking.
            if (!gotPoint)
            {
                cacheAudioSource.PlayOneShot(audioClipsSteps[Random.Range(0, audioClipsSteps.Length)]);
            }

            yield return new WaitForSeconds(timeBetweenStepsSound);
        }
    }

    /// <summary>
    /// Парсинг диалогов на выбранном уже языке
    /// </summary>
    public void LoadDialogPhrases()
    {
        var loadedFile = new XmlDocument();
        // A null resolver stops the parser from loading external resources that the XML refers to.
        loadedFile.XmlResolver = null;

        TextAsset file = Resources.Load<TextAsset>("Dialogs" + GameSettings.LanguagePrefix + "/" + dialogSchemaName);

        // If no file exists for the current language, dialogPhases keeps its previous value, which
        // is null before the first load that succeeds.
        if (file != null)
        {
            string dialogFile = file.text;
            loadedFile.LoadXml(dialogFile);
            //Нашли корневой элемент
            XmlNodeList StoryPhases = loadedFile.SelectSingleNode("section").ChildNodes;

            //Нашли фразы диалога
            var dialogPhasesList = new List<DialogPhase>();
            // Below the root section element, each child is a story phase and each of its children
            // is a phrase with id, text and an optional act attribute. Each child of a phrase is a
            // player reply with text and link attributes; element names below the root are not
            // checked.
            foreach (XmlNode storyPhase in StoryPhases)
            {
                var phrasesList = new List<DialogPhrase>();

                foreach (XmlNode phrase in storyPhase.ChildNodes)
                {
                    var playerPhrasesList = new List<PlayerPhrase>();

                    XmlNodeList playerPhrases = phrase.ChildNodes;
                    foreach (XmlNode nowPlayerPhrase in playerPhrases)
                    {
                        playerPhrasesList.Add(new PlayerPhrase(nowPlayerPhrase.Attributes["text"].Value, nowPlayerPhrase.Attributes["link"].Value));
                    }

                    var phraseActionType = PhraseAction.Text;
                    // When the act attribute is missing, the attribute indexer gives null, and the
                    // caught NullReferenceException leaves the action as Text.
                    try
                    {
                        phraseActionType = (PhraseAction)int.Parse(phrase.Attributes["act"].Value);
                    }
                    catch (System.NullReferenceException) { }

                    phrasesList.Add(new DialogPhrase(phrase.Attributes["id"].Value, phrase.Attributes["text"].Value,
                        phraseActionType,
                        playerPhrasesList.ToArray()));
                }

                dialogPhasesList.Add(new DialogPhase(phrasesList.ToArray()));
            }
            dialogPhases = dialogPhasesList.ToArray();
        }
    }

    /// <summary>
    /// Получить DialogPhrase по сслыке на фразу
    /// </summary>
    /// <param name="phraseLink"></param>
    /// <returns></returns>
    public DialogTypes.DialogPhrase GetDialogPhrase(string phraseLink)
    {
        //Нашли подходящую фразу
        int phaseIndex = StoryManager.Instance.NonCombatantsDialogesPhases[dialogSchemaName];
        // The story phase index comes from StoryManager, keyed by this schema name. Find returns
        // null when no phrase has the given ID.
        return new List<DialogPhrase>(dialogPhases[phaseIndex].Phrases).Find(nowPhrase => nowPhrase.ID == phraseLink);
    }

    public bool CapableDialog()
    {
        // Dialog is refused only while the NPC is on a sleeping point; an NPC that is walking can
        // always be talked to.
        if (currentPointIndex != -1 && gotPoint)
        {
            return points[currentPointIndex].ActionOnPoint != NonCombatantPoint.TypeActionOnPoint.Sleeping;
        }
        return true;
    }

    public string CharacterName()
    {
        return NamesText.Instance.GetTextFromDict(dialogNameKey);
    }

    public string TradingSchemaName()
    {
        return dialogSchemaName;
    }

    private void OnChangedPhase()
    {
        foreach (var phase in disablePhases)
        {
            // The NPC is hidden if the current phase is in the list and shown otherwise.
            if (StoryManager.Instance.CurrentPhase == phase)
            {
                SetActive(false);
                return;
            }
        }

        SetActive(true);
    }

    private void SetActive(bool active)
    {
        // Only the renderers and the dialog collider change, and the object stays active, so
        // walking, the stay timers and step sounds go on while the NPC is hidden.
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            if (renderer.enabled != active)
            {
                renderer.enabled = active;
            }
        }

        if (dialogCollider.enabled != active)
        {
            dialogCollider.enabled = active;
        }
    }
}
