using UnityEngine;
using System.Collections;

/// <summary>
/// Player находятся с командантом в пещере
/// </summary>
public class BlockPlayerInCave: MyBehaviour {
	/// <summary>
	/// Parent of the game manager's transform, used as the player's root for turning.
	/// </summary>
	private Transform playerTransform; //Позиция юнита

	private PeopleController _comendant;
	/// <summary>
	/// Found by name on first use and then cached, so the comendant must already be in the scene
	/// when this is first read.
	/// </summary>
	private PeopleController comendantController {
		get {
			if (_comendant == null) {
				_comendant = GameObject.Find("npc_people_comendant").GetComponent<PeopleController>();
			}
			return _comendant;
		}
	}

	private bool startedDialog = false; //Вышли из диалога
	private bool isShowed = false; //показывали справку?

	private void Start() {
		playerTransform  = GameManager.Instance.cacheTransform.parent;
		MinimapManager.Instance.SetNewTarget(null);

		// Stays blocked until this component is disabled; OnDisable is the only place here that
		// releases it.
		MoveControl.Instance.BlockingMove = true;     //Block move player and joystick

		StartCoroutine(CoroutineRotatePlayerToCommandant());
	}

	private void Update() {
		ShowHelpText();
		CheckComendantIdle();
	}

	private void OnDisable() {
		MoveControl.Instance.BlockingMove = false;         //Unblock move player and joystick
	}

	//Поворачиваем игрока лицом к остальным
	private IEnumerator CoroutineRotatePlayerToCommandant() {
		// Positions are read only after the first frame has finished.
		yield return new WaitForEndOfFrame();
		Quaternion newRotation = Quaternion.LookRotation(comendantController.cacheTransform.position - playerTransform.position, Vector3.up);
		// Keeps only the yaw, so the player turns toward the comendant but never tilts when their
		// heights differ.
		playerTransform.rotation = Quaternion.Euler(0, newRotation.eulerAngles.y, 0);
	}

	//Показываем help по очередности
	private void ShowHelpText() {
		// help3 is shown once. After the dialog has been seen visible, this block never runs
		// again, so the help does not come back when the dialog closes.
		if (!startedDialog) {
			if (!isShowed) {
				GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help3"));
				isShowed = true;
			}
			
			startedDialog = DialogScreen.Instance.IsDialogVisible;
			if (startedDialog) {
				GraduallyTextWritten.Instance.HideAllText();
			}
		}
	}

	//Если аниматор поставил point to guard, но работа уже закончена, то стираем эту точку состояния
	private void CheckComendantIdle() {
		Vector3? target = comendantController.PointToGuardPosition;

		// The guard point is cleared only once guarding is done, so the comendant keeps a pending
		// point while still walking to it.
		if (target.HasValue && comendantController.CurrentState == PeopleController.PeopleState.Guarding && comendantController.DoneGuardTargetPosition) {
			comendantController.PointToGuardPosition = null;
		}
	}
}
