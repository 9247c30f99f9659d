/*
 * Holds one grappling run's data as an AgentAction of kind Grappling: the current phase, hook
 * speed, the hook and rope transforms, and the heights the hook aims for and anchors at.
 */
using UnityEngine;
using System;
using TabTale;

//------------------------------------------------------
// Class: GrapplingAction
//------------------------------------------------------
[System.Serializable]
public class GrapplingAction : AgentAction
{
    public enum State
    {
        AIMING,
        SHOOTING,
        RELEASIING,
        CLIMBING,
        LANDING
    }
    
    public State state;
    public float hookSpeed;
    public Transform hookTransform;
    public Transform ropeTransform;
    /// <summary>
    /// Starts at positive infinity, so a height check against it cannot pass until a real target is
    /// set.
    /// </summary>
    public float hookTargetY = float.PositiveInfinity;
    public float hookTargetDistance;

    public float hookAnchoredAt;

    public GrapplingAction()
    {
        this.kind = Kind.Grappling;
    }
}
