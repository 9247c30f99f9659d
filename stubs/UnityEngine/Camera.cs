// Stand-in for the Unity engine: a camera (nothing drawn) that turns screen points into rays.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.live)
					if (c is Camera && ((Camera)c).live && c.go.tag == "MainCamera")
						return (Camera)c;
				return null;
			}
		}

		/// <summary>
		/// Both rays start in the camera's own plane, unlike Unity, where they start on the near
		/// clip plane.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float h = Screen.height / 2f, x = (position.x - Screen.width / 2f) / h, y = (position.y - h) / h;
			Quaternion r = transform.rotation;
			Vector3 right = r * new Vector3(1, 0, 0), up = r * Vector3.up, forward = r * Vector3.forward;
			if (orthographic)
				return new Ray(transform.position + right * (x * orthographicSize) + up * (y * orthographicSize), forward);
			float t = (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Ray(transform.position, forward + right * (x * t) + up * (y * t));
		}
	}
}
