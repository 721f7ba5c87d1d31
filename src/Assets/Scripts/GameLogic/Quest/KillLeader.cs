/*
 * Sets the minimap target for the current level when the object starts. The forest, sawmill, swamp
 * and cave levels use a fixed point. On the village level it uses the position of
 * "npc_people_comendant", found after the first frame. Any other level keeps its current target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillLeader : MyBehaviour
{
    /// <summary>
    /// Цели для минимапы
    /// </summary>
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.4f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetSwamp = new Vector3(121.97f, 102.73f, 75.99f);
    private readonly Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);

    void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                StartCoroutine(SetTarget());
                break;
            case "l2_forest":
                MinimapManager.Instance.SetNewTarget(targetForest);
                break;
            case "l4_sawmill":
                MinimapManager.Instance.SetNewTarget(targetSawmill);
                break;
            case "l3_swamp":
                MinimapManager.Instance.SetNewTarget(targetSwamp);
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
        }
        
    }

    private IEnumerator SetTarget()
    {
        // The lookup runs once the first frame has ended rather than in Start, and it expects the
        // object to exist by then.
        yield return new WaitForEndOfFrame();

        GameObject comendantObject = GameObject.Find("npc_people_comendant");
        MinimapManager.Instance.SetNewTarget(comendantObject.transform.position);

    }
}
