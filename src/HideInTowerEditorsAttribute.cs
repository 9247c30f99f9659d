/// <summary>
/// A marker attribute with no members, placed on LightningBallPower's weapon field.
/// </summary>
public class HideInTowerEditorsAttribute : System.Attribute
{
}
