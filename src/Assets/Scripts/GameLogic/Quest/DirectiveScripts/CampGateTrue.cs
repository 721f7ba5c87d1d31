using UnityEngine;

public class CampGateTrue: MyBehaviour, ILaunchFromDialog {
	//Открываем ворота
	private void Start() {
		GateManager.Instance.OpenGate();
	}

	private void Update() {
		// The component removes itself one frame after opening the gate.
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
