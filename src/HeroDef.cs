/*
 * Reads one hero's settings from an XML element and writes them back in the same shape. Most
 * values are attributes, while the description lives in a Description child element.
 */
using System;
using System.Xml;
using LitJson;

/// <summary>
/// A hero the player can play: his prefab, portrait, default power and how he is unlocked.
/// </summary>
public class HeroDef
{
	[JsonIgnore] public const string TagName = "Hero";

	public string prefabName = string.Empty;
	public string name = string.Empty;
	public string iconName = string.Empty;
	public string desc = string.Empty;
	public string unlocksAfterIsland = string.Empty;
	public PowerSheet.Kind defaultPowerKind;
	/// <summary>
	/// Stays -1 when the attribute is missing; a value that does not parse becomes 0.
	/// </summary>
	public int realMoneyPrice = -1;

	public static HeroDef CreateFrom(XmlNode xml)
	{
		HeroDef def = new HeroDef();
		def.Load(xml);
		return def;
	}

	/// <summary>
	/// Missing attributes keep the current values, and an unknown defaultPowerKind name makes
	/// Enum.Parse throw.
	/// </summary>
	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["prefabName"];
		if (att != null) prefabName = att.Value;
		att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["iconName"];
		if (att != null) iconName = att.Value;
		att = xml.Attributes["unlocksAfterIsland"];
		if (att != null) unlocksAfterIsland = att.Value;
		att = xml.Attributes["defaultPowerKind"];
		if (att != null) defaultPowerKind = (PowerSheet.Kind)Enum.Parse(typeof(PowerSheet.Kind), att.Value);
		att = xml.Attributes["realMoneyPrice"];
		if (att != null) int.TryParse(att.Value, out realMoneyPrice);
		// Every Description child must carry a desc attribute; when there are several, the last
		// one's text is kept.
		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == "Description")
				desc = node.Attributes["desc"].Value;
		}
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("prefabName", prefabName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("iconName", iconName);
		writer.WriteAttributeString("unlocksAfterIsland", unlocksAfterIsland);
		writer.WriteAttributeString("defaultPowerKind", defaultPowerKind.ToString());
		writer.WriteAttributeString("realMoneyPrice", realMoneyPrice.ToString());
		// The description is nested as its own element so that Load finds it among the child
		// nodes.
		writer.WriteStartElement("Description");
		writer.WriteAttributeString("desc", desc);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
