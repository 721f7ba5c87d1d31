/*
 * Spawns the three swamp group members for the l3_swamp scene, sets the comendant to dialog phase
 * 17 and sets the story phase to MeetWithGroupOnSwamp. NpcNames is public and static, so
 * ShootingOnSwamp finds the same members by name.
 */
using UnityEngine;

public class SpawnGroupOnSwampAndSetPhase : MyBehaviour, ILaunchFromDialog
{
    private readonly Vector3[] positions = new Vector3[]
    {
        new Vector3(135.25f, 102.36f, 107.54f),
        new Vector3(138.1f, 102.36f, 104.47f),
        new Vector3(139.15f, 102.36f, 102.2f)
    };

    private readonly float[] rotationsY = new float[]
    {
        -233.59f,
        -114.86f,
        -82.62f
    };

    public static readonly string[] NpcNames = new string[]
    {
        "npc_people_group_on_swamp_1",
        "npc_people_group_on_swamp_2",
        "npc_people_group_on_swamp_3"
    };

    private void Start()
    {
        SpawnGroup();
        GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 17;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.MeetWithGroupOnSwamp;
    }

    private void SpawnGroup()
    {
        // positions and rotationsY are read at the same index as NpcNames, so all three arrays
        // must keep the same length.
        for (int i = 0; i < NpcNames.Length; i++)
        {
            NPCSpawner.Instance.SpawnContinueNPC("l3_swamp", NpcNames[i], positions[i],
                new Vector3(0, rotationsY[i], 0), 15);
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
