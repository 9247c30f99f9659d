// Stand-in for the Prime31 plug-ins: only a using names the Prime31 namespace; empty.
namespace Prime31
{
	internal static class Prime31Plugins
	{
	}
}
