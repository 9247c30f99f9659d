// Stand-in for NGUI: the draw calls; nothing is drawn, so there are none to release.
public static class UIDrawCall
{
	public static void ReleaseAll () { }
}
