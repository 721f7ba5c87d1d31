/*
 * Sets the minimap target by scene. In the village it waits one frame, then marks the comendant
 * and sets his dialog phase to 16. The forest, sawmill and cave get fixed points, and other scenes
 * get nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithComendantBeforeSwamp : MyBehaviour
{
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetCave = new Vector3(-15.60f, 2.13f, 3.58f);

    private void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                StartCoroutine(SetTargetAndDialogComendant());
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

    private IEnumerator SetTargetAndDialogComendant()
    {
        // The frame-end wait makes Find run after other scripts' Start calls. The marker is the
        // comendant's position at that moment and is not updated.
        yield return new WaitForEndOfFrame();

        var comendantObject = GameObject.Find("npc_people_comendant");
        MinimapManager.Instance.SetNewTarget(comendantObject.transform.position);
        comendantObject.GetComponent<PeopleController>().NowDialogPhase = 16;
    }
}
