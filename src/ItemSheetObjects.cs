/*
 * Loads real-money shop item definitions from an XML resource into a dictionary keyed by id, and
 * can write them back out. RealMoneyItemSheetUtil turns integer kinds into names and back; its two
 * enums share the same numbers, which lets award kinds be compared against RealMoneyType values.
 * Load sets both the file name and the shop type, so it must run before SaveDefinitions, and both
 * methods work on the same lazily built dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TabTale;
using TabTale.Publishing;
using GameAnalyticsSDK;

public class RealMoneyItemSheetUtil
{
    public enum Kind
	{
		COINS = 0,
		GEMS = 1,
        BOOSTER = 2,
        HERO = 3,
        START_ORE = 4,
        TOWER_HP_INCREASE = 5,
        COIN_INCREASE = 6,
	};

    public enum RealMoneyType
    {
        COINS = 0,
        GEMS = 1,
        BOOSTER = 2,
        HERO = 3,
        START_ORE = 4,
        TOWER_HP_INCREASE = 5,
        COIN_INCREASE = 6,
    }

    /// <summary>
    /// Each listed shop type takes the same route: the integer is cast to Kind and named, so 3
    /// gives "HERO". An integer outside Kind's values prints as its digits, and a shop type outside
    /// the enum gets the error string.
    /// </summary>
    public static string kindToString(int kindInt, RealMoneyType realShopType)
    {
        switch (realShopType)
        {
            case RealMoneyType.COINS:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.GEMS:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.BOOSTER:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.HERO:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.START_ORE:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.TOWER_HP_INCREASE:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            case RealMoneyType.COIN_INCREASE:
                return ((RealMoneyItemSheetUtil.Kind)kindInt).ToString();
            default:
                return "ERROR: wrong shop type";
        }
    }
    
    /// <summary>
    /// Parses the name against Kind for each listed shop type, so "GEMS" gives 1. Enum.Parse throws
    /// on a null or unknown name, and -1 is returned only for a shop type outside the enum.
    /// </summary>
    public static int stringToKind(string kindName, RealMoneyType realShopType)
    {
        switch (realShopType)
        {
            case RealMoneyType.COINS:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.GEMS:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.BOOSTER:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.HERO:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.START_ORE:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.TOWER_HP_INCREASE:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            case RealMoneyType.COIN_INCREASE:
                return (int)System.Enum.Parse(typeof(RealMoneyItemSheetUtil.Kind), kindName);
            default:
                return -1;
        }
    }
}

#region placements
[Serializable]
public class RealMoneyItemSheet<T> : ConfigModel<T> where T : RealMoneyItemDefinition, IConfigData, new()
{
    /// <summary>
    /// Root element name, used both when Load finds the list and when SaveDefinitions writes it.
    /// </summary>
    public static string TagName = "RealMoneyItemSheet";
    Dictionary<string, RealMoneyItemDefinition> _realMoneyItemDefinitions;
    /// <summary>
    /// Built once, on first read, from _configs: nulls are dropped and entries sharing an id
    /// collapse to the last one, so ids A, B, A keep the second A. If the cast or grouping throws,
    /// the exception is logged and an empty dictionary is cached. The setter replaces the cache,
    /// and setting null makes the next read rebuild it.
    /// </summary>
    public Dictionary<string, RealMoneyItemDefinition> realMoneyItemDefinitions
    {
        get
        {
            if (_realMoneyItemDefinitions != null)
                return _realMoneyItemDefinitions;
            try
            {
                List<RealMoneyItemDefinition> defs = _configs.Cast<RealMoneyItemDefinition>().ToList();
                _realMoneyItemDefinitions = defs.Where(def => def != null).GroupBy(def => def.GetId()).ToDictionary(group => group.Key, group => group.Last());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _realMoneyItemDefinitions = new Dictionary<string, RealMoneyItemDefinition>();
            }
            return _realMoneyItemDefinitions;
        }
        set { _realMoneyItemDefinitions = value; }
    }
    private string shopFileName;

    RealMoneyItemSheetUtil.RealMoneyType realShopType;

    /// <summary>
    /// Clearing through the property first forces the lazy build and then empties it, so only the
    /// XML's entries remain. The resource must load as a TextAsset. Only the first
    /// RealMoneyItemSheet element is read, a document without one leaves the dictionary empty,
    /// children with another name are skipped, and a repeated id overwrites the earlier entry.
    /// </summary>
    public void Load(string fileName, RealMoneyItemSheetUtil.RealMoneyType realShopType)
    {
        this.realShopType = realShopType;
        realMoneyItemDefinitions.Clear();
        shopFileName = fileName;
        UnityEngine.Object file = Resources.Load(shopFileName);
        TextAsset textFile = file as TextAsset;
        XmlDocument XmlDoc = new XmlDocument();
        XmlDoc.LoadXml(textFile.text);
        XmlNode typesElem = XmlDoc.GetElementsByTagName(TagName)[0];

        if (typesElem != null)
        {
            foreach (XmlNode xn in typesElem.ChildNodes)
            {
                if (xn.Name == RealMoneyItemDefinition.TagName)
                {
                    RealMoneyItemDefinition newData = RealMoneyItemDefinition.CreateFrom(xn, realShopType);
                    realMoneyItemDefinitions[newData.id] = newData;
                }
            }
        }
    }

    /// <summary>
    /// Writes to Resources/&lt;shopFileName&gt;.xml under Application.dataPath, so it relies on
    /// Load having set shopFileName. The output is tab-indented, with one root element holding
    /// whatever each definition's Save writes, in the dictionary's enumeration order.
    /// </summary>
    public void SaveDefinitions()
    {
        string path = Application.dataPath + "/Resources/" + shopFileName + ".xml";
        using (XmlTextWriter writer = new XmlTextWriter(path, null))
        {
            writer.Formatting = Formatting.Indented;
            writer.IndentChar = '\t';
            writer.Indentation = 1;
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            writer.WriteStartElement(TagName);

            foreach (var def in realMoneyItemDefinitions.Values)
            {
                def.Save(writer);
            }

            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }
    }
}
#endregion
