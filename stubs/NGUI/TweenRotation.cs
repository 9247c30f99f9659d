// Stand-in for NGUI: tweens the object's local rotation between two sets of Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor) { transform.localRotation = Quaternion.Euler(from + (to - from) * factor); }
}
