/*
 * Drives the hero each frame. Init builds a set of AgentAction objects, each registered with a
 * start callback and a per-frame callback, then loads powers, armor, weapon, health values, floor
 * combos and boosts from HQ state. Update ticks power cooldowns, runs modifiers and the active
 * actions, heals over time and tints the body at low health. Touch or key input and Receive
 * messages start a power by adding its action and removing the default move, input and attack
 * actions, and each power's per-frame callback adds those defaults back when it ends. The
 * ignoreDamage counter is shared by avoidance, revive and invulnerability, so every increment
 * needs a matching decrement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Basic class for managing the human player.
public class HumanPlayer : Character
{	
    /// <summary>
    /// Rebuilt in Init from sheet.powerInfos, with at most one entry per PowerInfo. Each entry has
    /// its cooldown already reduced by cooldown boosts. Lookups by kind take the first match.
    /// </summary>
    public List<PowerSheet> powers = new List<PowerSheet>();
    /// <summary>
    /// Shows health as the fraction health / baseHealth; its second Show argument is true when that
    /// fraction is below healthIndicatorTreshold.
    /// </summary>
    public OverheadHealthBar healthBar;
    /// <summary>
    /// Renderer used by both the damage flash and the low-health tint. Because sharedMaterial is
    /// edited, every renderer using that material changes color too.
    /// </summary>
    public MeshRenderer level1Body;
    /// <summary>
    /// Activated on VICTORY, and only if the hero is not dead.
    /// </summary>
    public GameObject victoryFace;
    /// <summary>
    /// SetWeaponVisuals hides these three and blacksmithWeapon1, then shows the one that matches
    /// the requested Armory kind.
    /// </summary>
    public GameObject weapon1;
    public GameObject weapon2;
    public GameObject weapon3;
    public GameObject blacksmithWeapon1;
    /// <summary>
    /// SetArmorVisuals hides all four armor lists and then shows the single list that matches the
    /// armor kind.
    /// </summary>
    public List<GameObject> blacksmithArmor = new List<GameObject>();
    public List<GameObject> level1Armor = new List<GameObject>();
    public List<GameObject> level2Armor = new List<GameObject>();
    public List<GameObject> level3Armor = new List<GameObject>();

    /// <summary>
    /// Seconds left before regeneration starts. Infinity means no healing until Init copies
    /// traits.selfHealDelay; every hit in ReceiveDamage resets it.
    /// </summary>
    private float selfHealDelay = float.PositiveInfinity;

    //Actions
    private AgentAction attack;
    /// <summary>
    /// Move, PlayerInput and Attack are the default actions. Power actions remove them while they
    /// run and add them back when they finish.
    /// </summary>
    private AgentAction move;
    private AgentAction playerInput;
    /// <summary>
    /// The power actions stay in these fields between Init calls, so a later Init re-registers the
    /// same instances instead of creating new ones.
    /// </summary>
    private PlayerSlide slide;
    private PlayerShockwave shockWave;
    private PlayerStun stunned;
    private PlayerGriffinStorm griffinStorm;
    private PlayerStab stab;
    private PlayerRevive revive;
    private PlayerInvulnerability invulnerability;
    private PlayerLightningBall lightningBall;
    private PlayerAvoidancePower avoidance;

    /// <summary>
    /// The same object is also assigned to the inherited driver, so base-class calls such as
    /// IgnoreBlocking act on the hero's floor movement.
    /// </summary>
    private FloorDriver floorDriver;

    /// <summary>
    /// The armor equipped in HQ, or ARMOR_1 at level 1 when none is equipped. SET_ARMOR_VISUAL
    /// falls back to it when sent with null args.
    /// </summary>
    private Armory.Kind baseArmor = Armory.Kind.ARMOR_1;
    private int baseArmorLevel = 1;

    /// <summary>
    /// The armor whose stats are currently added into traits. SetArmorValues subtracts that armor's
    /// bonus before it applies a new one.
    /// </summary>
    private Armory.Kind currentArmor;

    /// <summary>
    /// SET_WEAPON_VISUAL uses this kind when its args are null.
    /// </summary>
    private Armory.Kind weaponType = Armory.Kind.SWORD_1;
    private int weaponLevel = 1;

    /// <summary>
    /// Turned into a string and used with currentArmor as the key into Sheets.armory to find the
    /// level's stats.
    /// </summary>
    private int currentArmorLevel = 1;

    /// <summary>
    /// Hit flash on level1Body. It starts only above the health threshold, updates every frame and
    /// is force-stopped when the red tint turns on.
    /// </summary>
    private DamageEffectActivity damageEffect = new DamageEffectActivity ();

    /// <summary>
    /// A counter rather than a flag. ReceiveDamage ignores every hit while it is above zero, so
    /// overlapping avoidance and invulnerability each hold their own count.
    /// </summary>
    private int ignoreDamage;

    /// <summary>
    /// Lowest health percentage (0 to 100) reached during the level. Init resets it to 100 and
    /// ReceiveDamage lowers it.
    /// </summary>
    public int minHealthDurinLevelForGA = 100;

    /// <summary>
    /// Static, so they are shared by every HumanPlayer. They block starting UP (left half or Up
    /// key) and DOWN (right half or Down key), and Init clears both.
    /// </summary>
    public static bool blockLeftInput;
    public static bool blockRightInput = false;

    public Color healthIndicatorColor;
    /// <summary>
    /// A fraction of baseHealth. The default 0.3 means the tint and the flagged bar apply below 30%
    /// health.
    /// </summary>
    public float healthIndicatorTreshold = 0.3f;
    /// <summary>
    /// Tracks whether the tint is on, so the material color is written only when the state changes.
    /// </summary>
    private bool healthIndicatorIsRed;

    /// <summary>
    /// Runs the whole setup: it clears the static input blocks, calls the base setup, creates the
    /// floor driver, registers the actions, then loads powers, armor, weapon, stat overrides,
    /// combos and boosts. Only move, input and attack are added right away; the other actions stay
    /// registered but idle until something adds them.
    /// </summary>
    protected override void Init()
	{
        blockRightInput = false;
        blockLeftInput = false;

        // Everything below reads inherited state such as mytransform, traits, sheet and actions,
        // so the base setup runs first.
        base.Init();

        floorDriver = FloorDriver.CreateFrom(this, mytransform);
        driver = floorDriver;
        driver.state.usesCircular = true;

        ignoreDamage = 0;

        //actions
        if (move == null)
        {
            // On the first Init the action gets Move as both its start and its per-frame callback.
            // On later Inits the stored instance is registered again without new callbacks.
            move = new AgentAction();
            move.agent = this;
            move.kind = AgentAction.Kind.Move;
            RegisterAction(move, new Act(Move), new Act(Move));
        }
        else
            RegisterAction(move);
        // The hero starts with move, input and attack all active.
        AddAction(move);
        
        if (playerInput == null)
        {
            // This instance keeps fingerId and blockInput across frames for ReactToInput.
            playerInput = new PlayerReactToInput(this);
            RegisterAction(playerInput, new Act(ReactToInput), new Act(ReactToInput));
        }
        else
            RegisterAction(playerInput);
        AddAction(playerInput);

        if (attack == null)
        {
            attack = new AgentAction();
            attack.agent = this;
            attack.kind = AgentAction.Kind.Attack;
            RegisterAction(attack, new Act(Attack), new Act(Attack));
        }
        else
            RegisterAction(attack);
        AddAction(attack);

		//stun
		if (stunned == null)
		{
			// Registered but not added. Receive(STUN) adds it, which runs StunnedStart once and
			// then Stunned each frame.
			stunned = new PlayerStun (this);
			RegisterAction(stunned, new Act(StunnedStart), new Act(Stunned));
		}
		else
			RegisterAction(stunned);

        //shockwave
        if (shockWave == null)
        {
            // Added by UseShockwave. ShockwaveStart sets the prepare timer and ShockWave fires the
            // power once that timer runs out.
            shockWave = new PlayerShockwave(this);
            RegisterAction(shockWave, new Act(ShockwaveStart), new Act(ShockWave));
        }
        else
            RegisterAction(shockWave);

		//slide
		if(slide == null)
		{
            // Added only by StartSlide, after it checks the cooldown.
            slide = new PlayerSlide(this);
			RegisterAction (slide, new Act (SlideStart), new Act (Slide));
		}
		else
			RegisterAction (slide);

        //griffin storm
        if (griffinStorm == null)
        {
            // Added by UseGriffinStorm, which refuses while this action is already active.
            griffinStorm = new PlayerGriffinStorm(this);
            RegisterAction(griffinStorm, new Act(GriffinStormStart), new Act(GriffinStorm));
        }
        else
            RegisterAction(griffinStorm);

        //teleport
        RegisterAction(new PlayerTeleport (this), new Act (TeleportStart), new Act (Teleport));

        //stab
        if (stab == null)
        {
            // UseStab fills stab.power before StabStart reads it from the action.
            stab = new PlayerStab(this);
            RegisterAction(stab, new Act(StabStart), new Act(Stab));
        }
        else
            RegisterAction(stab);

        //revive
        if (revive == null)
        {
            // Added by the REVIVE message, which also sends IGNORE_DAMAGE for 3 seconds.
            revive = new PlayerRevive(this);
            RegisterAction(revive, new Act(ReviveStart), new Act(Revive));
        }
        else
            RegisterAction(revive);

        //invulnerable
        if (invulnerability == null)
        {
            invulnerability = new PlayerInvulnerability(this);
            // One callback serves as both start and update. The countdown time is set by
            // IGNORE_DAMAGE before this action is added.
            RegisterAction(invulnerability, new Act(Invulnerability), new Act(Invulnerability));
        }
        else
            RegisterAction(invulnerability);

        //lightning ball
        if (lightningBall == null)
        {
            // UseLightningBall sets the action's power right after adding it.
            lightningBall = new PlayerLightningBall(this);
            RegisterAction(lightningBall, new Act(LightningBallStart), new Act(LightningBall));
        }
        else
            RegisterAction(lightningBall);

        if (avoidance == null)
        {
            // UseAvoidance binds the AvoidancePower to this action after adding it, and
            // AvoidanceStart reads it.
            avoidance = new PlayerAvoidancePower(this);
            RegisterAction(avoidance, new Act(AvoidanceStart), new Act(Avoidance));
        }
        else
            RegisterAction(avoidance);

        // set targets
        acceptsTargets |= AgentSheet.Kind.ENEMY;
        // ELUSIVE and NON_SEDUCIBLE join ENEMY as accepted target kinds, but Attack still drops
        // any target that is not of ENEMY kind.
        acceptsTargets |= AgentSheet.Kind.ELUSIVE;
        acceptsTargets |= AgentSheet.Kind.NON_SEDUCIBLE;

        // Starts the regeneration countdown from the trait value.
        selfHealDelay = traits.selfHealDelay;

        // Publishes this hero on the game manager for global access.
        Game.manager.thePlayer = this;

        //initialize powers 
        powers.Clear ();

        // Boosts in this list lower the cooldown of the power whose kind they name.
        List<Boost> cooldownBoosts = HQ.boosts [Boost.Kind.POWER_COOLDOWNS];

        // Without powerInfos the list stays empty, so USE_POWER messages find no power and every
        // Use method returns early.
        if (sheet.powerInfos != null)
        {
            foreach (PowerInfo info in sheet.powerInfos)
            {
                // choose the right level
                var allPowerSheets = Sheets.powers [info.kind.ToString ()];
                ShopItemState powerState = null;
                // Power state is keyed by the power kind as an int. A power is skipped if it has
                // no state or is not among the player's battle powers.
                HQ.center.mapState.powerItemStates.TryGetValue ((int)info.kind, out powerState);

                if (powerState == null || !HQ.center.playerState.battlePowers.Exists(p => p.kind == info.kind))
                    continue;
                
                // currentLevel is 1-based. Level 0 gives -1 and hides the power; level 2 selects
                // allPowerSheets[1].
                int foundLevelIndex = powerState.currentLevel - 1;

                // do not show power
                if (foundLevelIndex == -1) {
                    continue;
                }
                PowerSheet sheet = null;

                // A level above the number of defined sheets adds nothing.
                if (allPowerSheets.Count > foundLevelIndex) 
                {
                    // The cooldown edits below change the object that Clone returns.
                    sheet = allPowerSheets [foundLevelIndex].Clone ();
                    foreach (Boost boost in cooldownBoosts) {
                        if (boost.powerKind == sheet.kind) {
                            float change = 0f;
                            change = boost.gameModifier.change;
                            // Flat and percent reductions add together. With cooldown 20, change 2
                            // and percentChange 10: 2 + 0.10 × 20 = 4, so the cooldown becomes 16.
                            // A second matching boost takes its percent of the already reduced
                            // value.
                            change += boost.gameModifier.percentChange / 100f * sheet.cooldown;
                            sheet.cooldown -= change;
                        }
                    }
                    powers.Add (sheet);
                }
            }

            // Each power is initialised only after the whole list is built.
            foreach (PowerSheet power in powers)
            {
                power.Init();
            }
        }

        // The damage flash and the low-health tint both act on the body renderer.
        damageEffect.renderer = level1Body;
        // Clears any tint HealthIndicator left on the shared material, so the body starts white.
        level1Body.sharedMaterial.color = Color.white;
        
        //add stats
        baseArmor = HQ.center.equippedArmorKind;
        // The HQ armor level pairs with the HQ armor kind.
        baseArmorLevel = HQ.center.equippedArmorLevel;
        // With no armor equipped, the hero falls back to the first armor at level 1.
        if (baseArmor == Armory.Kind.NONE)
        {
            baseArmor = Armory.Kind.ARMOR_1;
            baseArmorLevel = 1;
        }

        // Visuals and stats are set from the same base armor.
        SetArmorVisuals(baseArmor);
        // Adds this armor's health and armor bonuses to traits after taking off whatever
        // currentArmor had added.
        SetArmorValues(baseArmor, baseArmorLevel);

        // The selected hero name picks the stat states from the map state.
        String heroName = HQ.center.playerState.selectedHero;

        // The name is used as the key for the dictionary indexer.
        HeroStatsState hState = HQ.center.mapState.heroStatsStates[heroName];
		// The stat entries keyed 1 and 2 go into weaponState and armorState; a missing key leaves
		// the variable null.
		ShopItemState weaponState = null;
		int weaponLevel = 1;
        if (!hState.statStates.TryGetValue(1, out weaponState))
            weaponState = null;

        ShopItemState armorState = null;
        if (!hState.statStates.TryGetValue(2, out armorState))
            armorState = null;

        if (weaponState != null)
        {
            // SetWeapon receives the sheet's weapon name and the stored level.
            SetWeapon(this.sheet.weapon.name, weaponState.currentLevel);
        }

        if (armorState != null)
        {
            SetWeapon(this.sheet.weapon.name, armorState.currentLevel);
        }

        // Overrides apply only when positive. When set, baseHealth and health are replaced
        // outright, including what SetArmorValues added above.
        if (HQ.center.heroMaxHealth > 0)
        {
            traits.baseHealth = HQ.center.heroMaxHealth;
            traits.health = traits.baseHealth;
        }

        // A positive HQ value replaces armor, including the armor bonus added above.
        if (HQ.center.heroArmor > 0)
            traits.armor = HQ.center.heroArmor;

        // A positive HQ value replaces magicArmor in the same way.
        if (HQ.center.heroMagicArmor > 0)
            traits.magicArmor = HQ.center.heroMagicArmor;

        // Combos can arrive or leave during play, and OnDestroy removes these handlers.
        EventManager.manager.floorCombosAddedEvent += FloorCombosAdded;
        EventManager.manager.floorCombosRemovedEvent += FloorCombosRemoved;
        // Starts an empty record of the combos applied to this hero.
        combosAffectingMe = new List<AppliedFloorCombo> ();
        // Applies the combos already active when the hero is set up. Only HERO and HERO_WEAPON
        // combos count, and HasCombo keeps the same combo from being applied twice.
        foreach (FloorComboDescription fcombo in Game.manager.activeFloorCombos) {
            if (fcombo.combo.modifyWhat == FloorCombo.ModifyWhat.HERO || fcombo.combo.modifyWhat == FloorCombo.ModifyWhat.HERO_WEAPON) {
                if (!HasCombo (fcombo)) {
                    AddFloorCombo (fcombo);
                }
            }
        }

        // Health, physical damage and magic damage boosts from HQ are turned into started trait
        // modifiers.
        AddTraitBoosts (HQ.boosts [Boost.Kind.HP_BOOST]);
        AddTraitBoosts (HQ.boosts [Boost.Kind.PHYSICAL_DAMAGE_BOOST]);
        AddTraitBoosts (HQ.boosts [Boost.Kind.MAGIC_DAMAGE_BOOST]);

        // Health tracking restarts at 100% for the new level.
        minHealthDurinLevelForGA = 100;
    }

    /// <summary>
    /// Each boost's traitModifier is cloned, added to modifiers and started on this hero. A null
    /// list is ignored.
    /// </summary>
    private void AddTraitBoosts(List<Boost> boosts){
        if (boosts == null)
            return;

        foreach (Boost boost in boosts){
            TraitModifier tm = boost.traitModifier.Clone ();
            this.modifiers.Add (tm);
            tm.Start (this);
        }
    }

    /// <summary>
    /// Uses the same HERO or HERO_WEAPON filter and duplicate check as Init.
    /// </summary>
    public void FloorCombosAdded(List<FloorComboDescription> addedCombos)
    {
        foreach (FloorComboDescription addedCombo in addedCombos) {
            if (addedCombo.combo.modifyWhat == FloorCombo.ModifyWhat.HERO || addedCombo.combo.modifyWhat == FloorCombo.ModifyWhat.HERO_WEAPON) {
                if (!HasCombo (addedCombo)) {
                    AddFloorCombo (addedCombo);
                }
            }
        }
    }

    /// <summary>
    /// Removes every applied combo for which isEqual returns 0. The inner loop runs backwards so
    /// RemoveAt does not skip the next entry. Each combo's own modifiers are removed and stopped
    /// before its effects are removed.
    /// </summary>
    public void FloorCombosRemoved(List<FloorComboDescription> removedCombos)
    {
        if (combosAffectingMe.Count == 0)
            return;

        foreach (FloorComboDescription removedCombo in removedCombos) {
            for (int j = combosAffectingMe.Count - 1; j >= 0; --j) {
                if (combosAffectingMe [j].comboDescription.isEqual(removedCombo) == 0) {

                    AppliedFloorCombo appCombo = combosAffectingMe [j];
                    foreach (TraitModifier tm in appCombo.appliedModifiers) {
                        modifiers.Remove (tm);
                        tm.Stop ();
                    }

                    RemoveFloorComboEffects (combosAffectingMe [j]);

                    combosAffectingMe.RemoveAt (j);
                }
            }
        }
    }

    /// <summary>
    /// Stores the exact modifier instances it starts, so FloorCombosRemoved can remove and stop the
    /// same objects later.
    /// </summary>
    protected void AddFloorCombo(FloorComboDescription fcd)
    {
        AppliedFloorCombo appCombo = new AppliedFloorCombo ();
        appCombo.appliedModifiers = new List<TraitModifier> ();
        appCombo.comboDescription = fcd;
        combosAffectingMe.Add (appCombo);

        // Every modifier in the combo is cloned, registered on the hero and started.
        foreach (TraitModifier m in fcd.combo.modifiers) {
            TraitModifier newMod = m.Clone ();
            modifiers.Add (newMod);

            newMod.Start (this);
            appCombo.appliedModifiers.Add (newMod);
        }

        //effect
        ApplyFloorComboEffects (fcd, appCombo);
    }

    //add extra visual items
    private void SetArmorVisuals(Armory.Kind newArmorType)
    {
        //deactivate everything
        foreach (GameObject go in level1Armor)
        {
            // Hiding everything first means that after a switch only the new set is visible. A
            // kind with no matching branch leaves every armor piece hidden.
            go.SetActive(false);
        }
        foreach (GameObject go in level2Armor)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in blacksmithArmor)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in level3Armor)
        {
            go.SetActive(false);
        }

        if (newArmorType == Armory.Kind.ARMOR_1)
        {
            foreach (GameObject go in level1Armor)
            {
                go.SetActive(true);
            }
        }

        else if (newArmorType == Armory.Kind.ARMOR_2)
        {
            foreach (GameObject go in level2Armor)
            {
                go.SetActive(true);
            }
        }

        else if (newArmorType == Armory.Kind.ARMOR_3)
        {
            foreach (GameObject go in level3Armor)
            {
                go.SetActive(true);
            }
        }

        else if (newArmorType == Armory.Kind.BLACKSMITH_ARMOR_1)
        {
            foreach (GameObject go in blacksmithArmor)
            {
                go.SetActive(true);
            }
        }
    }

    //add extra traits of armor
    private void SetArmorValues(Armory.Kind newArmor, int armorLevel)
    {
        // Undoes the old armor's bonus and then applies the new one. For example, going from armor
        // with +50 health to armor with +80 at baseHealth 300 gives 300 − 50 = 250, then 250 + 80
        // = 330. If a lookup misses, that half changes nothing.
        if (currentArmor != Armory.Kind.NONE)
        {
            ArmoryConfigData kindData = null;
            if (Sheets.armory.TryGetValue(currentArmor.ToString(), out kindData))
            {
                Armory levelData = null;
                if (kindData.TryGetValue(currentArmorLevel.ToString(), out levelData))
                {
                    // The cast requires the level entry to be an ArmoryArmor; any other type
                    // throws InvalidCastException.
                    ArmoryArmor armoryValue = (ArmoryArmor)levelData;
                    traits.baseHealth -= armoryValue.healthIncrease;
                    // Current health moves by the same amount as the maximum, so changing armor
                    // keeps the damage already taken.
                    traits.health -= armoryValue.healthIncrease;
                    traits.armor -= armoryValue.physicalArmorPercentIncrease;
                    traits.magicArmor -= armoryValue.magicArmorPercentIncrease;
                }
            }
        }

        // Storing the new armor lets the next call subtract exactly this bonus.
        currentArmor = newArmor;
        currentArmorLevel = armorLevel;

        if (currentArmor != Armory.Kind.NONE)
        {
            ArmoryConfigData kindData = null;
            if (Sheets.armory.TryGetValue(currentArmor.ToString(), out kindData))
            {
                Armory levelData = null;
                if (kindData.TryGetValue(currentArmorLevel.ToString(), out levelData))
                {
                    ArmoryArmor armoryValue = (ArmoryArmor)levelData;
                    traits.baseHealth += armoryValue.healthIncrease;
                    traits.health += armoryValue.healthIncrease;
                    traits.armor += armoryValue.physicalArmorPercentIncrease;
                    traits.magicArmor += armoryValue.magicArmorPercentIncrease;
                }
            }
        }
    }

    //add extra visual items
    private void SetWeaponVisuals(Armory.Kind newWeapon)
    {
        // Weapons 1 to 3 are hidden only if they are assigned; blacksmithWeapon1 is hidden
        // unconditionally.
        if (weapon1 != null)
            weapon1.SetActive(false);
        if (weapon2 != null)
            weapon2.SetActive(false);
        if (weapon3 != null)
            weapon3.SetActive(false);
        blacksmithWeapon1.SetActive(false);

        // The kind selects the weapon to show; BLACKSMITH_ARMOR_1 shows the blacksmith weapon.
        if (newWeapon == Armory.Kind.SWORD_1)
        {
            weapon1.SetActive(true);
        }
        else if (newWeapon == Armory.Kind.SWORD_2)
        {
            weapon2.SetActive(true);
        }
        else if (newWeapon == Armory.Kind.SWORD_3)
        {
            weapon3.SetActive(true);
        }
        else if (newWeapon == Armory.Kind.BLACKSMITH_ARMOR_1)
        {
            blacksmithWeapon1.SetActive(true);
        }
    }

    /// <summary>
    /// Looks up the weapon name and weapon level stored for this kind and level in Sheets.armory.
    /// If that level is missing, nothing changes.
    /// </summary>
    private void SetWeaponFromArmory(Armory.Kind newWeapon, int level)
    {
        var levelToWeaponData = Sheets.armory[newWeapon.ToString()];

        ArmoryWeapon actualWeapon = null;
        Armory data = null;
        if (levelToWeaponData.TryGetValue(level.ToString(), out data)) {
            actualWeapon = (ArmoryWeapon)data;
            SetWeapon(actualWeapon.weaponName, actualWeapon.weaponLevel);
        }
    }

	/// <summary>
	/// Call after Init, because it uses the floorDriver that Init creates. A negative startingFloor
	/// counts back from the floor count: −1 with 10 floors gives index 9.
	/// </summary>
	public void StartUp()
	{
		floorDriver.Start();

		int floorIndex = Game.manager.startingFloor;

		if (floorIndex < 0)
			floorIndex = Tower.sharedTower.floors.Count + floorIndex;

		Floor floor = Tower.sharedTower.GetFloorAt(floorIndex);
		floorDriver.PositionAtFloor(floor, Game.manager.startingWaypoint);

		// The hero starts facing right, and the bar shows the health set in Init.
		floorDriver.SetOrientation(Orientation.RIGHT);

		healthBar.Setup();
		healthBar.Show(traits.health / traits.baseHealth, false);
	}

    /// <summary>
    /// Returns the first power of the given kind, or null when the hero does not have it.
    /// </summary>
    public PowerSheet GetPower(PowerSheet.Kind kind)
    {
        foreach (PowerSheet power in powers)
        {
            if (power.kind.Equals(kind))
                return power;
        }
        return null;
    }

	/// <summary>
	/// Runs every frame: power updates, then constraints and modifiers, then each active action's
	/// callback, then self-healing, the low-health tint and the damage flash.
	/// </summary>
	void Update()
	{
		UpdatePowers();
        KeepUp();
        ApplyConstraints();
        ExecuteModifiers();
        DoActions();
        SelfHeal();
        HealthIndicator();
        damageEffect.Update ();
	}

    void KeepUp()
    {
    }

	/// <summary>
	/// Each equipped power updates once per frame.
	/// </summary>
	void UpdatePowers ()
	{
        foreach (PowerSheet power in powers)
            power.Update();
	}

	/// <summary>
	/// Swaps attack out for move, so the hero does not attack while running. The running sound
	/// starts only if it is not already playing, so repeated calls do not restart it.
	/// </summary>
	void StartMoving(EDirection newDirection)
	{
        RemoveAction(attack);
        AddAction(actions[AgentAction.Kind.Move]);
        floorDriver.SetDirection(newDirection);
        PlayAnimation("run");
        if (!AudioController.IsPlaying("Hero_running"))
            AudioController.Play("Hero_running");
	}

    /// <summary>
    /// Stops running and brings basic attack back.
    /// </summary>
    void StopMoving()
    {
        StopVoluntaryMovement();
        AddAction(attack);
    }

    /// <summary>
    /// Halts movement and sound but does not add attack. Powers use it when their own start
    /// callback handles the actions.
    /// </summary>
    void StopVoluntaryMovement ()
    {
        floorDriver.SetDirection(EDirection.NONE);
        RemoveAction(actions[AgentAction.Kind.Move]);
        PlayAnimation("idle");
        floorDriver.SetOrientation(Orientation.RIGHT);
        AudioController.Stop("Hero_running");
    }

    /// <summary>
    /// Moves along the floor at the hero's speed trait while the move action is active.
    /// </summary>
    private void Move(AgentAction self)
    {
        floorDriver.CircularMotion(traits.speed);
    }

    //revive related
	private void ReviveStart(AgentAction action)
    {	
		// Plays the die animation backwards from its last frame so the hero gets back up. It also
		// spawns every ON_RESURECT effect with the weapon's damage and sets every power's cooldown
		// to zero.
		ClearAnimations();
        anim["die"].speed = -1f;
        anim["die"].time = anim["die"].length;
        anim.Play("die");
		foreach(EffectSheet effect in sheet.effects)
		{
			if(effect.occurance == EffectSheet.Occurance.ON_RESURECT)
			{
				Atom atom = EffectFactory.Create(effect, this, this);
				atom.Receive(Message.SETUP_DAMAGE_MULTIPLIER, this, currentWeapon.damage.physicalDmg, currentWeapon.damage.magicDmg);
			}
		}

        foreach(PowerSheet power in powers)
        {
            power.cooldownLeft = 0;
        }

		action.Activate();
    }

    /// <summary>
    /// Waits for the reversed die animation to end. It then restores that clip's speed and time for
    /// the next death, brings back the collider and full health, and clears old targets so the hero
    /// does not hit targets from before dying. Move is not re-added here; StartMoving adds it
    /// later.
    /// </summary>
    private void Revive(AgentAction action)
    {
        if (!anim.IsPlaying("die"))
        {
            anim["die"].speed = 1f;
            anim["die"].time = 0f;
            collider.enabled = true;
			isDead = false;
			traits.health = traits.baseHealth;
			this.targetList.targets.Clear ();
			this.newTargets.targets.Clear ();
			healthBar.Show(1f, false);
            RemoveAction(action);
			AddAction(actions [AgentAction.Kind.PlayerInput]);
			AddAction(actions [AgentAction.Kind.Attack]);
		}
    }

    //basic attack
	void StopAttack()
    {
        if (isAttacking)
        {
            isAttacking = false;
            PlayAnimation("idle");
		}
    }

    /// <summary>
    /// The cooldown counts down every frame, even with no targets, so the first swing can happen as
    /// soon as a target appears. Targets are walked backwards so invalid ones can be removed in
    /// place, and every valid target is hit in the same swing.
    /// </summary>
    private void Attack(AgentAction self)
    {
        attackCooldownLeft -= Game.deltaTime;
		
        if (targetList.targets.Count != 0 && attackCooldownLeft <= 0f)
        {
            bool foundTarget = false;
            bool decidedKnock = false;
            for (int i = targetList.targets.Count - 1; i >= 0; --i)
            {
                // Targets that are inactive, dead or not of ENEMY kind are dropped.
                if (!targetList.targets[i].agent.gameObject.activeSelf || targetList.targets[i].agent.isDead || !targetList.targets[i].agent.sheet.kind.isOfAgentKind (AgentSheet.Kind.ENEMY))
                {
                    targetList.targets.RemoveAt(i);
                    continue;
                }
                
                bool knock = false;
                if (!decidedKnock)
                {
                    // Range with ints returns 0 to 99, so a roll above 50 happens 49 times in 100.
                    // Once one target rolls true, the rest of this swing get no knockback, so at
                    // most one target is knocked back per swing.
                    knock = UnityEngine.Random.Range(0, 100) > 50;
                    decidedKnock = knock;
                }
                
                currentWeapon.damage.knockback = knock;
                currentWeapon.FireAt(targetList.targets[i].agent, this, null, null);

                foundTarget = true;
            }

            if (foundTarget)
            {
                // The cooldown restarts only if at least one target was hit.
                attackCooldownLeft = currentWeapon.cooldown;
                isAttacking = true;
                PlayAnimation("attack");
                PlayAnimation("idle");
            }
        }

        // Targets may have been pruned above, so the list is checked again to end the attack pose.
        if (targetList.targets.Count == 0)
        {
            StopAttack();
        }
    }

	//slide related
	private void StartSlide(PowerSheet slidePower)
	{
        // A missing slide power or one still cooling down is ignored. Otherwise the slide takes
        // over from move, attack and input.
        if (slidePower == null || slidePower.cooldownLeft > 0)
            return;
		
		AddAction(slide);
		RemoveAction(actions[AgentAction.Kind.Move]);
		RemoveAction(actions[AgentAction.Kind.Attack]);
		RemoveAction(actions[AgentAction.Kind.PlayerInput]);
	}

	/// <summary>
	/// Moves DOWN and ignores blocking. The first time, it finds the SLIDE power and stores it on
	/// the action. It copies the speed and duration, and spawns effects kept on spawnedEffects.
	/// </summary>
	private void SlideStart(AgentAction action)
	{
		PlayerSlide playerSlide = (PlayerSlide)action;
	
		StopAnimations();
        PlayAnimation("slide");
		floorDriver.SetDirection(EDirection.DOWN);
		driver.IgnoreBlocking(true);

		if(playerSlide.power == null)
		{
			PowerSheet powerSheet = null;
			foreach(PowerSheet power in powers)
			{
				if(power.kind == PowerSheet.Kind.SLIDE)
				{
					powerSheet = power;
					break;
				}
			}
			playerSlide.power = (SlidePower)powerSheet;
		}

		playerSlide.speed = playerSlide.power.speed; 
		playerSlide.time = playerSlide.power.duration;

		playerSlide.spawnedEffects.Add(EffectFactory.Create(playerSlide.power.fireEffect, this, this));
		playerSlide.spawnedEffects.Add(EffectFactory.Create(playerSlide.power.soundEffect, this, this));

        playerSlide.power.Use();
		playerSlide.Activate();
	}

	/// <summary>
	/// Moves at slide speed and fires the power at each new target every frame. When time runs out
	/// it restores the actions; StopMoving then removes Move again, so only input and attack stay
	/// active.
	/// </summary>
	private void Slide(AgentAction action)
	{
		PlayerSlide playerSlide = (PlayerSlide)action;
        floorDriver.CircularMotion(playerSlide.speed);
        playerSlide.time -= Game.deltaTime;

		foreach(Target target in newTargets.targets)
		{
			playerSlide.power.FireAt (target.agent, this);
		}

		if(playerSlide.time <= 0)
		{
            playerSlide.OnRemove();
			RemoveAction(playerSlide);
			AddAction(actions[AgentAction.Kind.Move]);
			AddAction(actions[AgentAction.Kind.PlayerInput]);
			AddAction(actions[AgentAction.Kind.Attack]);
			StopMoving();
			driver.IgnoreBlocking(false);
		}
	}

    //griffin storm related
	private void GriffinStormStart(AgentAction action)
	{
		// Attack and move are removed but input stays. The first time, the GRIFFIN_STORM power is
		// found and stored on the action.
		PlayerGriffinStorm playerGriffinStorm = (PlayerGriffinStorm)action;
		RemoveAction(actions[AgentAction.Kind.Attack]);
		RemoveAction(actions[AgentAction.Kind.Move]);

		if(playerGriffinStorm.power == null)
		{
			PowerSheet powerSheet = null;
			foreach(PowerSheet power in powers)
			{
				if(power.kind == PowerSheet.Kind.GRIFFIN_STORM)
				{
					powerSheet = power;
					break;
				}
			}
			playerGriffinStorm.power = (GriffinStormPower)powerSheet;
		}

		playerGriffinStorm.timer = playerGriffinStorm.power.duration;
        PlayAnimation("griffin");
		playerGriffinStorm.Activate();
	}

	
	
	/// <summary>
	/// When the griffin animation ends, it restores the default actions and spawns a GriffinStorm
	/// agent at the hero outside any wave. It then sends START with the power's level, duration and
	/// time between griffins.
	/// </summary>
	private void GriffinStorm(AgentAction action)
	{
		PlayerGriffinStorm playerGriffinStorm = (PlayerGriffinStorm)action;

		if(!anim.IsPlaying("griffin"))
		{
            PlayAnimation("idle");
			RemoveAction(playerGriffinStorm);
			AddAction(actions[AgentAction.Kind.Attack]);
			AddAction(actions[AgentAction.Kind.PlayerInput]);
			AddAction(actions[AgentAction.Kind.Move]);
			Agent griffinStormAgent = WaveManager.manager.CreateAgentNotInWave("GriffinStorm", mytransform.position);
			playerGriffinStorm.power.FireAt(null, this);
			griffinStormAgent.Receive(Message.START, this, playerGriffinStorm.power.level, playerGriffinStorm.power.duration, playerGriffinStorm.power.timeBetweenGriffins);
		}
	}
    
    //move input management
	private void ReactToInput(AgentAction action)
	{
		// While paused or after game over, it stops the running sound and ignores input. The
		// exception is the tutorial state where the deathwish tap has started but has not yet been
		// detected, so that tap can still register.
		if((Game.manager.isPaused || Game.manager.isGameOver))
		{
            if (AudioController.IsPlaying("Hero_running"))
                AudioController.Stop("Hero_running");

            if (!(TutorialControl.deathwishTapToBackStarted && !TutorialControl.tutorailDeathwishTapisDetected))
                return;
        }

		PlayerReactToInput input = (PlayerReactToInput)action;

        // blockInput is set through the BLOCK_INPUT message.
        if (input.blockInput)
            return;

		if(Application.isEditor)
		{
            // In the editor, releasing Up or Down stops movement. Pressing Up goes UP, Down goes
            // DOWN, Space sends a slide request and S sends a 5-second stun.
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                StopMoving();
            }
            else if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                StopMoving();
            }
            if (Input.GetKeyDown(KeyCode.UpArrow) && !blockLeftInput)
            {
                if ((TutorialControl.deathwishTapToBackStarted && !TutorialControl.tutorailDeathwishTapisDetected))
                    TutorialControl.tutorailDeathwishTapisDetected = true;

                StartMoving(EDirection.UP);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow) && !blockRightInput)
            {
                StartMoving(EDirection.DOWN);
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                Receive(Message.USE_POWER, null, PowerSheet.Kind.SLIDE);
            }	
            else if (Input.GetKeyDown(KeyCode.S))
            {
                Receive(Message.STUN, null, 5f);
            }	
		}
		else
		{
			// A newly Began touch is taken as the candidate. If the finger already being tracked
			// is still Stationary or Moved, it wins instead. Only touches in the bottom third
			// steer: Unity touch y starts at the screen bottom, so on a 1080×1920 screen a touch
			// at (300, 500) is below 640 and left of 540, and goes UP.
			if(Input.touchCount > 0)
			{
				// latest touch?
                Touch? latestTouch = null;
				
				// used to track whether the movement finger
				// is still the same as the one started with
                Touch? currentTouch = null;

                foreach(Touch touch in Input.touches)
                {
					// if the touch has not moved yet and
					// we haven't got a touch yet - use it
					// to detect when the fire button is being pressed
					if(touch.phase == TouchPhase.Began)
					{
						latestTouch = touch;
					}
					else if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
					{
						// lets see if the previous finger is used here.
						if(touch.fingerId == input.fingerId)
						{
							currentTouch = touch;
						}
					}
                }

                // use the same position we started with, if there is one
                if(currentTouch.HasValue)
                {
                    latestTouch = currentTouch;
                }

                // if something was touched we'll ignore anything
                // else (such as the buttons to the left of the game)
                if(latestTouch.HasValue)
                {
                    // The finger is remembered even when the touch is above the bottom third, but
                    // such a touch changes nothing.
                    input.fingerId = latestTouch.Value.fingerId;
                    if(latestTouch.Value.position.y < (Screen.height/3))
                    {
                        // minimumX is 0, so any on-screen x in the left half passes this check.
                        int minimumX = 0;
                        if(latestTouch.Value.position.x < (Screen.width/2))
                        {
                            if(latestTouch.Value.position.x >= minimumX  && !blockLeftInput)
                            {
                                if ((TutorialControl.deathwishTapToBackStarted && !TutorialControl.tutorailDeathwishTapisDetected))
                                    TutorialControl.tutorailDeathwishTapisDetected = true;

                                StartMoving(EDirection.UP);
                            }
                        }
                        else if (latestTouch.Value.position.x > (Screen.width/2) && !blockRightInput)
                        {
                            StartMoving(EDirection.DOWN);
                        }
                        else
                        {
                            StopMoving();
                            // −1 means no finger is being tracked.
                            input.fingerId = -1;
                        }
                    }
                }
                else
                {
                    // Stops when there is no new touch and the tracked finger is no longer
                    // Stationary or Moved.
                    StopMoving();
                    input.fingerId = -1;
                }
			}
			else
			{
                // With no touches at all, the hero stops every frame.
                StopMoving();
                input.fingerId = -1;
			}
		}
	}

    /// <summary>
    /// Returns 0 and changes nothing while dead or while ignoreDamage is above zero. Armor values
    /// are percentages: 100 physical at armor 25 gives 75, and 40 magic at magicArmor 50 gives 20,
    /// for 95 total.
    /// </summary>
    protected override float ReceiveDamage(Damage damage)
    {
        if (isDead || ignoreDamage > 0)
            return 0;

        float physAmount = damage.physicalDmg - damage.physicalDmg*(traits.armor / 100f);
        float magicAmount = damage.magicDmg - damage.magicDmg*(traits.magicArmor / 100f);
        
        float totalDamageTaken = physAmount + magicAmount;

        traits.health -= totalDamageTaken;

        // The cast truncates: 95 health out of 300 is 31.67%, which becomes 31.
        int lifePercentage = (int)((traits.health / traits.baseHealth) * 100f);

        if (lifePercentage <= 0)
            lifePercentage = 0;

        if (lifePercentage < minHealthDurinLevelForGA)
            minHealthDurinLevelForGA = lifePercentage;

        EventManager.manager.playerHealthChanged(this, traits.health, physAmount + magicAmount);
        // Stun is sent only if the hero survives. Any stunTime of 0 or more sends STUN.
        if (traits.health <= 0)
        {
            Die();
        }
        else if (damage.stunTime >= 0)
        {
            Receive(Message.STUN, this, damage.stunTime);
        }

        // After a hit the bar refreshes, regeneration waits again from the full delay, and the
        // flash plays only above the threshold.
        float barAmount = traits.health / traits.baseHealth;
		healthBar.Show(barAmount, barAmount < this.healthIndicatorTreshold);
        selfHealDelay = traits.selfHealDelay;

        StartDamageEffect ();

        return totalDamageTaken;
    }

    /// <summary>
    /// Removes the combat, movement, power and input actions, then plays the death animation and
    /// reports the kill. Revive later restores input and attack.
    /// </summary>
    private void Die()
    {
		isDead = true;
        collider.enabled = false;
		traits.health = 0f;
		RemoveAction(actions[AgentAction.Kind.Attack]);
		RemoveAction(actions[AgentAction.Kind.Move]);
        RemoveAction(actions[AgentAction.Kind.Slide]);
        RemoveAction(actions[AgentAction.Kind.ShockWave]);
		RemoveAction(actions[AgentAction.Kind.PlayerInput]);
        RemoveAction(actions[AgentAction.Kind.Stunned]);
		RemoveAction(actions[AgentAction.Kind.SpecialAttack_1]);
		RemoveAction(actions[AgentAction.Kind.GriffinStorm]);
		RemoveAction(actions[AgentAction.Kind.LightningBall]);
		StopAnimations();
		PlayAnimation("die");
		EventManager.manager.playerKilled();
    }

    /// <summary>
    /// Unsubscribes the handlers added in Init, so the event manager does not call a destroyed
    /// hero.
    /// </summary>
    void OnDestroy()
    {
        EventManager.manager.floorCombosAddedEvent -= FloorCombosAdded;
        EventManager.manager.floorCombosRemovedEvent -= FloorCombosRemoved; 
    }

    /// <summary>
    /// No healing happens while dead. Once the delay is used up, each frame adds selfHealPerSec ×
    /// deltaTime, capped at baseHealth; for example 5 per second at 0.02 s per frame adds 0.1. The
    /// bar refreshes every frame while healing.
    /// </summary>
    private void SelfHeal()
    {
        if (isDead)
            return;
        selfHealDelay -= Game.deltaTime;

        if (selfHealDelay <= 0)
        {
            traits.health += traits.selfHealPerSec * Game.deltaTime;

            if (traits.health > traits.baseHealth)
            {
                traits.health = traits.baseHealth;
            }

            float barAmount = traits.health / traits.baseHealth;
			healthBar.Show(barAmount, barAmount < this.healthIndicatorTreshold);
        }
    }

    /// <summary>
    /// Below the threshold, the body turns red only while the bar renderer is visible, and the
    /// damage flash is stopped so it does not override the tint. The tint is removed when the bar
    /// hides or health rises back to the threshold or above.
    /// </summary>
    private void HealthIndicator()
    {
		float barAmount = traits.health / traits.baseHealth;
		if(barAmount < this.healthIndicatorTreshold)
        {
            if (!healthIndicatorIsRed)
            {
				if(healthBar.barRenderer.enabled)
				{
	                healthIndicatorIsRed = true;
	                level1Body.sharedMaterial.color = healthIndicatorColor;
	                damageEffect.ForceStop ();
	            }
			}
            else if(!healthBar.barRenderer.enabled)
            {
                healthIndicatorIsRed = false;
                level1Body.sharedMaterial.color = Color.white;
            }
        }
        else
        {
            if (healthIndicatorIsRed)
            {
                healthIndicatorIsRed = false;
                level1Body.sharedMaterial.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Strictly above the threshold, so the flash never runs while the red tint can be on.
    /// </summary>
    private void StartDamageEffect()
    {
        float barAmount = traits.health / traits.baseHealth;
		if(barAmount > this.healthIndicatorTreshold)
        {
            damageEffect.Start();
        }
    }

    /// <summary>
    /// A missing shockwave or one still cooling down is ignored. Movement stops without re-adding
    /// attack, because ShockwaveStart removes it anyway.
    /// </summary>
    private void UseShockwave(PowerSheet shockWavePower) {
        if(shockWavePower == null || shockWavePower.cooldownLeft > 0)
            return;

        StopVoluntaryMovement ();
		AddAction(actions[AgentAction.Kind.ShockWave]);
        EventManager.manager.SpecialPowerUsed();
	}
	
	/// <summary>
	/// Also refused while a griffin storm is already active, so a second press cannot restart it.
	/// </summary>
	private void UseGriffinStorm(PowerSheet griffinStormPower)
	{
        if (griffinStormPower == null || griffinStormPower.cooldownLeft > 0 || actions[AgentAction.Kind.GriffinStorm].isActive)
            return;

		AddAction(actions[AgentAction.Kind.GriffinStorm]);
        EventManager.manager.SpecialPowerUsed();
			
	}
	

			
	/// <summary>
	/// Removes input, attack and move and plays the special animation. UseShockwave adds this
	/// action only when a SHOCKWAVE power exists, so on that path the lookup below finds one for
	/// the prepare time.
	/// </summary>
	private void ShockwaveStart(AgentAction action)
	{
        PlayerShockwave playerShockwave = (PlayerShockwave)action;
        RemoveAction(actions[AgentAction.Kind.PlayerInput]);
        RemoveAction(actions[AgentAction.Kind.Attack]);
        RemoveAction(actions[AgentAction.Kind.Move]);

		StopAnimations();
        PlayAnimation("special"); 

		ShockWavePower shockWavePower = null;
		foreach(PowerSheet power in powers)
		{
			if(power.kind == PowerSheet.Kind.SHOCKWAVE)
			{
				shockWavePower = (ShockWavePower)power;
				break;
			}
		}

		playerShockwave.time = shockWavePower.weapon.prepareTime;
        playerShockwave.Activate();
	}

    /// <summary>
    /// Waits for the prepare time and then fires the first SHOCKWAVE power. The action ends,
    /// restoring the defaults, only when the special animation stops.
    /// </summary>
    private void ShockWave(AgentAction action)
    {
        PlayerShockwave playerShockwave = (PlayerShockwave)action;

        playerShockwave.time -= Game.deltaTime;
        if (playerShockwave.time <= 0f)
        {
            PowerSheet shockWavePower = null;
            foreach (PowerSheet power in powers)
            {
                if (power.kind == PowerSheet.Kind.SHOCKWAVE)
                {
                    shockWavePower = power;
                    break;
                }
            }
            if (shockWavePower != null)
            {
                shockWavePower.FireAt(null, this);
            }
        }

        if (!anim.IsPlaying("special"))
        {
            RemoveAction(playerShockwave);
            AddAction(actions[AgentAction.Kind.PlayerInput]);
            AddAction(actions[AgentAction.Kind.Move]);
            AddAction(actions[AgentAction.Kind.Attack]);
            PlayAnimation("idle");
        }
    }

    /// <summary>
    /// Refused if the action was never built, the power is missing or it is still cooling down. The
    /// power is stored on the action for AvoidanceStart and Avoidance to read.
    /// </summary>
    private void UseAvoidance(PowerSheet avoidancePower){
        if (avoidance == null || avoidancePower == null || avoidancePower.cooldownLeft > 0f)
            return;

        this.AddAction(actions[AgentAction.Kind.AvoidancePower]);
        PlayerAvoidancePower action = (PlayerAvoidancePower) actions[AgentAction.Kind.AvoidancePower];
        action.power = (AvoidancePower) avoidancePower;
        EventManager.manager.SpecialPowerUsed();
    }

    /// <summary>
    /// Adds one to ignoreDamage for the power's duration. Start effects are spawned and left alone;
    /// the persistent effect is tracked so Avoidance can remove it.
    /// </summary>
    private void AvoidanceStart(AgentAction action){
        PlayerAvoidancePower playerAvoidance = (PlayerAvoidancePower)action;
        playerAvoidance.time = playerAvoidance.power.duration;
        this.ignoreDamage += 1;
        playerAvoidance.power.FireAt(null, this);

        if (playerAvoidance.power.startEffect != null)
            EffectFactory.Create(playerAvoidance.power.startEffect, this, this);

        if (playerAvoidance.power.startSoundEffect != null)
            EffectFactory.Create(playerAvoidance.power.startSoundEffect, this, this);

        if (playerAvoidance.power.persistentEffect != null)
        {
            Atom atom = EffectFactory.Create(playerAvoidance.power.persistentEffect, this, this);
            playerAvoidance.spawnedEffects.Add (atom);
        }

        playerAvoidance.Activate ();
    }

    /// <summary>
    /// When time runs out, it gives back its count on ignoreDamage and tells each persistent effect
    /// to die after 0.3 seconds.
    /// </summary>
    private void Avoidance(AgentAction action){
        PlayerAvoidancePower playerAvoidance = (PlayerAvoidancePower)action;
        playerAvoidance.time -= Game.deltaTime;
        if (playerAvoidance.time <= 0f) {
            this.ignoreDamage -= 1;
            RemoveAction (playerAvoidance);

            foreach (Atom atom in playerAvoidance.spawnedEffects)
                atom.Receive (Message.DIE_AFTER, this, 0.3f);

            playerAvoidance.spawnedEffects.Clear ();
        }
    }

    /// <summary>
    /// Checks match UseAvoidance. Movement stops before the action is added, and the power is
    /// stored on the action for its callbacks.
    /// </summary>
    private void UseLightningBall(PowerSheet lightningBallPower)
    {
        if (lightningBall == null || lightningBallPower == null || lightningBallPower.cooldownLeft > 0)
            return;

        this.StopVoluntaryMovement ();
        AddAction(actions[AgentAction.Kind.LightningBall]);
        PlayerLightningBall action = (PlayerLightningBall)actions[AgentAction.Kind.LightningBall];
        action.power = (LightningBallPower)lightningBallPower;
        EventManager.manager.SpecialPowerUsed();
    }

    /// <summary>
    /// Removes the default actions and waits out the weapon's prepare time before firing.
    /// </summary>
    private void LightningBallStart(AgentAction action)
    {
        PlayerLightningBall playerLightningBall = (PlayerLightningBall)action;
        RemoveAction(actions[AgentAction.Kind.PlayerInput]);
        RemoveAction(actions[AgentAction.Kind.Attack]);
        RemoveAction(actions[AgentAction.Kind.Move]);
        
        PlayAnimation("fire");
        PlayAnimation("idle");

        playerLightningBall.time = playerLightningBall.power.weapon.prepareTime;
        playerLightningBall.Activate();
    }

    /// <summary>
    /// Fires once when the timer runs out, then restores input, move and attack in the same frame.
    /// </summary>
    private void LightningBall(AgentAction action)
    {
        PlayerLightningBall playerLightningBall = (PlayerLightningBall)action;
        
        playerLightningBall.time -= Game.deltaTime;
        if (playerLightningBall.time <= 0f)
        {
            playerLightningBall.power.FireAt(null, this);
            RemoveAction(playerLightningBall);
            AddAction(actions[AgentAction.Kind.PlayerInput]);
            AddAction(actions[AgentAction.Kind.Move]);
            AddAction(actions[AgentAction.Kind.Attack]);
        }
    }

    /// <summary>
    /// Removes the combat, movement, power and input actions and plays the stun animation. If
    /// several ON_STUN effects exist, only the last one spawned is kept on the action.
    /// </summary>
    private void StunnedStart(AgentAction action)
	{
		PlayerStun playerStunned = (PlayerStun)action;
		playerStunned.timer = playerStunned.timerLimit;
		RemoveAction(actions[AgentAction.Kind.Attack]);
		RemoveAction(actions[AgentAction.Kind.Move]);
		RemoveAction(actions[AgentAction.Kind.Slide]);
		RemoveAction(actions[AgentAction.Kind.ShockWave]);
		RemoveAction(actions[AgentAction.Kind.PlayerInput]);
		RemoveAction(actions[AgentAction.Kind.SpecialAttack_1]);
        StopAnimations();
        PlayAnimation("stun");

        if (sheet.effects != null)
        {
            foreach(EffectSheet effect in sheet.effects)
            {
                if (effect.occurance == EffectSheet.Occurance.ON_STUN)
                {
                    playerStunned.stunEffect = EffectFactory.Create(effect, this, this, this);
                }
            }
        }

        playerStunned.Activate();
	}

	/// <summary>
	/// Counts down the stunTime set by the STUN message using HQ.deltaTime. At zero it restores
	/// input, move and attack.
	/// </summary>
	private void Stunned(AgentAction action)
	{
        PlayerStun playerStunned = (PlayerStun)action;
        playerStunned.stunTime -= HQ.deltaTime;
        if (playerStunned.stunTime <= 0f)
        {
            RemoveAction(playerStunned);
            AddAction(actions[AgentAction.Kind.PlayerInput]);
            AddAction(actions[AgentAction.Kind.Move]);
            AddAction(actions[AgentAction.Kind.Attack]);
            PlayAnimation("idle");
        }
	}
	
	/// <summary>
	/// Refused while stunned. It removes the other actions, fires the power, and stores it on the
	/// teleport action so Teleport can read its relocate effect.
	/// </summary>
	private void UseTeleport(PowerSheet teleportPower)
	{
        if (actions[AgentAction.Kind.Stunned].isActive)
            return;
		RemoveAction(actions[AgentAction.Kind.Attack]);
		RemoveAction(actions[AgentAction.Kind.Move]);
		RemoveAction(actions[AgentAction.Kind.Slide]);
		RemoveAction(actions[AgentAction.Kind.ShockWave]);
		RemoveAction(actions[AgentAction.Kind.PlayerInput]);
		RemoveAction(actions[AgentAction.Kind.SpecialAttack_1]);
		AddAction(actions[AgentAction.Kind.Teleport]);
		teleportPower.FireAt(null, this);
		PlayerTeleport playerTeleport = actions [AgentAction.Kind.Teleport] as PlayerTeleport;
		playerTeleport.power = teleportPower as TeleportPower;
        EventManager.manager.SpecialPowerUsed();
	}
	
	/// <summary>
	/// Only activates the action; the whole teleport happens in the next callback.
	/// </summary>
	private void TeleportStart(AgentAction action)
	{
		action.Activate();

	}
	
	/// <summary>
	/// Moves the hero to the first roof waypoint in a single call, restores the default actions and
	/// spawns the relocate effect if one is set.
	/// </summary>
	private void Teleport(AgentAction action)
	{
		PlayerTeleport playerTeleport = (PlayerTeleport)action;
		mytransform.position = Tower.sharedTower.roof.waypoints[0].transform.position;
		RemoveAction(action);
		AddAction(actions[AgentAction.Kind.PlayerInput]);
		AddAction(actions[AgentAction.Kind.Move]);
		AddAction(actions[AgentAction.Kind.Attack]);
		PlayAnimation("idle");

        //effect
        if (playerTeleport.power.relocateEffect != null)
        {
            EffectFactory.Create(playerTeleport.power.relocateEffect, this, this);
        }
	}

	
		
	/// <summary>
	/// Refused on cooldown or while stunned. StabStart reads the power from the action, so
	/// stab.power is set here.
	/// </summary>
	private void UseStab(PowerSheet stabPower)
	{
        if (stabPower == null || stabPower.cooldownLeft > 0)
            return;
        if (actions[AgentAction.Kind.Stunned].isActive)
            return;

        RemoveAction(actions[AgentAction.Kind.Attack]);
        RemoveAction(actions[AgentAction.Kind.Move]);
        RemoveAction(actions[AgentAction.Kind.Slide]);
        RemoveAction(actions[AgentAction.Kind.ShockWave]);
        RemoveAction(actions[AgentAction.Kind.PlayerInput]);
        AddAction(actions[AgentAction.Kind.SpecialAttack_1]);
		stab.power = (StabPower) stabPower;
        stabPower.FireAt(null, this);
        EventManager.manager.SpecialPowerUsed();

    }

    /// <summary>
    /// Plays the comboroll animation, spawns any configured fire and camera effects, and arms the
    /// damage delay. stabbed is cleared so the hit can land once.
    /// </summary>
    private void StabStart(AgentAction action)
    {
		PlayerStab playerStab = (PlayerStab) action;
        StopAnimations();
        PlayAnimation("comboroll");
        if (playerStab.power.fireEffect != null)
            EffectFactory.Create(playerStab.power.fireEffect, this, this);

        if (playerStab.power.fireEffect2 != null)
            EffectFactory.Create(playerStab.power.fireEffect2, this, this);

        if (playerStab.power.cameraOnFireEffect != null)
            EffectFactory.Create(playerStab.power.cameraOnFireEffect, this, this);
				
		playerStab.timer = playerStab.power.damageDelay;
        playerStab.stabbed = false;
        playerStab.Activate();
    }

    /// <summary>
    /// After damageDelay, it hits once. Stab damage is weapon damage plus a percent of it, so 40
    /// physical with a 50% increase gives 60. The action ends when comboroll stops, restoring input
    /// and attack.
    /// </summary>
    private void Stab (AgentAction action)
    {
        PlayerStab playerStab = (PlayerStab)action;
		if(!playerStab.stabbed)
		{
			playerStab.timer -= Game.deltaTime;
			if(playerStab.timer <= 0)
			{
				playerStab.stabbed = true;
				float increasePercent = stab.power.damageIncreasePercent/100f;
				stab.damage.physicalDmg = currentWeapon.damage.physicalDmg + (currentWeapon.damage.physicalDmg * increasePercent);
				stab.damage.magicDmg = currentWeapon.damage.magicDmg + (currentWeapon.damage.magicDmg * increasePercent);
				for(int i = Game.manager.enemies.Count - 1; i >= 0; i--)
				{
					Character enemy = Game.manager.enemies[i];
					// Only the vertical distance is compared with the radius. Inactive, dead and
					// non-ENEMY characters are skipped.
					if(!enemy.gameObject.activeSelf || enemy.isDead || !enemy.sheet.kind.isOfAgentKind(AgentSheet.Kind.ENEMY) || Mathf.Abs(enemy.mytransform.position.y - this.mytransform.position.y) > stab.power.radius)
						continue;
					
					enemy.Receive(Message.DAMAGE, this, stab.damage);
				}
			}
		}

		if(!anim.IsPlaying("comboroll"))
		{
			RemoveAction(playerStab);
			AddAction(actions[AgentAction.Kind.PlayerInput]);
			AddAction(actions[AgentAction.Kind.Attack]);
			PlayAnimation("idle");
		}
    }
	
		
	/// <summary>
	/// Counts down the time set by IGNORE_DAMAGE. At zero it gives back one count of ignoreDamage
	/// and destroys the shield effect.
	/// </summary>
	private void Invulnerability(AgentAction action)
	{
		PlayerInvulnerability playerInvulnerable = (PlayerInvulnerability)action;
		playerInvulnerable.time -= Game.deltaTime;
		if(playerInvulnerable.time <= 0f)
		{
			RemoveAction (playerInvulnerable);
            this.ignoreDamage--;
            EffectFactory.DestroyEffect(playerInvulnerable.effect);
            playerInvulnerable.effect = null;
		}
	}
	
	/// <summary>
	/// Handles the hero's own messages and returns null for them; any other message goes to the
	/// base Receive.
	/// </summary>
	public override object Receive(Message message, Atom sender, params object[] args)
    {
        if (message == Message.USE_POWER)
        {
            //SPECIAL POWER HAS BEEN PRESSED
            PowerSheet.Kind kind = (PowerSheet.Kind)args[0];

            // If the hero lacks that power, null is passed on to the Use methods.
            PowerSheet powerToFire = null;
			foreach(PowerSheet power in powers)
			{
				if(power.kind == kind)
				{
					powerToFire = power;
					break;
				}
			}

            if (kind == PowerSheet.Kind.SHOCKWAVE)
            {
                UseShockwave(powerToFire);
            }
            else if (kind == PowerSheet.Kind.SLIDE)
            {
                StartSlide(powerToFire);
            }
            else if (kind == PowerSheet.Kind.GRIFFIN_STORM)
            {
				UseGriffinStorm(powerToFire);				
			}
            else if (kind == PowerSheet.Kind.TELEPORT)
            {
				UseTeleport(powerToFire);				
			}
            else if (kind == PowerSheet.Kind.STAB)
            {
				UseStab(powerToFire);
            }			
            else if (kind == PowerSheet.Kind.LIGHTNING_BALL)
            {
                UseLightningBall(powerToFire);
            }
            else if (kind == PowerSheet.Kind.AVOIDANCE_POWER)
            {
                UseAvoidance(powerToFire);
            }
        }
        else if (message == Message.SET_POSITION)
        {
            Vector3 newPosition;
            if (args.Length == 0)
                newPosition = mytransform.position;
            else
                newPosition = (Vector3)args[0];

            floorDriver.SetPosition(newPosition);
        }
        else if(message == Message.STUN)
        {
			// A stun that arrives while already stunned is ignored; it does not extend or restart
			// the current one.
			float stunTime = (float)args[0];
			PlayerStun playerStunned = actions[AgentAction.Kind.Stunned] as PlayerStun;

			if(!playerStunned.isActive)
			{
				playerStunned.stunTime = stunTime;
				AddAction(playerStunned);
			}
        }
        else if (message == Message.VICTORY)
        {
            // Victory stops combat, movement and input. The victory pose and face show only if the
            // hero is alive.
            RemoveAction(actions[AgentAction.Kind.Attack]);
            RemoveAction(actions[AgentAction.Kind.Move]);
            RemoveAction(actions[AgentAction.Kind.Slide]);
            RemoveAction(actions[AgentAction.Kind.ShockWave]);
            RemoveAction(actions[AgentAction.Kind.PlayerInput]);
            RemoveAction(actions[AgentAction.Kind.Stunned]);
            if (!isDead)
            {
                PlayAnimation("victory");
                victoryFace.SetActive(true);
            }
        }
        else if (message == Message.ADD_MODIFIER)
        {
            // The modifier is started first. An ARMOR modifier is stacked into each existing armor
            // modifier and added to the list only if none exist. DAMAGE and HEALTH modifiers stop
            // the existing ones of the same kind, and the new one is added.
            TraitModifier modifier = (TraitModifier)args[0];
            if (modifier != null)
            {
                modifier.Start(this);
                bool foundArmorModifier = false;
                foreach (TraitModifier existingModifier in modifiers)
                {
                    if (existingModifier.kind == TraitModifier.Kind.ARMOR && modifier.kind == TraitModifier.Kind.ARMOR)
                    {
                        ArmorModifier theModifier = (ArmorModifier)existingModifier;
                        theModifier.Stack(modifier, true);
                        foundArmorModifier = true;
                    }
                    else if (existingModifier.kind == TraitModifier.Kind.DAMAGE && modifier.kind == TraitModifier.Kind.DAMAGE)
                    {
                        existingModifier.Stop();
                    }
                    else if (existingModifier.kind == TraitModifier.Kind.HEALTH && modifier.kind == TraitModifier.Kind.HEALTH)
                    {
                        existingModifier.Stop();
                    }
                }
                if (!foundArmorModifier)
                    modifiers.Add(modifier);
            }

            // An optional second argument spawns an effect sheet on the hero.
            if (args.Length > 1)
            {
                EffectSheet effect = (EffectSheet)args[1];

                if (effect != null)
                {
                    EffectFactory.Create(effect, this, this, this);
                }
            }
        }
        else if (message == Message.SET_ARMOR_VISUAL)
        {
            // An explicit null sent as params leaves args null, which selects the base armor.
            if (args == null)
                SetArmorVisuals(baseArmor);
            else
                SetArmorVisuals((Armory.Kind)args[0]);
        }
        else if (message == Message.SET_WEAPON_VISUAL)
        {
            // An explicit null sent as params leaves args null, which selects weaponType.
            if (args == null)
                SetWeaponVisuals(weaponType);
            else
                SetWeaponVisuals((Armory.Kind)args[0]);
        }
        else if (message == Message.REVIVE)
        {
            // Ignored while a revive is already running. Otherwise it adds the revive and 3
            // seconds of invulnerability.
            if (actions[AgentAction.Kind.Revive].isActive == false)
            {
				AddAction(actions[AgentAction.Kind.Revive]);
				Receive(Message.IGNORE_DAMAGE, this, true, 3f);
			}
        }
		else if(message == Message.IGNORE_DAMAGE)
		{
            // Only args[1], the duration, is read. The increment here is undone when the
            // Invulnerability action finishes. If several ON_INVULNERABILITY effects exist, only
            // the last one spawned is kept.
            this.ignoreDamage++;
            invulnerability.time = (float)args[1];
			
				
			foreach(EffectSheet effect in sheet.effects)
				{
					if(effect.occurance == EffectSheet.Occurance.ON_INVULNERABILITY)
					{
						invulnerability.effect = EffectFactory.Create(effect, this, this);
					}
				}

			AddAction(actions[AgentAction.Kind.Invlunerable]);

		}
        else if(message == Message.BLOCK_INPUT)
        {
            // The first argument turns input blocking on or off, and turning it on also stops
            // movement. A second argument of true adds basic attack; false leaves attack as it is.
            if (args.Length > 0)
            {
                bool input = (bool)args[0];
                PlayerReactToInput reactAction = (PlayerReactToInput)actions[AgentAction.Kind.PlayerInput];
                reactAction.blockInput = input;
                if (input)
                {
                    StopVoluntaryMovement();
                }
            }
            if (args.Length > 1)
            {
                bool attackTurnOnOff = (bool)args[1];
                if (attackTurnOnOff)
                {
                    this.AddAction(attack);
                }
            }
        }
		else
        {
            return base.Receive(message, sender, args);
        }

        // Messages handled above return null.
        return null;
    }
}
