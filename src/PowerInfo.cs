/// <summary>
/// A power an agent has, with its level (1 based).
/// </summary>
public class PowerInfo
{
	public PowerSheet.Kind kind;
	public int level = 1;
}
