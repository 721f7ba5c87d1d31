/*
 * Sets the minimap target when the object starts. The village, forest, sawmill and cave levels use
 * a fixed point. On l3_swamp it uses the position of the swamp leader object, found after the
 * first frame ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeetWithBoatLeader : MyBehaviour
{
    /// <summary>
    /// LastSpeakWithSwampLeader also uses this name, so renaming the scene object means changing it
    /// here for both steps.
    /// </summary>
    public static readonly string SwampLeaderName = "npc_people_swamp_leader";

    /// <summary>
    /// Цели для минимапы
    /// </summary>
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.4f);
    private readonly Vector3 targetSawmill = new Vector3(164.69f, 0f, 34.14f);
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
                StartCoroutine(SetTargetOnLeader());
                break;
            case "l4_sawmill":
                MinimapManager.Instance.SetNewTarget(targetSawmill);
                break;
            case "l5_cave":
                MinimapManager.Instance.SetNewTarget(targetCave);
                break;
        }

    }

    private IEnumerator SetTargetOnLeader()
    {
        yield return new WaitForEndOfFrame();


        // Expects the leader object to exist once the first frame has ended, and takes its
        // position only once.
        MinimapManager.Instance.SetNewTarget(GameObject.Find(MeetWithBoatLeader.SwampLeaderName).transform.position);

    }
}
