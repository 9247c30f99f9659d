/*
 * Runs a lightning bolt agent that moves upward along the tower on a floor driver. The bolt
 * switches between an acting window and a resting window, with its collider and visual on only
 * while acting. It vanishes when its lifetime runs out, when no target waypoint is left, or when
 * it hits the base.
 */
using UnityEngine;
using System.Linq;

public class BaronLightning : Agent {

	public GameObject lightningVisual;
	
	private FloorDriver floorDriver;
	
	private Damage primaryDamage;
	
	private float time;
	private bool acting;
	
	protected override void Init()
	{
		base.Init();
		floorDriver = FloorDriver.CreateFrom(this, mytransform);
		driver = floorDriver;
		
		// Uses the sheet's first on-hit damage effect unless SETUP_DAMAGE has already supplied the
		// damage.
		if (primaryDamage == null)
		{
			foreach (EffectSheet effectSheet in sheet.effects)
			{
	            if (effectSheet.occurance == EffectSheet.Occurance.ON_HIT && 
		            effectSheet.kind == EffectSheet.Kind.DAMAGE)
				{
					primaryDamage = effectSheet.damage;
					break;
				}
			}
		}
		
		
        acceptsTargets = sheet.acceptsTargets;
		// Registered in otherAgents here and removed from it in Die.
		Game.manager.otherAgents.Add(this);
	}
	
	public override void Start()
	{
		base.Start();
		floorDriver.Start();
		
        foreach (EffectSheet effectInfo in sheet.effects)
        {
            if (effectInfo.occurance == EffectSheet.Occurance.ON_START)
            {
                EffectFactory.Create(effectInfo, this, this);
			}
		}
	}
	
	/// <summary>
	/// Lifetime and the waypoint check come first, so an expired bolt never moves again.
	/// </summary>
	void Update()
    {
		traits.lifetime -= Game.deltaTime;
        
		if (traits.lifetime <= 0) 
		{ 
		    Die();
			return;
		}
		
		if (floorDriver.state.targetWaypoint == null)
		{
		    Die();
		    return;
		}
		
		floorDriver.LinearMotion(traits.speed);
		
		// time is 0 until SetActing runs, so switching starts only after SETUP_DAMAGE. For
		// example, an actTime of 0.5 and a staytime of 1 give 0.5 s on and 1 s off, repeating.
		if (time > 0)
		{
			time -= Game.deltaTime;
			
			if (time <= 0)
			{
				if (acting)
				{
					SetStay();
				}
				else
				{
					SetActing();
				}
			}
		}
	}
	
	private void SetActing()
	{
		if (!acting)
		{
			acting = true;
			collider.enabled = true;
			
			lightningVisual.gameObject.SetActive(true);
			time = traits.actTime;
		}
	}
    
	private void SetStay()
	{
		if (acting)
		{
			acting = false;
			collider.enabled = false;
			
			lightningVisual.gameObject.SetActive(false);
			time = traits.staytime;
		}
	}
	
	/// <summary>
	/// Only the most recently added target is handled. Hitting the base deals damage and ends the
	/// bolt. Allies and the player take damage while the bolt continues.
	/// </summary>
	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		
		if (newTargets.Count == 0)
		{
			return;
		}
		
		Agent hitted = newTargets.targets.Last().agent;
		if (hitted.kind.isOfAgentKind(AgentSheet.Kind.BASE))
		{
			hitted.Receive(Message.DAMAGE, this, primaryDamage);
			Die();
		}
		else if (hitted.kind.isOfAgentKind(AgentSheet.Kind.ALLY) ||
		            hitted == Game.manager.thePlayer)
		{
			hitted.Receive(Message.DAMAGE, this, primaryDamage);
		}
	}
	
    private void Die()
    {
		Game.manager.otherAgents.Remove(this);
		
		mytransform.gameObject.SetActive(false);
    }
	
	public override object Receive(Message message, Atom sender, params object[] args)
	{
		// Shifts the bolt by offsetHeight only if it sits at or above indexPos, and only if it is
		// not assigned to a floor.
		if (message == Message.OFFSET_HEIGHT)
		{
			if (!traits.assignedToFloor)
			{
				float indexPos = (float)args[0];
				float offsetHeight = (float)args[1];
				if (mytransform.position.y >= indexPos)
				{
					mytransform.position = new Vector3(mytransform.position.x, 
												       mytransform.position.y + offsetHeight, 
												       mytransform.position.z);
				}
			}
		}
		else if (message == Message.SET_POSITION)
		{
			if (!traits.assignedToFloor)
			{
				Vector3 pos;
				if (args.Length == 0)
				{
					pos = mytransform.position;
				}
				else
				{
					pos = (Vector3)args[0];
				}
				
				// Places the bolt on the floor driver and sends it upward. With no argument it
				// stays where it is.
				floorDriver.SetPosition(pos);
				floorDriver.ContinueInDirection(EDirection.UP);
			}
		}
		else if (message == Message.SETUP_DAMAGE)
		{
			// New damage replaces the cached value and switches the bolt into its acting window at
			// once.
			primaryDamage = (Damage)args[0];
			SetActing();
		}
		
		return null;
	}
}
