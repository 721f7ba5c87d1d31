/*
 * Places a nouse_case_kit item in the l4_sawmill location at FindMechanicKit.CaseKitPosition,
 * moves the story to FindMechanicKit and sets the mechanic's dialog phase to 1.
 */
using UnityEngine;

public class MechanicSpawnKit: MyBehaviour, ILaunchFromDialog {
	//Создаем для механика аптечку
	private void Start() {        
		ItemsManager.Instance.AddItemToAnotherLocation("nouse_case_kit", FindMechanicKit.CaseKitPosition, Vector3.zero, 1f, "l4_sawmill");
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FindMechanicKit;
		GameObject.Find("npc_people_mechanic").GetComponent<PeopleController>().NowDialogPhase = 1;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
