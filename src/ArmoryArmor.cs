using System.Xml;

/// <summary>
/// Armour level: what it adds to the hero's health and armour.
/// </summary>
public class ArmoryArmor : Armory
{
	public float healthIncrease;
	public int physicalArmorPercentIncrease;
	public int magicArmorPercentIncrease;

	public override void Load(XmlNode xml)
	{
		base.Load(xml);
		XmlAttribute att = xml.Attributes["healthIncrease"];
		if (att != null) float.TryParse(att.Value, out healthIncrease);
		att = xml.Attributes["physicalArmorPercentIncrease"];
		if (att != null) int.TryParse(att.Value, out physicalArmorPercentIncrease);
		att = xml.Attributes["magicArmorPercentIncrease"];
		if (att != null) int.TryParse(att.Value, out magicArmorPercentIncrease);
	}
}
