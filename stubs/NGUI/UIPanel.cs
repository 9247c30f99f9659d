// Stand-in for NGUI: a panel that keeps its depth and its clip region (the screen when it does not clip); nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
	// Centre (x, y) and size (z, w) of the clip region; a zero size clips nothing.
	public Vector4 baseClipRegion;

	public float width { get { Vector3[] c = LocalCorners(); return c[2].x - c[0].x; } }

	protected override Vector3[] LocalCorners ()
	{
		if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
		{
			float x = clipOffset.x + baseClipRegion.x, y = clipOffset.y + baseClipRegion.y;
			float hw = baseClipRegion.z * 0.5f, hh = baseClipRegion.w * 0.5f;
			return Corners(x - hw, y - hh, x + hw, y + hh);
		}
		UIRoot root = GetComponentInParent<UIRoot>();
		float h = root != null ? root.activeHeight : Screen.height;
		float w = h * Screen.width / Screen.height;
		Transform t = root != null ? root.transform : transform;
		Vector3 bl = transform.InverseTransformPoint(t.TransformPoint(new Vector3(-w * 0.5f, -h * 0.5f, 0f)));
		Vector3 tr = transform.InverseTransformPoint(t.TransformPoint(new Vector3(w * 0.5f, h * 0.5f, 0f)));
		return Corners(bl.x, bl.y, tr.x, tr.y);
	}

	protected override void SetRect (float l, float b, float w, float h)
	{
		Vector3 p = transform.localPosition, s = transform.localScale;
		baseClipRegion = new Vector4((l + w * 0.5f - p.x) / s.x - clipOffset.x, (b + h * 0.5f - p.y) / s.y - clipOffset.y, w / s.x, h / s.y);
	}

	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh () { }
}
