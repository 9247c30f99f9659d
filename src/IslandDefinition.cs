/*
 * Reads an island's settings from XML attributes and child elements, and writes them back in the
 * same shape, so Save's output can be read by Load. CreateFrom makes an empty definition and fills
 * it with Load. Attributes that are absent leave their field defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LitJson;

/// <summary>
/// An island of the map: its texts, difficulty, game mode, wave set and supplies.
/// </summary>
public class IslandDefinition
{
	public enum SupplyKind
	{
		NONE,
		GOLD,
		GEMS,
	}

	/// <summary>
	/// This is the element name Save writes. JsonIgnore keeps the constant out of JSON.
	/// </summary>
	[JsonIgnore] public const string TagName = "IslandDefinition";

	public string name = string.Empty;
	public string descriptiveName = string.Empty;
	public string description = string.Empty;
	public bool isDragon;
	public Location.Scripted scripted;
	public float difficulty;
	public Game.Mode gameMode;
	public string waveSetName = string.Empty;
	public SupplyKind supplyKind;
	public int maxSupplies;
	public List<string> preChosenFloors = new List<string>();
	public List<string> preChosenPowers = new List<string>();
	/// <summary>
	/// Neither Load nor Save touches this field.
	/// </summary>
	public Strategist.ID owner = Strategist.ID.NEUTRAL;	// who holds it in a new game

	public IslandDefinition() { }

	public static IslandDefinition CreateFrom(XmlNode xml)
	{
		IslandDefinition def = new IslandDefinition();
		def.Load(xml);
		return def;
	}

	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["descriptiveName"];
		if (att != null) descriptiveName = att.Value;
		att = xml.Attributes["isDragon"];
		// If TryParse rejects the value, the field becomes false rather than keeping its earlier
		// value, because the out argument is always assigned. The numeric TryParse calls below
		// likewise set 0.
		if (att != null) bool.TryParse(att.Value, out isDragon);
		att = xml.Attributes["scripted"];
		// Enum.Parse is case-sensitive here and throws on a name that is not a member.
		if (att != null) scripted = (Location.Scripted)Enum.Parse(typeof(Location.Scripted), att.Value);
		att = xml.Attributes["difficulty"];
		// Both parsing here and Save use the current culture, so a value saved under one culture
		// may not read back the same under another.
		if (att != null) float.TryParse(att.Value, out difficulty);
		att = xml.Attributes["gameMode"];
		if (att != null) gameMode = (Game.Mode)Enum.Parse(typeof(Game.Mode), att.Value);
		att = xml.Attributes["waveSetName"];
		if (att != null) waveSetName = att.Value;
		att = xml.Attributes["supplyKind"];
		if (att != null) supplyKind = (SupplyKind)Enum.Parse(typeof(SupplyKind), att.Value);
		att = xml.Attributes["maxSupplies"];
		if (att != null) int.TryParse(att.Value, out maxSupplies);
		// The lists are appended to, so loading twice into one object repeats floors and powers. A
		// child missing its attribute throws.
		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == "Description")
				description = node.Attributes["desc"].Value;
			else if (node.Name == "PreChosenFloor")
				preChosenFloors.Add(node.Attributes["kind"].Value);
			else if (node.Name == "PreChosenPower")
				preChosenPowers.Add(node.Attributes["kind"].Value);
		}
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("descriptiveName", descriptiveName);
		writer.WriteAttributeString("isDragon", isDragon.ToString());
		writer.WriteAttributeString("scripted", scripted.ToString());
		writer.WriteAttributeString("difficulty", difficulty.ToString());
		writer.WriteAttributeString("gameMode", gameMode.ToString());
		writer.WriteAttributeString("waveSetName", waveSetName);
		writer.WriteAttributeString("supplyKind", supplyKind.ToString());
		writer.WriteAttributeString("maxSupplies", maxSupplies.ToString());
		// Description is written even when it is empty.
		writer.WriteStartElement("Description");
		writer.WriteAttributeString("desc", description);
		writer.WriteEndElement();
		foreach (string floor in preChosenFloors)
		{
			writer.WriteStartElement("PreChosenFloor");
			writer.WriteAttributeString("kind", floor);
			writer.WriteEndElement();
		}
		foreach (string power in preChosenPowers)
		{
			writer.WriteStartElement("PreChosenPower");
			writer.WriteAttributeString("kind", power);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
}
