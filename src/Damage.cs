/// <summary>
/// Holds one attack's damage settings and keeps the base physical and magic amounts apart from
/// effective amounts raised by flat and percentage bonuses. Each bonus setter clamps negative input
/// to zero and recomputes its effective value as base + flat + base × percent / 100. Load resets
/// each numeric field to its default before parsing XML attributes with the invariant culture, and
/// Save writes the same attributes back. Clone copies the settings, bonuses and effective values
/// into a new instance.
/// </summary>
[System.Serializable]
public class Damage
{
	
	public static string TagName = "Damage";
	
	/// <summary>
	/// Unmodified physical amount; Save writes this one, while physical holds the bonus-adjusted
	/// figure.
	/// </summary>
	public float baseValue;
	
	/// <summary>
	/// Effective physical damage returned by physicalDmg; the bonus setters recompute it, but
	/// Initialize and Load set it straight to baseValue, dropping bonuses until a setter runs
	/// again.
	/// </summary>
	[LitJson.JsonIgnore]
	private float physical;

	public float baseMagicValue;
	
	[LitJson.JsonIgnore]
	private float magic;

	
	public float radius;
	/// <summary>
	/// -1 is the unset value; Save writes stunTime only when it is above zero, so zero or negative
	/// values read back as -1.
	/// </summary>
	public float stunTime = -1;
	public float knockOffChance;
	/// <summary>
	/// Filled from a knockbackTime child element and saved as one; by default both ends are 0.
	/// </summary>
	public Range knockbackTime = new Range(0f, 0f);

	[LitJson.JsonIgnore]
	public bool knockback = false;
	
	
	public DamageRange range;
	public DamageImpact impact;
	
	public enum DamageImpact{
		Direct,
		Splash
	}
	
	public enum DamageRange {
		Melee,
		Ranged
	}

	
	
	/// <summary>
	/// Bonus state behind the add properties; both values are kept at zero or above by their
	/// setters.
	/// </summary>
	int _physicalIncPct = 0;
	float _physicalInc = 0.0f;
	[LitJson.JsonIgnore]
	public int addToPhysicalPct
	{
		get
		{
			return this._physicalIncPct;
		}
		set
		{
			this._physicalIncPct = value;
			if(this._physicalIncPct < 0)
			{
				this._physicalIncPct = 0;
			}
			// The 100f divisor keeps this float math; baseValue 10, flat 5 and 20 percent give 10
			// + 5 + 10 × 0.2 = 17.
			this.physical = this.baseValue + this._physicalInc + this.baseValue * (this._physicalIncPct / 100f);
		}
	}
	
	[LitJson.JsonIgnore]
	public float addToPhysical
	{
		get
		{
			return this._physicalInc;
		}
		set {
			this._physicalInc = value;
			if(this._physicalInc < 0f)
			{
				this._physicalInc = 0f;
			}
			// Same formula as the percent setter, so the order in which flat and percent bonuses
			// are set does not change the result.
			this.physical = this.baseValue + this._physicalInc + this.baseValue * (this._physicalIncPct / 100f);			
		}
	}

	int _magicIncPct = 0;
	float _magicInc = 0.0f;
	[LitJson.JsonIgnore]
	public int addToMagicPct
	{
		get
		{
			return this._magicIncPct;
		}
		set
		{
			this._magicIncPct = value;
			if(this._magicIncPct < 0)
			{
				this._magicIncPct = 0;
			}
			// For example, baseMagicValue 8, no flat bonus and 50 percent give 8 + 0 + 4 = 12.
			this.magic = this.baseMagicValue + this._magicInc + this.baseMagicValue * (this._magicIncPct / 100f);
		}
	}
	
	[LitJson.JsonIgnore]
	public float addToMagic
	{
		get
		{
			return this._magicInc;
		}
		set {
			this._magicInc = value;
			if(this._magicInc < 0f)
			{
				this._magicInc = 0f;
			}
			this.magic = this.baseMagicValue + this._magicInc + this.baseMagicValue * (this._magicIncPct / 100f);			
		}
	}
	
