// The host's table for the level's traps, turrets, guard and sacrificial floors, projectiles, effects, drops, the baron and his imps.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BattlePrefabs
{
	// Adds these prefabs to Engine.Prefabs (after LevelScene's: the heroes' prefabs are wrapped).
	public static void Register()
	{
		// The heroes (LevelScene's prefabs) get the clips of their powers: the shockwave fires and the stab strikes while theirs play.
		foreach (string hero in new[] { "Prefabs/Hero1", "Prefabs/Hero3" })
		{
			Func<GameObject> make = Engine.Prefabs[hero];
			Engine.Prefabs[hero] = () => Clips(make(), "special", "comboroll", "griffin");
		}
		LevelScene.Floors<Floor>(Floor.Kind.SACK_TRAP, (floor, path) =>
		{
			LevelScene.Agent<SackTrap>(path + "/Sack", "SackTrap", 0.8f).transform.localPosition = LevelScene.Path(8);
			LevelScene.Box(path + "/Sack/Eye", 1f, typeof(TargetDetector));
		});
		LevelScene.Floors<Floor>(Floor.Kind.ROLLING_FIREBALL, (floor, path) =>
		{
			Turret turret = LevelScene.Agent<Turret>(path + "/Turret", "FireballTurret", 0.5f);
			turret.transform.localPosition = LevelScene.Path(12);
			turret.requiresTarget = true;
			turret.myFloor = floor;
		});
		LevelScene.Floors<GuardFloor>(Floor.Kind.Castle, (floor, path) =>
		{
			floor.joinedAlly = LevelScene.Agent<NPC>(path + "/Guard", "Guard", 0.8f);
			floor.joinedAlly.transform.localPosition = LevelScene.Path(4);
			floor.cooldown = 10;
		});
		LevelScene.Floors<SacrificialFloor>(Floor.Kind.SACRIFICIAL, (floor, path) =>
		{
			floor.joinedAlly = LevelScene.Agent<NPC>(path + "/Demon", "Demon", 0.8f);
			floor.sacrificesReqired = 2;
		});
		LevelScene.Floors<Floor>(Floor.Kind.SEDUCER_TRAP, (floor, path) =>
		{
			SeducerTrap trap = LevelScene.Agent<SeducerTrap>(path + "/Seducer", "SeducerTrap", 1f);
			trap.transform.localPosition = LevelScene.Path(8);
			trap.readyForActionEffect = new EffectSheet();
			trap.attackEffect = new EffectSheet();
			trap.enemyDebuffEffect = new EffectSheet();
		});

		foreach (string name in new[] { "Fireball", "ShockWave", "LightningBall" })
			Prefab("Projectiles/" + name, () => Shot<Projectile>(name));
		Prefab("Projectiles/GriffinBolt", () => Shot<VerticalProjectile>("GriffinBolt"));
		foreach (string name in new[] { "SlideTrail", "BreathPrepare", "Breath" })
			Prefab("Effects/" + name, () => Build.Add<VisualEffect>(name));
		Loot("OreDrop", Drop.Kind.ORE, 5);
		Loot("GoldDrop", Drop.Kind.GOLD, 10);
		Loot("GemDrop", Drop.Kind.GEMS, 1);

		Prefab("Prefabs/GriffinStorm", () => LevelScene.Agent<GriffinStorm>("GriffinStorm", "GriffinStorm", 0.1f));
		Prefab("Prefabs/LightningBolt", () => LevelScene.Agent<BaronLightning>("LightningBolt", "LightningBolt", 0.8f));
		Prefab("Prefabs/Tremor", () => LevelScene.Agent<Tremor>("Tremor", "Tremor", 1.5f));
		Prefab("Prefabs/Imp_red", () => LevelScene.Agent<Imp>("Imp_red", "Imp_red", 0.6f).gameObject.layer = Tables.Enemies);
		Prefab("Prefabs/BaronBlood", () =>
		{
			Baron baron = LevelScene.Agent<Baron>("BaronBlood", "BaronBlood", 1f);
			baron.gameObject.layer = Tables.Enemies;
			baron.locators = new List<Locator>();
			Locator.Location[] kinds = { Locator.Location.MISSILE_FIRING_LOW_POINT, Locator.Location.SPAWN_POINT, Locator.Location.GOTO_POINT };
			for (int i = 0; i < kinds.Length; i++)
			{
				Locator locator = Build.Add<Locator>("BaronBlood/" + kinds[i]);
				locator.location = kinds[i];
				locator.transform.localPosition = new Vector3(0, i == 1 ? 1 : 0.5f, 0);
				baron.locators.Add(locator);
			}
		});
	}

	// Clips of a second that the agent on the object plays by name.
	static GameObject Clips(GameObject go, params string[] names)
	{
		Agent agent = go.GetComponent<Agent>();
		foreach (string name in names)
		{
			agent.anim.AddClip(new AnimationClip { length = 1 }, name);
			agent.animationDefinitions.Add(new AnimDef { name = name });
		}
		return go;
	}

	// A prefab at the Resources path, its root named after the path's last part.
	static void Prefab(string path, Action make)
	{
		LevelScene.Prefab(path, name => make());
	}

	// A projectile; the target it homes in on is given when it is fired.
	static void Shot<T>(string name) where T : Projectile
	{
		T shot = LevelScene.Agent<T>(name, "Projectile", 0.5f);
		shot.gameObject.layer = Tables.PlayersShots;
		shot.homingTarget = shot;
	}

	// A drop: the effect an enemy leaves where it dies, collected when the hero touches it, with its "+reward" text that rises.
	static void Loot(string name, Drop.Kind kind, int reward)
	{
		Prefab("Effects/" + name, () =>
		{
			FundDrop drop = LevelScene.Box(name, 1f, typeof(VisualEffect), typeof(FundDrop)).GetComponent<FundDrop>();
			drop.kind = kind;
			drop.reward = reward;
			drop.moveDropTxt = Build.Off(name + "/Text", typeof(TextMesh), typeof(MoveDropText)).GetComponent<MoveDropText>();
			Build.Add<TextMesh>(name + "/Text/Shadow");
			Build.Add<TextMesh>(name + "/Text/Shadow/Shadow");
		});
	}
}
