/*
 * Points the minimap at a fixed spot on the village, forest, swamp and cave levels, and on
 * l4_sawmill follows the enemies named in WaitSpawnEnemiesOnSawmill.EnemiesNames until none is
 * left alive. Start sets the fixed target first, and the coroutine does nothing on other levels.
 * On the sawmill, once the enemy list is empty, it sets the story phase, moves three non-combatant
 * dialogs to phase 2 and saves under "lastSpeakWithSwampLeader".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillEnemiesOnSawmill : MyBehaviour
{
    void Start()
    {
        SetTarget();

        StartCoroutine(SetTargetAndWaitKillOnSawmill());
    }

    /// <summary>
    /// Установка цели для минимапы
    /// </summary>
    private void SetTarget()
    {
        // Level names not listed here, including l4_sawmill, leave the minimap target unchanged.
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

    /// <summary>
    /// Цели для минимапы
    /// </summary>
    private readonly Vector3 targetVilage = new Vector3(10.44f, 52.14f, 131.15f);
    private readonly Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);
    private readonly Vector3 targetForest = new Vector3(143.52f, 2.46f, 30.36f);
    private readonly Vector3 targetSwamp = new Vector3(62.52f, 0f, 339.06f);

    /// <summary>
    /// Цикл, который следит когда все погибнут
    /// </summary>
    private IEnumerator SetTargetAndWaitKillOnSawmill()
    {
        if (Application.loadedLevelName == "l4_sawmill")
        {
            // The enemy names are looked up only after the first frame ends, not during Start.
            yield return new WaitForEndOfFrame();

            List<PeopleController> enemies = new List<PeopleController>();
            foreach (string nowNpcName in WaitSpawnEnemiesOnSawmill.EnemiesNames)
            {
                // A name with no object in the scene is skipped, so the list may hold fewer
                // entries than there are names.
                if (GameObject.Find(nowNpcName) != null)
                {
                    enemies.Add(GameObject.Find(nowNpcName).GetComponent<PeopleController>());
                }
            }
            // On each pass the first entry is either targeted, when it is present and alive, or
            // removed. The break after Remove ends the enumeration, so the list is never iterated
            // after it changes. Only one entry can leave per half second: three dead enemies at
            // the front take 1.5 s before a fourth is targeted. An empty list skips the loop, and
            // the story advances at once.
            while (enemies.Count > 0)
            {
                foreach (PeopleController nowNPC in enemies)
                {
                    if (nowNPC != null && nowNPC.Health > 0)
                    {
                        MinimapManager.Instance.SetNewTarget(nowNPC.cacheTransform.position);
                        break;
                    }

                    enemies.Remove(nowNPC);
                    break;
                }
                yield return new WaitForSeconds(0.5f);
            }
            StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.LastSpeakWithSwampLeader;
            StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_1"] = 2;
            StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_2"] = 2;
            StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_3"] = 2;
            SaveGameManager.Instance.SaveGame("lastSpeakWithSwampLeader");
        }
    }

}
