/*
 * Runs a drop-down trap as a small state machine in which negative infinity in traits.staytime and
 * traits.actTime means the sack is raised. A detected target drops it, spawns ON_FIRE effects and
 * loads both timers from the sheet. Update counts them down, then raises the sack and starts the
 * weapon cooldown. OnTriggerEnter holds and hits enemies that enter while it is down.
 */
using UnityEngine;

public class SackTrap : Agent {
    private WeaponCard weapon;
    private float cooldownLeft;
    private Constraint movementConstraint;

    protected override void Init()
    {
        base.Init();
        acceptsTargets |= AgentSheet.Kind.ENEMY;

        sheet.weapon.level = 1;
        sheet.weapon.Init();
        weapon = sheet.weapon.currentLevel;

        // One constraint object is reused for every blocked target, and its lifeTime is
        // overwritten before each message.
        movementConstraint = new Constraint();
        movementConstraint.kind = Constraint.Kind.ACTION;
        movementConstraint.actionKind = AgentAction.Kind.Move;
    }

    public override void Start() {
        PlayAnimation("idleup");

        cooldownLeft = 0;

        // The collider stays off while the sack is raised, so trigger entries only register after
        // a drop.
        base.collider.enabled = false;

        traits.staytime = float.NegativeInfinity;
        traits.actTime = float.NegativeInfinity;
    }

    public override void TargetDetected(Target target)
    {
        // A new drop needs both the raised sentinel and an elapsed cooldown, so a detection while
        // the sack is down or cooling is ignored.
        if (traits.staytime == float.NegativeInfinity && cooldownLeft <= 0)
        {
            PlayAnimation("fall");
            PlayAnimation("idledown");
            foreach (EffectSheet e in sheet.effects)
            {
                if (e.occurance == EffectSheet.Occurance.ON_FIRE)
                {
                    EventManager.manager.sackTrapOnFire();
                    EffectFactory.Create(e, this, this);
                }
            }
            base.collider.enabled = true;
            traits.actTime = sheet.traits.actTime;
            traits.staytime = sheet.traits.staytime;
        }
    }

    void Update() {
        cooldownLeft -= Game.deltaTime;

        if (traits.staytime > 0) {
            traits.staytime -= Game.deltaTime;
            if (traits.staytime <= 0f)
            {
                PlayAnimation("pullup");
                PlayAnimation("idleup");
                base.collider.enabled = false;
                traits.staytime = float.NegativeInfinity;
                cooldownLeft = weapon.cooldown;

                foreach (EffectSheet e in sheet.effects)
                {
                    if (e.occurance == EffectSheet.Occurance.ON_CAST_END)
                    {
                            EffectFactory.Create(e, this, this);
                    }
                }
            }
        }

        // actTime bounds the window in which entering targets are fired at, separately from
        // staytime, which bounds how long the collider stays on.
        if (traits.actTime != float.NegativeInfinity) {
            traits.actTime -= Game.deltaTime;

            if (traits.actTime <= 0) {
                traits.actTime = float.NegativeInfinity;
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    //On Collision with an enemy, shoot or kill
    {
        base.OnTriggerEnter(other);

        if (traits.staytime > 0) {
            foreach (Target t in newTargets.targets) {
                // Each target is blocked only for the time left until the sack lifts: one entering
                // with staytime 1.5 is held for 1.5 s.
                movementConstraint.lifeTime = traits.staytime;
                t.agent.Receive(Message.BLOCK_MOVEMENT, this, movementConstraint.lifeTime);
            }
        }
        if (traits.actTime == float.NegativeInfinity) return;

        foreach (Target t in newTargets.targets) {
            weapon.FireAt(t.agent, this);
        }
    }
}
