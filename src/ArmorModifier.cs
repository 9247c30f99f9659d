/*
 * Adds armor and magic armor to an agent's traits for the modifier's lifetime and saves the
 * amounts as XML attributes. Start records what it added, and Stop subtracts exactly those
 * records, even after Stack has moved another modifier's amounts onto this one.
 */
using System.Xml;
using UnityEngine;

// adds armor (percent of damage taken away) while it lasts
public class ArmorModifier : TraitModifier
{
	public int armor;
	public int magicArmor;

	/// <summary>
	/// Amount this instance still owes back on Stop; it is zero once stopped or after another
	/// modifier has stacked it away.
	/// </summary>
	int addedArmor;
	int addedMagicArmor;

	public override void Load(XmlNode xml)
	{
		base.Load(xml);
		XmlAttribute att = xml.Attributes["armor"];
		if (att != null) int.TryParse(att.Value, out armor);
		att = xml.Attributes["magicArmor"];
		if (att != null) int.TryParse(att.Value, out magicArmor);
	}

	protected override void SaveData(XmlWriter writer)
	{
		writer.WriteAttributeString("armor", armor.ToString());
		writer.WriteAttributeString("magicArmor", magicArmor.ToString());
	}

	public override void Start(Agent agent)
	{
		base.Start(agent);
		addedArmor = armor;
		addedMagicArmor = magicArmor;
		agent.traits.armor += armor;
		agent.traits.magicArmor += magicArmor;
	}

	// takes over another armor modifier started on the same agent, so that one Stop takes both back
	public void Stack(TraitModifier other, bool keepLonger)
	{
		ArmorModifier otherArmor = (ArmorModifier)other;
		addedArmor += otherArmor.addedArmor;
		addedMagicArmor += otherArmor.addedMagicArmor;
		// Zeroing the other modifier's records stops its later Stop from subtracting the same
		// armor a second time.
		otherArmor.addedArmor = 0;
		otherArmor.addedMagicArmor = 0;
		if (keepLonger)
			lifeTime = Mathf.Max(lifeTime, other.lifeTime);
	}

	public override void Stop()
	{
		if (agent != null)
		{
			agent.traits.armor -= addedArmor;
			agent.traits.magicArmor -= addedMagicArmor;
		}
		addedArmor = 0;
		addedMagicArmor = 0;
		base.Stop();
	}
}
