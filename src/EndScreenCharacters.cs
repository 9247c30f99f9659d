/*
 * Slides an end-screen character group vertically along the path curve. MoveIn plays the curve
 * forward over one second. MoveOut plays it backward over half a second. When the run ends, Update
 * fixes the final height.
 */
using UnityEngine;

public class EndScreenCharacters : MonoBehaviour
{
	public AnimationCurve path;
	public float time = 1.0f;
	
	Transform mytransform;
	bool started;
	float timeElapsed = 0f;
	bool reverse = false;
	float timeScale = 1.0f;
	
	// Use this for initialization
	void Awake () 
	{
		mytransform = transform;
		started = false;
		// timeScale is worked out only once, from the inspector value of time. For example, with
		// time = 1, timeScale is 1. MoveOut then sets time to 0.5, so the reverse evaluates (0.5 −
		// elapsed) × 1 and covers the curve from 0.5 down to 0.
		timeScale = 1.0f/time;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!started)
			return; 
	
		Vector3 pos = mytransform.localPosition;
		if(reverse)
		{
			pos.y = path.Evaluate((time-timeElapsed)*timeScale);
		}
		else
		{
			pos.y = path.Evaluate(timeElapsed*timeScale);
		}
		mytransform.localPosition = pos;
	
		timeElapsed += Time.deltaTime;
		if(timeElapsed >= time)
		{
			started = false;
			if(reverse)
			{
				pos.y = path.Evaluate(0f);
				mytransform.localPosition = pos;
			}
			else
			if( pos.y != 0 )
			{
				pos.y = 0;
				mytransform.localPosition = pos;
				
			}
		}
	}
	
	public void MoveIn()
	{
		time = 1f;
		started = true;
		reverse = false;
		timeElapsed = 0f;
	}
	
	public void MoveOut()
	{
		time = 0.5f;
		started = true;
		reverse = true;
		timeElapsed = 0f;
	}
}
