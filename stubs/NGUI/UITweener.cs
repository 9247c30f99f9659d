// Stand-in for NGUI: the base of tweens; moves a value from `from` to `to` over `duration` seconds of unscaled time, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mWait;
	float mFactor;
	float mDirection = 1f;

	protected abstract void OnUpdate (float factor);

	protected void Update ()
	{
		float delta = RealTime.deltaTime;
		if (!mStarted) { mStarted = true; mWait = delay; }
		if (mWait > 0f) { mWait -= delta; return; }
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
		if (mFactor >= 1f || mFactor <= 0f)
		{
			mFactor = mFactor >= 1f ? 1f : 0f;
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else OnUpdate(mFactor);
	}

	public void PlayForward () { mDirection = 1f; enabled = true; }

	public void PlayReverse () { mDirection = -1f; enabled = true; }

	public void ResetToBeginning ()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}
}
