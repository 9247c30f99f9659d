using LitJson;
using System.Xml;
using TabTale;

public class FloorGuideBook: IConfigData{
    [JsonIgnore]
    public const string RootTagName = "Floors";
    [JsonIgnore]
    public const string TagName = "Floor";
	public string image;
	public string name;
	public string description;
	public int damage;
	public int magicDamage;
	public string className;
	public int sortOrder;
	public int health = -1;
	
	public string GetTableName() {
		return "floorGuideBook_Config";	
	}
	
	public string GetId() {
		return className;
	}
	
	public IConfigData Clone() {
		string json = JsonMapper.ToJson(this, true);
		FloorGuideBook returnObj = JsonMapper.ToObject<FloorGuideBook>(json, true);
		return returnObj;
	}

    public static FloorGuideBook CreateFrom(XmlNode xml){
		FloorGuideBook attChoice = new FloorGuideBook();
		attChoice.Load(xml);
		return attChoice;
	}
	
	public void Load(XmlNode xml){
		XmlAttribute attribute = null; 
		
		attribute = xml.Attributes["className"];
		if (attribute != null){
			this.className = attribute.Value;
		}
		attribute = xml.Attributes["image"];
		if (attribute != null){
			this.image = attribute.Value;
		}
		attribute = xml.Attributes["health"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.health);
		}
		attribute = xml.Attributes["name"];
		if (attribute != null){
			this.name = attribute.Value;
		}
		attribute = xml.Attributes["damage"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.damage);
		}
		attribute = xml.Attributes["magicDamage"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.magicDamage);
		}
		
		foreach (XmlNode name in xml.ChildNodes){
			if (name.Name == "Description"){
				foreach (XmlNode internalName in name.ChildNodes){
					{
						this.description = internalName.InnerText;
					}
				}
			}
		}
		
		
	}
}
