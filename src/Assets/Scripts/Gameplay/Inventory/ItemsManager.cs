using System;
using System.Collections.Generic;
using NuclearSunset.Behaviour.Inventory;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.Events;

public class ItemsManager : MyBehaviour
{
	#region Const.
	private const float distToPickItem = 5f;
	#endregion

	#region Audio clips.
	[Header("Audio clips")]
	[SerializeField] private AudioClip clipPickDroped;
	[SerializeField] private AudioClip clipMoveToSlot;
	[SerializeField] private AudioClip clipOutfit;
	#endregion

	#region Actions.
	/// <summary>
	/// Событие возникающее при подборе предмета игроком
	/// </summary>
	public UnityEvent OnPlayerPickItem = new UnityEvent();
	#endregion

	/// <summary>
	/// Содержимое инветаря
	/// </summary>
	public InventoryContent ItemsInInventory;
	/// <summary>
	/// Экземпляр менеджера предметов
	/// </summary>
	public static ItemsManager Instance { get; private set; }

	/// <summary>
	/// Хэш-таблица хранит информацию о том, сколько было создано предметов определенного типа(тип - уникальный идентефикатор)
	/// </summary>
	private static Dictionary<string, int> createdItemsCount;

	private List<Item> continueItemOnVilage = new List<Item>();
	private List<Item> continueItemOnForest = new List<Item>();
	private List<Item> continueItemOnSwamp = new List<Item>();
	private List<Item> continueItemOnSawmill = new List<Item>();
	private List<Item> continueItemOnCave = new List<Item>();

	/// <summary>
	/// Equals 512. The pick-up raycast sees only layer 9.
	/// </summary>
	private int layerMask = 1 << 9; //Только 9-й слой предметов сцены

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Выполняет подбор смотрящегося предмета
	/// </summary>
	public void PickItem(GameObject lookedItem)
	{
		//Проверяем, есть ли свободное место в котомке
		if (GetNewBagIndex(lookedItem.GetComponent<Item>()) != -1)
		{
			//Отключаем объект предмета
			lookedItem.GetComponent<Collider>().enabled = false;
			// MoveToBag either adds to an existing stack or stores its own copy, so the scene
			// object can be destroyed afterwards.
			lookedItem.GetComponentInChildren<Renderer>().enabled = false;
			//Перемещаем предмет сразу в сумку
			MoveToBag(lookedItem);
			//Проигрываем звук падения предмета
			AudioManager.Instance.PlayUIClip(clipPickDroped);

			OnPlayerPickItem.Invoke();
			//Уничтожаем объект предмета
			Destroy(lookedItem);
		}
		else //Иначе сообщаем о невозможности подбирания
			InventoryScreen.Instance.ShowNoFreeSpaceMessage();
	}

	#region Вспомогательные элементы.
	/// <summary>
	/// Смотрящего на экран предмет
	/// </summary>
	private GameObject lookedItem
	{
		get
		{
			//Смотрящий предмет
			GameObject looking = null;
			//Разрешен только 9-й слой
			//Проектируем луч из камеры в центр экрана
			Ray ray = GameUIManager.Instance.playerCamera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
			RaycastHit hitInfo;
			//Проверяем самый ближайший к игроку объект предмета, на который смотрит игрок
			if (Physics.Raycast(ray, out hitInfo, distToPickItem, layerMask))
			{
				//Получаем игровой объект, в который попал луч
				Transform colliderParent = hitInfo.transform;
				// The Item component must be on the hit transform itself. An Item on a parent of
				// the hit collider is not found.
				if (colliderParent.GetComponent<Item>() != null)
					//Сообщаем, что смотрим на предмет
					looking = colliderParent.gameObject;
			}
			return looking;
		}
	}
	#endregion

