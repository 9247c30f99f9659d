using UnityEngine;

public class BattleScreenItemFrame : MonoBehaviour
{
	bool enlarged;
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
		enlarged = true;
		time = 0;
	}
	
	public void stopPulsing() 
	{ 
		enlarged = false;
	}
	
	void Update() 
	{ 
		if(enlarged)
		{
			sprite.leftAnchor.target = null;
			sprite.rightAnchor.target = null;
			sprite.topAnchor.target = null;
			sprite.bottomAnchor.target = null;
			
			time += HQ.deltaTime;
			float cos = Mathf.Sin(time*15);
			if(cos>0.99f)
				pulseCounter++;
			
			Vector3 sinScale = new Vector3(1 + cos*scaleAmount, 1 + cos*scaleAmount, 1);
			transform.localScale = sinScale;
			
			if(pulseCounter>1 && cos>-0.1f && cos<0.1f )
				stopPulsing();
		}
		else
		{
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
