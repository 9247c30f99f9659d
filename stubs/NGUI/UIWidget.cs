// Stand-in for NGUI: a rectangle of the UI that keeps its colour, depth and size (centred on its position); nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public Vector4 drawingDimensions { get { return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f); } }

	protected override Vector3[] LocalCorners ()
	{
		Vector4 d = drawingDimensions;
		return Corners(d.x, d.y, d.z, d.w);
	}

	protected override void SetRect (float l, float b, float w, float h)
	{
		Vector3 s = transform.localScale;
		transform.localPosition = new Vector3(l + w * 0.5f, b + h * 0.5f, transform.localPosition.z);
		width = Mathf.RoundToInt(w / s.x);
		height = Mathf.RoundToInt(h / s.y);
	}

	public Bounds CalculateBounds (Transform relativeParent)
	{
		Vector3[] c = LocalCorners();
		Bounds b = new Bounds(Point(c[0], relativeParent), Vector3.zero);
		for (int i = 1; i < 4; ++i) b.Encapsulate(Point(c[i], relativeParent));
		return b;
	}
}