	#region Инвентарь.
	/// <summary>
	/// Выброс предмета из инвентаря
	/// </summary>
	/// <param name="type">Тип выбранного предмета</param>
	/// <param name="index">Индекс выбранного предмета</param>
	public void DropItem(SelectedType type, int index)
	{
		//Понижаем позицию предмета на метр в низ
		Vector3 dropPos = this.cacheTransform.position;
		// Bag and belt drops start one unit below this object. Slot drops use the parent's
		// position instead (see DropFromSlot).
		dropPos.y--;

		//Доступно к удалению только из котомки и из пояса
		switch (type)
		{
			// The scene copy is spawned before RemoveFromInventory, which may destroy the
			// inventory object. For a bag stack, only one unit is dropped.
			case SelectedType.Bag: AddToDropedShowOnScene(ItemsInInventory.ItemsInBag[index], ItemsInInventory.ItemsInBag[index].GetComponent<Item>().State, dropPos, Vector3.zero, true); break;
			case SelectedType.Belt: AddToDropedShowOnScene(ItemsInInventory.ItemsOnBelt[index], ItemsInInventory.ItemsOnBelt[index].GetComponent<Item>().State, dropPos, Vector3.zero, true); break;
			case SelectedType.Slot: DropFromSlot(index); break;
		}

		AudioManager.Instance.PlayUIClip(clipMoveToSlot);

		RemoveFromInventory(type, index);

		GameUIManager.Instance.UpdateSlotButtonVisible();
	}

	private void DropFromSlot(int index)
	{
		Vector3 dropPos = this.cacheTransform.parent.position;
		dropPos.y--;

		switch (index)
		{
			//Выброс куртки
			case 0:
				{
					AddToDropedShowOnScene(ItemsInInventory.Outfit, ItemsInInventory.Outfit.GetComponent<Item>().State, dropPos, Vector3.zero, true);
				}
				break;
			//Удаление первого предмета в слоте
			case 1:
				{
					GameUIManager.Instance.WeaponStateValue = -1f;
					WeaponController.Instance.HideWeapon(ItemsInInventory.ItemInSlot1.GetComponent<Item>());
					AddToDropedShowOnScene(ItemsInInventory.ItemInSlot1, ItemsInInventory.ItemInSlot1.GetComponent<Item>().State, dropPos, Vector3.zero, true);
					GameUIManager.Instance.UpdateSlotButtonVisible();
				}
				break;
			//Удаление второго предмета в слоте
			case 2:
				{
					GameUIManager.Instance.WeaponStateValue = -1f;
					WeaponController.Instance.HideWeapon(ItemsInInventory.ItemInSlot2.GetComponent<Item>());
					AddToDropedShowOnScene(ItemsInInventory.ItemInSlot2, ItemsInInventory.ItemInSlot2.GetComponent<Item>().State, dropPos, Vector3.zero, true);
					GameUIManager.Instance.UpdateSlotButtonVisible();
				}
				break;
		}
	}

	/// <summary>
	/// Добавление предмета на сцену
	/// </summary>
	/// <param name="dropedItem">
	/// Добавляемый предмет. Внимание! предмет должен находиться в папке Processing/Don't Delete Me либо иметь доступ изначально.
	/// </param>
	/// <param name="state">
	/// Состояние предмета
	/// </param>
	/// <param name="pos">Позиция</param>
	/// <param name="rot">Поворот</param>
	/// <param name="dropedByPlayer">Выброшен ли предмет игроком?</param>
	public void AddToDropedShowOnScene(GameObject dropedItem, float state, Vector3 pos, Vector3 rot, bool dropedByPlayer)
	{
		//Создание объекта выброшенного предмета
		Transform newDroped = Instantiate(dropedItem.transform);
		// Setting parent keeps the world transform, and the position is assigned right after.
		newDroped.parent = GameObject.Find("ItemsCollection").transform;
		newDroped.GetComponent<Item>().State = state;
		// Inventory copies have their renderer and collider switched off, so they are switched
		// back on for the scene.
		newDroped.GetComponentInChildren<Renderer>().enabled = true;
		newDroped.GetComponent<Collider>().enabled = true;
		//Установка позиции
		newDroped.position = pos;

		if (dropedByPlayer)
		{
			newDroped.rotation = Quaternion.Euler(0, cacheTransform.rotation.eulerAngles.y, 0);
			// Translate works in local space by default, so the item lands half a unit ahead of
			// the player's facing. Only yaw is kept.
			newDroped.Translate(Vector3.forward * 0.5f);
		}
		else
			newDroped.rotation = Quaternion.Euler(rot);
	}

