/*
 * Reads and edits XML files on disk, given a path for each call. The two value getters read the
 * file as text and pass it through ProtectionManager.Decrypt before parsing, while the editing and
 * dictionary methods use XmlDocument.Load and Save directly without that step. Each call loads the
 * whole file again and, for edits, saves it back, so nothing is shared between calls. XmlResolver
 * is set to null so external references in a document are not fetched.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class XML {

    /// <summary>
    /// Returns attName from the first element named nodeName anywhere in the decrypted document,
    /// since the loop returns on its first pass. It returns an empty string when the file is
    /// missing or no element matches.
    /// </summary>
    public static string GetValueFromXML(string filePath, string nodeName, string attName)
    {
        if (File.Exists(filePath))
        {
            string xmlInnerText;
            using (StreamReader reader = new StreamReader(filePath))
            {
                xmlInnerText = reader.ReadToEnd();
            }

            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.LoadXml(ProtectionManager.Decrypt(xmlInnerText));

            XmlNodeList nodeList = document.GetElementsByTagName(nodeName);

            foreach (XmlNode node in nodeList)
            {
                return node.Attributes[attName].Value;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Selects nodes under the root section element by the relative path and reads attName from
    /// each one's nameSingleNode child. The last match wins, and an empty string is returned when
    /// nothing matches. Unlike GetValueFromXML, a missing file throws from StreamReader.
    /// </summary>
    public static string getValueFromSingleNode(string filePath, string xPathNode, string nameSingleNode, string attName)
    {
        string valueNode = string.Empty;

        string xmlInnerText;
        using (StreamReader reader = new StreamReader(filePath))
        {
            xmlInnerText = reader.ReadToEnd();
        }

        XmlDocument document = new XmlDocument { XmlResolver = null };
        document.LoadXml(ProtectionManager.Decrypt(xmlInnerText));

        XmlNodeList xnList = document.SelectNodes("section/" + xPathNode);

        foreach (XmlNode xn in xnList)
        {
            valueNode = xn.SelectSingleNode(nameSingleNode).Attributes[attName].Value;
        }

        return valueNode;
    }

    /// <summary>
    /// nodeNamePath must select an element. The value is stored as its ToString text, overwriting
    /// any existing attribute of that name.
    /// </summary>
    public static void setAttributeValue(string filePath, string nodeNamePath, string attName, object value)
    {
        if (File.Exists(filePath))
        {
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(filePath);

            XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode(nodeNamePath);
            xmlElement.SetAttribute(attName, value.ToString());

            xmlDoc.Save(filePath);
        }
    }

    /// <summary>
    /// Appends an empty element as the last child of the first node matching sourceNode.
    /// </summary>
    public static void addNodeToXml(string filePath, string nodeName, string sourceNode = "//section")
    {
        if (File.Exists(filePath))
        {
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(filePath);

            XmlNode xmlNode = xmlDoc.CreateElement(nodeName);

            xmlDoc.SelectSingleNode(sourceNode).AppendChild(xmlNode);
            xmlDoc.Save(filePath);
        }
    }

    public static void RemoveNodeFromXML(string filePath, string nodePath, string sourceNode = "//section")
    {

        // nodePath is appended directly, so it needs a leading slash: //section plus /items gives
        // //section/items. IsNodeContain loads the file an extra time so that removing an absent
        // node does nothing.
        if (File.Exists(filePath) && IsNodeContain(filePath, sourceNode + nodePath))
        {
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(filePath);
            xmlDoc.SelectSingleNode(sourceNode).RemoveChild(xmlDoc.SelectSingleNode(sourceNode + nodePath));
            xmlDoc.Save(filePath);
        }
    }

    public static void RemoveAllNodeFromXPath(string filePath, string sourceNode = "//section")
    {
        if (File.Exists(filePath))
        {
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(filePath);
            // RemoveAll clears the node's attributes as well as its children.
            xmlDoc.SelectSingleNode(sourceNode).RemoveAll();
            xmlDoc.Save(filePath);
        }
    }

    public static void addAttributeToNode(string filePath, string nodeNamePath, string newAttName, string newAttValue)
    {
        if (File.Exists(filePath))
        {
            XmlDocument xDoc = new XmlDocument { XmlResolver = null };
            xDoc.Load(filePath);
            XmlElement xmlElement = (XmlElement)xDoc.SelectSingleNode(nodeNamePath);
            xmlElement.SetAttribute(newAttName, newAttValue);
            xDoc.Save(filePath);
        }
    }

    /// <summary>
    /// Maps each direct child of the node at xPath from its element name to the value of its first
    /// attribute. Duplicate element names make Dictionary.Add throw. A missing file logs an error
    /// and pauses the editor, and an empty dictionary is returned.
    /// </summary>
    public static Dictionary<string, string> GetHashTable(string languagePath, string xPath = "/section")
    {
        Dictionary<string, string> resultHashTable = new Dictionary<string, string>();

        if (File.Exists(languagePath))
        {
            XmlDocument xDoc = new XmlDocument { XmlResolver = null };
            xDoc.Load(languagePath);

            if (xDoc.SelectSingleNode(xPath) != null)
            {
                foreach (XmlNode xNode in xDoc.SelectSingleNode(xPath).ChildNodes)
                {
                    resultHashTable.Add(xNode.Name, xNode.Attributes[0].Value);
                }
            }
        }
        else
        {
            Debug.LogError("Запрашиваемый файл не был найден.");
            Debug.Break(); //остановка запущенного приложения
        }

        return resultHashTable;
    }

    public static void SaveHashTable(string path, Dictionary<string, string> savedDic, string nodeName, string xPath = "//section")
    {
        if (File.Exists(path))
        {
            // Deletes any earlier element of this name first, so saving replaces it instead of
            // adding a duplicate. Each pair becomes a child element named by the key with a single
            // value attribute, which is the layout GetHashTable reads back when pointed at that
            // element.
            RemoveNodeFromXML(path, "/" + nodeName, xPath);
            XmlDocument xDoc = new XmlDocument { XmlResolver = null };
            xDoc.Load(path);
            XmlNode rootNode = xDoc.CreateElement(nodeName);

            foreach (KeyValuePair<string, string> pair in savedDic)
            {
                XmlElement xElement = xDoc.CreateElement(pair.Key);
                xElement.SetAttribute("value", pair.Value);
                rootNode.AppendChild(xElement);
            }

            xDoc.SelectSingleNode(xPath).AppendChild(rootNode);

            xDoc.Save(path);
        }
        else
        {
            Debug.LogError("Запрашиваемый файл не был найден.");
            Debug.Break(); //остановка запущенного приложения
        }
    }

    public static bool IsNodeContain(string path, string nodePath)
    {
        if (File.Exists(path))
        {
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(path);

            return (xmlDoc.SelectSingleNode(nodePath) != null);
        }
        return false;
    }

   
}
