/*
 * Creates NPCs from prefabs under Resources/NPC, restores their saved state, and finds enemy
 * targets within range. SpawnSingleCharacter instantiates a prefab and then applies, in order, the
 * PeopleController fields, health, death time, the spawn-area death handler, the transform,
 * aggression and corpse items. SpawnContinueNPC runs the same path for a scene the player is not
 * in, then deactivates the result and files it into one of five per-location lists.
 * GetEnemyPositions matches NPCs by GameObject name, so spawned objects are renamed to their
 * prefab name.
 */
using NuclearSunset.Behaviour.Inventory.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Данный класс необходим для создания NPC
/// </summary>
public class NPCSpawner : MyBehaviour
{
    /// <summary>
    /// Set in Awake, so the spawner that woke last is the one NPCController reaches through it.
    /// </summary>
    public static NPCSpawner Instance { get; private set; }

    /// <summary>
    /// Holds the inactive NPCs created by SpawnContinueNPC, one list per location name.
    /// GetEnemyPositions never finds these, because FindObjectsOfType skips inactive objects.
    /// </summary>
    private List<GameObject> continuesOnVilage = new List<GameObject>();
    private List<GameObject> continuesOnForest = new List<GameObject>();
    private List<GameObject> continuesOnSawmill = new List<GameObject>();
    private List<GameObject> continuesOnSwamp = new List<GameObject>();
    private List<GameObject> continuesOnCave = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Спавн одиночного персонажа
    /// </summary>
    /// <param name="characterName">Имя префаба</param>
    /// <param name="position">Позиция</param>
    /// <param name="rotation">Ротация</param>
    /// <param name="corpseItems">Предметы после смерти</param>
    /// <param name="timeOfDead">Время смерти</param>
    /// <param name="peopleState">Состояние PeopleController</param>
    /// <param name="guardPosition">Сторожит в данной координате</param>
    /// <param name="guardRotation">Сторожит с данным углом</param>
    /// <param name="dialogPhase">Фаза диалога</param>
    /// <param name="deadNPCInArea">Событие смерти NPC из spawnArea</param>
    /// <returns></returns>
    public GameObject SpawnSingleCharacter(string characterName, Vector3 position, Vector3 rotation,
        List<GameObject> corpseItems = null, DateTime timeOfDead = new DateTime(), PeopleController.PeopleState peopleState = PeopleController.PeopleState.Idle,
        Vector3 guardPosition = new Vector3(), Quaternion guardRotation = new Quaternion(), int dialogPhase = 0, EventHandler deadNPCInArea = null, 
        int spawnZoneIndex = -1, bool? aggression = null, int money = 0, int health = -1)
    {
        // The load path is "NPC/" plus the name, so characterName must match a prefab in a
        // Resources/NPC folder.
        GameObject character = Instantiate(Resources.Load<GameObject>("NPC/" + characterName));
        var NPCScript = character.GetComponent<NPCController>();
        var NPCType = NPCScript.GetType();
        var tr = character.transform;

        // Replaces the "(Clone)" suffix that Instantiate adds, so the name can match the entries
        // GetEnemyPositions checks in an enemy list.
        character.name = characterName;        

        //Если это торгаш или просто работяга
        if (NPCScript is PeopleController)
        {
            var newPeopleScript = NPCScript as PeopleController;
            newPeopleScript.CurrentState = peopleState;

            if (peopleState == PeopleController.PeopleState.Guarding)
            {
                newPeopleScript.PointToGuardPosition = guardPosition;
                newPeopleScript.PointToGuardRotation = guardRotation;
            }

            newPeopleScript.NowDialogPhase = dialogPhase;
            newPeopleScript.Money = money;
        }

        // A value of -1 keeps the prefab's health. A value of zero or less goes through the Health
        // setter, which clamps it to 0 and runs SetAsDead, and SetAsDead stamps the current game
        // time as the death time.
        if (health != -1)
            NPCScript.Health = health;

        // A saved corpse gets its recorded death time back in place of the one SetAsDead just
        // stamped, so RemoveCorpse counts its 30 minutes from the real death. TimeOfDead has a
        // protected setter, so it is written by reflection. Corpses never register the spawn-area
        // handler, so they cannot report a death a second time.
        if (health == 0)
        {
            NPCType.GetProperty("TimeOfDead").SetValue(NPCScript, timeOfDead, null);
        }
        else if (deadNPCInArea != null)
        {
            NPCScript.AddDeadEventFromSpawnArea(deadNPCInArea, spawnZoneIndex);
        }

        tr.position = position;
        tr.rotation = Quaternion.Euler(rotation);
        // Every spawned NPC becomes a child of the spawner's transform.
        tr.parent = cacheTransform;

        // A non-null value restores saved aggression by reflection, because Aggresion's setter is
        // protected. A null value rolls a new value against the prefab's chance.
        if (aggression != null)
        {
            NPCType.GetProperty("Aggresion").SetValue(NPCScript, (bool)aggression, null);
        }
        else
        {
            NPCScript.CalculateAggresion();
        }

        // Each given item is copied, hidden with its collider and renderer turned off, and
        // parented under the scene object named ItemsCollection. These copies replace the prefab's
        // own corpse items.
        if (corpseItems != null)
        {
            NPCScript.CorpseItems.Clear();

            foreach (var itemObj in corpseItems)
            {
                var newItemObj = Instantiate(itemObj);
                newItemObj.GetComponent<Collider>().enabled = false;
                newItemObj.GetComponentInChildren<Renderer>().enabled = false;
                newItemObj.transform.parent = GameObject.Find("ItemsCollection").transform;
                NPCScript.CorpseItems.Add(newItemObj.GetComponent<Item>());
            }
        }
        else
        {
            // When no items are given, the prefab's own list is copied the same way, so the NPC's
            // list holds new hidden instances in place of the objects the prefab referenced.
            var copiedItems = new List<Item>();

            foreach (var nowCorpseItem in NPCScript.CorpseItems)
            {
                var newItemObj = Instantiate(nowCorpseItem.gameObject);
                newItemObj.GetComponent<Collider>().enabled = false;
                newItemObj.GetComponentInChildren<Renderer>().enabled = false;
                newItemObj.transform.parent = GameObject.Find("ItemsCollection").transform;
                copiedItems.Add(newItemObj.GetComponent<Item>());
            }

            character.GetComponent<NPCController>().CorpseItems = copiedItems;
        }

        return character;
    }

