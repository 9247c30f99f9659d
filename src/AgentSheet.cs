/*
 * Holds one agent definition read from an XML node and served as config data in the
 * "agentSheet_Config" table, keyed by its name. Load sets the plain fields from attributes, then
 * walks the child nodes: traits and weapon are replaced, while effect sheets and power infos are
 * appended. Loading the same instance twice therefore doubles those two lists. Clone hands back
 * the same instance with a warning, so every caller shares one sheet.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LitJson;
using TabTale;

/// <summary>
/// Definition of an agent (hero, enemy, floor, trap, projectile...) loaded from the agent sheets.
/// </summary>
public class AgentSheet : IConfigData
{
	/// <summary>
	/// Bit flags, so one kind can combine several values; ENEMY together with ELUSIVE is 0x9.
	/// </summary>
	[Flags]
	public enum Kind
	{
		NONE			= 0,
		ENEMY			= 0x00000001,
		ALLY			= 0x00000002,
		BASE			= 0x00000004,
		ELUSIVE			= 0x00000008,
		NON_SEDUCIBLE	= 0x00000010,
		NON_TARGETABLE	= 0x00000020,
	}

	[JsonIgnore] public static readonly AgentSheet nil = new AgentSheet();

	public string fileName = string.Empty;
	public string name = string.Empty;
	public Kind kind;
	public Kind acceptsTargets;
	public int ordering;
	public float deadTime;
	public AgentTraits traits = new AgentTraits();
	public Weapon weapon;
	public List<EffectSheet> effects = new List<EffectSheet>();
	public List<PowerInfo> powerInfos = new List<PowerInfo>();

	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["kind"];
		// For flags, Enum.Parse accepts comma-separated names such as "ENEMY, ELUSIVE", and it
		// throws on an unknown name.
		if (att != null) kind = (Kind)Enum.Parse(typeof(Kind), att.Value);
		att = xml.Attributes["acceptsTargets"];
		if (att != null) acceptsTargets = (Kind)Enum.Parse(typeof(Kind), att.Value);
		att = xml.Attributes["ordering"];
		// If the value does not parse, TryParse writes 0, so ordering becomes 0 rather than
		// keeping its old value.
		if (att != null) int.TryParse(att.Value, out ordering);
		att = xml.Attributes["deadTime"];
		if (att != null) float.TryParse(att.Value, out deadTime);

		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == AgentTraits.TagName)
				traits = AgentTraits.CreateFrom(node);
			else if (node.Name == Weapon.TagName)
				weapon = Weapon.CreateFrom(node);
			else if (node.Name == EffectSheet.TagName)
				effects.Add(EffectSheet.CreateFrom(node));
			else if (node.Name == "PowerInfo")
			{
				PowerInfo info = new PowerInfo();
				// Unlike the optional attributes above, kind and level must be present here, or
				// this throws.
				info.kind = (PowerSheet.Kind)Enum.Parse(typeof(PowerSheet.Kind), node.Attributes["kind"].Value);
				int.TryParse(node.Attributes["level"].Value, out info.level);
				powerInfos.Add(info);
			}
		}
	}

	public string GetTableName()
	{
		return "agentSheet_Config";
	}

	public string GetId()
	{
		return name;
	}

	public IConfigData Clone()
	{
		UnityEngine.Debug.LogWarning("Tried to Clone AgentSheet, got a reference instead (Clone isn't implemented)");
		return this;
	}
}
