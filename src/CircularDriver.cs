using UnityEngine;

// faces the camera an agent that moves by itself around the tower, turned to its side of the tower
public class CircularDriver : Driver
{
	public Agent myAgent;

	public void SetAgent(Agent agent)
	{
		myAgent = agent;
		mytransform = agent.mytransform;
	}

	public override void LookAtCamera(bool fixOrientation)
	{
		mytransform.LookAtCamera();
		if (!fixOrientation)
			return;

		Orientation facing = myAgent.defaultOrientation;
		if (Vector3.Dot(CameraCtrl.sharedControl.orienter.forward, mytransform.position) <= 0)
			facing = facing == Orientation.LEFT ? Orientation.RIGHT : Orientation.LEFT;
		if (facing != state.orientation)
		{
			state.orientation = facing;
			Vector3 scale = mytransform.localScale;
			scale.x = -scale.x;
			mytransform.localScale = scale;
		}
	}
}
