/// <summary>
/// Attack action state: target floor, waypoint index, frame count and shot flag.
/// </summary>
public class GyroFire : AgentAction
{
  public int wpIndex;
  public Floor targetFloor;
  public int framecounter;
  public bool fired;

  public GyroFire()
  {
    this.kind = AgentAction.Kind.Attack;
  }
}
