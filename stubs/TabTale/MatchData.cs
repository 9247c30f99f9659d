// Stand-in for TabTale's framework: the player, level and settings data that the game's MatchStateModel and SettingsStateModel templates name.
namespace TabTale
{
	public enum PlayerType
	{
		Remote
	}

	public class PlayerStateData
	{
	}

	public class LevelConfigData
	{
		public string answer;
	}

	public class SettingsStateData : IStateData
	{
		public string GetStateName() { return "settingsState"; }
		public IStateData Clone() { return new SettingsStateData(); }
	}
}
