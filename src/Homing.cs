// a projectile's move that chases its target
public class Homing : AgentAction
{
	public bool chasingTarget;

	public Homing()
	{
		kind = Kind.Move;
	}
}
