/*
 * Describes one effect (which kinds it combines, when it occurs, how many copies it spawns and
 * where it is placed) and moves it to and from XML. Load reads the attributes of an element and
 * parses Damage and TraitModifier children only when kind carries the matching flag. Save writes
 * the same attributes and children back, with floats in invariant culture so Load can read them.
 * Clone gives an independent copy, deep-copying damage and modifier through their own Clone.
 */
using UnityEngine;
using System.Xml;
using LitJson;
using System.Globalization;

[System.Serializable]
public class EffectSheet {
	public Kind kind;
	public Occurance occurance;
	public int copies = 1;
	public float timeBetweenCopies;

	public string objectName = string.Empty;
	public int level = 1;
	public float lifeTime;
	public bool selfSustained = true;
	public Location location = Location.TARGET;
	public Locator.Location locatorKind;
	public bool useTagOrientation = false;

	public bool attachedToTag = true;
	public bool selfOrientToCamera = false;

	public Damage damage;
	public TraitModifier modifier;

	/// <summary>
	/// Shared empty sheet; JsonIgnore keeps this static out of JSON output.
	/// </summary>
	[JsonIgnore] public static readonly EffectSheet nil = new EffectSheet();

	[JsonIgnore] public static string TagName = "EffectSheet";

	/// <summary>
	/// Flags can be combined, e.g. VISUAL | DAMAGE is 0x5; Load and Save test the DAMAGE and
	/// MODIFIER bits to decide whether child elements are read or written.
	/// </summary>
	[System.Flags]
	public enum Kind
	{
		NONE		= 0,
		VISUAL		= 0x00000001,
		SOUND		= 0x00000002,
		DAMAGE		= 0x00000004,
		OBJECT		= 0x00000008,
		MODIFIER	= 0x00000010,
		PROJECTILE	= 0x00000020,
		INHERITED_DAMAGE = 0x00000040,
		AGENT    = 0x00000080,
		ANIMATION_MINION = 0x00000100,
		ANIMATION = 0x00000200,
		ANIMATION_FLOOR = 0x00000400,
		CAMERA_SHAKE = 0x00000800,
	}

	///
	/// Determin what it the bearing point for the effect.
	/// Most will have multiple types, but at the last one will be enacted.
	/// If only a tag location is used, the last one is the default location.
	[System.Flags]
	public enum Location {
		PARENT			= 0x00000001,
		TARGET			= 0x00000002,
		PARENT_TAG		= 0x00000004,
		TARGET_TAG		= 0x00000008,
		PARENT_POS		= 0x00000010,
		TARGET_POS		= 0x00000020,
		ABSOLUTE_POSITIION  = 0x00000040,
		GRAND_PARENT  = 0x00000080,
		GRAND_PARENT_POS = 0x00000100,
		FOLLOW_PARENT_TAG = 0x00000200,
		FOLLOW_TARGET_TAG = 0x00000400,
	}

	public enum Occurance {
		ON_BIRTH,
		ON_DEATH,
		ON_CAST_START,
		ON_CAST_END,
		ON_DISPOSE,
		ON_HIT,
		ON_FIRE,
		ON_DECOMPOSE,
		ON_STUN,
		ON_DEATH_OF_ANY_KIND,
		ON_RESURECT,
		ON_INVULNERABILITY,
		ON_FALL_FROM_TOWER, ON_SPAWN, ON_START
	}

	/// <summary>
	/// Value fields and strings are copied directly; damage and modifier are cloned so edits to the
	/// copy do not reach this sheet.
	/// </summary>
	public EffectSheet Clone() {
		EffectSheet copy = new EffectSheet();

		copy.kind = kind;
		copy.occurance = occurance;
		copy.copies = copies;
		copy.timeBetweenCopies = timeBetweenCopies;

		copy.objectName = objectName;
		copy.level = level;
		copy.lifeTime = lifeTime;
		copy.selfSustained = selfSustained;
		copy.location = location;
		copy.locatorKind = locatorKind;
		copy.useTagOrientation = useTagOrientation;

		copy.attachedToTag = attachedToTag;
		copy.selfOrientToCamera = selfOrientToCamera;

		if(this.damage != null)
			copy.damage = this.damage.Clone();
		if(this.modifier != null)
			copy.modifier = this.modifier.Clone();

		return copy;
	}


	public static EffectSheet CreateFrom( XmlNode xml) {
		EffectSheet sheet = new EffectSheet();
		sheet.Load( xml);
		return sheet;
	}

