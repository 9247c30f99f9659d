/*
 * Stores a Damage, an agent name, counts and a set of timings for this power, along with two
 * optional effect sheets. It moves them between XML, new copies and the setup in Init. Clone,
 * LoadData and SaveData each handle every field by hand, so a field added to the class needs a
 * line in all three to survive copying and saving. Effect sheets live in Charge and Charge2
 * wrapper elements, and the Damage is its own child element.
 */
using System.Xml;
using UnityEngine;

public class BaronTremorPower : PowerSheet
{
    public float castTime = 2f;
    public Damage tremorDamage = new Damage();
    public float chargeTime = 2f;
    public string tremorAgentName = string.Empty;
    public int floorReach = 2;
    public int numberOfTremors = 3;
    public float timeBetweenTremors = 0.5f;
    public float tremorDamageInterval = 0.1f;
    public float tremorChargeTime = 0.5f;
    public float tremorDuration = 5f;
    [EffectSheet]
    public EffectSheet chargingEffect = null;
    [EffectSheet]
    public EffectSheet chargingEffect2 = null;

    public BaronTremorPower() : base() { }

    public override void Init()
    {
        base.Init();
        // Only the Damage needs setup beyond the base; the null check lets a sheet whose
        // tremorDamage was cleared still initialize.
        if (tremorDamage != null)
            tremorDamage.Initialize();
    }

    public override PowerSheet Clone()
    {
        BaronTremorPower sheet = new BaronTremorPower();
        CloneBaseData(sheet);
        sheet.castTime = castTime;
        // Damage is duplicated with its own Clone; the two effect sheets are shared by reference
        // with the original.
        sheet.tremorDamage = tremorDamage.Clone();
        sheet.chargeTime = chargeTime;
        sheet.tremorAgentName = tremorAgentName;
        sheet.floorReach = floorReach;
        sheet.numberOfTremors = numberOfTremors;
        sheet.timeBetweenTremors = timeBetweenTremors;
        sheet.tremorDamageInterval = tremorDamageInterval;
        sheet.tremorChargeTime = tremorChargeTime;
        sheet.tremorDuration = tremorDuration;
        sheet.chargingEffect = chargingEffect;
        sheet.chargingEffect2 = chargingEffect2;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        // Attributes may come in any order and each is optional; a missing one keeps the field's
        // current value, while an unparsable one sets it to 0 because TryParse writes 0 on
        // failure.
        att = xml.Attributes["castTime"];
        if (att != null)
            float.TryParse(att.Value, out castTime);
        att = xml.Attributes["chargeTime"];
        if (att != null)
            float.TryParse(att.Value, out chargeTime);
        att = xml.Attributes["floorReach"];
        if (att != null)
            int.TryParse(att.Value, out floorReach);
        att = xml.Attributes["numberOfTremors"];
        if (att != null)
            int.TryParse(att.Value, out numberOfTremors);
        att = xml.Attributes["tremorAgentName"];
        if (att != null)
            tremorAgentName = att.Value;
        att = xml.Attributes["timeBetweenTremors"];
        if (att != null)
            float.TryParse(att.Value, out timeBetweenTremors);
        att = xml.Attributes["tremorDamageInterval"];
        if (att != null)
            float.TryParse(att.Value, out tremorDamageInterval);
        att = xml.Attributes["tremorChargeTime"];
        if (att != null)
            float.TryParse(att.Value, out tremorChargeTime);
        att = xml.Attributes["tremorDuration"];
        if (att != null)
            float.TryParse(att.Value, out tremorDuration);
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == Damage.TagName)
            {
                // A Damage child is loaded into the existing tremorDamage; if several appear, each
                // one is loaded in turn into the same object.
                tremorDamage.Load(node);
            }
            else if (node.Name == "Charge")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        chargingEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "Charge2")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        // As with Charge, the last EffectSheet inside Charge2 wins if there are
                        // several.
                        chargingEffect2 = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // Every numeric attribute is written with the current culture, so 0.5 may come out as 0,5
        // on some locales; LoadData parses with the same culture settings.
        writer.WriteAttributeString("castTime", castTime.ToString());
        writer.WriteAttributeString("chargeTime", chargeTime.ToString());
        writer.WriteAttributeString("tremorAgentName", tremorAgentName);
        writer.WriteAttributeString("floorReach", floorReach.ToString());
        writer.WriteAttributeString("numberOfTremors", numberOfTremors.ToString());
        writer.WriteAttributeString("timeBetweenTremors", timeBetweenTremors.ToString());
        writer.WriteAttributeString("tremorDamageInterval", tremorDamageInterval.ToString());
        writer.WriteAttributeString("tremorChargeTime", tremorChargeTime.ToString());
        writer.WriteAttributeString("tremorDuration", tremorDuration.ToString());
        // The Damage element comes after all attributes, since XmlWriter accepts no further
        // attributes on the open element once child content starts.
        tremorDamage.Save(writer);
        if (chargingEffect != null)
        {
            writer.WriteStartElement("Charge");
            chargingEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (chargingEffect2 != null)
        {
            writer.WriteStartElement("Charge2");
            chargingEffect2.Save(writer);
            writer.WriteEndElement();
        }
    }
}
