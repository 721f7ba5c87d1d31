/*
 * Drives a human NPC as a state machine run from Update. Idle or guarding NPCs look for enemies
 * and switch to a convergence state, which paths toward the enemy on the NavMesh and strikes when
 * close. After the attack animation ends, the NPC returns to the state it came from. Guarding NPCs
 * walk to PointToGuardPosition and turn to PointToGuardRotation, falling back to Idle when no
 * point is set. Dialog phrases are parsed from an XML resource named after the GameObject and
 * reloaded on language change. A coroutine plays footsteps while moving states are active.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class PeopleController : NPCController, IDialog {
    const float timeBetweenStepsSound = 0.75f;

    public int Money { get; set;}

    /// <summary>
    /// Convergence states come in pairs: TargetConvergence falls back to Idle and
    /// ConvergenceGuarding falls back to Guarding when the enemy is lost.
    /// </summary>
    public enum PeopleState {Idle = 0, TargetConvergence = 1, MeleeAttack = 2, Guarding = 3, ConvergenceGuarding = 4, AttakGuarding = 5, Dead = 6};
    public PeopleState CurrentState;
    /// <summary>
    /// Null means no guard post; IdleBehaviour and GuardingPoint switch between Idle and Guarding
    /// on this value.
    /// </summary>
    public Vector3? PointToGuardPosition;
    public Quaternion PointToGuardRotation;

    [SerializeField] AudioClip[] audioClipsSteps;

    /// <summary>
    /// Holds the state to restore once the MeleeAttack animation finishes.
    /// </summary>
    PeopleState beforeAttakState;
    string currentAttackState;

    public string NPCName = "My test NPC";

	void Awake () {
        base.Awake();
	}

	void Start () {
        LoadDialogPhrases();
        UIText.Instance.EventUpdateByNewLanguage.AddListener(LoadDialogPhrases);
        base.Start();
        StartCoroutine(CoroutineStepsSound());
	}

	void OnDestroy () {
        UIText.Instance.EventUpdateByNewLanguage.RemoveListener(LoadDialogPhrases);
	}

	void Update () {
        // A dead NPC skips all AI and calls RemoveCorpse every frame from here on.
        if (Health == 0) {
            if (CurrentState != PeopleState.Dead) {
                CurrentState = PeopleState.Dead;
            }
            RemoveCorpse();
            return;
        }

        // Beyond distToAction from the player, no state logic runs at all.
        if (Vector3.Distance(playerTransform.position, cacheTransform.position) > distToAction) {
            return;
        }

        switch (CurrentState) {
            case PeopleState.Guarding:
                GuardingPoint();
                CheckAggression();
            break;
            case PeopleState.Idle:
                IdleBehaviour();
                CheckAggression();                
            break;
            case PeopleState.ConvergenceGuarding:
                MeleeTargetConvergence();
            break;
            case PeopleState.TargetConvergence:
                MeleeTargetConvergence();                
            break;
            case PeopleState.MeleeAttack:
                // Leaves MeleeAttack once the randomly chosen attack clip stops playing, so
                // convergence resumes and may attack again.
                if (NotAnimationPlay(currentAttackState)) {
                    PlayAnimationState("Run");
                    CurrentState = beforeAttakState;
                }
            break;
            default:
                break;
        }
	}

    void MeleeTargetConvergence () {
        CheckTargetDead();

        if (enemyTranform == null) {
            // Maps TargetConvergence to Idle and ConvergenceGuarding to Guarding.
            CurrentState = CurrentState == PeopleState.TargetConvergence ? PeopleState.Idle : PeopleState.Guarding;
            PlayAnimationState("Run");
            return;
        } 
        
        Moving();
    }

    void CheckAggression () {
        NearEnemy();
        if (enemyTranform != null) {
            // Called only from Idle or Guarding, so this maps Idle to TargetConvergence and
            // Guarding to ConvergenceGuarding.
            CurrentState = CurrentState == PeopleState.Idle ? PeopleState.TargetConvergence : PeopleState.ConvergenceGuarding;
            PlayAnimationState("Run");
            SetSpeed(true);
        }
    }

    void GuardingPoint () {
        if (PointToGuardPosition == null) {
            CurrentState = PeopleState.Idle;
            navMeshAgent.destination = cacheTransform.position;
            return;
        }

        // Only reassigns when the target differs, so the agent is not given a new path every
        // frame.
        if (navMeshAgent.destination != PointToGuardPosition) {
            navMeshAgent.destination = (Vector3)PointToGuardPosition;
        }

        if (DoneGuardTargetPosition) {
            PlayAnimationState("Stay");
            // Lerps by deltaTime*5 each frame; at 60 fps that closes about 8% of the remaining
            // angle per frame.
            cacheTransform.rotation = Quaternion.Lerp(cacheTransform.rotation, PointToGuardRotation, Time.deltaTime*5);
        } else {
            PlayAnimationState("Run");
        }
    }

    public bool DoneGuardTargetPosition {
        // Casts without a null check; the only caller in this class runs it after GuardingPoint
        // has returned on null.
        get{ return Vector3.Distance((Vector3)PointToGuardPosition, cacheTransform.position) < 1;}
    }

    void IdleBehaviour () {
        if (GetGuardingPoint()) return;
        PlayAnimationState("Stay");
    }

    bool GetGuardingPoint () {
        if (PointToGuardPosition != null) {
            CurrentState = PeopleState.Guarding;
        }

        return PointToGuardPosition != null;
    }

    protected void Moving () {
        navMeshAgent.destination = enemyTranform.position;
        
        // Attacks only while capableAttack allows it; each hit starts SetIntervalBetweenAttack.
        if (capableAttack) {
            WaitTargetConvergence();
        }
    }

	protected void WaitTargetConvergence () {
        // Distance is measured from upPosition, not from the transform position.
        float distanceToEnemy = Vector3.Distance(upPosition, enemyTranform.position);
        if (distanceToEnemy < distToAttack) {
            // The integer Random.Range excludes its upper bound, so any attack index can be
            // picked; damage adds 1 for the same reason (damageFrom 3, damageTo 5 gives 3 to 5).
            currentAttackState = attackNames[UnityEngine.Random.Range(0, attackNames.Length)];
            PlayAnimationState(currentAttackState);
            beforeAttakState = CurrentState;
            CurrentState = PeopleState.MeleeAttack;

            // A target without an NPCController is treated as the player.
            NPCController enemyNPC = enemyTranform.GetComponent<NPCController>();

            if (enemyNPC != null) {
                enemyNPC.HitDamage(cacheTransform, UnityEngine.Random.Range(damageFrom, damageTo+1));
            }else {
                PlayerStats.Instance.HitDamage(UnityEngine.Random.Range(damageFrom, damageTo+1));
            }
            
            StartCoroutine(SetIntervalBetweenAttack());
        }
    }

    IEnumerator CoroutineStepsSound () {
        // Ends once the state becomes Dead; Guarding and MeleeAttack play no steps even while the
        // agent moves.
        while (CurrentState != PeopleState.Dead) {
            if (CurrentState == PeopleState.ConvergenceGuarding || CurrentState == PeopleState.Idle || CurrentState == PeopleState.TargetConvergence) {
                cacheAudioSource.PlayOneShot(audioClipsSteps[UnityEngine.Random.Range(0, audioClipsSteps.Length)]);
            }

            yield return new WaitForSeconds(timeBetweenStepsSound);
        }
    }

    public void LoadDialogPhrases () {
        XmlDocument doc = new XmlDocument();

        // The resource path is "Dialogs", then the language prefix, then "/" and the GameObject
        // name. If no asset is found, dialogPhases keeps its previous value, which starts as null,
        // so CapableDialog returns false.
        TextAsset textAsset = Resources.Load<TextAsset>("Dialogs" + GameSettings.LanguagePrefix + "/" + name);
        
        if (textAsset != null) {
            string xmlData = textAsset.text;

            doc.LoadXml(xmlData);

            // Expected layout: a root section element holding phases, each phase holding phrases
            // (id, text, optional act), and each phrase holding player replies (text, link).
            XmlNodeList phasesNodes = doc.SelectSingleNode("section").ChildNodes;

            List<DialogTypes.DialogPhase> phasesList = new List<DialogTypes.DialogPhase>();

            foreach (XmlNode phaseXML in phasesNodes) {
                List<DialogTypes.DialogPhrase> phrasesList = new List<DialogTypes.DialogPhrase>();

                foreach (XmlNode phrasesXML in phaseXML.ChildNodes) {
                    List<DialogTypes.PlayerPhrase> playerPhrasesList = new List<DialogTypes.PlayerPhrase>();

                    foreach (XmlNode playerPhraseXML in phrasesXML.ChildNodes) {
                        playerPhrasesList.Add(new DialogTypes.PlayerPhrase(playerPhraseXML.Attributes["text"].Value, playerPhraseXML.Attributes["link"].Value));
                    }

                    DialogTypes.PhraseAction phraseAction = DialogTypes.PhraseAction.Text;

                    // A missing act attribute makes the indexer return null; the .Value access
                    // then throws, is caught here, and the phrase stays Text.
                    try {
                        phraseAction = (DialogTypes.PhraseAction)(int.Parse(phrasesXML.Attributes["act"].Value));
                    } catch (NullReferenceException){}

                    phrasesList.Add(new DialogTypes.DialogPhrase(phrasesXML.Attributes["id"].Value, phrasesXML.Attributes["text"].Value, phraseAction, playerPhrasesList.ToArray()));
                }

                phasesList.Add(new DialogTypes.DialogPhase(phrasesList.ToArray()));
            }

            dialogPhases = phasesList.ToArray();
        }
    }

    DialogTypes.DialogPhase[] dialogPhases;
    /// <summary>
    /// Selects which phase's phrases GetDialogPhrase searches.
    /// </summary>
    [HideInInspector] public int NowDialogPhase;
    public DialogTypes.DialogPhrase GetDialogPhrase (string phraseLink) {
        // Linear search by ID in the current phase; if no phrase matches, Find returns the type's
        // default.
        return new List<DialogTypes.DialogPhrase>(dialogPhases[NowDialogPhase].Phrases).Find(nowPhrase => nowPhrase.ID == phraseLink);
    }

    public bool CapableDialog () {
        // Dialog is offered only to living NPCs in Idle or Guarding, and only after phrases have
        // loaded.
        return (CurrentState == PeopleState.Idle || CurrentState == PeopleState.Guarding) && dialogPhases != null && Health > 0;
    }

    public string CharacterName () {
        return NamesText.Instance.GetTextFromDict(NPCName);
    }

    public string TradingSchemaName () {
        // The trading schema is keyed by the GameObject name, the same key used for the dialog
        // resource.
        return name;
    }
}
