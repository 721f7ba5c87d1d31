/*
 * Loads localized item names and descriptions from the children of section/inv in an XML resource
 * and sorts each entry into one of two dictionaries by the suffix of its element name. Lookups by
 * item ID return placeholder strings when an entry is missing. FillDictionary clears both
 * dictionaries first, so calling it again does not hit duplicate-key exceptions.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ItemsText : MyBehaviour
{
	public static ItemsText Instance { get; private set; }

	private Dictionary<string, string> ItemsName = new Dictionary<string, string>();
	private Dictionary<string, string> ItemsDescription = new Dictionary<string, string>();

	void Awake()
	{
		FillDictionary();
		Instance = this;
	}

	public void FillDictionary()
	{
		ItemsName.Clear();
		ItemsDescription.Clear();

		var xmlDocument = new System.Xml.XmlDocument();
		var xmlString = Resources.Load<TextAsset>("Localization/Items" + GameSettings.LanguagePrefix).text;
		xmlDocument.LoadXml(xmlString);

		foreach (XmlNode node in xmlDocument.SelectSingleNode("section/inv").ChildNodes)
		{
			AddTextToRespective(node.Name, node.Attributes["value"].Value);
		}
	}

	private void AddTextToRespective(string nodeName, string value)
	{
		// The last four characters select the dictionary, and everything before the single
		// separator character is the ID. For example, "axe_name" gives type "name" and ID "axe".
		// Names shorter than five characters make Substring throw, and any other suffix is
		// silently ignored.
		var nodeNotationType = nodeName.Substring(nodeName.Length - 4);
		var nodeNotationID = nodeName.Substring(0, nodeName.Length - 5);
		switch (nodeNotationType)
		{
			case "name":
				ItemsName.Add(nodeNotationID, value);
				break;
			case "desc":
				ItemsDescription.Add(nodeNotationID, value);
				break;
		}
	}

	public string GetItemName(string itemID)
	{
		if(ItemsName.ContainsKey(itemID))
		{
			return ItemsName[itemID];
		}
		return "MISSING_ITEM_NAME";
	}

	public string GetItemDescription(string itemID)
	{
		if (ItemsDescription.ContainsKey(itemID))
		{
			return ItemsDescription[itemID];
		}
		return "MISSING_ITEM_DESC";
	}
}
