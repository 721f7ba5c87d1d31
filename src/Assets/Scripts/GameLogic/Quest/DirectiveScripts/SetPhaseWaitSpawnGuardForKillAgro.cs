using UnityEngine;

/// <summary>
/// Устаналиваем болотного в боевую фазу и ждем авто с солдатами для боя
/// </summary>
public class SetPhaseWaitSpawnGuardForKillAgro: MyBehaviour, ILaunchFromDialog {
	//Устаналиваем болотного в боевую фазу и ждем грузовик с солдатами
	private void Start() {
		// The swamp leader must be in the scene. There is no save in this step.
		GameObject.Find(SpawnSwampLeader.SwampLeaderName).GetComponent<PeopleController>().NowDialogPhase = 1;

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.WaitSpawnGuardForKillAgro;
		// The three swamp non-combatants are set to phase 1 by key.
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_1"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_2"] = 1;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_swamp_3"] = 1;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
