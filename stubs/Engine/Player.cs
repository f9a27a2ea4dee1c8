// Stand-in for the game engine (UnityEngine): the player loop. Not engine API: the small API the
// host uses to register scenes and prefabs, load a scene, step frames, press keys, quit and reset.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps registered objects in one list and calls script methods by name through reflection.
	/// Each frame runs Start, then the fixed steps of FixedUpdate and body simulation, then Update,
	/// LateUpdate, OnGUI and OnPostRender, and then the deferred destroys, additive loads and a
	/// requested quit. Flags on each behaviour keep Awake to one call and pair OnEnable with
	/// OnDisable. Instantiate copies a hierarchy and repoints references inside it to the copies.
	/// </summary>
	public static class Player
	{
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		private static readonly List<Object> s_pendingDestroy = new List<Object>();
		private static readonly List<string> s_pendingLoads = new List<string>();
		private static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static float s_fixedTimer;
		private static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static int buildingAsset;
		internal static int loading;

		/// <summary>The persistent data folder (Application.persistentDataPath).</summary>
		public static string dataPath = ".";
		/// <summary>Set once Application.Quit has run its course.</summary>
		public static bool hasQuit { get; private set; }
		private static bool s_quitRequested;

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_prefabBuilders[path] = build; }

		/// <summary>Clears the world: every object is destroyed, and pending work, time and input go.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.m_parent == null && !go.m_destroyed) DestroyNow(go);
			}
			s_objects.Clear();
			s_prefabs.Clear();
			s_pendingDestroy.Clear();
			s_pendingLoads.Clear();
			s_pendingKeys.Clear();
			s_keysDown.Clear();
			s_fixedTimer = 0;
			hasQuit = false;
			s_quitRequested = false;
			buildingAsset = 0;
			loading = 0;
			Time.Reset();
			Random.InitState(1);
			GUI.drawn.Clear();
			Application.loadedLevelName = "";
		}

		/// <summary>Loads a scene alone (the others go, but for DontDestroyOnLoad), or beside them.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError(string.Format("Scene '{0}' couldn't be loaded", name));
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (go.transform.m_parent == null && !go.m_dontDestroy) DestroyNow(go);
				}
				Application.loadedLevelName = name;
			}
			int first = s_objects.Count;
			loading++;
			try { build(); }
			finally { loading--; }
			List<GameObject> roots = new List<GameObject>();
			for (int i = first; i < s_objects.Count; i++)
			{
				if (s_objects[i].transform.m_parent == null) roots.Add(s_objects[i]);
			}
			foreach (GameObject root in roots) Activate(root, null);
		}

		internal static AsyncOperation LoadAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			s_pendingLoads.Add(name);
			s_pendingOps.Add(op);
			return op;
		}

		private static readonly List<AsyncOperation> s_pendingOps = new List<AsyncOperation>();

		internal static Object LoadPrefab(string path)
		{
			if (s_prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
			if (!s_prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
			buildingAsset++;
			try { prefab = build(); }
			finally { buildingAsset--; }
			s_prefabs[path] = prefab;
			return prefab;
		}

		public static void PressKey(KeyCode key) { s_pendingKeys.Add(key); }

		/// <summary>Runs one frame of the given length in seconds.</summary>
		public static void Step(float dt = 1f / 60f)
		{
			if (hasQuit) return;
			Time.Advance(dt);
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.m_started && Runs(mb))
				{
					mb.m_started = true;
					Call(mb, "Start");
				}
			}

			s_fixedTimer += Time.deltaTime;
			while (s_fixedTimer >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
			{
				s_fixedTimer -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) Call(mb, "FixedUpdate");
					foreach (Rigidbody2D body in FindAll(typeof(Rigidbody2D))) body.Simulate(Time.fixedDeltaTime);
				}
				finally { Time.inFixedStep = false; }
			}

			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb) && mb.m_started) Call(mb, "Update");
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb) && mb.m_started) Call(mb, "LateUpdate");
			GUI.drawn.Clear();
			// OnGUI runs once a frame here, after GUI.drawn is cleared, unlike the engine, which
			// calls it several times a frame, once for each GUI event such as layout and repaint.
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb) && mb.m_started) Call(mb, "OnGUI");
			foreach (MonoBehaviour mb in Behaviours())
			{
				Camera cam = mb.GetComponent<Camera>();
				if (Runs(mb) && cam != null && cam.enabled) Call(mb, "OnPostRender");
			}

			EndOfFrame();
		}

		/// <summary>Quits as Application.Quit does, at once.</summary>
		public static void Quit()
		{
			if (hasQuit) return;
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit");
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.m_parent == null && !go.m_destroyed) DestroyNow(go);
			}
			hasQuit = true;
		}

		internal static void RequestQuit() { s_quitRequested = true; }

		private static void EndOfFrame()
		{
			while (s_pendingDestroy.Count > 0)
			{
				Object[] pending = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in pending) DestroyNow(o);
			}
			if (s_pendingLoads.Count > 0)
			{
				string[] loads = s_pendingLoads.ToArray();
				AsyncOperation[] ops = s_pendingOps.ToArray();
				s_pendingLoads.Clear();
				s_pendingOps.Clear();
				for (int i = 0; i < loads.Length; i++)
				{
					LoadScene(loads[i], true);
					ops[i].isDone = true;
				}
			}
			if (s_quitRequested) Quit();
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return mb.m_enabled && mb.m_awoken && mb.alive && mb.m_gameObject.live;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.live) continue;
				foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb) list.Add(mb);
			}
			return list;
		}

		internal static void Register(GameObject go) { s_objects.Add(go); }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.live) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_components.ToArray()) if (type.IsInstanceOfType(c) && c.alive) yield return c;
			}
		}

		// Lifecycle

		/// <summary>Awake and OnEnable for the components of a hierarchy that is now active, or for
		/// one new component.</summary>
		internal static void Activate(GameObject root, Component only)
		{
			if (root.m_asset || root.m_destroyed) return;
			List<GameObject> order = new List<GameObject>();
			DepthFirst(root, order);
			foreach (GameObject go in order)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (only != null && c != only) continue;
					if (!(c is MonoBehaviour mb) || !go.activeInHierarchy || !mb.alive) continue;
					if (!mb.m_awoken)
					{
						mb.m_awoken = true;
						Call(mb, "Awake");
					}
					if (mb.m_enabled && !mb.m_onEnableCalled && go.activeInHierarchy && mb.alive)
					{
						mb.m_onEnableCalled = true;
						Call(mb, "OnEnable");
					}
				}
			}
		}

		private static void Deactivate(GameObject root)
		{
			List<GameObject> order = new List<GameObject>();
			DepthFirst(root, order);
			foreach (GameObject go in order)
			{
				foreach (Component c in go.m_components.ToArray()) Disable(c);
			}
		}

		private static void Disable(Component c)
		{
			if (c is MonoBehaviour mb && mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		private static void DepthFirst(GameObject go, List<GameObject> order)
		{
			order.Add(go);
			foreach (Transform child in go.transform.m_children.ToArray()) DepthFirst(child.m_gameObject, order);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.m_asset || loading > 0) return;
			bool now = go.activeInHierarchy;
			if (!wasActive && now) Activate(go, null);
			else if (wasActive && !now) Deactivate(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_gameObject.m_asset || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy) return;
			if (mb.m_enabled && !mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!mb.m_enabled) Disable(mb);
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null)) return;
			if (immediate) DestroyNow(obj);
			else if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				if (!go.m_asset) Deactivate(go);
				List<GameObject> order = new List<GameObject>();
				DepthFirst(go, order);
				foreach (GameObject g in order)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
						c.m_destroyed = true;
					}
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				// A Transform is left in place without a message, unlike the engine, which logs an
				// error when a script tries to destroy one.
				if (c is Transform) return;
				Disable(c);
				if (c is MonoBehaviour mb && mb.m_awoken) Call(mb, "OnDestroy");
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}

		// Script calls by name, whatever their visibility

		private static MethodInfo Method(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
			MethodInfo method = null;
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { method = m; break; }
				}
			}
			s_methods[(type, name)] = method;
			return method;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m != null && m.GetParameters().Length == 0) Invoke(m, mb, null);
		}

		internal static void Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return;
			Invoke(m, mb, m.GetParameters().Length == 0 ? null : new object[] { value });
		}

		private static void Invoke(MethodInfo m, object target, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				// The engine logs what a script throws and goes on.
				Debug.LogError(e.InnerException.ToString());
			}
		}

		// Instantiate: a deep copy of a hierarchy, references inside it repointed to the copies.

		internal static Object Clone(Object original) { return Clone(original, null, null); }

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Material material) return new Material(material);
			if (original is Mesh mesh) return mesh.Copy();
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("Can't instantiate " + original.GetType().Name);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			loading++;
			try
			{
				copy = CopyHierarchy(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
				}
			}
			finally { loading--; }
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (!copy.m_asset && loading == 0) Activate(copy, null);
			return map[original];
		}

		private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_activeSelf = source.m_activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children) CopyHierarchy(child.m_gameObject, go.transform, map);
			return go;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array array)
			{
				Array result = (Array)array.Clone();
				for (int i = 0; i < result.Length; i++) result.SetValue(Remap(result.GetValue(i), map), i);
				return result;
			}
			Type type = value != null ? value.GetType() : null;
			if (value is System.Collections.IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList result = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in list) result.Add(Remap(item, map));
				return result;
			}
			// Serializable classes of the scripts are copied by value, as the engine copies them.
			if (type != null && type.IsClass && type.IsSerializable && !type.IsGenericType && !(value is string) && !(value is Delegate) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
			{
				object copy = s_memberwiseClone.Invoke(value, null);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(value), map));
					}
				}
				return copy;
			}
			// Anything else, such as a Dictionary, comes back as is, so the copy shares the
			// original's object. The engine does not serialize dictionaries, so there the copy
			// would hold whatever its field initializer made.
			return value;
		}
	}
}
