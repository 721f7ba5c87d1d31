/*
 * Sends each swamp NPC listed in SpawnGroupOnSwampAndSetPhase.NpcNames to its own guard point and
 * facing, gives them dialog phase 1, moves the story to ShootingOnSwamp and saves under
 * shootingOnSwamp.
 */
using UnityEngine;

public class SetShootingOnSwampPhase: MyBehaviour, ILaunchFromDialog {
	/// <summary>
	/// Read in parallel with NpcNames and targetRotationY: entry i belongs to the NPC at index i,
	/// so NpcNames must have no more than three names.
	/// </summary>
	private readonly Vector3[] targetPoints = new Vector3[] {
		new Vector3(145.26f, 102.56f, 185.03f),
		new Vector3(152.79f, 102.3f, 181.44f),
		new Vector3(158.22f, 102.28f, 179.04f)
	};
	/// <summary>
	/// Y angles in degrees; for example the NPC at index 1 faces Quaternion.Euler(0, 19.65, 0).
	/// </summary>
	private readonly float[] targetRotationY = new float[] {
		3f,
		19.65f,
		-6.15f
	};
	//Отправляем NPC болота стрелять и переключаем фазу
	private void Start() {
		SetTargetNPC();
		SetDialogs();
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.ShootingOnSwamp;

		SaveGameManager.Instance.SaveGame("shootingOnSwamp");
	}
	//Устанавливаем цель NPC болота, чтобы шли стрелять
	private void SetTargetNPC() {
		for (int i = 0; i < SpawnGroupOnSwampAndSetPhase.NpcNames.Length; i++) {
			PeopleController people = GameObject.Find(SpawnGroupOnSwampAndSetPhase.NpcNames[i]).GetComponent<PeopleController>();
			people.PointToGuardPosition = targetPoints[i];
			people.PointToGuardRotation = Quaternion.Euler(new Vector3(0f, targetRotationY[i], 0f));
			// Each NPC is switched to Guarding after its guard point and rotation are set.
			people.CurrentState = PeopleController.PeopleState.Guarding;
		}
	}

	//Ставим им фазу диалога
	private void SetDialogs() {
		foreach (string name in SpawnGroupOnSwampAndSetPhase.NpcNames) {
			GameObject.Find(name).GetComponent<PeopleController>().NowDialogPhase = 1;
		}
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
