/*
 * Holds shop item definitions and their per-level data, read from and written back to XML.
 * ShopItemDefinition.Load reads kind and name, then passes each ShopItemLevel child to
 * ShopItemLevel.CreateFrom. That call builds StructureRequired, DragonRequired and ShopItemStat
 * objects from the level's own children. Save walks the same tree, and each class writes its own
 * element through the shared XmlWriter. The base definition throws for table name, id and clone,
 * so the floor and power subclasses supply those.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using TabTale;
using System;

[Serializable]
public class ShopItemDefinition : IConfigData
{
	/// <summary>
	/// Sets the size of the levels array, so at most ten consecutive levels can be stored by Load.
	/// </summary>
	[LitJson.JsonIgnore]
	public const int MAX_LEVEL = 10;
	public int sortOrder;

	public int kind;
	public string name = string.Empty;
	public string heroID = string.Empty;

	/// <summary>
	/// kindToString and stringToKind both take this value, so kind is only meaningful together with
	/// shopType.
	/// </summary>
	public ShopItemSheetUtil.ShopType shopType;

	// Shop Defs
	public int numLevels;
	public ShopItemLevel[] levels = new ShopItemLevel[MAX_LEVEL];

	[LitJson.JsonIgnore]
	public static string TagName = "ShopItem";

	public string ToLogString(string indent = "")
	{
		string result = string.Empty;
		result += indent + "name: " + name + "\n";
		result += indent + "kind: " + ShopItemSheetUtil.stringToKind(kind.ToString(), shopType).ToString() + "\n";
		result += indent + "shopType: " + shopType.ToString() + "\n";
        result += indent + "heroID: " + heroID + "\n";


        result += indent + "numLevels: " + numLevels.ToString() + "\n";

		return result;
	}

	/// <summary>
	/// Always builds the base class, whose GetTableName, GetId and Clone throw
	/// NotSupportedException.
	/// </summary>
	public static ShopItemDefinition CreateFrom(XmlNode xml, ShopItemSheetUtil.ShopType shopType)
	{
		ShopItemDefinition sid = new ShopItemDefinition();
		sid.Load(xml, shopType);
		return sid;
	}

    public virtual string GetTableName()
	{
		throw new NotSupportedException();
	}

	public virtual string GetId()
	{
		throw new NotSupportedException();
	}

	public virtual IConfigData Clone()
	{
		throw new NotSupportedException();
	}

	public void Load(XmlNode xml, ShopItemSheetUtil.ShopType shopType)
	{
		// shopType is stored even when xml is null, so a null node yields an empty definition for
		// the given shop.
		this.shopType = shopType;
		if (xml == null)
			return;

		XmlAttribute attr = null;

		// A missing kind or name is only logged, and the field keeps its previous value.
		attr = xml.Attributes["kind"]; if (attr != null)
			kind = ShopItemSheetUtil.stringToKind(attr.Value, shopType);
		else
			Debug.Log("kind not found!");

		attr = xml.Attributes["name"]; if (attr != null)
			name = attr.Value;
		else
			Debug.Log("name not found!");

		// Levels must appear in order with level attributes 1, 2, 3 and so on, and each is stored
		// at index level - 1. For levels 1, 2, 4 the third fails the check: an error is logged,
		// loading stops and numLevels stays 2. Other child elements are skipped, and slots past
		// numLevels are not cleared.
		numLevels = 0;
		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == ShopItemLevel.TagName)
			{
				ShopItemLevel newLevel = ShopItemLevel.CreateFrom(node);
				if (newLevel.level == (numLevels + 1))
				{
					levels[numLevels] = newLevel;
					++numLevels;
				}
				else
				{
					Debug.LogError("Level mismatch!");
					break;
				}
			}
		}
	}
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("kind", ShopItemSheetUtil.kindToString(kind, shopType));
		writer.WriteAttributeString("name", name);
		// Writes every non-null slot of levels, not only the first numLevels. heroID, sortOrder
		// and numLevels are not written.
		foreach (ShopItemLevel sil in levels)
		{
			if (sil != null)
				sil.Save(writer);
		}
		writer.WriteEndElement();
	}
}

[Serializable]
public class StructureRequired
{
	public string structureName;
	public int amount;

	public static string StructReqTagName = "StructureRequired";
	public static StructureRequired CreateFrom(XmlNode xml)
	{
		StructureRequired sr = new StructureRequired();
		sr.Load(xml);
		return sr;
	}
	public void Load(XmlNode xml)
	{
		if (xml == null)
			return;

		XmlAttribute attr = null;

		attr = xml.Attributes["structureName"]; if (attr != null)
			structureName = attr.Value;

		// If amount doesn't parse, TryParse sets it to 0.
		attr = xml.Attributes["amount"]; if (attr != null)
			Int32.TryParse(attr.Value, out amount);
	}
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(StructReqTagName);
		writer.WriteAttributeString("structureName", structureName);
		writer.WriteAttributeString("amount", amount.ToString());
		writer.WriteEndElement();

	}
}

[Serializable]
public class DragonRequired
{
	public string dragonName;
	public int amount;

	public static string DragonReqTagName = "DragonRequired";
	public static DragonRequired CreateFrom(XmlNode xml)
	{
		DragonRequired dragonRequired = new DragonRequired();
		dragonRequired.Load(xml);
		return dragonRequired;
	}
	public void Load(XmlNode xml)
	{
		if (xml == null)
			return;

		XmlAttribute attr = null;

		// Only dragonName is read and written, so amount stays at its default of 0 unless set in
		// code.
		attr = xml.Attributes["dragonName"]; if (attr != null)
			dragonName = attr.Value;
	}
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(DragonReqTagName);
		writer.WriteAttributeString("dragonName", dragonName);
		writer.WriteEndElement();

	}
}


[Serializable]
public class ShopItemStat
{
	public string name;
	/// <summary>
	/// Both name and value are kept as raw strings, with no parsing here.
	/// </summary>
	public string value;

	public static string TagName = "Stat";
	public static ShopItemStat CreateFrom(XmlNode xml)
	{
		ShopItemStat shopItemStat = new ShopItemStat();
		shopItemStat.Load(xml);
		return shopItemStat;
	}
	public void Load(XmlNode xml)
	{
		if (xml == null)
			return;

		XmlAttribute attr = null;

		attr = xml.Attributes["name"]; if (attr != null)
			name = attr.Value;

		attr = xml.Attributes["value"]; if (attr != null)
			value = attr.Value;

	}
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("value", value);
		writer.WriteEndElement();
	}
}

[Serializable]
public class ShopItemLevel
{
	public static string TagName = "ShopItemLevel";
	public static string DescTagName = "Description";
	public static string HintTagName = "Hint";
	public static string StatsTagName = "Stats";

	public int value;
	public int level;
	public int playerLevelReq;
	public int costGold;
	public int costGems;
	public int costOre;

	/// <summary>
	/// Measured in seconds. ShopItemState.Update compares elapsed seconds against the next level's
	/// value.
	/// </summary>
	public float upgradeTime;
	public int rushCost;

	public string iconName;
	public string description;
	public string hint;

	public DragonRequired dragonRequired;

	public List<StructureRequired> structuresRequired = new List<StructureRequired>();

	public List<ShopItemStat> stats = new List<ShopItemStat>();

	public static ShopItemLevel CreateFrom(XmlNode xml)
	{
		ShopItemLevel shopItemLevel = new ShopItemLevel();
		shopItemLevel.Load(xml);
		return shopItemLevel;
	}

    public void Load(XmlNode xml)
	{
		if (xml == null)
			return;

		XmlAttribute attr = null;

		// Each numeric attribute uses TryParse. A missing attribute leaves the field unchanged,
		// and an unparsable one sets it to 0.
		attr = xml.Attributes["value"]; if (attr != null)
			Int32.TryParse(attr.Value, out this.value);

		attr = xml.Attributes["level"]; if (attr != null)
			Int32.TryParse(attr.Value, out level);

		attr = xml.Attributes["playerLevelReq"]; if (attr != null)
			Int32.TryParse(attr.Value, out playerLevelReq);

		attr = xml.Attributes["costGold"]; if (attr != null)
			Int32.TryParse(attr.Value, out costGold);

		attr = xml.Attributes["costGems"]; if (attr != null)
			Int32.TryParse(attr.Value, out costGems);

		attr = xml.Attributes["costOre"]; if (attr != null)
			Int32.TryParse(attr.Value, out costOre);

		attr = xml.Attributes["upgradeTime"]; if (attr != null)
			float.TryParse(attr.Value, out upgradeTime);

		attr = xml.Attributes["rushCost"]; if (attr != null)
			Int32.TryParse(attr.Value, out rushCost);

		attr = xml.Attributes["iconName"]; if (attr != null)
			iconName = attr.Value;

		// The child collections are reset first, so reloading the same object doesn't duplicate
		// entries. description and hint are not reset and keep their old text if their elements
		// are missing.
		dragonRequired = null;
		structuresRequired.Clear();
		stats.Clear();

		if (xml.ChildNodes.Count > 0)
		{
            foreach (XmlNode node in xml.ChildNodes)
            {
                // Children are matched by element name in any order. Several StructureRequired and
                // Stat elements accumulate, while a later Description, DragonRequired or Hint
                // replaces an earlier one.
                if (node.Name == DescTagName)
                {
                    attr = node.Attributes["desc"]; if (attr != null)
                        description = attr.Value;
                }
                else if (node.Name == StructureRequired.StructReqTagName)
                {
                    StructureRequired newStructReq = StructureRequired.CreateFrom(node);
                    structuresRequired.Add(newStructReq);
                }
                else if (node.Name == DragonRequired.DragonReqTagName)
                {
                    dragonRequired = DragonRequired.CreateFrom(node);
                }

                else if (node.Name == HintTagName)
                {
                    attr = node.Attributes["hint"]; if (attr != null)
                        hint = attr.Value;
                }
                else if (node.Name == ShopItemStat.TagName)
                {
                    ShopItemStat stat = ShopItemStat.CreateFrom(node);
                    stats.Add(stat);
                }
            }
		}
	}
	/// <summary>
	/// Children are written as Description, structures, dragon, Hint, then stats, which Load
	/// accepts because it matches by name. Description and Hint are always written, but the dragon
	/// element only when one is set.
	/// </summary>
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("value", value.ToString());
		writer.WriteAttributeString("level", level.ToString());
		writer.WriteAttributeString("playerLevelReq", level.ToString()); // level is used as the playerLevelReq
		writer.WriteAttributeString("costGold", costGold.ToString());
		writer.WriteAttributeString("costGems", costGems.ToString());
		writer.WriteAttributeString("costOre", costOre.ToString());
		writer.WriteAttributeString("upgradeTime", upgradeTime.ToString());
		writer.WriteAttributeString("rushCost", rushCost.ToString());
		writer.WriteAttributeString("iconName", iconName);

		// Description
		writer.WriteStartElement(DescTagName);
		writer.WriteAttributeString("desc", description);
        writer.WriteEndElement();

        foreach (StructureRequired sr in structuresRequired)
        {
            sr.Save(writer);
        }

        if (dragonRequired != null)
            dragonRequired.Save(writer);

        // Hint
        writer.WriteStartElement(HintTagName);
		writer.WriteAttributeString("hint", hint);
		writer.WriteEndElement();

		// Stats
		foreach (ShopItemStat sis in this.stats)
		{
			sis.Save(writer);
		}
		writer.WriteEndElement();
	}
}
