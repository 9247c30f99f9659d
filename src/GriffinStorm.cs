/*
 * An agent that, after Message.START, fires its weapon at random points above the tower roof every
 * interval until its lifetime ends, then deactivates itself.
 */
using UnityEngine;

public class GriffinStorm : Agent {
	WeaponCard weapon;
	int level;
	/// <summary>
	/// Infinite starting values keep Update from dying or firing, and the weapon from being used,
	/// until START sets real ones, because infinity minus deltaTime stays infinite.
	/// </summary>
	float lifetime = float.PositiveInfinity;
	float timeBetweenFirings = float.PositiveInfinity;
	float fireTimer = float.PositiveInfinity;
	
	protected override void Init() {
		base.Init();
	}
	
	public override void Start () {
		base.Start();
		foreach(EffectSheet effectSheet in sheet.effects) {
			if(effectSheet.occurance == EffectSheet.Occurance.ON_START) EffectFactory.Create(effectSheet, this, this, null);
		}
	}
	
	void Update () {
		lifetime -= Game.deltaTime;
		if(lifetime <= 0) { Die(); return; }
		
		fireTimer -= Game.deltaTime;
		if(fireTimer <= 0) {
			fireTimer = timeBetweenFirings;
			Vector3 pos = this.mytransform.position;
			// The rotation about the Y axis keeps this height (the integer angle lies in -15..14),
			// and the 1.2 scale then multiplies it too, so a roof y of 10 gives 17.2 and then
			// 20.64.
			pos.y = Tower.sharedTower.roofPos.y + 7.2f;
			int angle = Random.Range(-15, 15);
			pos = Quaternion.AngleAxis(angle, Vector3.up) * pos;
            pos *= 1.2f;
			weapon.FireAt(null, this, pos);	
		}
	}
	
	void Die() {
		gameObject.SetActive(false);
	}
	
	void InitWeapon(int weaponLevel)
	{
		sheet.weapon.level = weaponLevel;
		sheet.weapon.Init();
		weapon = sheet.weapon.currentLevel;
	}
	
	public override object Receive(Message message, Atom sender, params object[] args) {
		if(message == Message.START) {
			level = (int)args[0];
			lifetime = (float)args[1];
			timeBetweenFirings = (float)args[2];
			fireTimer = 0;
			InitWeapon(level + 1);
		}
		
		return null;
	}
}
