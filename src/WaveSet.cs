/// <summary>
/// Holds an ordered list of waves plus min/max pairs for xp, gold, gems and item level and a start
/// delay, read from and written to XML attributes of the same names. Load clears the wave list and
/// resets each value to its default before parsing, so reloading does not mix in old data. Clone
/// copies every value and deep-copies each wave through Wave.Clone.
/// </summary>
public class WaveSet {
	
	public static string TagName = "WaveSet";
	
	public int goldMin;
	public int goldMax;
	public int gemsMin;
	public int gemsMax;
	public int itemLevelMin;
	public int itemLevelMax;
	public string name = string.Empty;
	/// <summary>
	/// Matches the default Load applies when xpMin or xpMax is missing.
	/// </summary>
	public int xpMin = 200;
	public int xpMax = 200;
	/// <summary>
	/// Load resets this to 0, not 2, when the attribute is absent, so the 2 only holds for sets
	/// never loaded.
	/// </summary>
	public float waitAtStart = 2;
	public System.Collections.Generic.List<Wave> waves = new System.Collections.Generic.List<Wave>();
	
	public static WaveSet CreateFromXml(System.Xml.XmlNode xml)
	{
		WaveSet result = new WaveSet();
		result.Load(xml);
		return result;
	}
	
	public WaveSet Clone()
	{
		WaveSet result = new WaveSet();
		result.name = this.name;
		result.xpMin = this.xpMin;
		result.xpMax = this.xpMax;
		result.goldMin = this.goldMin;
		result.goldMax = this.goldMax;
		result.gemsMin = this.gemsMin;
		result.gemsMax = this.gemsMax;
		result.itemLevelMin = this.itemLevelMin;
		result.itemLevelMax = this.itemLevelMax;
		result.waitAtStart = this.waitAtStart;
		foreach (Wave wave in this.waves)
		{
			result.waves.Add(wave.Clone());
		}
		
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		// Clearing first lets Load be called again on the same instance without duplicating waves.
		this.waves.Clear();
		System.Xml.XmlAttribute xattr = null;
		xattr = xml.Attributes["name"];
        if (xattr != null)
			this.name = xattr.Value;
		
		xattr = xml.Attributes["xpMin"];		
		// A missing xpMin gives 200, while an unparsable one gives 0, since TryParse writes 0 when
		// it fails.
		xpMin = 200;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.xpMin);
		
		xattr = xml.Attributes["xpMax"];
		xpMax = 200;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.xpMax);
		
		xattr = xml.Attributes["goldMin"];
		goldMin = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.goldMin);
		
		xattr = xml.Attributes["goldMax"];
		goldMax = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.goldMax);
		
		xattr = xml.Attributes["gemsMin"];
		gemsMin = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.gemsMin);
		
		xattr = xml.Attributes["gemsMax"];
		gemsMax = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.gemsMax);
		
		xattr = xml.Attributes["waitAtStart"];
		waitAtStart = 0;
		if( xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.waitAtStart);
		
		
		xattr = xml.Attributes["itemLevelMin"];
		itemLevelMin = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.itemLevelMin);
		
		xattr = xml.Attributes["itemLevelMax"];
		itemLevelMax = 0;
		if( xattr != null)
			int.TryParse(xattr.Value, out this.itemLevelMax);
		
		
	    // Waves are kept in document order; nothing here sorts them by their order field.
	    foreach (System.Xml.XmlNode child in xml.ChildNodes)
		{

			if(child.Name == Wave.TagName)
			{
				// CreateFromXml always returns a new Wave, so no null check is needed before
				// adding.
				Wave w = Wave.CreateFromXml(child);
				this.waves.Add(w);
			}
		}
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(WaveSet.TagName);
		writer.WriteAttributeString("name", this.name);
		writer.WriteAttributeString("xpMin", this.xpMin.ToString());
		writer.WriteAttributeString("xpMax", this.xpMax.ToString());
		writer.WriteAttributeString("goldMin", this.goldMin.ToString());
		writer.WriteAttributeString("goldMax", this.goldMax.ToString());
		writer.WriteAttributeString("gemsMin", this.gemsMin.ToString());
		writer.WriteAttributeString("gemsMax", this.gemsMax.ToString());
		writer.WriteAttributeString("waitAtStart", this.waitAtStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("itemLevelMin", this.itemLevelMin.ToString());
		writer.WriteAttributeString("itemLevelMax", this.itemLevelMax.ToString());
		
		foreach(Wave wave in this.waves)
			wave.Save(writer);
		
		writer.WriteEndElement();
	}
	
	public void DebugLog(string indent)
	{
		// Logs the set's name and xpMax, then one entry per wave indented one tab deeper.
		UnityEngine.Debug.Log(indent + "name: " + this.name + " xpMax: " + this.xpMax);
		
		
		foreach(Wave w in this.waves)
			UnityEngine.Debug.Log(w.DebugLog(indent + "\t"));
		
	}
}
