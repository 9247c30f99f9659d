/*
 * Holds charge and cast times, an agent name, a Damage and an optional charging effect for this
 * power, and copies them to clones and to and from XML. Init initializes the Damage, and Clone
 * duplicates it with Damage.Clone. The charging effect is stored under a Charge wrapper element.
 */
using System.Xml;
using UnityEngine;

public class BaronLightningPower : PowerSheet
{
    public float chargeTime = 2f;
    public float castTime = 1f;
    public string lightningAgentName = string.Empty;
    public Damage lightningDamage = new Damage();

    [EffectSheet]
    public EffectSheet chargingEffect = null;

    public BaronLightningPower() : base() { }

    public override void Init()
    {
        base.Init();
        if (lightningDamage != null)
            lightningDamage.Initialize();
    }

    public override PowerSheet Clone()
    {
        BaronLightningPower sheet = new BaronLightningPower();
        CloneBaseData(sheet);
        sheet.chargeTime = chargeTime;
        sheet.castTime = castTime;
        sheet.lightningAgentName = lightningAgentName;
        sheet.lightningDamage = lightningDamage.Clone();
        sheet.chargingEffect = chargingEffect;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        att = xml.Attributes["chargeTime"];
        if (att != null)
            float.TryParse(att.Value, out chargeTime);
        att = xml.Attributes["castTime"];
        if (att != null)
            float.TryParse(att.Value, out castTime);
        att = xml.Attributes["lightningAgentName"];
        // Taken verbatim, with no trimming and no check that the named agent exists.
        if (att != null)
            lightningAgentName = att.Value;
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == Damage.TagName)
            {
                lightningDamage.Load(node);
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
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        writer.WriteAttributeString("chargeTime", chargeTime.ToString());
        writer.WriteAttributeString("castTime", castTime.ToString());
        // Written even when the name is empty, so a reloaded sheet always gets the attribute back.
        writer.WriteAttributeString("lightningAgentName", lightningAgentName);
        lightningDamage.Save(writer);
        if (chargingEffect != null)
        {
            // The wrapper is named Charge here, not Charging, and LoadData looks for the same
            // name.
            writer.WriteStartElement("Charge");
            chargingEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
