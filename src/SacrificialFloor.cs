/*
 * Turns enemy kills on this tower floor into sacrifices. Each counted kill raises a liquid column,
 * and once sacrificesReqired kills are reached the dormant demon prop is hidden and the pooled
 * joinedAlly is released at waypoint 7, heading down. Update animates the liquid toward its target
 * height. Once the released ally is inactive, Update turns kill counting back on and brings the
 * dormant demon back. The kill handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class SacrificialFloor : Floor {
    /// <summary>
    /// Static flag, set when the demon is released and cleared in Start, so it can be read without
    /// a reference to this floor.
    /// </summary>
    public static bool tutorialL17T1DemonReleased = false;
    public Transform liquid;
    public Transform bubbles;

    public Prop dormantDemon;
    private Transform dormantDemonTransform;
    public int sacrificesReqired=4;
    private int enemiesKilled;
    private float targetLevel;
    private float riseSpeed;
    private bool countingKills=true;

    void Start () {
        EventManager.manager.enemyKilled += OnEnemyKilled;
        liquid.localScale = new Vector3(1, 0, 1);
        joinedAlly.gameObject.SetActive(false);
        Game.manager.playerAndAllies.Remove(joinedAlly);
        countingKills=true;
        dormantDemonTransform = dormantDemon.gameObject.transform;
        tutorialL17T1DemonReleased = false;
    }

    private void OnEnemyKilled(Agent enemy, Vector3 position)
    {
        if (enemy.kind.isOfAgentKind(AgentSheet.Kind.ENEMY))
        {
            if (position.y >= mytransform.position.y)
            {
                // Only kills whose height lies between this floor's base and base plus
                // FLOOR_OFFSET count.
                if (position.y <= mytransform.position.y + Tower.FLOOR_OFFSET)
                {
                    if(countingKills)
                    {
                         enemiesKilled++;
                         // With sacrificesReqired 4, the first kill gives targetLevel (1+1)/4 =
                         // 0.5 and riseSpeed 1.0, so an empty column reaches 0.5 in half a second.
                         targetLevel = (float)(enemiesKilled+1)/sacrificesReqired ;
                         riseSpeed=targetLevel/0.5f;
                    }
                    // While counting is off, enemiesKilled stays 0, so this check fails until
                    // Update turns counting back on.
                    if(enemiesKilled>=sacrificesReqired)
                    {
                        countingKills=false;
                        enemiesKilled=0;
                        joinedAlly.gameObject.SetActive(true);
                        joinedAlly.Receive(Message.RESET_FROM_POOL);
                        joinedAlly.mytransform.position = waypoints[7].transform.position;
                        FloorDriver floorDriver = (FloorDriver)joinedAlly.driver;
                        floorDriver.SetHeading(waypoints[7]);
                        floorDriver.SetDirection(EDirection.DOWN);
                       
                        tutorialL17T1DemonReleased=true;

                        liquid.localScale = new Vector3(1, 0, 1);
                        targetLevel =0;
                        joinedAlly.mytransform.parent =null;
                        joinedAlly.Receive(Message.APPEAR);
                        joinedAlly.driver.state.deactivated = false;
                        dormantDemon.gameObject.SetActive(false);

                    }
                }
            }
        }
    }


    void Update()
    {
        liquid.LookAtCamera();
        bubbles.LookAtCamera();
        if (targetLevel > 0)
        {
            float increase = riseSpeed * Game.deltaTime;
            Vector3 liquidScale = liquid.localScale;
            liquidScale.y += increase;

            if(liquidScale.y>targetLevel)
            {
                 liquidScale.y =targetLevel;
                 targetLevel =0;
            }

            liquid.localScale=liquidScale;
        }

        if(!countingKills && !joinedAlly.gameObject.activeSelf)
        {
            countingKills=true;
            dormantDemon.gameObject.SetActive(true);
            dormantDemon.Receive(Message.APPEAR,this);
        }

        if(dormantDemon.gameObject.activeInHierarchy)
        {
            dormantDemonTransform.LookAtCamera();
        }
    }

    public override void ActivateAll() {
    }

    private void OnDestroy()
    {
        EventManager.manager.enemyKilled -= OnEnemyKilled;
    }
}
