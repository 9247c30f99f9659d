// Stand-in for NGUI: the root of the UI; its height in UI units sets the size of the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;
}
