using UnityEngine;
using System.Collections;

/// <summary>
/// Отдаем комманданту список из посаженого и подбиравем диалог от количества
/// </summary>
public class CommandantAfterPlanting: MyBehaviour {
	/// <summary>
	/// Scene name of the commandant, set in the inspector. Both coroutines look him up by this
	/// name.
	/// </summary>
	[SerializeField] private string commandantName;

	//setup
	private void Start() {
		DisableAllJumpingPoints();
		StartCoroutine(WaitCommandantSpawn());
		StartCoroutine(CoroutineRotatePlayerToCommandant());
	}

	//Ждем появления коменданта и ставим ему фазу диалога
	private IEnumerator WaitCommandantSpawn() {
		// Polls once per frame and waits indefinitely if no object with this name ever appears.
		while (GameObject.Find(commandantName) == null) {
			yield return null;
		}			
		GameObject.Find(commandantName).GetComponent<PeopleController>().NowDialogPhase = 2;
	}

	//Поворачиваем игрока лицом к остальным
	private IEnumerator CoroutineRotatePlayerToCommandant() {
		yield return new WaitForEndOfFrame();
		// Also polls for the commandant after the end-of-frame wait, then turns the player using
		// yaw only.
		while (GameObject.Find(commandantName) == null) {
			yield return null;
		}
		Quaternion newRotation = Quaternion.LookRotation(GameObject.Find(commandantName).transform.position - GameManager.Instance.cacheTransform.parent.position, Vector3.up);
		GameManager.Instance.cacheTransform.parent.rotation = Quaternion.Euler(0, newRotation.eulerAngles.y, 0);
	}

	//Защита от багов: выключаем все точки перехода
	private void DisableAllJumpingPoints() {
		// Only active JumpToLevel objects are found and switched off, which keeps the player in
		// this level during the scene.
		JumpToLevel[] jumpToLevels = FindObjectsOfType<JumpToLevel>();
		foreach (var jumpToLevel in jumpToLevels) {
			jumpToLevel.cacheGameObject.SetActive(false);
		}
	}
}
