// Stand-in for the Unity engine: colliders as boxes; rays meet their bounds.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		internal float distance;
	}

	public class Collision
	{
		internal Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// The world box around the transformed corners.
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}
	}

	public static class Physics
	{
		// The project's layer collision settings: pairs of layers whose colliders never meet.
		internal static readonly bool[,] ignored = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		// The nearest enabled collider on an active object that the ray meets within distance (all objects are on the default layer).
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (Component c in Engine.live.ToArray())
			{
				Collider col = c as Collider;
				float d;
				if (col != null && !col.destroyed && col.enabled && col.gameObject.activeInHierarchy
					&& col.bounds.IntersectRay(ray, out d) && d <= distance && d < hit.distance)
					hit = new RaycastHit { collider = col, distance = d };
			}
			return hit.collider != null;
		}
	}
}
