/*
 * Puts three start-game sprout items into the bag, sets the Planting phase, saves for l1_vilage,
 * keeps a copy of that autosave as plantingOnSwamp.xml and then loads the autosave.
 */
using UnityEngine;
using System.IO;

public class MovingPlantedFromJail: MyBehaviour, ILaunchFromDialog {
	//Переносим посевы из тюремного окна
	private void Start() {
		GameObject sepedsPref = Resources.Load<GameObject>("Items/nouse_sprouts_food_start_game");

		// MoveToBag is called once per item, so three calls give three sprouts.
		for (int i = 0; i < 3; i++) {
			ItemsManager.Instance.MoveToBag(sepedsPref);
		}

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.Planting;
		SaveGameManager.Instance.SaveGame("l1_vilage", 1);
		string path = Application.persistentDataPath + "/saves/autosave.xml";
		string plantingOnSwampPath = Application.persistentDataPath + "/saves/plantingOnSwamp.xml";
		// File.Copy without the overwrite flag throws if the target exists, so the old copy is
		// deleted first.
		if (File.Exists(plantingOnSwampPath)) {
			File.Delete(plantingOnSwampPath);
		}
		// The copy is a separate file, so later writes to autosave.xml leave plantingOnSwamp.xml
		// as it was here.
		File.Copy(path, plantingOnSwampPath);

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
