// Stand-in for the Unity engine: a transformation matrix, kept as the images of the three axes and of the origin (the affine transforms of a Transform).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		Vector3 x, y, z, t;

		internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return new Matrix4x4 { x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z), t = pos };
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			return new Matrix4x4 { x = a.Turn(b.x), y = a.Turn(b.y), z = a.Turn(b.z), t = a.MultiplyPoint3x4(b.t) };
		}

		Vector3 Turn(Vector3 v) { return x * v.x + y * v.y + z * v.z; }

		public Vector3 MultiplyPoint3x4(Vector3 p) { return Turn(p) + t; }

		public Vector3 MultiplyVector(Vector3 v) { return Turn(v); }
	}
}
