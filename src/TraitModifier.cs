/*
 * Builds a timed trait change from its kind or from XML, using a subclass for DAMAGE and ARMOR;
 * Start binds it to an agent, Update counts its lifetime down and Stop undoes it. This class
 * itself applies only HEALTH.
 */
using System;
using System.Xml;
using LitJson;
using UnityEngine;
using System.Globalization;

// a change to an agent's traits for a time (PositiveInfinity: the whole battle); HEALTH raises the base health
[Serializable]
public class TraitModifier
{
	public enum Kind
	{
		NONE,
		DAMAGE,
		ARMOR,
		HEALTH,
	}

	[JsonIgnore] public static string TagName = "TraitModifier";

	public Kind kind;
	public float lifeTime = float.PositiveInfinity;
	public float change;
	public float percentChange;
	[JsonIgnore] public bool finished;

	protected Agent agent;
	/// <summary>
	/// The health Start added, kept so Stop takes back that exact amount.
	/// </summary>
	float addedHealth;

	public static TraitModifier CreateFromKind(Kind kind)
	{
		TraitModifier modifier = null;
		switch (kind)
		{
			case Kind.DAMAGE: modifier = new DamageModifier(); break;
			case Kind.ARMOR: modifier = new ArmorModifier(); break;
			case Kind.HEALTH: modifier = new TraitModifier(); break;
			// NONE, or any other value, gives null.
			default: return null;
		}
		modifier.kind = kind;
		return modifier;
	}

	public static TraitModifier CreateFromXml(XmlNode xml)
	{
		// Throws if the kind attribute is missing or names no Kind; NONE yields null and nothing
		// is loaded.
		TraitModifier modifier = CreateFromKind((Kind)Enum.Parse(typeof(Kind), xml.Attributes["kind"].Value));
		if (modifier != null)
			modifier.Load(xml);
		return modifier;
	}

	public virtual void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["lifeTime"];
		// A lifeTime that fails to parse falls back to infinity; change and percentChange fall to
		// 0 instead.
		if (att != null && !float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out lifeTime))
			lifeTime = float.PositiveInfinity;
		att = xml.Attributes["change"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out change);
		att = xml.Attributes["percentChange"];
		if (att != null) float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out percentChange);
	}

	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("kind", kind.ToString());
		writer.WriteAttributeString("lifeTime", lifeTime.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("change", change.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("percentChange", percentChange.ToString(CultureInfo.InvariantCulture));
		// Lets a subclass add its own content inside the same element.
		SaveData(writer);
		writer.WriteEndElement();
	}

	protected virtual void SaveData(XmlWriter writer)
	{
	}

	// copies a sheet's modifier, before it is started
	public TraitModifier Clone()
	{
		return (TraitModifier)MemberwiseClone();
	}

	public virtual void Start(Agent agent)
	{
		this.agent = agent;
		if (kind == Kind.HEALTH)
		{
			// E.g. change 20, percentChange 10 and baseHealth 300 give 20 + 30 = 50, added to
			// both, so the base becomes 350.
			addedHealth = change + percentChange / 100f * agent.traits.baseHealth;
			agent.traits.baseHealth += addedHealth;
			agent.traits.health += addedHealth;
		}
	}

	public virtual void Update()
	{
		lifeTime -= Game.deltaTime;
		if (lifeTime <= 0)
			finished = true;
	}

	public virtual void Stop()
	{
		// Zero means there is nothing to take back, so a repeated Stop does nothing; health is
		// then capped at the lowered base, 340 dropping to 300 while a wounded 200 stays.
		if (kind == Kind.HEALTH && addedHealth != 0)
		{
			agent.traits.baseHealth -= addedHealth;
			agent.traits.health = Mathf.Min(agent.traits.health, agent.traits.baseHealth);
			addedHealth = 0;
		}
		finished = true;
	}
}
