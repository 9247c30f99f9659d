// Stand-in for the Unity engine: position, rotation and scale of a GameObject, its parent and its children.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return p; }
			set
			{
				if (ReferenceEquals(p, value))
					return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (p is not null)
					p.children.Remove(this);
				else
					Engine.roots.Remove(go);
				p = value;
				if (p is not null)
					p.children.Add(this);
				else if (!go.template && !go.destroyed)
					Engine.roots.Add(go);
				position = pos;
				rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				Engine.Sync(go);
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal Transform root { get { return p is null ? this : p.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
		/// Unity throws a UnityException reporting that the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// A child by name, or a descendant by a path "a/b".
		public Transform Find(string path)
		{
			Transform at = this;
			foreach (string part in path.Split('/'))
			{
				at = at.children.Find(c => c.name == part);
				if (at == null)
					return null;
			}
			return at;
		}

		public Transform FindChild(string path) { return Find(path); }

		internal Vector3 lossyScale
		{
			get { return p is null ? localScale : Vector3.Scale(p.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return p is null ? localPosition : p.TransformPoint(localPosition); }
			set { localPosition = p is null ? value : p.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return p is null ? localRotation : p.rotation * localRotation; }
			set { localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		/// <summary>
		/// The forward direction here can only be read, unlike Unity's Transform.forward, which can
		/// also be set to turn the object to face a direction.
		/// </summary>
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return p is null ? m : p.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, point);
			return p is null ? v : p.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((p is null ? point : p.InverseTransformPoint(point)) - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 forward = worldPosition - position;
			if (forward.sqrMagnitude > 0)
				rotation = Quaternion.LookRotation(forward, worldUp);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
