using UnityEngine;

public class SetPhaseLastSpeakWithCommandant: MyBehaviour, ILaunchFromDialog {
	//SETUP GAME STATE TO LOAD AFTER FADE OUT
	private void Start() {
		// The comendant is registered for l5_cave before saving, so he is present after the load.
		NPCSpawner.Instance.SpawnContinueNPC("l5_cave", "npc_people_comendant", new Vector3(0.9f, 0.1f, -11.17f), new Vector3(0f, 174.92f, 0f), 10, null, new System.DateTime(), PeopleController.PeopleState.Idle, Vector3.zero, new Quaternion(), 21, null, -1, null, 0);

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.LastSpeakWithCommandant;
		//Сохранение состояния для последующей загрузки, так как не даем делать сохранение в диалоге, пропадет человек
		SaveGameManager.Instance.SaveGame("l5_cave", 0);

		// Loads the autosave just written for l5_cave.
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
