/*
 * Drives a weapon turret that fires in cooldown cycles. Each cycle can pick the vertically nearest
 * enemy and can require nearby targets, then fires a burst whose size and spacing come from the
 * weapon's first projectile effect. Update advances three timers: cast time, time between burst
 * copies, and cooldown. It calls FireOne for pending copies and Fire when cooldown expires. When
 * the weapon has a prepare time, each shot is preceded by a cast that raises ON_CAST_START
 * effects, and firing waits until the cast finishes.
 */
using UnityEngine;


public class Turret : Agent
{
    public Floor myFloor;

    [EnumFlags]
    public EDirection firingDirections;


    public Atom minion;


    public bool requiresTarget;
    public bool worksOnlyInProximity;
    public bool fireOnAllTargets;
    public bool isFiring;


    protected WeaponCard weapon;
    public float cooldownLeft;
    protected EffectSheet projectileEffect;
    /// <summary>
    /// Shots still owed in the current burst. Update keeps calling FireOne while this is positive
    /// and timer has run out.
    /// </summary>
    protected int copiesLeft;
    public float timer;

    /// <summary>
    /// Negative infinity until the first cast starts. It is only read while isCasting is true.
    /// </summary>
    protected float castTime = float.NegativeInfinity;

    private int lastUsedLocatorIndex;
    private bool isCasting;

    private Character target;
    

    protected override void Init()
    {
        base.Init();
        sheet.weapon.Init();
        weapon = sheet.weapon.currentLevel;
        // Only the first PROJECTILE fire effect counts. If there is none, bursts are a single shot
        // with no gap between them.
        if (weapon.fireEffects != null)
        {
            foreach (var effect in weapon.fireEffects)
            {
                if (effect.kind == EffectSheet.Kind.PROJECTILE)
                {
                    projectileEffect = effect;
                    break;
                }
            }
        }

        isFiring = false;
        lastUsedLocatorIndex = 0;
    }
    
    public override void Start()
    {
        cooldownLeft = 0;
        isFiring = false;
        lastUsedLocatorIndex = 0;
    }

    void Update()
    {
        if (isCasting)
        {
            castTime -= Game.deltaTime;
        }

        // FireOne only decrements copiesLeft after an actual shot. While a cast is in progress, it
        // is called every frame and returns early until castTime reaches zero.
        if (copiesLeft > 0)
        {
            timer -= Game.deltaTime;
            if (timer <= 0)
            {
                FireOne();
            }
        }

        cooldownLeft -= Game.deltaTime;
        // Cooldown is reset only when Fire actually fires, so with no target the turret retries
        // every frame. If cooldown expires mid-burst, Fire starts a new burst and overwrites
        // copiesLeft.
        if (cooldownLeft <= 0)
        {
            if (requiresTarget)
                FindTarget();
            Fire();
        }
    }

