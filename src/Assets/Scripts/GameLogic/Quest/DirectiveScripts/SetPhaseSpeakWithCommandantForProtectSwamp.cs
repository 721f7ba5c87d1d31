using UnityEngine;

public class SetPhaseSpeakWithCommandantForProtectSwamp: MyBehaviour, ILaunchFromDialog {
	//Переключаем квест на разговор с комендантом, чтобы защищать болото от заразы
	private void Start() {
		// The phase is set before saving. The swamp leader must be in the scene.
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithCommandantForProtectSwamp;
		GameObject.Find(MeetWithBoatLeader.SwampLeaderName).GetComponent<PeopleController>().NowDialogPhase = 3;

		SaveGameManager.Instance.SaveGame("speakWithCommandantForProtectSwamp");
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
