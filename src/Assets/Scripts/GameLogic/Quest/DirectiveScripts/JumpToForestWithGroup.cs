using UnityEngine;
using System.IO;

/// <summary>
/// Убираем капитана и двух солдат, сохраняем состояние и переходим в лес
/// </summary>
public class JumpToForestWithGroup: MyBehaviour, ILaunchFromDialog {
	//SETUP GAME STATE TO LOAD AFTER FADE OUT
	private void Start() {
		// The group is destroyed immediately, before the save below, so the save does not record
		// them.
		DestroyImmediate(GameObject.Find("npc_people_forest_captain"));//destroy captain
		DestroyImmediate(GameObject.Find("npc_people_forest_soldier_1"));//destroy soldier
		DestroyImmediate(GameObject.Find("npc_people_forest_soldier_2"));//destroy soldier
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpawnGroupInForest;
		//Сохранение состояния для последующей загрузки, так как не даем делать сохранение в диалоге, пропадет человек
		SaveGameManager.Instance.SaveGame("l2_forest", 0);
		//Сохраняем полное состояние в начале уровня
		string path = Application.persistentDataPath + "/saves/autosave.xml";
		// Backup copy of the fresh autosave. Any old copy is deleted first, because File.Copy
		// without overwrite throws when the target exists.
		string killForestMonstersPath = Application.persistentDataPath + "/saves/killForestMonsters.xml";
		if (File.Exists(killForestMonstersPath)) {
			File.Delete(killForestMonstersPath);
		}
		File.Copy(path, killForestMonstersPath);

		// The autosave written above is loaded, so the forest starts in the SpawnGroupInForest
		// phase.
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
