/*
 * Loads character names for the current language from an XML resource into a dictionary and serves
 * them by key. Awake fills the dictionary before setting Instance. Lookups lower-case the key and
 * return a visible placeholder string when the name is absent.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class NamesText : MyBehaviour
{
	public static NamesText Instance { get; private set; }

	private Dictionary<string, string> textForCurrentLanguage;

	void Awake()
	{
		FillDictionary();
		Instance = this;
	}

	public void FillDictionary()
	{
		var xmlString = Resources.Load<TextAsset>("Localization/Names" + GameSettings.LanguagePrefix).text;
		textForCurrentLanguage = new Dictionary<string, string>();

		var xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xmlString);

		XmlNode languageNode = xmlDocument.SelectSingleNode("section");
		foreach (XmlNode node in languageNode)
		{
			// Lower-casing here pairs with the lower-cased key in GetTextFromDict. Names that
			// collide after lower-casing make Add throw.
			textForCurrentLanguage.Add(node.Name.ToLower(), node.Attributes["value"].Value);
		}
	}

	public string GetTextFromDict(string key)
	{
		if (textForCurrentLanguage.ContainsKey(key.ToLower()))
		{
			return textForCurrentLanguage[key.ToLower()];
		}
		return "MISSING_CHARACTER_NAME";
	}
}
