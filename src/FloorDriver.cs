/*
 * Moves an agent along the tower's chains of waypoints and keeps floor occupancy in step: whenever
 * the target waypoint passes to another floor, the agent is checked out of the old floor and
 * checked in to the new one. All of this lives in the inherited state object: current floor,
 * target waypoint, direction, blocked directions, orientation and the deactivated flag. Each
 * frame, LinearMotion or Homing steps toward the target and then advances through NextWayPoint or
 * PrevWayPoint according to the direction, while CircularMotion spirals around the world origin
 * instead. After Deactivate, the movement and waypoint methods return early.
 */
using UnityEngine;
using System;

[Serializable]
public class FloorDriver : Driver
{
	/// <summary>
	/// A squared distance of 0.16 is a radius of 0.4 units: a target closer than that at the start
	/// of a step counts as reached.
	/// </summary>
	public const float WP_DISTANCE_SQ = 0.16f;
	public Agent myAgent;
	[HideInInspector]
	public float homingOffset = 1.2f;
	
	/// <summary>
	/// The driver starts with no floor; Start then places the agent on the tower when the floor is
	/// still null.
	/// </summary>
	public static FloorDriver CreateFrom(Agent theAgent, Transform theTransform)
	{
		FloorDriver driver = new FloorDriver();
		driver.myAgent = theAgent;
		driver.mytransform = theTransform;
		driver.state.deactivated = false;

		return driver;
	}
	
	public void Start () 
	{
		// Will get null when created from a combo...
		//
		if (state.currentFloor == null)
		{
			// currentFloor is null here, so the tower is asked for the floor that follows none;
			// the agent targets that floor's first waypoint and is checked in.
			state.currentFloor = Tower.sharedTower.GetNextFloorFor(state.currentFloor);
			state.targetWaypoint = state.currentFloor.waypoints[0];
			state.currentFloor.CheckIn(myAgent);
		}
		// A RIGHT start is stored and then passed through SetOrientation(LEFT), which negates the
		// x scale once; a LEFT start leaves the scale as it is.
		state.orientation = myAgent.startingOrientation;
		if (state.orientation == Orientation.RIGHT)
		{
			SetOrientation(Orientation.LEFT);
		}
		
		state.endOfTheRoad = false;
		state.deactivated = false;
	}
	
	public void PositionAtFloor(Floor floor, int waypointIndex = 0)
	{
		// Requires a current floor, because it is checked out without a null test.
		state.currentFloor.CheckOut(myAgent);
		state.currentFloor = floor;
		state.targetWaypoint = floor.waypoints[waypointIndex];
		mytransform.position = state.targetWaypoint.transform.position;
		floor.CheckIn(myAgent);
	}
	
	
	public void SetHeading(Waypoint waypoint)
	{
		if (state.deactivated)
		{
			return;
		}

		if (state.currentFloor != null)
		{
			state.currentFloor.CheckOut(myAgent);
		}
		
		// A null waypoint leaves the agent on no floor; otherwise the agent joins the waypoint's
		// floor.
		state.targetWaypoint = waypoint;
		if (state.targetWaypoint == null)
		{
			state.currentFloor = null;
		}
		else
		{
			state.currentFloor = state.targetWaypoint.myFloor;
			state.currentFloor.CheckIn(myAgent);
		}
	}
	
	
	public void CircularMotion(float speed)
	{
		if (state.deactivated)
		{
			return;
		}
		// Any direction other than UP or DOWN leaves sign at 0, so that frame neither rotates nor
		// moves vertically, and neither end test fires.
		float sign = 0;
		if (state.direction == EDirection.DOWN)
		{
			sign = -1;
		}
		else if (state.direction == EDirection.UP)
		{
			sign = 1;
		}
		
		// With allowedStepsBelowGround of 3 the lowest height is -0.5 * 3 = -1.5; with 0 or less
		// it stays at 0.5, and a clamped agent is moved onto the ground floor's lower walk-limit
		// waypoint.
		float bottomY = 0.5f;
		Vector3? underGroundWp = null;
		if (myAgent.traits.allowedStepsBelowGround > 0)
		{
			bottomY = -bottomY * myAgent.traits.allowedStepsBelowGround;
		}
		else
		{
			underGroundWp = Tower.sharedTower.groundFloor.GetLowerWalkLimitWayPoint().transform.position;
		}
		
		// Going down ends at bottomY and going up ends 0.3 above the roof; endOfTheRoad is set and
		// the agent does not move that frame.
		if ((sign < 0 && mytransform.position.y <= bottomY) || (sign > 0 && mytransform.position.y > Tower.sharedTower.roofPos.y + 0.3f))
		{
			state.endOfTheRoad = true;
			return;
		}
		
		// At speed 2 this turns 30 degrees per second about the world Y axis through the origin
		// and climbs 0.3 units per second.
		mytransform.RotateAround(Vector3.zero, Vector3.up, 15 * sign * speed * Game.deltaTime);
		
		Vector3 pos = mytransform.position;
		pos.y += sign*Game.deltaTime*speed*0.15f;
		if(pos.y < bottomY)
		{
			pos.y = bottomY;
			if(underGroundWp != null)
			{
				// The whole position is replaced, x and z as well, not just the height.
				pos = underGroundWp.Value;
			}
		}
		mytransform.position = pos;
	}
	
