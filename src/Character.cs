using UnityEngine;
using System.Collections.Generic;

// an agent that fights with a weapon and can be killed: the hero, the enemies and their allies
public class Character : Agent
{
	[HideInInspector]
	public WeaponCard currentWeapon;
	[HideInInspector]
	public float attackCooldownLeft;
	[HideInInspector]
	public bool isAttacking;

	public override void InitState()
	{
		base.InitState();
		if (sheet.weapon != null)
			SetWeapon(sheet.weapon.name, sheet.weapon.level);
	}

	public void SetWeapon(string name, int level)
	{
		WeaponSheet weaponSheet = Sheets.GetWeaponSheetByName(name);
		currentWeapon = weaponSheet.levels[Mathf.Clamp(level, 1, weaponSheet.levels.Count) - 1].Clone();
	}

	void OnEnable()
	{
		if (!isDead)
			Join();
	}

	void OnDisable()
	{
		if (Game.manager != null)
			Leave();
	}

	// enemies in one list, the player and allies in the other
	protected void Join()
	{
		List<Character> side = kind.isOfAgentKind(AgentSheet.Kind.ENEMY) ? Game.manager.enemies : Game.manager.playerAndAllies;
		if (!side.Contains(this))
			side.Add(this);
	}

	protected void Leave()
	{
		Game.manager.enemies.Remove(this);
		Game.manager.playerAndAllies.Remove(this);
	}

	protected virtual void Die()
	{
		isDead = true;
		Leave();
	}

	// armor and magic armor take their percent off; returns the health lost
	protected virtual float ReceiveDamage(Damage damage)
	{
		if (isDead)
			return 0;

		float physical = damage.physicalDmg - damage.physicalDmg * (traits.armor / 100f);
		float magic = damage.magicDmg - damage.magicDmg * (traits.magicArmor / 100f);
		traits.health -= physical + magic;
		if (traits.health <= 0)
			Die();
		return physical + magic;
	}

	public override object Receive(Message message, Atom sender, params object[] args)
	{
		if (message == Message.DAMAGE)
		{
			return ReceiveDamage((Damage)args[0]);
		}
		else if (message == Message.OFFSET_HEIGHT)
		{
			// a floor was put in below
			if (!traits.assignedToFloor && mytransform.position.y >= (float)args[0])
				mytransform.position += new Vector3(0, (float)args[1], 0);
			return null;
		}
		return base.Receive(message, sender, args);
	}
}
