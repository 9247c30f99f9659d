// Stand-in for the Unity engine: the base of engine objects; destroyed ones compare equal to null.
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>
		/// Two distinct destroyed objects are unequal here, unlike Unity.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		// The object itself, or the object a component is on.
		internal static GameObject Owner(Object o) { return o as GameObject ?? (o as Component)?.go; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		/// <summary>
		/// Keeps the whole root hierarchy; Unity keeps only root objects and warns for any other.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = Owner(obj);
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
	}
}
