/*
 * Holds a duration and up to three optional effect sheets for an avoidance power, and copies them
 * into clones and to and from XML. Clone copies the shared PowerSheet data through CloneBaseData
 * before its own fields. LoadData and SaveData use the same attribute and wrapper names, so a
 * saved sheet reloads to the same values. Use restarts the inherited cooldown.
 */
using System.Xml;
using UnityEngine;
using System.Globalization;

public class AvoidancePower : PowerSheet
{
    public float duration;
    [EffectSheet]
    public EffectSheet startEffect;
    [EffectSheet]
    public EffectSheet startSoundEffect;
    [EffectSheet]
    public EffectSheet persistentEffect;

    public AvoidancePower() : base() { }

    /// <summary>
    /// Restarts the cooldown by setting the remaining time back to the full cooldown, whether or
    /// not the previous one had run out.
    /// </summary>
    public void Use()
    {
        cooldownLeft = cooldown;
    }

    public override PowerSheet Clone()
    {
        AvoidancePower sheet = new AvoidancePower();
        CloneBaseData(sheet);
        sheet.duration = duration;
        // Effect sheets are assigned, not recreated, so the clone refers to the same EffectSheet
        // objects as this sheet.
        sheet.startEffect = startEffect;
        sheet.startSoundEffect = startSoundEffect;
        sheet.persistentEffect = persistentEffect;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        att = xml.Attributes["duration"];
        if (att != null)
            float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == "StartEffect")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        // Only children named EffectSheet.TagName are read, and if a wrapper holds
                        // several the last one wins; a missing wrapper leaves the field as it was.
                        startEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "PersistentEffect")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        persistentEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "StartSoundEffect")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        startSoundEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // Attributes go out before any child element, because XmlWriter cannot add attributes to
        // the open element once content has been written inside it.
        writer.WriteAttributeString("duration", duration.ToString(CultureInfo.InvariantCulture));
        if (startEffect != null)
        {
            writer.WriteStartElement("StartEffect");
            startEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (persistentEffect != null)
        {
            writer.WriteStartElement("PersistentEffect");
            persistentEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (startSoundEffect != null)
        {
            writer.WriteStartElement("StartSoundEffect");
            startSoundEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
