// The host's builder for the scene and prefab tables: objects by "a/b/c" path, with their components.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
	static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

	// Starts a new scene or prefab: paths are looked up among the objects made since.
	public static void Begin() { made.Clear(); }

	// The object at path (made with its parents if it is not there yet), with each of the components added.
	public static GameObject Obj(string path, params Type[] components)
	{
		GameObject go;
		if (!made.TryGetValue(path, out go))
		{
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1));
			if (slash >= 0)
				go.transform.parent = Obj(path.Substring(0, slash)).transform;
			made[path] = go;
		}
		foreach (Type type in components)
			if (go.GetComponent(type) == null)
				go.AddComponent(type);
		return go;
	}

	// The component T on the object at path, added if it is not there.
	public static T Add<T>(string path) where T : Component
	{
		return (T)Obj(path, typeof(T)).GetComponent(typeof(T));
	}

	// The object at path, made inactive.
	public static GameObject Off(string path, params Type[] components)
	{
		GameObject go = Obj(path, components);
		go.SetActive(false);
		return go;
	}
}
