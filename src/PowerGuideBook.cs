/*
 * Holds one power's guide-book entry: CreateFrom builds an instance, and Load copies the
 * className, image, name, damage and magicDamage attributes and the Description text from an XML
 * element. It has no health or armor fields. Clone copies it by a JSON round trip.
 */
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
		return JsonMapper.ToObject<PowerGuideBook>(json, true);
	}

    public static PowerGuideBook CreateFrom(XmlNode xml){
		PowerGuideBook power = new PowerGuideBook();
		power.Load(xml);
		return power;
	}
	
	/// <summary>
	/// Missing attributes keep their defaults, an unparsable damage or magicDamage becomes 0
	/// through int.TryParse, and sortOrder is not read.
	/// </summary>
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
		
		// The last child node of the last Description element sets description.
		foreach (XmlNode child in xml.ChildNodes){
			if (child.Name == "Description"){
				foreach (XmlNode textNode in child.ChildNodes){
					{
						this.description = textNode.InnerText;
					}
				}
			}
		}
	}
}
