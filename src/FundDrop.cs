/*
 * Pickup that pays its reward when the player's object enters its trigger or when an auto-collect
 * timer runs out, and otherwise removes itself when a disappear timer ends. Collect adds ore, gold
 * or gems by kind and, when set, applies an effect to the collecting agent. It then shows and
 * detaches the reward text and passes the drop to DropManager to destroy. During the last two
 * seconds before disappearing, the reward text's parent mesh blinks.
 */
using UnityEngine;

public class FundDrop : Drop
{
	public int reward;
	public EffectSheet effect;


	private float autoCollectTime = 0;

	private float disappearTime = 0;

	private float blinkTimer = 0;

	public MoveDropText moveDropTxt;

	void Awake()
	{
		mytransform = transform;
	}

	void OnDestroy()
	{}
	
	
	// gets called when an agent enters the bag
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == Game.manager.thePlayer.gameObject)
		{
			Collect(other.gameObject);
		}
	}
	
	
	private void AllWavesKilled()
	{
	}
	
	private void Collect(GameObject target)
	{
		int lootedAmt = 0;
		// Any other kind pays nothing, so the text shows +0.
		switch (kind)
		{
		case Kind.ORE:
			AudioController.Play("Ore");
			lootedAmt = Game.manager.AddOre(reward,Game.ResourceOrigin.DROP);
			break;
		case Kind.GOLD:
			AudioController.Play("Gold");
			lootedAmt = HQ.center.AddGold(reward,Game.ResourceOrigin.DROP);
			HQ.center.coinsColletedInLevel += lootedAmt;
			break;
		case Kind.GEMS:
			AudioController.Play("Gem");
			lootedAmt = HQ.center.AddGems(reward,Game.ResourceOrigin.DROP);
			HQ.center.gemsCollectedInLevel += lootedAmt;
			break;
		default:
			break;
		}
		if (effect != null && target != null)
		{
			Agent targetAgent = target.GetComponent<Agent>();
			if (targetAgent != null)
			{
				EffectFactory.Create(effect,null,null,targetAgent);
			}
		}
		moveDropTxt.gameObject.SetActive(true);
		// Shows the amount the add call returned, not the configured reward.
		moveDropTxt.SetRewardText ("+" + lootedAmt.ToString ());
		moveDropTxt.gameObject.transform.parent = null;
		DropManager.manager.DestroyDrop(this);
	}
	
	void Update ()
	{
		// A timer at 0 is off; SetAutoCollect and SetDisappearTime arm them.
		if (autoCollectTime > 0)
		{
			autoCollectTime -= Game.deltaTime;
			if (autoCollectTime <= 0)
			{
				Collect(Game.manager.thePlayer.gameObject);
			}
		}

		if (disappearTime > 0)
		{
			disappearTime -= Game.deltaTime;
			if(disappearTime <= 2f)
			{
				// Blinks hidden for 0.1 s, then shown for 0.1 s, timed with Time.deltaTime while
				// the countdowns use Game.deltaTime.
				blinkTimer += UnityEngine.Time.deltaTime;
				
				if(blinkTimer < 0.1f)
				{
					moveDropTxt.GetComponentInParent<MeshRenderer>().enabled = false;
				}
				else
				{
					moveDropTxt.GetComponentInParent<MeshRenderer>().enabled = true;
				}
				if(blinkTimer >= 0.2f)
				{
					blinkTimer = 0f;
				}
			}
			
			if(disappearTime <= 0)
			{
				DropManager.manager.DestroyDrop(this);
			}
		}
	}

	public void SetAutoCollect(float time)
	{
		autoCollectTime = time;
	}

	public void SetDisappearTime(float time)
	{
		disappearTime = time;
	}
}
