using UnityEngine;

/// <summary>
/// Первоначальное закрытие входа в пещеру
/// </summary>
public class ClosingEnterToCave1: MyBehaviour {
	/// <summary>
	/// These minimap targets are used in other levels. In l1_vilage this object's own position is
	/// the target.
	/// </summary>
	private readonly Vector3 targetForest = new Vector3(127.92f, 0, 320.4f);
	private readonly Vector3 targetSawmill = new Vector3(63.84f, 0f, 165.69f);

	private void Start() {          //Set target to cave enter
		// In levels not listed here the minimap target is left unchanged.
		switch (Application.loadedLevelName) {
			case "l1_vilage":
				MinimapManager.Instance.SetNewTarget(cacheTransform.position);
				break;

			case "l2_forest":
				MinimapManager.Instance.SetNewTarget(targetForest);
				break;

			case "l4_sawmill":
				MinimapManager.Instance.SetNewTarget(targetSawmill);
				break;
		}
	}

	private void OnTriggerEnter() {
		// A new event is built on every entry, so listeners from earlier entries do not pile up.
		UnityEngine.Events.UnityEvent closeEvent = new UnityEngine.Events.UnityEvent();
		closeEvent.AddListener(PlayerCloseEnter);

		GameUIManager.Instance.ShowActionButton(GameUIManager.ActionType.CloseHatch, closeEvent);
	}

	//Если отошли - прячем help и его кнопку
	private void OnTriggerExit() {
		GameUIManager.Instance.HideHelpFocused();
	}

	//Переход к следующей ступени закрытия входа в пещеру
	private void PlayerCloseEnter() {
		// This is stage 1 of 3. The phase is set before the save so that the save records stage 2.
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.ClosingEnterToCave2;

		SaveGameManager.Instance.SaveGame("closingEnterToCave1");
		GameUIManager.Instance.HideHelpFocused();
		// Deactivating the object stops this trigger from offering the button again.
		cacheGameObject.SetActive(false);
	}
}
