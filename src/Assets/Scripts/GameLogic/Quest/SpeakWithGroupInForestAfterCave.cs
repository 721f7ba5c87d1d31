/*
 * Sets the minimap by scene. In the forest it waits one frame, marks the first soldier, resets his
 * dialog phase to 0 and destroys every object with a MonsterController. The village and cave get
 * fixed points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithGroupInForestAfterCave : MyBehaviour
{
    private readonly Vector3 targetCave = new Vector3(-15.60f, 0f, 3.58f);
    private readonly Vector3 targetVilage = new Vector3(10.44f, 0f, 131.15f);

    private void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                MinimapManager.Instance.SetNewTarget(targetVilage);
                break;
            case "l2_forest":
                StartCoroutine(SetTargetOnGroup());
                StartCoroutine(RemoveAllAnimals());
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
            default:
                break;
        }
    }

    private IEnumerator SetTargetOnGroup()
    {
        // The frame-end wait lets other Start calls run before the soldier is looked up.
        yield return new WaitForEndOfFrame();

        var soldierObject = GameObject.Find("npc_people_forest_after_cave_soldier_1");
        MinimapManager.Instance.SetNewTarget(soldierObject.transform.position);
        soldierObject.GetComponent<PeopleController>().NowDialogPhase = 0;
    }

    private IEnumerator RemoveAllAnimals()
    {
        yield return new WaitForEndOfFrame();
        // FindObjectsOfType returns only active objects. Each monster's whole game object is
        // destroyed, not just the component.
        var allAnimals = FindObjectsOfType<MonsterController>();
        foreach (var nowMonster in allAnimals)
        {
            Destroy(nowMonster.cacheGameObject);
        }
    }
}
