/*
 * Removes the captain and two soldiers spawned by SpawnForestGroup, if they are present. It spawns
 * a mechanic and a healer, each guarding its spawn point. It then sets the story phase to
 * SpeakWithMechanic and sets five village noncombatants' dialog phases to 1.
 */
using UnityEngine;

public class SpawnMechanicAndHealer : MyBehaviour,ILaunchFromDialog
{
    void Start()
    {
        if(GameObject.Find("npc_people_forest_captain") != null)
        {
            // DestroyImmediate removes the object at once rather than at the end of the frame, so
            // a later Find in this frame no longer returns it.
            DestroyImmediate(GameObject.Find("npc_people_forest_captain"));
        }

        if (GameObject.Find("npc_people_forest_soldier_1") != null)
        {
            DestroyImmediate(GameObject.Find("npc_people_forest_soldier_1"));
        }

        if (GameObject.Find("npc_people_forest_soldier_2") != null)
        {
            DestroyImmediate(GameObject.Find("npc_people_forest_soldier_2"));
        }



        // Spawn mechanic and healer
        Vector3 mechanicPos = new Vector3(127.9924f, 51.182f, 248.1997f);
        // A yaw of -217.3863 degrees is the same heading as 142.6137 degrees (-217.3863 + 360).
        Vector3 mechanicRot = new Vector3(0f, -217.3863f, 0f);

		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_mechanic", mechanicPos, Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, mechanicPos, Quaternion.Euler(mechanicRot), 0, null, -1, null, -1);


		Vector3 healerPos = new Vector3(108.492f, 51.273f, 228.915f);
		Vector3 healerRot = new Vector3(0f, -203.3041f, 0f);

		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_healer", healerPos, Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, healerPos, Quaternion.Euler(healerRot), 0, null, -1, null, -1);

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithMechanic;

		// These entries are assigned outright, so any earlier value for these keys is replaced by
		// 1.
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_1"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_2"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_3"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_trader_1"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_trader_2"] = 1;

	}

	public string NextAction()
	{
		return string.Empty;
	}
}