    #region Continues
    /// <summary>
    /// Получить позиции NPC для конкретных NPC
    /// </summary>
    /// <param name="npcPos">Позиция NPC</param>
    /// <param name="enemyID">Враги</param>
    /// <param name="maxDistance">Максимальная дистанция</param>
    /// <returns></returns>
    public Transform[] GetEnemyPositions(Vector3 npcPos, string[] enemyID, float maxDistance)
    {
        // Every active NPCController is searched on each call. NearEnemy limits these calls to
        // about one every half second for each aggressive NPC.
        NPCController[] allNpc = FindObjectsOfType<NPCController>();

        List<Transform> enemyList = new List<Transform>();

        // The player counts only when the list contains "player"; its transform is the parent of
        // GameManager's transform. Example: with maxDistance 50, a player 40 units away is added
        // and one 60 units away is not.
        if (enemyID.Contains("player") && Vector3.Distance(npcPos, GameManager.Instance.cacheTransform.parent.position) <= maxDistance)
        {
            enemyList.Add(GameManager.Instance.cacheTransform.parent);
        }

        foreach (var nowNpc in allNpc)
        {
            // Only living NPCs whose name appears in enemyID are added. The result may be empty,
            // and NearEnemy treats an empty result as having no target.
            if (nowNpc.Health > 0 && enemyID.Contains(nowNpc.name) && Vector3.Distance(npcPos, nowNpc.cacheTransform.position) <= maxDistance)
            {
                enemyList.Add(nowNpc.cacheTransform);
            }
        }

        return enemyList.ToArray();
    }

    /// <summary>
    /// Спавн NPC на другой сцене.
    /// НЕЛЬЗЯ ИСПОЛЬЗОВАТЬ МЕТОД ДЛЯ СЦЕНЫ, НА КОТОРОЙ СЕЙЧАС НАХОДИТСЯ ИГРОК. ИНАЧЕ БУДЕТ ISEXCEPTION
    /// 
    /// Вообще, можно было реализовать данный метод через настройки сцены, но такой вариант быстрее и удобнее.
    /// </summary>
    public void SpawnContinueNPC(string locationName, string characterName, Vector3 position, Vector3 rotation, int health,
        List<GameObject> corpseItems = null, DateTime timeOfDead = new DateTime(), PeopleController.PeopleState peopleState = PeopleController.PeopleState.Idle,
        Vector3 guardPosition = new Vector3(), Quaternion guardRotation = new Quaternion(), int dialogPhase = 0, EventHandler deadNPCInArea = null, 
        int spawnZoneIndex = -1, bool? aggression = null, int money = 0)
    {
        if (locationName == Application.loadedLevelName)
        {
            throw new ArgumentException("Персонаж не должен создаваться для той же сцены, на которой сейчас находится игрок. Необходимо использовать SpawnSingleCharacter.");
        }

        // Health is a required argument here, so every stored NPC gets an explicit value, and a
        // value of 0 restores it as a corpse with its saved death time.
        var NPC = SpawnSingleCharacter(characterName, position, rotation, corpseItems, timeOfDead, peopleState, guardPosition,
            guardRotation, dialogPhase, deadNPCInArea, spawnZoneIndex, aggression, money, health);

        // Deactivated so the NPC is neither updated nor drawn in the current scene.
        NPC.SetActive(false);

        // An unknown location name matches no case, so the NPC stays inactive and is added to none
        // of the lists.
        switch (locationName)
        {
            case "l1_vilage":
                continuesOnVilage.Add(NPC);
                break;

            case "l2_forest":
                continuesOnForest.Add(NPC);
                break;

            case "l3_swamp":
                continuesOnSwamp.Add(NPC);
                break;

            case "l4_sawmill":
                continuesOnSawmill.Add(NPC);
                break;

            case "l5_cave":
                continuesOnCave.Add(NPC);
                break;
        }
    }
    #endregion
}
