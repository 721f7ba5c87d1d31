using UnityEngine;

/// <summary>
/// Точки появления игрока при переходе на локацию (индекс сохраняется в autosave)
/// </summary>
public class JumpPoints : MyBehaviour
{
	public static JumpPoints Instance { get; private set; }

	public Transform[] Points;

	void Awake()
	{
		Instance = this;
	}
}
