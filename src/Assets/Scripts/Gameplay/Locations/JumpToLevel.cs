using UnityEngine;

/// <summary>
/// Выход с локации: при входе игрока предлагает перейти на другую локацию
/// </summary>
public class JumpToLevel : MyBehaviour
{
	[SerializeField]
	private string levelName;       // Имя сцены локации
	[SerializeField]
	private int jumpPoint;          // Индекс точки в JumpPoints той локации
	[SerializeField]
	private bool aviable = true;    // Открыта ли локация

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 10)
		{
			if (aviable)
				GameUIManager.Instance.ShowAcceptJumpToLevel(levelName, Jump);
			else
				GameUIManager.Instance.ShowNotAviableLocationPopup();
		}
	}

	private void Jump()
	{
		GameUIManager.Instance.HideAcceptJumpToLevel();
		SaveGameManager.Instance.SaveGame(levelName, jumpPoint);
		LoadGameManager.Instance.LoadGame(Application.persistentDataPath + "/saves/autosave.xml");
	}
}
