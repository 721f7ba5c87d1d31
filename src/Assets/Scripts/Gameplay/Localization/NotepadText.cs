/*
 * Builds the notepad entries for the current language from an XML resource, keyed by an integer
 * taken from each element name. Each entry is a header and its content joined into one rich-text
 * string. Every call to FillNotepad rebuilds the dictionary and then raises EventChangedLanguage,
 * so listeners can re-read their entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NotepadText : MonoBehaviour
{
	private Dictionary<int, string> notepadItems;
	[HideInInspector]
	public UnityEvent EventChangedLanguage = new UnityEvent();

	public static NotepadText Instance { get; private set; }

	void Awake()
	{
		FillNotepad();
		Instance = this;
	}

	public void FillNotepad()
	{
		notepadItems = new Dictionary<int, string>();

		string xmlName = "Localization/Notepad" + GameSettings.LanguagePrefix;
		string xmlString = Resources.Load<TextAsset>(xmlName).text;

		var xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.LoadXml(xmlString);

		var languageNode = xmlDocument.SelectSingleNode("section");
		foreach (System.Xml.XmlNode node in languageNode)
		{
			var currentHeaderText = new List<string>();
			currentHeaderText.Add(node.Attributes["head"].Value);
			currentHeaderText.Add(node.Attributes["content"].Value);

			// The key is the element name after its first five characters, parsed as an integer.
			// For example, "phase7" gives key 7. A non-numeric remainder throws FormatException,
			// and a repeated number makes Add throw.
			notepadItems.Add(int.Parse(node.Name.Substring(5)), GetRichString(currentHeaderText[0], currentHeaderText[1]));
		}

		// Fires on every fill, including the first one in Awake.
		EventChangedLanguage.Invoke();
	}

	public string GetTextForPhase(int phaseIndex)
	{
		if(notepadItems.ContainsKey(phaseIndex))
		{
			return notepadItems[phaseIndex];
		}
		return string.Empty;
	}

	private string GetRichString(string header, string content)
	{
		// The header is wrapped in a rich-text color tag and separated from the content by a blank
		// line.
		return "<color=#FD893FFF>" + header + "</color>\n\n" + content;
	}
}
