using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The powers, the floors, building with ore, drops and the baron, in levels started the way the game starts them.
public class BattlePowersTests
{
	// From a new game past the tutorial into the island's level: its tower of the floors, the powers and floors the player took, his ore.
	static Game Level(string island, Floor.Kind[] tower, PowerSheet.Kind[] powers, Floor.Kind[] floors = null, int ore = 0, Floor.Kind levelTwo = Floor.Kind.NONE)
	{
		Play.ToTitle();
		Play.Run("touch 320 700", "frames 30");
		HQ hq = HQ.center;
		hq.setGameStateAfterVictory(true);
		IslandState state = hq.mapState.GetState(island);
		// The island's location is taken from the strategy's named locations before the attack is
		// prepared.
		state.location = HQ.strategy.namedLocations[island];
		hq.prepareForAttack(state, 1);
		// This replaces the island's tower with the given kinds.
		state.myTower.floors = tower.Select(k => new FloorDefinition { kind = k }).ToList();
		hq.playerState.battlePowers.Clear();
		hq.playerState.battlePowers.AddRange(powers.Select(k => new BattlePower { kind = k, level = 1 }));
		// Each power's shop item is set to level 1, to match the battle power.
		foreach (PowerSheet.Kind kind in powers)
			hq.mapState.powerItemStates[(int)kind].currentLevel = 1;
		hq.playerState.battleFloors.Clear();
		hq.playerState.battleFloors.AddRange((floors ?? new Floor.Kind[0]).Select(k => new BattleFloor { kind = k, level = 1 }));
		foreach (Floor.Kind kind in floors ?? new Floor.Kind[0])
			hq.mapState.floorItemStates[(int)kind].currentLevel = 1;
		// The shop level caps the upgrade in the level. Without levelTwo the upgrade button stays
		// off, as BuildingAndUpgradingAreRefusedUnpaidOrUnbought shows.
		if (levelTwo != Floor.Kind.NONE)
			hq.mapState.floorItemStates[(int)levelTwo].currentLevel = 2;
		hq.playerState.startGameOre = ore;
		// The tutorial's manager is kept so that the wait can tell when the new level's manager
		// has replaced it.
		Game tutorial = Game.manager;
		LevelLoader.LoadLevel(true);
		Assert.True(Until(() => Game.manager != tutorial && Game.manager != null && Game.manager.thePlayer != null, 20));
		return Game.manager;
	}

	// Runs frames until the condition holds, for at most the seconds; whether it held.
	static bool Until(Func<bool> done, float seconds)
	{
		// At 30 frames a second, for example 1.5 s gives 45 frames. done() is asked once more at
		// the end, so a condition met on the last frame still counts.
		for (int i = 0; i < seconds * 30 && !done(); i++)
			Program.Run("frames 1", System.IO.TextWriter.Null);
		return done();
	}

