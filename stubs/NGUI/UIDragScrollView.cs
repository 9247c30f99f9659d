// Stand-in for NGUI: an object whose drags scroll the given scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag (Vector2 delta)
	{
		if (enabled && scrollView != null) scrollView.Drag(delta);
	}
}
