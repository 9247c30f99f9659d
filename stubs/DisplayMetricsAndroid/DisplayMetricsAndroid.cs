// Stand-in for DisplayMetricsAndroid: the screen's size in pixels from the engine's Screen, and its DPI (326, that of the 640x1136 screen the engine stands in for).
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static float XDPI = 326f;
	public static float YDPI = 326f;

	public static int WidthPixels { get { return Screen.width; } }
	public static int HeightPixels { get { return Screen.height; } }
}
