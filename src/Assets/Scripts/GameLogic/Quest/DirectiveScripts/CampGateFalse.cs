using UnityEngine;

/// <summary>
/// Умирает игрок, который подошел к открытым воротам
/// </summary>
public class CampGateFalse: MyBehaviour, ILaunchFromDialog {
	//Убиваем
	private void Start() {
		PlayerStats.Instance.Health = 0;
	}

	private void Update() {
		// Only this component is removed, on its first Update. The health set in Start stays at
		// zero.
		Destroy(this);
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
