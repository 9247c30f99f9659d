/*
 * Reads a structure's three name attributes from an XML element and writes them back as a
 * Structure element. An attribute missing on load leaves its field as it was, which is empty for
 * an object made by CreateFrom.
 */
using System.Xml;
using LitJson;

/// <summary>
/// A structure standing on an island (a mine...), whole or in ruins.
/// </summary>
public class StructureDef
{
	[JsonIgnore] public const string TagName = "Structure";

	public string name = string.Empty;
	public string spriteName = string.Empty;
	public string ruinedSpriteName = string.Empty;

	public static StructureDef CreateFrom(XmlNode xml)
	{
		StructureDef def = new StructureDef();
		def.Load(xml);
		return def;
	}

	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["spriteName"];
		if (att != null) spriteName = att.Value;
		att = xml.Attributes["ruinedSpriteName"];
		if (att != null) ruinedSpriteName = att.Value;
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		// Every attribute is written, empty ones included, so a saved element loads back with the
		// same three values.
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("spriteName", spriteName);
		writer.WriteAttributeString("ruinedSpriteName", ruinedSpriteName);
		writer.WriteEndElement();
	}
}
