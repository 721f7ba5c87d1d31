using UnityEngine;

/// <summary>
/// Same behaviour as EndGame. It never removes itself.
/// </summary>
public class ShowEndGamePopup: MyBehaviour, ILaunchFromDialog {
	//Показываем окно конца игры
	private void Start() {
		GameUIManager.Instance.ShowEndGamePopup();
	}

	/// <summary>
	/// Следующее действие
	/// </summary>
	/// <returns>Имя класса действия</returns>
	public string NextAction() {
		return string.Empty;
	}
}
