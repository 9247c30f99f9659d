/*
 * Holds one optional relocate effect sheet for this power, copied by reference into clones and
 * stored inside a Relocate element in XML.
 */
using System.Xml;
using UnityEngine;

public class TeleportPower : PowerSheet
{
    [EffectSheet]
    public EffectSheet relocateEffect;

    public TeleportPower() : base() { }

    public override PowerSheet Clone()
    {
        TeleportPower sheet = new TeleportPower();
        CloneBaseData(sheet);
        sheet.relocateEffect = relocateEffect;
        return sheet;
    }

    /// <summary>
    /// No attributes are read; only a Relocate child matters, and its last EffectSheet child
    /// becomes relocateEffect.
    /// </summary>
    public override void LoadData(XmlNode xml)
    {
        foreach (XmlNode node in xml.ChildNodes)
        {
            if (node.Name == "Relocate" )
            {
                foreach (XmlNode effectNode in node.ChildNodes)
                {
                    if (effectNode.Name == EffectSheet.TagName)
                    {
                        relocateEffect = EffectSheet.CreateFrom(effectNode);
                    }
                }
            }
        }
    }

    public override void SaveData(XmlWriter writer)
    {
        // When no effect is set, SaveData writes nothing at all.
        if (relocateEffect != null)
        {
            writer.WriteStartElement("Relocate");
            relocateEffect.Save(writer);
            writer.WriteEndElement();
        }
    }
}
