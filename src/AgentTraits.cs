/*
 * Holds an agent's numeric and flag traits, reads them from the attributes of an XML node, writes
 * them back as a single element, copies them and dumps them as readable text. Float traits start
 * at negative infinity, which marks them as not given. Load turns that marker into derived
 * defaults: base and max health come from health, and base speed comes from speed. CreateFrom is
 * the usual way to build an instance from XML. Load can also overlay attributes onto an instance
 * that is already filled.
 */
using UnityEngine;
using System.Xml;


[System.Serializable]
public class AgentTraits
{
    /// <summary>
    /// Negative infinity means "not set". Load's defaulting checks for exactly this value, so a
    /// float trait given no attribute stays at negative infinity unless Load derives it.
    /// </summary>
    public float speed = float.NegativeInfinity;
    public float baseSpeed = float.NegativeInfinity;
    public float health = float.NegativeInfinity;
    public float baseHealth = float.NegativeInfinity;
    public float maxHealth = float.NegativeInfinity;
    public float slideDown = float.NegativeInfinity;
    public float lifetime = float.NegativeInfinity;
    public float staytime = float.NegativeInfinity;
    public float actTime = float.NegativeInfinity;
    public float selfHealDelay = float.NegativeInfinity;
    public float selfHealPerSec = float.NegativeInfinity;
    /// <summary>
    /// These ints and bools have no "not set" marker. They default to 0 or false, so a missing
    /// attribute and an explicit 0 or false look the same.
    /// </summary>
    public int armor;
    public int magicArmor;
    public bool fixedFeet = false;
    public bool immuneToFall = false;
    public float cooldown = float.NegativeInfinity;
    public bool survivesImpact;
    public bool unblockable;
    public bool assignedToFloor;
    public bool immuneToKnockback = false;
    public bool affectedByFloorCombo;
    public int allowedStepsBelowGround = 0;
    /// <summary>
    /// Load does not read this flag, Save does not write it, and Clone does not set it, so an
    /// instance it creates starts at true.
    /// </summary>
    public bool validTarget = true;


    /// <summary>
    /// Save uses this as the XML element name. It is static and writable, so changing it changes
    /// the element name for every later Save.
    /// </summary>
    public static string TagName = "AgentTraits";
    /// <summary>
    /// Builds a new instance from this one's fields through an object initializer. Every field is a
    /// value type, so later edits to the copy do not reach the original.
    /// </summary>
    public AgentTraits Clone()
    {
        return new AgentTraits
        {
            speed = speed,
            baseSpeed = baseSpeed,
            health = health,
            baseHealth = baseHealth,
            maxHealth = maxHealth,
            slideDown = slideDown,
            lifetime = lifetime,
            staytime = staytime,
            actTime = actTime,
            selfHealDelay = selfHealDelay,
            selfHealPerSec = selfHealPerSec,
            armor = armor,
            magicArmor = magicArmor,
            fixedFeet = fixedFeet,
            immuneToFall = immuneToFall,
            cooldown = cooldown,
            survivesImpact = survivesImpact,
            unblockable = unblockable,
            assignedToFloor = assignedToFloor,
            immuneToKnockback = immuneToKnockback,
            affectedByFloorCombo = affectedByFloorCombo,        
            allowedStepsBelowGround = allowedStepsBelowGround 
       };
    }

    /// <summary>
    /// Puts indent before each trait line but not before the "Traits" header. This lets a caller
    /// nest the block under its own heading. Values use default ToString, so unset floats show the
    /// runtime's negative infinity text.
    /// </summary>
    public string ToLogString(string indent = "")
    {
        string s = "";
        s += "Traits\n";
        s += indent + "speed: " + speed + "\n";
        s += indent + "baseSpeed: " + baseSpeed + "\n";
        s += indent + "health: " + health + "\n";
        s += indent + "baseHealth: " + baseHealth + "\n";
        s += indent + "maxHealth: " + maxHealth + "\n";
        s += indent + "slideDown: " + slideDown + "\n";
        s += indent + "lifetime: " + lifetime + "\n";
        s += indent + "staytime: " + staytime + "\n";
        s += indent + "actTime: " + actTime + "\n";
        s += indent + "selfHealDelay: " + selfHealDelay + "\n";
        s += indent + "selfHealPerSec: " + selfHealPerSec + "\n";
        s += indent + "armor: " + armor + "\n";
        s += indent + "magicArmor: " + magicArmor + "\n";
        s += indent + "fixedFeet: " + fixedFeet + "\n";
        s += indent + "immuneToFall: " + immuneToFall + "\n";
        s += indent + "cooldown: " + cooldown + "\n";
        s += indent + "survivesImpact: " + survivesImpact + "\n";
        s += indent + "unblockable: " + unblockable + "\n";
        s += indent + "assignedToFloor: " + assignedToFloor + "\n";
        s += indent + "immuneToKnockback: " + immuneToKnockback + "\n";
        s += indent + "affectedByFloorCombo: " + affectedByFloorCombo + "\n";
        s += indent + "allowedStepsBelowGround: " + allowedStepsBelowGround + "\n";
        return s;
    }

    /// <summary>
    /// Starts from a fresh instance, so every attribute the node lacks keeps its field default
    /// before Load derives health and speed defaults.
    /// </summary>
    public static AgentTraits CreateFrom(XmlNode xml)
    {
        var s = new AgentTraits();
        s.Load(xml);
        return s;
    }

