using UnityEngine;
using System;

// moves an agent and keeps it facing the camera; the base drives nothing
[Serializable]
public class Driver
{
	[Serializable]
	public class DriverState
	{
		public Floor currentFloor;
		public Waypoint targetWaypoint;
		public bool deactivated;
		public bool endOfTheRoad;
		public bool usesCircular;
		public Orientation orientation;
		public EDirection direction;
		public EDirection blockedDirections;
	}

	public static Driver nil = new Driver();

	public DriverState state = new DriverState();
	[HideInInspector]
	public Transform mytransform;

	int blockFrames;
	bool ignoreBlocking;

	public virtual void LookAtCamera(bool fixOrientation)
	{
	}

	public virtual void ContinueInDirection(EDirection newDirection)
	{
	}

	public virtual void Deactivate()
	{
	}

	// a block lasts some frames, so that the blocker's trigger can renew it
	public void BlockDirection(EDirection blocked, int frames)
	{
		if (ignoreBlocking)
			return;
		state.blockedDirections |= blocked;
		blockFrames = Mathf.Max(blockFrames, frames);
	}

	public void ClearDirectionBlocks()
	{
		if (blockFrames > 0 && --blockFrames == 0)
			state.blockedDirections = EDirection.NONE;
	}

	public void IgnoreBlocking(bool ignore)
	{
		ignoreBlocking = ignore;
		if (ignore)
		{
			blockFrames = 0;
			state.blockedDirections = EDirection.NONE;
		}
	}
}
