/*
 * Spawns the three soldiers in NpcFriendsNames through SpawnContinueNPC under "l2_forest". Each
 * guards its start point with its start yaw. Start then sets the story phase and the commandant's
 * dialog phase to 15 and saves. SpawnEnemyAndSetTarget later uses NpcFriendsNames to find these
 * soldiers and give them new guard points.
 */
using UnityEngine;

public class SpawnGroupInForestAfterCave : MyBehaviour, ILaunchFromDialog
{
    public static readonly string[] NpcFriendsNames =
    {
        "npc_people_forest_after_cave_soldier_1",
        "npc_people_forest_after_cave_soldier_2",
        "npc_people_forest_after_cave_soldier_3"
    };

    /// <summary>
    /// npcFriendsStartPositions[i] and npcFriendsStartRotationY[i] belong to NpcFriendsNames[i];
    /// all three arrays must stay the same length.
    /// </summary>
    private readonly Vector3[] npcFriendsStartPositions =
        {
            new Vector3(131.99f, 1.38f, 314.58f),
            new Vector3(129.623f, 1.349f, 313.708f), 
            new Vector3(128.153f, 1.25f, 314.654f)
        };

    private readonly float[] npcFriendsStartRotationY = 
        { -55.3f, -4.8f, 7.3f};


    // Start is called before the first frame update
    void Start()
    {
        SpawnInForest();
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithGroupInForestAfterCave;
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 15;

		SaveGameManager.Instance.SaveGame("speakWithGroupInForestAfterCave");
	}

    private void SpawnInForest()
    {
        for (int i = 0; i < NpcFriendsNames.Length; i++)
        {
            // The start yaw is used both as the spawn rotation and as the guard rotation, so each
            // soldier faces the same way at its post.
            NPCSpawner.Instance.SpawnContinueNPC("l2_forest", NpcFriendsNames[i], npcFriendsStartPositions[i], new Vector3(0f, npcFriendsStartRotationY[i], 0f), 120, null, new System.DateTime(), PeopleController.PeopleState.Guarding, npcFriendsStartPositions[i], Quaternion.Euler(new Vector3(0f, npcFriendsStartRotationY[i], 0f)));
		}
    }



    public string NextAction()
    {
        return string.Empty;
    }
}
