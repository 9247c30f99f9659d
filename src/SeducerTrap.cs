/*
 * Each time its cooldown runs out, this trap turns one valid enemy in its target list into a
 * temporary ally carrying a debuff effect, then restarts the cooldown and plays its attack
 * animations. When the cooldown has elapsed but no target is present, it shows a ready effect that
 * the next attack removes. A timer running every tenth of a second prunes dead, elusive and
 * non-seducible agents from the list.
 */
using UnityEngine;

public class SeducerTrap : Trap {
    public EffectSheet readyForActionEffect;
    public EffectSheet attackEffect;
    public EffectSheet enemyDebuffEffect;

    public float cooldown = 16;
    public float seduceDuration = 15;

    private Atom effectReadyForAction;
    private float attackCooldownLeft = float.PositiveInfinity;
    private float cleanUpTimer;

    protected override void Init() {
        base.Init();
        acceptsTargets |= AgentSheet.Kind.ENEMY;

        attackCooldownLeft = cooldown; 

        driver = new BillboardDriver();
        driver.mytransform = mytransform;

        cleanUpTimer = 0.1f;
    }

    void Update() {
        cleanUpTimer -= Game.deltaTime;
        if (cleanUpTimer <= 0f) {
            cleanUpTimer = 0.1f;
            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for (int i = targetList.targets.Count - 1; i >= 0; i--) {
                Target t = targetList.targets[i];
                if (t.agent.isDead || t.agent.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE) || t.agent.kind.isOfAgentKind(AgentSheet.Kind.NON_SEDUCIBLE)) {
                    targetList.targets.RemoveAt(i);
                }
            }
        }

        attackCooldownLeft -= Game.deltaTime;
        // Once expired, the timer keeps running below zero until an attack happens, so a target
        // that arrives later is seduced on its first frame in the list.
        if (attackCooldownLeft <= 0) {
            if(targetList.targets.Count != 0) {
                enemyDebuffEffect.lifeTime = seduceDuration;
                bool attacked = false;
                foreach(Target target in targetList.targets) {
                    // Repeats the pruning test because the list is only cleaned every 0.1 s and
                    // may still hold agents that died since.
                    if (target.agent.isDead || target.agent.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE) || target.agent.kind.isOfAgentKind(AgentSheet.Kind.NON_SEDUCIBLE)) continue;
                    target.agent.Receive(Message.CHANGE_FACTION, this, AgentSheet.Kind.ALLY, seduceDuration, enemyDebuffEffect);
                    attacked = true;
                    break;
                }
                if(attacked) {
                    attackCooldownLeft = cooldown; 

                    PlayAnimation("attack");
                    PlayAnimation("dance");
                    if(effectReadyForAction != null) {
                        EffectFactory.DestroyEffect(effectReadyForAction);
                        effectReadyForAction = null;
                    }
                    EffectFactory.Create(attackEffect, this, this);
                }
            }
            else if(effectReadyForAction == null) {
                effectReadyForAction = EffectFactory.Create(readyForActionEffect, this, this);
            }
                
        }
    }
}
