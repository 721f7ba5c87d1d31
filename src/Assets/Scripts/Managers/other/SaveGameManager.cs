using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable CheckNamespace
public class SaveGameManager : MyBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; other code reaches the manager through
    /// it.
    /// </summary>
    public static SaveGameManager Instance { get; private set; }

    #region Variables

    /// <summary>
    /// Target file for the save in progress; each SaveGame overload sets it before anything is
    /// written.
    /// </summary>
    private string saveGamePath;
    /// <summary>
    /// Document under construction, replaced by CreateFile on every save, so nothing from an
    /// earlier save carries into the next one.
    /// </summary>
    private XmlDocument currentSaveXML;
    /// <summary>
    /// The "section" root element; every writer appends its section here, and RestoreLocationData
    /// finds sections by the path section/&lt;name&gt; beneath it.
    /// </summary>
    private XmlNode nodeRoot;

    #endregion

    /// <summary>
    /// Registers the singleton; a later instance that awakens overwrites the reference.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Polls for F5 each frame and writes a manual save named "quicksave", replacing
    /// saves/quicksave.xml.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            SaveGame();
        }
    }

    /// <summary>
    /// Deletes every file directly in the saves folder, leaving any subfolders alone, and then
    /// reopens the load screen.
    /// </summary>
    public void ClearAllSaves()
    {
        // Directory.GetFiles throws if the saves folder does not exist yet.
        string[] saves = Directory.GetFiles(Application.persistentDataPath + "/saves");
        foreach (string save in saves)
        {
            File.Delete(save);
        }
        // The load screen is shown only after every delete has finished, so it is opened over the
        // emptied folder.
        GameUIManager.Instance.ShowLoadGameScreen();
    }

    #region Save game

    /// <summary>
    /// Manual save: the file name is saveName plus .xml, so saving twice with the same name
    /// replaces the earlier file.
    /// </summary>
    public void SaveGame(string saveName = "quicksave")
    {
        saveGamePath = Application.persistentDataPath + "/saves/" + saveName + ".xml";
        // Must come first: it creates the document and the root that every following writer
        // appends to.
        CreateFile();
        // World information
        SaveWorldInfo(Application.loadedLevelName);
        // Player statistics
        SavePlayerStats();
        // Player's items
        SaveInventoryData();
        // Save NPC data
        SaveContinueNPC();
        // SaveContinueNPC has already appended the parked NPCs to the loaded character data, so
        // the import inside SaveNPC carries them into the new document; swapping the two calls
        // would leave them out.
        SaveNPC();
        SaveNonCombatants();
        // Save items of on Scene
        AddContinueItem();
        // Follows AddContinueItem for the same reason: the parked items written into the loaded
        // item data are included when other levels' nodes are copied here.
        SaveDropedItemsOnScene();
        SaveStoryPhase();
        SavePlants();
        // Write encrypted XML to file
        using (StreamWriter sr = new StreamWriter(saveGamePath))
        {
            // The whole document is taken as InnerXml and passed to ProtectionManager.Encrypt;
            // StreamWriter replaces any existing file and throws if the saves folder is missing.
            sr.Write(ProtectionManager.Encrypt(currentSaveXML.InnerXml));
        }
    }

    #region Auto save

    /// <summary>
    /// Autosave overload: always writes saves/autosave.xml and adds a jumping section; locationName
    /// goes into the world section instead of the loaded level's name, while the item, NPC and
    /// plant sections still key on the loaded level.
    /// </summary>
    public void SaveGame(string locationName, int jumpPoint)
    {
        saveGamePath = Application.persistentDataPath + "/saves/autosave.xml";
        CreateFile();
        // The jumping section lands right after the version node, before the world section; the
        // manual overload never writes it.
        SaveJumpingInfo(jumpPoint);
        // World information
        SaveWorldInfo(locationName);
        // Player statistics
        SavePlayerStats();
        // Player's items
        SaveInventoryData();
        // Save items of on Scene
        AddContinueItem();
        // The section order differs from the manual overload, but AddContinueItem still precedes
        // this call and SaveContinueNPC still precedes SaveNPC, which is the order the imports
        // depend on.
        SaveDropedItemsOnScene();
        SaveStoryPhase();
        // Save NPC data
        SaveContinueNPC();
        SaveNPC();
        SaveNonCombatants();
        SavePlants();
        // Write encrypted XML to file
        using (StreamWriter sr = new StreamWriter(saveGamePath))
        {
            sr.Write(ProtectionManager.Encrypt(currentSaveXML.InnerXml));
        }
    }

    #endregion

    /// <summary>
    /// Starts a fresh document with a root "section" element whose first child, "version", carries
    /// GameManager.CurrentVersion in its value attribute.
    /// </summary>
    private void CreateFile()
    {
        currentSaveXML = new XmlDocument();
        // Kept in nodeRoot so the writers append to it directly instead of looking the root up
        // again.
        nodeRoot = currentSaveXML.CreateNode(XmlNodeType.Element, "section", string.Empty);
        currentSaveXML.AppendChild(nodeRoot);
        // Package version
        XmlNode nodeVersion = currentSaveXML.CreateNode(XmlNodeType.Element, "version", string.Empty);
        XmlAttribute vers = currentSaveXML.CreateAttribute("value");
        vers.Value = GameManager.CurrentVersion;
        nodeVersion.Attributes.Append(vers);
        nodeRoot.AppendChild(nodeVersion);
    }

    #endregion

    #region World information

    /// <summary>
    /// Writes world/main with the game-clock time and the given location name, then a
    /// nonCombatantsDialogs element holding one child per key of
    /// StoryManager.NonCombatantsDialogesPhases.
    /// </summary>
    private void SaveWorldInfo(string locationName)
    {
        XmlNode nodeSaveWorldInfo = currentSaveXML.CreateNode(XmlNodeType.Element, "world", string.Empty);
        nodeRoot.AppendChild(nodeSaveWorldInfo);
        XmlNode nodeMain = currentSaveXML.CreateNode(XmlNodeType.Element, "main", string.Empty);
        nodeSaveWorldInfo.AppendChild(nodeMain);
        XmlAttribute saveDate = currentSaveXML.CreateAttribute("date");
        // Dates here and in the other sections use the pattern MM/dd/yyyy HH:mm:ss, so a reader
        // must parse them with the same pattern.
        saveDate.Value = GameTimeManager.Instance.GameTime.ToString("MM/dd/yyyy HH:mm:ss");
        nodeMain.Attributes.Append(saveDate);
        XmlAttribute locationNameKey = currentSaveXML.CreateAttribute("loc");
        locationNameKey.Value = locationName;
        nodeMain.Attributes.Append(locationNameKey);
        XmlNode nonCombatantsDialogs = currentSaveXML.CreateNode(XmlNodeType.Element, "nonCombatantsDialogs", string.Empty);
        foreach (string acter in StoryManager.Instance.NonCombatantsDialogesPhases.Keys)
        {
            // Each key becomes an element name, with its value's ToString text in a phase
            // attribute; a key K whose phase is 2 gives <K phase="2" />.
            XmlNode nonC = currentSaveXML.CreateNode(XmlNodeType.Element, acter, string.Empty);
            XmlAttribute Phase = currentSaveXML.CreateAttribute("phase");
            Phase.Value = StoryManager.Instance.NonCombatantsDialogesPhases[acter].ToString();
            nonC.Attributes.Append(Phase);
            nonCombatantsDialogs.AppendChild(nonC);
        }
        nodeSaveWorldInfo.AppendChild(nonCombatantsDialogs);
    }

    #endregion

    #region Player's items

    /// <summary>
    /// Writes the three inventory sections in a fixed order: slots, then bag, then belt.
    /// </summary>
    private void SaveInventoryData()
    {
        SaveItemsInSlots();
        SaveItemsInBag();
        SaveItemsInBelt();
    }

    /// <summary>
    /// Writes outfit, slot1 and slot2, each with id and st attributes, then activeSlot with the
    /// weapon controller's current slot.
    /// </summary>
    private void SaveItemsInSlots()
    {
        XmlNode nodeItemsInSlots = currentSaveXML.CreateNode(XmlNodeType.Element, "slots", string.Empty);
        nodeRoot.AppendChild(nodeItemsInSlots);

        XmlNode playerWeapon1 = currentSaveXML.CreateNode(XmlNodeType.Element, "outfit", string.Empty);
        nodeItemsInSlots.AppendChild(playerWeapon1);
        // Both strings are reset to empty before each slot, so an empty slot is saved as id=""
        // st="" rather than repeating the previous slot's values.
        string outfitKey = string.Empty, outfitKeyState = string.Empty;
        if (ItemsManager.Instance.ItemsInInventory.Outfit != null)
        {
            outfitKey = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>().ID;
            outfitKeyState = ItemsManager.Instance.ItemsInInventory.Outfit.GetComponent<Item>().State.ToString();
        }
        XmlAttribute PlayerWeaponOut1 = currentSaveXML.CreateAttribute("id");
        PlayerWeaponOut1.Value = outfitKey;
        playerWeapon1.Attributes.Append(PlayerWeaponOut1);
        XmlAttribute playerWeaponState = currentSaveXML.CreateAttribute("st");
        playerWeaponState.Value = outfitKeyState;
        playerWeapon1.Attributes.Append(playerWeaponState);

        XmlNode playerWeapon2 = currentSaveXML.CreateNode(XmlNodeType.Element, "slot1", string.Empty);
        nodeItemsInSlots.AppendChild(playerWeapon2);
        outfitKey = string.Empty;
        outfitKeyState = string.Empty;
        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot1 != null)
        {
            outfitKey = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>().ID;
            outfitKeyState = ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>().State.ToString();
        }
        XmlAttribute PlayerWeaponOut2 = currentSaveXML.CreateAttribute("id");
        PlayerWeaponOut2.Value = outfitKey;
        playerWeapon2.Attributes.Append(PlayerWeaponOut2);
        XmlAttribute playerWeaponState2 = currentSaveXML.CreateAttribute("st");
        playerWeaponState2.Value = outfitKeyState;
        playerWeapon2.Attributes.Append(playerWeaponState2);

        XmlNode nodePlayerWeapon3 = currentSaveXML.CreateNode(XmlNodeType.Element, "slot2", string.Empty);
        nodeItemsInSlots.AppendChild(nodePlayerWeapon3);
        outfitKey = string.Empty;
        outfitKeyState = string.Empty;
        if (ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null)
        {
            outfitKey = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>().ID;
            outfitKeyState = ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>().State.ToString();
        }
        XmlAttribute PlayerWeaponOut3 = currentSaveXML.CreateAttribute("id");

        PlayerWeaponOut3.Value = outfitKey;
        nodePlayerWeapon3.Attributes.Append(PlayerWeaponOut3);
        XmlAttribute PlayerWeaponState3 = currentSaveXML.CreateAttribute("st");
        PlayerWeaponState3.Value = outfitKeyState;
        nodePlayerWeapon3.Attributes.Append(PlayerWeaponState3);


        // activeSlot is written whether or not any slot holds an item.
        XmlNode nodeCurSlot = currentSaveXML.CreateNode(XmlNodeType.Element, "activeSlot", string.Empty);
        nodeItemsInSlots.AppendChild(nodeCurSlot);
        XmlAttribute currentSlot = currentSaveXML.CreateAttribute("currentSlot");
        currentSlot.Value = WeaponController.Instance.CurrentSlot.ToString();
        nodeCurSlot.Attributes.Append(currentSlot);
    }


    /// <summary>
    /// Writes one element per bag item, named item0, item1 and so on in list order, with id, st and
    /// c attributes.
    /// </summary>
    private void SaveItemsInBag()
    {
        XmlNode nodeItemsInBag = currentSaveXML.CreateNode(XmlNodeType.Element, "bag", string.Empty);
        nodeRoot.AppendChild(nodeItemsInBag);

        int i = 0;
        foreach (GameObject itemInBag in ItemsManager.Instance.ItemsInInventory.ItemsInBag)
        {
            Item itemInfo = itemInBag.GetComponent<Item>();
            XmlNode item = currentSaveXML.CreateNode(XmlNodeType.Element, "item" + i, string.Empty);
            nodeItemsInBag.AppendChild(item);
            XmlAttribute itemId = currentSaveXML.CreateAttribute("id");
            itemId.Value = itemInfo.ID;
            item.Attributes.Append(itemId);
            XmlAttribute itemState = currentSaveXML.CreateAttribute("st");
            itemState.Value = itemInfo.State.ToString();
            item.Attributes.Append(itemState);

            XmlAttribute itemCount = currentSaveXML.CreateAttribute("c");
            // CountInBagSlot is read with the same index as ItemsInBag, so the two lists must stay
            // aligned; the third bag item's count comes from CountInBagSlot[2].
            itemCount.Value = ItemsManager.Instance.ItemsInInventory.CountInBagSlot[i].ToString();
            item.Attributes.Append(itemCount);
            i++;
        }
    }

    /// <summary>
    /// Unlike the bag, belt items are stored as attributes item0, item1 and so on on the belt
    /// element itself, holding only the item ID, with no state or count.
    /// </summary>
    private void SaveItemsInBelt()
    {
        XmlNode nodeItemsInBelt = currentSaveXML.CreateNode(XmlNodeType.Element, "belt", string.Empty);
        nodeRoot.AppendChild(nodeItemsInBelt);

        int i = 0;
        foreach (GameObject itemInBelt in ItemsManager.Instance.ItemsInInventory.ItemsOnBelt)
        {
            Item itemInfo = itemInBelt.GetComponent<Item>();
            XmlAttribute item = currentSaveXML.CreateAttribute("item" + i);
            item.Value = itemInfo.ID;
            nodeItemsInBelt.Attributes.Append(item);
            i++;
        }
    }

    #endregion

    /// <summary>
    /// For each location node in the loaded item data, takes that location's ItemsManager list of
    /// parked items, appends one item element per entry to the loaded node, and then empties the
    /// list.
    /// </summary>
    public void AddContinueItem()
    {
        foreach (XmlNode locationItemsNode in LoadGameManager.Instance.ItemsOnSceneOldData)
        {
            string itemsOnSceneField = string.Empty;
            // Only these five node names map to a list field; that field name is then looked up on
            // ItemsManager by reflection.
            switch (locationItemsNode.Name)
            {
                case "l1_vilage":
                    itemsOnSceneField = "continueItemOnVilage";
                    break;
                case "l2_forest":
                    itemsOnSceneField = "continueItemOnForest";
                    break;
                case "l3_swamp":
                    itemsOnSceneField = "continueItemOnSwamp";
                    break;
                case "l4_sawmill":
                    itemsOnSceneField = "continueItemOnSawmill";
                    break;
                case "l5_cave":
                    itemsOnSceneField = "continueItemOnCave";
                    break;
            }

            // The lookup is by name with non-public instance binding, so renaming those
            // ItemsManager fields breaks saving at run time.
            FieldInfo field = ItemsManager.Instance.GetType().GetField(itemsOnSceneField, BindingFlags.NonPublic | BindingFlags.Instance);
            List<Item> itemsList = (List<Item>)field.GetValue(ItemsManager.Instance);

            for (int i = 0; i < itemsList.Count; i++)
            {
                // Nodes are created with the loaded node's own document because they are appended
                // to that node, and AppendChild needs nodes from the same document.
                XmlNode component = locationItemsNode.OwnerDocument.CreateNode(XmlNodeType.Element, "item" + i, string.Empty);

                XmlAttribute ID = locationItemsNode.OwnerDocument.CreateAttribute("id");
                ID.Value = itemsList[i].ID;
                component.Attributes.Append(ID);

                XmlAttribute Pos = locationItemsNode.OwnerDocument.CreateAttribute("pos");
                Pos.Value = TypeConverter.Vector3ToString(itemsList[i].cacheTransform.position);
                component.Attributes.Append(Pos);

                XmlAttribute Rot = locationItemsNode.OwnerDocument.CreateAttribute("rot");
                Rot.Value = TypeConverter.Vector3ToString(itemsList[i].cacheTransform.rotation.eulerAngles);
                component.Attributes.Append(Rot);

                XmlAttribute State = locationItemsNode.OwnerDocument.CreateAttribute("st");
                State.Value = itemsList[i].State.ToString();
                component.Attributes.Append(State);
                locationItemsNode.AppendChild(component);
            }
            // Clearing the list stops the same parked items from being appended again on the next
            // save, since the loaded data keeps what was added now.
            itemsList.Clear();
        }
    }

    #region Dropped items

    /// <summary>
    /// Writes items_on_scene with a node for the loaded level holding every live item whose
    /// collider is enabled, after copying the other levels' nodes from the loaded data.
    /// </summary>
    private void SaveDropedItemsOnScene()
    {
        XmlNode nodeDropedItems = currentSaveXML.CreateNode(XmlNodeType.Element, "items_on_scene", string.Empty);
        nodeRoot.AppendChild(nodeDropedItems);
        XmlNode nodeLocationItems = currentSaveXML.CreateNode(XmlNodeType.Element, Application.loadedLevelName, string.Empty);
        nodeDropedItems.AppendChild(nodeLocationItems);
        // Runs after the section is attached to nodeRoot, because RestoreLocationData finds it by
        // the path section/items_on_scene; the current level's node comes first, then the copied
        // ones.
        RestoreLocationData(LoadGameManager.Instance.ItemsOnSceneOldData);
        Item[] itemsList = GameObject.FindObjectsOfType<Item>();
        int i = 0;
        foreach (Item item in itemsList)
        {
            // Items with a disabled collider are skipped; i only grows for saved items, so names
            // stay contiguous: three items with the second disabled are saved as item0 and item1.
            if (!item.GetComponent<Collider>().enabled)
                continue;
            XmlNode component = currentSaveXML.CreateNode(XmlNodeType.Element, "item" + i, string.Empty);
            nodeLocationItems.AppendChild(component);
            XmlAttribute ID = currentSaveXML.CreateAttribute("id");
            ID.Value = item.ID;
            component.Attributes.Append(ID);
            XmlAttribute Pos = currentSaveXML.CreateAttribute("pos");
            Pos.Value = TypeConverter.Vector3ToString(item.cacheTransform.position);
            component.Attributes.Append(Pos);
            XmlAttribute Rot = currentSaveXML.CreateAttribute("rot");
            Rot.Value = TypeConverter.Vector3ToString(item.cacheTransform.rotation.eulerAngles);
            component.Attributes.Append(Rot);
            XmlAttribute State = currentSaveXML.CreateAttribute("st");
            State.Value = item.State.ToString();
            component.Attributes.Append(State);
            i++;
        }
    }

    /// <summary>
    /// Copies each location node in nodeList whose name differs from the loaded level into the
    /// matching section of the new document; the deep import leaves the loaded document unchanged,
    /// and the caller rebuilds the loaded level's node from the scene.
    /// </summary>
    private void RestoreLocationData(XmlNodeList nodeList)
    {
        // A null list means no loaded data, so there is nothing to carry over.
        if (nodeList == null)
            return;
        string pathToTheNode = string.Empty;
        // The section is chosen by reference identity against LoadGameManager's four lists, so
        // only those exact lists select a section, and that section must already be attached under
        // the root.
        if (nodeList == LoadGameManager.Instance.ItemsOnSceneOldData)
        {
            pathToTheNode = "items_on_scene";
        }
        if (nodeList == LoadGameManager.Instance.CharOnSceneOldData)
        {
            pathToTheNode = "characters";
        }
        if (nodeList == LoadGameManager.Instance.LandedPlantOldData)
        {
            pathToTheNode = "planted";
        }
        if (nodeList == LoadGameManager.Instance.NonCombatantsOldData)
        {
            pathToTheNode = "nonCombatants";
        }
        // Example: with loaded nodes l1_vilage and l2_forest while l2_forest is the loaded level,
        // only l1_vilage is copied.
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList[i].Name != Application.loadedLevelName)
            {
                currentSaveXML.SelectSingleNode("section/" + pathToTheNode).AppendChild(currentSaveXML.ImportNode(nodeList[i], true));
            }
        }
    }

    #endregion

    #region PlayerParams

    /// <summary>
    /// Writes params with four children: main (health, hunger, level, scores to next level,
    /// agility, last sleep time), upgrade (free scores, interval, accuracy, money), placement and
    /// levelAds.
    /// </summary>
    private void SavePlayerStats()
    {
        var nodePlayerParams = currentSaveXML.CreateNode(XmlNodeType.Element, "params", string.Empty);
        nodeRoot.AppendChild(nodePlayerParams);
        var nodePPlayerParamsMain = currentSaveXML.CreateNode(XmlNodeType.Element, "main", string.Empty);
        nodePlayerParams.AppendChild(nodePPlayerParamsMain);
        var attrBufferPlayerParamsMainHealth = currentSaveXML.CreateAttribute("health");
        attrBufferPlayerParamsMainHealth.Value = PlayerStats.Instance.Health.ToString();
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainHealth);
        var attrBufferPlayerParamsMainHunger = currentSaveXML.CreateAttribute("hunger");
        attrBufferPlayerParamsMainHunger.Value = PlayerStats.Instance.Hunger.ToString();
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainHunger);
        var attrBufferPlayerParamsMainLvlKey = currentSaveXML.CreateAttribute("level");
        attrBufferPlayerParamsMainLvlKey.Value = PlayerStats.Instance.Level.ToString();
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainLvlKey);
        var attrBufferPlayerParamsMainScoresToNextLevel = currentSaveXML.CreateAttribute("scoresToLevel");
        attrBufferPlayerParamsMainScoresToNextLevel.Value = PlayerStats.Instance.ScoresToNextLevel.ToString();
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainScoresToNextLevel);
        var attrBufferPlayerParamsMainAgility = currentSaveXML.CreateAttribute("agility");
        attrBufferPlayerParamsMainAgility.Value = PlayerStats.Instance.Agility.ToString();
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainAgility);

        // lastSleepDate is a private SleepManager field read by reflection; if it is renamed
        // there, GetField returns null and this save throws.
        string lastSleepDate = ((DateTime)SleepManager.Instance.GetType().GetField("lastSleepDate",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SleepManager.Instance)).ToString("MM/dd/yyyy HH:mm:ss");
        var attrBufferPlayerParamsMainLastSleepDate = currentSaveXML.CreateAttribute("lastSleep");
        attrBufferPlayerParamsMainLastSleepDate.Value = lastSleepDate;
        nodePPlayerParamsMain.Attributes.Append(attrBufferPlayerParamsMainLastSleepDate);

        var nodePPlayerParamsFree = currentSaveXML.CreateNode(XmlNodeType.Element, "upgrade", string.Empty);
        nodePlayerParams.AppendChild(nodePPlayerParamsFree);
        var attrBufferPlayerParamsFreeScores = currentSaveXML.CreateAttribute("scores");
        attrBufferPlayerParamsFreeScores.Value = PlayerStats.Instance.FreeScores.ToString();
        nodePPlayerParamsFree.Attributes.Append(attrBufferPlayerParamsFreeScores);
        var attrBufferPlayerParamsFreeSpeed = currentSaveXML.CreateAttribute("interval");
        attrBufferPlayerParamsFreeSpeed.Value = PlayerStats.Instance.Interval.ToString();
        nodePPlayerParamsFree.Attributes.Append(attrBufferPlayerParamsFreeSpeed);
        var attrBufferPlayerParamsFreeAccuracy = currentSaveXML.CreateAttribute("accuracy");
        attrBufferPlayerParamsFreeAccuracy.Value = PlayerStats.Instance.Accuracy.ToString();
        nodePPlayerParamsFree.Attributes.Append(attrBufferPlayerParamsFreeAccuracy);
        var attrBufferPlayerParamsMoney = currentSaveXML.CreateAttribute("money");
        attrBufferPlayerParamsMoney.Value = PlayerStats.Instance.Money.ToString();
        nodePPlayerParamsFree.Attributes.Append(attrBufferPlayerParamsMoney);

        var nodePPlayerParamsPlace = currentSaveXML.CreateNode(XmlNodeType.Element, "placement", string.Empty);
        nodePlayerParams.AppendChild(nodePPlayerParamsPlace);
        var attrBufferPlayerParamsPlace = currentSaveXML.CreateAttribute("pos");
        // The player's position and rotation are taken from this component's parent transform, not
        // from PlayerStats; rotation is stored as Euler angles.
        attrBufferPlayerParamsPlace.Value = TypeConverter.Vector3ToString(cacheTransform.parent.position);
        nodePPlayerParamsPlace.Attributes.Append(attrBufferPlayerParamsPlace);
        var attrBufferPlayerParamsPlaceRotation = currentSaveXML.CreateAttribute("pRot");
        attrBufferPlayerParamsPlaceRotation.Value = TypeConverter.Vector3ToString(cacheTransform.parent.rotation.eulerAngles);
        nodePPlayerParamsPlace.Attributes.Append(attrBufferPlayerParamsPlaceRotation);

        var nodePPlayerParamsAds = currentSaveXML.CreateNode(XmlNodeType.Element, "levelAds", string.Empty);
        nodePlayerParams.AppendChild(nodePPlayerParamsAds);
        // One level element per entry, with the entry in its index attribute; an empty collection
        // leaves levelAds with no children.
        foreach (var idLevel in PlayerStats.Instance.LevelsIncreasedFreeScoresForAds)
        {
            var nodePPlayerParamsFreeParam = currentSaveXML.CreateNode(XmlNodeType.Element, "level", string.Empty);
            nodePPlayerParamsAds.AppendChild(nodePPlayerParamsFreeParam);
            var level = currentSaveXML.CreateAttribute("index");
            level.Value = idLevel.ToString();
            nodePPlayerParamsFreeParam.Attributes.Append(level);
        }
    }

    #endregion

    #region StoryPhase

    /// <summary>
    /// Writes behaviour with the story's current phase and the notepad's last viewed phase, both as
    /// decimal integers.
    /// </summary>
    private void SaveStoryPhase()
    {
        var nodePlayerBehaviour = currentSaveXML.CreateNode(XmlNodeType.Element, "behaviour", string.Empty);
        nodeRoot.AppendChild(nodePlayerBehaviour);
        var phaseBehaviourPlayer = currentSaveXML.CreateAttribute("currentPhase");
        // The "d" format writes the enum as its number, not its member name.
        phaseBehaviourPlayer.Value = StoryManager.Instance.CurrentPhase.ToString("d");
        nodePlayerBehaviour.Attributes.Append(phaseBehaviourPlayer);
        var phaseNotepadLast = currentSaveXML.CreateAttribute("notepadLastPhase");
        // lastViewPhaseForMark is a private NotepadScreen field read by reflection and cast to
        // int.
        int lastViewPhaseForMark = (int)NotepadScreen.Instance.GetType().GetField("lastViewPhaseForMark",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NotepadScreen.Instance);
        phaseNotepadLast.Value = lastViewPhaseForMark.ToString("d");
        nodePlayerBehaviour.Attributes.Append(phaseNotepadLast);
    }

    #endregion

    #region Person / monster

    /// <summary>
    /// Writes NPCs parked in NPCSpawner's per-location lists into the loaded character data for
    /// that location, with the same attributes as SaveNPC, then destroys those objects and empties
    /// the lists.
    /// </summary>
    private void SaveContinueNPC()
    {
        foreach (XmlNode locationNPCNode in LoadGameManager.Instance.CharOnSceneOldData)
        {
            string continuesOnScene = string.Empty;
            // Same five location names as AddContinueItem, here mapped to NPCSpawner list fields
            // that are looked up by reflection.
            switch (locationNPCNode.Name)
            {
                case "l1_vilage":
                    continuesOnScene = "continuesOnVilage";
                    break;
                case "l2_forest":
                    continuesOnScene = "continuesOnForest";
                    break;
                case "l3_swamp":
                    continuesOnScene = "continuesOnSwamp";
                    break;
                case "l4_sawmill":
                    continuesOnScene = "continuesOnSawmill";
                    break;
                case "l5_cave":
                    continuesOnScene = "continuesOnCave";
                    break;
            }

            FieldInfo field = NPCSpawner.Instance.GetType().GetField(continuesOnScene, BindingFlags.NonPublic | BindingFlags.Instance);
            List<GameObject> npcList = (List<GameObject>)field.GetValue(NPCSpawner.Instance);

            // i is the list index, so names run npc0, npc1 and so on in list order, restarting for
            // each location.
            for (int i = 0; i < npcList.Count; i++)
            {
                NPCController npc = npcList[i].GetComponent<NPCController>();
                // Built with the loaded node's own document because the element is appended there,
                // not to the new save.
                XmlNode component = locationNPCNode.OwnerDocument.CreateNode(XmlNodeType.Element, "npc" + i, string.Empty);
                XmlAttribute ID = locationNPCNode.OwnerDocument.CreateAttribute("id");
                ID.Value = npc.name;
                component.Attributes.Append(ID);
                XmlAttribute Pos = locationNPCNode.OwnerDocument.CreateAttribute("pos");
                Pos.Value = TypeConverter.Vector3ToString(npc.cacheTransform.position);
                component.Attributes.Append(Pos);
                XmlAttribute Rot = locationNPCNode.OwnerDocument.CreateAttribute("rot");
                Rot.Value = TypeConverter.Vector3ToString(npc.cacheTransform.rotation.eulerAngles);
                component.Attributes.Append(Rot);
                XmlAttribute npcHealth = locationNPCNode.OwnerDocument.CreateAttribute("health");
                npcHealth.Value = npc.Health.ToString();
                component.Attributes.Append(npcHealth);

                XmlAttribute corpseItems = locationNPCNode.OwnerDocument.CreateAttribute("corpseItems");
                corpseItems.Value = GetNPCCorpseItems(npc);
                component.Attributes.Append(corpseItems);

                XmlAttribute npcType = locationNPCNode.OwnerDocument.CreateAttribute("type");
                // Type p marks a PeopleController and m anything else; the people-only attributes
                // below depend on the same check.
                npcType.Value = npc is PeopleController ? "p" : "m";
                component.Attributes.Append(npcType);
                XmlAttribute npcAggr = locationNPCNode.OwnerDocument.CreateAttribute("agg");
                npcAggr.Value = npc.Aggresion.ToString();
                component.Attributes.Append(npcAggr);

                // spawnZone is written only for a living NPC that has a zone, meaning an index
                // other than -1.
                if (npc.SpawnZoneIndex != -1 && npc.Health != 0)
                {
                    XmlAttribute spawnZone = locationNPCNode.OwnerDocument.CreateAttribute("spawnZone");
                    spawnZone.Value = npc.SpawnZoneIndex.ToString();
                    component.Attributes.Append(spawnZone);
                }

                if (npc is PeopleController)
                {
                    PeopleController person = npc as PeopleController;
                    XmlAttribute npcState = locationNPCNode.OwnerDocument.CreateAttribute("st");
                    npcState.Value = ((int)person.CurrentState).ToString();
                    component.Attributes.Append(npcState);

                    // gPos and gRot are written only while guarding and only when the nullable
                    // guard point has a value.
                    if (person.CurrentState == PeopleController.PeopleState.Guarding)
                    {
                        if (person.PointToGuardPosition != null)
                        {
                            XmlAttribute npcGuardedPoint = locationNPCNode.OwnerDocument.CreateAttribute("gPos");
                            npcGuardedPoint.Value = TypeConverter.Vector3ToString(person.PointToGuardPosition.Value);
                            component.Attributes.Append(npcGuardedPoint);
                            XmlAttribute npcGuardedRotPoint = locationNPCNode.OwnerDocument.CreateAttribute("gRot");
                            npcGuardedRotPoint.Value = TypeConverter.Vector3ToString(person.PointToGuardRotation.eulerAngles);
                            component.Attributes.Append(npcGuardedRotPoint);
                        }
                    }

                    XmlAttribute npcMoney = locationNPCNode.OwnerDocument.CreateAttribute("money");
                    npcMoney.Value = person.Money.ToString();
                    component.Attributes.Append(npcMoney);

                    XmlAttribute npcDialogPhase = locationNPCNode.OwnerDocument.CreateAttribute("dPh");
                    npcDialogPhase.Value = person.NowDialogPhase.ToString();
                    component.Attributes.Append(npcDialogPhase);
                }

                // A health of exactly zero counts as dead here and adds the time of death.
                if (npc.Health == 0)
                {
                    XmlAttribute npcTimeDead = locationNPCNode.OwnerDocument.CreateAttribute("timeDead");
                    npcTimeDead.Value = npc.TimeOfDead.ToString("MM/dd/yyyy HH:mm:ss");
                    component.Attributes.Append(npcTimeDead);
                }
                locationNPCNode.AppendChild(component);
            }
            // Objects are destroyed only after all of them have been written, and the list is
            // cleared so the next save neither writes nor destroys them again.
            foreach (GameObject o in npcList)
            {
                GameObject.Destroy(o);
            }
            npcList.Clear();
        }
    }

    /// <summary>
    /// Writes characters with a node for the loaded level holding every live NPCController, after
    /// copying other levels' character nodes from the loaded data.
    /// </summary>
    private void SaveNPC()
    {
        XmlNode nodeNPC = currentSaveXML.CreateNode(XmlNodeType.Element, "characters", string.Empty);
        nodeRoot.AppendChild(nodeNPC);
        XmlNode nodeLocationNPC = currentSaveXML.CreateNode(XmlNodeType.Element, Application.loadedLevelName, string.Empty);
        nodeNPC.AppendChild(nodeLocationNPC);
        RestoreLocationData(LoadGameManager.Instance.CharOnSceneOldData);
        NPCController[] charList = GameObject.FindObjectsOfType<NPCController>();
        int i = 0;
        // Each NPC gets id (its object name), pos, rot, health, corpseItems, type and agg; the
        // other attributes depend on kind, zone, guarding state and death, as in SaveContinueNPC.
        foreach (NPCController npc in charList)
        {
            // No NPC is filtered out, so i always equals the array index.
            XmlNode component = currentSaveXML.CreateNode(XmlNodeType.Element, "npc" + i, string.Empty);
            XmlAttribute ID = currentSaveXML.CreateAttribute("id");
            ID.Value = npc.name;
            component.Attributes.Append(ID);
            XmlAttribute Pos = currentSaveXML.CreateAttribute("pos");
            Pos.Value = TypeConverter.Vector3ToString(npc.cacheTransform.position);
            component.Attributes.Append(Pos);
            XmlAttribute Rot = currentSaveXML.CreateAttribute("rot");
            Rot.Value = TypeConverter.Vector3ToString(npc.cacheTransform.rotation.eulerAngles);
            component.Attributes.Append(Rot);
            XmlAttribute npcHealth = currentSaveXML.CreateAttribute("health");
            npcHealth.Value = npc.Health.ToString();
            component.Attributes.Append(npcHealth);

            XmlAttribute corpseItems = currentSaveXML.CreateAttribute("corpseItems");
            corpseItems.Value = GetNPCCorpseItems(npc);
            component.Attributes.Append(corpseItems);

            XmlAttribute npcType = currentSaveXML.CreateAttribute("type");
            npcType.Value = npc is PeopleController ? "p" : "m";
            component.Attributes.Append(npcType);
            XmlAttribute npcAggr = currentSaveXML.CreateAttribute("agg");
            npcAggr.Value = npc.Aggresion.ToString();
            component.Attributes.Append(npcAggr);

            if (npc.SpawnZoneIndex != -1 && npc.Health != 0)
            {
                XmlAttribute spawnZone = currentSaveXML.CreateAttribute("spawnZone");
                spawnZone.Value = npc.SpawnZoneIndex.ToString();
                component.Attributes.Append(spawnZone);
            }

            if (npc is PeopleController)
            {
                PeopleController person = npc as PeopleController;
                XmlAttribute npcState = currentSaveXML.CreateAttribute("st");
                npcState.Value = ((int)person.CurrentState).ToString();
                component.Attributes.Append(npcState);

                if (person.CurrentState == PeopleController.PeopleState.Guarding)
                {
                    if (person.PointToGuardPosition != null)
                    {
                        XmlAttribute npcGuardedPoint = currentSaveXML.CreateAttribute("gPos");
                        npcGuardedPoint.Value = TypeConverter.Vector3ToString(person.PointToGuardPosition.Value);
                        component.Attributes.Append(npcGuardedPoint);
                        XmlAttribute npcGuardedRotPoint = currentSaveXML.CreateAttribute("gRot");
                        npcGuardedRotPoint.Value = TypeConverter.Vector3ToString(person.PointToGuardRotation.eulerAngles);
                        component.Attributes.Append(npcGuardedRotPoint);
                    }
                }

                XmlAttribute npcMoney = currentSaveXML.CreateAttribute("money");
                npcMoney.Value = person.Money.ToString();
                component.Attributes.Append(npcMoney);

                XmlAttribute npcDialogPhase = currentSaveXML.CreateAttribute("dPh");
                npcDialogPhase.Value = person.NowDialogPhase.ToString();
                component.Attributes.Append(npcDialogPhase);
            }

            if (npc.Health == 0)
            {
                XmlAttribute npcTimeDead = currentSaveXML.CreateAttribute("timeDead");
                npcTimeDead.Value = npc.TimeOfDead.ToString("MM/dd/yyyy HH:mm:ss");
                component.Attributes.Append(npcTimeDead);
            }
            nodeLocationNPC.AppendChild(component);
            i++;
        }
    }

    /// <summary>
    /// Writes nonCombatants: other scenes' nodes are copied first, then one node named after the
    /// active scene is appended last, holding an npc element per NonCombatantController.
    /// </summary>
    private void SaveNonCombatants()
    {
        NonCombatantController[] charList = GameObject.FindObjectsOfType<NonCombatantController>();
        XmlNode nodeNPC = currentSaveXML.CreateNode(XmlNodeType.Element, "nonCombatants", string.Empty);
        nodeRoot.AppendChild(nodeNPC);
        // Restore runs before the current scene's node is attached, so here the copied nodes come
        // first, the reverse of the item and character sections.
        RestoreLocationData(LoadGameManager.Instance.NonCombatantsOldData);
        XmlNode nodeLocationNPC = currentSaveXML.CreateNode(XmlNodeType.Element, SceneManager.GetActiveScene().name, string.Empty);
        foreach (NonCombatantController npc in charList)
        {
            // Three private route fields are read by reflection by name; renaming any of them
            // breaks saving.
            bool gotPoint = (bool)npc.GetType().GetField("gotPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(npc);
            int currentPointIndex = (int)npc.GetType().GetField("currentPointIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(npc);
            DateTime endPointDate = (DateTime)npc.GetType().GetField("endPointDate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(npc);

            // All elements are named npc and are told apart by their name attribute, which holds
            // the name of the controller's parent object.
            XmlNode component = currentSaveXML.CreateNode(XmlNodeType.Element, "npc", string.Empty);
            XmlAttribute ID = currentSaveXML.CreateAttribute("name");
            ID.Value = npc.cacheTransform.parent.name;
            component.Attributes.Append(ID);
            XmlAttribute Pos = currentSaveXML.CreateAttribute("pos");
            Pos.Value = TypeConverter.Vector3ToString(npc.cacheTransform.position);
            component.Attributes.Append(Pos);
            XmlAttribute Rot = currentSaveXML.CreateAttribute("rot");
            Rot.Value = TypeConverter.Vector3ToString(npc.cacheTransform.rotation.eulerAngles);
            component.Attributes.Append(Rot);

            XmlAttribute got = currentSaveXML.CreateAttribute("got");
            got.Value = gotPoint.ToString();
            component.Attributes.Append(got);

            XmlAttribute index = currentSaveXML.CreateAttribute("index");
            index.Value = currentPointIndex.ToString();
            component.Attributes.Append(index);

            XmlAttribute date = currentSaveXML.CreateAttribute("date");
            date.Value = endPointDate.ToString("MM/dd/yyyy HH:mm:ss");
            component.Attributes.Append(date);
            nodeLocationNPC.AppendChild(component);
        }
        nodeNPC.AppendChild(nodeLocationNPC);
    }
    #endregion

    #region Planted

    /// <summary>
    /// Writes planted with a node for the loaded level; if a PlantingArea exists, its landed plants
    /// are added as plant0, plant1 and so on, each with name, position, planting date and count.
    /// </summary>
    private void SavePlants()
    {
        XmlNode nodePlanted = currentSaveXML.CreateNode(XmlNodeType.Element, "planted", string.Empty);
        nodeRoot.AppendChild(nodePlanted);
        XmlNode nodeLocationPlanted = currentSaveXML.CreateNode(XmlNodeType.Element, Application.loadedLevelName, string.Empty);
        nodePlanted.AppendChild(nodeLocationPlanted);
        RestoreLocationData(LoadGameManager.Instance.LandedPlantOldData);
        // With no PlantingArea in the scene the level node stays empty, but other levels' plants
        // have already been copied.
        if (PlantingArea.Instance != null)
        {
            // landedPlants is a private PlantingArea list found by name through reflection.
            FieldInfo field = PlantingArea.Instance.GetType().GetField("landedPlants", BindingFlags.NonPublic | BindingFlags.Instance);
            List<LandedPlant> plants = (List<LandedPlant>)field.GetValue(PlantingArea.Instance);
            int index = 0;
            foreach (LandedPlant plant in plants)
            {
                // plantingDate and countDroped are private LandedPlant fields read by reflection;
                // the same FieldInfo variable is reused for both lookups.
                FieldInfo plantField = plant.GetType().GetField("plantingDate", BindingFlags.NonPublic | BindingFlags.Instance);
                DateTime plantTime = (DateTime)plantField.GetValue(plant);
                plantField = plant.GetType().GetField("countDroped", BindingFlags.NonPublic | BindingFlags.Instance);
                int plantedHarvest = (int)plantField.GetValue(plant);

                XmlNode plantNode = currentSaveXML.CreateNode(XmlNodeType.Element, "plant" + index, string.Empty);
                nodeLocationPlanted.AppendChild(plantNode);
                XmlAttribute plantAttr = currentSaveXML.CreateAttribute("name");
                plantAttr.Value = plant.name;
                plantNode.Attributes.Append(plantAttr);
                plantAttr = currentSaveXML.CreateAttribute("pos");
                plantAttr.Value = TypeConverter.Vector3ToString(plant.cacheTransform.position);
                plantNode.Attributes.Append(plantAttr);
                plantAttr = currentSaveXML.CreateAttribute("date");
                plantAttr.Value = plantTime.ToString("MM/dd/yyyy HH:mm:ss");
                plantNode.Attributes.Append(plantAttr);
                plantAttr = currentSaveXML.CreateAttribute("count");
                plantAttr.Value = plantedHarvest.ToString();
                plantNode.Attributes.Append(plantAttr);

                index++;
            }
        }
    }

    #endregion

    /// <summary>
    /// Adds a jumping element whose point attribute holds the autosave's jump point as a decimal
    /// string.
    /// </summary>
    private void SaveJumpingInfo(int jumpPosition)
    {
        XmlNode nodeJumping = currentSaveXML.CreateNode(XmlNodeType.Element, "jumping", string.Empty);
        nodeRoot.AppendChild(nodeJumping);
        XmlAttribute pointNumber = currentSaveXML.CreateAttribute("point");
        pointNumber.Value = jumpPosition.ToString();
        nodeJumping.Attributes.Append(pointNumber);
    }

    /// <summary>
    /// Joins the NPC's corpse items as ID:State pairs separated by semicolons, with none after the
    /// last pair; two items with IDs A and B and states 1 and 0 give A:1;B:0, and an empty list
    /// gives an empty string.
    /// </summary>
    private string GetNPCCorpseItems(NPCController npc)
    {
        string corpseItems = string.Empty;
        for (int j = 0; j < npc.CorpseItems.Count; j++)
        {
            corpseItems += npc.CorpseItems[j].ID + ":" + npc.CorpseItems[j].State;
            if (j != npc.CorpseItems.Count - 1)
                corpseItems += ';';
        }
        return corpseItems;
    }

}
