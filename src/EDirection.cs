/// <summary>
/// Bit flags, so several directions can be blocked at once.
/// </summary>
[System.Flags]
public enum EDirection
{
	NONE = 0,
	UP = 1,
	DOWN = 2,
	SLIDE_BACK = 4,
}
