/*
 * Sets a scene-dependent minimap target: fixed points in the village, forest, swamp and cave, and
 * none elsewhere, including the sawmill. Only in the sawmill scene does it wait for the end of the
 * first frame, destroy the game object of every PeopleController then present and spawn the four
 * named enemies at fixed spots. After that it moves the story to KillEnemiesOnSawmill and
 * deactivates its own object.
 */
using System.Collections;
using UnityEngine;
public class WaitSpawnEnemiesOnSawmill : MyBehaviour
{
    #region Числа

    private readonly Vector3 targetVilage = new Vector3(10.44f, 52.14f, 131.15f);
    private readonly Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);
    private readonly Vector3 targetForest = new Vector3(143.52f, 2.46f, 30.36f);
    private readonly Vector3 targetSwamp = new Vector3(62.52f, 0f, 339.06f);

    /// <summary>
    /// Parallel to EnemiesNames: entry i is the spawn point of enemy i. The loop below runs over
    /// EnemiesNames.Length, so this array must be at least as long.
    /// </summary>
    private readonly Vector3[] eneimesPos =
    {
        new Vector3(173.82f, 102.36f, 141f),
        new Vector3(173.81f, 101.95f, 138.17f),
        new Vector3(171.71f, 101.99f, 138.12f),
        new Vector3(170.56f, 102.38f, 140.36f),
    };

    #endregion

    #region Строки

    public static readonly string[] EnemiesNames =
    {
        "npc_people_swamp_enemy_sawmill_1",
        "npc_people_swamp_enemy_sawmill_2",
        "npc_people_swamp_enemy_sawmill_3",
        "npc_people_swamp_enemy_sawmill_4"
    };

    #endregion

    #region Unity Functions   

    private void Start()
    {
        SetTarget();
        StartCoroutine(SpawnEnemies());
    }

    #endregion

    #region Обычные функции

    private void SetTarget()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                MinimapManager.Instance.SetNewTarget(targetVilage);
                break;
            case "l2_forest":
                MinimapManager.Instance.SetNewTarget(targetForest);
                break;
            case "l3_swamp":
                MinimapManager.Instance.SetNewTarget(targetSwamp);
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
        }
    }

    #endregion

    #region Корутины

    private IEnumerator SpawnEnemies()
    {
        if (Application.loadedLevelName == "l4_sawmill")
        {
            yield return new WaitForEndOfFrame();
            
            // The NPC list is gathered before spawning, so the newly spawned enemies are not in it
            // and are not destroyed.
            var oldNPC = FindObjectsOfType<PeopleController>();
            foreach (var nowNPC in oldNPC)
                Destroy(nowNPC.cacheGameObject);

            var nowNpcIndex = 0;

            while (nowNpcIndex < EnemiesNames.Length)
            {
                // Each enemy spawns with a zero rotation vector. For example, index 2 spawns
                // npc_people_swamp_enemy_sawmill_3 at (171.71, 101.99, 138.12).
                NPCSpawner.Instance.SpawnSingleCharacter(EnemiesNames[nowNpcIndex], eneimesPos[nowNpcIndex], Vector3.zero);
                nowNpcIndex++;
            }

            StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.KillEnemiesOnSawmill;
            cacheGameObject.SetActive(false);
        }
    }

    #endregion
}
