/*
 * Holds one enemy's guide-book entry, filled from an XML element: CreateFrom makes an empty
 * instance and runs Load, which copies attributes into the public fields and takes the text of a
 * Description child. GetId keys the entry by className, and Clone copies it through a JSON round
 * trip.
 */
using LitJson;
using System.Xml;
using TabTale;

public class EnemyGuideBook : IConfigData {
	[JsonIgnore]
	public const string RootTagName = "Enemies";
	[JsonIgnore]
	public const string TagName = "Enemy";
    public string className;
	public int sortOrder;
	public int health;
	public int damage;
	public int magicDamage;
	public string image;
	public string name;
	public string description;
	public int magicArmor;
	public int physicalArmor;
    public EnemyGuideBook() { }
	public static EnemyGuideBook CreateFrom(XmlNode xml){
		EnemyGuideBook enemy = new EnemyGuideBook();
		enemy.Load(xml);
		return enemy;
	}
	
	public string GetTableName() {
		return "enemyGuideBook_Config";	
	}
	
	public string GetId() {
		return className;
	}
	
	/// <summary>
	/// Writes the public fields to JSON and reads them into a new EnemyGuideBook, giving a separate
	/// instance.
	/// </summary>
	public IConfigData Clone() {
		string json = JsonMapper.ToJson(this, true);
		return JsonMapper.ToObject<EnemyGuideBook>(json, true);
	}

	/// <summary>
	/// A missing attribute leaves its field unchanged, and int.TryParse writes 0 on bad input, so
	/// damage="x" gives damage 0; sortOrder is never read here.
	/// </summary>
	public void Load(XmlNode xml){
		XmlAttribute attribute = null; 
		
		attribute = xml.Attributes["className"];
		if (attribute != null){
			this.className = attribute.Value;
		}
		attribute = xml.Attributes["health"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.health);
		}
		attribute = xml.Attributes["damage"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.damage);
		}
		attribute = xml.Attributes["magicDamage"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.magicDamage);
		}
		attribute = xml.Attributes["image"];
		if (attribute != null){
			this.image = attribute.Value;
		}
		attribute = xml.Attributes["name"];
		if (attribute != null){
			this.name = attribute.Value;
		}
		attribute = xml.Attributes["magicArmor"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.magicArmor);
		}
		attribute = xml.Attributes["physicalArmor"];
		if (attribute != null){
			int.TryParse(attribute.Value, out this.physicalArmor);
		}
		
		// Each child node of each Description element overwrites description, so the last one's
		// InnerText is what remains.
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
