/*
 * Spawns a trader from inspector fields, sets the gate guard named by gateSecurityName to dialog
 * phase 2, and moves the story to FindingTrader.
 */
using System;
using UnityEngine;

public class SpawnTrader : MyBehaviour
{
    [SerializeField]
    private string traderName;
    [SerializeField]
    private Vector3 traderPos;
    [SerializeField]
    private Vector3 traderRot;
    [SerializeField]
    private string gateSecurityName;

    private void Start()
    {
        Spawn();
        GameObject.Find(gateSecurityName).GetComponent<PeopleController>().NowDialogPhase = 2;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FindingTrader;
    }

    private void Spawn()
    {
        // The spawn position is also passed as the guard point.
        NPCSpawner.Instance.SpawnSingleCharacter(traderName, traderPos, Vector3.zero, null, new DateTime(),
            PeopleController.PeopleState.Guarding, traderPos, Quaternion.Euler(traderRot), 0, null, -1, null, -1);
    }
}
