/*
 * Shows a timed alert attached to the right alert locator and holds its world y at the player's y
 * plus 1. It does this until the timer set by a START message runs out, then raises finished.
 */
using UnityEngine;

public class GyrocopterAlert : Atom
{
  private Timer alertTime = new Timer();
  public bool finished;
  private Transform mytransform;
  public float targetY;

  private void Awake()
  {
    mytransform = transform;
  }

  private void Start()
  {
    finished = false;
    Vector3 position = CameraCtrl.sharedControl.gyroLocatorRightAlert.position;
    position.y = Game.manager.thePlayer.mytransform.position.y + 1f;
    mytransform.parent = CameraCtrl.sharedControl.gyroLocatorRightAlert;
    mytransform.rotation = CameraCtrl.sharedControl.gyroLocatorRightAlert.rotation;
    mytransform.localPosition = Vector3.zero;
    targetY = position.y;
  }

  private void Update()
  {
    if (finished)
      return;
    Vector3 position = mytransform.position;
    position.y = targetY;
    mytransform.position = position;
    alertTime.Update();
    if (!alertTime.finished)
      return;
    finished = true;
  }

  public override object Receive(Message message, Atom sender, params object[] args)
  {
    if (message == Message.START)
    {
      // args[0] is unboxed as float, so any other numeric type throws; Gyrocopter sends this
      // message right after instantiating the alert, before Start runs.
      alertTime.SetTime((float) args[0]);
      finished = false;
    }
    return null;
  }
}
