/*
 * A power that fires through a weapon card taken from a named weapon sheet at the power's level.
 */
using System.Xml;

/// <summary>
/// Lightning ball shot from the hero's weapon.
/// </summary>
public class LightningBallPower : PowerSheet
{
	[HideInTowerEditors]
	public WeaponCard weapon;

	[WeaponEditorSelector]
	public string weaponName = string.Empty;

	public LightningBallPower() : base() { }

	public override void Init()
	{
		WeaponSheet ws = Sheets.GetWeaponSheetByName(weaponName);
		// weapon stays null when no sheet has this name. FireAt uses it without a check, so Init
		// must come first.
		if (ws != null) weapon = ws.levels[level].Clone();
	}

	public override void FireAt(Agent target, Agent owner)
	{
		weapon.FireAt(target, owner, null, null);
		base.FireAt(target, owner);
	}

	public override PowerSheet Clone()
	{
		LightningBallPower clone = new LightningBallPower();
		CloneBaseData(clone);
		// Only the name is copied, so a clone needs Init before it can fire.
		clone.weaponName = weaponName;
		return clone;
	}

	public override void LoadData(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["weaponName"];
		if (att != null) weaponName = att.Value;
	}
}
