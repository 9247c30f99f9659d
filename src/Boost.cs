/*
 * Defines one special item read from XML and served as config data in "boosts_Config", keyed by
 * its name. Load sets each plain field only when its attribute exists. It then reads a
 * description, the flat and percent change of gameModifier, and an optional trait modifier from
 * the child nodes. Clone makes a shallow copy, so the copy shares gameModifier and traitModifier
 * with the original.
 */
using System;
using System.Xml;
using LitJson;
using TabTale;

/// <summary>
/// A special item (potion, mushroom...) that boosts the next battle.
/// </summary>
[Serializable]
public class Boost : IConfigData
{
	public enum Kind
	{
		GOLD_DROP,
		GEM_DROP,
		POWER_COOLDOWNS,
		HP_BOOST,
		PHYSICAL_DAMAGE_BOOST,
		MAGIC_DAMAGE_BOOST,
	}

	/// <summary>
	/// Both values stay 0 unless a GameModifier child node sets them.
	/// </summary>
	[Serializable]
	public class GameModifier
	{
		public float change;
		public float percentChange;
	}

	[JsonIgnore] public static string RootTagName = "Boosts";

	public string name = string.Empty;
	public Kind kind;
	public PowerSheet.Kind powerKind;
	public int level;
	public int costGold;
	public int costGems;
	public string iconName;
	public string desc;
	public bool alwaysPresent;
	public bool spendable;
	/// <summary>
	/// Created up front so that Load can parse straight into its fields.
	/// </summary>
	public GameModifier gameModifier = new GameModifier();
	/// <summary>
	/// Stays null when the XML has no trait modifier node.
	/// </summary>
	public TraitModifier traitModifier;

	// no player level holds a boost back
	public bool IsLocked()
	{
		return false;
	}

	public static Boost CreateFrom(XmlNode xml)
	{
		Boost boost = new Boost();
		boost.Load(xml);
		return boost;
	}

	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["name"];
		if (att != null) name = att.Value;
		att = xml.Attributes["kind"];
		if (att != null) kind = (Kind)Enum.Parse(typeof(Kind), att.Value);
		att = xml.Attributes["powerKind"];
		if (att != null) powerKind = (PowerSheet.Kind)Enum.Parse(typeof(PowerSheet.Kind), att.Value);
		att = xml.Attributes["level"];
		if (att != null) int.TryParse(att.Value, out level);
		att = xml.Attributes["costGold"];
		if (att != null) int.TryParse(att.Value, out costGold);
		att = xml.Attributes["costGems"];
		if (att != null) int.TryParse(att.Value, out costGems);
		att = xml.Attributes["iconName"];
		if (att != null) iconName = att.Value;
		att = xml.Attributes["alwaysPresent"];
		// bool.TryParse accepts "true" or "false" in any letter case; any other value leaves the
		// flag false.
		if (att != null) bool.TryParse(att.Value, out alwaysPresent);
		att = xml.Attributes["spendable"];
		if (att != null) bool.TryParse(att.Value, out spendable);

		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == "Description")
				desc = node.Attributes["desc"].Value;
			else if (node.Name == "GameModifier")
			{
				att = node.Attributes["change"];
				if (att != null) float.TryParse(att.Value, out gameModifier.change);
				att = node.Attributes["percentChange"];
				if (att != null) float.TryParse(att.Value, out gameModifier.percentChange);
			}
			else if (node.Name == TraitModifier.TagName)
				traitModifier = TraitModifier.CreateFromXml(node);
		}
	}

	public string GetTableName()
	{
		return "boosts_Config";
	}

	public string GetId()
	{
		return name;
	}

	public IConfigData Clone()
	{
		return (IConfigData)MemberwiseClone();
	}
}
