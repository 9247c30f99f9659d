// Stand-in for the Unity engine: a named object in the hierarchy that holds components and can be switched on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool template, keep;
		bool active = true;
		Transform t;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			template = Engine.buildingTemplate > 0;
			t = new Transform();
			t.go = this;
			components.Add(t);
			if (!template)
				Engine.roots.Add(this);
			if (Engine.building > 0)
				Engine.created.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// A plain field here, so any string is accepted, while Unity's tag setter throws for a tag
		/// the project does not define.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (t.p is null || t.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			Engine.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (!template)
				Engine.live.Add(c);
			Engine.Sync(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		/// <summary>
		/// Internal here, while Unity's GameObject.GetComponentsInChildren is public, so game code
		/// reaches it only through Component.
		/// </summary>
		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(typeof(T), includeInactive, list);
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}

		internal void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					list.Add(c);
			foreach (Transform child in t.children)
				child.gameObject.Collect(type, includeInactive, list);
		}

		// The active object of that name; a name with '/' is a path from a root object.
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject root in Engine.roots.ToArray())
			{
				if (!root.activeInHierarchy)
					continue;
				if (parts.Length > 1 || name.StartsWith("/"))
				{
					if (root.name != parts[0])
						continue;
					Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				else
				{
					GameObject found = root.FindActive(name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		GameObject FindActive(string n)
		{
			if (!active)
				return null;
			if (name == n)
				return this;
			foreach (Transform child in t.children)
			{
				GameObject found = child.gameObject.FindActive(n);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
