/*
 * Opens the gate by deactivating its object; Awake stores this component as the static Instance.
 */
using UnityEngine;

/// <summary>
/// Ворота лагеря
/// </summary>
public class GateManager : MyBehaviour {
	public static GateManager Instance { get; private set; }

	[SerializeField]
	private GameObject gate;

	void Awake() {
		Instance = this;
	}

	public void OpenGate() {
		gate.SetActive(false);
	}
}
