/*
 * Drops three sprout items at fixed positions for the healer, then sets the healer's dialog phase
 * to 2 and moves the story to FindSproutsForHealer.
 */
using UnityEngine;

public class CreateSproutsForHealer: MyBehaviour, ILaunchFromDialog {
	/// <summary>
	/// One sprout is dropped per entry, so the length of this array sets how many sprouts appear.
	/// </summary>
	private Vector3[] posSrpouts = {
		new Vector3(206.84f, 50.219f, 122.37f),         
		new Vector3(205.851f, 50.2f, 121.952f),        
		new Vector3(205.68f, 50.02f, 123.2f)
	};


	//Create 3 sprouts for FindSproutsForHeler
	private void Start() {
		SpawnSprouts();

		// The healer object has to exist in the scene, since GetComponent is called on the Find
		// result directly.
		GameObject.Find("npc_people_healer").GetComponent<PeopleController>().NowDialogPhase = 2;
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FindSproutsForHealer;
	}

	//Spawn 3 sprouts
	private void SpawnSprouts() {
		// The same prefab path is loaded for every position; only the position changes between
		// drops.
		foreach (Vector3 posSprout in posSrpouts) {
			Debug.Log("Spawn sprout");
			GameObject prefabSprout = Resources.Load<GameObject>("Items/nouse_sprouts_for_healer");
			ItemsManager.Instance.AddToDropedShowOnScene(prefabSprout, 1f, posSprout, new Vector3(0f, 90f, 0f), false);
		}        
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
