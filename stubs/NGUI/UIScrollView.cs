// Stand-in for NGUI: a scroll view that moves its content inside its panel's clip region.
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
}
