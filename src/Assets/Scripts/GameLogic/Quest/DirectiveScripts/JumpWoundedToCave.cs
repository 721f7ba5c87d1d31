using UnityEngine;

public class JumpWoundedToCave: MyBehaviour, ILaunchFromDialog {
	private readonly Vector3 woundedPosition = new Vector3(0.73f, 1.07f, -12.95f);
	/// <summary>
	/// Yaw in degrees.
	/// </summary>
	private readonly float woundedRotationY = 355.67f;
	//SETUP GAME STATE TO LOAD AFTER FADE OUT
	private void Start() {
		// The wounded is registered for l5_cave. His copy in this scene is then removed by
		// RemoveOldNpc.
		SpawnWoundedInCave();
		RemoveOldNpc();

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithWoundedInCave;
		//Сохранение состояния для последующей загрузки, так как не даем делать сохранение в диалоге, пропадет человек
		SaveGameManager.Instance.SaveGame("l5_cave", 5);

		LoadGameManager.Instance.LoadGame(Application.persistentDataPath + "/saves/autosave.xml");
	}

	//Спавним раненного в пещере
	private void SpawnWoundedInCave() {
		NPCSpawner.Instance.SpawnContinueNPC("l5_cave", SpawnEnemyAndSetTarget.WoundedID, woundedPosition, new Vector3(0f, woundedRotationY, 0f), 100, null, new System.DateTime(), PeopleController.PeopleState.Idle, Vector3.zero, new Quaternion(), 2, null, -1, null, 0);
	}

	//Удаляем старых лишних, оставленных в персистенте npc
	private void RemoveOldNpc() {
		// Friends not present in the scene are skipped.
		foreach (string name in SpawnGroupInForestAfterCave.NpcFriendsNames) {
			GameObject npc = GameObject.Find(name);
			if (npc != null) {
				DestroyImmediate(npc);
			}
		}

		// There is no null check here, so the wounded is expected to be in the scene.
		DestroyImmediate(GameObject.Find(SpawnEnemyAndSetTarget.WoundedID));
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
