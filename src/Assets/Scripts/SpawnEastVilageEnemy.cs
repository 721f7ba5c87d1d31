/*
 * Spawns the two guards named in EnemiesName at fixed points. It sets the commandant's dialog
 * phase to 9 and the story phase to FightOnEastVilage, then saves under "fightOnEastVilage".
 */
using UnityEngine;

public class SpawnEastVilageEnemy : MyBehaviour, ILaunchFromDialog
{
    public static readonly string[] EnemiesName = 
    {
        "npc_people_enemy_east_vilage_1",
        "npc_people_enemy_east_vilage_2"
    };



    private readonly Vector3[] enemiesPosition =
    {
        new Vector3(43.55f, 51.155f, 374.2f),
        new Vector3(47.56f, 51.23f, 372.32f)
    };
    
    void Start()
    {
        SpawnEnemies();
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 9;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FightOnEastVilage;
        SaveGameManager.Instance.SaveGame("fightOnEastVilage");

	}

    private void SpawnEnemies()
    {
        int i = 0;
        foreach (string name in EnemiesName)
        {
            // Each enemy spawns with zero rotation and guards its own spawn point; no guard
            // rotation is passed.
            NPCSpawner.Instance.SpawnSingleCharacter(name, enemiesPosition[i], Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, enemiesPosition[i]);

            i++;
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
