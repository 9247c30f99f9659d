// Stand-in for NGUI: marks an object whose drags would scroll the given scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
