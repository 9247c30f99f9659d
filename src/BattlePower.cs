/// <summary>
/// Pairs a power kind with its level, as plain data with no behavior.
/// </summary>
public class BattlePower
{
	public PowerSheet.Kind kind;
	public int level;
}
