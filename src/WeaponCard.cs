/// <summary>
/// Describes one weapon level: timing and range values, a Damage and an optional list of effects
/// tied to firing. FireAt branches on the damage range: melee sends a DAMAGE message straight to
/// the target and creates ON_HIT and ON_FIRE effects, while ranged spawns a projectile for each
/// PROJECTILE effect and creates other ON_FIRE effects with no target. InitDamage fills a missing
/// damage from the effect list. Load, Save and Clone cover every instance field.
/// </summary>
public class WeaponCard {

	public static string TagName = "WeaponCard";
	
	public int level;
	public Damage damage;
	public float prepareTime;
	public float cooldown;
	public float minRange;
	public float maxRange;
	public System.Collections.Generic.List<EffectSheet> fireEffects;
	
	public string ToLogString(string indent = "")
	{
		string s = string.Empty;

		s = s + indent + "level: " + this.level + "\n";
		s = s + indent + "prepareTime: " + this.prepareTime + "\n";
		s = s + indent + "cooldown: " + this.cooldown + "\n";
		s = s + indent + "minRange: " + this.minRange + "\n";
		s = s + indent + "maxRange: " + this.maxRange + "\n";
		
		s = s + this.damage.ToLogString(indent + "\t");
		if (this.fireEffects != null)
		{
			s = s + indent + "fireEffects: " + this.fireEffects.Count + "\n";
		}
		
		return s;
		
	}

	public void InitDamage()
	{
		// Runs only when damage is missing and effects exist; the loop does not stop early, so the
		// last DAMAGE effect wins, and the card then shares that effect's Damage object instead of
		// copying it.
		if (this.damage == null && this.fireEffects != null) // support legacy...
		{
			
			foreach(EffectSheet eff in this.fireEffects)
			{
				
				if(eff.kind == EffectSheet.Kind.DAMAGE)
				{
					this.damage = eff.damage;
					this.damage.Initialize();
				}
			}
		}
	}
	
	/// <summary>
	/// Melee needs a non-null target to do anything, while the ranged branch runs even with a null
	/// target.
	/// </summary>
	public void FireAt(Agent target, Agent owner, object spawnPosition = null, Locator preferredLocation = null)
	{
		if(this.damage.range == Damage.DamageRange.Melee && target != null)
		{
			
			target.Receive(Message.DAMAGE, owner, this.damage , false);
			if(this.fireEffects != null)
			foreach(EffectSheet eff in this.fireEffects)
			{
				
				// In melee both ON_HIT and ON_FIRE effects are created at once, with owner passed
				// as both source arguments.
				if(eff.occurance == EffectSheet.Occurance.ON_HIT || eff.occurance == EffectSheet.Occurance.ON_FIRE)
				{
					EffectFactory.Create(eff, owner, owner, target);	
				}
			}
		}
		else if (this.damage.range == Damage.DamageRange.Ranged)
		{
			// Fills damage from the effect list before it is handed to projectiles.
			this.InitDamage();
			
			if(this.fireEffects != null)
			foreach(EffectSheet eff in this.fireEffects)
			{
				// A PROJECTILE effect spawns a projectile whatever its occurrence, and the else-if
				// keeps it from also being created as an ON_FIRE effect.
				if(eff.kind == EffectSheet.Kind.PROJECTILE)
				{
					Projectile p =  ProjectileFactory.factory.GetProjectile(eff.objectName);
					// Each projectile receives this card's Damage object itself, with the spawn
					// position and locator passed through unchanged.
					p.OnSpawn(owner, owner, target, eff, this.damage, spawnPosition, preferredLocation);
				}
				else if(eff.occurance == EffectSheet.Occurance.ON_FIRE)
				{
					EffectFactory.Create(eff, owner, owner, null);
				}
			}	
		}
	}
	
	public WeaponCard Clone()
	{
		WeaponCard result = new WeaponCard();
		
		result.level = this.level;
		// Damage and each effect are deep-cloned; a null fireEffects list stays null in the copy.
		result.damage = this.damage.Clone();
		result.prepareTime = this.prepareTime;
		result.cooldown = this.cooldown;
		result.minRange = this.minRange;
		result.maxRange = this.maxRange;
		
		if ( this.fireEffects != null )
		{
			result.fireEffects = new System.Collections.Generic.List<EffectSheet>();
			
			foreach(EffectSheet es in this.fireEffects)
			{
				result.fireEffects.Add(es.Clone());
			}
		}
		
		return result;
	}
	
	public static WeaponCard CreateFrom(System.Xml.XmlNode xml)
	{
		WeaponCard result = new WeaponCard();
		result.Load(xml);
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		System.Xml.XmlAttribute xattr = null;
		
		// Level defaults to 0 when missing or unparsable, which WeaponSheet's sort then places
		// first.
		this.level = 0;
		xattr = xml.Attributes["level"];
		if (xattr != null)
			int.TryParse(xattr.Value, out this.level);
		
		this.prepareTime = 0;
		xattr = xml.Attributes["prepareTime"];
		if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.prepareTime);
		
		this.cooldown = 0;
		xattr = xml.Attributes["cooldown"];
		if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.cooldown);
		
		this.minRange = 0;
		xattr = xml.Attributes["minRange"];
		if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.minRange);
		
		this.maxRange = 0;
		xattr = xml.Attributes["maxRange"];
		if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.maxRange);
		
		foreach (System.Xml.XmlNode child in xml.ChildNodes)
		{
			if(child.Name == Damage.TagName)
				this.damage = Damage.CreateFrom(child);
			
			if(child.Name == "fireEffects")
			{
				// Several fireEffects elements merge into one list rather than replacing each
				// other.
				if (this.fireEffects == null)
					this.fireEffects = new System.Collections.Generic.List<EffectSheet>();
				
				foreach(System.Xml.XmlNode eff in child.ChildNodes)
				{
					if(eff.Name == EffectSheet.TagName)
						this.fireEffects.Add(EffectSheet.CreateFrom(eff));
				}
			}
			
		}
		
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(WeaponCard.TagName);
				
		writer.WriteAttributeString("level", this.level.ToString());
		writer.WriteAttributeString("prepareTime", this.prepareTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("cooldown", this.cooldown.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("minRange", this.minRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("maxRange", this.maxRange.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		this.damage.Save(writer);
		// An empty list is not written, so Load reads it back as null rather than empty.
		if (this.fireEffects != null && this.fireEffects.Count != 0)
		{
			writer.WriteStartElement("fireEffects");
			
			foreach(EffectSheet effSheet in this.fireEffects)
				effSheet.Save(writer);
				
			writer.WriteEndElement();
		}
		
		writer.WriteEndElement();
	}
}
