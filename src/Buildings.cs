public class Buildings
{
	public enum Kind
	{
		// the floor the shop's upgrade tutorial points at
		Cave = (int)Floor.Kind.SACK_TRAP,
	}
}
