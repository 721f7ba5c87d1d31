using UnityEngine;

/// <summary>
/// Бой с комендантом: спавним его, перемещаем игрока
/// </summary>
public class SetPhaseFightWithCommandant: MyBehaviour, ILaunchFromDialog {
	/// <summary>
	/// Shared name of the hostile commandant, used to spawn him and to find him elsewhere.
	/// </summary>
	public static readonly string EnemyCommandantName = "npc_people_killing_commandant";//Имя коменданта-врага

	private readonly Vector3 playerPos = new Vector3(0.56f, 1.11f, -10.32f);
	private readonly Vector3 commandantPos = new Vector3(-36.69f, 0.07f, -11.35f);
	private readonly float commandantRotY = 62.58f;

	//Перемещаем игрока, спавним коменданта
	private void Start() {
		// The helper must be in the scene. He moves to dialog phase 1.
		GameObject.Find(JailDelivery.HelperName).GetComponent<PeopleController>().NowDialogPhase = 1;

		// Moves the player root, the parent of the game manager's transform.
		GameManager.Instance.cacheTransform.parent.position = playerPos;

		NPCSpawner.Instance.SpawnSingleCharacter(EnemyCommandantName, commandantPos, new Vector3(0f, commandantRotY, 0f));

		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FightWithCommandant;
		// The save comes after the spawn and the phase switch, so reloading it starts the fight.
		SaveGameManager.Instance.SaveGame("fightWithCommandant");
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
