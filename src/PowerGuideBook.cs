using LitJson;
using System.Xml;
using TabTale;

public class PowerGuideBook: IConfigData {
    [JsonIgnore]
    public const string RootTagName = "Powers";
    [JsonIgnore]
    public const string TagName = "Power";
	public string className;
	public int sortOrder;
	public string image;
	public string name;
	public string description;
	public int damage;
	public int magicDamage;
	
	public string GetTableName() {
		return "powerGuideBook_Config";	
	}
	
	public string GetId() {
		return className;
	}
	
	public IConfigData Clone() {
		string json = JsonMapper.ToJson(this, true);
		PowerGuideBook returnObj = JsonMapper.ToObject<PowerGuideBook>(json, true);
		return returnObj;
	}

    public static PowerGuideBook CreateFrom(XmlNode xml){
		PowerGuideBook attChoice = new PowerGuideBook();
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