	/// <summary>
	/// Удаление предмета из инвентаря
	/// </summary>
	/// <param name="type">Тип выбранного предмета</param>
	/// <param name="index">Индекс выбранного предмета</param>
	public void RemoveFromInventory(SelectedType type, int index)
	{
		switch (type)
		{
			case SelectedType.Bag:
			{
				// A stack above 1 only loses one unit. The last unit removes the entry at the same
				// index from both lists, which shifts every later index down by one.
				if (ItemsInInventory.CountInBagSlot[index] > 1)
						ItemsInInventory.CountInBagSlot[index]--;
				else
				{
					Destroy(ItemsInInventory.ItemsInBag[index]);
					// ItemsInBag and CountInBagSlot must stay the same length and in the same
					// order.
					ItemsInInventory.CountInBagSlot.RemoveAt(index);
					ItemsInInventory.ItemsInBag.RemoveAt(index);
				}
			}break;
			case SelectedType.Belt:
			{
				Destroy(ItemsInInventory.ItemsOnBelt[index]);
				ItemsInInventory.ItemsOnBelt.RemoveAt(index);

				// Refreshed after removal so that the counter reflects the new belt contents.
				WeaponController.Instance.UpdateAmmoCounter();
			}break;
			case SelectedType.Slot:
			{
				switch (index)
				{
					//Удаление куртки
					case 0:
					{
						Destroy(ItemsInInventory.Outfit);
						ItemsInInventory.Outfit = null;
					}break;
					//Удаление первого предмета в слоте
					case 1:
						{
							Destroy(ItemsInInventory.ItemInSlot1);
							ItemsInInventory.ItemInSlot1 = null;
						}
						break;
					//Удаление второго предмета в слоте
					case 2:
						{
							Destroy(ItemsInInventory.ItemInSlot2);
							ItemsInInventory.ItemInSlot2 = null;
						}
						break;
				}
			}break;
		}
		//Обновление данных инвентаря
		InventoryScreen.Instance.DrawItems();
	}

	/// <summary>
	/// Процент защиты устанавливаемой куртки
	/// </summary>
	public float ProtectionPercent
	{
		get
		{
			if (ItemsInInventory.Outfit != null)
			{
				Outfit outfit = ItemsInInventory.Outfit.GetComponent<Outfit>();
				// Product of the guard value and the wear. For example, Guard 0.4 at State 0.5
				// gives 0.2.
				return outfit.Guard * outfit.State;
			}
			else return 0;
		}
	}

	/// <summary>
	/// Получить урон по куртке
	/// </summary>
	public void TakeDamageOutfit()
	{
		if (ItemsInInventory.Outfit == null)
			return;

		Outfit outfit = ItemsInInventory.Outfit.GetComponent<Outfit>();
		// Each hit takes 0.01 to 0.025, and State stays within 0 to 1, so a new outfit wears out
		// after 40 to 100 hits.
		outfit.State = Mathf.Clamp(outfit.State - UnityEngine.Random.Range(0.01f, 0.025f), 0f, 1f);
	}

	/// <summary>
	/// Расзмещение предмета на указанной сцене(всегда выключенным)
	/// </summary>
	/// <param name="itemPrefabName">Название префаба предмета(из папки Resource/Items)</param>
	/// <param name="itemPos">Глобальная позиция</param>
	/// <param name="itemRot">Глобальный поворот</param>
	/// <param name="state">Состояние предмета</param>
	/// <param name="sceneName">Имя сцены</param>
	public void AddItemToAnotherLocation(string itemPrefabName, Vector3 itemPos, Vector3 itemRot, float state, string sceneName)
	{
		// Items for the current scene must go through AddToDropedShowOnScene instead.
		if (sceneName == Application.loadedLevelName)
			throw new ArgumentException("Предмет не должен создаваться для той же сцены, на которой сейчас находится игрок. Необходимо использовать AddToDropedShowOnScene.");

		//Создаем новый объект предмета по имени его префаба
		Item newItem = Instantiate(Resources.Load<Item>("Items/" + itemPrefabName));
		//Внутреннее имя предмета - уникальный ID объекта
		newItem.name = "continues_" + newItem.ID;
		//Перемещаем объект в групповую папку предметов
		newItem.cacheTransform.parent = GameObject.Find("ItemsCollection").transform;
		//Перемещаем объект на продолжающейся сцене
		newItem.cacheTransform.position = itemPos;
		newItem.cacheTransform.rotation = Quaternion.Euler(itemRot);
		newItem.State = state;

		//Сначала выключаем
		newItem.cacheGameObject.SetActive(false);

		switch (sceneName)
		{
			case "l1_vilage": continueItemOnVilage.Add(newItem); break;
			case "l2_forest": continueItemOnForest.Add(newItem); break;
			case "l3_swamp": continueItemOnSwamp.Add(newItem); break;
			case "l4_sawmill": continueItemOnSawmill.Add(newItem); break;
			case "l5_cave": continueItemOnCave.Add(newItem); break;
		}
	}

