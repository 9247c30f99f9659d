/*
 * Pairs a PowerupSheet with a duration and a level (default 1); its load, save and editor hooks do
 * nothing here.
 */
using UnityEngine;
using System.Xml;

public class PowerupCard
{
    public PowerupSheet sheet;
    public float activatedDuration;

    public int level = 1;

    public PowerupCard() {}
    public virtual void Load(XmlNode xml) { }
    public virtual void Save(XmlWriter writer) { }
    public virtual void EditorUI() { }
}
