/*
 * Holds one floor combo's configuration: what kind of target it modifies, which floor kind it
 * works near, its level, reach and stack values, and lists of trait modifiers and effect sheets.
 * CreateFrom builds a new instance and fills it through Load, which reads attributes from an XML
 * node and then walks its child nodes. Save writes the same attributes and children back as a
 * single TagName element. The typed Clone copies fields through CopyBaseDataTo, while the
 * interface Clone hands back the same instance.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

[Serializable]
public class FloorCombo : TabTale.IConfigData
{
	// Enums
	//
	public enum ModifyWhat
	{
		NONE,
		FLOOR,
		MINION,
		HERO,
		HERO_WEAPON,
		PROJECTILE
	}
	public enum Relation { Equal, Stronger, Weaker, Different }

	// Variables
	//
	public string name = string.Empty;
	public int level = 1;
	public Floor owner;
	[HideInInspector]
	public Floor myFloor;
	public ModifyWhat modifyWhat = FloorCombo.ModifyWhat.NONE;

	public int upperReach;
	// Lower reach is the height of an agent stepping down from this floor
	public int lowerReach;
	// how many agents of the same type can stack at one waypoint
	// on this floor - number of wp's should be taken into account
	public int stackLevel;
	// The Floor kind this modifier relates to.
	public Floor.Kind worksNear = Floor.Kind.ROOF;


	public List<TraitModifier> modifiers;
	public List<EffectSheet> effects;

	// Static variables
	//
	public static string RootTagName = "FloorCombos";
	/// <summary>
	/// Save writes each combo as an element with this name.
	/// </summary>
	public static string TagName = "FloorCombo";

	/*
    IConfig specific methods
    */
	
	TabTale.IConfigData TabTale.IConfigData.Clone()
	{
		// The interface path returns this same object, so changes made through the result also
		// change the source; the typed Clone below builds a new object.
		Debug.LogWarning("Tried to Clone FloorCombo, got a reference instead (Clone isn't implemented)");
		return this;
	}
	
	/// <summary>
	/// A subclass can override this and reuse CopyBaseDataTo for the shared fields.
	/// </summary>
	public virtual FloorCombo Clone()
	{
		FloorCombo newCombo = new FloorCombo();
		CopyBaseDataTo(newCombo);
		
		return newCombo;
	}
	
	/// <summary>
	/// The modifier and effect lists are assigned by reference, so a clone and its source share
	/// them and adding to one list shows in both; myFloor is not copied.
	/// </summary>
	protected void CopyBaseDataTo(FloorCombo targetCombo)
	{
		targetCombo.owner = owner;
		targetCombo.name = name;
		targetCombo.level = level;
		targetCombo.modifyWhat = modifyWhat;
		targetCombo.worksNear = worksNear;
		targetCombo.upperReach = upperReach;
		targetCombo.lowerReach = lowerReach;
		targetCombo.stackLevel = stackLevel;
		targetCombo.modifiers = modifiers;
		targetCombo.effects = effects;
	}
	
	public string GetTableName()
	{
		return "floorCombo_Config";
	}

	public string GetId()
	{
		// The id is the name, which stays empty when the XML has no name attribute.
		return name;
	}

	/*
    Serialization methods
    */
	public static FloorCombo CreateFrom(XmlNode xml)
	{
		FloorCombo newCombo = new FloorCombo();

		newCombo.Load(xml);

		return newCombo;
	}

	public void Load(XmlNode xml)
	{
		// Missing name, modifyWhat and worksNear attributes keep the current values, while the
		// four numeric fields are reset to 0 before they are read.
		XmlAttribute attribute = null;

		attribute = xml.Attributes["name"];
		if (attribute != null)
		{
			name = attribute.Value;
		}

		attribute = xml.Attributes["modifyWhat"];
		if (attribute != null)
		{
			// Enum.Parse matches the enum member name and throws if the text names no member.
			modifyWhat = (ModifyWhat)ModifyWhat.Parse(typeof(ModifyWhat),attribute.Value);
		}

		attribute = xml.Attributes["worksNear"];
		if (attribute != null)
		{
			worksNear = (Floor.Kind)Floor.Kind.Parse(typeof(Floor.Kind),attribute.Value);
		}

		// With no level attribute the result is 0, not the field initializer's 1; TryParse also
		// writes 0 when the text is not a whole number, so "abc" gives 0.
		level = 0;
		attribute = xml.Attributes["level"];
		if (attribute != null)
		{
			int.TryParse(attribute.Value,out level);
		}

		upperReach = 0;
		attribute = xml.Attributes["upperReach"];
		if (attribute != null)
		{
			int.TryParse(attribute.Value,out upperReach);
		}

		lowerReach = 0;
		attribute = xml.Attributes["lowerReach"];
		if (attribute != null)
		{
			int.TryParse(attribute.Value,out lowerReach);
		}

		stackLevel = 0;
		attribute = xml.Attributes["stackLevel"];
		if (attribute != null)
		{
			int.TryParse(attribute.Value,out stackLevel);
		}

		// The modifier list is created on the first child node of any kind, so a node with only
		// effect children still ends with an empty, non-null modifier list. Items are appended, so
		// loading into an already filled combo adds to its lists.
		foreach (XmlNode subNode in xml.ChildNodes)
		{
			if (modifiers == null)
			{
				modifiers = new List<TraitModifier>();
			}

			if (subNode.Name == TraitModifier.TagName)
			{
				TraitModifier.Kind modType = TraitModifier.Kind.NONE;

				// A modifier element with no kind attribute is skipped, as is one for which
				// CreateFromKind returns null.
				attribute = subNode.Attributes["kind"];
				if (attribute != null)
				{
					modType = (TraitModifier.Kind)TraitModifier.Kind.Parse(typeof(TraitModifier.Kind),attribute.Value);
					TraitModifier newModifier = TraitModifier.CreateFromKind(modType);
					if (newModifier != null)
					{
						newModifier.Load(subNode);
						modifiers.Add(newModifier);
					}
				}
			}
			else if (subNode.Name == EffectSheet.TagName)
			{
				if (effects == null)
				{
					effects = new List<EffectSheet>();
				}

				EffectSheet effectSheet = EffectSheet.CreateFrom(subNode);
				effects.Add(effectSheet);
			}
		}
	}
	
	public void Save(XmlWriter writer)
	{
		// All seven attributes are written even at default values, then the modifier children,
		// then the effect children; Load reads the children in whatever order they appear.
		writer.WriteStartElement(TagName);
		
		writer.WriteAttributeString("name",name);			
		writer.WriteAttributeString("modifyWhat",modifyWhat.ToString());
		writer.WriteAttributeString("worksNear",worksNear.ToString());
		writer.WriteAttributeString("level",level.ToString());
		writer.WriteAttributeString("upperReach",upperReach.ToString());
		writer.WriteAttributeString("lowerReach",lowerReach.ToString());
		writer.WriteAttributeString("stackLevel",stackLevel.ToString());
		
		if (modifiers != null && modifiers.Count > 0)
		{
			foreach(TraitModifier modifier in modifiers)
			{
				modifier.Save(writer);
			}
		}

		if (effects != null && effects.Count > 0)
		{
			foreach(EffectSheet effect in effects)
			{
				effect.Save(writer);
			}
		}

		writer.WriteEndElement();
	}
}
