/*
 * Restores a saved game from an encrypted XML file into the scene that is already loaded. LoadGame
 * reads and decrypts the file into saveXmlDoc, then runs the restore steps in a fixed order. The
 * order is world time and dialog phases, cross-level data, player stats, inventory, dropped items,
 * story phase, NPCs, non-combatants, plants and last the jump point. Every step takes
 * saveGamePath, either through XML helper calls or by decrypting the file again, so it must be set
 * first. At the end it clears the loading flags, unfreezes the game, may show an ad and removes
 * this component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using NuclearSunset.Behaviour.Inventory;
using NuclearSunset.Behaviour.Inventory.Types;

public class LoadGame0_1_02 : MyBehaviour {

	private string saveGamePath;
	/// <summary>
	/// Only LoadWorldInfo, LoadPlayerStats and LoadInventoryActiveSlots read this document. The
	/// other steps parse the file again themselves.
	/// </summary>
	private XmlDocument saveXmlDoc;

	public void LoadGame (string savePath) {
		this.saveGamePath = savePath;
		string xmlContent;
		using (StreamReader reader = new StreamReader(savePath)) {
			xmlContent = reader.ReadToEnd();
		}
		this.saveXmlDoc = new XmlDocument();
		this.saveXmlDoc.LoadXml(ProtectionManager.Decrypt(xmlContent));

		// StartPoint runs last, so a saved jump point overrides the position and rotation that
		// LoadPlayerStats set.
		this.LoadWorldInfo();
		this.LoadOldData();
		this.LoadPlayerStats();
		this.LoadInventoryData();
		this.LoadDroppedItems();
		this.LoadStoryPhase();
		this.SpawnNPC();
		this.LoadNonCombatants();
		this.LoadPlants();
		this.StartPoint();

		// These flags are cleared only after every step has returned. An exception in any step
		// skips this and everything below.
		LoadGameManager.SaveGamePath = string.Empty;
		LoadGameManager.LevelLoaded = false;
		GameUIManager.Instance.HideLoadGameScreen();
		GameManager.Instance.FreezeGame = false;
		GameUIManager.Instance.StartScreensSet();
		LoadLevelProgress.Instance.Visible = false;

		this.CheckAndShowAds();

		// Removes only this component; the GameObject stays.
		Destroy(this);
	}

	private void LoadWorldInfo () {
		// Convert.ToDateTime parses with the current culture, so the stored date string must match
		// it.
		GameTimeManager.Instance.GameTime = Convert.ToDateTime (XML.getValueFromSingleNode (saveGamePath, "/world", "main", "date"));
		GameUIManager.Instance.ShowGameTime (GameTimeManager.Instance.GameTime);

		// The dictionary is replaced, not merged. Each child element's name becomes a key and its
		// phase attribute the value, and a duplicate name makes Add throw.
		StoryManager.Instance.NonCombatantsDialogesPhases = new Dictionary<string, int> ();
		foreach (XmlNode node in saveXmlDoc.SelectSingleNode("section/world/nonCombatantsDialogs").ChildNodes) {
			StoryManager.Instance.NonCombatantsDialogesPhases.Add (node.Name, int.Parse (node.Attributes ["phase"].Value));
		}
	}

	private void LoadPlayerStats () {
		PlayerStats.Instance.Health = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "health"));
		PlayerStats.Instance.Hunger = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "hunger"));
		PlayerStats.Instance.Level = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "level"));
		// scoresToNextLevel is a non-public field set by reflection. If it is renamed in
		// PlayerStats, GetField returns null and this line throws.
		typeof(PlayerStats).GetField ("scoresToNextLevel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (PlayerStats.Instance, int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "scoresToLevel")));
		PlayerStats.Instance.Agility = float.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "agility"));
		DateTime sleepDate = Convert.ToDateTime ( XML.getValueFromSingleNode (saveGamePath, "/params", "main", "lastSleep"));
		typeof(SleepManager).GetField ("lastSleepDate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (SleepManager.Instance, sleepDate);


		PlayerStats.Instance.FreeScores = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "upgrade", "scores"));
		PlayerStats.Instance.Accuracy = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "upgrade", "accuracy"));
		PlayerStats.Instance.Interval = int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "upgrade", "interval"));
		PlayerStats.Instance.SetStartMoney (int.Parse ( XML.getValueFromSingleNode (saveGamePath, "/params", "upgrade", "money")));

		Vector3 pos = TypeConverter.StringToVector3 ( XML.getValueFromSingleNode (saveGamePath, "/params", "placement", "pos"));
		// Position and rotation are applied to the parent of the PlayerStats transform, not to
		// that transform itself.
		PlayerStats.Instance.cacheTransform.parent.position = pos;
		Vector3 rot = TypeConverter.StringToVector3 ( XML.getValueFromSingleNode (saveGamePath, "/params", "placement", "pRot"));
		PlayerStats.Instance.cacheTransform.parent.rotation = Quaternion.Euler (rot);

		PlayerStats.Instance.LevelsIncreasedFreeScoresForAds = new List<int> ();
		// levelAds is optional; without it the list stays empty.
		XmlNode levelAds = saveXmlDoc.SelectSingleNode ("section/params/levelAds");
		if (levelAds != null) {
			foreach (XmlNode node in levelAds.ChildNodes) {
				PlayerStats.Instance.LevelsIncreasedFreeScoresForAds.Add (int.Parse (node.Attributes ["index"].Value));
			}
		}
	}

	private void LoadInventoryData () {
		// Every Item object in the scene is destroyed and all slots, belt and bag are emptied, so
		// loading replaces the inventory rather than adding to it.
		Item[] allItems = GameObject.FindObjectsOfType<Item> ();
		foreach (Item item in allItems) {
			Destroy (item.gameObject);
		}

		ItemsManager.Instance.ItemsInInventory.ItemInSlot1 = null;
		ItemsManager.Instance.ItemsInInventory.ItemInSlot2 = null;
		ItemsManager.Instance.ItemsInInventory.Outfit = null;
		ItemsManager.Instance.ItemsInInventory.ItemsOnBelt.Clear ();
		ItemsManager.Instance.ItemsInInventory.ItemsInBag.Clear ();

		LoadInventoryActiveSlots ();
		LoadInventoryBag ();
		LoadInventoryBelt ();
	}

	private void LoadInventoryActiveSlots () {
		WeaponController.Instance.HideAllWeapons ();

		//outfit
		LoadSlotsItem (XML.getValueFromSingleNode (saveGamePath, "/slots", "outfit", "id"), 0);
		
		//slot1
		LoadSlotsItem (XML.getValueFromSingleNode (saveGamePath, "/slots", "slot1", "id"), 1);
		
		//slot2
		LoadSlotsItem (XML.getValueFromSingleNode (saveGamePath, "/slots", "slot2", "id"), 2);
		
		//active slot
		XmlNode activeSlotNode = saveXmlDoc.SelectSingleNode ("/section/slots/activeSlot");
		// activeSlot is optional; without it no slot is selected here.
		if (activeSlotNode != null) {
			WeaponController.Instance.SetSlot (int.Parse (activeSlotNode.Attributes ["currentSlot"].Value));
		}
	}

	private void LoadInventoryBag () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument docInventory = new XmlDocument();
		docInventory.LoadXml(ProtectionManager.Decrypt(xmlContent));
		// Each bag entry holds an id, a state st and a count c. One temporary instance is passed
		// to MoveToBag c times, so c = 3 adds it three times, and then it is destroyed.
		foreach (XmlNode node in docInventory.SelectSingleNode ("/section/bag").ChildNodes) {
			GameObject item = Instantiate (GetItemFromResource (node.Attributes ["id"].Value));
			item.GetComponent<Item> ().State = float.Parse (node.Attributes ["st"].Value);

			int countItems = int.Parse (node.Attributes ["c"].Value);
			for (int i = 0; i < countItems; i++) {
				ItemsManager.Instance.MoveToBag (item);
			}
			Destroy (item);
		}
	}

	private void LoadInventoryBelt () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument docInventory = new XmlDocument();
		docInventory.LoadXml(ProtectionManager.Decrypt(xmlContent));

		XmlNode beltNode = docInventory.SelectSingleNode ("/section/belt");
		// A save without a belt element leaves the belt empty.
		if (beltNode == null) {
			return;
		}

		// Each attribute of the belt element holds one item id. The prefab found by
		// GetItemFromResource is passed as is, without Instantiate.
		foreach (XmlAttribute attribute in docInventory.SelectSingleNode ("/section/belt").Attributes) {
			GameObject item = GetItemFromResource (attribute.Value);
			ItemsManager.Instance.MoveToBelt (item);	
		}
	}

	/// <summary>
	/// slotNumb 0 maps to the outfit element and 1 or 2 to slot1 or slot2, which are also the XML
	/// elements holding the state. An empty id leaves the slot empty but still refreshes the slot
	/// buttons.
	/// </summary>
	private void LoadSlotsItem (string id, int slotNumb = 0) {
		if (id != string.Empty) {
			string slotName = "outfit";
			if (slotNumb != 0) {
				slotName = "slot" + slotNumb;
			}

			// The item goes through the bag, then EquipItem moves it into the slot, and the
			// temporary instance is destroyed in between.
			GameObject item = Instantiate (GetItemFromResource (id));
			item.GetComponent<Item> ().State = float.Parse (XML.getValueFromSingleNode (saveGamePath, "/slots", slotName, "st"));
			ItemsManager.Instance.MoveToBag (item);
			Destroy (item);
			ItemsManager.Instance.EquipItem (0, slotNumb);
		}

		GameUIManager.Instance.UpdateSlotButtonVisible ();
	}

	/// <summary>
	/// Loads every prefab under Resources/Items on each call and returns the first whose Item.ID
	/// equals id, or null if none does.
	/// </summary>
	private GameObject GetItemFromResource (string id) {
		GameObject[] items = Resources.LoadAll<GameObject> ("Items");
		foreach (GameObject item in items) {
			if (item.GetComponent<Item> () != null) {
				if (item.GetComponent<Item> ().ID == id) {
					return item;
				}
			}
		}
		return null;
	}

	private void LoadDroppedItems () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument docInventory = new XmlDocument();
		docInventory.LoadXml(ProtectionManager.Decrypt(xmlContent));

		// Only items saved under the current level's name are spawned. The descendant steps let
		// the level element sit at any depth under items_on_scene. Prefabs are loaded by path
		// Items/<id> here, whereas GetItemFromResource matches on Item.ID.
		foreach (XmlNode node in docInventory.SelectSingleNode("//section//items_on_scene//" + Application.loadedLevelName).ChildNodes) {
			ItemsManager.Instance.AddToDropedShowOnScene (Resources.Load<GameObject> ("Items/" + node.Attributes ["id"].Value), float.Parse (node.Attributes ["st"].Value), TypeConverter.StringToVector3 (node.Attributes ["pos"].Value), TypeConverter.StringToVector3 (node.Attributes ["rot"].Value), false);
		}
	}

	private void LoadStoryPhase () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ProtectionManager.Decrypt(xmlContent));

		// Restores a non-public NotepadScreen field by reflection. currentPhase is cast to
		// StoryManager.StoryPhase, so the stored integer must match the enum's numbering.
		typeof(NotepadScreen).GetField ("lastViewPhaseForMark", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (NotepadScreen.Instance, int.Parse (doc.SelectSingleNode ("/section/behaviour").Attributes ["notepadLastPhase"].Value));
		StoryManager.Instance.CurrentPhase = (StoryManager.StoryPhase)int.Parse (XML.GetValueFromXML (saveGamePath, "behaviour", "currentPhase"));
	}

	private void SpawnNPC () {
		// Every NPCController object is destroyed first, so only the characters listed in the save
		// for this level remain.
		var npcObjects = FindObjectsOfType<NPCController> ();
		foreach (var npc in npcObjects)
		{
			Destroy (npc.gameObject);
		}

		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ProtectionManager.Decrypt(xmlContent));

		foreach (XmlNode node in doc.SelectSingleNode("//section//characters//" + Application.loadedLevelName).ChildNodes) {
			// A NullReferenceException inside one node is logged and that character is skipped.
			// Causes include a missing required attribute or no SpawnZone with the saved index.
			// Other exceptions propagate.
			try {
				Vector3 pos = TypeConverter.StringToVector3 (node.Attributes ["pos"].Value);
				Vector3 rot = TypeConverter.StringToVector3 (node.Attributes ["rot"].Value);

				int spawnZoneIndex = -1;
				EventHandler characterDied = null;

				int healthCount = int.Parse (node.Attributes ["health"].Value);
				DateTime timeDead = new DateTime();
				// Health 0 marks a dead character, whose time of death is read from timeDead. Only
				// living characters with a spawnZone attribute are linked back to a zone.
				if (healthCount == 0) {
					timeDead  = Convert.ToDateTime (node.Attributes ["timeDead"].Value);
				}
				else if (node.Attributes ["spawnZone"] != null) {
					spawnZoneIndex = int.Parse (node.Attributes ["spawnZone"].Value);
					List<SpawnZone> list = new List<SpawnZone> (GameObject.FindObjectsOfType<SpawnZone> ());
					// The zone is matched by UniqueAreaIndex. Its npc_CheckDead is passed to the
					// spawner as characterDied, and its spawned count is raised to include this
					// restored character.
					SpawnZone zone = list.Find (delegate (SpawnZone _zone) {
						return _zone.UniqueAreaIndex == spawnZoneIndex;
					});
					characterDied = new EventHandler (zone.npc_CheckDead);
					zone.CountAlreadySpawned++;
				}

				PeopleController.PeopleState peopleState = PeopleController.PeopleState.Idle;
				Vector3 guardPos = new Vector3 ();
				Quaternion guardRot = new Quaternion ();
				int dialogPhase = 0;
				int peopleMoney = 0;
				// Nodes of type p carry extra data: state st, guard pose when Guarding, dialog
				// phase dPh and optional money. Other types keep the defaults above.
				if (node.Attributes ["type"].Value == "p") {
					peopleState = (PeopleController.PeopleState)int.Parse (node.Attributes ["st"].Value);
					if (peopleState == PeopleController.PeopleState.Guarding) {
						guardPos = TypeConverter.StringToVector3 (node.Attributes ["gPos"].Value);
						guardRot = Quaternion.Euler (TypeConverter.StringToVector3 (node.Attributes ["gRot"].Value));
					}

					dialogPhase = int.Parse (node.Attributes ["dPh"].Value);

					if (node.Attributes ["money"] != null) {
						peopleMoney = int.Parse(node.Attributes ["money"].Value);
					}
				}

				bool aggressive = bool.Parse (node.Attributes ["agg"].Value);

				try {
					// The corpse item instances are only templates for the spawn call and are
					// destroyed right after it.
					List<GameObject> corpseItems = GetCorpseItems (node.Attributes ["corpseItems"].Value);
					NPCSpawner.Instance.SpawnSingleCharacter (node.Attributes ["id"].Value, pos, rot, corpseItems, timeDead, peopleState, guardPos, guardRot, dialogPhase, characterDied, spawnZoneIndex, aggressive, peopleMoney, healthCount);
					corpseItems.ForEach (Destroy);
				} catch {
					NPCSpawner.Instance.SpawnSingleCharacter (node.Attributes ["id"].Value, pos, rot, null, timeDead, peopleState, guardPos, guardRot, dialogPhase, characterDied, spawnZoneIndex, null, peopleMoney, healthCount);
				}

			}
			catch (NullReferenceException) {
				Debug.Log ("Загрузка персонажа не удалась.");
			}
		}
	}

	private void LoadPlants () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ProtectionManager.Decrypt(xmlContent));
		
		// Plants are optional per level. Each entry instantiates Items/<name> as a LandedPlant,
		// places it under PlantingArea and restores its private date and drop count by reflection.
		XmlNode levelNode = doc.SelectSingleNode("//section//planted//" + Application.loadedLevelName);
		if (levelNode == null) {
			return;
		}
		foreach (XmlNode node in levelNode.ChildNodes) {
			LandedPlant landedPlant = Instantiate (Resources.Load<LandedPlant> ("Items/" + node.Attributes ["name"].Value));
			Type plantType = landedPlant.GetType ();
			landedPlant.cacheTransform.name = node.Attributes ["name"].Value;
			landedPlant.cacheTransform.position = TypeConverter.StringToVector3 (node.Attributes ["pos"].Value);
			landedPlant.cacheTransform.SetParent (PlantingArea.Instance.cacheTransform);

			plantType.GetField ("plantingDate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (landedPlant, Convert.ToDateTime (node.Attributes ["date"].Value));
			plantType.GetField ("countDroped", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (landedPlant, int.Parse (node.Attributes ["count"].Value));

			// The list read by reflection is the field's own object, so Add already changes it,
			// and SetValue writes the same reference back.
			List<LandedPlant> list = (List<LandedPlant>)PlantingArea.Instance.GetType ().GetField ("landedPlants", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (PlantingArea.Instance);
			list.Add (landedPlant);
			PlantingArea.Instance.GetType ().GetField ("landedPlants", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (PlantingArea.Instance, list);
		}
	}

	private void LoadOldData () {
		if (File.Exists (saveGamePath)) {
			string xmlContent;
			using (StreamReader reader = new StreamReader(saveGamePath)) {
				xmlContent = reader.ReadToEnd();
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(ProtectionManager.Decrypt(xmlContent));

			// Keeps the raw node lists for all levels on LoadGameManager. items_on_scene,
			// characters and planted must exist or these lines throw; nonCombatants is optional.
			LoadGameManager.Instance.ItemsOnSceneOldData = doc.SelectNodes ("section/items_on_scene")[0].ChildNodes;
			LoadGameManager.Instance.CharOnSceneOldData = doc.SelectNodes ("section/characters")[0].ChildNodes;
			LoadGameManager.Instance.LandedPlantOldData = doc.SelectNodes ("section/planted")[0].ChildNodes;

			if (doc.SelectSingleNode ("section/nonCombatants") != null) {
				LoadGameManager.Instance.NonCombatantsOldData = doc.SelectSingleNode ("section/nonCombatants").ChildNodes;
			}
		}
	}

	private void StartPoint () {
		try {
			// The player is moved to the saved jump point only if jumping/point parses to a valid
			// index into JumpPoints.Points. Any failure is swallowed, and the placement from
			// LoadPlayerStats stays.
			PlayerStats.Instance.cacheTransform.parent.position = JumpPoints.Instance.Points [int.Parse (XML.GetValueFromXML (saveGamePath, "jumping", "point"))].position;
			PlayerStats.Instance.cacheTransform.parent.rotation = JumpPoints.Instance.Points [int.Parse (XML.GetValueFromXML (saveGamePath, "jumping", "point"))].rotation;
		} catch {
			
		}
	}

	/// <summary>
	/// Parses id:state pairs separated by ';', so "a:0.5;b:1" gives two instances with states 0.5
	/// and 1. An empty string gives an empty list. On any failure, the instances already made are
	/// destroyed and the exception is rethrown to SpawnNPC's fallback.
	/// </summary>
	private List<GameObject> GetCorpseItems (string data) {
		List<GameObject> itemsList = new List<GameObject> ();
		if (data != string.Empty) {
			string[] items = data.Split (';');
			try {
				foreach (string item in items) {
					string itemId = item.Split (':')[0];
					string state = item.Split (':')[1];

					GameObject go = Instantiate (this.GetItemFromResource (itemId));
					go.GetComponent<Item> ().State = float.Parse (state);
					itemsList.Add (go);
				}
			} catch {
				itemsList.ForEach (Destroy);
				throw;
			}
		}

		return itemsList;
	}

	private void LoadNonCombatants () {
		string xmlContent;
		using (StreamReader reader = new StreamReader(saveGamePath)) {
			xmlContent = reader.ReadToEnd();
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ProtectionManager.Decrypt(xmlContent));

		// The node is chosen by SceneManager's active scene name, while the other per-level steps
		// use Application.loadedLevelName. Each entry is instantiated from NonCombatants/<name>,
		// and its private path fields are restored by reflection.
		XmlNode sceneNode = doc.SelectSingleNode ("section/nonCombatants/" + SceneManager.GetActiveScene ().name);
		if (sceneNode != null) {
			foreach (XmlNode npcNode in sceneNode.ChildNodes) {
				GameObject go = Instantiate (Resources.Load<GameObject>("NonCombatants/" + npcNode.Attributes ["name"].Value));
				go.name = npcNode.Attributes ["name"].Value;
				NonCombatantController npc = go.GetComponentInChildren<NonCombatantController> ();
				npc.cacheTransform.position = TypeConverter.StringToVector3 (npcNode.Attributes ["pos"].Value);
				npc.cacheTransform.rotation = Quaternion.Euler (TypeConverter.StringToVector3 (npcNode.Attributes ["rot"].Value));
				npc.GetType().GetField("gotPoint", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (npc, bool.Parse (npcNode.Attributes ["got"].Value));
				npc.GetType().GetField("currentPointIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (npc, int.Parse (npcNode.Attributes ["index"].Value));
				npc.GetType().GetField("endPointDate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (npc, Convert.ToDateTime(npcNode.Attributes ["date"].Value));
			}
		}
	}

	/// <summary>
	/// Counts only loads where an ad is ready. The stored counter goes 0 to 1 to 2, and the load
	/// that finds 2 shows the ad and resets the counter to 0, so every third such load shows one.
	/// </summary>
	private void CheckAndShowAds () {
		if (Advertisement.IsReady (GameSettings.NotRewardedAdsKey)) {
			if (adsCounter >= 2) {
				adsCounter = 0;
				Advertisement.Show (GameSettings.NotRewardedAdsKey);
				AnalyticsHelper.Instance.SendEvent(AnalyticsHelper.EventType.Ads, AnalyticsHelper.EventNameAds.Mandatory.ToString(), 0);
			} else {
				adsCounter++;
			}
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs so the count survives restarts; a missing key reads as 0.
	/// </summary>
	private int adsCounter {
		get{return PlayerPrefs.HasKey ("adsCounter") ? PlayerPrefs.GetInt ("adsCounter") : 0;}
		set { PlayerPrefs.SetInt ("adsCounter", value); }
	}
}
