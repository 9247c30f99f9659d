/*
 * Keeps six lookup tables of map definitions (towers, islands, barons, dragons, structures and
 * heroes). Load empties all six, parses the MapSheet text asset, and sends each child of the first
 * Map element to the matching CreateFrom by its tag. SaveDefinitions writes them back under a
 * single Map element. GetTableName, GetId and Clone serve the config data interface, and two
 * helpers find the strongest agent in a wave set and the dragon born on an island.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Map definitions loaded from and saved to the MapSheet resource.
/// </summary>
public class MapSheet : TabTale.IConfigData
{
    /// <summary>
    /// Excluded from JSON serialization; used as the root element name by both Load and
    /// SaveDefinitions.
    /// </summary>
    [LitJson.JsonIgnore]
    public const string TagName = "Map";

	public Dictionary<string, TowerDefinition> mapDefinitions = new Dictionary<string, TowerDefinition>();
    public Dictionary<string, IslandDefinition> islandDefinitions = new Dictionary<string, IslandDefinition>();

    public Dictionary<string, BaronDef> baronDefs = new Dictionary<string, BaronDef>();
    public Dictionary<string, DragonDef> dragonDefs = new Dictionary<string, DragonDef>();
    public Dictionary<string, StructureDef> structureDefs = new Dictionary<string, StructureDef>();
    public Dictionary<string, HeroDef> heroDefs = new Dictionary<string, HeroDef>();

    public void Load()
    {
        mapDefinitions.Clear();
        islandDefinitions.Clear();
        baronDefs.Clear();
        dragonDefs.Clear();
        structureDefs.Clear();
        heroDefs.Clear();

        // Requires a text asset named MapSheet under Resources; otherwise mapAsset is null and
        // reading its text throws.
        UnityEngine.Object mapData = Resources.Load("MapSheet");
        TextAsset mapAsset = mapData as TextAsset;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(mapAsset.text);

        // Only the first Map element is read; when there is none the indexer yields null and all
        // tables stay empty.
        XmlNode root = doc.GetElementsByTagName(TagName)[0];
        if (root != null)
        {
            foreach (XmlNode node in root.ChildNodes)
            {
                // Children with any other tag are skipped.
                if (node.Name == "Tower")
                {
                    TowerDefinition mapDef = TowerDefinition.CreateFrom(node);

                    // Assigning through the indexer means a later entry with the same key replaces
                    // an earlier one.
                    mapDefinitions[mapDef.name] = mapDef;
                }
                else if (node.Name == "IslandDefinition")
                {
                    IslandDefinition islandDef = IslandDefinition.CreateFrom(node);

                    islandDefinitions[islandDef.name] = islandDef;
                }
                else if (node.Name == "Baron")
                {
                    BaronDef baronDef = BaronDef.CreateFrom(node);

                    // Barons are keyed by their ID as a string, heroes by prefab name, all other
                    // kinds by name.
                    baronDefs[baronDef.baronID.ToString()] = baronDef;
                }
                else if (node.Name == "Dragon")
                {
                    DragonDef dragonDef = DragonDef.CreateFrom(node);

                    dragonDefs[dragonDef.name] = dragonDef;
                }
                else if (node.Name == "Structure")
                {
                    StructureDef structure = StructureDef.CreateFrom(node);

                    structureDefs[structure.name] = structure;
                }
                else if(node.Name == HeroDef.TagName)
                {
                    HeroDef heroDef = HeroDef.CreateFrom(node);

                    heroDefs[heroDef.prefabName] = heroDef;
                }
            }
        }
    }

    public void SaveDefinitions()
    {
        // Writes to the Resources file that Load reads, resolved against Application.dataPath.
        string path = Application.dataPath + "/Resources/MapSheet.xml";

        using (XmlTextWriter xmlWriter = new XmlTextWriter(path, null))
        {
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.IndentChar = '\t';
            xmlWriter.Indentation = 1;

            xmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            xmlWriter.WriteStartElement(TagName);

            // Output is grouped by type in this fixed order, so any interleaving of elements in
            // the loaded file is not kept.
            foreach (TowerDefinition def in mapDefinitions.Values)
            {
                def.Save(xmlWriter);
            }

            foreach (IslandDefinition def in islandDefinitions.Values)
            {
                def.Save(xmlWriter);
            }

            foreach (BaronDef def in baronDefs.Values)
            {
                def.Save(xmlWriter);
            }

            foreach (DragonDef def in dragonDefs.Values)
            {
                def.Save(xmlWriter);
            }

            foreach (StructureDef def in structureDefs.Values)
            {
                def.Save(xmlWriter);
            }

            foreach (HeroDef def in heroDefs.Values)
            {
                def.Save(xmlWriter);
            }

            xmlWriter.WriteEndElement();

            xmlWriter.Flush();
            xmlWriter.Close();
        }
    }   

    public string GetTableName()
    {
        return "mapSheet_Config";
    }

    public string GetId()
    {
        return "mapSheet";
    }

    /// <summary>
    /// Returns this same instance, so changes made through the result affect the shared sheet.
    /// </summary>
    public TabTale.IConfigData Clone()
    {
        Debug.LogWarning("Tried to clone MapSheet, got a reference instead");

        return this;
    }
    
    /// <summary>
    /// Scans every spawn of every group of every wave for the highest AgentSheet ordering, starting
    /// from 0, and looks that order up in Sheets.agentOrder. Spawns with orderings 2 and 5 give
    /// agentOrder[5]; an empty wave set uses 0.
    /// </summary>
    public static AgentSheet getStrongestOpponent(WaveSet waveSet)
    {        
        int order = 0;

        foreach (Wave wave in waveSet.waves)
        {
            foreach (WaveGroup group in wave.groups)
            {
                foreach (SpawnDef spawnDef in group.spawns)
                {
                    AgentSheet sheet = Sheets.agentSheets[spawnDef.name];

                    if (sheet.ordering > order)
                    {
                        order = sheet.ordering;
                    }
                }
            }
        }

        return Sheets.agentOrder[order];
    }

    /// <summary>
    /// Linear scan returning the first dragon whose birthIslandName matches, or null. When several
    /// match, which one is returned depends on dictionary enumeration order.
    /// </summary>
    public DragonDef getDragon(string islandName)
    {
        foreach (KeyValuePair <string, DragonDef> entry in dragonDefs) 
        {
            DragonDef drg = entry.Value;
            if (drg != null && drg.birthIslandName == islandName)
            {
                return drg;
            }
        }
        
        return null;
    }
}
