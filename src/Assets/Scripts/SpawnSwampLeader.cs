/*
 * Spawns the leader named SwampLeaderName through SpawnContinueNPC under "l3_swamp", guarding its
 * spawn point. It sets the dialog phase of the object named by EscortAgroToSwamp.NewLeader to 3,
 * then sets the story phase and saves.
 */
using UnityEngine;

public class SpawnSwampLeader : MyBehaviour, ILaunchFromDialog
{
    public static readonly string SwampLeaderName = "npc_people_swamp_leader";

    private readonly Vector3 leaderPosition = new Vector3(153.03f, 101.19f, 243.79f);
    private readonly float leaderRotationY = 174.92f;


    void Start()
    {
        NPCSpawner.Instance.SpawnContinueNPC("l3_swamp", SwampLeaderName, leaderPosition, new Vector3(0f, leaderRotationY, 0f), 10, null, new System.DateTime(), PeopleController.PeopleState.Guarding, leaderPosition, Quaternion.Euler(0f, leaderRotationY, 0f));
        // The object named by EscortAgroToSwamp.NewLeader must be active in the scene; otherwise
        // GameObject.Find returns null and this line throws.
        GameObject.Find(EscortAgroToSwamp.NewLeader).GetComponent<PeopleController>().NowDialogPhase = 3;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.MeetWithBoatLeader;
        SaveGameManager.Instance.SaveGame("meetWithBoatLeader");
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
