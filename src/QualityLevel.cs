/// <summary>
/// Quality levels NONE, STANDARD and HIGH, with the values 0, 1 and 2.
/// </summary>
public enum QualityLevel
{
	NONE,
	STANDARD,
	HIGH
}
