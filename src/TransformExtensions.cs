using UnityEngine;

public static class TransformExtensions
{
	// turns a flat thing to face the camera (Camera.main when none is given)
	public static void LookAtCamera(this Transform transform, Camera camera = null)
	{
		if (camera == null)
			camera = Camera.main;
		transform.LookAt(transform.position + camera.transform.rotation * Vector3.back, camera.transform.rotation * Vector3.up);
	}
}
