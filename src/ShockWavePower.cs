/*
 * Fires a named weapon as a power. Init looks the weapon sheet up by name and clones the card for
 * the power's level, then FireAt fires that card whenever the cooldown has run out. Clone and the
 * XML methods carry only the name, so Init must run again to obtain a weapon.
 */
using System.Xml;
using UnityEngine;


/// <summary>
/// Shock wave shooting backwards.
/// </summary>
public class ShockWavePower : PowerSheet {
	
	
	[HideInTowerEditors] 
	public WeaponCard weapon;
	
	
	[WeaponEditorSelector]
	public string weaponName = string.Empty;

	#region Construction
	public ShockWavePower() {
		
	}
	#endregion

	#region Creation
	public override void Init() {
		WeaponSheet ws = Sheets.GetWeaponSheetByName(weaponName);
		// If no sheet has this name, weapon keeps whatever value it already had.
		if (ws != null) weapon = ws.levels[level].Clone();
	}

	#endregion
	
	#region Update & Dependency Methods
	
	
	public override void FireAt(Agent target, Agent owner) {
		if (cooldownLeft > 0) return;
		weapon.FireAt(target, owner, null, null);
		cooldownLeft = cooldown;
	}
	
	
	#endregion
	
	#region Clone and IO Methods
	public override PowerSheet Clone() {
		ShockWavePower clone = new ShockWavePower();
		CloneBaseData(clone);
		clone.weaponName = weaponName;
		return clone;
	}
	
	public override void LoadData(XmlNode xml) {
		XmlAttribute att = null;		


		att = xml.Attributes["weaponName"];
		if (att != null) weaponName = att.Value;
		
	}
	
	public override void SaveData(XmlWriter writer) {
		
		writer.WriteAttributeString("weaponName", weaponName);
		
	}
	#endregion
}
