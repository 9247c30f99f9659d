/*
 * Adds flat and percent bonuses to a Damage's addTo fields while the modifier runs, and takes them
 * back on Stop. Load reads the four bonuses from XML attributes and SaveData writes them back.
 * Start picks the damage to raise. The applied flag limits Apply to a single addition however
 * often Update calls it, so Stop subtracts the bonuses exactly once.
 */
using System.Xml;
using LitJson;
using System.Globalization;

// raises a damage (a character's weapon damage when none is given) while it lasts
public class DamageModifier : TraitModifier
{
	[JsonIgnore] public Damage damage;
	public float physical;
	public int physicalPct;
	public float magic;
	public int magicPct;

	bool applied;

	public override void Load(XmlNode xml)
	{
		base.Load(xml);
		XmlAttribute att = xml.Attributes["physical"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out physical);
		att = xml.Attributes["physicalPct"];
		if (att != null) int.TryParse(att.Value, out physicalPct);
		att = xml.Attributes["magic"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out magic);
		att = xml.Attributes["magicPct"];
		if (att != null) int.TryParse(att.Value, out magicPct);
	}

	protected override void SaveData(XmlWriter writer)
	{
		writer.WriteAttributeString("physical", physical.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("physicalPct", physicalPct.ToString());
		writer.WriteAttributeString("magic", magic.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("magicPct", magicPct.ToString());
	}

	public override void Start(Agent agent)
	{
		base.Start(agent);
		// With no damage set, a Character's current weapon damage is used; for other agents damage
		// stays null until one is assigned, and Apply keeps waiting.
		if (damage == null && agent is Character)
			damage = ((Character)agent).currentWeapon.damage;
		Apply();
	}

	// the damage may be handed over after the start
	public override void Update()
	{
		Apply();
		base.Update();
	}

	void Apply()
	{
		if (applied || damage == null)
			return;
		damage.addToPhysical += physical;
		damage.addToPhysicalPct += physicalPct;
		damage.addToMagic += magic;
		damage.addToMagicPct += magicPct;
		applied = true;
	}

	public override void Stop()
	{
		// Only a modifier that has applied its bonuses takes them off, so stopping before any
		// damage arrived leaves nothing to undo.
		if (applied)
		{
			damage.addToPhysical -= physical;
			damage.addToPhysicalPct -= physicalPct;
			damage.addToMagic -= magic;
			damage.addToMagicPct -= magicPct;
			applied = false;
		}
		base.Stop();
	}
}
