/*
 * Holds the level wave sets read from XML, indexes the ones whose names match baron IDs, and
 * builds randomized baron army wave sets from them. Load refills waveSets from the child elements.
 * Initialize must run after Load, and after Sheets.mapSheet.baronDefs is filled, to build the two
 * baron lookups. createBaronArmy reads the army lookup through Sheets.levelSheet, and Save writes
 * the list back under the WaveSets element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelSheet : TabTale.IConfigData
{
	public List<WaveSet> waveSets = new List<WaveSet>();
	public static string TagName = "WaveSets";
	public Dictionary<string, WaveSet> baronWaveSets = new Dictionary<string, WaveSet>();
	public Dictionary<string, WaveSet> baronArmyWaveSets = new Dictionary<string, WaveSet>();
	
	public void Load (XmlNode xml)
	{
		// Clearing comes first, so a null node leaves the sheet empty rather than holding stale
		// sets. Only children whose element name equals WaveSet.TagName become sets; all others
		// are skipped.
		waveSets.Clear();
		if (xml == null)
			return;
		
		foreach (XmlNode node in xml.ChildNodes)
		{
			if (node.Name == WaveSet.TagName)
			{
				WaveSet set = WaveSet.CreateFromXml(node);
				waveSets.Add(set);
			}
		}
	}
	
	public void Initialize ()
	{
		baronWaveSets.Clear();
		baronArmyWaveSets.Clear();
		
		foreach(WaveSet waveSet in waveSets)
		{
			// Every wave set is compared against every baron. A set named exactly like the baron
			// ID goes into baronWaveSets, and one with the "_ARMY" suffix goes into
			// baronArmyWaveSets keyed by the bare baron ID. A later set with the same name
			// overwrites an earlier one.
			foreach (KeyValuePair<string, BaronDef> entry in Sheets.mapSheet.baronDefs)
			{
				BaronDef baron = entry.Value;
				string baronName = baron.baronID.ToString();
				if (waveSet.name == baronName)
				{
					baronWaveSets[waveSet.name] = waveSet;
				}
				else if (waveSet.name == baronName + "_ARMY")
				{
					baronArmyWaveSets[baronName] = waveSet;
				}
			}
		}
	}
	
	private static int minWaves = 2;
	private static int maxWaves = 5;
	
	public WaveSet createBaronArmy (Strategist.ID baronID, float difficultyParam){
		
		// Both dictionary lookups throw KeyNotFoundException if the baron or its army set is
		// absent.
		BaronDef baron = Sheets.mapSheet.baronDefs[baronID.ToString()];
		WaveSet originalArmyWaveSet = Sheets.levelSheet.baronArmyWaveSets[baronID.ToString()];
		
		// Only the reward ranges are copied from the original; the waves are chosen and added
		// below.
		WaveSet clonedArmyWaveSet = new WaveSet();
		clonedArmyWaveSet.goldMin = originalArmyWaveSet.goldMin;
		clonedArmyWaveSet.goldMax = originalArmyWaveSet.goldMax;
		
		clonedArmyWaveSet.gemsMin = originalArmyWaveSet.gemsMin;
		clonedArmyWaveSet.gemsMax = originalArmyWaveSet.gemsMax;
		
		clonedArmyWaveSet.xpMin = originalArmyWaveSet.xpMin;
		clonedArmyWaveSet.xpMax = originalArmyWaveSet.xpMax;
		
		clonedArmyWaveSet.itemLevelMin = originalArmyWaveSet.itemLevelMin;
		clonedArmyWaveSet.itemLevelMax = originalArmyWaveSet.itemLevelMax;
		
		int selectRangeMinWaveCount = 2;
		
		// Example with 10 waves and difficulty 0.5: max = 5, length = 2 + round(1.5) = 4,
		// beginning = 6, offset = round(3) = 3, and numWaves = 4, picked from indices 3..6. At
		// difficulty 0 the window is indices 0..1 with 2 waves; at 1 it is indices 5..9 with 5
		// waves.
		int selectRangeMaxWaveCount = Mathf.RoundToInt(originalArmyWaveSet.waves.Count/2f);
		
		int selectRangeLength = selectRangeMinWaveCount + Mathf.RoundToInt(difficultyParam * (selectRangeMaxWaveCount-selectRangeMinWaveCount));
		
		int selectRangeBeginning = originalArmyWaveSet.waves.Count-selectRangeLength;
	
		int selectRangeMinOffset = Mathf.RoundToInt(difficultyParam * selectRangeBeginning);
		
		int numWaves = minWaves + Mathf.RoundToInt(difficultyParam * (maxWaves-minWaves));
		
		for (int i = 0; i < numWaves; i ++)
		{
			// Random.Range with ints excludes the upper bound, so the window is exactly
			// selectRangeLength waves wide.
			int waveSelect = UnityEngine.Random.Range(selectRangeMinOffset, selectRangeMinOffset + selectRangeLength);
			Wave newWave = originalArmyWaveSet.waves[waveSelect].Clone();
			newWave.timeOffset = 15f;
			newWave.startType = Wave.StartType.AFTER_PREVIOUS_WAVE_SPAWNED;
			// Each clone is inserted at the front, so the list holds the picks in reverse order;
			// each clone starts 15 seconds after the previous wave spawned.
			clonedArmyWaveSet.waves.Insert(0, newWave);

		}
		
		// The wave that now comes first starts with no delay.
		clonedArmyWaveSet.waves[0].timeOffset = 0;
		
		return clonedArmyWaveSet;
	}
	
	public void Save (XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		foreach (WaveSet s in waveSets)
			s.Save(writer);
		writer.WriteEndElement();
	}
	
	public void DebugLog()
	{
		Debug.Log("-- levels --");
		foreach (WaveSet w in waveSets)
			w.DebugLog("\t");
	}
	
	public string GetTableName ()
	{
		return "levelSheet_Config";
	}
	
	public string GetId ()
	{
		return "levelSheet";
	}
	
	public TabTale.IConfigData Clone ()
	{
		// Callers receive the same instance, so any changes they make affect this sheet.
		Debug.LogWarning("Tried to Clone LevelSheet, got a reference instead (Clone isn't implemented)");
		return this;
	}
}
