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
    circularDriver = new CircularDriver();
    base.Init();
    driver = circularDriver;
  }

  public override void InitState()
  {
    base.InitState();
    if (sheet.weapon != null)
    {
      WeaponSheet weaponSheetByName = Sheets.GetWeaponSheetByName(sheet.weapon.name);
      if (sheet.weapon.level - 1 >= weaponSheetByName.levels.Count)
      {
        Debug.LogWarning((object)("level '" + (object)sheet.weapon.level + "' does not exits for weapon '" + sheet.weapon.name + "'. Using max level."));
        sheet.weapon.level = weaponSheetByName.levels.Count;
      }
      currentWeapon = weaponSheetByName.levels[sheet.weapon.level - 1].Clone();
    }
    circularDriver.SetAgent((Agent) this);
    if (moving == null)
    {
      moving = new GyroMove();
      RegisterAction((AgentAction) moving, new Act(MovingStart), new Act(Moving));
    }
    else
      RegisterAction((AgentAction) moving);
    if (fire == null)
    {
      fire = new GyroFire();
      RegisterAction((AgentAction) fire, new Act(FireStart), new Act(Fire));
    }
    else
      RegisterAction((AgentAction) fire);
    Vector3 localScale = mytransform.localScale;
    localScale.x = -localScale.x;
    mytransform.localScale = localScale;
    Setup();
  }

  private void Setup()
  {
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
    gyroFire.targetFloor = Tower.sharedTower.GetFloorAtHeight(mytransform.position.y);
    if ((UnityEngine.Object) gyroFire.targetFloor != (UnityEngine.Object) null)
    {
      Instantiate((UnityEngine.Object) effectTemplate, gyroFire.targetFloor.waypoints[gyroFire.wpIndex].transform.position, Quaternion.identity);
      gyroFire.wpIndex += 2;
      AudioController.Play("Gyrocopter_fire");
    }
    gyroFire.Activate();
  }

  private void Fire(AgentAction action)
  {
    GyroFire gyroFire = (GyroFire) action;
    ++gyroFire.framecounter;
    if (gyroFire.framecounter == 3)
    {
      gyroFire.framecounter = 0;
      if ((UnityEngine.Object) gyroFire.targetFloor != (UnityEngine.Object) null && gyroFire.wpIndex < gyroFire.targetFloor.waypoints.Count - 1)
      {
        Instantiate((UnityEngine.Object) effectTemplate, gyroFire.targetFloor.waypoints[gyroFire.wpIndex].transform.position, Quaternion.identity);
        gyroFire.wpIndex += 2;
      }
      if (!gyroFire.fired)
      {
        if ((double) Mathf.Abs(Game.manager.thePlayer.mytransform.position.y - mytransform.position.y) < 2.0)
          currentWeapon.FireAt(Game.manager.thePlayer, this, (Damage) null, (Locator) null);
        gyroFire.fired = true;
      }
    }
  }

  private void MovingStart(AgentAction action)
  {
    GyroMove gyroMove = (GyroMove) action;
    if ((UnityEngine.Object) gyroMove.alert == (UnityEngine.Object) null)
    {
      GyrocopterAlert component = (UnityEngine.Object.Instantiate((UnityEngine.Object) ((Component) WaveManager.manager.gyrocopterAlert).gameObject) as GameObject).GetComponent<GyrocopterAlert>();
      component.Receive(Message.START, (Atom) null, (object) traits.staytime);
      gyroMove.alert = component;
      mytransform.position = new Vector3(1000f, 1000f, 1000f);
      gyroMove.targetHeight = Game.manager.thePlayer.mytransform.position.y;
    }
    else
    {
      if (!gyroMove.alert.finished)
        return;
      AudioController.Play("Gyrocopter_fly");
      mytransform.position = ((Component) gyroMove.alert).gameObject.transform.position;
      gyroMove.destination = CameraCtrl.sharedControl.gyroLocatorLeft;
      gyroMove.origin = CameraCtrl.sharedControl.gyroLocatorRight;
      gyroMove.targetY = mytransform.position.y;
      Vector3 position = gyroMove.origin.position;
      position.y = gyroMove.targetY;
      mytransform.position = position;
      gyroMove.distanceCovered = 0.0f;
      Destroy((UnityEngine.Object) ((Component) gyroMove.alert).gameObject);
      gyroMove.alert = (GyrocopterAlert) null;
      gyroMove.Activate();
    }
  }

  private void Moving(AgentAction action)
  {
    GyroMove gyroMove = (GyroMove) action;
    gyroMove.distanceCovered += traits.speed * HQ.deltaTime;
    Vector3 lhs = gyroMove.destination.position;
    lhs.y = gyroMove.targetY;
    Vector3 vector3 = gyroMove.origin.position;
    vector3.y = gyroMove.targetY;
    Vector3 vector = lhs - vector3;
    vector.Normalize();
    Vector3 position = vector * gyroMove.distanceCovered + vector3;
    mytransform.position = position;
    if ((double) gyroMove.distanceCovered >= 2.0 && !actions[AgentAction.Kind.Attack].isActive)
    {
      AddAction(actions[AgentAction.Kind.Attack]);
    }
    else
    {
      if ((double) gyroMove.distanceCovered < 13.3)
        return;
      RemoveAction(actions[AgentAction.Kind.Attack]);
      RemoveAction(actions[AgentAction.Kind.Move]);
      this.gameObject.SetActive(false);
      AudioController.Stop("Gyrocopter_fly");
      EventManager.manager.enemyKilled(this, mytransform.position);
    }
  }
}
