/*
 * Moves the story to SpeakBeforeEastBattle: the healer gets dialog phase 4, the comendant phase 8,
 * and the three regular village non-combatants phase 2 in StoryManager's shared phase table.
 */
using UnityEngine;

public class SetPhaseSpeakBeforeEastBattle: MyBehaviour, ILaunchFromDialog {
	//Комендант говорит остальным NPC
	private void Start() {
		// Both NPCs have to be present in the scene, as each Find result is used without a check.
		GameObject.Find("npc_people_healer").GetComponent<PeopleController>().NowDialogPhase = 4;
		GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 8;
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakBeforeEastBattle;
		// The non-combatants are set by name in StoryManager rather than on scene objects.
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_1"] = 2;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_2"] = 2;
		StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_3"] = 2;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
