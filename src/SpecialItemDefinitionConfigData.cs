/*
 * Defines special items read from an XML resource, a sheet that loads, saves and looks them up,
 * and the per-player state for an item. SpecialItemSheet.Load parses the resource and keys each
 * SpecialItemDefinition by its kind name. SaveDefinitions writes that dictionary back to the file
 * Load read. SpecialItemState is built from a Boost, not a SpecialItemDefinition, and takes its
 * prices from it.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

[Serializable]
public class SpecialItemDefinition
{
	public string name = string.Empty;
	public Kind kind;
	public int playerLevelReq;
	public int costGold;
	public int costGems;
	public string iconName;

	public string description;

	public bool alwaysAvailable; // means it should always show up in the item list

	public static string TagName = "SpecialItem";
	public static SpecialItemDefinition CreateFrom(XmlNode xml)
	{
		SpecialItemDefinition sid = new SpecialItemDefinition();
		sid.Load(xml);
		return sid;
	}

	/// <summary>
	/// Always returns false, since special items have no unlock rule here.
	/// </summary>
	public bool IsLocked()
	{
		return false;
	}
	public void Load(XmlNode xml)
	{
		if (xml == null)
		{
			Debug.Log("no element?!?!?");
			return;
		}

		XmlAttribute attr = null;

		// Enum.Parse throws if the value matches no Kind member name or number.
		attr = xml.Attributes["kind"]; if (attr != null)
			kind = (Kind)Enum.Parse(typeof(Kind), attr.Value);
		else
			Debug.Log("kind not found!");

		attr = xml.Attributes["name"]; if (attr != null)
			name = attr.Value;
		else
			Debug.Log("name not found!");

		attr = xml.Attributes["playerLevelReq"]; if (attr != null)
			Int32.TryParse(attr.Value, out playerLevelReq);

		attr = xml.Attributes["costGold"]; if (attr != null)
			Int32.TryParse(attr.Value, out costGold);

		attr = xml.Attributes["costGems"]; if (attr != null)
			Int32.TryParse(attr.Value, out costGems);

		attr = xml.Attributes["iconName"]; if (attr != null)
			iconName = attr.Value;

		attr = xml.Attributes["alwaysAvailable"]; if (attr != null)
			Boolean.TryParse(attr.Value, out alwaysAvailable);

		// Only the first child is checked for a Description element, so a description placed later
		// is ignored.
		if (xml.ChildNodes.Count > 0)
		{
			XmlNode descNode = xml.ChildNodes[0];
			if (descNode.Name == ShopItemLevel.DescTagName)
			{
				attr = descNode.Attributes["desc"]; if (attr != null)
					description = attr.Value;
			}
		}
	}
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("kind", kind.ToString());
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("playerLevelReq", playerLevelReq.ToString());
		writer.WriteAttributeString("costGold", costGold.ToString());
		writer.WriteAttributeString("costGems", costGems.ToString());
		writer.WriteAttributeString("iconName", iconName);
		writer.WriteAttributeString("alwaysAvailable", alwaysAvailable.ToString());
		writer.WriteStartElement(ShopItemLevel.DescTagName);
		writer.WriteAttributeString("desc", description);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	public enum Kind
	{
		GREEN_POTION,
		RED_POTION,
        MUSHROOM
	}
}

[Serializable]
public class SpecialItemSheet
{
	public static string TagName = "SpecialItemSheet";
    
    private string specialItemsFileName;
    public Dictionary<string, SpecialItemDefinition> specialItemDefinitions = new Dictionary<string, SpecialItemDefinition>();

	public void Load(string fileName)
	{
		specialItemsFileName = fileName;
		specialItemDefinitions.Clear();
		UnityEngine.Object objLoaded = Resources.Load(fileName);
		TextAsset textAsset = (objLoaded as TextAsset);

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(textAsset.text);
        // Only the first SpecialItemSheet element is read. If there is none, the list indexer
        // yields null and the dictionary stays empty.
        XmlNode itemRoot = doc.GetElementsByTagName(SpecialItemSheet.TagName)[0];
        if (itemRoot != null)
		{
			foreach (XmlNode node in itemRoot.ChildNodes)
			{
				if (node.Name == SpecialItemDefinition.TagName)
				{
					SpecialItemDefinition sid = SpecialItemDefinition.CreateFrom(node);
					string name = sid.kind.ToString();
					// Entries are keyed by kind, so a second item of the same kind replaces the
					// first.
					specialItemDefinitions[name] = sid;
				}
			}
		}
    }

    // save definitions to xml
    public void SaveDefinitions()
    {
        // Writes to the path of the resource Load read, so Load must run first to set the file
        // name.
        string path = Application.dataPath + "/Resources/" + specialItemsFileName + ".xml";
        using (XmlTextWriter xmlTextWriter = new XmlTextWriter(path, null))
        {
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.IndentChar = '\t';
            xmlTextWriter.Indentation = 1;
            xmlTextWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

            xmlTextWriter.WriteStartElement(SpecialItemSheet.TagName);
            foreach (SpecialItemDefinition sid in specialItemDefinitions.Values)
            {
                sid.Save(xmlTextWriter);
            }
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.Flush();
            xmlTextWriter.Close();
        }
    }

    // Get a link into our defined specialItems
    public SpecialItemDefinition getSpecialItemDefinition(string name)
    {
        // Searches by display name rather than by the kind key, and returns the first match or
        // null.
        foreach (KeyValuePair<string, SpecialItemDefinition> pair in specialItemDefinitions)
        {
            SpecialItemDefinition itemDef = pair.Value;
            if (name == itemDef.name)
            {
                return itemDef;
            }
        }
        return null;
    }
}

[Serializable]
public class SpecialItemState
{
	public string name;
	public Boost boostDef;

	public int amount = 0;
	public int aquired = 0;
	public int sold = 0;

    public SpecialItemState()
    {
    }

    /// <summary>
    /// ToJson writes only the name and counters, so boostDef must be supplied here before the cost
    /// getters are used.
    /// </summary>
    public void Initialize(Boost boost)
    {
        name = boost.name;
        boostDef = boost;
    }

	public int GetCostGold()
	{
		return boostDef.costGold;
	}

	public int GetCostGem()
	{
		return boostDef.costGems;
	}

    public void ToJson(LitJson.JsonWriter writer)
    {
        writer.WriteObjectStart();

        writer.WritePropertyName("name");
        writer.Write(name);


        writer.WritePropertyName("amount");
        writer.Write(amount);

        writer.WritePropertyName("aquired");
        writer.Write(aquired);

        writer.WritePropertyName("sold");
        writer.Write(sold);

        writer.WriteObjectEnd();
    }
}
