/*
 * A target that counts hits. Each DAMAGE message raises a counter shown as "hits/6" on two text
 * meshes, and the sixth hit kills it. A pause of hitResetTime without hits resets the count. After
 * death it waits the sheet's dead time, fires any on-decompose effects and deactivates itself.
 */
using UnityEngine;

public class TrainingDummy : Agent 
{
	public TextMesh textDisplay;
	public TextMesh textDisplayShadow;
	
	private float timeBetweenHits;
	[HideInInspector]
	public int timesHit = 0;
	private int howManyHits = 6;
	
	public float hitResetTime = 1f;
	
	private float deadTime;
	
	public FloorDriver floorDriver;
	
	protected override void Init()
	{
		base.Init();
		floorDriver = FloorDriver.CreateFrom(this, mytransform);
		driver = floorDriver;
	}
	
	public override void Start()
	{
		base.Start();
		
		PlayAnimation("idle");
		floorDriver.Start();
	}
	
	public override object Receive (Message message, Atom sender, params object[] args)
	{
		if(message == Message.DAMAGE)
		{
			if(isDead)
				return 0;
			
			timesHit++;
			textDisplay.text = timesHit + "/" + howManyHits;
			textDisplayShadow.text = timesHit + "/" + howManyHits;
			
			// Each hit restarts the reset window. For example, with 1 second, all six hits must
			// come less than a second apart.
			timeBetweenHits = this.hitResetTime;
			
			if(timesHit == howManyHits)
			{
				Die();
			}
			
			return 0;
		}
		
		// Messages other than DAMAGE are not passed to the base class.
		return null;
	}
	
	void Update()
	{
		if(isDead)
		{
			// The decomposition countdown starts from sheet.deadTime, which Die sets.
			deadTime -= Game.deltaTime;
			if(deadTime <= 0f)
			{
				if(sheet.effects != null)
				{
					foreach( EffectSheet uSheet in sheet.effects )
					{
						if( uSheet.occurance == EffectSheet.Occurance.ON_DECOMPOSE )
						{
							EffectFactory.Create(uSheet, null, this );
						}
					}
				}
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			timeBetweenHits -= Game.deltaTime;
			if(timeBetweenHits <= 0f)
			{
				timesHit = 0;
				textDisplay.text = timesHit + "/" + howManyHits;
				textDisplayShadow.text = timesHit + "/" + howManyHits;
			}
		}
	}
	
	void Die()
	{
		isDead = true;
		PlayAnimation("die");
		
		deadTime = sheet.deadTime;
		
		EventManager.manager.enemyKilled(this, mytransform.position);
	}
}
