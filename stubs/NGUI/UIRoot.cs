// Stand-in for NGUI: the root of the UI; its height in UI units sets the size of the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;

	// As NGUI does, the root is scaled so that the screen's height is 2 world units.
	void Awake ()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
