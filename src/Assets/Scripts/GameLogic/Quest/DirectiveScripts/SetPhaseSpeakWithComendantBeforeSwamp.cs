using UnityEngine;

public class SetPhaseSpeakWithComendantBeforeSwamp: MyBehaviour, ILaunchFromDialog {
	//Переключаем квест на разговор с комендантом перед спуском в болото
	private void Start() {
		// The wounded must be in the scene. He moves to dialog phase 3.
		GameObject.Find(SpawnEnemyAndSetTarget.WoundedID).GetComponent<PeopleController>().NowDialogPhase = 3;
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithComendantBeforeSwamp;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
