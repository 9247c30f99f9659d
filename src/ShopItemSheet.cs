/*
 * Holds the item definitions for one shop type, loads them from an XML text asset under Resources,
 * and writes them back as indented XML. The definitions are exposed as a dictionary built lazily
 * from the inherited _configs list. Assigning the dictionary rebuilds _configs, so the two views
 * stay in step only through this property. Load has to run before SaveDefinitions, because it sets
 * the file name the save path uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using TabTale;
using System.Linq;

[System.Serializable]
public class ShopItemSheet<T> : ConfigModel<T> where T : ShopItemDefinition, IConfigData, new()
{
    [LitJson.JsonIgnore]
    public static string TagName = "ShopItemSheet";
    Dictionary<string, ShopItemDefinition> _shopItemDefinitions = null;
    public Dictionary<string, ShopItemDefinition> shopItemDefinitions
    {
        get{
            if (_shopItemDefinitions != null) return _shopItemDefinitions;
            try
            {
                List<ShopItemDefinition> list = _configs.Cast<ShopItemDefinition>().ToList();            
                // Null entries are dropped, and entries with the same GetId() collapse to the last
                // one in _configs order.
                _shopItemDefinitions = list.Where(def => def != null).GroupBy(def => def.GetId()).ToDictionary(group => group.Key, group => group.Last());
            }catch(System.Exception){//using try catch as backup to make sure that if only one config is null there is no exception thrown
                _shopItemDefinitions = new Dictionary<string, ShopItemDefinition>();
            }
            return _shopItemDefinitions;
        }
        set{
            _shopItemDefinitions = value;
            List<T> sorted = new List<T>();
            foreach(ShopItemDefinition sid in value.Values)
                sorted.Add((T)sid);
            // _configs is rebuilt from the dictionary values in enumeration order, and each value
            // must be a T or the cast throws.
            _configs = sorted;
        }

    }

	
    string shopFileName;
    ShopItemSheetUtil.ShopType shopType;

    public void Load (string fileName, ShopItemSheetUtil.ShopType shopType)
	{
        this.shopType = shopType; 
        // Reading the property here builds the dictionary first, so clearing it discards whatever
        // was cached from _configs.
        shopItemDefinitions.Clear ();
		shopFileName = fileName;
	
		Object shopFile = Resources.Load (shopFileName);
		TextAsset textAsset = shopFile as TextAsset;
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		
		xml.LoadXml(textAsset.text);		
		// If there is no ShopItemSheet element, the indexer returns null and nothing is loaded.
		XmlNode node = xml.GetElementsByTagName (TagName) [0];
		if (node != null) {
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == ShopItemDefinition.TagName) {
					ShopItemDefinition def = ShopItemDefinition.CreateFrom (child, shopType);
					string kindStr = ShopItemSheetUtil.kindToString (def.kind, shopType);
					// Entries are keyed by the kind string, so a later element with the same kind
					// replaces an earlier one.
					shopItemDefinitions [kindStr] = def;
				}
			}
		}
	}
	
	public void SaveDefinitions () 
	{
		string path;
		// The save path is the loaded resource name under the project's Resources folder, with
		// ".xml" added.
		path = Application.dataPath + "/Resources/"+shopFileName+".xml";
		using (XmlTextWriter writer = new XmlTextWriter(path, null)) {

			writer.Formatting = Formatting.Indented;
			writer.IndentChar = '\t';
			writer.Indentation = 1;
			writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
			writer.WriteStartElement(TagName);

            foreach (ShopItemDefinition def in shopItemDefinitions.Values) 
			{			
				def.Save(writer);
			}

			writer.WriteEndElement();
			writer.Flush();
			writer.Close();	
		}
	}
}