	/// <summary>
	/// Экипировать предмет
	/// </summary>
	/// <param name="index">Индекс предмета из котомки</param>
	/// <param name="slotNumber">Номер слота: 0 - куртка, 1 - первый предмет, 2 - второй предмет</param>
	public void EquipItem(int index, int slotNumber = 0)
	{
		switch (slotNumber)
		{
			case 0:
			{
				//Если куртка уже экипирована
				if (ItemsInInventory.Outfit != null)
				{
					//Освобождаем слот куртки
					if (DeactivingItem(0))
				{
					AudioManager.Instance.PlayUIClip(clipOutfit);
					//Добавляем в слот куртки такую же, как предмет котомки с соответ. индексом
					ItemsInInventory.Outfit = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.Outfit.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
					//Обновление котомки
					InventoryScreen.Instance.DrawItems();
					}
					else
						InventoryScreen.Instance.ShowNoFreeSpaceMessage();
				}
				else
				{
					AudioManager.Instance.PlayUIClip(clipOutfit);
					//Добавляем в слот куртки такую же, как предмет котомки с соответ. индексом
					ItemsInInventory.Outfit = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.Outfit.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
					//Обновление котомки
					if (InventoryScreen.Instance)
						InventoryScreen.Instance.DrawItems();
				}
			}
			break;
			case 1:
			{
				if (ItemsInInventory.ItemInSlot1 != null)
				{
					// Same order as for the outfit: the old item is freed first, and the copy is
					// made before the bag entry is removed.
					if (DeactivingItem(1))
				{
					//Воспроизводим звук перемещения по котомке
					AudioManager.Instance.PlayUIClip(clipMoveToSlot);
					//Добавляем в первый слот предмет
					ItemsInInventory.ItemInSlot1 = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.ItemInSlot1.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
						//Показываем меш предмета
						WeaponController.Instance.SetActiveWeaponMesh(ItemsInInventory.ItemInSlot1.GetComponent<Item>());
						//Обновление котомки
						InventoryScreen.Instance.DrawItems();
					}
					else
						InventoryScreen.Instance.ShowNoFreeSpaceMessage();
				}
				else
				{
					//Воспроизводим звук перемещения по котомке
					AudioManager.Instance.PlayUIClip(clipMoveToSlot);
					//Добавляем в первый слот предмет
					ItemsInInventory.ItemInSlot1 = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.ItemInSlot1.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
					//Показываем меш предмета
					WeaponController.Instance.SetActiveWeaponMesh(ItemsInInventory.ItemInSlot1.GetComponent<Item>());
					//Обновление котомки
					if (InventoryScreen.Instance)
						InventoryScreen.Instance.DrawItems();
				}
				GameUIManager.Instance.UpdateSlotButtonVisible();
			}
			break;
			case 2:
				{
				if (ItemsInInventory.ItemInSlot2 != null)
				{
					if (DeactivingItem(2))
					{
					//Воспроизводим звук перемещения по котомке
					AudioManager.Instance.PlayUIClip(clipMoveToSlot);
					//Добавляем во второй слот предмет
					ItemsInInventory.ItemInSlot2 = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.ItemInSlot2.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
						//Показываем меш предмета
						WeaponController.Instance.SetActiveWeaponMesh(ItemsInInventory.ItemInSlot2.GetComponent<Item>());
						//Обновление котомки
						InventoryScreen.Instance.DrawItems();
					}
					else
						InventoryScreen.Instance.ShowNoFreeSpaceMessage();
				}
				else
				{
					//Воспроизводим звук перемещения по котомке
					AudioManager.Instance.PlayUIClip(clipMoveToSlot);
					//Добавляем во второй слот предмет
					ItemsInInventory.ItemInSlot2 = Instantiate(ItemsInInventory.ItemsInBag[index]);
					ItemsInInventory.ItemInSlot2.transform.parent = GameObject.Find("ItemsCollection").transform;
					//Удаляем из котомки
					RemoveFromInventory(SelectedType.Bag, index);
					//Показываем меш предмета
					WeaponController.Instance.SetActiveWeaponMesh(ItemsInInventory.ItemInSlot2.GetComponent<Item>());
					//Обновление котомки
					if (InventoryScreen.Instance)
						InventoryScreen.Instance.DrawItems();
				}
				GameUIManager.Instance.UpdateSlotButtonVisible();
			}

			break;
		}
	}

