/// <summary>
/// Names a weapon and its level for XML storage; Init looks the name up through Sheets and picks
/// the WeaponCard for that level.
/// </summary>
public class Weapon {
	
	public static string TagName = "Weapon";
	
	public string name = string.Empty;
	public WeaponSheet sheet;
	
	public WeaponCard currentLevel;
	public int level = 1;
	
	public void Init()
	{
		this.sheet = Sheets.GetWeaponSheetByName(name);
		// Level 1 reads index 0; a level below 1 or above the number of cards throws from the list
		// indexer.
		this.currentLevel = this.sheet.levels[this.level-1];
	}
	
	public static Weapon CreateFrom(System.Xml.XmlNode xml)
	{
		Weapon result = new Weapon();
		result.Load(xml);
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		System.Xml.XmlAttribute xattr = null;
		xattr = xml.Attributes["name"];
		if (xattr != null)
			this.name = xattr.Value;
		
		// A missing level gives 1, an unparsable one 0.
		this.level = 1;
		xattr = xml.Attributes["level"];
		if (xattr != null)
			int.TryParse(xattr.Value, out this.level);
		
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(Weapon.TagName);

		writer.WriteAttributeString("name", this.name);
		writer.WriteAttributeString("level", this.level.ToString());
		
		writer.WriteEndElement();
	}
}
