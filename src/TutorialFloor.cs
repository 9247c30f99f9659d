/// <summary>
/// Holds the floor kind, SACK_TRAP, that tutorial code reads as its default.
/// </summary>
public class TutorialFloor
{
	public static Floor.Kind defaultFloor = Floor.Kind.SACK_TRAP;
}
