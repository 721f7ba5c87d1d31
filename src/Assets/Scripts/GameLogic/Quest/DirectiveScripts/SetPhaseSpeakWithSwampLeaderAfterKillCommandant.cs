using UnityEngine;

/// <summary>
/// После убийства коменданта переходим к разговору с лидером болота
/// </summary>
public class SetPhaseSpeakWithSwampLeaderAfterKillCommandant: MyBehaviour, ILaunchFromDialog {
	//После убийства коменданта устанавливаем болотного и квест
	private void Start() {
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithSwampLeaderAfterKillCommandant;
		// The new leader must be in the scene. He gets dialog phase 7, and the phase is set before
		// the save.
		GameObject.Find(EscortAgroToSwamp.NewLeader).GetComponent<PeopleController>().NowDialogPhase = 7;

		SaveGameManager.Instance.SaveGame("speakWithSwampLeaderAfterKillCommandant");
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
