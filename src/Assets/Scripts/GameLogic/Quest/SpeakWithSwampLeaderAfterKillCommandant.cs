/*
 * Marks a fixed point for the village, forest, sawmill and cave. After one frame it looks for the
 * leader named by MeetWithBoatLeader.SwampLeaderName; if he is present, he gets dialog phase 2 and
 * becomes the minimap target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithSwampLeaderAfterKillCommandant : MyBehaviour
{
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private readonly Vector3 targetSawmill = new Vector3(164.69f, 0f, 34.14f);
    private readonly Vector3 targetCave = new Vector3(19.14f, 2.17f, -8.16f);
    private readonly Vector3 targetVilage = new Vector3(12.82f, 51.25f, 462.30f);

    private void Start()
    {
        // The coroutine pauses at its first yield, so SetTarget runs first, and the leader's
        // position overrides it in any scene where he exists.
        StartCoroutine(WaitSpawnNPC());
        SetTarget();
    }

    private void SetTarget()
    {
        // There is no swamp case, so in l3_swamp only the leader lookup sets a target.
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                MinimapManager.Instance.SetNewTarget(targetVilage);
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

    private IEnumerator WaitSpawnNPC()
    {
        yield return new WaitForEndOfFrame();

        var boatLeader = GameObject.Find(MeetWithBoatLeader.SwampLeaderName);
        if (boatLeader != null)
        {
            boatLeader.GetComponent<PeopleController>().NowDialogPhase = 2;
            MinimapManager.Instance.SetNewTarget(boatLeader.transform.position);
        }
    }
}