	/// <summary>
	/// Деактивировать предмет
	/// </summary>
	/// <returns>true - если есть свободное место в котомке, false - если нет</returns>
	/// <param name="slotNumber">Номер слота: 0 - куртка, 1 - первый предмет, 2 - второй предмет</param>
	public bool DeactivingItem(int slotNumber)
	{
		switch (slotNumber)
		{
			case 0:
				{
					// MoveToBag stores its own copy or increments a stack, so the equipped object
					// can be destroyed once it succeeds.
					bool success = MoveToBag(ItemsInInventory.Outfit);
					if (success)
					{
						Destroy(ItemsInInventory.Outfit);
						ItemsInInventory.Outfit = null;
						//Перерисовка котомки
						InventoryScreen.Instance.DrawItems();
					}
					return success;
				}
			case 1:
				{
					bool success = MoveToBag(ItemsInInventory.ItemInSlot1);
					if (success)
				{
						//Обновление счетчика оружия
						GameUIManager.Instance.WeaponStateValue = -1f;
						// HideWeapon runs before Destroy, while the Item component still exists.
						WeaponController.Instance.HideWeapon(ItemsInInventory.ItemInSlot1.GetComponent<Item>());

					Destroy(ItemsInInventory.ItemInSlot1);
					ItemsInInventory.ItemInSlot1 = null;
					//Перерисовка котомки
					InventoryScreen.Instance.DrawItems();
					GameUIManager.Instance.UpdateSlotButtonVisible();
					}
					return success;
				}
			case 2:
				{
					bool success = MoveToBag(ItemsInInventory.ItemInSlot2);
					if (success)
				{
						//Обновление счетчика оружия
						GameUIManager.Instance.WeaponStateValue = -1f;
						WeaponController.Instance.HideWeapon(ItemsInInventory.ItemInSlot2.GetComponent<Item>());

					Destroy(ItemsInInventory.ItemInSlot2);
					ItemsInInventory.ItemInSlot2 = null;
					//Перерисовка котомки
					InventoryScreen.Instance.DrawItems();
					GameUIManager.Instance.UpdateSlotButtonVisible();
					}
					return success;
				}

			// Any other slot number reports failure.
			default: return false;
		}
	}

	/// <summary>
	/// Использование провизии по индексу
	/// </summary>
	/// <param name="index">Индекс провизии из котомки</param>
	public void UseProvision(int index)
	{
		//Воспроизводим звук перемещения по котомке
		AudioManager.Instance.PlayUIClip(clipMoveToSlot);
		//Изменяем показатель голода
		PlayerStats.Instance.Hunger += ItemsInInventory.ItemsInBag[index].GetComponent<Provision>().HungryRecovery;
		//Изменяем показатель здоровья
		PlayerStats.Instance.Health += ItemsInInventory.ItemsInBag[index].GetComponent<Provision>().HealthRecovery;

		//Удаляем из котомки
		RemoveFromInventory(SelectedType.Bag, index);
		//Обновление котомки
		InventoryScreen.Instance.DrawItems();
	}

	/// <summary>
	/// Способна ли котомка принять данные предметы(имеется ли в ней свободные слоты)
	/// </summary>
	public bool CapableAddItems(Item[] items)
	{
		foreach (Item item in items)
	{
			// Each item is tested against the bag as it is now, not with the earlier items of the
			// array already added.
			if (GetNewBagIndex(item) == -1)
			return false;
		}
		return true;
	}

