/*
 * Describes one tower floor by kind and level. Load and Save move it to and from an XML element,
 * Clone copies both values, and ToJson writes kind as its enum name and level as a number.
 */
using System;
using System.Xml;
using LitJson;

/// <summary>
/// One floor of a tower definition: its kind and level.
/// </summary>
[Serializable]
public class FloorDefinition
{
	[JsonIgnore] public const string TagName = "FloorDefinition";

	public Floor.Kind kind;
	public int level = 1;

	public FloorDefinition Clone()
	{
		FloorDefinition floorDef = new FloorDefinition();
		floorDef.kind = kind;
		floorDef.level = level;
		return floorDef;
	}

	public static FloorDefinition CreateFrom(XmlNode xml)
	{
		FloorDefinition floorDef = new FloorDefinition();
		floorDef.Load(xml);
		return floorDef;
	}

	/// <summary>
	/// A kind that is not a name of Floor.Kind makes Enum.Parse throw. A level that does not parse
	/// as an integer sets level to 0, while a missing level keeps its current value.
	/// </summary>
	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["kind"];
		if (att != null) kind = (Floor.Kind)Enum.Parse(typeof(Floor.Kind), att.Value);
		att = xml.Attributes["level"];
		if (att != null) int.TryParse(att.Value, out level);
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("kind", kind.ToString());
		writer.WriteAttributeString("level", level.ToString());
		writer.WriteEndElement();
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("kind");
		writer.Write(kind.ToString());
		writer.WritePropertyName("level");
		writer.Write(level);
		writer.WriteObjectEnd();
	}
}
