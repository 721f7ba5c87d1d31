/*
 * Turns the new leader into the comendant. After one frame it moves the leader named by
 * EscortAgroToSwamp.NewLeader to a fixed post, gives him dialog phase 6, marks him on the minimap
 * and then destroys the old comendant. SetTarget first sets fixed scene points, and the leader's
 * position replaces them when he is found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeakWithNewLeaderAfterKillCommandant : MyBehaviour
{
    private readonly Vector3 targetForest = new Vector3(127.92f, 0f, 320.40f);
    private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);
    private readonly Vector3 targetCave = new Vector3(-15.60f, 2.13f, 3.58f);
    private readonly Vector3 targetSwamp = new Vector3(121.97f, 102.73f, 75.99f);
    private readonly Vector3 newCommandantPos = new Vector3(162.04f, 52.56f, 231.49f);
    private readonly float newCommandantRotY = 22.98f;

    private void Start()
    {
        StartCoroutine(WaitSpawnNPC());
        SetTarget();
    }

    private void SetTarget()
    {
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

        // The new leader is placed before the old comendant is destroyed. If either one is
        // missing, its step is skipped.
        SetNewCommandantPos();
        var oldCommandant = GameObject.Find("npc_people_comendant");
        if (oldCommandant != null)
        {
            Destroy(oldCommandant);
        }
    }

    private void SetNewCommandantPos()
    {
        if (GameObject.Find(EscortAgroToSwamp.NewLeader))
        {
            var newCommandant = GameObject.Find(EscortAgroToSwamp.NewLeader).transform;

            // The NavMeshAgent is switched off while the transform is moved and switched back on
            // afterwards, so the agent does not override the move.
            newCommandant.GetComponent<NavMeshAgent>().enabled = false;
            newCommandant.position = newCommandantPos;
            newCommandant.rotation = Quaternion.Euler(0f, newCommandantRotY, 0f);
            // The guard position and rotation are set to the same values, so his guard point and
            // facing match the post he now stands at.
            newCommandant.GetComponent<PeopleController>().PointToGuardPosition = newCommandantPos;
            newCommandant.GetComponent<PeopleController>().PointToGuardRotation = Quaternion.Euler(0f, newCommandantRotY, 0f);
            newCommandant.GetComponent<NavMeshAgent>().enabled = true;

            newCommandant.GetComponent<PeopleController>().NowDialogPhase = 6;
            MinimapManager.Instance.SetNewTarget(newCommandant.position);
        }
    }
}
