/*
 * Restores a saved game into the running scene from an XML save file, which is read through
 * ProtectionManager.Decrypt and the XML helper. LoadGame stores the path in a field that every
 * loader reads, then runs the loaders in a fixed order: world time, old scene data, player stats,
 * inventory, dropped items, story phase, NPCs and start point. After that it clears the load state
 * on LoadGameManager, restores the UI and unfreezes the game. Several loaders decrypt and parse
 * the whole file again on their own. StartPoint runs after LoadPlayerStats, so a readable jump
 * point in the save overrides the stored placement.
 */
using UnityEngine;
using NuclearSunset.Behaviour.Inventory.Types;
using System.Collections.Generic;

public class LoadGame0_1_01 : MyBehaviour
{
    /// <summary>
    /// Set only by LoadGame; every private loader reads the save from this path.
    /// </summary>
    string saveGamePath;

    #region Public Methods
    public void LoadGame(string savePath)
    {
        // Must be set before the loaders run, because each one reads this field.
        this.saveGamePath = savePath;

        LoadWorldInfo();
        LoadOldData();
        LoadPlayerStats();
        LoadInventoryData();
        LoadDroppedItems();
        LoadStoryPhase();
        SpawnNPC();
        StartPoint();

        // Cleared only after all the data above has been applied.
        LoadGameManager.SaveGamePath = string.Empty;
        LoadGameManager.LevelLoaded = false;
        
        GameUIManager.Instance.HideLoadGameScreen();
        GameManager.Instance.FreezeGame = false;
        GameUIManager.Instance.StartScreensSet();
        LoadLevelProgress.Instance.Visible = false;

        // Removes only this component, so the loader is used once per LoadGame call.
        DestroyObject(this);
    }
    #endregion / Public Methods

    #region Private Methods
    void LoadWorldInfo()
    {
        // Convert.ToDateTime parses the stored text using the current culture.
        GameTimeManager.Instance.GameTime = System.Convert.ToDateTime(XML.getValueFromSingleNode(saveGamePath, "/world", "main", "date"));
        GameUIManager.Instance.ShowGameTime(GameTimeManager.Instance.GameTime);
        // Dialogue phases are replaced with an empty dictionary rather than read from the save.
        StoryManager.Instance.NonCombatantsDialogesPhases = new Dictionary<string, int>();
    }

    void LoadPlayerStats()
    {
        PlayerStats.Instance.Health = int.Parse(XML.getValueFromSingleNode(saveGamePath, "/params", "main", "health"));
        PlayerStats.Instance.Hunger = int.Parse(XML.getValueFromSingleNode(saveGamePath, "/params", "main", "hunger"));
        PlayerStats.Instance.Interval = int.Parse(XML.getValueFromSingleNode(saveGamePath, "/params", "upgrade", "interval"));
        PlayerStats.Instance.Money = int.Parse(XML.getValueFromSingleNode(saveGamePath, "/params", "upgrade", "money"));
        PlayerStats.Instance.LevelsIncreasedFreeScoresForAds = new List<int>();

        // The position is stored as "x;y;z", so "1.5;0;-3" becomes Vector3(1.5, 0, -3). It is
        // applied to the parent of cacheTransform, not to cacheTransform itself.
        string[] posXYZ = XML.getValueFromSingleNode(saveGamePath, "/params", "placement", "pos").Split(';');
        Vector3 spawnVector = new Vector3(float.Parse(posXYZ[0]), float.Parse(posXYZ[1]), float.Parse(posXYZ[2]));
        PlayerStats.Instance.cacheTransform.parent.position = spawnVector;

        string[] rotXYZ = XML.getValueFromSingleNode(saveGamePath, "/params", "placement", "pRot").Split(';');
        Vector3 rotVector = new Vector3(float.Parse(rotXYZ[0]), float.Parse(rotXYZ[1]), float.Parse(rotXYZ[2]));
        // The stored rotation is treated as Euler angles in degrees.
        PlayerStats.Instance.cacheTransform.parent.rotation = Quaternion.Euler(rotVector);
    }