	public void Load( XmlNode xml)
	{

		XmlAttribute attrib = null;
		attrib = xml.Attributes["kind"];
		if( attrib != null) {
			// Enum.Parse accepts comma-separated names such as "VISUAL, DAMAGE", which is the form
			// Kind.ToString produces in Save for combined flags; an unknown name throws.
			kind = (Kind)System.Enum.Parse( typeof(Kind), attrib.Value);

		}

		attrib = xml.Attributes["occurance"];
		if( attrib != null) {
			occurance = (Occurance) System.Enum.Parse(typeof(Occurance), attrib.Value);
		}

		// Resetting before parsing stops a reused sheet from keeping old values when the attribute
		// is absent. A failed TryParse writes 0, so copies="abc" yields 0, not 1.
		copies = 1;
		attrib = xml.Attributes["copies"];
		if( attrib != null) {
			int.TryParse( attrib.Value, out copies);
		}

		timeBetweenCopies = 0;
		attrib = xml.Attributes["timeBetweenCopies"];
		if( attrib != null) {
			// Invariant culture means "0.5" parses the same on every locale and matches what Save
			// writes.
			float.TryParse( attrib.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out timeBetweenCopies);
		}

		objectName = string.Empty;
		attrib = xml.Attributes["objectName"];
		if( attrib != null) {
			objectName = attrib.Value;
		}

		level = 1;
		attrib = xml.Attributes["level"];
		if( attrib != null) {
			int.TryParse( attrib.Value, out level);
		}

		lifeTime = 0;
		attrib = xml.Attributes["lifeTime"];
		if( attrib != null) {
			float.TryParse( attrib.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out lifeTime);
		}

		// A failed bool.TryParse sets false, so an unreadable value overrides the default of true.
		selfSustained = true;
		attrib = xml.Attributes["selfSustained"];
		if( attrib != null) {
			bool.TryParse( attrib.Value, out selfSustained);
		}

		// Unlike most fields, kind, occurance, location and locatorKind are not reset, so an
		// absent attribute keeps the current value; on a new sheet from CreateFrom that is the
		// field initializer, e.g. TARGET.
		attrib = xml.Attributes["location"];
		if( attrib != null) {
			location = (Location)System.Enum.Parse( typeof(Location), attrib.Value);
		}

		attrib = xml.Attributes["locatorKind"];
		if( attrib != null) {
			locatorKind =  (Locator.Location)System.Enum.Parse( typeof(Locator.Location), attrib.Value);
		}

		attrib = xml.Attributes["useTagOrientation"];
		useTagOrientation = false;
		if( attrib != null) {
			bool.TryParse( attrib.Value, out useTagOrientation);
		}

		attrib = xml.Attributes["attachedToTag"];
		attachedToTag = true;
		if( attrib != null) {
			bool.TryParse( attrib.Value, out attachedToTag);
		}

		attrib = xml.Attributes["selfOrientToCamera"];
		selfOrientToCamera = false;
		if( attrib != null) {
			bool.TryParse( attrib.Value, out selfOrientToCamera);
		}

		// With several Damage children the last one wins; without the DAMAGE flag the children are
		// ignored and any existing damage is left as it was.
		if( (kind & Kind.DAMAGE) != 0) {
			foreach( XmlNode node in xml.ChildNodes) {
				if( node.Name == Damage.TagName) {
					damage = Damage.CreateFrom( node);
				}
			}
		}

		if( (kind & Kind.MODIFIER) != 0) {
			foreach( XmlNode node in xml.ChildNodes) {
				if( node.Name == TraitModifier.TagName) {
					modifier = TraitModifier.CreateFromXml( node);
				}
			}
		}
	}

	/// <summary>
	/// Every attribute is written even at its default, so Load never has to rely on its fallbacks
	/// for a saved sheet.
	/// </summary>
	public void Save( XmlWriter writer) {

		writer.WriteStartElement( TagName);
		writer.WriteAttributeString( "kind", kind.ToString());
		writer.WriteAttributeString( "occurance", occurance.ToString());

		writer.WriteAttributeString( "copies", copies.ToString());
		writer.WriteAttributeString( "timeBetweenCopies", timeBetweenCopies.ToString(CultureInfo.InvariantCulture));

		writer.WriteAttributeString( "objectName", objectName);
		writer.WriteAttributeString( "level", level.ToString());
		writer.WriteAttributeString( "lifeTime", lifeTime.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString( "selfSustained", selfSustained.ToString());

		writer.WriteAttributeString( "location", location.ToString());
		writer.WriteAttributeString( "locatorKind", locatorKind.ToString());
		writer.WriteAttributeString( "useTagOrientation", useTagOrientation.ToString());

		writer.WriteAttributeString( "attachedToTag", attachedToTag.ToString());
		writer.WriteAttributeString( "selfOrientToCamera", selfOrientToCamera.ToString());

		// Same flag test as Load, so a damage object on a sheet without the DAMAGE flag is dropped
		// on a save and load round trip.
		if( (kind & Kind.DAMAGE) != 0 && damage != null) {
			damage.Save( writer);
		}

		if( (kind & Kind.MODIFIER) != 0 && modifier != null) {
			modifier.Save( writer);
		}

		writer.WriteEndElement();
	}
}
