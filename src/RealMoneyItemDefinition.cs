/*
 * Describes a real-money shop item and its list of awards, loaded from and saved to XML. The kind
 * string is converted using the shop type passed to Load, and each award child element is parsed
 * through RealMoneyAward. The base class throws NotSupportedException for the config-data members.
 * One subclass per shop type fixes the shop type, returns id as its key, names its config table
 * and clones itself through a LitJson round trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LitJson;

using TabTale;
using UnityEngine;

[System.Serializable]
public class RealMoneyItemDefinition : IConfigData
{
		

    public static string TagName = "RealMoneyItem";
    public static string DescTagName = "Description";
    public static string ItemIDTagName = "ItemID";
    public static string AwardTagName = RealMoneyAward.TagName;

    public string name = string.Empty;
    public string price = string.Empty;
    public string iconName;
    public int kind;
    public string description;
    public List<RealMoneyAward> Award = new List<RealMoneyAward>();
    public string id;
    public RealMoneyItemSheetUtil.RealMoneyType realShopType;

    public static RealMoneyItemDefinition CreateFrom(XmlNode xml, RealMoneyItemSheetUtil.RealMoneyType realShopType)
    {
        RealMoneyItemDefinition item = new RealMoneyItemDefinition();
        item.Load(xml ,realShopType);
        return item;
    }

    public void Load(XmlNode xml, RealMoneyItemSheetUtil.RealMoneyType realShopType)
    {
        // The shop type is stored even when xml is null, and it replaces the one a subclass
        // constructor set.
        this.realShopType = realShopType;
        if (xml == null)
            return;

        XmlAttribute attribute = null;
        attribute = xml.Attributes["kind"];
        // A missing kind or name is only logged; the field keeps its default.
        if (attribute != null)
        {
            kind = RealMoneyItemSheetUtil.stringToKind(attribute.Value,realShopType);
        }
        else
        {
            Debug.Log("kind not found!");
        }
        attribute = xml.Attributes["name"];
        if (attribute != null)
        {
            name = attribute.Value;
        }
        else
        {
            Debug.Log("name not found!");
        }
        
		attribute = xml.Attributes["iconName"];
		if (attribute != null) 
		{
			iconName = attribute.Value;
		}
		
        // Children are matched by element name and unknown elements are ignored; with several
        // Description or ItemID elements the last value wins.
        if (xml.ChildNodes.Count > 0)
        {
            foreach (XmlNode node in xml.ChildNodes)
            {
                if (node.Name == DescTagName)
                {
                    attribute = node.Attributes["desc"];
                    if (attribute != null)
                    {
                        description = attribute.Value;
                    }
                }
                else if (node.Name == ItemIDTagName)
                {
                    attribute = node.Attributes["id"];
                    if (attribute != null)
                    {
                        id = attribute.Value;
                    }
                }
                else if (node.Name == AwardTagName)
                {
                    RealMoneyAward award = RealMoneyAward.CreateFrom(node, realShopType);
                    // Awards are appended, so loading the same object twice doubles the list.
                    Award.Add(award);
                }
            }
        }
    }

    public void Save(XmlWriter writer)
    {
        // The Description and ItemID child elements are always written.
        writer.WriteStartElement(TagName);
		
        writer.WriteAttributeString("kind", RealMoneyItemSheetUtil.kindToString(kind, realShopType));
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("iconName", iconName);
        writer.WriteStartElement(DescTagName);
        writer.WriteAttributeString("desc", description);
        writer.WriteEndElement();
        writer.WriteStartElement(ItemIDTagName);
        writer.WriteAttributeString("id", id);
        writer.WriteEndElement();

        foreach (RealMoneyAward award in Award)
        {
            award.Save(writer);
        }
        writer.WriteEndElement();
    }

	/// <summary>
	/// Only the shop-type subclasses implement these three members; calling them on the base type
	/// throws NotSupportedException.
	/// </summary>
	public virtual string GetTableName ()
	{
		throw new System.NotSupportedException ();
	}
	
	public virtual string GetId ()
	{
		throw new System.NotSupportedException ();
	}
	
	public virtual IConfigData Clone()
	{
		throw new System.NotSupportedException ();
	}
}

/// <summary>
/// Coins shop entries, stored in the coins config table and keyed by their id.
/// </summary>
public class CoinsRealMoneyItemDefinition : RealMoneyItemDefinition
{
	public CoinsRealMoneyItemDefinition()
	{
		realShopType = RealMoneyItemSheetUtil.RealMoneyType.COINS;
	}
	
	public override string GetId ()
	{
		return id;
	}
	
	public override string GetTableName ()
	{
		return "coinsRealMoneyItemDefinition_config";
	}
	
	public override IConfigData Clone ()
	{
		// Builds a separate object of the same subclass by writing this one to JSON and reading it
		// back.
		string objAsJson = JsonMapper.ToJson (this);
		return JsonMapper.ToObject<CoinsRealMoneyItemDefinition>(objAsJson);	
	}
}

/// <summary>
/// Same as the coins variant, for the gems shop type and table.
/// </summary>
public class GemsRealMoneyItemDefinition : RealMoneyItemDefinition
{
	public GemsRealMoneyItemDefinition()
	{
		realShopType = RealMoneyItemSheetUtil.RealMoneyType.GEMS;
	}
	
	public override string GetId ()
	{
		return id;
	}
	
	public override string GetTableName ()
	{
		return "gemsRealMoneyItemDefinition_config";
	}
	
	public override IConfigData Clone ()
	{
		string objAsJson = JsonMapper.ToJson (this);
		return JsonMapper.ToObject<GemsRealMoneyItemDefinition>(objAsJson);	
	}
}

/// <summary>
/// Booster variant with its own shop type and table.
/// </summary>
public class BoosterRealMoneyItemDefinition : RealMoneyItemDefinition
{
	public BoosterRealMoneyItemDefinition()
	{
		realShopType = RealMoneyItemSheetUtil.RealMoneyType.BOOSTER;
	}
	
	public override string GetId ()
	{
		return id;
	}
	
	public override string GetTableName ()
	{
		return "boosterRealMoneyItemDefinition_config";
	}
	
	public override IConfigData Clone ()
	{
		string objAsJson = JsonMapper.ToJson (this);
		return JsonMapper.ToObject<BoosterRealMoneyItemDefinition>(objAsJson);	
	}
}

/// <summary>
/// Hero variant with its own shop type and table.
/// </summary>
public class HeroRealMoneyItemDefinition : RealMoneyItemDefinition
{
	public HeroRealMoneyItemDefinition()
	{
		realShopType = RealMoneyItemSheetUtil.RealMoneyType.HERO;
	}
	
	public override string GetId ()
	{
		return id;
	}
	
	public override string GetTableName ()
	{
		return "heroRealMoneyItemDefinition_config";
	}
	
	public override IConfigData Clone ()
	{
		string objAsJson = JsonMapper.ToJson (this);
		return JsonMapper.ToObject<HeroRealMoneyItemDefinition>(objAsJson);	
	}
}