	// Walks the hero up or down (touches at the bottom of the screen) toward the height given each frame, until done.
	static bool Walk(Func<float> height, Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++)
		{
			float dy = height() - Game.manager.thePlayer.mytransform.position.y;
			// A touch on the left of the bottom walks him up and one on the right walks him down.
			// Within 0.1 of the height he stands.
			Program.Run(dy > 0.1f ? "touch 40 100" : dy < -0.1f ? "touch 600 100" : "frames 1", System.IO.TextWriter.Null);
		}
		return done();
	}

	static string Tap(Component button) { return Play.Run("tap " + Engine.PathOf(button.gameObject)); }

	static float Distance(Agent a, Agent b) { return (a.mytransform.position - b.mytransform.position).magnitude; }

	// The enemy on the tower nearest below the hero, alive.
	static Character Nearest()
	{
		// y > -0.1 leaves out enemies not yet on the tower. An enemy above the hero has a negative
		// Below and sorts first.
		return Game.manager.enemies.Where(e => !e.isDead && e.mytransform.position.y > -0.1f).OrderBy(e => Below(e)).FirstOrDefault();
	}

	static float Below(Agent enemy) { return Game.manager.thePlayer.mytransform.position.y - enemy.mytransform.position.y; }

	// Whether the nearest enemy on the tower is below the hero by min to max.
	static bool Below(float min, float max)
	{
		Character enemy = Nearest();
		return enemy != null && Below(enemy) > min && Below(enemy) < max;
	}

	// Taps the power's button: the power fires at once or after its preparing, and its button is off while it cools down.
	static void Use(PowerSheet power, UIButton button)
	{
		Tap(button);
		// The wait allows for a power's preparing time. Once it fires, at most a frame (1/30 s)
		// has passed, which stays inside the 0.05 s range.
		Assert.True(Until(() => power.cooldownLeft > 0, 1.5f));
		Assert.InRange(power.cooldownLeft, power.cooldown - 0.05f, power.cooldown);
		// One frame lets the button show the cooldown.
		Play.Run("frames 1");
		Assert.False(button.isEnabled);
	}

	// The powers taken, on the buttons in the order of the hero's sheet; the knights come up the tower to the hero under the roof.
	[Theory]
	[InlineData(PowerSheet.Kind.SLIDE, PowerSheet.Kind.SHOCKWAVE, PowerSheet.Kind.STAB)]
	[InlineData(PowerSheet.Kind.GRIFFIN_STORM, PowerSheet.Kind.TELEPORT, PowerSheet.Kind.LIGHTNING_BALL)]
	[InlineData(PowerSheet.Kind.AVOIDANCE_POWER)]
	public void EachPowerTakenFiresOnItsButtonHitsAndCoolsDown(params PowerSheet.Kind[] taken)
	{
		Game game = Level("Island_18", new Floor.Kind[0], taken);
		HumanPlayer hero = game.thePlayer;
		UIButton[] buttons = { InGameUI.manager.power1Button, InGameUI.manager.power2Button, InGameUI.manager.power3Button };
		Assert.Equal(taken, hero.powers.Select(p => p.kind));
		Assert.Equal(taken.Length, buttons.Count(b => b.gameObject.activeSelf));
		for (int i = 0; i < taken.Length; i++)
		{
			PowerSheet power = hero.powers[i];
			Character enemy = null;
			float health = 0;
			// hurt and aim share enemy and health, so aim must run before hurt is polled.
			Func<bool> hurt = () => enemy.traits.health < health;
			Action aim = () => { enemy = Nearest(); health = enemy.traits.health; };
			switch (power.kind)
			{
				case PowerSheet.Kind.SLIDE:
					// he slides down into the knight coming up and strikes him with the slide's weapon (20, armor 10%)
					Assert.True(Until(() => Below(0.85f, 1.2f), 60));
					aim();
					float y = hero.mytransform.position.y;
					Use(power, buttons[i]);
					Assert.True(Until(hurt, 0.6f));
					Assert.Equal(health - 18, enemy.traits.health, 3);
					Assert.True(hero.mytransform.position.y < y - 0.3f);
					break;
				case PowerSheet.Kind.SHOCKWAVE:
				case PowerSheet.Kind.LIGHTNING_BALL:
					// a shot flies down the tower and strikes the knight before he is in the hero's reach (15, armor 10%; 25 magic)
					Assert.True(Until(() => Below(1f, 1.8f), 60));
					aim();
					Use(power, buttons[i]);
					Assert.True(Until(hurt, 3));
					Assert.True(Distance(enemy, hero) > 1.4f);
					// For the shockwave, 15 less 10% is 13.5. The lightning ball's 25 is magic and
					// armor leaves it whole. Beyond 1.4 the knight is out of the hero's reach.
					Assert.Equal(health - (power.kind == PowerSheet.Kind.SHOCKWAVE ? 13.5f : 25), enemy.traits.health, 3);
					break;
				case PowerSheet.Kind.STAB:
					// the knight fighting him takes his sword's damage and half again
					Assert.True(Until(() => Below(0, 0.9f), 60));
					aim();
					Use(power, buttons[i]);
					Assert.True(Until(hurt, 0.3f));
					// With no floors there is no combo, so the sword deals 10: 10 × 1.5 = 15, less
					// 10% armor, is 13.5.
					Assert.Equal(health - 13.5f, enemy.traits.health, 3);
					break;
				case PowerSheet.Kind.GRIFFIN_STORM:
					// griffins above the roof shoot bolts down the tower that strike the knights below
					Assert.True(Until(() => game.enemies.Any(e => Distance(e, hero) < 6), 60));
					Use(power, buttons[i]);
					Assert.True(Until(() => Program.Find("GriffinStorm(Clone)") != null, 2));
					// An enemy hurt beyond 1.4 is out of the hero's reach, so the bolts did it.
					Assert.True(Until(() => game.enemies.Any(e => e.traits.health < e.traits.baseHealth && Distance(e, hero) > 1.4f), 8));
					break;
				case PowerSheet.Kind.TELEPORT:
					// having gone down, he is back on the roof at once
					for (int frame = 0; frame < 30; frame++)
						Play.Run("touch 600 100", "frames 1");
					Vector3 roof = Tower.sharedTower.roof.waypoints[0].transform.position;
					Assert.True((hero.mytransform.position - roof).magnitude > 0.5f);
					Use(power, buttons[i]);
					Play.Run("frames 2");
					// The hero must stand on the roof's first waypoint within Vector3's equality
					// tolerance.
					Assert.Equal(roof, hero.mytransform.position);
					break;
				case PowerSheet.Kind.AVOIDANCE_POWER:
					// the knight's blows do him no harm for the power's time, then they do again
					Assert.True(Until(() => Below(0, 0.9f), 60));
					health = hero.traits.health;
					Use(power, buttons[i]);
					float least = health;
					// least keeps the lowest health seen. The 0.2 s margin keeps the wait inside
					// the power's time.
					Assert.False(Until(() => (least = Math.Min(least, hero.traits.health)) < health, ((AvoidancePower)power).duration - 0.2f));
					health = hero.traits.health;
					Assert.True(Until(() => hero.traits.health < health, 10));
					break;
			}
		}
		// Every power must be back to zero within 20 s. One more frame lets the buttons turn on.
		Assert.True(Until(() => hero.powers.All(p => p.cooldownLeft == 0), 20));
		Play.Run("frames 1");
		Assert.True(buttons.Take(taken.Length).All(b => b.isEnabled));
	}

	// The sack trap stuns and strikes, the fireball turret shoots, the guard fights, falls and comes back, two kills on the
	// sacrificial floor free its demon, and the sack trap and fireball floors, neighbours, give the hero their combos.
	[Fact]
	public void TheFloorsAct()
	{
		Game game = Level("Island_18", new[] { Floor.Kind.SACRIFICIAL, Floor.Kind.SACK_TRAP, Floor.Kind.ROLLING_FIREBALL, Floor.Kind.Castle }, new PowerSheet.Kind[0]);
		HumanPlayer hero = game.thePlayer;
		// The neighbouring sack trap and fireball floors each give a combo, and the sacrificial
		// and castle floors give none.
		Assert.Equal(new[] { "SACK_TRAP", "ROLLING_FIREBALL" }, game.activeFloorCombos.Select(c => c.combo.name));
		// The fireball's combo adds the 10 armor, as
		// AnUpgradeTakesOffTheCombosOfTheFloorItReplaces shows.
		Assert.Equal(((ArmoryArmor)Sheets.armory["ARMOR_1"]["1"]).physicalArmorPercentIncrease + 10, hero.traits.armor);
		// 15 includes the sack trap's combo; without floors the sword deals 10.
		Assert.Equal(15, hero.currentWeapon.damage.physicalDmg);
		// Index 0 is the ground floor, so the given kinds start at 1.
		GuardFloor castle = (GuardFloor)Tower.sharedTower.floors[4];
		SacrificialFloor altar = (SacrificialFloor)Tower.sharedTower.floors[1];
		Dictionary<Character, float> health = new Dictionary<Character, float>();
		HashSet<string> blows = new HashSet<string>();
		bool stunned = false, guardFell = false;
		Assert.False(altar.joinedAlly.gameObject.activeSelf);
		Assert.True(Until(() =>
		{
			foreach (Character enemy in game.enemies.ToArray())
			{
				float before;
				if (health.TryGetValue(enemy, out before) && enemy.traits.health < before)
					blows.Add(enemy.sheet.name + " " + (before - enemy.traits.health).ToString("0.0"));
				health[enemy] = enemy.traits.health;
				stunned |= enemy.actions[AgentAction.Kind.Stunned].isActive;
			}
			guardFell |= castle.joinedAlly.isDead;
			// the blows on the knights: the sack's (20), the fireball's (8), the guard's sword (5), less their armor
			return blows.IsSupersetOf(new[] { "knight 18.0", "knight 7.2", "knight 4.5" }) && stunned && guardFell && !castle.joinedAlly.isDead && altar.joinedAlly.gameObject.activeSelf;
		}, 90));
		Assert.Contains(altar.joinedAlly, game.playerAndAllies);
	}

	// The seducer trap turns a knight in its reach to the player's side for its 15 seconds; then the knight is an enemy again.
	[Fact]
	public void TheSeducerTurnsAKnightForAWhile()
	{
		Game game = Level("Island_18", new[] { Floor.Kind.SEDUCER_TRAP, Floor.Kind.STANDARD_STONE }, new PowerSheet.Kind[0]);
		Character knight = null;
		Assert.True(Until(() => (knight = game.playerAndAllies.OfType<NPC>().FirstOrDefault(a => a.sheet.name == "knight")) != null, 60));
		Assert.Equal(AgentSheet.Kind.ALLY, knight.kind);
		Assert.DoesNotContain(knight, game.enemies);
		// it fights the other enemies: it must live through its 15 seconds to come back
		knight.traits.health = 1000;
		// He must stay an ally for 14.5 s and be an enemy again within 1 s more, which puts the
		// change at about 15 s.
		Assert.False(Until(() => knight.kind != AgentSheet.Kind.ALLY, 14.5f));
		Assert.True(Until(() => knight.kind == AgentSheet.Kind.ENEMY, 1));
		Assert.Contains(knight, game.enemies);
	}

	// The wave speed-up pays ore; ore pays the upgrade of the hero's floor and a floor built; the enemies' ore, gold and gems are collected.
	[Fact]
	public void BuildAndUpgradeWithOreFromTheSpeedUpAndTheDropsCollected()
	{
		Game game = Level("Island_2", new[] { Floor.Kind.SACK_TRAP }, new PowerSheet.Kind[0], new[] { Floor.Kind.ROLLING_FIREBALL }, 30, Floor.Kind.SACK_TRAP);
		InGameUI ui = InGameUI.manager;
		HQ hq = HQ.center;
		int gold = hq.currency.gold, gems = hq.currency.gems;
		Assert.Contains("HUD/Ore: 30", Play.Run("frames 1"));
		Assert.True(Until(() => ui.nextWaveButton.gameObject.activeInHierarchy, 60));
		int spawned = WaveManager.manager.totalSpawned;
		Tap(ui.nextWaveButton);
		// The speed-up pays 40 to 50 ore on top of the 30.
		Assert.InRange(game.Ore - 30, 40, 50);
		Assert.True(Until(() => WaveManager.manager.totalSpawned > spawned, 0.2f));
		int ore = game.Ore;

		Tap(ui.buildPanel.upgradeButton);
		// The upgrade costs 30 and is allowed only because levelTwo made the sack trap's level 2
		// bought.
		Assert.Equal(ore - 30, game.Ore);
		Assert.Equal(2, Tower.sharedTower.floors[1].level);
		// up on the roof, a floor he builds goes in under it
		HumanPlayer hero = game.thePlayer;
		Assert.True(Walk(() => Tower.sharedTower.roofPos.y + 0.2f, () => hero.mytransform.position.y > Tower.sharedTower.roofPos.y, 2));
		Tap(ui.buildPanel.floorButtons[0]);
		// The new floor also costs 30.
		Assert.Equal(ore - 60, game.Ore);
		Assert.Equal(new[] { Floor.Kind.GROUND, Floor.Kind.SACK_TRAP, Floor.Kind.ROLLING_FIREBALL, Floor.Kind.ROOF }, Tower.sharedTower.floors.Select(f => f.kind));
		Assert.True(hero.mytransform.position.y > Tower.sharedTower.roofPos.y);
		// The island's saved tower gets the built floor too.
		Assert.Equal(new[] { Floor.Kind.SACK_TRAP, Floor.Kind.ROLLING_FIREBALL }, hq.currentIsland.myTower.floors.Select(f => f.kind));

		// he goes down to the sack trap's floor, and to the drops the enemies leave where the traps kill them
		Assert.True(Walk(() =>
		{
			FundDrop drop = Engine.Objects().Select(o => o.GetComponent<FundDrop>()).FirstOrDefault(d => d != null && d.gameObject.activeInHierarchy);
			// With no drop showing, he waits at 6.5.
			return drop != null ? drop.transform.position.y : 6.5f;
		}, () => game.Ore > ore - 60 && hq.currency.gold > gold && hq.currency.gems > gems, 90));
		// Ore from the drops comes in steps of 5.
		Assert.Equal(0, (game.Ore - ore) % 5);
		// Over all the drops collected, the gold gained is ten times the gems gained.
		Assert.Equal(10 * (hq.currency.gems - gems), hq.currency.gold - gold);
		Assert.Equal(hq.currency.gold - gold, hq.coinsColletedInLevel);
		Assert.Contains("Text: +10", Play.Run());
	}

	// On the baron's island the baron comes with his army and uses his powers on the hero: imps that run up and blow up by him,
	// his vampire breath that drains him, tremors on the floors around and lightning that climbs the tower.
	[Fact]
	public void TheBaronFightsWithHisPowers()
	{
		Game game = Level("Island_6", new Floor.Kind[0], new PowerSheet.Kind[0]);
		Assert.Equal(Strategist.ID.BARON_0, HQ.center.baronID);
		HumanPlayer hero = game.thePlayer;
		HashSet<PowerSheet.Kind> used = new HashSet<PowerSheet.Kind>();
		bool imps = false, tremors = false, bolts = false, drained = false;
		float health = hero.traits.health;
		Assert.True(Until(() =>
		{
			Baron baron = game.enemies.OfType<Baron>().FirstOrDefault();
			// The active power is read every frame, so all four kinds show up in used.
			BaronPower power = baron == null ? null : ((BaronAttack)baron.actions[AgentAction.Kind.Attack]).activePower;
			if (power != null)
				used.Add(power.powerSheet.kind);
			imps |= game.enemies.OfType<Imp>().Any();
			tremors |= Engine.Objects().Any(o => o.activeInHierarchy && o.GetComponent<Tremor>() != null);
			bolts |= game.otherAgents.OfType<BaronLightning>().Any();
			// A drop in health only counts as drained while the breath is under the baron.
			drained |= hero.traits.health < health && baron != null && Program.Find(Engine.PathOf(baron.gameObject) + "/Breath(Clone)") != null;
			health = hero.traits.health;
			return used.Count == 4 && imps && tremors && bolts && drained;
		}, 90));
	}

	// A power used cools down only while the game runs: its button refuses taps meanwhile, and the pause stops the time.
	[Fact]
	public void APowerCoolsDownOnlyWhileTheGameRuns()
	{
		Game game = Level("Island_2", new Floor.Kind[0], new[] { PowerSheet.Kind.STAB });
		PowerSheet stab = game.thePlayer.powers[0];
		UIButton button = InGameUI.manager.power1Button;
		Use(stab, button);
		float left = stab.cooldownLeft;
		Tap(button);
		// The refused tap still runs a frame, which takes exactly deltaTime off the cooldown; it
		// does not start it again.
		Assert.Equal(left - Time.deltaTime, stab.cooldownLeft, 4);
		Tap(InGameUI.manager.pauseButton);
		left = stab.cooldownLeft;
		Play.Run("frames 60");
		// 60 paused frames leave the cooldown where it was.
		Assert.Equal(left, stab.cooldownLeft);
		Tap(InGameUI.manager.resumeButton);
		Assert.True(Until(() => button.isEnabled, stab.cooldown));
		Assert.Equal(0, stab.cooldownLeft);
	}

	// A floor the ore can't pay is refused, and so is the upgrade to a level not bought in the shop, whatever the ore.
	[Fact]
	public void BuildingAndUpgradingAreRefusedUnpaidOrUnbought()
	{
		// 29 ore is one short of the 30 that the build and the upgrade each cost.
		Game game = Level("Island_2", new[] { Floor.Kind.SACK_TRAP }, new PowerSheet.Kind[0], new[] { Floor.Kind.ROLLING_FIREBALL }, 29);
		InGameUI ui = InGameUI.manager;
		Tap(ui.buildPanel.floorButtons[0]);
		Tap(ui.buildPanel.upgradeButton);
		Assert.Equal(29, game.Ore);
		// The ground, the sack trap and the roof.
		Assert.Equal(3, Tower.sharedTower.floors.Count);
		Assert.True(Until(() => ui.nextWaveButton.gameObject.activeInHierarchy, 60));
		Tap(ui.nextWaveButton);
		Play.Run("frames 1");
		// After the speed-up's ore, building is allowed. The upgrade stays off because no level 2
		// was bought.
		Assert.True(ui.buildPanel.floorButtons[0].GetComponent<UIButton>().isEnabled);
		Assert.False(ui.buildPanel.upgradeButton.isEnabled);
		int ore = game.Ore;
		Tap(ui.buildPanel.upgradeButton);
		Assert.Equal(ore, game.Ore);
		Assert.Equal(1, Tower.sharedTower.floors[1].level);
	}

	// The combos come from the neighbouring floors' kinds and levels: upgrading the fireball floor to a level that has none
	// takes its combo (armor) off the hero, while the sack trap's combo (weapon damage) stays, its neighbour still a fireball floor.
	[Fact]
	public void AnUpgradeTakesOffTheCombosOfTheFloorItReplaces()
	{
		Game game = Level("Island_2", new[] { Floor.Kind.SACK_TRAP, Floor.Kind.ROLLING_FIREBALL }, new PowerSheet.Kind[0], new[] { Floor.Kind.ROLLING_FIREBALL }, 40, Floor.Kind.ROLLING_FIREBALL);
		HumanPlayer hero = game.thePlayer;
		float armor = hero.traits.armor;
		Assert.Equal(2, game.activeFloorCombos.Count);
		Play.Run("frames 1");
		Tap(InGameUI.manager.buildPanel.upgradeButton);
		// The fireball's upgrade takes all of the 40 ore.
		Assert.Equal(0, game.Ore);
		Assert.Equal(2, Tower.sharedTower.floors[2].level);
		Assert.Equal(new[] { "SACK_TRAP" }, game.activeFloorCombos.Select(c => c.combo.name));
		Assert.Equal(armor - 10, hero.traits.armor);
		// The sack trap's combo stays, since its neighbour is still a fireball floor.
		Assert.Equal(15, hero.currentWeapon.damage.physicalDmg);
	}

	// The hero struck down while he calls the griffins: the power ends with him, no storm comes and he neither walks nor fights.
	// (His health is brought to one hit point, as in BattleTests: the knight's next blow, 1.5 s after the last, falls in the 1 s of the call.)
	[Fact]
	public void TheHeroKilledWhileCallingTheGriffinsStaysDown()
	{
		Game game = Level("Island_2", new Floor.Kind[0], new[] { PowerSheet.Kind.GRIFFIN_STORM });
		HumanPlayer hero = game.thePlayer;
		float health = hero.traits.health;
		Assert.True(Until(() => hero.traits.health < health, 60));
		// 24 frames make 0.8 s since the blow. The next blow, 1.5 s after it, falls 0.7 s in,
		// inside the 1 s call.
		Play.Run("frames 24");
		hero.traits.health = 1;
		Tap(InGameUI.manager.power1Button);
		Assert.True(hero.actions[AgentAction.Kind.GriffinStorm].isActive);
		Assert.True(Until(() => hero.isDead, 0.9f));
		// A further second with no storm shows that the power ended with him.
		Play.Run("frames 30");
		Assert.Null(Program.Find("GriffinStorm(Clone)"));
		Assert.DoesNotContain(new[] { AgentAction.Kind.GriffinStorm, AgentAction.Kind.Move, AgentAction.Kind.Attack, AgentAction.Kind.PlayerInput }, k => hero.actions[k].isActive);
	}

	// The second wave's groups come one after the other, each its offset after the one before: the knights, a mage 1 s later, the other mage 1 s after him.
	[Fact]
	public void AWavesGroupsComeEachItsOffsetAfterThePreviousOne()
	{
		Level("Island_4", new[] { Floor.Kind.STANDARD_STONE, Floor.Kind.STANDARD_STONE }, new PowerSheet.Kind[0]);
		WaveManager waves = WaveManager.manager;
		Assert.True(Until(() => waves.totalSpawned >= 5, 60));
		float knights = Time.time;
		Assert.True(Until(() => waves.totalSpawned >= 6, 3));
		// Exactly 6 shows that the mages came one at a time.
		Assert.Equal(6, waves.totalSpawned);
		// Each mage must come 1 s ± 0.1 s after the group before.
		Assert.InRange(Time.time - knights, 0.9f, 1.1f);
		Assert.True(Until(() => waves.totalSpawned == 7, 3));
		Assert.InRange(Time.time - knights, 1.9f, 2.1f);
	}
}
