/*
 * Configuration record for one hero's starting stats and the stat-shop items that raise them. Load
 * reads an id and five integer attributes from an XML element, then turns each ShopItem child into
 * a ShopItemDefinition tied to this hero. Save writes the same element shape back, so a loaded
 * definition can be saved unchanged. Clone makes a copy by round-tripping through LitJson, and
 * ToLogString gives a readable dump for logging.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Xml;
using System.Xml.Schema;
using TabTale;

public class HeroStatsDef : IConfigData
{
    /// <summary>
    /// Element name that Save writes and that HeroStatsSheet.Load matches when picking child
    /// elements.
    /// </summary>
    public static string HeroStatsTagName = "HeroStats";
    public string heroID;
    public int    startHealth;
    public int    startDmg;
    public int    startMagicDmg;
    public int    startArmor;
    public int    startMagicArmor;

    /// <summary>
    /// Keyed by the Kind member name of each item's kind, such as "HERO_HEALTH"; a later ShopItem
    /// with the same kind replaces the earlier one.
    /// </summary>
    public Dictionary<string, ShopItemDefinition> statItemDefs = new Dictionary<string, ShopItemDefinition>();

    /// <summary>
    /// Excluded from JSON, so a Clone gets a fresh empty list here.
    /// </summary>
    [JsonIgnore]
    public SortedList<int, ShopItemDefinition> sortedItemDefs = new SortedList<int, ShopItemDefinition>();    //This is used by the state properly ordered.

    /// <summary>
    /// Each scalar becomes an indented "name: value" line, followed by each item's own log text
    /// indented one tab deeper.
    /// </summary>
    public string ToLogString(string indent = "")
    {
        string str = string.Empty;
        str += indent + "heroID: " + heroID + "\n";
        str += indent + "startHealth: " + startHealth + "\n";
        str += indent + "startDmg: " + startDmg + "\n";
        str += indent + "startMagicDmg: " + startMagicDmg + "\n";
        str += indent + "startArmor: " + startArmor + "\n";
        str += indent + "startMagicArmor: " + startMagicArmor + "\n";
        str += indent + "statItemDefs:\n";
        foreach (KeyValuePair<string, ShopItemDefinition> pair in statItemDefs)
        {
            str += pair.Value.ToLogString(indent + "\t");
        }
        return str;       
    }

    //--------------------------------------------
    // #IConfigData implementations
    public string GetTableName()
    {
        return "heroStatsDef_Config";
    }

    public string GetId()
    {
        // HeroStatsSheet uses this id as the dictionary key for the definition.
        return heroID;
    }

    /// <summary>
    /// Deep copy made by serialising and parsing again; fields marked JsonIgnore come back at their
    /// initial values.
    /// </summary>
    public IConfigData Clone()
    {
        string json = JsonMapper.ToJson (this);
        return JsonMapper.ToObject<HeroStatsDef> (json);
    }
    //--------------------------------------------
    public static HeroStatsDef CreateFrom(XmlNode xml)
    {
        HeroStatsDef def = new HeroStatsDef ();
        def.Load (xml);
        return def;
    }
    //--------------------------------------------
    public void Load(XmlNode xml)
    {
        // A null node leaves every field at its current value.
        if(null == xml)
            return;
        
        XmlAttribute xmlAttribute = null;
        xmlAttribute = xml.Attributes ["id"];

        // A missing attribute leaves its field unchanged.
        if (null != xmlAttribute) 
            heroID = xmlAttribute.Value;
       
        // int.TryParse writes 0 when parsing fails, so startHealth="abc" sets startHealth to 0
        // rather than keeping the old value.
        xmlAttribute = xml.Attributes ["startHealth"];
        if (null != xmlAttribute) 
            int.TryParse (xmlAttribute.Value, out startHealth);

        xmlAttribute = xml.Attributes ["startDmg"];
        if (null != xmlAttribute) 
            int.TryParse (xmlAttribute.Value, out startDmg);

        xmlAttribute = xml.Attributes ["startMagicDmg"];
        if (null != xmlAttribute) 
            int.TryParse (xmlAttribute.Value, out startMagicDmg);

        xmlAttribute = xml.Attributes ["startArmor"];
        if (null != xmlAttribute) 
            int.TryParse (xmlAttribute.Value, out startArmor);

        xmlAttribute = xml.Attributes ["startMagicArmor"];
        if (null != xmlAttribute) 
            int.TryParse (xmlAttribute.Value, out startMagicArmor);


        //Now parse the shop items:
        for (int i = 0; i < xml.ChildNodes.Count; i++)
        {
            XmlNode node = xml.ChildNodes[i];
            
            // Only children named ShopItem are read; comments, text and other elements are
            // skipped.
            if (node.Name == "ShopItem")
            {
                ShopItemDefinition statItem = ShopItemDefinition.CreateFrom(node, ShopItemSheetUtil.ShopType.STATS_SHOP);
                // The id attribute is read first so each item gets this hero's id; without one,
                // items get whatever heroID already held.
                statItem.heroID = this.heroID;
                // The item's kind is cast to this class's Kind, so a value of 2 gives the key
                // "HERO_MAGIC_DMG"; a value outside the enum gives its number as text.
                string kindStr = ((Kind)statItem.kind).ToString();
                statItemDefs [kindStr] = statItem;
            }
        }
    }
    //--------------------------------------------
    public void Save(XmlWriter writer)
    {
        writer.WriteStartElement(HeroStatsTagName);
        // heroID must be set, since ToString is called on it.
        writer.WriteAttributeString ("id", heroID.ToString());
        writer.WriteAttributeString ("startHealth", startHealth.ToString());
        writer.WriteAttributeString ("startDmg", startDmg.ToString());
        writer.WriteAttributeString ("startMagicDmg", startMagicDmg.ToString());
        writer.WriteAttributeString ("startArmor", startArmor.ToString());
        writer.WriteAttributeString ("startMagicArmor", startMagicArmor.ToString());

        // Items are written in the dictionary's enumeration order.
        foreach (ShopItemDefinition item in statItemDefs.Values) 
        {
            item.Save (writer);
        }
        
        writer.WriteEndElement();
    }
    //--------------------------------------------

    public enum Kind
    {
        /// <summary>
        /// Member order gives the values 0 to 4 that item kinds are cast from in Load; the member
        /// names become the statItemDefs keys.
        /// </summary>
        HERO_HEALTH,
        HERO_DMG,
        HERO_MAGIC_DMG,
        HERO_ARMOR,
        HERO_MAGIC_ARMOR,
    }
}
