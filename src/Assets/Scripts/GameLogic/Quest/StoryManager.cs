/*
 * Runs a linear quest story. A singleton component holds the current StoryPhase and owns one scene
 * object for each phase, and it switches that object on when its phase is entered. Awake registers
 * the instance and deactivates every assigned phase object, so no story object is on until some
 * caller assigns CurrentPhase. The CurrentPhase setter is the only place in this class that turns
 * phase objects on. It stores the phase, activates that phase's object, in many cases deactivates
 * the previous phase's object, then reports to analytics, raises ChangedPhaseEvent and refreshes
 * the notepad button. DisableAllBehaviour is called only from Awake, so objects that the setter
 * never turns off stay active alongside later ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds story state for the scene and exposes it through the static Instance, so other scripts
/// read and advance the story through StoryManager.Instance.CurrentPhase rather than holding their
/// own reference.
/// </summary>
public class StoryManager : MyBehaviour
{
	/// <summary>
	/// Phases run in declaration order, and the setter maps each one to the serialized field of the
	/// same name. Members 0 to 24 get their numbers implicitly from their position, and from
	/// AfterEastFight on the numbers are explicit. Inserting a member before AfterEastFight shifts
	/// the implicit run. For example, adding one right after StartGame makes FightOnEastVilage 25,
	/// the same value as AfterEastFight, and the switch in CurrentPhase would then stop compiling
	/// because two case labels share a constant.
	/// </summary>
	public enum StoryPhase
	{
		StartGame,           // 0
		EnemySpawn,          // 1
		BetweenForestAndCamp, // 2
		SpawnNPCInCave,      // 3
		BlockPlayerInCave,   // 4
		Planting,            // 5
		AfterPlanting,       // 6
		CommandantAfterPlanting, // 7
		SpawnTrader,         // 8
		FindingTrader,       // 9
		FindingTraderItems,  // 10
		DialogWithComendant, // 11
		ForestGroupMeeting,  // 12
		SpawnGroupInForest,  // 13
		KillMonstersInForest,// 14
		SpawnGroupFromForestAfterVilage, // 15
		SpeakWithCommendantAfterKillMonsters, // 16
		SpeakWithMechanic,   // 17
		FindMechanicKit,     // 18
		GiveKitMechanic,     // 19
		SpeakFirstWithHiller, // 20
		FindSproutsForHealer, // 21
		GiveSproutsForHealer, // 22
		SpeakBeforeEastBattle, // 23
		FightOnEastVilage,   // 24
		/// <summary>
		/// Explicit numbering starts here and continues the implicit 0 to 24 run with no gap, so
		/// the enum covers every integer from 0 to 55 exactly once.
		/// </summary>
		AfterEastFight = 25,
		ClosingEnterToCave1 = 26,
		ClosingEnterToCave2 = 27,
		ClosingEnterToCave3 = 28,
		AfterClosingEntersToCave = 29,
		KillEnemiesInCave = 30,
		AfterFightInCave = 31,
		SpeakWithGroupInForestAfterCave = 32,
		FightWithSwampPeoplesInForest = 33,
		SpeakWithWoundedInForest = 34,
		SpeakWithWoundedInCave = 35,
		SpeakWithComendantBeforeSwamp = 36,
		MeetWithGroupOnSwamp = 37,
		ShootingOnSwamp = 38,
		RetreatOnSwamp = 39,
		MeetWithAgroInVilage = 40,
		EscortAgroToSwamp = 41,
		MeetWithBoatLeader = 42,
		WaitSpawnGuardForKillAgro = 43,
		ProtectedAgroOnSwamp = 44,
		SpeakWithNewLeaderAfterGuard = 45,
		KillLeader = 46,
		LastSpeakWithCommandant = 47,
		JailDelivery = 48,
		FightWithCommandant = 49,
		SpeakWithNewLeaderAfterKillCommandant = 50,
		SpeakWithSwampLeaderAfterKillCommandant = 51,
		SpeakWithCommandantForProtectSwamp = 52,
		WaitSpawnEnemiesOnSawmill = 53,
		KillEnemiesOnSawmill = 54,
		LastSpeakWithSwampLeader = 55
	}

	/// <summary>
	/// Not initialised in this class and not touched by any code shown here. Unity does not
	/// serialise Dictionary fields, so it stays null unless some other code assigns it.
	/// </summary>
	public Dictionary<string, int> NonCombatantsDialogesPhases;
	/// <summary>
	/// Hidden from the Inspector, so listeners are added from code. It is invoked at the end of
	/// every setter call, even when the phase did not change, or when no case matched and the phase
	/// stayed the same.
	/// </summary>
	[HideInInspector]
	public UnityEvent ChangedPhaseEvent = new UnityEvent();

	/// <summary>
	/// Set in Awake with no check for an existing instance. If two StoryManagers are in the scene,
	/// whichever runs Awake last becomes Instance.
	/// </summary>
	public static StoryManager Instance { get; private set; }

	/// <summary>
	/// Each field below is the behaviour object for the StoryPhase with the matching name. The
	/// setter and DisableAllBehaviour toggle its GameObject through cacheGameObject rather than
	/// enabling the component itself.
	/// </summary>
	[Header("Story Behaviour")]
	[SerializeField]
	private PickMedAndPipe pickMedAndPipe;
	[SerializeField]
	private SpawnMonsterInForest spawnMonsterInForest;
	/// <summary>
	/// A plain GameObject rather than a behaviour, so it is toggled with SetActive directly. The
	/// setter turns it on when entering BetweenForestAndCamp.
	/// </summary>
	[SerializeField]
	private GameObject startGameBarrier;
	[SerializeField]
	private AfterWolfInForestDead afterWolfInForestDead;
	[SerializeField]
	private VilageBaseBlackout vilageBaseBlackout;

	/// <summary>
	/// Despite the different name, this is the object for the SpawnNPCInCave phase.
	/// </summary>
	[SerializeField]
	private CaveSpawn caveJail;
	[SerializeField]
	private BlockPlayerInCave blockPlayerInCave;

	[SerializeField]
	private Planting planting;
	[SerializeField]
	private AfterPlanting afterPlanting;
	[SerializeField]
	private CommandantAfterPlanting commandantAfterPlanting;

	[SerializeField]
	private SpawnTrader spawnTrader;
	[SerializeField]
	private FindingTrader findingTrader;
	[SerializeField]
	private FindingTraderItems findingTraderItems;
	[SerializeField]
	private DialogWithComendant dialogWithComendant;

	[SerializeField]
	private ForestGroupMeeting forestGroupMeeting;
	[SerializeField]
	private SpawnGroupInForest spawnGroupInForest;
	[SerializeField]
	private KillMonstersInForest killMonstersInForest;
	[SerializeField]
	private SpawnGroupFromForestAfterVilage spawnGroupFromForestAfterVilage;
	[SerializeField]
	private SpeakWithCommendantAfterKillMonsters speakWithCommendantAfterKillMonsters;

	[SerializeField]
	private SpeakWithMechanic speakWithMechanic;
	[SerializeField]
	private FindMechanicKit findMechanicKit;
	[SerializeField]
	private GiveKitMechanic giveKitMechanic;

	[SerializeField]
	private SpeakFirstWithHiller speakFirstWithHiller;
	[SerializeField]
	private FindSproutsForHealer findSproutsForHealer;
	[SerializeField]
	private GiveSproutsForHealer giveSproutsForHealer;

	[SerializeField]
	private SpeakBeforeEastBattle speakBeforeEastBattle;
	[SerializeField]
	private FightOnEastVilage fightOnEastVilage;
	[SerializeField]
	private AfterEastFight afterEastFight;

	[SerializeField]
	private ClosingEnterToCave1 closingEnterToCave1;
	[SerializeField]
	private ClosingEnterToCave2 closingEnterToCave2;
	[SerializeField]
	private ClosingEnterToCave3 closingEnterToCave3;
	[SerializeField]
	private AfterClosingEntersToCave afterClosingEntersToCave;
	[SerializeField]
	private KillEnemiesInCave killEnemiesInCave;
	[SerializeField]
	private AfterFightInCave afterFightInCave;
	[SerializeField]
	private SpeakWithGroupInForestAfterCave speakWithGroupInForestAfterCave;
	[SerializeField]
	private FightWithSwampPeoplesInForest fightWithSwampPeoplesInForest;
	[SerializeField]
	private SpeakWithWoundedInForest speakWithWoundedInForest;
	[SerializeField]
	private SpeakWithWoundedInCave speakWithWoundedInCave;
	[SerializeField]
	private SpeakWithComendantBeforeSwamp speakWithComendantBeforeSwamp;

	[SerializeField]
	private MeetWithGroupOnSwamp meetWithGroupOnSwamp;
	[SerializeField]
	private ShootingOnSwamp shootingOnSwamp;
	[SerializeField]
	private RetreatOnSwamp retreatOnSwamp;
	[SerializeField]
	private MeetWithAgroInVilage meetWithAgroInVilage;
	[SerializeField]
	private EscortAgroToSwamp escortAgroToSwamp;
	[SerializeField]
	private MeetWithBoatLeader meetWithBoatLeader;
	[SerializeField]
	private WaitSpawnGuardForKillAgro waitSpawnGuardForKillAgro;
	[SerializeField]
	private ProtectedAgroOnSwamp protectedAgroOnSwamp;
	[SerializeField]
	private SpeakWithNewLeaderAfterGuard speakWithNewLeaderAfterGuard;
	[SerializeField]
	private KillLeader killLeader;
	[SerializeField]
	private LastSpeakWithCommandant lastSpeakWithCommandant;
	[SerializeField]
	private JailDelivery jailDelivery;
	[SerializeField]
	private FightWithCommandant fightWithCommandant;

	[SerializeField]
	private SpeakWithNewLeaderAfterKillCommandant speakWithNewLeaderAfterKillCommandant;
	[SerializeField]
	private SpeakWithSwampLeaderAfterKillCommandant speakWithSwampLeaderAfterKillCommandant;
	[SerializeField]
	private SpeakWithCommandantForProtectSwamp speakWithCommandantForProtectSwamp;
	[SerializeField]
	private WaitSpawnEnemiesOnSawmill waitSpawnEnemiesOnSawmill;
	[SerializeField]
	private KillEnemiesOnSawmill killEnemiesOnSawmill;
	[SerializeField]
	private LastSpeakWithSwampLeader lastSpeakWithSwampLeader;

	/// <summary>
	/// Starts at the default enum value, StartGame (0). The getter therefore reports StartGame
	/// before any assignment, even though pickMedAndPipe has not yet been activated at that point.
	/// </summary>
	private StoryPhase currentPhase;

	/// <summary>
	/// Sets up the singleton and shuts off all phase objects before any phase is entered. The first
	/// CurrentPhase assignment then switches on only what that phase needs.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		// Phase objects may be left active in the scene for editing. This step makes every one of
		// them start inactive no matter how the scene was saved.
		DisableAllBehaviour();
	}

	/// <summary>
	/// Deactivates the GameObject of every serialized phase reference. Each field is null-checked,
	/// so unassigned fields are skipped. Adding a new phase field needs a matching block here, or
	/// its object keeps whatever active state the scene saved.
	/// </summary>
	private void DisableAllBehaviour()
	{
		if (pickMedAndPipe != null)
		{
			pickMedAndPipe.cacheGameObject.SetActive(false);
		}
		if (spawnMonsterInForest != null)
		{
			spawnMonsterInForest.cacheGameObject.SetActive(false);
		}
		if (startGameBarrier != null)
		{
			startGameBarrier.SetActive(false);
		}
		if (afterWolfInForestDead != null)
		{
			afterWolfInForestDead.cacheGameObject.SetActive(false);
		}
		if (vilageBaseBlackout != null)
		{
			vilageBaseBlackout.cacheGameObject.SetActive(false);
		}
		if (caveJail != null)
		{
			caveJail.cacheGameObject.SetActive(false);
		}
		if (blockPlayerInCave != null)
		{
			blockPlayerInCave.cacheGameObject.SetActive(false);
		}
		if (planting != null)
		{
			planting.cacheGameObject.SetActive(false);
		}
		if (afterPlanting != null)
		{
			afterPlanting.cacheGameObject.SetActive(false);
		}
		if (commandantAfterPlanting != null)
		{
			commandantAfterPlanting.cacheGameObject.SetActive(false);
		}
		if (spawnTrader != null)
		{
			spawnTrader.cacheGameObject.SetActive(false);
		}
		if (findingTrader != null)
		{
			findingTrader.cacheGameObject.SetActive(false);
		}
		if (findingTraderItems != null)
		{
			findingTraderItems.cacheGameObject.SetActive(false);
		}
		if (dialogWithComendant != null)
		{
			dialogWithComendant.cacheGameObject.SetActive(false);
		}
		if (forestGroupMeeting != null)
		{
			forestGroupMeeting.cacheGameObject.SetActive(false);
		}
		if (spawnGroupInForest != null)
		{
			spawnGroupInForest.cacheGameObject.SetActive(false);
		}
		if (killMonstersInForest != null)
		{
			killMonstersInForest.cacheGameObject.SetActive(false);
		}
		if (spawnGroupFromForestAfterVilage != null)
		{
			spawnGroupFromForestAfterVilage.cacheGameObject.SetActive(false);
		}
		if (speakWithCommendantAfterKillMonsters != null)
		{
			speakWithCommendantAfterKillMonsters.cacheGameObject.SetActive(false);
		}
		if (speakWithMechanic != null)
		{
			speakWithMechanic.cacheGameObject.SetActive(false);
		}
		if (findMechanicKit != null)
		{
			findMechanicKit.cacheGameObject.SetActive(false);
		}
		if (giveKitMechanic != null)
		{
			giveKitMechanic.cacheGameObject.SetActive(false);
		}
		if (speakFirstWithHiller != null)
		{
			speakFirstWithHiller.cacheGameObject.SetActive(false);
		}
		if (findSproutsForHealer != null)
		{
			findSproutsForHealer.cacheGameObject.SetActive(false);
		}
		if (giveSproutsForHealer != null)
		{
			giveSproutsForHealer.cacheGameObject.SetActive(false);
		}
		if (speakBeforeEastBattle != null)
		{
			speakBeforeEastBattle.cacheGameObject.SetActive(false);
		}
		if (fightOnEastVilage != null)
		{
			fightOnEastVilage.cacheGameObject.SetActive(false);
		}
		if (afterEastFight != null)
		{
			afterEastFight.cacheGameObject.SetActive(false);
		}
		if (closingEnterToCave1 != null)
		{
			closingEnterToCave1.cacheGameObject.SetActive(false);
		}
		if (closingEnterToCave2 != null)
		{
			closingEnterToCave2.cacheGameObject.SetActive(false);
		}
		if (closingEnterToCave3 != null)
		{
			closingEnterToCave3.cacheGameObject.SetActive(false);
		}
		if (afterClosingEntersToCave != null)
		{
			afterClosingEntersToCave.cacheGameObject.SetActive(false);
		}
		if (killEnemiesInCave != null)
		{
			killEnemiesInCave.cacheGameObject.SetActive(false);
		}
		if (afterFightInCave != null)
		{
			afterFightInCave.cacheGameObject.SetActive(false);
		}
		if (speakWithGroupInForestAfterCave != null)
		{
			speakWithGroupInForestAfterCave.cacheGameObject.SetActive(false);
		}
		if (fightWithSwampPeoplesInForest != null)
		{
			fightWithSwampPeoplesInForest.cacheGameObject.SetActive(false);
		}
		if (speakWithWoundedInForest != null)
		{
			speakWithWoundedInForest.cacheGameObject.SetActive(false);
		}
		if (speakWithWoundedInCave != null)
		{
			speakWithWoundedInCave.cacheGameObject.SetActive(false);
		}
		if (speakWithComendantBeforeSwamp != null)
		{
			speakWithComendantBeforeSwamp.cacheGameObject.SetActive(false);
		}
		if (meetWithGroupOnSwamp != null)
		{
			meetWithGroupOnSwamp.cacheGameObject.SetActive(false);
		}
		if (shootingOnSwamp != null)
		{
			shootingOnSwamp.cacheGameObject.SetActive(false);
		}
		if (retreatOnSwamp != null)
		{
			retreatOnSwamp.cacheGameObject.SetActive(false);
		}
		if (meetWithAgroInVilage != null)
		{
			meetWithAgroInVilage.cacheGameObject.SetActive(false);
		}
		if (escortAgroToSwamp != null)
		{
			escortAgroToSwamp.cacheGameObject.SetActive(false);
		}
		if (meetWithBoatLeader != null)
		{
			meetWithBoatLeader.cacheGameObject.SetActive(false);
		}
		if (waitSpawnGuardForKillAgro != null)
		{
			waitSpawnGuardForKillAgro.cacheGameObject.SetActive(false);
		}
		if (protectedAgroOnSwamp != null)
		{
			protectedAgroOnSwamp.cacheGameObject.SetActive(false);
		}
		if (speakWithNewLeaderAfterGuard != null)
		{
			speakWithNewLeaderAfterGuard.cacheGameObject.SetActive(false);
		}
		if (killLeader != null)
		{
			killLeader.cacheGameObject.SetActive(false);
		}
		if (lastSpeakWithCommandant != null)
		{
			lastSpeakWithCommandant.cacheGameObject.SetActive(false);
		}
		if (jailDelivery != null)
		{
			jailDelivery.cacheGameObject.SetActive(false);
		}
		if (fightWithCommandant != null)
		{
			fightWithCommandant.cacheGameObject.SetActive(false);
		}
		if (speakWithNewLeaderAfterKillCommandant != null)
		{
			speakWithNewLeaderAfterKillCommandant.cacheGameObject.SetActive(false);
		}
		if (speakWithSwampLeaderAfterKillCommandant != null)
		{
			speakWithSwampLeaderAfterKillCommandant.cacheGameObject.SetActive(false);
		}
		if (speakWithCommandantForProtectSwamp != null)
		{
			speakWithCommandantForProtectSwamp.cacheGameObject.SetActive(false);
		}
		if (waitSpawnEnemiesOnSawmill != null)
		{
			waitSpawnEnemiesOnSawmill.cacheGameObject.SetActive(false);
		}
		if (killEnemiesOnSawmill != null)
		{
			killEnemiesOnSawmill.cacheGameObject.SetActive(false);
		}
		if (lastSpeakWithSwampLeader != null)
		{
			lastSpeakWithSwampLeader.cacheGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reading it returns the stored phase. Assigning it runs the activation for that phase, then
	/// the analytics report, the change event and the notepad refresh, in that order.
	/// </summary>
	public StoryPhase CurrentPhase
	{
		get { return currentPhase; }
		set
		{
			// Logs the requested value before the switch runs. A transition through EnemySpawn
			// therefore logs twice, once for EnemySpawn and once for the recursive
			// BetweenForestAndCamp assignment.
			Debug.Log("Phase check: " + value);
			// A value that matches no case, such as an out-of-range integer cast to StoryPhase,
			// leaves currentPhase unchanged. Execution still falls through to the analytics call
			// and the event below, so they report the old phase again.
			switch (value)
			{
				// The first phase. Only the start-game pickup object is switched on here.
				case StoryPhase.StartGame:
					currentPhase = value;
					// pickMedAndPipe is dereferenced without a null test, so the field must be
					// assigned before StartGame is set.
					pickMedAndPipe.cacheGameObject.SetActive(true);

					break;
				// A pass-through phase that is never stored. It switches on its two objects and
				// then immediately moves the story on to BetweenForestAndCamp.
				case StoryPhase.EnemySpawn:
					// Both fields are used without a null test here, so they must be assigned
					// before EnemySpawn is set.
					afterWolfInForestDead.cacheGameObject.SetActive(true);
					spawnMonsterInForest.cacheGameObject.SetActive(true);
					// A recursive assignment through the property. It logs again, stores
					// BetweenForestAndCamp, then runs the analytics report, the change event and
					// the notepad refresh once for that phase.
					CurrentPhase = StoryPhase.BetweenForestAndCamp;
					// Return rather than break, so the outer call does not repeat the analytics
					// report, the event and the notepad refresh after the recursive call has
					// already run them.
					return;
				// Can be reached directly or through EnemySpawn. startGameBarrier is used without
				// a null test, so it must be assigned.
				case StoryPhase.BetweenForestAndCamp:
					currentPhase = value;
					startGameBarrier.SetActive(true);
					// Uses the UnityEngine.Object bool conversion, which treats unassigned and
					// destroyed objects as false, the same as the != null tests used in later
					// cases.
					if(afterWolfInForestDead)
					{
						// Coming from EnemySpawn, this object is already active and
						// SetActive(true) has no further effect. The call matters only when
						// BetweenForestAndCamp is assigned directly.
						afterWolfInForestDead.cacheGameObject.SetActive(true);
					}
					if(vilageBaseBlackout)
					{
						vilageBaseBlackout.cacheGameObject.SetActive(true);
					}

					break;
				// The cave-NPC phase turns on the caveJail object, which is the field with the
				// different name.
				case StoryPhase.SpawnNPCInCave:
					currentPhase = value;
					if (caveJail)
					{
						caveJail.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.BlockPlayerInCave:
					currentPhase = value;
					if (blockPlayerInCave)
					{
						blockPlayerInCave.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.Planting:
					currentPhase = value;
					if (planting != null)
					{
						planting.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.AfterPlanting:
					currentPhase = value;
					if (afterPlanting != null)
					{
						afterPlanting.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.CommandantAfterPlanting:
					currentPhase = value;
					if (commandantAfterPlanting != null)
					{
						commandantAfterPlanting.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpawnTrader:
					currentPhase = value;
					if (spawnTrader != null)
					{
						spawnTrader.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.FindingTrader:
					currentPhase = value;
					if (findingTrader != null)
					{
						findingTrader.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.FindingTraderItems:
					currentPhase = value;
					if (findingTraderItems != null)
					{
						findingTraderItems.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.DialogWithComendant:
					currentPhase = value;
					if (dialogWithComendant != null)
					{
						dialogWithComendant.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.ForestGroupMeeting:
					currentPhase = value;
					if (forestGroupMeeting != null)
					{
						forestGroupMeeting.cacheGameObject.SetActive(true);
					}
					break;
				// Listed before SpawnGroupInForest although its enum value is larger. Case order
				// in a switch does not affect which case runs.
				case StoryPhase.KillMonstersInForest:
					currentPhase = value;
					if (killMonstersInForest != null)
					{
						killMonstersInForest.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpawnGroupInForest:
					currentPhase = value;
					if (spawnGroupInForest != null)
					{
						spawnGroupInForest.cacheGameObject.SetActive(true);
					}
					break;
				// Besides turning on its own object, this phase switches killMonstersInForest back
				// off, and that is the only deactivation in the forest part of the story.
				case StoryPhase.SpawnGroupFromForestAfterVilage:
					currentPhase = value;
					// If this reference is unassigned, the deactivation is skipped and only the
					// new phase object is affected.
					if (killMonstersInForest != null)
					{
						killMonstersInForest.cacheGameObject.SetActive(false);
					}
					if (spawnGroupFromForestAfterVilage != null)
					{
						spawnGroupFromForestAfterVilage.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithCommendantAfterKillMonsters:
					currentPhase = value;
					if (speakWithCommendantAfterKillMonsters != null)
					{
						speakWithCommendantAfterKillMonsters.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithMechanic:
					currentPhase = value;
					if (speakWithMechanic != null)
					{
						speakWithMechanic.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.FindMechanicKit:
					currentPhase = value;
					if (findMechanicKit != null)
					{
						findMechanicKit.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.GiveKitMechanic:
					currentPhase = value;
					if (giveKitMechanic != null)
					{
						giveKitMechanic.cacheGameObject.SetActive(true);
					}
					break;
				// From here the setter often deactivates the previous phase's object while it
				// activates the new one. Phases that skip this, such as GiveSproutsForHealer,
				// leave their predecessor active until some later phase turns it off.
				case StoryPhase.SpeakFirstWithHiller:
					currentPhase = value;
					if (speakFirstWithHiller != null)
					{
						speakFirstWithHiller.cacheGameObject.SetActive(true);
					}
					if (giveKitMechanic != null)
					{
						giveKitMechanic.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.FindSproutsForHealer:
					currentPhase = value;
					if (findSproutsForHealer != null)
					{
						findSproutsForHealer.cacheGameObject.SetActive(true);
					}
					if (speakFirstWithHiller != null)
					{
						speakFirstWithHiller.cacheGameObject.SetActive(false);
					}
					break;
				// Leaves findSproutsForHealer active. Only speakFirstWithHiller and
				// giveSproutsForHealer are switched off in this part of the story.
				case StoryPhase.GiveSproutsForHealer:
					currentPhase = value;
					if (giveSproutsForHealer != null)
					{
						giveSproutsForHealer.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakBeforeEastBattle:
					currentPhase = value;
					if (speakBeforeEastBattle != null)
					{
						speakBeforeEastBattle.cacheGameObject.SetActive(true);
					}
					if (giveSproutsForHealer != null)
					{
						giveSproutsForHealer.cacheGameObject.SetActive(false);
					}

					break;
				case StoryPhase.FightOnEastVilage:
					currentPhase = value;
					if (fightOnEastVilage != null)
					{
						fightOnEastVilage.cacheGameObject.SetActive(true);
					}
					if (speakBeforeEastBattle != null)
					{
						speakBeforeEastBattle.cacheGameObject.SetActive(false);
					}

					break;
				// Activates only its own object. fightOnEastVilage stays active through this and
				// every later phase, because no case turns it off.
				case StoryPhase.AfterEastFight:
					currentPhase = value;
					if (afterEastFight != null)
					{
						afterEastFight.cacheGameObject.SetActive(true);
					}
					break;
				// None of the three cave-entrance phases deactivates the one before it, so all
				// three objects stay active once they have been entered.
				case StoryPhase.ClosingEnterToCave1:
					currentPhase = value;
					if (closingEnterToCave1 != null)
					{
						closingEnterToCave1.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.ClosingEnterToCave2:
					currentPhase = value;
					if (closingEnterToCave2 != null)
					{
						closingEnterToCave2.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.ClosingEnterToCave3:
					currentPhase = value;
					if (closingEnterToCave3 != null)
					{
						closingEnterToCave3.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.AfterClosingEntersToCave:
					currentPhase = value;
					if (afterClosingEntersToCave != null)
					{
						afterClosingEntersToCave.cacheGameObject.SetActive(true);
					}
					break;
				// Entering this phase switches off afterClosingEntersToCave. The three
				// cave-entrance objects still stay active.
				case StoryPhase.KillEnemiesInCave:
					currentPhase = value;
					if (killEnemiesInCave != null)
					{
						killEnemiesInCave.cacheGameObject.SetActive(true);
					}
					if (afterClosingEntersToCave != null)
					{
						afterClosingEntersToCave.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.AfterFightInCave:
					currentPhase = value;
					if (afterFightInCave != null)
					{
						afterFightInCave.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithGroupInForestAfterCave:
					currentPhase = value;
					if (speakWithGroupInForestAfterCave != null)
					{
						speakWithGroupInForestAfterCave.cacheGameObject.SetActive(true);
					}
					if (afterFightInCave != null)
					{
						afterFightInCave.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.FightWithSwampPeoplesInForest:
					currentPhase = value;
					if (fightWithSwampPeoplesInForest != null)
					{
						fightWithSwampPeoplesInForest.cacheGameObject.SetActive(true);
					}
					if (speakWithGroupInForestAfterCave != null)
					{
						speakWithGroupInForestAfterCave.cacheGameObject.SetActive(false);
					}
					break;
				// Leaves fightWithSwampPeoplesInForest active. The wounded-in-forest object is
				// also never switched off by any later case.
				case StoryPhase.SpeakWithWoundedInForest:
					currentPhase = value;
					if (speakWithWoundedInForest != null)
					{
						speakWithWoundedInForest.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithWoundedInCave:
					currentPhase = value;
					if (speakWithWoundedInCave != null)
					{
						speakWithWoundedInCave.cacheGameObject.SetActive(true);
					}
					break;
				// Turns off the wounded-in-cave object but not the wounded-in-forest one.
				case StoryPhase.SpeakWithComendantBeforeSwamp:
					currentPhase = value;
					if (speakWithComendantBeforeSwamp != null)
					{
						speakWithComendantBeforeSwamp.cacheGameObject.SetActive(true);
					}
					if (speakWithWoundedInCave != null)
					{
						speakWithWoundedInCave.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.MeetWithGroupOnSwamp:
					currentPhase = value;
					if (meetWithGroupOnSwamp != null)
					{
						meetWithGroupOnSwamp.cacheGameObject.SetActive(true);
					}
					if (speakWithComendantBeforeSwamp != null)
					{
						speakWithComendantBeforeSwamp.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.ShootingOnSwamp:
					currentPhase = value;
					if (shootingOnSwamp != null)
					{
						shootingOnSwamp.cacheGameObject.SetActive(true);
					}
					if (meetWithGroupOnSwamp != null)
					{
						meetWithGroupOnSwamp.cacheGameObject.SetActive(false);
					}
					break;
				// Leaves shootingOnSwamp active. The next phase, MeetWithAgroInVilage, turns off
				// only retreatOnSwamp.
				case StoryPhase.RetreatOnSwamp:
					currentPhase = value;
					if (retreatOnSwamp != null)
					{
						retreatOnSwamp.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.MeetWithAgroInVilage:
					currentPhase = value;
					if (meetWithAgroInVilage != null)
					{
						meetWithAgroInVilage.cacheGameObject.SetActive(true);
					}
					if (retreatOnSwamp != null)
					{
						retreatOnSwamp.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.EscortAgroToSwamp:
					currentPhase = value;
					if (escortAgroToSwamp != null)
					{
						escortAgroToSwamp.cacheGameObject.SetActive(true);
					}
					if (meetWithAgroInVilage != null)
					{
						meetWithAgroInVilage.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.MeetWithBoatLeader:
					currentPhase = value;
					if (meetWithBoatLeader != null)
					{
						meetWithBoatLeader.cacheGameObject.SetActive(true);
					}
					if (escortAgroToSwamp != null)
					{
						escortAgroToSwamp.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.WaitSpawnGuardForKillAgro:
					currentPhase = value;
					if (waitSpawnGuardForKillAgro != null)
					{
						waitSpawnGuardForKillAgro.cacheGameObject.SetActive(true);
					}
					if (meetWithBoatLeader != null)
					{
						meetWithBoatLeader.cacheGameObject.SetActive(false);
					}
					break;
				// Does not deactivate waitSpawnGuardForKillAgro, so that object remains active
				// alongside this one.
				case StoryPhase.ProtectedAgroOnSwamp:
					currentPhase = value;
					if (protectedAgroOnSwamp != null)
					{
						protectedAgroOnSwamp.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithNewLeaderAfterGuard:
					currentPhase = value;
					if (speakWithNewLeaderAfterGuard != null)
					{
						speakWithNewLeaderAfterGuard.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.KillLeader:
					currentPhase = value;
					if (killLeader != null)
					{
						killLeader.cacheGameObject.SetActive(true);
					}
					if (speakWithNewLeaderAfterGuard != null)
					{
						speakWithNewLeaderAfterGuard.cacheGameObject.SetActive(false);
					}
					break;
				// Leaves killLeader active, because only the jail and fight phases that follow
				// turn off their immediate predecessors.
				case StoryPhase.LastSpeakWithCommandant:
					currentPhase = value;
					if (lastSpeakWithCommandant != null)
					{
						lastSpeakWithCommandant.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.JailDelivery:
					currentPhase = value;
					if (jailDelivery != null)
					{
						jailDelivery.cacheGameObject.SetActive(true);
					}
					if (lastSpeakWithCommandant != null)
					{
						lastSpeakWithCommandant.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.FightWithCommandant:
					currentPhase = value;
					if (fightWithCommandant != null)
					{
						fightWithCommandant.cacheGameObject.SetActive(true);
					}
					if (jailDelivery != null)
					{
						jailDelivery.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.SpeakWithNewLeaderAfterKillCommandant:
					currentPhase = value;
					if (speakWithNewLeaderAfterKillCommandant != null)
					{
						speakWithNewLeaderAfterKillCommandant.cacheGameObject.SetActive(true);
					}
					break;
				case StoryPhase.SpeakWithSwampLeaderAfterKillCommandant:
					currentPhase = value;
					if (speakWithSwampLeaderAfterKillCommandant != null)
					{
						speakWithSwampLeaderAfterKillCommandant.cacheGameObject.SetActive(true);
					}
					if (speakWithNewLeaderAfterKillCommandant != null)
					{
						speakWithNewLeaderAfterKillCommandant.cacheGameObject.SetActive(false);
					}

					break;
				case StoryPhase.SpeakWithCommandantForProtectSwamp:
					currentPhase = value;
					if (speakWithCommandantForProtectSwamp != null)
					{
						speakWithCommandantForProtectSwamp.cacheGameObject.SetActive(true);
					}
					if (speakWithSwampLeaderAfterKillCommandant != null)
					{
						speakWithSwampLeaderAfterKillCommandant.cacheGameObject.SetActive(false);
					}
					break;
				case StoryPhase.WaitSpawnEnemiesOnSawmill:
					currentPhase = value;
					if (waitSpawnEnemiesOnSawmill != null)
					{
						waitSpawnEnemiesOnSawmill.cacheGameObject.SetActive(true);
					}
					if (speakWithCommandantForProtectSwamp != null)
					{
						speakWithCommandantForProtectSwamp.cacheGameObject.SetActive(false);
					}
					break;
				// Leaves waitSpawnEnemiesOnSawmill active. The final phase below also leaves
				// killEnemiesOnSawmill active, because nothing comes after it.
				case StoryPhase.KillEnemiesOnSawmill:
					currentPhase = value;
					if (killEnemiesOnSawmill != null)
					{
						killEnemiesOnSawmill.cacheGameObject.SetActive(true);
					}
					break;
				// The last phase in the enum. No later phase turns its object off.
				case StoryPhase.LastSpeakWithSwampLeader:
					currentPhase = value;
					if (lastSpeakWithSwampLeader != null)
					{
						lastSpeakWithSwampLeader.cacheGameObject.SetActive(true);
					}
					break;
			}

			// Reports currentPhase, not the requested value, together with the player's current
			// money. For an unmatched value, this is the unchanged previous phase. The call
			// depends on AnalyticsHelper.Instance and PlayerStats.Instance already being set.
			AnalyticsHelper.Instance.SendEvent(AnalyticsHelper.EventType.Story, currentPhase.ToString(), PlayerStats.Instance.Money);
			// Listeners run after currentPhase is stored and the phase object is active, so
			// reading CurrentPhase inside a listener gives the new phase.
			ChangedPhaseEvent.Invoke();
			// Runs after the event, so notepad state changed by listeners is in place before the
			// button is checked. It depends on NotepadScreen.Instance being set.
			NotepadScreen.Instance.CheckMarkNotepadButton();
		}
	}
}