	public void LinearMotion (float speed) 
	{
		// Directions are tested as bit flags, so any bit shared with blockedDirections stops
		// motion.
		if (state.deactivated || state.targetWaypoint == null || state.direction == EDirection.NONE || 
			((state.direction & state.blockedDirections) != EDirection.NONE) || mytransform == null)
		{
			return;
		}
		
		Vector3 diff = state.targetWaypoint.transform.position - mytransform.position;
		// The look direction drops the vertical part, so the agent turns only about Y even on a
		// slope.
		mytransform.LookAt(mytransform.position + new Vector3(diff.x,0,diff.z));
		mytransform.position += diff.normalized*Game.deltaTime*speed;
		
		Vector3 diffAfter = state.targetWaypoint.transform.position - mytransform.position;
		
		bool atWaypoint = false;
		// A step that leaves the agent farther away than before has overshot the target, so it
		// snaps onto it: starting 0.1 away, a 0.3 step lands 0.2 beyond it, and since 0.04 > 0.01
		// it snaps.
		if (diffAfter.sqrMagnitude > diff.sqrMagnitude)
		{
			mytransform.position = state.targetWaypoint.transform.position;
			atWaypoint = true;
		}
		else if (diff.sqrMagnitude < WP_DISTANCE_SQ)
		{
			atWaypoint = true;
		}
		if (atWaypoint)
		{
			// UP advances the target, while DOWN and SLIDE_BACK move it back; other directions
			// keep the same target.
			if (state.direction == EDirection.UP)
			{
				NextWayPoint();
			}
			else if (state.direction == EDirection.DOWN || state.direction == EDirection.SLIDE_BACK)
			{
				PrevWayPoint();
			}
		}
	}
	
	public void Homing (float speed) 
	{
		if (state.deactivated || state.targetWaypoint == null || 
			state.direction == EDirection.NONE || ((state.direction&(state.blockedDirections)) != EDirection.NONE))
		{
			return;
		}
		Vector3 target = state.targetWaypoint.transform.position;
		float y = target.y;
		// Only x and z are scaled: a waypoint at (2, 5, 0) with offset 1.2 gives a target of (2.4,
		// 5, 0).
		target *= homingOffset;
		target.y = y;
		
		Vector3 toTarget = target - mytransform.position;
		mytransform.LookAt(mytransform.position + new Vector3(toTarget.x,0,toTarget.z));
		mytransform.position += toTarget.normalized*Game.deltaTime*speed;
		
		Vector3 toTargetAfter = target - mytransform.position;
		
		bool atWaypoint = false;
		if (toTargetAfter.sqrMagnitude > toTarget.sqrMagnitude)
		{
			mytransform.position = target;
			atWaypoint = true;
		}
		else if (toTarget.sqrMagnitude < WP_DISTANCE_SQ)
		{
			atWaypoint = true;
		}
		if (atWaypoint)
		{
			if (state.direction == EDirection.UP)
			{
				NextWayPoint();
			}
			else if (state.direction == EDirection.DOWN || state.direction == EDirection.SLIDE_BACK)
			{
				PrevWayPoint();
			}
		}
	}
	
