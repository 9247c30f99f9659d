/*
 * Makes a UI frame pulse in scale as a hint and then settle back to its normal, anchored layout.
 * startPulsing and stopPulsing only set flags; Update does the work each frame, clearing the
 * sprite's four anchor targets while pulsing and putting back the anchors saved in Start when not.
 */
using UnityEngine;

public class BattleScreenItemFrame : MonoBehaviour
{
	bool pulsing;
	Vector3 enlargedScale;
	Vector3 normalScale;
	float scaleAmount = 0.02f;
	float time;
	int pulseCounter;
	UISprite sprite;

	UIRect.AnchorPoint leftAnchor;
	UIRect.AnchorPoint rightAnchor;
	UIRect.AnchorPoint topAnchor;
	UIRect.AnchorPoint bottomAnchor;
	
	void Start()
	{
		normalScale = new Vector3(1, 1, 1);
		
		sprite = GetComponent<UISprite>();
		leftAnchor = sprite.leftAnchor;
		rightAnchor = sprite.rightAnchor;
		topAnchor = sprite.topAnchor;
		bottomAnchor = sprite.bottomAnchor;
	}

	public void startPulsing() 
	{ 
		pulsing = true;
		time = 0;
	}
	
	public void stopPulsing() 
	{ 
		pulsing = false;
	}
	
	void Update() 
	{ 
		if(pulsing)
		{
			sprite.leftAnchor.target = null;
			sprite.rightAnchor.target = null;
			sprite.topAnchor.target = null;
			sprite.bottomAnchor.target = null;
			
			time += HQ.deltaTime;
			// Scale swings between 0.98 and 1.02 with a period of 2π/15, about 0.42 seconds.
			// pulseCounter grows on every frame near a peak, so one peak may count more than once;
			// pulsing stops at the next near-zero point once the counter exceeds 1.
			float sin = Mathf.Sin(time*15);
			if(sin>0.99f)
				pulseCounter++;
			
			Vector3 sinScale = new Vector3(1 + sin*scaleAmount, 1 + sin*scaleAmount, 1);
			transform.localScale = sinScale;
			
			if(pulseCounter>1 && sin>-0.1f && sin<0.1f )
				stopPulsing();
		}
		else
		{
			// Runs every frame while not pulsing, restoring scale 1, the anchors from Start and a
			// zero counter.
			transform.localScale = normalScale;
			sprite.leftAnchor = leftAnchor;
			sprite.rightAnchor = rightAnchor;
			sprite.topAnchor = topAnchor;
			sprite.bottomAnchor = bottomAnchor;
			if(pulseCounter!=0)
				pulseCounter = 0;
		}
	}
}
