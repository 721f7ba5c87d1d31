/*
 * Starts a new game or loads a saved one from an XML file whose path is kept in a static field
 * across level loads. On Start it either shows the load screen or applies the stored save.
 * LoadGame first loads the level named in the save asynchronously; when a LoadGameManager then
 * starts with the stored path, it reads the save's version and adds the matching loader component.
 * LoadNewGame writes an encrypted copy of the bundled start resource to the saves folder and loads
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using UnityEngine;

using NuclearSunset.Behaviour.Inventory.Types;

public class LoadGameManager : MyBehaviour
{
	/// <summary>
	/// Static, so it survives the level load. An empty value means no save has been chosen yet.
	/// </summary>
	public static string SaveGamePath = string.Empty;
	public static bool LevelLoaded = false;

	public static LoadGameManager Instance { get; private set; }
	
	public XmlNodeList ItemsOnSceneOldData { get; set; }
	public XmlNodeList CharOnSceneOldData { get; set; }
	public XmlNodeList LandedPlantOldData { get; set; }
	public XmlNodeList NonCombatantsOldData { get; set; }

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (SaveGamePath == string.Empty)
		{
			GameUIManager.Instance.ShowLoadGameScreen();
		}
		else
		{
			LoadGameParams(SaveGamePath);
		}
	}

	public void LoadGame(string savePath)
	{
		SaveGamePath = savePath;
		LoadLevelProgress.Instance.Visible = true;

		// LevelLoaded is static and only ever set to true here, so only the first load goes
		// through a scene load. Later loads apply the save to the current scene directly.
		if(!LevelLoaded)
		{
			LevelLoaded = true;

			StartCoroutine(LoadLevel(XML.getValueFromSingleNode(SaveGamePath, "/world", "main", "loc")));
		}
		else
		{
			LoadGameParams(SaveGamePath);
		}
	}

	public void LoadNewGame()
	{
		using (var outfile = new StreamWriter(Application.persistentDataPath + "/saves/start.xml"))
		{
			// Overwrites start.xml with the encrypted text of the start resource.
			outfile.Write(ProtectionManager.Encrypt(Resources.Load<TextAsset>("start").text));
		}
		LoadGame(Application.persistentDataPath + "/saves/start.xml");
	}

	IEnumerator LoadLevel(string levelName)
	{
		var asyncLoad = Application.LoadLevelAsync(levelName);
		
		while (!asyncLoad.isDone) 
		{
			// Progress is copied to the load screen once per frame until the load finishes.
			LoadLevelProgress.Instance.LoadProgress = asyncLoad.progress;
			yield return null;
		}
	}

	void LoadGameParams(string savePath)
	{
		SaveGamePath = savePath;
		string version = XML.GetValueFromXML (savePath, "version", "value");

		// The version string picks the loader. 0.1.03 saves reuse the 0.1.02 loader, and any other
		// version loads nothing.
		switch (version)
		{
			case "0.1.01":
			{
				var manager = cacheGameObject.AddComponent<LoadGame0_1_01>();
				manager.LoadGame(SaveGamePath);
				break;
			}
			case "0.1.02":
			{
				var manager = cacheGameObject.AddComponent<LoadGame0_1_02>();
				manager.LoadGame(SaveGamePath);
				break;
			}
			case "0.1.03":
			{
				var manager = cacheGameObject.AddComponent<LoadGame0_1_02>();
				manager.LoadGame(SaveGamePath);
				break;
			}
			default:
			{
				break;
			}
		}
	}
}
