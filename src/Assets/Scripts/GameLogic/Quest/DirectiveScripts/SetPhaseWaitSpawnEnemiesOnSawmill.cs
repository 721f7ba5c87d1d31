using UnityEngine;

/// <summary>
/// After enemies kill - wait spawn other
/// </summary>
public class SetPhaseWaitSpawnEnemiesOnSawmill: MyBehaviour, ILaunchFromDialog {
	//state kill enemies
	private void Start() {
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.WaitSpawnEnemiesOnSawmill;
		GameObject.Find(EscortAgroToSwamp.NewLeader).GetComponent<PeopleController>().NowDialogPhase = 9;

		// The save is named after the kill step, not after the new wait phase.
		SaveGameManager.Instance.SaveGame("killEnemiesOnSawmill");
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
