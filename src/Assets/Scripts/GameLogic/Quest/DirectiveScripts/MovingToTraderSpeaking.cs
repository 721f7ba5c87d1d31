using UnityEngine;

public class MovingToTraderSpeaking: MyBehaviour, ILaunchFromDialog {
	//Убираем коменданта и переходим к торговцу
	private void Start() {
		// The comendant is removed before the save, so he is absent from the loaded village.
		DestroyImmediate(GameObject.Find("npc_people_comendant"));
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpawnTrader;
		SaveGameManager.Instance.SaveGame("l1_vilage", 2);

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