	/// <summary>
	/// Перемещение в котомку предмета-префаба
	/// </summary>
	/// <returns>true - если есть свободное место в котомке, false - если нет</returns>
	/// <param name="movedItem">Предмет-префаб</param>
	public bool MoveToBag(GameObject movedItem)
	{
		//Если есть свободное место в котомке
		int index = GetNewBagIndex(movedItem.GetComponent<Item>());
		if (index != -1)
		{
			//Если это первый слот с новым типом предмета
			if (ItemsInInventory.ItemsInBag.Count == index)
			{
				//Создание экземпляра предмета
			GameObject addItem = Instantiate(movedItem);
			addItem.GetComponent<Collider>().enabled = false;
			addItem.GetComponentInChildren<Renderer>().enabled = false;
			addItem.transform.parent = GameObject.Find("ItemsCollection").transform;
			ItemsInInventory.ItemsInBag.Add(addItem);
				ItemsInInventory.CountInBagSlot.Add(1);
			}
			else
				ItemsInInventory.CountInBagSlot[index]++;
		}
		return index != -1;
	}

	/// <summary>
	/// Получить индекс для нового слота в котомке. -1 - если нет места.
	/// </summary>
	private int GetNewBagIndex(Item newItem)
	{
		//Если в слоте содержится такой же предмет, то можно докинуть
		for (int i = 0; i < ItemsInInventory.ItemsInBag.Count; i++)
		{
			// Stacking needs an equal ID and an equal State, up to 10 per slot. With 20 slots, the
			// bag holds at most 200 items.
			if (ItemsInInventory.CountInBagSlot[i] < 10 /*(поддерживается 10 шт одного типа на предмет)*/ && ItemsInInventory.ItemsInBag[i].GetComponent<Item>().ID == newItem.ID && ItemsInInventory.ItemsInBag[i].GetComponent<Item>().State == newItem.State)
				return i;
		}
		//Если можно добавить новый слот в котомку
		if (ItemsInInventory.ItemsInBag.Count < 20 /*(20 слотов в котомке)*/)
			return ItemsInInventory.ItemsInBag.Count;
		return -1;
	}