    void LoadInventoryData()
    {
        // Every Item in the scene is destroyed, dropped ones included. LoadDroppedItems later
        // spawns the scene items again from the save.
        Item[] items = FindObjectsOfType<Item>();
        foreach(var item in items)
        {
            DestroyObject(item.gameObject);
        }
        // The slots and lists are emptied, so the loaders below fill an empty inventory.
        ItemsManager.Instance.ItemsInInventory.ItemInSlot1 = null;
        ItemsManager.Instance.ItemsInInventory.ItemInSlot2 = null;
        ItemsManager.Instance.ItemsInInventory.Outfit = null;
        ItemsManager.Instance.ItemsInInventory.ItemsOnBelt.Clear();
        ItemsManager.Instance.ItemsInInventory.ItemsInBag.Clear();
        LoadInventoryActiveSlots();
        LoadInventoryBag();        
    }

    void LoadInventoryActiveSlots()
    {
        WeaponController.Instance.HideAllWeapons();
        // Slot number 0 means the outfit, and 1 and 2 are the active slots. LoadSlotsItem maps
        // each number back to its XML node name.
        LoadSlotsItem(XML.getValueFromSingleNode(saveGamePath, "/slots", "outfit", "id"),0);
        LoadSlotsItem(XML.getValueFromSingleNode(saveGamePath, "/slots", "slot1", "id"), 1);
        LoadSlotsItem(XML.getValueFromSingleNode(saveGamePath, "/slots", "slot2", "id"), 2);
    }
    
    void LoadInventoryBag()
    {
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        xml.LoadXml(ProtectionManager.Decrypt(System.IO.File.ReadAllText(saveGamePath)));
        // Each child of /section/bag has an id, a state "st" and a count "c". With c="3", the same
        // instance is moved to the bag three times.
        foreach (System.Xml.XmlNode node in xml.SelectSingleNode("/section/bag"))
        {
            GameObject obj = Instantiate(GetItemFromResource(node.Attributes["id"].Value));
            obj.GetComponent<Item>().State = float.Parse(node.Attributes["st"].Value);
            int count = int.Parse(node.Attributes["c"].Value);
            for (int i = 0; i < count; i++)
            {
                ItemsManager.Instance.MoveToBag(obj);
            }
            // The instance serves only as the source for MoveToBag and is destroyed once the count
            // has been handled.
            Destroy(obj);
        }
    }
        
    void LoadSlotsItem(string id, int slotNumb = 0)
    {
        // An empty id means the slot was empty, and then nothing is loaded or equipped.
        if (id != string.Empty)
        {
            // The node name is derived from the number: 0 gives "outfit", 1 gives "slot1", 2 gives
            // "slot2". It is used to read that slot's state.
            string slot = "outfit";
            if (slotNumb != 0)
                slot = "slot" + slotNumb;
            GameObject obj = Instantiate(GetItemFromResource(id));
            obj.GetComponent<Item>().State = float.Parse(XML.getValueFromSingleNode(saveGamePath, "/slots", slot, "st"));
            ItemsManager.Instance.MoveToBag(obj);
            Destroy(obj);
            ItemsManager.Instance.EquipItem(0, slotNumb);
        }
    }

    GameObject GetItemFromResource(string id)
    {
        // Loads every prefab under Resources/Items on each call. It returns the first one whose
        // Item.ID equals id, or null when none matches.
        GameObject[] objs = Resources.LoadAll<GameObject>("Items");
        foreach (var obj in objs)
        {
            if (obj.GetComponent<Item>() != null && obj.GetComponent<Item>().ID == id)
                return obj;
        }
        return null;
    }

    void LoadDroppedItems()
    {
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        xml.LoadXml(ProtectionManager.Decrypt(System.IO.File.ReadAllText(saveGamePath)));

        // Only the node named after the loaded scene is read. Here the id is used as a prefab file
        // name under Items/, unlike GetItemFromResource, which matches Item.ID.
        foreach (System.Xml.XmlNode node in xml.SelectSingleNode("//section//items_on_scene//" + Application.loadedLevelName).ChildNodes)
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>("Items/" + node.Attributes["id"].Value));

            Transform trans = obj.transform;

            // Restored items are placed under the scene object named "ItemsCollection".
            trans.SetParent(GameObject.Find("ItemsCollection").transform);

            string[] posXYZ = node.Attributes["pos"].Value.Split(';');
            Vector3 spawnVector = new Vector3(float.Parse(posXYZ[0]), float.Parse(posXYZ[1]), float.Parse(posXYZ[2]));
            trans.position = spawnVector;

            string[] rotXYZ = node.Attributes["rot"].Value.Split(';');
            Vector3 rotVector = new Vector3(float.Parse(rotXYZ[0]), float.Parse(rotXYZ[1]), float.Parse(rotXYZ[2]));
            trans.rotation = Quaternion.Euler(rotVector);

