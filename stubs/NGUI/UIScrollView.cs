// Stand-in for NGUI: a scroll view that moves its content inside its panel's clip region, on a reset or a drag.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }
	public enum DragEffect { None, Momentum }

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.Momentum;

	// The content's widgets, in the scroll view's own space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	// Brings the content's top-left corner to the clip region's top-left corner.
	public void ResetPosition ()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Bounds b = bounds;
		if (panel == null || b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector3[] sides = panel.GetSides(transform);
		float dx = movement != Movement.Vertical ? sides[0].x - b.min.x : 0f;
		float dy = movement != Movement.Horizontal ? sides[1].y - b.max.y : 0f;
		Vector3 p = transform.localPosition, s = transform.localScale;
		transform.localPosition = new Vector3(p.x + dx * s.x, p.y + dy * s.y, p.z);
		panel.clipOffset = new Vector2(panel.clipOffset.x - dx, panel.clipOffset.y - dy);
	}

	// Moves the content by the drag along the movement; the clip region stays where it is.
	public void Drag (Vector2 delta)
	{
		Vector3 d = new Vector3(movement != Movement.Vertical ? delta.x : 0f, movement != Movement.Horizontal ? delta.y : 0f, 0f);
		transform.localPosition += d;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = new Vector2(panel.clipOffset.x - d.x, panel.clipOffset.y - d.y);
	}
}
