/*
 * Sets the minimap by scene. In the village it gives the new leader dialog phase 4 and keeps the
 * minimap on him while the story stays in SpeakWithNewLeaderAfterGuard. The other listed scenes
 * get fixed points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithNewLeaderAfterGuard : MyBehaviour
{
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetSwamp = new Vector3(121.97f, 102.73f, 75.99f);
    private readonly Vector3 targetCave = new Vector3(19.14f, 2.17f, -8.16f);

    private void Start()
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
            default:
                break;
        }
    }

    private IEnumerator SetTarget()
    {
        // The frame-end wait lets other Start calls run before the leader is looked up.
        yield return new WaitForEndOfFrame();
        var newLeader = GameObject.Find(EscortAgroToSwamp.NewLeader).GetComponent<PeopleController>();
        newLeader.NowDialogPhase = 4;

        // The phase is checked every half second, so the marker stops updating at most 0.5 s after
        // the phase changes. The leader is found by name again on each pass.
        while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.SpeakWithNewLeaderAfterGuard)
        {
            MinimapManager.Instance.SetNewTarget(GameObject.Find(EscortAgroToSwamp.NewLeader).transform.position);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
