using UnityEngine;

/// <summary>
/// Комендант говорит, что будет закрывать входы в пещеру
/// </summary>
public class SetPhaseClosingEnters: MyBehaviour, ILaunchFromDialog {
	//Комендант говорит, что будет закрывать входы в пещеру
	private void Start() {
		// Dialog phase 11 goes with the ClosingEnterToCave1 phase, which the three hatch stages
		// then advance.
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 11;
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.ClosingEnterToCave1;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
