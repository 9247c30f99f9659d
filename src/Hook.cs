/*
 * The hook a HookMan anchors while climbing, acting as a damageable agent. It starts at full
 * health with its collider off, so it cannot be hit. Activate, called by HookMan once the hook is
 * anchored, turns the collider on and runs the sheet's ON_CAST_END effects. Damage that brings
 * health to zero turns the collider off again and tells the hookman, which falls if it is still
 * climbing.
 */
using UnityEngine;

public class Hook : Agent
{
	public HookMan hookman;

	protected override void Init()
	{
		base.Init();
		Setup();
	}

	void Setup()
	{
		traits.health = traits.baseHealth;
		isDead = false;

		collider.enabled = false;
	}

	public void Activate()
	{
		collider.enabled = true;

		// magic casting effects?
		if (sheet.effects != null)
		{
			foreach (EffectSheet effectSheet in sheet.effects)
			{
				if (effectSheet.occurance == EffectSheet.Occurance.ON_CAST_END)
				{
					EffectFactory.Create(effectSheet, this, this, null);
				}
			}
		}
	}

	public override object Receive(Message message, Atom sender, params object[] args)
	{
		base.Receive(message, sender, args);

		switch (message)
		{
			case Message.RESET_FROM_POOL:
				return null;

			case Message.OFFSET_HEIGHT:
				if (traits.assignedToFloor == false)
				{
					float startY = (float) args[0];
					float offset = (float) args[1];
					// Both args must be boxed floats for these unboxing casts, and only hooks at
					// or above startY are shifted.
					if (mytransform.position.y >= startY)
					{
						mytransform.position = new Vector3(mytransform.position.x, mytransform.position.y + offset, mytransform.position.z);
					}
				}
				break;

			case Message.DAMAGE:
				ReceiveDamage((Damage)args[0]);
				break;
		}

		return null;
	}

	void ReceiveDamage(Damage damage)
	{
		if (isDead == true)
			return;


		float totalDmgPhysical = damage.physicalDmg;
		float totalDmgMagical  = damage.magicDmg;
		// Physical and magic damage are summed with no armor applied: 5 physical plus 3 magic
		// takes 8 health.
		float totalDmg = totalDmgPhysical + totalDmgMagical;

		traits.health -= totalDmg;
		if (traits.health <= 0)
		{
			Die();
		}
	}

	void Die()
	{
		collider.enabled = false;
		hookman.HookDestroyed();
	}
}
