/*
 * Marks the minimap for the current scene. Once a frame has ended, it finds the new leader named
 * by EscortAgroToSwamp.NewLeader, sets him to dialog phase 8 and points the minimap at him if he
 * is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithCommandantForProtectSwamp : MyBehaviour
{
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetCave = new Vector3(-15.60f, 2.13f, 3.58f);
    private readonly Vector3 targetSwamp = new Vector3(121.97f, 102.73f, 75.99f);

    private void Start()
    {
        // The coroutine pauses at its first yield, so SetTarget sets its fixed point first. When
        // the leader is found, his position replaces that point.
        StartCoroutine(WaitSpawnNPC());
        SetTarget();
    }

    private void SetTarget()
    {
        // The village has no case here; in the village only the leader lookup can set a target.
        switch (Application.loadedLevelName)
        {
            case "l2_forest":
                MinimapManager.Instance.SetNewTarget(targetForest);
                break;
            case "l3_swamp":
                MinimapManager.Instance.SetNewTarget(targetSwamp);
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

    private IEnumerator WaitSpawnNPC()
    {
        yield return new WaitForEndOfFrame();

        var newLeader = GameObject.Find(EscortAgroToSwamp.NewLeader);
        if (newLeader != null)
        {
            MinimapManager.Instance.SetNewTarget(newLeader.transform.position);
            newLeader.GetComponent<PeopleController>().NowDialogPhase = 8;
        }
    }
}
