/*
 * Spawns the four forest enemies and a wounded character, then gives each of the three
 * SpawnGroupInForestAfterCave soldiers a new guard point and dialog phase 1. It also sets the
 * story phase and sets three village noncombatants' dialog phases to 3 before saving. EnemiesID
 * and WoundedID are public and can be read by other scripts.
 */
using UnityEngine;

public class SpawnEnemyAndSetTarget : MyBehaviour, ILaunchFromDialog
{
    public static readonly string[] EnemiesID =
    {
        "npc_people_enemy_forest_1",
        "npc_people_enemy_forest_2",
        "npc_people_enemy_forest_3",
        "npc_people_enemy_forest_4"
    };

    public static readonly string WoundedID = "npc_people_wounded";

    /// <summary>
    /// enemiesPosition[i] and enemiesRotations[i] belong to EnemiesID[i]; both must stay four long.
    /// </summary>
    private readonly Vector3[] enemiesPosition =
    {
        new Vector3(160.28f, 2.66f, 83.53f),    
        new Vector3(156.86f, 2.66f, 83.29f),
        new Vector3(147.74f, 2.67f, 82.03f), 
        new Vector3(148.79f, 2.71f, 86.01f) 
    };

    private readonly float[] enemiesRotations =
    {
        -32.32f,
        -6.77f,
        21.93f,
        49.21f
    };

    private readonly Vector3 woundedPosition = new Vector3(169.5f, 1.5f, 68.42f);

    private readonly float woundedRotation = 259.7f;

    /// <summary>
    /// Entry i goes to SpawnGroupInForestAfterCave.NpcFriendsNames[i]. SetTarget loops over that
    /// name list, so these three-entry arrays must be at least as long as it.
    /// </summary>
    private readonly Vector3[] targetPoints =
    {
        new Vector3(160.56f, 1.6f, 65.5f),
        new Vector3(157.02f, 1.74f, 66.1f),
        new Vector3(154.45f, 1.78f, 66.03f)
    };

    private readonly float[] targetRotations =
    {
       -7.94f,
       -45.35f, 
       -1.06f
    };


    // Start is called before the first frame update
    void Start()
    {
        SpawnEnemies();
        SetTarget();
        SetDialogPhases();
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FightWithSwampPeoplesInForest;
        // These keys are set to 3 by assignment, so it does not matter whether they were set
        // before.
        StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_1"] = 3;
        StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_2"] = 3;
        StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_3"] = 3;

        SaveGameManager.Instance.SaveGame("fightWithSwampPeoplesInForest");
    }

    private void SpawnEnemies()
    {
        for (int i = 0; i < EnemiesID.Length; i++)
        {
            NPCSpawner.Instance.SpawnSingleCharacter(EnemiesID[i], enemiesPosition[i], new Vector3(0f, enemiesRotations[i], 0));
        }

        // The wounded character is spawned after the four enemies, using only position and yaw.
        NPCSpawner.Instance.SpawnSingleCharacter(WoundedID, woundedPosition, new Vector3(0f, woundedRotation, 0f));
    }

    private void SetTarget()
    {
        for (int i = 0; i < SpawnGroupInForestAfterCave.NpcFriendsNames.Length; i++)
        {
            GameObject npc = GameObject.Find(SpawnGroupInForestAfterCave.NpcFriendsNames[i]);

            // Soldiers missing from the scene are skipped, and the others keep their own index
            // into targetPoints.
            if (npc != null)
            {
                PeopleController npcPeopleController = npc.GetComponent<PeopleController>();

                npcPeopleController.PointToGuardPosition = targetPoints[i];
                npcPeopleController.PointToGuardRotation = Quaternion.Euler(new Vector3(0f, targetRotations[i], 0f));
            }
        }
    }

    private void SetDialogPhases()
    {
        foreach (string name in SpawnGroupInForestAfterCave.NpcFriendsNames)
        {
            GameObject npc = GameObject.Find(name);

            if (npc != null)
            {
                npc.GetComponent<PeopleController>().NowDialogPhase = 1;


            }
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
