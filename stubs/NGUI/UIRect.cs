// Stand-in for NGUI: the base of widgets and panels; its anchors place the rectangle against the sides of a target.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint () { }
		public AnchorPoint (float relative) { this.relative = relative; }

		public void Set (float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = (int)System.Math.Floor(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public UIRect parent { get { return transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null; } }

	// Corners in the object's own space: bottom-left, top-left, top-right, bottom-right.
	protected abstract Vector3[] LocalCorners ();

	// Places the rectangle at left, bottom, width, height in the parent's space.
	protected abstract void SetRect (float l, float b, float w, float h);

	protected static Vector3[] Corners (float l, float b, float r, float t)
	{
		return new Vector3[] { new Vector3(l, b, 0f), new Vector3(l, t, 0f), new Vector3(r, t, 0f), new Vector3(r, b, 0f) };
	}

	protected Vector3 Point (Vector3 local, Transform relativeTo)
	{
		Vector3 w = transform.TransformPoint(local);
		return relativeTo != null ? relativeTo.InverseTransformPoint(w) : w;
	}

	// Middles of the left, top, right and bottom sides.
	public Vector3[] GetSides (Transform relativeTo)
	{
		Vector3[] c = LocalCorners();
		Vector3[] s = new Vector3[4];
		for (int i = 0; i < 4; ++i) s[i] = Point((c[i] + c[(i + 1) % 4]) * 0.5f, relativeTo);
		return s;
	}

	public void SetAnchor (GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.Set(0f, 0f);
		rightAnchor.Set(1f, 0f);
		bottomAnchor.Set(0f, 0f);
		topAnchor.Set(1f, 0f);
	}

	float Edge (AnchorPoint a, int from, int to, bool x)
	{
		UIRect r = a.target.GetComponent<UIRect>();
		Vector3 p;
		if (r != null)
		{
			Vector3[] s = r.GetSides(transform.parent);
			p = s[from] + (s[to] - s[from]) * a.relative;
		}
		else p = transform.parent != null ? transform.parent.InverseTransformPoint(a.target.position) : a.target.position;
		return (x ? p.x : p.y) + a.absolute;
	}

	public void UpdateAnchors ()
	{
		bool l = leftAnchor.target != null, r = rightAnchor.target != null, b = bottomAnchor.target != null, t = topAnchor.target != null;
		if (!l && !r && !b && !t) return;
		Vector3[] c = LocalCorners();
		Vector3 pos = transform.localPosition, sc = transform.localScale;
		float lt = pos.x + c[0].x * sc.x, rt = pos.x + c[2].x * sc.x, bt = pos.y + c[0].y * sc.y, tt = pos.y + c[2].y * sc.y;
		if (l) { float n = Edge(leftAnchor, 0, 2, true); if (!r) rt += n - lt; lt = n; }
		if (r) { float n = Edge(rightAnchor, 0, 2, true); if (!l) lt += n - rt; rt = n; }
		if (b) { float n = Edge(bottomAnchor, 3, 1, false); if (!t) tt += n - bt; bt = n; }
		if (t) { float n = Edge(topAnchor, 3, 1, false); if (!b) bt += n - tt; tt = n; }
		SetRect(lt, bt, rt - lt, tt - bt);
	}

	// Nothing is cached about the parent: it is looked up when asked for.
	public void ParentHasChanged () { }

	public void Update ()
	{
		UpdateAnchors();
	}
}
