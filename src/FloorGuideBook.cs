/*
 * Holds one floor's guide-book entry: CreateFrom builds an instance, and Load copies the
 * className, image, health, name, damage and magicDamage attributes and the Description text from
 * an XML element. Clone copies it by a JSON round trip.
 */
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
	/// <summary>
	/// Stays -1 when the XML has no health attribute, but a present non-numeric one becomes 0,
	/// since int.TryParse writes 0 on failure.
	/// </summary>
	public int health = -1;
	
	public string GetTableName() {
		return "floorGuideBook_Config";	
	}
	
	public string GetId() {
		return className;
	}
	
	public IConfigData Clone() {
		string json = JsonMapper.ToJson(this, true);
		return JsonMapper.ToObject<FloorGuideBook>(json, true);
	}

    public static FloorGuideBook CreateFrom(XmlNode xml){
		FloorGuideBook floor = new FloorGuideBook();
		floor.Load(xml);
		return floor;
	}
	
	/// <summary>
	/// Missing attributes leave their fields as constructed, and sortOrder is not read.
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
		
		// The last child node under the last Description element supplies description.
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
