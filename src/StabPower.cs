/*
 * Holds a damage increase percentage, a damage delay, a radius and four optional effect sheets for
 * this power, and copies them into clones and to and from XML. The two float values use the
 * invariant culture on load and on save, while the integer percentage uses the default culture.
 * Effect sheets are saved in the order Fire, Fire2, Hit, CameraOnFire but can be read in any
 * order.
 */
using System.Xml;
using UnityEngine;
using System.Globalization;

public class StabPower : PowerSheet
{
    public int damageIncreasePercent = 0;
    public float damageDelay = 0.1f;
    public float radius = 0.3f;

    [EffectSheet]
    public EffectSheet fireEffect = null;

    [EffectSheet]
    public EffectSheet fireEffect2 = null;

    [EffectSheet]
    public EffectSheet cameraOnFireEffect = null;

    [EffectSheet]
    public EffectSheet hitEffect = null;

    public StabPower() : base() { }

    public override PowerSheet Clone()
    {
        StabPower sheet = new StabPower();
        CloneBaseData(sheet);
        // Plain values are copied and the four effect sheets are assigned by reference, so the
        // clone shares them with this sheet.
        sheet.damageIncreasePercent = damageIncreasePercent;
        sheet.damageDelay = damageDelay;
        sheet.radius = radius;
        sheet.fireEffect = fireEffect;
        sheet.fireEffect2 = fireEffect2;
        sheet.cameraOnFireEffect = cameraOnFireEffect;
        sheet.hitEffect = hitEffect;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        att = xml.Attributes["damageIncreasePercent"];
        if (att != null)
            int.TryParse(att.Value, out damageIncreasePercent);
        att = xml.Attributes["damageDelay"];
        if (att != null)
            float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out damageDelay);
        att = xml.Attributes["radius"];
        if (att != null)
            float.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out radius);
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == "Fire")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        // Each wrapper keeps only its last EffectSheet child; unknown wrapper
                        // names are ignored, and a missing wrapper leaves its field unchanged.
                        fireEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "Fire2")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        fireEffect2 = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "Hit")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        hitEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "CameraOnFire")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        cameraOnFireEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // Attributes must come before the effect elements, because XmlWriter allows attributes
        // only before the open element gets content.
        writer.WriteAttributeString("damageIncreasePercent", damageIncreasePercent.ToString());
        writer.WriteAttributeString("damageDelay", damageDelay.ToString(CultureInfo.InvariantCulture));
        writer.WriteAttributeString("radius", radius.ToString(CultureInfo.InvariantCulture));
        // A null effect writes nothing, so on reload LoadData leaves that field at its existing
        // value, which is null on a new sheet.
        if (fireEffect != null)
        {
            writer.WriteStartElement("Fire");
            fireEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (fireEffect2 != null)
        {
            writer.WriteStartElement("Fire2");
            fireEffect2.Save(writer);
            writer.WriteEndElement();
        }
        if (hitEffect != null)
        {
            writer.WriteStartElement("Hit");
            hitEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (cameraOnFireEffect != null)
        {
            writer.WriteStartElement("CameraOnFire");
            cameraOnFireEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
