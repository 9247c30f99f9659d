/// <summary>
/// Says how many agents of a named kind a wave group spawns, read from and written to a SpawnDef
/// XML element.
/// </summary>
[System.Serializable]
public class SpawnDef
{
	public UnityEngine.GameObject prefab;
	
	public static string TagName = "SpawnDef";
	
	public string name = string.Empty;
	[UnityEngine.HideInInspector]
	public int numInstances = 1;

	/// <summary>
	/// Yields null when numInstances comes out 0, which an attribute that fails to parse also
	/// gives; a missing one keeps the default 1.
	/// </summary>
	public static SpawnDef CreateFromXml(System.Xml.XmlNode xml)
	{
		SpawnDef resultDef = new SpawnDef();
		resultDef.Load(xml);
		if (resultDef.numInstances == 0)
			return null;
		
		return resultDef;
	}
	
	public SpawnDef Clone()
	{
		// Copies only name and numInstances; prefab stays null in the copy.
		SpawnDef result = new SpawnDef();
		result.name = this.name;
		result.numInstances =  this.numInstances;
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		System.Xml.XmlAttribute xattr = null;
		xattr = xml.Attributes["name"];
        if (xattr != null)
			this.name = xattr.Value;
		
		xattr = xml.Attributes["numInstances"];
        if (xattr != null)
			int.TryParse(xattr.Value, out this.numInstances);
		
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(SpawnDef.TagName);
		writer.WriteAttributeString("name", this.name);
		writer.WriteAttributeString("numInstances", this.numInstances.ToString());
		writer.WriteEndElement();
	}
	
	/// <summary>
	/// Returns lines prefixed with indent, which WaveGroup.DebugLog nests one tab deeper.
	/// </summary>
	public string DebugLog(string indent)
	{
		
		string s = indent + "Spawn\n";
		
		s = s + indent + "name: " + this.name + "\n";
		s = s + indent + "numInstances: " + this.numInstances + "\n";
		
		return s;
	}
}
