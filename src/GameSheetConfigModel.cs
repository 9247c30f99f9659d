/*
 * Exposes the settings of the first GameSheet in _configs as read-only properties; LoadFromDB only
 * constructs the model.
 */
using TabTale;

/// <summary>
/// The config model that carries the one GameSheet.
/// </summary>
public class GameSheetConfigModel : ConfigModel<GameSheet>
{
	/// <summary>
	/// Every property goes through this getter, so _configs must hold at least one sheet.
	/// </summary>
	GameSheet sheet
	{
		get { return _configs[0]; }
	}

	public TowerDefinition towerDefinition
	{
		get { return sheet.towerDefinition; }
	}

	public int percentOfRewardOnReplay
	{
		get { return sheet.percentOfRewardOnReplay; }
	}

	public float waveEndTimeExtensionPerEnemy
	{
		get { return sheet.waveEndTimeExtensionPerEnemy; }
	}

	public static GameSheetConfigModel LoadFromDB()
	{
		return new GameSheetConfigModel();
	}
}
