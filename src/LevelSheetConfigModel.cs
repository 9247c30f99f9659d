using System.Collections.Generic;
using TabTale;

/// <summary>
/// The config model that carries the one LevelSheet: the wave sets of the islands and barons.
/// </summary>
public class LevelSheetConfigModel : ConfigModel<LevelSheet>
{
	LevelSheet sheet
	{
		get { return _configs[0]; }
	}

	public List<WaveSet> waveSets
	{
		get { return sheet.waveSets; }
	}

	public Dictionary<string, WaveSet> baronWaveSets
	{
		get { return sheet.baronWaveSets; }
	}

	public Dictionary<string, WaveSet> baronArmyWaveSets
	{
		get { return sheet.baronArmyWaveSets; }
	}

	public static LevelSheetConfigModel LoadFromDB()
	{
		return new LevelSheetConfigModel();
	}

	public void InitBarons()
	{
		sheet.Initialize();
	}

	public WaveSet createBaronArmy(Strategist.ID baronID, float difficultyParam)
	{
		return sheet.createBaronArmy(baronID, difficultyParam);
	}
}
