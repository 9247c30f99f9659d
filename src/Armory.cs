using System;
using System.Xml;

/// <summary>
/// One level of an armory item (an armour or a weapon) of the special-items panel.
/// </summary>
public class Armory
{
	public enum Kind
	{
		NONE,
		ARMOR_1,
		ARMOR_2,
		ARMOR_3,
		SWORD_1,
		SWORD_2,
		SWORD_3,
		BLACKSMITH_ARMOR_1,
	}

	public Kind kind;
	public int level;
	public string classType = string.Empty;

	public static Armory CreateFrom(XmlNode xml)
	{
		Armory armory = Create(xml.Attributes["classType"].Value);
		armory.Load(xml);
		return armory;
	}

	static Armory Create(string classType)
	{
		if (classType == "Armor") return new ArmoryArmor();
		if (classType == "Weapon") return new ArmoryWeapon();
		return new Armory();
	}

	public virtual void Load(XmlNode xml)
	{
		classType = xml.Attributes["classType"].Value;
		kind = (Kind)Enum.Parse(typeof(Kind), xml.Attributes["kind"].Value);
		int.TryParse(xml.Attributes["level"].Value, out level);
	}
}
