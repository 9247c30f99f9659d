/// <summary>
/// Holds the one Agent that TargetDetector or TargetList has found.
/// </summary>
public class Target
{
	public Agent agent;
}
