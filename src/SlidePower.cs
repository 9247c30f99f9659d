/*
 * Holds a slide power's speed, duration, weapon and two effects. Init clones the named weapon's
 * card for the power's level, and FireAt fires that card at any non-null target. FireAt neither
 * checks nor sets the cooldown; Use sets it, so callers start the cooldown separately. Clone
 * copies the name and effects but not the weapon card, and XML stores the effects as child
 * elements.
 */
using System.Xml;
using UnityEngine;
using System.Globalization;


/// <summary>
/// Griffin Slide power.
/// </summary>
public class SlidePower : PowerSheet {
	
	public float speed;
	public float duration;
	
	[HideInTowerEditors] 
	public WeaponCard weapon;
	
	
	[EffectSheet]
	public EffectSheet fireEffect;
	[EffectSheet]
	public EffectSheet soundEffect;
	
	[WeaponEditorSelector]
	public string weaponName = string.Empty;

	#region Construction
	public SlidePower() {
		
	}
	#endregion

	#region Creation
	public override void Init() {
		WeaponSheet ws = Sheets.GetWeaponSheetByName(weaponName);
		// The sheet's levels are indexed by this power's level, so level has to lie within that
		// range.
		if (ws != null) weapon = ws.levels[level].Clone();
	}

	#endregion
	
	#region Update & Dependency Methods
	
	
	public override void FireAt(Agent target, Agent owner) {
		if (target == null) return;
		weapon.FireAt(target, owner, null, null);
		
	}
	
	public void Use() {
		cooldownLeft = cooldown;
	}
	
	#endregion
	
	#region Clone and IO Methods
	public override PowerSheet Clone() {
		SlidePower clone = new SlidePower();
		CloneBaseData(clone);
		clone.speed = speed;
		clone.weaponName = weaponName;
		clone.duration = duration;
		clone.fireEffect = fireEffect;
		clone.soundEffect = soundEffect;
		return clone;
	}
	
	public override void LoadData(XmlNode xml) {
		XmlAttribute att = null;		
	
		att = xml.Attributes["speed"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out speed);	
		
		att = xml.Attributes["weaponName"];
		if (att != null) weaponName = att.Value;
			
		att = xml.Attributes["duration"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
		
		// Each "Fire" or "soundEffect" child is scanned for effect-tag elements; when several
		// appear, the last one read wins.
		foreach (XmlNode info in xml.ChildNodes) {
			if (info.Name == "Fire") {
				foreach (XmlNode e in info.ChildNodes) {
					if (e.Name == EffectSheet.TagName) fireEffect = EffectSheet.CreateFrom(e);
				}
			}
			else if (info.Name == "soundEffect") {
				foreach (XmlNode e in info.ChildNodes) {
					if (e.Name == EffectSheet.TagName) soundEffect = EffectSheet.CreateFrom(e);
				}
			}
		}
	}
	
	public override void SaveData(XmlWriter writer) {
		writer.WriteAttributeString("speed", speed.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("duration", duration.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("weaponName", weaponName);
		// Null effects are not written, so reading the XML back leaves those fields as they were.
		if (fireEffect != null) {
			writer.WriteStartElement("Fire");
			fireEffect.Save(writer);
			writer.WriteEndElement();
		}
		if (soundEffect != null) {
			writer.WriteStartElement("soundEffect");
			soundEffect.Save(writer);
			writer.WriteEndElement();
		}
	}
	#endregion
}
