/// <summary>
/// A facing direction with two values, LEFT and RIGHT.
/// </summary>
public enum Orientation
{
	LEFT,
	RIGHT,
}