	[LitJson.JsonIgnore]
	public float physicalDmg { 
		get { return this.physical; } 
		set {
			this.baseValue = value;
			// Assigning the percent to itself reruns its setter, which recomputes physical from
			// the new base; with flat 5 and 20 percent, setting 20 gives 20 + 5 + 4 = 29.
			this.addToPhysicalPct = this.addToPhysicalPct;
		} }
	[LitJson.JsonIgnore]
	public float magicDmg { 
		get { return this.magic; } 
		set {
			this.baseMagicValue = value;
			// Same self-assignment, recomputing magic from the new base with the current bonuses.
			this.addToMagicPct = this.addToMagicPct;
		} }
	
	
	public string ToLogString(string indent = "")
	{
		string s = string.Empty;
		s = s + indent + "range: " + this.range + "\n";
		s = s + indent + "impact: " + this.impact + "\n";
		s = s + indent + "baseValue: " + this.baseValue + "\n";
		s = s + indent + "baseMagicValue: " + this.baseMagicValue + "\n";
		s = s + indent + "radius: " + this.radius + "\n";
		s = s + indent + "stunTime: " + this.stunTime + "\n";
		s = s + indent + "knockOffChance: " + this.knockOffChance + "\n";
		s = s + indent + "knockbackTime.min: " + this.knockbackTime.min + "\n";
		s = s + indent + "knockbackTime.max: " + this.knockbackTime.max + "\n";
				
		return s;
	}

	public Damage Clone()
	{
	
		// The nested knockbackTime initializer sets min and max on the new instance's own
		// knockbackTime rather than handing it this one's.
		Damage result = new Damage
		{
			range = this.range,
			impact = this.impact,
			baseValue = this.baseValue,
			baseMagicValue = this.baseMagicValue,
			physical = this.physical,
			magic = this.magic,
			radius = this.radius,
			stunTime = this.stunTime,
			knockOffChance = this.knockOffChance,

			_physicalIncPct = this._physicalIncPct,
			_magicIncPct = this._magicIncPct,
			_physicalInc = this._physicalInc,
			_magicInc = this._magicInc,
			
			knockbackTime = {
				min = this.knockbackTime.min,
				max = this.knockbackTime.max
			}

		};
		
		return result;
	}

	/// <summary>
	/// Resets effective values to the bases without applying the stored bonuses.
	/// </summary>
	public void Initialize() 
	{
		this.magic = this.baseMagicValue;
		this.physical = this.baseValue;
	}
	
	public static Damage CreateFrom(System.Xml.XmlNode xml)
	{
		Damage result = new Damage();
		result.Load(xml);
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
			System.Xml.XmlAttribute xattr = null;
			
			xattr = xml.Attributes["impact"];
			if (xattr != null)
			{
				// An absent attribute keeps the current value; a name outside DamageImpact makes
				// Enum.Parse throw and stops the load.
				this.impact = (DamageImpact)System.Enum.Parse(typeof(DamageImpact), xattr.Value);
			}
		
			xattr = xml.Attributes["range"];
			if (xattr != null)
			{
				this.range = (DamageRange)System.Enum.Parse(typeof(DamageRange), xattr.Value);
			}
			
			
			
			// Each field is reset first so a missing attribute gives the default; a present but
			// unparsable value becomes 0, since TryParse writes 0 on failure, which for stunTime
			// means 0 rather than -1.
			this.baseValue = 0;
			xattr = xml.Attributes["baseValue"];
			if (xattr != null)
				float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.baseValue);
			
			// Bonus fields are not reset here, so they only apply again when a bonus setter next
			// runs.
			this.physical = this.baseValue;
		
			this.baseMagicValue = 0;
			xattr = xml.Attributes["baseMagicValue"];
			if (xattr != null)
				float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.baseMagicValue);
			
			this.magic = this.baseMagicValue;
			
			
			this.radius = 0;
			xattr = xml.Attributes["radius"];
			if (xattr != null)
				float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.radius);
			
			this.stunTime = -1;
			xattr = xml.Attributes["stunTime"];
			if (xattr != null)
				float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.stunTime);
			
			this.knockOffChance = 0;
			xattr = xml.Attributes["knockOffChance"];
			if (xattr != null)
				float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.knockOffChance);
			
			// knockbackTime is not reset beforehand, so with no such child it keeps its earlier
			// values.
			foreach (System.Xml.XmlNode child in xml.ChildNodes)
			{
				if( child.Name == "knockbackTime")
					this.knockbackTime.Load(child);
			}
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(Damage.TagName);
		
		// Enum values go out as names, which Load reads back through Enum.Parse.
		writer.WriteAttributeString("range", this.range.ToString());
		writer.WriteAttributeString("impact", this.impact.ToString());
		writer.WriteAttributeString("baseValue", this.baseValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("baseMagicValue", this.baseMagicValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("radius", this.radius.ToString(System.Globalization.CultureInfo.InvariantCulture));
		if (stunTime > 0)
			writer.WriteAttributeString("stunTime", this.stunTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("knockOffChance", this.knockOffChance.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		this.knockbackTime.Save(writer, "knockbackTime");
		
		writer.WriteEndElement();
	}
}
