/*
 * Holds the settings of a griffin power whose FireAt only restarts the cooldown once it has run
 * out. Clone copies duration, radius and the griffin interval. The XML attributes read and written
 * are duration and the interval, both in invariant culture.
 */
using System.Xml;
using UnityEngine;
using System.Globalization;


/// <summary>
/// Summon griffins based on a radius
/// </summary>
public class GriffinStormPower : PowerSheet {

	public float duration;
	
	public float radius;
	/// <summary>
	/// Keeps 3 when LoadData finds no timeBetweenGriffins attribute; an attribute that fails to
	/// parse sets it to 0, because TryParse writes 0 on failure.
	/// </summary>
	public float timeBetweenGriffins = 3;

	#region Construction
	public GriffinStormPower() {
		
	}
	#endregion

	#region Update & Dependency Methods
	
	public override void FireAt(Agent target, Agent owner) {
		if (cooldownLeft > 0) return;
		cooldownLeft = cooldown;
	}
	
	#endregion
	
	#region Clone and IO Methods
	public override PowerSheet Clone() {
		GriffinStormPower clone = new GriffinStormPower();
		CloneBaseData(clone);
		clone.duration = duration;
		clone.radius = radius;
		clone.timeBetweenGriffins = timeBetweenGriffins;
		
		return clone;
	}
	
	public override void LoadData(XmlNode xml) {
		XmlAttribute att = null;		

		att = xml.Attributes["duration"];
		// InvariantCulture makes "2.5" parse as 2.5 under any machine locale, matching how
		// SaveData writes it.
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
		
		att = xml.Attributes["timeBetweenGriffins"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out timeBetweenGriffins);
		
	}
	
	public override void SaveData(XmlWriter writer) {
		
		writer.WriteAttributeString("duration", duration.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("timeBetweenGriffins", timeBetweenGriffins.ToString(CultureInfo.InvariantCulture));
		
	}
	#endregion
}
