// keeps a still agent facing the camera
public class BillboardDriver : Driver
{
	public override void LookAtCamera(bool fixOrientation)
	{
		mytransform.LookAtCamera();
	}
}
