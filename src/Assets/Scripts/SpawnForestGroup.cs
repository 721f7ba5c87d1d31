/*
 * Sets the commandant's dialog phase to 4 and spawns a captain and two soldiers at fixed points
 * near the camp, each guarding its spawn spot with its listed yaw. It then sets the story phase to
 * ForestGroupMeeting. SpawnMechanicAndHealer later destroys these three characters by name.
 */
using UnityEngine;

public class SpawnForestGroup : MyBehaviour, ILaunchFromDialog
{
	

    /// <summary>
    /// These fields are filled in SpawnGroup and used only there.
    /// </summary>
    private Vector3 captainPos;
	private Vector3 captainRot;

    private Vector3 soldierFirstPos;
    private Vector3 soldierFirstRot;

    private Vector3 soldierSecondPos;
    private Vector3 soldierSecondRot;

    void Start()
    {
        
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 4;
		SpawnGroup();
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.ForestGroupMeeting;

	}

    private void SpawnGroup()
    {
		captainPos = new Vector3(53.800f, 51.078f, 230.450f);
		captainRot = new Vector3(0f, 166f, 0f);

		soldierFirstPos = new Vector3(55.460f, 51.078f, 232.960f);
		soldierFirstRot = new Vector3(0f, 137f, 0f);

		soldierSecondPos = new Vector3(58.270f, 51.078f, 233.770f); 
		soldierSecondRot = new Vector3(0f, 190f, 0f);

		// Each character spawns with zero rotation; its Euler rotation is passed only as the guard
		// rotation.
		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_captain", captainPos, Vector3.zero, null, new System.DateTime(),PeopleController.PeopleState.Guarding, captainPos, Quaternion.Euler(captainRot));
		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_soldier_1", soldierFirstPos, Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, soldierFirstPos, Quaternion.Euler(soldierFirstRot));
		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_forest_soldier_2", soldierSecondPos, Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, soldierSecondPos, Quaternion.Euler(soldierSecondRot));
	}





    public string NextAction()
    {
        return string.Empty;
    }
}
