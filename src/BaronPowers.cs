/*
 * Holds each Baron power's runtime state, while the matching Baron callback advances its phase
 * every frame. Activate only raises the active flag. DeActivate sends the power back to IDLE,
 * clears its flags and restarts the sheet cooldown from full. Subtypes add their own timers and
 * effect handles, and the imp and breath types also destroy their live effects when deactivated.
 */
using UnityEngine;
[System.Serializable]
public class BaronPower
{
	public enum Phase
	{
		IDLE,
		PHASE_1,
		PHASE_2,
		PHASE_3,
		PHASE_4,
		PHASE_5,
		PHASE_6
	}
	
	public Phase phase;
	
	/// <summary>
	/// The cloned level sheet; its cooldownLeft is the live cooldown.
	/// </summary>
	public PowerSheet powerSheet;
	
	public bool cooldownReady;
	/// <summary>
	/// Recomputed by the callback every frame; the attack loop activates the last ready power in
	/// list order.
	/// </summary>
	public bool readyForAction;
	public bool active;
	/// <summary>
	/// While true, the Baron removes its Move action.
	/// </summary>
	public bool blockMovement;
	
	public float timer;
	
	/// <summary>
	/// The Baron method called each frame with this instance.
	/// </summary>
	public BaronPowerAction action;
	
	public void Activate()
	{
		active = true;
	}
	
	public virtual void DeActivate()
	{
		phase = Phase.IDLE;
		active = false;
		blockMovement = false;
		powerSheet.cooldownLeft = powerSheet.cooldown;
	}
}
[System.Serializable]
public class BaronPower_Imp : BaronPower
{
	public int totalSpawned;
	public float timeBetweenSpawns;
	public float spawnCooldown;
	public Transform spawnPoint;
	public Transform targetPoint;
	
	public Atom chargingEffect;
	public Atom spawnImpLoopEffect;
	
	public void RemoveEffects()
	{
		if (chargingEffect != null)
		{
			EffectFactory.DestroyEffect(chargingEffect);
			chargingEffect = null;
		}
		if (spawnImpLoopEffect != null)
		{
			EffectFactory.DestroyEffect(spawnImpLoopEffect);
			spawnImpLoopEffect = null;
		}
	}
	
	/// <summary>
	/// Does the same reset as the base type, then destroys any charging or spawn loop effect still
	/// alive.
	/// </summary>
	public override void DeActivate()
	{
		phase = Phase.IDLE;
		active = false;
		blockMovement = false;
		powerSheet.cooldownLeft = powerSheet.cooldown;
		
		RemoveEffects();
	}
}
[System.Serializable]
public class BaronPower_Tremor : BaronPower
{
	public float castTime;
	public float timeBetweenSpawns;
	public float spawnCooldown;
	public int tremorsSpawned;
	
	/// <summary>
	/// Floor indices waiting to receive a tremor; each summon removes one.
	/// </summary>
	public System.Collections.Generic.List<int> floorTargets = new System.Collections.Generic.List<int>();
	
	public override void DeActivate ()
	{
		base.DeActivate ();
	}
}
[System.Serializable]
public class BaronPower_VampireBreath : BaronPower
{
	public float castTime;
	public float duration;
	public float damageInterval;
	public float spawnCooldown;
	
	public Atom breathEffect;
	
	
	/// <summary>
	/// Besides the base reset, destroys a breath effect that is still playing, so an interrupted
	/// breath does not linger.
	/// </summary>
	public override void DeActivate()
	{
		blockMovement = false;
		active = false;
		phase = Phase.IDLE;
		powerSheet.cooldownLeft = powerSheet.cooldown;
		if (breathEffect != null)
		{
			EffectFactory.DestroyEffect(breathEffect);
			breathEffect = null;
		}
	}
}
