using UnityEngine;

public class MovingToCommandantAterPlanting: MyBehaviour, ILaunchFromDialog {
	//Переходим в пещеру к коменданту
	private void Start() {
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.CommandantAfterPlanting;
		// The phase is set before saving, so the loaded l5_cave starts in CommandantAfterPlanting.
		SaveGameManager.Instance.SaveGame("l5_cave", 0);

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
