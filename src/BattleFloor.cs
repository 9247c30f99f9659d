/// <summary>
/// Pairs a floor kind with its level, as plain data with no behavior.
/// </summary>
public class BattleFloor
{
	public Floor.Kind kind;
	public int level;
}
