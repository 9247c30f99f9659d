// Stand-in for NGUI: bounds of the active widgets under a transform, from their sizes.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds (Transform relativeTo, Transform content)
	{
		bool set = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Bounds wb = w.CalculateBounds(relativeTo);
			if (!set) { b = wb; set = true; }
			else { b.Encapsulate(wb.min); b.Encapsulate(wb.max); }
		}
		return b;
	}

	public static Bounds CalculateAbsoluteWidgetBounds (Transform trans)
	{
		return CalculateRelativeWidgetBounds(null, trans);
	}
}
