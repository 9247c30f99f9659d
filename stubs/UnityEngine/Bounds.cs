// Stand-in for the Unity engine: an axis-aligned box.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		/// <summary>
		/// Only a getter here; Unity's Bounds.size can also be set.
		/// </summary>
		public Vector3 size { get { return extents * 2; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents = (max - min) * 0.5f;
			center = min + extents;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 a = min, b = max;
			SetMinMax(new Vector3(Math.Min(a.x, point.x), Math.Min(a.y, point.y), Math.Min(a.z, point.z)), new Vector3(Math.Max(b.x, point.x), Math.Max(b.y, point.y), Math.Max(b.z, point.z)));
		}

		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, c = o.min, d = o.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		// The distance along the ray to the box, if the ray meets it.
		internal bool IntersectRay(Ray ray, out float distance)
		{
			double near = 0, far = double.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-9)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				double t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
					return false;
			}
			distance = (float)near;
			return true;
		}
	}
}
