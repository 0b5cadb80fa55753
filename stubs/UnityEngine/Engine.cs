// Stand-in for the Unity engine (UnityEngine): the player's runtime loop. It keeps the scene's
// objects, runs the lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines, destroys at the end of the frame, clones objects for Instantiate and
// loads scenes that the host registers. The host calls Engine.LoadScene once, then Step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static List<Behaviour> deferred;
		static int buildingAsset;
		static string pendingScene;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public const float FrameTime = 1f / 30f;
		public static string LoadedScene { get; private set; }
		public static int LoadedSceneIndex { get; private set; }
		public static bool QuitRequested { get; set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

		internal static void Register(GameObject go)
		{
			if (buildingAsset > 0) go.isAsset = true; else objects.Add(go);
		}

		// Builds a prefab or another asset: its objects stay out of the scene and get no lifecycle.
		internal static T BuildAsset<T>(Func<T> make)
		{
			buildingAsset++;
			try { return make(); } finally { buildingAsset--; }
		}

		internal static void Added(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || c.go.isAsset || !c.go.activeInHierarchy) return;
			if (deferred != null) deferred.Add(b); else Awaken(b);
		}

		static void Awaken(Behaviour b)
		{
			if (b.awoken || !b) return;
			b.awoken = true;
			Call(b, "Awake", null, false);
			if (b && b.enabled && b.go.activeInHierarchy) Call(b, "OnEnable", null, false);
		}

		static IEnumerable<Behaviour> Behaviours(GameObject go, bool onlyNowActive)
		{
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) yield return b;
			foreach (Transform t in go.transform)
				if (t.gameObject.active || !onlyNowActive)
					foreach (Behaviour b in Behaviours(t.gameObject, onlyNowActive)) yield return b;
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			foreach (Behaviour b in Behaviours(go, true).ToList())
			{
				if (nowActive)
				{
					if (!b.awoken) { if (deferred != null) deferred.Add(b); else Awaken(b); }
					else if (b.enabled) Call(b, "OnEnable", null, false);
				}
				else
				{
					if (b.awoken && b.enabled) Call(b, "OnDisable", null, false);
					StopCoroutines(b as MonoBehaviour, c => true);
				}
			}
		}

		internal static void EnableChanged(Behaviour b, bool on) { Call(b, on ? "OnEnable" : "OnDisable", null, false); }

		// Runs a method by name as a message: 0 or 1 parameter, public or not; a coroutine starts.
		internal static bool Call(Object target, string method, object arg, bool message)
		{
			MethodInfo mi = Find(target.GetType(), method);
			if (mi == null) return false;
			object r = Run(target, mi, arg);
			// Any message that returns an IEnumerator runs as a coroutine here, Awake, OnEnable
			// and Update included; Unity runs only Start and some event messages as coroutines and
			// logs an error for the others.
			if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r, method);
			return true;
		}

		internal static object Invoke(Object target, string method, object arg)
		{
			MethodInfo mi = Find(target.GetType(), method);
			if (mi == null) { Debug.LogError("Method " + method + " not found on " + target.GetType().Name); return null; }
			return Run(target, mi, arg);
		}

		static object Run(object target, MethodInfo mi, object arg)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo mi;
			if (methods.TryGetValue(key, out mi)) return mi;
			for (Type t = type; t != null && mi == null; t = t.BaseType)
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[key] = mi;
		}

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
		}

		// Coroutines: the first step runs at once, as in Unity.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine { owner = owner, method = method };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			if (owner == null) return;
			foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c))) c.done = true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator) { c.stack.Push((IEnumerator)cur); continue; }
				c.waitFor = cur;
				if (cur is WaitForSeconds) c.wakeAt = Time.time + ((WaitForSeconds)cur).seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitFor is WaitForSeconds) return Time.time >= c.wakeAt;
			if (c.waitFor is Coroutine) return ((Coroutine)c.waitFor).done;
			// Any other yielded value, null included, resumes in the next frame's coroutine pass
			// after Update; a yielded WaitForEndOfFrame therefore waits a whole frame, where Unity
			// resumes it at the end of the same frame.
			return true;
		}

		// One frame of the player loop.
		public static void Step()
		{
			Time.Advance();
			List<Behaviour> all = objects.Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
			foreach (Behaviour b in all)
				if (b && b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", null, false); }
			foreach (Behaviour b in all)
				if (b && b.started && b.isActiveAndEnabled) Call(b, "Update", null, false);
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!c.done && (!c.owner || !c.owner.go.activeInHierarchy)) c.done = true;
				if (!c.done && Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Behaviour b in all)
				if (b && b.started && b.isActiveAndEnabled) Call(b, "LateUpdate", null, false);
			EndOfFrame();
		}

		// Objects destroyed during the frame go, and so do those that the new scene's Awake destroyed.
		static void EndOfFrame()
		{
			DestroyDue();
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
				DestroyDue();
			}
			Input.EndFrame();
		}

		static void DestroyDue()
		{
			foreach (var d in toDestroy.Where(d => Time.time >= d.Value).ToList())
			{
				toDestroy.Remove(d);
				if (d.Key) DestroyNow(d.Key);
			}
		}

		internal static void QueueDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.transform) DestroyNow(t.gameObject);
				foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp == null || comp is Transform) { if (obj != null) obj.destroyed = true; return; }
			Behaviour b = comp as Behaviour;
			if (b != null && b.awoken)
			{
				if (b.enabled && b.go.activeInHierarchy) Call(b, "OnDisable", null, false);
				Call(b, "OnDestroy", null, false);
			}
			StopCoroutines(comp as MonoBehaviour, c => true);
			comp.destroyed = true;
			comp.go.components.Remove(comp);
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		// The player quits: OnApplicationQuit reaches every script, then every object goes (OnDisable,
		// OnDestroy) and PlayerPrefs are written.
		public static void Quit()
		{
			foreach (GameObject go in Live())
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb) Call(mb, "OnApplicationQuit", null, false);
			foreach (GameObject go in Live().Where(g => g.transform.parent == null)) DestroyNow(go);
			PlayerPrefs.Save();
		}

		// Loads a registered scene now: every object not kept by DontDestroyOnLoad goes, the builder
		// makes the new ones, and their Awake and OnEnable run once all of them are there.
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.persistent)) DestroyNow(go);
			LoadedScene = name;
			LoadedSceneIndex = scenes.Keys.ToList().IndexOf(name);
			deferred = new List<Behaviour>();
			try { build(); }
			finally
			{
				List<Behaviour> list = deferred;
				deferred = null;
				foreach (Behaviour b in list) if (b && b.go.activeInHierarchy) Awaken(b);
			}
			foreach (GameObject go in Live().Where(g => g.activeInHierarchy))
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb) Call(mb, "OnLevelWasLoaded", LoadedSceneIndex, false);
		}

		// Instantiate: copies the object's hierarchy. Game scripts' fields are copied as Unity's
		// serializer would (public or [SerializeField], of serializable types); a stand-in's
		// components copy all their fields. References inside the copied hierarchy point at the copies.
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Behaviour> outer = deferred;
			deferred = new List<Behaviour>();
			GameObject copy;
			try
			{
				copy = CopyTree(src, map, null);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, false);
				if (pos.HasValue) copy.transform.position = pos.Value;
				if (rot.HasValue) copy.transform.rotation = rot.Value;
				foreach (Behaviour b in Behaviours(copy, true).ToList()) if (copy.activeInHierarchy) deferred.Add(b);
			}
			finally
			{
				List<Behaviour> list = deferred;
				deferred = outer;
				if (outer != null) outer.AddRange(list);
				else foreach (Behaviour b in list) if (b && b.go.activeInHierarchy) Awaken(b);
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
		{
			GameObject go = new GameObject(src.name, true);
			go.active = src.active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null) { parent.children.Add(t); SetParentRaw(t, parent); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components.Where(c => !(c is Transform)))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = go;
				go.components.Add(n);
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				map[c] = n;
			}
			foreach (Transform child in src.transform) CopyTree(child.gameObject, map, t);
			return go;
		}

		static readonly FieldInfo parentField = typeof(Transform).GetField("parentTf", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetParentRaw(Transform t, Transform p) { parentField.SetValue(t, p); }

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			bool stub = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Readonly fields are not left out here, so a public readonly field is copied,
					// unlike Unity's serializer, which skips readonly fields.
					bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
					if (stub || (serialized && Serializable(f.FieldType)))
						f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Every value type counts here, so a custom struct without [Serializable] is copied
			// into the clone, where Unity's serializer would leave that field at its default.
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = value as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			IList l = value as IList;
			if (l != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			// Any other value is kept as it is, so an instance of a [Serializable] class is shared
			// by the original and the copy, and the object references inside it are not remapped;
			// Unity's Instantiate gives the copy its own instance.
			return value;
		}
	}
}