    private void FindTarget()
    {
        target = null;
        var closestDist = float.PositiveInfinity;
        if (requiresTarget)
        {
            foreach (var enemy in Game.manager.enemies)
            {
                if (enemy.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE))
                    continue;

                // Range is measured only along the vertical axis, within minRange and maxRange
                // inclusive. ELUSIVE enemies are skipped, and on equal distance the earlier enemy
                // in the list wins.
                var dist = Mathf.Abs(enemy.mytransform.position.y - mytransform.position.y);
                if ( dist > weapon.maxRange || dist < weapon.minRange)
                    continue;

                if (dist < closestDist)
                {
                    closestDist = dist;
                    target = enemy;
                }
            }
        }
    }

    private void Fire()
    {
        if (requiresTarget && target == null)
            return;

        // Proximity turrets first prune the target list by the same validity rules as
        // TargetsKeepUp and skip this cycle if nothing is left.
        if (worksOnlyInProximity)
        {
            TargetsKeepUp();
            if (targetList.Count == 0) return;
        }

        cooldownLeft = weapon.cooldown;
        // Example: copies 3, timeBetweenCopies 0.2, prepareTime 0. Fire shoots once and leaves 2
        // copies. Update then shoots at 0.2s and 0.4s after that.
        copiesLeft = projectileEffect != null ? projectileEffect.copies : 1;
        FireOne();
    }

    private void TargetsKeepUp()
    {
        for (int i = targetList.targets.Count - 1; i >= 0 ; --i)
        {
            if (targetList.targets[i].agent == null ||
                ! targetList.targets[i].agent.gameObject.activeSelf ||
                targetList.targets[i].agent.isDead ||
                targetList.targets[i].agent.traits.validTarget == false ||
                (targetList.targets[i].agent.kind & acceptsTargets) != targetList.targets[i].agent.kind )
            {
                targetList.targets.RemoveAt(i);
            }
        }
    }

    private void FireOne()
    {
        if (requiresTarget && target == null)
            return;

        // With a prepare time, each copy gets its own cast. The first call starts the cast and
        // returns. Later calls wait, and once castTime is at or below zero the flag clears and the
        // shot goes out in that same call.
        if (isCasting)
        {
            if (castTime <= 0)
            {
                isCasting = false;
            }
            else
            {
                return;
            }
        }
        else if (weapon.prepareTime > 0)
        {
            castTime = weapon.prepareTime;
            isCasting = true;
            if (sheet.effects != null)
            {
                foreach (var effect in sheet.effects)
                {
                    if (effect.occurance == EffectSheet.Occurance.ON_CAST_START)
                    {
                        EffectFactory.Create(effect, this, this);
                    }
                }
            }
            if (weapon.fireEffects != null)
            {
                foreach (var effect in weapon.fireEffects)
                {
                    if (effect.occurance == EffectSheet.Occurance.ON_CAST_START)
                    {
                        EffectFactory.Create(effect, this, this);
                    }
                }
            }
            return;
        }

        // Projectiles tagged PARENT_TAG fire from the turret's locators in rotation. Otherwise no
        // locator is passed.
        if (projectileEffect != null && projectileEffect.location == EffectSheet.Location.PARENT_TAG)
            weapon.FireAt(target, this, null, GetLocator());
        else
            weapon.FireAt(target, this, null, null);

        copiesLeft -= 1;
        timer = projectileEffect != null ? projectileEffect.timeBetweenCopies : 0;
    }

    private Locator GetLocator()
    {
        Locator l = null;
        var loopStart = lastUsedLocatorIndex;
        // Scans from the index after the last high firing point. If the scan started past index 0,
        // reaching the end resets i to -1 so it wraps once. Example: high points at 0 and 2 yield
        // 0, then 2, then 0 again.
        for (var i = loopStart; i < locators.Count; ++i)
        {
            if (locators[i].location == Locator.Location.MISSILE_FIRING_HIGH_POINT)
            {
                lastUsedLocatorIndex = i + 1;
                if (lastUsedLocatorIndex >= locators.Count)
                    lastUsedLocatorIndex = 0;
                l = locators[i];
                break;
            }
            else if (i == locators.Count -1 && loopStart > 0)
            {
                i = -1;
            }
        }
        return l;
    }

    public override object Receive(Message message, Atom sender, params object[] args)
    {
        if (message == Message.PLAY_AMINATION)
        {
            // args[0] must be a boxed int or enum value and is converted to an effect kind. Minion
            // and floor requests are forwarded as plain ANIMATION with the same clip argument.
            EffectSheet.Kind kind = (EffectSheet.Kind)(int)args[0];
            if (kind == EffectSheet.Kind.ANIMATION_MINION)
            {
                minion.Receive(Message.PLAY_AMINATION, this,
                    EffectSheet.Kind.ANIMATION, args[1]);
            }
            else if (kind == EffectSheet.Kind.ANIMATION)
            {
                if (animation != null)
                    animation.Play((string)args[1]);
            }
            else if (kind == EffectSheet.Kind.ANIMATION_FLOOR)
            {
                myFloor.Receive(Message.PLAY_AMINATION, this, EffectSheet.Kind.ANIMATION, args[1]);
            }
        }
        else if (message == Message.ADD_MODIFIER)
        {
            var mod = (TraitModifier)args[0];
            if (mod != null)
            {
                mod.Start(this);
                modifiers.Add(mod);
                // Damage modifiers take the weapon's damage value when added, after Start has run
                // on this turret.
                if (mod.kind == TraitModifier.Kind.DAMAGE)
                {
                    var d = (DamageModifier)mod;
                    d.damage = weapon.damage;
                }
            }
        }

        return null;
    }
}
