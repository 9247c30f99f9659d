/// <summary>
/// True when the two kind masks share any flag, so NONE never matches anything.
/// </summary>
public static class AgentSheetKindExtensions
{
	public static bool isOfAgentKind(this AgentSheet.Kind kind, AgentSheet.Kind other)
	{
		return (kind & other) != 0;
	}
}
