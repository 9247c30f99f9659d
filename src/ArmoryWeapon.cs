using System.Xml;

/// <summary>
/// Weapon level: the weapon sheet and level the hero fights with.
/// </summary>
public class ArmoryWeapon : Armory
{
	public string weaponName = string.Empty;
	public int weaponLevel = 1;

	public override void Load(XmlNode xml)
	{
		base.Load(xml);
		XmlAttribute att = xml.Attributes["weaponName"];
		if (att != null) weaponName = att.Value;
		att = xml.Attributes["weaponLevel"];
		if (att != null) int.TryParse(att.Value, out weaponLevel);
	}
}
