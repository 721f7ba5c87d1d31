using System;
using UnityEngine;

/// <summary>
/// Посаженное растение: созревает по игровому времени, при сборе отдает урожай в котомку
/// </summary>
public class LandedPlant : MyBehaviour
{
	[SerializeField]
	private string harvestID;            // ID предмета урожая (Resources/Items)
	[SerializeField]
	private int minHarvest = 1;
	[SerializeField]
	private int maxHarvest = 3;
	[SerializeField]
	private float hoursToMatured = 24f;  // Игровых часов до созревания

	private DateTime plantingDate;
	private int countDroped;

	public void Planting()
	{
		plantingDate = GameTimeManager.Instance.GameTime;
		countDroped = UnityEngine.Random.Range(minHarvest, maxHarvest + 1);
	}

	public bool IsMatured
	{
		get { return GameTimeManager.Instance.GameTime >= plantingDate.AddHours(hoursToMatured); }
	}

	/// <summary>
	/// Сколько игрового времени осталось до созревания (ч:мм)
	/// </summary>
	public string TimeToMatured
	{
		get
		{
			TimeSpan left = plantingDate.AddHours(hoursToMatured) - GameTimeManager.Instance.GameTime;
			return string.Format("{0}:{1:00}", (int)left.TotalHours, left.Minutes);
		}
	}

	public void Collect()
	{
		GameObject harvest = Resources.Load<GameObject>("Items/" + harvestID);
		for (int i = 0; i < countDroped; i++)
		{
			if (!ItemsManager.Instance.MoveToBag(harvest))
				ItemsManager.Instance.AddToDropedShowOnScene(harvest, 1f, cacheTransform.position, Vector3.zero, false);
		}
		Destroy(cacheGameObject);
	}
}
