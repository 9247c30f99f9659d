//---------------------------------------------------------------------------------
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data;

using LitJson;
using TabTale;

//---------------------------------------------------------------------------------
[System.Serializable]
public class HeroStatsSheet : ConfigModel<HeroStatsDef>
{
    /// <summary>
    /// Root element that Load looks for and SaveDefinitions writes.
    /// </summary>
    public static string TagName = "HeroStatsSheet";

    /// <summary>
    /// Kept by Load so SaveDefinitions writes back to the same resource path.
    /// </summary>
    private string shopFileName;

    Dictionary<string, HeroStatsDef> _heroStatsDefs;
    public Dictionary<string, HeroStatsDef> heroStatsDefs
    {
        get
        {
            // Built lazily on first access from _configs: null entries are dropped and entries are
            // grouped by GetId. The last entry for each id wins, so two defs with id "knight"
            // leave only the second. Any exception, such as a null id reaching ToDictionary,
            // leaves an empty dictionary instead.
            if (null == _heroStatsDefs)
            {
                try
                {
                    List <HeroStatsDef> list = _configs.Cast <HeroStatsDef> ().ToList ();
                    _heroStatsDefs = list.Where(def => def != null).GroupBy(def => def.GetId()).ToDictionary(group => group.Key, group => group.Last());
                } catch (Exception)
                {
                    _heroStatsDefs = new Dictionary<string, HeroStatsDef> ();
                }
            }

            return _heroStatsDefs;
        }
        set { _heroStatsDefs = value; }
    }

    //--------------------------------------------
    public void Load(string fileName)
    {
        // Going through the getter builds the dictionary from _configs first, and then empties it.
        heroStatsDefs.Clear();

        shopFileName = fileName;
        // Resources.Load takes the path without extension. If nothing text-based is found there,
        // textAsset is null and the next lines throw.
        var resource = Resources.Load(shopFileName);
        TextAsset textAsset = resource as TextAsset;
        XmlDocument doc = new XmlDocument();        
        doc.LoadXml (textAsset.text);

        // Only the first matching element is read; with none, the indexer returns null and nothing
        // loads.
        XmlNode node = doc.GetElementsByTagName (TagName) [0];
        if (null != node) 
        {
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode childNode = node.ChildNodes[i];
                if (childNode.Name == HeroStatsDef.HeroStatsTagName) 
                {
                    HeroStatsDef statsDef = HeroStatsDef.CreateFrom (childNode);
                    // A repeated hero id replaces the earlier definition.
                    heroStatsDefs [statsDef.heroID] = statsDef;
                } 
            }
        }
    }

    //--------------------------------------------
    public void SaveDefinitions()
    {
        // Writes under Application.dataPath/Resources, adding the ".xml" extension that Load
        // leaves off.
        string sheetPath = Application.dataPath + "/Resources/" + shopFileName + ".xml";

        using (XmlTextWriter writer = new XmlTextWriter(sheetPath, null))
        {
            writer.Formatting = Formatting.Indented;
            writer.IndentChar = '\t';
            writer.Indentation = 1;
            // The XML declaration is written by hand as the first node.
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

            writer.WriteStartElement(TagName);

            foreach (HeroStatsDef statsDef in heroStatsDefs.Values)
            {
                statsDef.Save (writer);
            }

            writer.WriteEndElement ();
            writer.Flush ();
            writer.Close ();
        }   
    }
}
//---------------------------------------------------------------------------------
