// Stand-in for the Unity engine: the host's side of it (scene and prefab tables, the frame loop, input, focus, quit, reset) and its inner workings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// Scene name -> builder that creates the scene's root objects and their components.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		// Resources path -> builder that returns the root of a prefab; it stays a template (never awake) and is copied by Instantiate.
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		// Where Debug writes (null: nowhere), and every error and exception logged since Reset.
		public static TextWriter Log = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		// The Resources folder; found from the current directory or above the program when not set.
		public static string ResourcesFolder;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> live = new List<Component>();
		internal static int building, buildingTemplate;
		internal static readonly List<GameObject> created = new List<GameObject>();
		internal static bool endOfFrame;
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Drops every object and all engine state; Debug output goes back to the console. Scene and prefab tables stay.
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in Objects())
			{
				go.destroyed = true;
				go.transform.destroyed = true;
			}
			foreach (Component c in live)
				c.destroyed = true;
			roots.Clear(); live.Clear(); created.Clear(); startQueue.Clear(); destroyQueue.Clear(); routines.Clear(); loads.Clear(); contacts.Clear(); assets.Clear(); Errors.Clear();
			building = buildingTemplate = 0;
			Log = Console.Out;
			Time.Reset();
			Input.Reset();
			Random.random = new System.Random(0);
			PlayerPrefs.prefs = null;
			Application.loadedLevelName = "";
			Application.persistentDataPath = Path.GetFullPath(persistentDataPath ?? "save");
		}

		// Loads a scene at once (the first scene, or a test's).
		public static void LoadScene(string name) { LoadNow(name); }

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			// Trigger and collision messages go out here, before Start and FixedUpdate. Unity
			// sends them after the physics step that follows FixedUpdate.
			Contacts();
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] starting = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour mb in starting)
				{
					mb.startQueued = mb.live && !mb.started && !mb.destroyed;
					if (mb.startQueued)
					{
						mb.started = true;
						Call(mb, "Start");
					}
				}
			}
			// FixedUpdate runs exactly once a frame here. Unity runs it zero or more times a
			// frame, by its fixed time step.
			Each("FixedUpdate");
			Each("Update");
			RunRoutines(false);
			foreach (Component c in live.ToArray())
				if (c is Animation && ((Animation)c).live)
					((Animation)c).Advance(Time.deltaTime);
			Each("LateUpdate");
			endOfFrame = true;
			RunRoutines(true);
			endOfFrame = false;
			DestroyQueued();
			while (loads.Count > 0)
			{
				AsyncOperation op = loads[0];
				if (op.progress < 0.9f)
				{
					// Progress rises by 0.3 a frame, capped at 0.9, and the scene is swapped in
					// the frame after it reaches 0.9. A LoadLevelAsync operation reads 0.3, 0.6
					// and 0.9 and is done on its fourth frame, while LoadLevel's starts at 0.9 and
					// loads on the next frame. Later loads wait behind the first. In Unity the
					// timing follows the real loading work.
					op.progress = Math.Min(0.9f, op.progress + 0.3f);
					break;
				}
				loads.RemoveAt(0);
				LoadNow(op.scene);
				op.progress = 1;
				op.isDone = true;
			}
			live.RemoveAll(c => c.destroyed);
		}

		// A touch and mouse press at screen point (x, y) during the next frame.
		public static void Touch(float x, float y) { Input.Press(new Vector3(x, y, 0)); }

		// A key press during the next frame (released the frame after).
		public static void Key(KeyCode key) { Input.Press(key); }

		// Every object of the scene and of DontDestroyOnLoad, parents before children.
		public static IEnumerable<GameObject> Objects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray())
				Gather(root, list);
			return list;
		}

		public static string PathOf(GameObject go)
		{
			Transform p = go.transform.parent;
			return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
		}

		static void Gather(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				Gather(child.gameObject, list);
		}

		internal static void Load(string scene, AsyncOperation op)
		{
			op.scene = scene;
			loads.Add(op);
		}

		static void LoadNow(string name)
		{
			Action builder;
			if (!Scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in roots.ToArray())
				if (!root.keep)
					DestroyNow(root);
			Application.loadedLevelName = name;
			Build(builder, false);
		}

		// Runs a builder with Awake/OnEnable held back, fills the placeholders of what it made, then wakes it.
		internal static void Build(Action builder, bool template)
		{
			int start = created.Count;
			building++;
			if (template)
				buildingTemplate++;
			List<GameObject> made;
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				made = created.GetRange(start, created.Count - start);
				Placeholders.Fill(made);
				if (template)
					buildingTemplate--;
				EndBuild();
			}
			foreach (GameObject go in made)
				Sync(go);
		}

		internal static void EndBuild()
		{
			if (--building == 0)
				created.Clear();
		}

		internal static GameObject Template(string path)
		{
			Func<GameObject> builder;
			GameObject root = null;
			if (Prefabs.TryGetValue(path, out builder))
				Build(() => root = builder(), true);
			return root;
		}

		// Brings each component of the tree in line with its object's state: Awake, OnEnable, OnDisable, Start queued.
		internal static void Sync(GameObject go)
		{
			if (building > 0 || go.template || go.destroyed)
				return;
			List<Component> list = new List<Component>();
			Components(go, list);
			foreach (Component c in list)
				Sync(c);
		}

		internal static void Sync(Component c)
		{
			if (building > 0 || c.destroyed || c.go.template)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			bool active = c.go.activeInHierarchy;
			if (mb != null && active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				active = c.go.activeInHierarchy;
			}
			if (mb != null && !active)
				mb.epoch++;
			Behaviour b = c as Behaviour;
			if (b == null)
				return;
			bool on = active && b.on && !c.destroyed;
			if (on == b.live)
				return;
			b.live = on;
			if (mb == null)
				return;
			Call(mb, on ? "OnEnable" : "OnDisable");
			if (on && !mb.startQueued && !mb.started)
			{
				mb.startQueued = true;
				startQueue.Add(mb);
			}
		}

		static void Components(GameObject go, List<Component> list)
		{
			list.AddRange(go.components);
			foreach (Transform child in go.transform.children.ToArray())
				Components(child.gameObject, list);
		}

		static void Each(string message, params object[] args)
		{
			foreach (Component c in live.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.live && mb.started && !mb.destroyed)
					Call(mb, message, args);
			}
		}

		// The application loses or gets back the focus (a dialog of the phone's over it).
		internal static void Focus(bool focus) { Each("OnApplicationFocus", focus); }

		// The application quits: every object is destroyed, the newest first; OnDisable and OnDestroy run.
		public static void Quit()
		{
			// No OnApplicationQuit message is sent here, unlike Unity, which sends it before
			// quitting.
			GameObject[] all = roots.ToArray();
			Array.Reverse(all);
			foreach (GameObject root in all)
				DestroyNow(root);
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
				return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(All))
					if (candidate.Name == name && candidate.GetParameters().Length == args)
						m = candidate;
			return methods[key] = m;
		}

		internal static bool Handles(MonoBehaviour mb, string name, int args) { return Method(mb.GetType(), name, args) != null; }

		// Calls a message if the script has it; an exception is logged and the game goes on.
		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Method(mb.GetType(), name, args.Length);
			if (m == null)
				return;
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null)
					StartRoutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Send(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					Call((MonoBehaviour)c, name, arg);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, epoch = owner.epoch };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			routines.Add(co);
			co.Step();
			return co;
		}

		static void RunRoutines(bool endPhase)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || co.owner.epoch != co.epoch)
					co.done = true;
				else if (co.Ready(endPhase))
					co.Step();
			}
			routines.RemoveAll(co => co.done);
		}

		/// <summary>
		/// Destroying a Transform is silently ignored here, unlike Unity, which logs an error
		/// telling the caller to destroy the game object instead.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			GameObject go = Object.Owner(obj);
			if (go != null && go.template)
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			else if (obj != null && !(obj is Transform) && !destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			List<Component> list = new List<Component>();
			if (go is not null)
				Components(go, list);
			else if (obj is Component)
				list.Add((Component)obj);
			foreach (Component c in list)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.live)
				{
					b.live = false;
					if (c is MonoBehaviour)
						Call((MonoBehaviour)c, "OnDisable");
				}
			}
			foreach (Component c in list)
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
					Call((MonoBehaviour)c, "OnDestroy");
			foreach (Component c in list)
			{
				c.destroyed = true;
				c.go.destroyed |= go is not null;
			}
			obj.destroyed = true;
			if (go is not null)
			{
				Transform p = go.transform.parent;
				if (p is not null)
					p.children.Remove(go.transform);
				roots.Remove(go);
			}
			else if (obj is Component)
				((Component)obj).go.components.Remove((Component)obj);
		}

		// Instantiate: a copy of the object's whole tree, its components' serialized fields copied and references inside the tree pointed at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = Object.Owner(original);
			if (source == null)
				return original.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						Fields.Copy(pair.Key, pair.Value, map);
			}
			finally
			{
				EndBuild();
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			Sync(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			if (parent is not null)
			{
				roots.Remove(copy);
				copy.transform.p = parent;
				parent.children.Add(copy.transform);
			}
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			Transform from = source.transform, to = copy.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				copy.components.Add(n);
				if (!copy.template)
					live.Add(n);
				if (c is Behaviour)
					((Behaviour)n).on = ((Behaviour)c).on;
				map[c] = n;
			}
			foreach (Transform child in from.children)
				CopyTree(child.gameObject, to, map);
			return copy;
		}

		// Trigger and collision messages between colliders whose boxes overlap.
		static void Contacts()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (Component c in live)
				if (c is Collider && !c.destroyed && ((Collider)c).enabled && c.go.activeInHierarchy)
					colliders.Add((Collider)c);
			HashSet<Collider> present = new HashSet<Collider>(colliders);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			Bounds[] bounds = colliders.ConvertAll(c => c.bounds).ToArray();
			bool[] listens = colliders.ConvertAll(c => Listens(c.go)).ToArray();
			// Pairs meet here without any Rigidbody, by overlapping bounds alone. Unity sends
			// trigger and collision messages only when at least one side has a Rigidbody.
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((listens[i] || listens[j]) && colliders[i].go != colliders[j].go && !Physics.ignored[colliders[i].go.layer, colliders[j].go.layer] && bounds[i].Intersects(bounds[j]))
						now.Add(new KeyValuePair<Collider, Collider>(colliders[i], colliders[j]));
			foreach (KeyValuePair<Collider, Collider> pair in now)
				Contact(pair.Key, pair.Value, contacts.Contains(pair) ? "Stay" : "Enter");
			foreach (KeyValuePair<Collider, Collider> pair in contacts)
				if (!now.Contains(pair) && present.Contains(pair.Key) && present.Contains(pair.Value))
					Contact(pair.Key, pair.Value, "Exit");
			contacts.Clear();
			contacts.UnionWith(now);
		}

		static bool Listens(GameObject go)
		{
			foreach (Component c in go.components)
				if (c is MonoBehaviour && (Handles((MonoBehaviour)c, "OnTriggerEnter", 1) || Handles((MonoBehaviour)c, "OnTriggerExit", 1) || Handles((MonoBehaviour)c, "OnTriggerStay", 1) || Handles((MonoBehaviour)c, "OnCollisionEnter", 1)))
					return true;
			return false;
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Send(a.go, "OnTrigger" + phase, b);
				Send(b.go, "OnTrigger" + phase, a);
			}
			else if (phase == "Enter")
			{
				// Solid colliders get only OnCollisionEnter here. Unity also sends OnCollisionStay
				// and OnCollisionExit.
				Send(a.go, "OnCollisionEnter", new Collision { collider = b });
				Send(b.go, "OnCollisionEnter", new Collision { collider = a });
			}
		}

		// The Resources folder: the one set, else Resources/ in the current directory or in a folder above the program.
		internal static string Resources()
		{
			if (ResourcesFolder != null)
				return ResourcesFolder;
			if (Directory.Exists("Resources"))
				return Path.GetFullPath("Resources");
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources")))
					return Path.Combine(d.FullName, "Resources");
			return Path.GetFullPath("Resources");
		}
	}
}
