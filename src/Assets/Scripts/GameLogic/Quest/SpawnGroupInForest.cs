/*
 * Sets up the forest fight. It spawns a captain and two soldiers in the Guarding state, spawns one
 * idle wolf at each transform in enemyPositions, and then sets the story phase to
 * KillMonstersInForest.
 */
using UnityEngine;

public class SpawnGroupInForest : MyBehaviour
{
    [SerializeField]
    private Transform[] enemyPositions;

    /// <summary>
    /// Spawn position, guard point and Euler rotation for each member; these are filled and read
    /// only inside SpawnGroup.
    /// </summary>
    private Vector3 captainPos;
    private Vector3 captainGuard;
    private Vector3 captainRot;
    private Vector3 soldierFirstPos;
    private Vector3 soldierFirstGuard;
    private Vector3 soldierFirstRot;
    private Vector3 soldierSecondPos;
    private Vector3 soldierSecondGuard;
    private Vector3 soldierSecondRot;

    private void Start()
    {
        // The phase is set only after both spawn calls return.
        SpawnGroup();
        SpawnEnemy();
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.KillMonstersInForest;
    }

    private void SpawnGroup()
    {
        // Members appear near z 310, but their guard points lie near z 79, so each one appears
        // about 230 units from its post.
        captainPos = new Vector3(132.953f, 1.66f, 310.623f);
        captainGuard = new Vector3(139.24f, 2f, 79.67f);
        captainRot = new Vector3(0, -181, 0);
        soldierFirstPos = new Vector3(130.693f, 1.492f, 309.826f);
        soldierFirstGuard = new Vector3(144.41f, 2f, 79.26f);
        soldierFirstRot = new Vector3(0, 326, 0);
        soldierSecondPos = new Vector3(126.212f, 1.308f, 311.543f);
        soldierSecondGuard = new Vector3(140.8609f, 2.451f, 78.02974f);
        soldierSecondRot = new Vector3(0, 344, 0);

        NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_captain", captainPos, Vector3.zero, null,
            new System.DateTime(), PeopleController.PeopleState.Guarding, captainGuard, Quaternion.Euler(captainRot),
            1);
        NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_soldier_1", soldierFirstPos, Vector3.zero, null,
            new System.DateTime(), PeopleController.PeopleState.Guarding, soldierFirstGuard,
            Quaternion.Euler(soldierFirstRot), 1);
        NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_soldier_2", soldierSecondPos, Vector3.zero, null,
            new System.DateTime(), PeopleController.PeopleState.Guarding, soldierSecondGuard,
            Quaternion.Euler(soldierSecondRot), 1);
    }

    private void SpawnEnemy()
    {
        // An empty enemyPositions array spawns no wolves. Each wolf spawns Idle with a zero guard
        // point and a default rotation.
        foreach (var nowPosition in enemyPositions)
        {
            NPCSpawner.Instance.SpawnSingleCharacter("npc_monster_wolf", nowPosition.position, Vector3.zero, null,
                new System.DateTime(), PeopleController.PeopleState.Idle, Vector3.zero, new Quaternion(),
                0);
        }
    }
}
