/*
 * Stores a cast time, a Damage with its tick interval, a duration, a range, a value named
 * tremorChargeTime, and optional prepare and breath effect sheets for this power. Init readies the
 * Damage, and Clone copies every field, taking a fresh Damage from Damage.Clone. LoadData and
 * SaveData use the same attribute names and the Prepare and Breath elements in both directions.
 */
using System.Xml;
using UnityEngine;

public class BaronVampireBreathPower : PowerSheet
{
    public float castTime = 2f;
    public Damage breathDamage = new Damage();
    public float breathDamageInterval = 0.1f;
    public float tremorChargeTime = 0.5f;
    public float breathDuration = 5f;
    public float breathRange = 0.5f;
    [EffectSheet]
    public EffectSheet prepareEffect = null;
    [EffectSheet]
    public EffectSheet breathEffect = null;

    public BaronVampireBreathPower() : base() { }

    public override void Init()
    {
        base.Init();
        // Runs after the base setup and is skipped if breathDamage is null.
        if (breathDamage != null)
            breathDamage.Initialize();
    }

    public override PowerSheet Clone()
    {
        BaronVampireBreathPower sheet = new BaronVampireBreathPower();
        CloneBaseData(sheet);
        sheet.castTime = castTime;
        // Damage.Clone keeps the copy from sharing this sheet's Damage object, unlike the effect
        // sheets.
        sheet.breathDamage = breathDamage.Clone();
        sheet.breathDamageInterval = breathDamageInterval;
        sheet.tremorChargeTime = tremorChargeTime;
        sheet.breathDuration = breathDuration;
        sheet.breathRange = breathRange;
        sheet.prepareEffect = prepareEffect;
        sheet.breathEffect = breathEffect;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        att = xml.Attributes["castTime"];
        // Each attribute is optional; TryParse uses the current culture and writes 0 into the
        // field when the text is not a number, so "abc" makes castTime 0.
        if (att != null)
            float.TryParse(att.Value, out castTime);
        att = xml.Attributes["breathDamageInterval"];
        if (att != null)
            float.TryParse(att.Value, out breathDamageInterval);
        att = xml.Attributes["tremorChargeTime"];
        if (att != null)
            float.TryParse(att.Value, out tremorChargeTime);
        att = xml.Attributes["breathDuration"];
        if (att != null)
            float.TryParse(att.Value, out breathDuration);
        att = xml.Attributes["breathRange"];
        if (att != null)
            float.TryParse(att.Value, out breathRange);
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == Damage.TagName)
            {
                // The Damage element may sit anywhere among the children; its order relative to
                // Prepare and Breath does not matter.
                breathDamage.Load(node);
            }
            else if (node.Name == "Prepare")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        prepareEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "Breath")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        // The last EffectSheet child of a Breath element is kept; children with
                        // other names are ignored.
                        breathEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // All attributes come before the Damage and effect elements, because XmlWriter only
        // accepts attributes on the open element before it has content.
        writer.WriteAttributeString("castTime", castTime.ToString());
        writer.WriteAttributeString("breathDamageInterval", breathDamageInterval.ToString());
        writer.WriteAttributeString("tremorChargeTime", tremorChargeTime.ToString());
        writer.WriteAttributeString("breathDuration", breathDuration.ToString());
        writer.WriteAttributeString("breathRange", breathRange.ToString());
        breathDamage.Save(writer);
        if (prepareEffect != null)
        {
            writer.WriteStartElement("Prepare");
            prepareEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (breathEffect != null)
        {
            writer.WriteStartElement("Breath");
            breathEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
