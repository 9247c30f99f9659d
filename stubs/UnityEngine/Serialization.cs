// Stand-in for the Unity engine: which fields a scene or prefab saves, their copy for Instantiate, and blank placeholders for references left unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Fields
	{
		// The fields of a script's own classes, down to the engine's base classes.
		internal static IEnumerable<FieldInfo> Of(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		internal static bool Stub(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Unity saves the public fields of savable types; a stand-in's fields all hold its state.
		internal static bool Saved(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
				return false;
			return Stub(f.DeclaringType) || f.IsPublic && Savable(f.FieldType);
		}

		internal static bool Savable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			Type e = Element(t);
			return e != null ? Element(e) == null && Savable(e) : Plain(t);
		}

		internal static Type Element(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		// A [Serializable] class of the game or of a stand-in: Unity keeps one inside its owner.
		internal static bool Plain(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System")) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal static void Copy(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Of(from.GetType()))
				if (Saved(f))
					f.SetValue(to, Value(f.GetValue(from), map, depth));
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			Object o = v as Object;
			Object m;
			if (!ReferenceEquals(o, null))
				return map.TryGetValue(o, out m) ? m : o;
			if (v == null || v is string || v.GetType().IsValueType || depth > 7)
				return v;
			Type t = v.GetType(), e = Element(t);
			if (t.IsArray && e != null)
			{
				Array a = (Array)v, n = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
					n.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (e != null)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v)
					n.Add(Value(x, map, depth + 1));
				return n;
			}
			if (!Plain(t))
				return v;
			object copy = Activator.CreateInstance(t, true);
			Copy(v, copy, map, depth + 1);
			return copy;
		}
	}

	static class Placeholders
	{
		const int Depth = 2;
		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

		internal static void Fill(List<GameObject> made)
		{
			foreach (GameObject go in made)
				foreach (Component c in go.components.ToArray())
					if (!(c is Transform))
						Fill(c, go, 0, new List<Type> { c.GetType() });
		}

		// Null public fields the game's scripts declare: "" for strings, empty arrays and lists, blank objects for references.
		static void Fill(object target, GameObject host, int depth, List<Type> path)
		{
			foreach (FieldInfo f in Fields.Of(target.GetType()))
			{
				if (!f.IsPublic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || Fields.Stub(f.DeclaringType) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(target) != null)
					continue;
				Type t = f.FieldType, e = Fields.Element(t);
				object v = null;
				if (t == typeof(string))
					v = "";
				else if (e != null && Fields.Savable(t))
					v = t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t);
				else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
					v = Blank(f.Name, t, host, depth, path);
				else if (Fields.Plain(t) && depth < Depth)
				{
					v = Activator.CreateInstance(t, true);
					Fill(v, host, depth + 1, path);
				}
				if (v != null)
					f.SetValue(target, v);
			}
		}

		// A child object named after the field, carrying the component the field asks for; its own fields are filled unless its type is already on the way here.
		static object Blank(string name, Type t, GameObject host, int depth, List<Type> path)
		{
			Type type = t == typeof(GameObject) ? t : Concrete(t);
			if (depth >= Depth || type == null)
				return null;
			GameObject go = new GameObject(name);
			go.transform.parent = host.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			Component c = type == typeof(GameObject) ? null : type == typeof(Transform) ? go.transform : go.AddComponent(type);
			List<Type> next = new List<Type>(path) { type };
			foreach (Component k in go.components.ToArray())
				if (!(k is Transform) && !path.Contains(type))
					Fill(k, go, depth + 1, next);
			return c == null ? (object)go : c;
		}

		// For an abstract type, its closest concrete subclass.
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract)
				return t;
			Type best;
			if (concrete.TryGetValue(t, out best))
				return best;
			int bestDepth = int.MaxValue;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException ex) { types = ex.Types; }
				foreach (Type x in types)
				{
					if (x == null || x.IsAbstract || x.ContainsGenericParameters || !t.IsAssignableFrom(x))
						continue;
					int d = 0;
					for (Type b = x; b != t; b = b.BaseType)
						d++;
					if (d < bestDepth || d == bestDepth && string.CompareOrdinal(x.FullName, best.FullName) < 0)
					{
						best = x;
						bestDepth = d;
					}
				}
			}
			return concrete[t] = best;
		}
	}
}
