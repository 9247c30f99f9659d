/*
 * Holds one dragon's settings as strings and moves them to and from an XML element named Dragon.
 * CreateFrom builds a new instance and fills it with Load, and Save writes all five values back as
 * attributes.
 */
using System.Xml;
using LitJson;

/// <summary>
/// A dragon born on an island, that the player can take into battle as a power.
/// </summary>
public class DragonDef
{
	[JsonIgnore] public const string TagName = "Dragon";

	public string name = string.Empty;
	public string prefabName = string.Empty;
	public string powerIconName = string.Empty;
	public string birthIslandName = string.Empty;
	public string desc = string.Empty;

	public static DragonDef CreateFrom(XmlNode xml)
	{
		DragonDef def = new DragonDef();
		def.Load(xml);
		return def;
	}

	/// <summary>
	/// Copies each attribute that is present; a missing one leaves its field as it was, so a new
	/// instance keeps the empty string.
	/// </summary>
	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["prefabName"];
		if (att != null) prefabName = att.Value;
		att = xml.Attributes["powerIconName"];
		if (att != null) powerIconName = att.Value;
		att = xml.Attributes["birthIslandName"];
		if (att != null) birthIslandName = att.Value;
		att = xml.Attributes["desc"];
		if (att != null) desc = att.Value;
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("prefabName", prefabName);
		writer.WriteAttributeString("powerIconName", powerIconName);
		writer.WriteAttributeString("birthIslandName", birthIslandName);
		writer.WriteAttributeString("desc", desc);
		writer.WriteEndElement();
	}
}
