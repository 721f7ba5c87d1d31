using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store these fields and show them in the Inspector; new instances start
/// with empty lists, not null.
/// </summary>
[Serializable]
public class InventoryContent
{
	/// <summary>
	/// Содержимое первого слота предметов
	/// </summary>
	public GameObject ItemInSlot1;
	/// <summary>
	/// Содержимое второго слота предметов
	/// </summary>
	public GameObject ItemInSlot2;
	/// <summary>
	/// Содержимое слота куртки
	/// </summary>
	public GameObject Outfit;
	/// <summary>
	/// Содержимое пояса
	/// </summary>
	public List<GameObject> ItemsOnBelt = new List<GameObject>();
	/// <summary>
	/// Содержимое сумки
	/// </summary>
	public List<GameObject> ItemsInBag = new List<GameObject>();
	/// <summary>
	/// Количество в каждом слоте сумки
	/// </summary>
	public List<int> CountInBagSlot = new List<int>();
}
