/*
 * Runs a timed area hazard in two phases. A preparing phase counts down with the prepare visual
 * shown. An active phase swaps the visual, damages every valid target in the target list once per
 * interval, and destroys the object when its duration runs out. Its timings and damage come
 * through SET_CUSTOM_DATA and SETUP_DAMAGE messages, and a SET_CUSTOM_DATA message restarts the
 * preparing phase.
 */
using UnityEngine;


public class Tremor : Agent
{
    public GameObject prepareEffect;
    public GameObject activeEffect;

    protected bool preparing = true;
    protected Damage damage;
   
    /// <summary>
    /// Positive infinity keeps the tremor preparing indefinitely until SET_CUSTOM_DATA supplies
    /// real timings, because subtracting frame time never brings infinity down to zero.
    /// </summary>
    protected float duration = float.PositiveInfinity;
    protected float prepareTime = float.PositiveInfinity;
    protected float damageInterval = float.PositiveInfinity;
    protected float timeToNextDamage = float.PositiveInfinity;


    /// <summary>
    /// Creates the sheet's ON_START effects after base setup, with this tremor as both source and
    /// target.
    /// </summary>
    public override void Start()
    {
        base.Start();

        foreach (var fx in sheet.effects)
        {
            if (fx.occurance == EffectSheet.Occurance.ON_START)
            {
                EffectFactory.Create(fx, this, this);
            }
        }
    }

    void Update()
    {
        if (preparing)
        {
            prepareTime -= Game.deltaTime;
            if (prepareTime <= 0)
            {
                preparing = false;
                prepareEffect.SetActive(false);
                activeEffect.SetActive(true);
                // Zero makes the first hit land on the next active frame. Duration starts counting
                // only once preparing ends, so total lifetime is prepareTime plus duration.
                timeToNextDamage = 0;
            }
        }
        else
        {
            timeToNextDamage -= Game.deltaTime;
            duration -= Game.deltaTime;
            if (timeToNextDamage <= 0)
            {
                // The timer resets to the full interval instead of carrying the overshoot, so at
                // most one hit lands per frame. An interval of 0 hits every frame.
                timeToNextDamage = damageInterval;
                for (int i = targetList.targets.Count - 1; i >= 0; --i)
                {
                    // The loop runs backwards so RemoveAt does not skip entries. A target is
                    // dropped when it is gone, inactive, dead, flagged invalid, or has any kind
                    // bit outside acceptsTargets. For example, kind 0b101 against accepts 0b001
                    // masks to 0b001, so it is dropped.
                    if (targetList.targets[i].agent == null ||
                        ! targetList.targets[i].agent.gameObject.activeSelf ||
                        targetList.targets[i].agent.isDead ||
                        targetList.targets[i].agent.traits.validTarget == false ||
                        (targetList.targets[i].agent.kind & acceptsTargets) != targetList.targets[i].agent.kind )
                    {
                        targetList.targets.RemoveAt(i);
                        continue;
                    }

                    targetList.targets[i].agent.Receive(Message.DAMAGE, this, damage);
                }
            }

            if (duration <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    public override object Receive(Message message, Atom sender, params object[] args)
    {
        if (message == Message.OFFSET_HEIGHT)
        {
            if (!traits.assignedToFloor)
            {
                var floorYLevel = (float)args[0];
                var offset = (float)args[1];
                // Only tremors at or above the shifted floor's level move, and ones assigned to a
                // floor ignore the message.
                if (mytransform.position.y >= floorYLevel)
                {                   
                    mytransform.position = new Vector3(mytransform.position.x,
                                                        mytransform.position.y + offset,
                                                        mytransform.position.z);
                }
            }
        }
        else if (message == Message.SET_POSITION)
        {
            if (!traits.assignedToFloor)
            {
                Vector3 pos;
                // With no argument, the current position is simply assigned back to the transform.
                if (args.Length == 0)
                    pos = mytransform.position;
                else
                    pos = (Vector3)args[0];
                mytransform.position = pos;
            }
        }
        else if (message == Message.SETUP_DAMAGE)
        {
            damage = (Damage)args[0];    
        }
        else if (message == Message.SET_CUSTOM_DATA)
        {          
            // Arguments are read in the order duration, prepareTime, damageInterval and must be
            // boxed floats, or the unboxing casts throw.
            duration = (float)args[0];
            prepareTime = (float)args[1];
            damageInterval = (float)args[2];
            preparing = true;
            prepareEffect.SetActive(true);
            activeEffect.SetActive(false);
        }

        return null;
    }
}
