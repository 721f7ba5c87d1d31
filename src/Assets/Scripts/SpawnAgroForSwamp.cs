/*
 * Spawns the four characters listed in NpcNames at fixed points, each told to guard its own spawn
 * point facing its listed yaw. It then sets the commandant's dialog phase to 19 and the story
 * phase to MeetWithAgroInVilage. SpawnDogsForAgro reads NpcNames to find and move the same group.
 */
using UnityEngine;

public class SpawnAgroForSwamp : MyBehaviour, ILaunchFromDialog
{
    public static readonly string[] NpcNames = {
		"npc_people_agro_1", 
		"npc_people_agro_2", 
		"npc_people_agro_3",
		"npc_people_new_leader"
	};

    /// <summary>
    /// Entry i here and in rotationsY belongs to NpcNames[i], so all three arrays must keep the
    /// same length and order or SpawnGroup throws IndexOutOfRangeException.
    /// </summary>
    private readonly Vector3[] positions =
    {
        new Vector3(54.56f, 51.25f, 229.84f),
        new Vector3(56.45f, 51.25f, 230.89f), 
        new Vector3(58.01f, 51.17f, 230.11f),
        new Vector3(56.89f, 51.26f, 228.5f)
    };

    private readonly float[] rotationsY =
    {
        162.91f,
        -179.91f,
        -153.22f,
        176.88f
    };

    private void Start()
    {
        SpawnGroup();
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 19;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.MeetWithAgroInVilage;
	}

    private void SpawnGroup()
    {
		for (int i = 0; i < NpcNames.Length; i++)
		{
		    // The yaw is passed twice: as the spawn rotation and as the guard rotation, so the
		    // character faces the same way standing at its post.
		    NPCSpawner.Instance.SpawnSingleCharacter(NpcNames[i], positions[i], new Vector3(0f, rotationsY[i], 0f), null, new System.DateTime(), PeopleController.PeopleState.Guarding, positions[i], Quaternion.Euler(new Vector3(0f, rotationsY[i], 0f)));
		}
	}


    public string NextAction()
    {
        return string.Empty;
    }
}
