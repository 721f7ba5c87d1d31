/*
 * Spawns the comendant at a fixed cave position in the Guarding state, moves the story to the
 * BlockPlayerInCave phase and then switches its own game object off, so the spawn runs once each
 * time the object is activated.
 */
using UnityEngine;

/// <summary>
/// Автоспавн комендата при входе в пещеру
/// </summary>
public class CaveSpawn: MyBehaviour {
	//Spawn helper
	private void Start() {
		SpawnComendant();
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.BlockPlayerInCave;
		cacheGameObject.SetActive(false);
	}

	//Спавн коменданта
	private void SpawnComendant() {
		Vector3 posComendant = new Vector3(-14.67f, 1.45f, 10.73f);
		Vector3 posToQuard = new Vector3(0.78f, 0.2f, -11.18f);
		Quaternion rotComendant = Quaternion.Euler(new Vector3(0f, -180f, 0f));
		// The comendant is spawned in Guarding with posToQuard as its guard point and rotComendant
		// turning it by -180 degrees about Y.
		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_comendant", posComendant, Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, posToQuard, rotComendant, 0, null, -1, null, 0, -1);
	}
}
