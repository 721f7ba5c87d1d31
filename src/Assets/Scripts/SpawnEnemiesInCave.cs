/*
 * Spawns five copies of "npc_people_enemy_cave_1" through SpawnContinueNPC under "l5_cave". It
 * sets the story phase to KillEnemiesInCave and the commandant's dialog phase to 13, then saves.
 */
using UnityEngine;

public class SpawnEnemiesInCave : MyBehaviour, ILaunchFromDialog
{
    private readonly Vector3[] enemiesPos =
        { new Vector3(-9.76f, 1.359f, 10.79f), new Vector3(-6f, 1.36f, 41.45f), new Vector3(0.767f, 1.545f, 19.514f),
          new Vector3(4.79f, 1.545f, -2.75f), new Vector3(-36.517f, 1.545f, -11.173f)
        };

    private void Start()
    {
        SpawnNPCInCave();
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.KillEnemiesInCave;
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 13;

		SaveGameManager.Instance.SaveGame("killEnemiesInCave");
    }

    private void SpawnNPCInCave()
    {
        foreach (Vector3 enemyPos in enemiesPos)
        {
            // Each enemy gets its own random yaw between 0 and 360 degrees, so facings differ from
            // run to run.
            NPCSpawner.Instance.SpawnContinueNPC("l5_cave", "npc_people_enemy_cave_1", enemyPos, new Vector3(0, Random.Range(0f, 360f), 0), 35);
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
