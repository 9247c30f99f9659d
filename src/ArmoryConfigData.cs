/*
 * Groups all levels of one armory item as config data in "armory_Config", keyed by the kind's
 * name. The indexer compares each level's number as text and returns null when none matches. Clone
 * returns the same instance.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// The levels of one armory item, by level number.
/// </summary>
public class ArmoryConfigData : IConfigData
{
	public Armory.Kind kind;
	public List<Armory> levels = new List<Armory>();

	public bool TryGetValue(string level, out Armory armory)
	{
		armory = this[level];
		return armory != null;
	}

	public Armory this[string level]
	{
		get { return levels.Find(a => a.level.ToString() == level); }
	}

	public string GetTableName()
	{
		return "armory_Config";
	}

	public string GetId()
	{
		return kind.ToString();
	}

	public IConfigData Clone()
	{
		UnityEngine.Debug.LogWarning("Tried to Clone ArmoryConfigData, got a reference instead");
		return this;
	}
}
