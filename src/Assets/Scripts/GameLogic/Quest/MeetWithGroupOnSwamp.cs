/*
 * Sets the minimap target when the object starts. The village, forest, sawmill and cave levels use
 * a fixed point. On l3_swamp it uses the position of "npc_people_group_on_swamp_1", found after
 * the first frame ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeetWithGroupOnSwamp : MyBehaviour
{
    /// <summary>
    /// Цели для минимапы
    /// </summary>
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.4f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetCave = new Vector3(19.14f, 2.17f, -8.16f);
    private readonly Vector3 targetVilage = new Vector3(12.82f, 51.25f, 462.3f);

    void Start()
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
                // Only one member of the group marks the spot, and its position is read once, so
                // the marker stays where that NPC stood at that moment.
                StartCoroutine(SetTargetByGroup());
                break;
            case "l4_sawmill":
                MinimapManager.Instance.SetNewTarget(targetSawmill);
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
        }
    }

    private IEnumerator SetTargetByGroup()
    {
        yield return new WaitForEndOfFrame();

        MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_group_on_swamp_1").transform.position);
    }
} 
