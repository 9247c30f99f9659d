/*
 * Runs the player's base. It registers itself as the game's base and handles DAMAGE by subtracting
 * physical plus magic damage. The first time health reaches zero it disables both colliders, plays
 * the roof's death animation and spawns on-death effects. Hits that leave it alive play a hit
 * animation and reveal damage overlays as health falls.
 */
using UnityEngine;

public class Base : Agent
{
	public Roof roof;
	public GameObject damagePhase1;
	public GameObject damagePhase2;
	public GameObject damagePhase3;
	public GameObject damagePhase4;
	
	protected override void Init()
	{
	    base.Init();
		Game.manager.theBase = this;
	}
	
	public override object Receive(Message message, Atom sender, params object[] args)
	{
	    if (message == Message.DAMAGE)
	    {
	        var damage = (Damage)args[0];
	        var damageValue = damage.physicalDmg + damage.magicDmg;
	        
	        traits.health -= damageValue;
	        // isDead makes the death branch run once. Later hits still lower health but skip both
	        // branches' visuals.
	        if (traits.health <= 0 && !isDead)
			{
	            isDead = true;
	            roof.collider.enabled = false;
	            collider.enabled = false;
	            roof.animation.Play("die");
				if (sheet.effects != null)
				{
					foreach (EffectSheet effectInfo in sheet.effects)
					{
						if (effectInfo.occurance == EffectSheet.Occurance.ON_DEATH)
						{
							EffectFactory.Create(effectInfo, this, this);
						}
					}
				}
				
				roof.playsAnims = false;
			}
	        else 
			{
				if (roof.numGuests == 0 && roof.playsAnims)
				{
					roof.animation.Play("hit");
				}
				
				// Checks the lowest threshold first and turns on at most one overlay per hit. For
				// example, with base 100, a drop from 80 to 30 (0.3) turns on only phase 3, and
				// phases 1 and 2 stay hidden.
				if (traits.health/traits.baseHealth < 0.2f && !damagePhase4.activeInHierarchy)
				{
					damagePhase4.SetActive(true);
				}
				else if (traits.health/traits.baseHealth < 0.35f && !damagePhase3.activeInHierarchy)
				{
					damagePhase3.SetActive(true);
				}
				else if (traits.health/traits.baseHealth < 0.55f && !damagePhase2.activeInHierarchy)
				{
					damagePhase2.SetActive(true);
				}
				else if (traits.health/traits.baseHealth < 0.7f && !damagePhase1.activeInHierarchy)
				{
					damagePhase1.SetActive(true);
				}
			}
	        
	        // Returns the damage dealt; any other message returns null.
	        return damageValue;
	    }
	    
	    return null;
	}
}
