/// <summary>
/// Holds all level cards of one weapon and serves them to the TabTale config system under the table
/// and id returned by GetTableName and GetId. Load appends cards in document order and sorts them
/// by level; Initialise sorts again and resets each card's damage to its base values. Clone logs a
/// warning and returns this same instance.
/// </summary>
public class WeaponSheet : TabTale.IConfigData {
	
	public static string TagName = "WeaponSheet";

	public string fileName = string.Empty;
	public string name = string.Empty;
	
	public System.Collections.Generic.List<WeaponCard> levels = new System.Collections.Generic.List<WeaponCard>();
	
	
	public string ToLogString(string indent = "")
	{
		string s = string.Empty;
		
		s = s + indent + "name: " + this.name + "\n";
		s = s + indent + "levels: " + this.levels.Count + "\n";
		
		for(int i = 0; i < this.levels.Count; ++i)
		{
			s = s + indent + "level: " + (i+1).ToString() + "\n";
			s = s + indent + this.levels[i].ToLogString(indent + "\t");
		}
		
		return s;
		
	}

	public WeaponCard NewLevel()
	{
		WeaponCard newLevel = new WeaponCard();
		levels.Add(newLevel);
		return newLevel;
	}
	
	/// <summary>
	/// Takes a list index, not a card level; the copy keeps its source's level number and goes to
	/// the end, so the list stays out of order until the next sort.
	/// </summary>
	public WeaponCard DuplicateLevel(int level)
	{
		WeaponCard newLevel = levels[level].Clone();
		levels.Add(newLevel);
		return newLevel;
	}

	// IConfigData interface
		
	public void Initialise()
	{
		// List.Sort is not stable, so cards with equal levels may swap places.
		this.levels.Sort(delegate(WeaponCard left, WeaponCard right) { 
				if(left.level < right.level)
					return -1;
				else if(left.level > right.level)
					return 1;
				else
					return 0;
			} );
		
		foreach(WeaponCard card in this.levels)
		{
			if (card.damage != null)
				card.damage.Initialize();
		}
	}
	
	public string GetTableName()
	{
		return "weaponSheet_Config";
	}
	
	public string GetId()
	{
		return this.name;
	}
	
	public TabTale.IConfigData Clone()
	{
		UnityEngine.Debug.LogWarning("Tried to Clone WeaponSheet, got a reference instead (Clone isn't implemented)");
		return this;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		System.Xml.XmlAttribute xattr = null;
		xattr = xml.Attributes["name"];
		if (xattr != null)
			this.name = xattr.Value;
		
		// Existing cards are not cleared, so a second Load appends to them.
		foreach (System.Xml.XmlNode child in xml.ChildNodes)
		{
			if( child.Name == WeaponCard.TagName)
			{
				WeaponCard card = WeaponCard.CreateFrom(child);
				this.levels.Add(card);
			}
		}
		this.levels.Sort(delegate(WeaponCard left, WeaponCard right) { 
			if(left.level < right.level)
				return -1;
			else if(left.level > right.level)
				return 1;
			else
				return 0;
		} );
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(WeaponSheet.TagName);
		
		writer.WriteAttributeString("name", this.name);
		
		foreach(WeaponCard card in this.levels)
			card.Save(writer);
		
		writer.WriteEndElement();
	}
}
