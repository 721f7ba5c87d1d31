using UnityEngine;
using System.Collections.Generic;

public class JumpToVilageAfterKillMonsters: MyBehaviour, ILaunchFromDialog {
	/// <summary>
	/// Static, so the names outlive the level load. Each Start run replaces the array, and it is
	/// empty when nobody survived.
	/// </summary>
	public static string[] AlivedNames { get; private set; }// Живые npc из лесу

	//SETUP GAME STATE TO LOAD AFTER FADE OUT
	private void Start() {
		List<string> alivedNpcList = new List<string>();

		// An NPC counts only if it is present and its health is above zero. Dead ones are left in
		// the scene and not listed.
		if (GameObject.Find("npc_people_forest_captain") != null && GameObject.Find("npc_people_forest_captain").GetComponent<PeopleController>().Health > 0) {
			DestroyImmediate(GameObject.Find("npc_people_forest_captain"));//destroy captain
			alivedNpcList.Add("npc_people_forest_captain");               //add alived npc for after respavn 
		}


		if (GameObject.Find("npc_people_forest_soldier_1") != null && GameObject.Find("npc_people_forest_soldier_1").GetComponent<PeopleController>().Health > 0) {
			DestroyImmediate(GameObject.Find("npc_people_forest_soldier_1"));//destroy soldier
			alivedNpcList.Add("npc_people_forest_soldier_1");
		}

		if (GameObject.Find("npc_people_forest_soldier_2") != null && GameObject.Find("npc_people_forest_soldier_2").GetComponent<PeopleController>().Health > 0) {
			DestroyImmediate(GameObject.Find("npc_people_forest_soldier_2"));//destroy soldier
			alivedNpcList.Add("npc_people_forest_soldier_2");
		}


		// Order is captain, soldier 1, soldier 2, with the dead skipped. For example, a dead
		// soldier 1 gives two names.
		AlivedNames = alivedNpcList.ToArray();

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpawnGroupFromForestAfterVilage;
		//Сохранение состояния для последующей загрузки, так как не даем делать сохранение в диалоге, пропадет человек
		SaveGameManager.Instance.SaveGame("l1_vilage", 3);

		// The autosave just written for l1_vilage is loaded, with the phase set before saving.
		LoadGameManager.Instance.LoadGame(Application.persistentDataPath + "/saves/autosave.xml");
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