	// returns true if position is reached
	public bool MoveToPosition(float speed, Vector3 targetPos)
	{
		if (state.deactivated)
		{
			return false;
		}
		
		Vector3 toTarget = targetPos - mytransform.position;
		mytransform.LookAt(mytransform.position + new Vector3(toTarget.x,0,toTarget.z));
		mytransform.position += toTarget.normalized*Game.deltaTime*speed;
		
		Vector3 toTargetAfter = targetPos - mytransform.position;
		// Reaching the target is detected only by overshoot; unlike the waypoint motions, there is
		// no distance threshold.
		if (toTargetAfter.sqrMagnitude > toTarget.sqrMagnitude)
		{
			mytransform.position = targetPos;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void NextWayPoint()
	{
		if (state.deactivated)
		{
			return;
		}
		
		// An agent with no floor joins the floor the tower gives for null, at that floor's start
		// waypoint.
		if (state.currentFloor == null)
		{
			state.currentFloor = Tower.sharedTower.GetNextFloorFor(state.currentFloor);
			state.targetWaypoint = state.currentFloor.GetStartWaypoint();
			state.currentFloor.CheckIn(myAgent);
		}
		else
		{
			if (state.targetWaypoint == null)
			{
				// Picks the floor's first waypoint without touching occupancy, since the floor
				// itself has not changed.
				state.targetWaypoint = state.currentFloor.waypoints[0];
			}
			else if (state.targetWaypoint.next != null)
			{
				state.targetWaypoint = state.targetWaypoint.next;
				if (state.targetWaypoint != null)
				{
					if (state.currentFloor != state.targetWaypoint.myFloor)
					{
						state.currentFloor.CheckOut(myAgent);
						state.targetWaypoint.myFloor.CheckIn(myAgent);
					}
					state.currentFloor = state.targetWaypoint.myFloor;
				}
				else
				{
					state.currentFloor = null;
				}
			}
		}
		// Clearing the direction stops LinearMotion and Homing until a new direction is set.
		if (state.targetWaypoint == null || state.currentFloor == null)
		{
			state.direction = EDirection.NONE;
		}
	}
	
	public void PrevWayPoint()
	{
		if (state.deactivated)
		{
			return;
		}
		if (state.currentFloor == null)
		{
			state.currentFloor = Tower.sharedTower.GetNextFloorFor(state.currentFloor);
			state.currentFloor.CheckIn(myAgent);
			// The target is cleared, so the check below sets the direction to NONE and the agent
			// waits on its new floor.
			state.targetWaypoint = null;
		}
		else
		{
			if (state.targetWaypoint != null)
			{
				state.targetWaypoint = state.targetWaypoint.prev;
				// Waypoints with order below minus allowedStepsBelowGround are refused unless
				// sliding back: with a value of 1, order -1 is accepted and -2 is not.
				if (state.targetWaypoint != null && state.targetWaypoint.order < -myAgent.traits.allowedStepsBelowGround && state.direction != EDirection.SLIDE_BACK)
				{
					state.targetWaypoint = null;
				}
				
				if (state.targetWaypoint != null)
				{
					if (state.currentFloor != state.targetWaypoint.myFloor)
					{
						state.currentFloor.CheckOut(myAgent);
						state.targetWaypoint.myFloor.CheckIn(myAgent);
					}
					state.currentFloor = state.targetWaypoint.myFloor;
				}
				else
				{
					// Stepping off the start of the chain leaves the agent on no floor.
					state.currentFloor.CheckOut(myAgent);
					state.currentFloor = null;
				}
			}
		}
		if (state.targetWaypoint == null)
		{
			state.direction = EDirection.NONE;
		}
	}
	
	/// <summary>
	/// Peeks at the waypoint after the current target without moving; SLIDE_BACK and NONE give
	/// null.
	/// </summary>
	public Waypoint CheckNextWaypoint()
	{
		if (state.deactivated || state.currentFloor == null || state.targetWaypoint == null)
		{
			return null;
		}
		else
		{
			if (state.direction == EDirection.UP)
			{
				return state.targetWaypoint.next;
			}
			else if (state.direction == EDirection.DOWN)
			{
				return state.targetWaypoint.prev;
			}
			else
			{
				return null;
			}
		}
	}
	
	public void SetDirection(EDirection newDirection)
	{
		if (state.direction == newDirection || state.deactivated)
		{
			return;
		}
		
		state.direction = newDirection;
		
		// UP faces LEFT and DOWN faces RIGHT; for non-circular movement the target is also stepped
		// once in the new direction right away.
		if (state.direction == EDirection.UP)
		{
			SetOrientation(Orientation.LEFT);
		}
		else if (state.direction == EDirection.DOWN)
		{
			SetOrientation(Orientation.RIGHT);
		}
		
		if (!state.usesCircular)
		{
			if (state.direction == EDirection.UP)
			{
				NextWayPoint();
			}
			else if (state.direction == EDirection.DOWN)
			{
				PrevWayPoint();
			}
		}
	}

	public override void ContinueInDirection(EDirection newDirection)
	{
		// Sets the direction only, with no orientation change, no waypoint step and no
		// deactivation check.
		state.direction = newDirection;
	}

	public void SetSlideBack()
	{		
		if (state.direction == EDirection.SLIDE_BACK || state.deactivated)
		{
			return;
		}
		
		state.direction = EDirection.SLIDE_BACK;
		
		//this is so the last wp is not skipped
		PrevWayPoint();
	}
	
	public void SetOrientation(Orientation newOrientation)
	{
		if (state.orientation == newOrientation || state.deactivated)
		{
			return;
		}
		
		bool flip = false;
		// A stored orientation that is neither LEFT nor RIGHT is left unchanged and nothing is
		// flipped.
		if (state.orientation == Orientation.LEFT)
		{
			state.orientation = Orientation.RIGHT;
			flip = true;
		}
		else if (state.orientation == Orientation.RIGHT)
		{
			state.orientation = Orientation.LEFT;
			flip = true;
		}
		if (flip)
		{  
			Vector3 scale = mytransform.localScale;
			scale.x = -scale.x;
			mytransform.localScale = scale;
		}
	}
	
	public override void LookAtCamera(bool fixOrientation)
	{
		// Billboards the agent so it faces back along the camera's view and uses the camera's up
		// vector.
		mytransform.LookAt(mytransform.position + Camera.main.transform.rotation * Vector3.back,
		                   Camera.main.transform.rotation * Vector3.up);

		if (fixOrientation)
		{
			// A positive dot product with the camera orienter's forward keeps the default
			// orientation; otherwise the opposite one is used.
			if (Vector3.Dot(CameraCtrl.sharedControl.orienter.forward, myAgent.visualAppearance.position) > 0)
			{
				SetOrientation(myAgent.defaultOrientation);
			}
			else
			{
				SetOrientation(myAgent.defaultOrientation == Orientation.LEFT ? Orientation.RIGHT : Orientation.LEFT);
			}
		}
		
		if (myAgent.inclination.use)
		{
			// Only the z angle is replaced; other directions, such as SLIDE_BACK, keep the current
			// tilt.
			Vector3 localRot = myAgent.visualAppearance.rotation.eulerAngles;
			if (state.direction == EDirection.UP)
			{
				localRot.z = myAgent.inclination.whenGoingUp;
			}
			else if (state.direction == EDirection.DOWN)
			{
				localRot.z = myAgent.inclination.whenGoingDown;
			}
			else if (state.direction == EDirection.NONE)
			{
				localRot.z = myAgent.inclination.whenIdle;
			}
			myAgent.visualAppearance.rotation = Quaternion.Euler(localRot);
		}
	}
	
	public void SetPosition(Vector3 position)
	{
		Waypoint newWP = Tower.sharedTower.GetClosestWaypointTo(position);
		if (newWP == null)
		{
			return;
		}
		
		mytransform.position = position;
		// If the closest waypoint lies below the new position, the next one is targeted instead,
		// so the agent does not head back down to it.
		if (newWP.transform.position.y < mytransform.position.y)
		{
			state.targetWaypoint = newWP.next;
		}
		else
		{
			state.targetWaypoint = newWP;
		}
		// When that next waypoint is null, the target is cleared but floor occupancy is left as it
		// was.
		if (state.targetWaypoint != null)
		{
			if (state.currentFloor != null)
			{
				state.currentFloor.CheckOut(myAgent);
			}
			state.currentFloor = state.targetWaypoint.myFloor;
			state.currentFloor.CheckIn(myAgent);
		}
	}
	
	public override void Deactivate ()
	{
		state.deactivated = true;
		// The direction is reset only when the agent was on a floor.
		if (state.currentFloor != null)
		{
			state.currentFloor.CheckOut(myAgent);
			state.currentFloor = null;
			state.direction = EDirection.NONE;
		}
	}
}
