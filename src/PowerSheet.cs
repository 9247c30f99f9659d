/*
 * Holds the data every power sheet shares (kind, level, cooldown) and builds the matching subclass
 * from XML. CreateFrom maps the kind attribute to its subclass and stamps the kind on it,
 * returning null for NONE. Load then reads level and cooldown and hands the node to LoadData for
 * the subclass's own fields. FireAt restarts the cooldown, and Update counts it down by the game's
 * frame time, never below zero. The sheets are config data of the powerSheet_Config table,
 * identified by their kind's name.
 */
using System;
using System.Xml;
using TabTale;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Base of the hero's and barons' powers: one sheet per kind and level.
/// </summary>
public abstract class PowerSheet : IConfigData
{
	public enum Kind
	{
		NONE,
		SLIDE,
		SHOCKWAVE,
		GRIFFIN_STORM,
		TELEPORT,
		STAB,
		LIGHTNING_BALL,
		AVOIDANCE_POWER,
		BARON_LIGHTNING,
		BARON_SPAWN_IMP,
		BARON_TREMOR,
		BARON_VAMPIRE_BREATH,
		// the first hero's own power, the one the tutorial gives
		HERO_POWER = SLIDE,
	}

	public Kind kind;
	public int level;
	public float cooldown;
	public float cooldownLeft;

	public virtual void Init() { }

	public abstract PowerSheet Clone();

	/// <summary>
	/// Copies kind, level and cooldown but not cooldownLeft, so a cooldown running on this sheet
	/// does not carry over to the clone.
	/// </summary>
	public void CloneBaseData(PowerSheet clone)
	{
		clone.kind = kind;
		clone.level = level;
		clone.cooldown = cooldown;
	}

	public virtual void FireAt(Agent target, Agent owner)
	{
		cooldownLeft = cooldown;
	}

	public void Update()
	{
		if (cooldownLeft > 0)
			cooldownLeft = Mathf.Max(0, cooldownLeft - Game.deltaTime);
	}

	public static PowerSheet CreateFrom(XmlNode xml)
	{
		// Enum.Parse throws on a name outside Kind, and the name HERO_POWER parses to SLIDE.
		return Create((Kind)Enum.Parse(typeof(Kind), xml.Attributes["kind"].Value));
	}

	static PowerSheet Create(Kind kind)
	{
		PowerSheet sheet = null;
		switch (kind)
		{
			case Kind.SLIDE: sheet = new SlidePower(); break;
			case Kind.SHOCKWAVE: sheet = new ShockWavePower(); break;
			case Kind.GRIFFIN_STORM: sheet = new GriffinStormPower(); break;
			case Kind.TELEPORT: sheet = new TeleportPower(); break;
			case Kind.STAB: sheet = new StabPower(); break;
			case Kind.LIGHTNING_BALL: sheet = new LightningBallPower(); break;
			case Kind.AVOIDANCE_POWER: sheet = new AvoidancePower(); break;
			case Kind.BARON_LIGHTNING: sheet = new BaronLightningPower(); break;
			case Kind.BARON_SPAWN_IMP: sheet = new BaronImpPower(); break;
			case Kind.BARON_TREMOR: sheet = new BaronTremorPower(); break;
			case Kind.BARON_VAMPIRE_BREATH: sheet = new BaronVampireBreathPower(); break;
			default: return null;
		}
		sheet.kind = kind;
		return sheet;
	}

	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["level"];
		if (att != null) int.TryParse(att.Value, out level);
		att = xml.Attributes["cooldown"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out cooldown);
		LoadData(xml);
	}

	public virtual void LoadData(XmlNode xml) { }

	public virtual void SaveData(XmlWriter writer) { }

	public string GetTableName()
	{
		return "powerSheet_Config";
	}

	public string GetId()
	{
		return kind.ToString();
	}

	IConfigData IConfigData.Clone()
	{
		return Clone();
	}
}
