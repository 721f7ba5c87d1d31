/*
 * Starts the EscortAgroToSwamp story phase. It gives each member of the SpawnAgroForSwamp group a
 * new guard target and dialog phase 1. It removes every NPCController marked as hostile to the
 * player and spawns six dogs on the route. It then teleports the group and the player's rig to
 * their starting spots and saves. The group arrays are indexed by position in
 * SpawnAgroForSwamp.NpcNames, so each must hold four entries in that order.
 */
using UnityEngine;

public class SpawnDogsForAgro : MyBehaviour, ILaunchFromDialog
{
    private readonly string dogName = "npc_monster_dog_agro";

    /// <summary>
    /// One dog spawns at each entry, so adding a point adds a dog.
    /// </summary>
    private readonly Vector3[] enemiesPositions = {
        new Vector3(45.52f, 50f, 293.07f),
        new Vector3(37.49f, 50f, 293.07f), 
        new Vector3(41.4f, 50f, 327.06f),
        new Vector3(36.92f, 50f, 320.17f),
        new Vector3(36.68f, 50.1f, 367.34f),
        new Vector3(39.31f, 50.1f, 368.37f)
    };

    /// <summary>
    /// groupPositions, groupRotationsY, targetPositions and targetRotationsY all pair entry i with
    /// SpawnAgroForSwamp.NpcNames[i].
    /// </summary>
    private readonly Vector3[] groupPositions =
    {
        new Vector3(39.46f, 51.31f, 237.92f),
        new Vector3(41.97f, 51.31f, 237.22f),
        new Vector3(43.33f, 51.31f, 234.87f),
        new Vector3(41.63f, 51.31f, 235.15f)
    };

    private readonly float[] groupRotationsY =
    {
        15.49f,
        0.43f,
        6.61f,
        -2.28f
    };

    private readonly Vector3 playerPosition = new Vector3(40.3f, 51.16f, 231.93f);

    private readonly float playerRotationY = 19.3f;

    private readonly Vector3[] targetPositions =
    {
        new Vector3(23.91f, 50.74f, 432.61f),
        new Vector3(26.96f, 50.93f, 433.6f),
        new Vector3(28.05f, 50.9f, 433.31f),
        new Vector3(30.71f, 50.77f, 433.91f)
    };

    private readonly float[] targetRotationsY =
    {
        84.22f,
        124.15f,
        179.58f,
        212.56f
    };

	private readonly int dogHealth = 10;




    private void Start()
    {
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.EscortAgroToSwamp;
        SetGroupsTargetsAndDialogs();
        // ClearOldEnemies runs before SpawnDogs, so the array it collects cannot include the new
        // dogs.
        ClearOldEnemies();
        SpawnDogs();
        MoveGroupOutCamp();
        SaveGameManager.Instance.SaveGame("escortAgroToSwamp");
	}

    private void ClearOldEnemies()
    {
        // FindObjectsOfType returns only active objects, so inactive hostile NPCs are left in
        // place.
        NPCController[] npcArr = FindObjectsOfType<NPCController>();

        foreach (NPCController npc in npcArr)
        {
            if(npc.PlayerIsEnemy)
            {
                Destroy(npc.cacheGameObject);
            }
        }
    }

    private void SpawnDogs()
    {
        foreach (Vector3 pos in enemiesPositions)
        {
            NPCSpawner.Instance.SpawnSingleCharacter(dogName, pos, Vector3.zero);
        }
    }

    private void MoveGroupOutCamp()
    {
        int i = 0;
        // i advances even when a name is not found, so later names still get their own slots; for
        // example, if the second member is missing, the third still goes to groupPositions[2].
        foreach (string npcName in SpawnAgroForSwamp.NpcNames)
        {
            GameObject npcObject = GameObject.Find(npcName);
            Transform npcTransform = npcObject != null ? npcObject.transform : null;

            if(npcTransform != null)
            {
                // The agent is turned off while the transform is set directly and back on
                // afterwards, so the agent takes its place from the new position instead of its
                // old one.
                npcTransform.GetComponent<NavMeshAgent>().enabled = false;

                npcTransform.position = groupPositions[i];
                npcTransform.rotation = Quaternion.Euler(new Vector3(0f, groupRotationsY[i], 0f));

                npcTransform.GetComponent<NavMeshAgent>().enabled = true;
            }

            i++;
        }

        // The parent of GameManager's cached transform is moved rather than the transform itself,
        // and it is turned only about the vertical axis.
        GameManager.Instance.cacheTransform.parent.position = playerPosition;
        GameManager.Instance.cacheTransform.parent.rotation = Quaternion.Euler(new Vector3(0f, playerRotationY, 0f));
    }

    private void SetGroupsTargetsAndDialogs()
    {
        int i = 0;
        foreach (string npcName in SpawnAgroForSwamp.NpcNames)
        {
            GameObject npcObject = GameObject.Find(npcName);
            PeopleController npc = npcObject != null ? npcObject.GetComponent<PeopleController>() : null;

            if (npc != null)
            {
                // Only the guard target changes here; the NPC is not moved, and MoveGroupOutCamp
                // places it separately.
                npc.PointToGuardPosition = targetPositions[i];
                npc.PointToGuardRotation = Quaternion.Euler(new Vector3(0f, targetRotationsY[i], 0f));

                npc.NowDialogPhase = 1;
            }
            i++;
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
