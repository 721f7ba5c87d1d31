/*
 * Loads UI strings for the current language from an XML resource and serves them by exact key.
 * Missing keys return a visible placeholder. Passing refresh as true to FillDictionary raises
 * EventUpdateByNewLanguage after reloading, which is how LocalizationField components re-read
 * their text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIText : MyBehaviour
{
	public static UIText Instance { get; private set; }

	private Dictionary<string, string> textForCurrentLanguage;

	[HideInInspector]
	public UnityEvent EventUpdateByNewLanguage = new UnityEvent();

	void Awake()
	{
		FillDictionary();
		Instance = this;
	}

	public void FillDictionary(bool refresh = false)
	{
		var xmlString = Resources.Load<TextAsset>("Localization/UI" + GameSettings.LanguagePrefix).text;

		textForCurrentLanguage = new Dictionary<string, string>();

		var xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xmlString);

		var languageNode = xmlDocument.SelectSingleNode("section");
		foreach(System.Xml.XmlNode node in languageNode)
		{
			// Unlike the other text loaders, element names are stored as-is, so lookups are
			// case-sensitive.
			textForCurrentLanguage.Add(node.Name, node.Attributes["value"].Value);
		}

		// The call from Awake leaves refresh false, so no listeners are notified on the initial
		// load.
		if (refresh)
		{
			EventUpdateByNewLanguage.Invoke();
		}
	}

	public string GetTextFromDict(string key)
	{
		if (textForCurrentLanguage.ContainsKey(key))
		{
			return textForCurrentLanguage[key];
		}
		return "MISSING_UI_TEXT";
	}
}
