/*
 * Holds a delay, a spawn count, a Damage and two optional effect sheets for this power, and moves
 * them between XML and copies. Init must run so the Damage is initialized. Clone gives the copy
 * its own Damage through Damage.Clone but shares the effect sheets.
 */
using System.Xml;
using UnityEngine;

public class BaronImpPower : PowerSheet
{
    public float timeBetweenImps = 2f;
    public int numberOfImpsToSpawn = 1;
    public Damage impDamage = new Damage();

    [EffectSheet]
    public EffectSheet chargingEffect = null;

    [EffectSheet]
    public EffectSheet spawnImpLoopEffect = null;

    public BaronImpPower() : base() { }

    /// <summary>
    /// Calls the base setup first, then initializes impDamage unless it has been set to null.
    /// </summary>
    public override void Init()
    {
        base.Init();
        if (impDamage != null)
            impDamage.Initialize();
    }

    public override PowerSheet Clone()
    {
        BaronImpPower sheet = new BaronImpPower();
        CloneBaseData(sheet);
        sheet.timeBetweenImps = timeBetweenImps;
        sheet.numberOfImpsToSpawn = numberOfImpsToSpawn;
        // Damage goes through its own Clone so the copy does not use this sheet's Damage object,
        // while the effect sheets below are shared references.
        sheet.impDamage = impDamage.Clone();
        sheet.chargingEffect = chargingEffect;
        sheet.spawnImpLoopEffect = spawnImpLoopEffect;
        return sheet;
    }

    public override void LoadData(XmlNode xml)
    {
        XmlAttribute att = null;
        att = xml.Attributes["timeBetweenImps"];
        if (att != null)
            float.TryParse(att.Value, out timeBetweenImps);
        att = xml.Attributes["numberOfImpsToSpawn"];
        if (att != null)
            int.TryParse(att.Value, out numberOfImpsToSpawn);
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == Damage.TagName)
            {
                // The Damage child is loaded into the existing impDamage object instead of
                // replacing it.
                impDamage.Load(node);
            }
            else if (node.Name == "Charging")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        chargingEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
            else if (node.Name == "SpawnImpLoop")
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        spawnImpLoopEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // ToString uses the current culture, the same as LoadData's parse.
        writer.WriteAttributeString("timeBetweenImps", timeBetweenImps.ToString());
        writer.WriteAttributeString("numberOfImpsToSpawn", numberOfImpsToSpawn.ToString());
        impDamage.Save(writer);
        if (chargingEffect != null)
        {
            writer.WriteStartElement("Charging");
            chargingEffect.Save(writer);
            writer.WriteEndElement();
        }
        if (spawnImpLoopEffect != null)
        {
            writer.WriteStartElement("SpawnImpLoop");
            spawnImpLoopEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