	/// <summary>
	/// Содержит ли котомка указанный предмет
	/// </summary>
	/// <param name="id">Идентефикатор предмета</param>
	/// <param name="count">Количество</param>
	public bool ContainItemInBag(string id, int count = 1)
	{
		for (int i = 0; i < ItemsInInventory.ItemsInBag.Count; i++)
		{
			// count is reduced across all matching stacks. For example, stacks of 10 and 3 with
			// count 12 leave 2 and then -1, so the result is true. Non-matching entries leave
			// count untouched.
			if (ItemsInInventory.ItemsInBag[i].GetComponent<Item>().ID == id && (count -= ItemsInInventory.CountInBagSlot[i]) <= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Содержит ли вещь с индентификиатором id в инвентаре
	/// </summary>
	/// <param name="id">ID предмета</param>
	public bool ContainItemAnywhere(string id)
	{
		//Первым делом проверяем содержимое котомки
		if (ContainItemInBag(id))
			return true;
		//Если не нашли, то проверяем предметы на поясе
		else if (ItemsInInventory.ItemsOnBelt.Find(item => item.GetComponent<Item>().ID == id) != null)
			return true;
		//Если не нашли, то проверяем первый слот
		else if (ItemsInInventory.ItemInSlot1 != null && ItemsInInventory.ItemInSlot1.GetComponent<Item>().ID == id)
			return true;
		//Если не нашли, то проверяем второй слот
		else if (ItemsInInventory.ItemInSlot2 != null && ItemsInInventory.ItemInSlot2.GetComponent<Item>().ID == id)
			return true;
		//Если не нашли, то проверяем куртку
		else if (ItemsInInventory.Outfit && ItemsInInventory.Outfit.GetComponent<Item>().ID == id)
		    return true;
		//Иначе предметов с таким ID нет
		else
			return false;
	}

	/// <summary>
	/// Найти индекс предмета в котомке
	/// </summary>
	/// <param name="id">Идентефикатор предмета</param>
	public int IndexItemInBag(string id)
	{
		// Returns the first matching stack, whatever its State or count.
		for (int i = 0; i < ItemsInInventory.ItemsInBag.Count; i++)
			if (ItemsInInventory.ItemsInBag[i].GetComponent<Item>().ID == id)
				return i;
		return -1;
	}

	/// <summary>
	/// Перемещение вещи с котомки на пояс
	/// </summary>
	/// <param name="bagIndex">Индекс вещи в котомке</param>
	public void MoveToBeltFromBag(int bagIndex)
	{
		int index = GetNewBeltIndex(ItemsInInventory.ItemsInBag[bagIndex].GetComponent<Item>());
		//Если есть свободное место на поясе
		if (index != -1)
		{
			//Перемещение предмета на пояс
			GameObject prefabItem = Resources.Load<GameObject>("Items/" + ItemsInInventory.ItemsInBag[bagIndex].GetComponent<Item>().ID);
			//Если неудачно переносим на пояс
			if (!MoveToBelt(prefabItem))
				//Отображение сообщения о возможности переноса
				InventoryScreen.Instance.ShowNoFreeSpaceMessage();
			//Удаление предмета с индексом с котомки
			RemoveFromInventory(SelectedType.Bag, bagIndex);
		}
	}

	/// <summary>
	/// Получить индекс для нового слота на поясе. -1 - если нет места
	/// </summary>
	private int GetNewBeltIndex(Item newItem)
	{
		//10 - количество максимальных слотов на поясе
		if (ItemsInInventory.ItemsOnBelt.Count < 10)
			return ItemsInInventory.ItemsOnBelt.Count;
		return -1;
	}

	/// <summary>
	/// Перенести предмет на пояс
	/// </summary>
	/// <param name="movedItem">Предмет-префаб</param>
	public bool MoveToBelt(GameObject movedItem)
	{
		//Если есть свободное место на поясе
		int index = GetNewBeltIndex(movedItem.GetComponent<Item>());
		if (index != -1)
		{
			//Создание экземпляра предмета
			GameObject addItem = Instantiate(movedItem);
			// Every belt item is stored with State 1.
			addItem.GetComponent<Item>().State = 1;
			addItem.GetComponent<Collider>().enabled = false;
			addItem.GetComponentInChildren<Renderer>().enabled = false;
			addItem.transform.parent = GameObject.Find("ItemsCollection").transform;
			ItemsInInventory.ItemsOnBelt.Add(addItem);

			WeaponController.Instance.UpdateAmmoCounter();
		}
		return index != -1;
	}

	/// <summary>
	/// Перемещение вещи с пояса на котомку
	/// </summary>
	/// <param name="beltIndex">Индекс вещи на поясе</param>
	public void MoveToBagFromBelt(int beltIndex)
	{
		int index = GetNewBagIndex(ItemsInInventory.ItemsOnBelt[beltIndex].GetComponent<Item>());
		//Если есть свободное место в котомке
		if (index != -1)
		{
			//Перемещение предмета на котомку
			GameObject prefabItem = Resources.Load<GameObject>("Items/" + ItemsInInventory.ItemsOnBelt[beltIndex].GetComponent<Item>().ID);
			//Если неудачно переносим в котомку
			if (!MoveToBag(prefabItem))
				//Отображение сообщения о возможности переноса
				InventoryScreen.Instance.ShowNoFreeSpaceMessage();
			//Удаление предмета с индексом с пояса
			RemoveFromInventory(SelectedType.Belt, beltIndex);
		}
	}

	/// <summary>
	/// Возвращает количество предметов указанного типа на поясе
	/// </summary>
	/// <param name="ammoID">Идентефикатор предметов</param>
	public int GetCountAmmoOnBelt(string ammoID)
	{
		int count = 0;
		// Each belt entry is a single item, so the number of entries is the number of items.
		for (int i = 0; i < ItemsInInventory.ItemsOnBelt.Count; i++)
			if (ItemsInInventory.ItemsOnBelt[i].GetComponent<Item>().ID == ammoID)
				count++;
		return count;
	}

	/// <summary>
	/// Удаляет первую найденную вещь с указанным ID с пояса
	/// </summary>
	/// <param name="ammoID">Идентефикатор предметов</param>
	public void RemoveOneAmmo(string ammoID)
	{
		int index = -1;
		for (int i = 0; i < ItemsInInventory.ItemsOnBelt.Count; i++)
		{
			// Only the first match is removed.
			if (ItemsInInventory.ItemsOnBelt[i].GetComponent<Item>().ID == ammoID)
			{
				index = i;
				break;
			}
		}
		
		if (index != -1)
		{
			RemoveFromInventory(SelectedType.Belt, index);
			WeaponController.Instance.UpdateAmmoCounter();
		}
		else
			throw new ArgumentNullException("На поясе нет предмета с таким идентефикатором. Удаление невозможно.");
	}
	#endregion
}
