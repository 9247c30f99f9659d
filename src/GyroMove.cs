/*
 * Move action state: the pending alert, flight endpoints, distance covered and held height.
 */
using UnityEngine;

public class GyroMove : AgentAction
{
  public Transform destination;
  public Transform origin;
  public float distanceCovered;
  public float targetHeight;
  public float targetY;
  public GyrocopterAlert alert;

  public GyroMove()
  {
    this.kind = AgentAction.Kind.Move;
  }
}
