using UnityEngine;

/// <summary>
/// Устанавливаем коменданта в зоне доставки
/// </summary>
public class SetPhaseJailDelivery: MyBehaviour, ILaunchFromDialog {
	private readonly Vector3 targetPos = new Vector3(-7.98f, 0.07f, -3.38f);
	private void Start() {
		PeopleController comendant = GameObject.Find("npc_people_comendant").GetComponent<PeopleController>();
		// The comendant walks to this guard point and ends facing a yaw of zero.
		comendant.PointToGuardPosition = targetPos;
		comendant.PointToGuardRotation = Quaternion.Euler(Vector3.zero);
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.JailDelivery;
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
