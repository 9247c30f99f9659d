// Stand-in for the Unity engine: a part attached to a GameObject, with shortcuts to its object's other parts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Animation animation { get { return go.GetComponent<Animation>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			go.Collect(type, false, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform p = transform; p != null; p = p.parent)
				if (p.gameObject.activeInHierarchy && p.gameObject.GetComponent(typeof(T)) != null)
					return p.gameObject.GetComponent<T>();
			return default(T);
		}
	}
}