    /// <summary>
    /// Only attributes that are present change a field, so calling this on an already filled
    /// instance overlays them. The one exception is allowedStepsBelowGround, which is reset first.
    /// A null xml or a node without attributes throws on the first lookup.
    /// </summary>
    public void Load(XmlNode xml)
    {
        XmlAttribute attrib=null;

        attrib = xml.Attributes["speed"];
        // TryParse writes its out argument even when it fails. An attribute that is present but
        // unparsable therefore sets the field to 0 or false, not back to the "not set" marker.
        // Parsing uses the current culture.
        if (attrib != null)
            float.TryParse(attrib.Value, out speed);
        attrib = xml.Attributes["baseSpeed"];
        if (attrib != null)
            float.TryParse(attrib.Value, out baseSpeed);
        attrib = xml.Attributes["health"];
        if (attrib != null)
            float.TryParse(attrib.Value, out health);
        attrib = xml.Attributes["baseHealth"];
        if (attrib != null)
            float.TryParse(attrib.Value, out baseHealth);
        attrib = xml.Attributes["maxHealth"];
        if (attrib != null)
            float.TryParse(attrib.Value, out maxHealth);
        attrib = xml.Attributes["slideDown"];
        if (attrib != null)
            float.TryParse(attrib.Value, out slideDown);
        attrib = xml.Attributes["lifetime"];
        if (attrib != null)
            float.TryParse(attrib.Value, out lifetime);
        attrib = xml.Attributes["staytime"];
        if (attrib != null)
            float.TryParse(attrib.Value, out staytime);
        attrib = xml.Attributes["actTime"];
        if (attrib != null)
            float.TryParse(attrib.Value, out actTime);
        attrib = xml.Attributes["selfHealDelay"];
        if (attrib != null)
            float.TryParse(attrib.Value, out selfHealDelay);
        attrib = xml.Attributes["selfHealPerSec"];
        if (attrib != null)
            float.TryParse(attrib.Value, out selfHealPerSec);
        attrib = xml.Attributes["armor"];
        if (attrib != null)
            int.TryParse(attrib.Value, out armor);
        attrib = xml.Attributes["magicArmor"];
        if (attrib != null)
            int.TryParse(attrib.Value, out magicArmor);
        attrib = xml.Attributes["fixedFeet"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out fixedFeet);
        attrib = xml.Attributes["immuneToFall"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out immuneToFall);
        attrib = xml.Attributes["cooldown"];
        if (attrib != null)
            float.TryParse(attrib.Value, out cooldown);
        attrib = xml.Attributes["survivesImpact"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out survivesImpact);
        attrib = xml.Attributes["unblockable"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out unblockable);
        attrib = xml.Attributes["assignedToFloor"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out assignedToFloor);
        attrib = xml.Attributes["immuneToKnockback"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out immuneToKnockback);      
        attrib = xml.Attributes["affectedByFloorCombo"];
        if (attrib != null)
            bool.TryParse(attrib.Value, out affectedByFloorCombo);
        // Unlike the other traits, this one returns to 0 whenever its attribute is absent, even
        // when Load overlays an existing instance.
        allowedStepsBelowGround = 0;
        attrib = xml.Attributes["allowedStepsBelowGround"];
        if (attrib != null)
            int.TryParse(attrib.Value, out allowedStepsBelowGround);



        // Health defaults chain through baseHealth. With only health="50", baseHealth and
        // maxHealth both become 50. With health="50" and baseHealth="40", maxHealth becomes 40,
        // not 50. If health was never set, neither is derived.
        if ( health != float.NegativeInfinity )
        {
            if ( baseHealth == float.NegativeInfinity )
                baseHealth = health;
            if ( maxHealth == float.NegativeInfinity )
                maxHealth = baseHealth;
        }
        // Same rule for speed: speed="3" with no baseSpeed gives baseSpeed 3, and an explicit
        // baseSpeed is kept.
        if ( speed != float.NegativeInfinity && baseSpeed == float.NegativeInfinity)
            baseSpeed = speed;
    }


    /// <summary>
    /// Writes one element with every trait as an attribute, including unset floats, which come out
    /// as the negative infinity text. Numbers use current-culture ToString, which matches the
    /// current-culture parsing in Load.
    /// </summary>
    public void Save(XmlWriter writer)
    {
        writer.WriteStartElement(AgentTraits.TagName);
        writer.WriteAttributeString("speed", speed.ToString());
        writer.WriteAttributeString("baseSpeed", baseSpeed.ToString());
        writer.WriteAttributeString("health", health.ToString());
        writer.WriteAttributeString("baseHealth", baseHealth.ToString());
        writer.WriteAttributeString("maxHealth", maxHealth.ToString());
        writer.WriteAttributeString("slideDown", slideDown.ToString());
        writer.WriteAttributeString("lifetime", lifetime.ToString());
        writer.WriteAttributeString("staytime", staytime.ToString());
        writer.WriteAttributeString("actTime", actTime.ToString());
        writer.WriteAttributeString("selfHealDelay", selfHealDelay.ToString());
        writer.WriteAttributeString("selfHealPerSec", selfHealPerSec.ToString());
        writer.WriteAttributeString("armor", armor.ToString());
        writer.WriteAttributeString("magicArmor", magicArmor.ToString());
        writer.WriteAttributeString("fixedFeet", fixedFeet.ToString());
        writer.WriteAttributeString("immuneToFall", immuneToFall.ToString());
        writer.WriteAttributeString("cooldown", cooldown.ToString());
        writer.WriteAttributeString("survivesImpact", survivesImpact.ToString());
        writer.WriteAttributeString("unblockable", unblockable.ToString());
        writer.WriteAttributeString("assignedToFloor", assignedToFloor.ToString());
        writer.WriteAttributeString("immuneToKnockback", immuneToKnockback.ToString());
        writer.WriteAttributeString("affectedByFloorCombo", affectedByFloorCombo.ToString());
        writer.WriteAttributeString("allowedStepsBelowGround", allowedStepsBelowGround.ToString());   
        writer.WriteEndElement();

    }
}
