/*
 * Drives a gyrocopter enemy through two registered actions. The move action first spawns an alert
 * and parks the agent far away until the alert's timer ends. It then flies the agent in a straight
 * line from the right locator toward the left one, at the alert's height. After 2 units of flight
 * it adds the attack action, which places effects along the floor at that height and may hit the
 * player once. At 13.3 units both actions are removed and the object is deactivated and reported
 * as killed.
 */
using UnityEngine;

public class Gyrocopter : Agent
{
  public GameObject effectTemplate;
  private WeaponCard currentWeapon;
  private CircularDriver circularDriver;
  private GyroMove moving;
  private GyroFire fire;

  protected override void Init()
  {
    // driver is assigned after base.Init, so it ends up holding this circular driver whatever
    // base.Init leaves there.
    circularDriver = new CircularDriver();
    base.Init();
    driver = circularDriver;
  }

  public override void InitState()
  {
    base.InitState();
    if (sheet.weapon != null)
    {
      WeaponSheet weaponSheet = Sheets.GetWeaponSheetByName(sheet.weapon.name);
      // Levels are 1-based, and an out-of-range level is clamped to the last one; for example,
      // level 5 with 3 levels becomes 3 and reads levels[2].
      if (sheet.weapon.level - 1 >= weaponSheet.levels.Count)
      {
        Debug.LogWarning("level '" + sheet.weapon.level + "' does not exits for weapon '" + sheet.weapon.name + "'. Using max level.");
        sheet.weapon.level = weaponSheet.levels.Count;
      }
      currentWeapon = weaponSheet.levels[sheet.weapon.level - 1].Clone();
    }
    circularDriver.SetAgent(this);
    // Actions are created once; a later InitState re-registers the existing objects without
    // passing callbacks.
    if (moving == null)
    {
      moving = new GyroMove();
      RegisterAction(moving, new Act(MovingStart), new Act(Moving));
    }
    else
      RegisterAction(moving);
    if (fire == null)
    {
      fire = new GyroFire();
      RegisterAction(fire, new Act(FireStart), new Act(Fire));
    }
    else
      RegisterAction(fire);
    Vector3 localScale = mytransform.localScale;
    localScale.x = -localScale.x;
    mytransform.localScale = localScale;
    Setup();
  }

  private void Setup()
  {
    // Only the move action starts here; Moving adds the attack later.
    AddAction(actions[AgentAction.Kind.Move]);
    EventManager.manager.EnemySpawnDetected();
  }

  private void Update()
  {
    DoActions();
  }

  private void FireStart(AgentAction action)
  {
    GyroFire gyroFire = (GyroFire) action;
    gyroFire.framecounter = 0;
    gyroFire.wpIndex = 0;
    gyroFire.fired = false;
    PlayAnimation("shoot");
    // With no floor at this height no effects are spawned, but the action still activates.
    gyroFire.targetFloor = Tower.sharedTower.GetFloorAtHeight(mytransform.position.y);
    if (gyroFire.targetFloor != null)
    {
      Instantiate(effectTemplate, gyroFire.targetFloor.waypoints[gyroFire.wpIndex].transform.position, Quaternion.identity);
      gyroFire.wpIndex += 2;
      AudioController.Play("Gyrocopter_fire");
    }
    gyroFire.Activate();
  }

  private void Fire(AgentAction action)
  {
    GyroFire gyroFire = (GyroFire) action;
    ++gyroFire.framecounter;
    // Every third frame one effect goes on every second waypoint while wpIndex < Count - 1; for
    // example, 6 waypoints give indices 0, 2 and 4.
    if (gyroFire.framecounter == 3)
    {
      gyroFire.framecounter = 0;
      if (gyroFire.targetFloor != null && gyroFire.wpIndex < gyroFire.targetFloor.waypoints.Count - 1)
      {
        Instantiate(effectTemplate, gyroFire.targetFloor.waypoints[gyroFire.wpIndex].transform.position, Quaternion.identity);
        gyroFire.wpIndex += 2;
      }
      // The weapon gets one chance per activation: fired is set even when the player is 2 or more
      // units away vertically.
      if (!gyroFire.fired)
      {
        if (Mathf.Abs(Game.manager.thePlayer.mytransform.position.y - mytransform.position.y) < 2f)
          currentWeapon.FireAt(Game.manager.thePlayer, this, null, null);
        gyroFire.fired = true;
      }
    }
  }

  private void MovingStart(AgentAction action)
  {
    GyroMove gyroMove = (GyroMove) action;
    // Until Activate is called below, each call either creates the alert or returns while the
    // alert is still running.
    if (gyroMove.alert == null)
    {
      GyrocopterAlert alert = (Instantiate(WaveManager.manager.gyrocopterAlert.gameObject) as GameObject).GetComponent<GyrocopterAlert>();
      alert.Receive(Message.START, null, traits.staytime);
      gyroMove.alert = alert;
      mytransform.position = new Vector3(1000f, 1000f, 1000f);
      gyroMove.targetHeight = Game.manager.thePlayer.mytransform.position.y;
    }
    else
    {
      if (!gyroMove.alert.finished)
        return;
      AudioController.Play("Gyrocopter_fly");
      // Copying the alert's position captures its pinned height (player y + 1) as targetY before
      // the agent moves to the origin locator.
      mytransform.position = gyroMove.alert.gameObject.transform.position;
      gyroMove.destination = CameraCtrl.sharedControl.gyroLocatorLeft;
      gyroMove.origin = CameraCtrl.sharedControl.gyroLocatorRight;
      gyroMove.targetY = mytransform.position.y;
      Vector3 position = gyroMove.origin.position;
      position.y = gyroMove.targetY;
      mytransform.position = position;
      gyroMove.distanceCovered = 0.0f;
      Destroy(gyroMove.alert.gameObject);
      gyroMove.alert = null;
      gyroMove.Activate();
    }
  }

  private void Moving(AgentAction action)
  {
    GyroMove gyroMove = (GyroMove) action;
    // Position is origin plus the normalized direction times distance, with y held at targetY; for
    // example, at speed 4 the 2-unit mark is reached after 0.5 s.
    gyroMove.distanceCovered += traits.speed * HQ.deltaTime;
    Vector3 destination = gyroMove.destination.position;
    destination.y = gyroMove.targetY;
    Vector3 origin = gyroMove.origin.position;
    origin.y = gyroMove.targetY;
    Vector3 direction = destination - origin;
    direction.Normalize();
    mytransform.position = direction * gyroMove.distanceCovered + origin;
    if (gyroMove.distanceCovered >= 2f && !actions[AgentAction.Kind.Attack].isActive)
    {
      AddAction(actions[AgentAction.Kind.Attack]);
    }
    else
    {
      // This branch also runs once attack is active; the flight ends at 13.3 units, which at speed
      // 4 takes about 3.3 s.
      if (gyroMove.distanceCovered < 13.3f)
        return;
      RemoveAction(actions[AgentAction.Kind.Attack]);
      RemoveAction(actions[AgentAction.Kind.Move]);
      this.gameObject.SetActive(false);
      AudioController.Stop("Gyrocopter_fly");
      EventManager.manager.enemyKilled(this, mytransform.position);
    }
  }
}
