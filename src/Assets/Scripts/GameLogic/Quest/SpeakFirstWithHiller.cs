/*
 * Sets the minimap target by scene. In the village it marks the healer after one frame; in the
 * forest, sawmill and cave it uses fixed points; in any other scene it sets nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakFirstWithHiller : MyBehaviour
{
    private Vector3 targetCave = new Vector3(-15.60f, 2.13f, 3.58f);
    private Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private Vector3 targetSawmill = new Vector3(63.84f, 102.05f, 165.69f);

    private void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                StartCoroutine(SetTargetOnHiller());
                break;
            case "l2_forest":
                MinimapManager.Instance.SetNewTarget(targetForest);
                break;
            case "l4_sawmill":
                MinimapManager.Instance.SetNewTarget(targetSawmill);
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
            default:
                break;
        }
    }

    private IEnumerator SetTargetOnHiller()
    {
        // The frame-end wait lets other Start calls run first. The healer's position is read once,
        // so the marker stays put if the healer moves.
        yield return new WaitForEndOfFrame();
        var healerObject = GameObject.Find("npc_people_healer");
        MinimapManager.Instance.SetNewTarget(healerObject.transform.position);
    }
}