            obj.GetComponent<Item>().State = float.Parse(node.Attributes["st"].Value);
        }
    }

    void LoadStoryPhase()
    {
        FindObjectOfType<StoryManager>().CurrentPhase = (StoryManager.StoryPhase)(int.Parse(XML.GetValueFromXML(saveGamePath, "behaviour", "currentPhase")));
    }

    void SpawnNPC()
    {
        // Existing NPCs are removed first, so that only the characters in the save remain.
        NPCController[] npcs = FindObjectsOfType<NPCController>();
        foreach(var npc in npcs)
        {
            DestroyObject(npc.gameObject);
        }
        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
        xml.LoadXml(ProtectionManager.Decrypt(System.IO.File.ReadAllText(saveGamePath)));
        foreach (System.Xml.XmlNode node in xml.SelectSingleNode("//section//characters//" + Application.loadedLevelName).ChildNodes)
        {
            // A missing attribute makes .Value throw NullReferenceException, and the outer catch
            // then skips that character.
            try
            {
                string[] posXYZ = node.Attributes["pos"].Value.Split(';');
                Vector3 spawnVector = new Vector3(float.Parse(posXYZ[0]), float.Parse(posXYZ[1]), float.Parse(posXYZ[2]));

                string[] rotXYZ = node.Attributes["rot"].Value.Split(';');
                Vector3 rotVector = new Vector3(float.Parse(rotXYZ[0]), float.Parse(rotXYZ[1]), float.Parse(rotXYZ[2]));

                // If the corpse items are missing or fail to parse, the character is spawned again
                // in the catch, with null corpse items.
                try
                {
                    List<GameObject> corpseItems = GetCorpseItems(node.Attributes["corpseItems"].Value);

                    NPCSpawner.Instance.SpawnSingleCharacter(node.Attributes["id"].Value, spawnVector, rotVector, corpseItems, health: int.Parse(node.Attributes["health"].Value));
                    // The instances were only passed to the spawner and are destroyed after it
                    // returns.
                    corpseItems.ForEach(Destroy);
                }
                catch
                {
                    NPCSpawner.Instance.SpawnSingleCharacter(node.Attributes["id"].Value, spawnVector, rotVector, null, health: int.Parse(node.Attributes["health"].Value));
                }
            }
            catch (System.NullReferenceException)
            {
                //unknown NPC, forget it
            }
        }
    }

    void LoadOldData()
    {
        if (System.IO.File.Exists(saveGamePath))
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.LoadXml(ProtectionManager.Decrypt(System.IO.File.ReadAllText(saveGamePath)));
            // These hold the children of items_on_scene and characters for all levels, not only
            // the current one.
            LoadGameManager.Instance.ItemsOnSceneOldData = xml.SelectNodes("section/items_on_scene")[0].ChildNodes;
            LoadGameManager.Instance.CharOnSceneOldData = xml.SelectNodes("section/characters")[0].ChildNodes;
        }
    }

    void StartPoint()
    {
        try
        {
            // The index comes from the "jumping/point" value. Any failure, such as a missing value
            // or a bad index, is ignored and leaves the placement from LoadPlayerStats.
            PlayerStats.Instance.cacheTransform.parent.position = JumpPoints.Instance.Points[int.Parse(XML.GetValueFromXML(saveGamePath, "jumping", "point"))].position;
            PlayerStats.Instance.cacheTransform.parent.rotation = JumpPoints.Instance.Points[int.Parse(XML.GetValueFromXML(saveGamePath, "jumping", "point"))].rotation;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Parses "id:state;id:state", so "a:0.5;b:1" gives two item instances with states 0.5 and 1.
    /// An empty string gives an empty list.
    /// </summary>
    List<GameObject> GetCorpseItems(string data)
    {
        List<GameObject> items = new List<GameObject>();
        if (data != string.Empty)
        {
            try
            {
                foreach (string itemStr in data.Split(';'))
                {
                    string id = itemStr.Split(':')[0];
                    string state = itemStr.Split(':')[1];

                    GameObject obj = Instantiate(GetItemFromResource(id));
                    obj.GetComponent<Item>().State = float.Parse(state);

                    items.Add(obj);
                }
            }
            catch
            {
                // Instances already created are destroyed before rethrowing, which lets SpawnNPC
                // fall back to spawning without corpse items.
                items.ForEach(Destroy);
                throw;
            }
        }
        return items;
    }
    #endregion / Private Methods
}
