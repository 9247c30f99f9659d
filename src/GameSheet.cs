/*
 * Holds the general settings loaded from one XML element: two numeric attributes and a
 * TowerDefinition child. Clear resets all of them, and Clone hands back this same instance rather
 * than a copy.
 */
using System.Xml;
using TabTale;

/// <summary>
/// The game's general settings: the starting tower, replay rewards and wave timing.
/// </summary>
public class GameSheet : IConfigData
{
	public TowerDefinition towerDefinition = new TowerDefinition();
	public int percentOfRewardOnReplay;
	public float waveEndTimeExtensionPerEnemy;

	/// <summary>
	/// A value that fails to parse becomes 0. With several TowerDefinition children the last one
	/// wins, and with none the current definition stays.
	/// </summary>
	public void Load(XmlNode xml)
	{
		XmlAttribute att = xml.Attributes["percentOfRewardOnReplay"];
		if (att != null) int.TryParse(att.Value, out percentOfRewardOnReplay);
		att = xml.Attributes["waveEndTimeExtensionPerEnemy"];
		if (att != null) float.TryParse(att.Value, out waveEndTimeExtensionPerEnemy);
		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == TowerDefinition.TagName)
				towerDefinition = TowerDefinition.CreateFrom(node);
		}
	}

	public void Clear()
	{
		towerDefinition.Clear();
		percentOfRewardOnReplay = 0;
		waveEndTimeExtensionPerEnemy = 0;
	}

	public string GetTableName()
	{
		return "gameSheet_Config";
	}

	public string GetId()
	{
		return "gameSheet";
	}

	public IConfigData Clone()
	{
		UnityEngine.Debug.LogWarning("Tried to Clone GameSheet, got a reference instead");
		return this;
	}
}
