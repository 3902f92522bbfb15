// Stand-in for the Unity engine: the frame loop the host drives and the life cycle of the scripts (Awake, OnEnable, Start, Update, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		// hooks for the other parts of the engine stand-in (physics, animation)
		public static event Action onFixedStep;
		public static event Action onLateUpdate;

		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Component> s_Components = new List<Component>();
		static List<Component> s_StartQueue = new List<Component>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
		static int s_Order;
		internal static int s_TemplateDepth;

		// ---- the frame loop ----
		public static void Frame()
		{
			Time.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				CallAll("FixedUpdate");
				Hook(onFixedStep);
				Time.EndFixedStep();
			}
			RunStarts();
			CallAll("Update");
			Coroutines.RunFrame();
			Coroutines.RunInvokes();
			CallAll("LateUpdate");
			Hook(onLateUpdate);
			Coroutines.RunEndOfFrame();
			RunDestroys();
			s_Components.RemoveAll(c => c.m_Destroyed);
		}

		public static void Run(float seconds)
		{
			// Seconds become whole frames of FrameTime, for example 1 second gives 30 frames and
			// 0.1 seconds gives 3. The loop stops early once Application.quitRequested is set.
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
		}

		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				List<GameObject> r = new List<GameObject>();
				foreach (GameObject go in s_Roots) if (!go.m_Destroyed) r.Add(go);
				return r;
			}
		}

		static void Hook(Action a)
		{
			if (a == null) return;
			foreach (Action h in a.GetInvocationList())
			{
				try { h(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ---- scene registry ----
		internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
		internal static void SetRootIndex(GameObject go, int index)
		{
			if (!s_Roots.Remove(go)) return;
			if (index < 0) index = 0;
			if (index > s_Roots.Count) index = s_Roots.Count;
			s_Roots.Insert(index, go);
		}

		// every scene object active in the hierarchy, depth first in sibling order
		internal static List<GameObject> ActiveSceneObjects()
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in s_Roots.ToArray()) Collect(go, r);
			return r;
		}
		static void Collect(GameObject go, List<GameObject> r)
		{
			if (go.m_Destroyed || !go.m_ActiveSelf) return;
			r.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Collect(c.gameObject, r);
		}
		internal static List<GameObject> ActiveRoots()
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in s_Roots) if (!go.m_Destroyed && go.m_ActiveSelf) r.Add(go);
			return r;
		}

		internal static void SetInScene(GameObject go, bool inScene)
		{
			go.m_InScene = inScene;
			if (inScene) foreach (Component c in go.m_Components) Register(c);
			foreach (Transform t in go.m_Transform.m_Children) SetInScene(t.gameObject, inScene);
		}

		static void Register(Component c)
		{
			// An m_Order of 0 marks a component that is not yet registered, so registering it
			// again keeps its first number and its single list entry.
			if (c.m_Order != 0) return;
			c.m_Order = ++s_Order;
			s_Components.Add(c);
		}

		// ---- components ----
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) MakeRectTransform(go);
				return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
			}
			if (IsUiType(type) && !(go.m_Transform is RectTransform)) MakeRectTransform(go);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			Cloner.FillDefaults(c);
			if (go.m_InScene)
			{
				Register(c);
				if (go.IsLive) AwakeAndEnable(c);
			}
			return c;
		}

		// UI components live on RectTransforms
		internal static bool IsUiType(Type t)
		{
			for (Type b = t; b != null; b = b.BaseType)
			{
				if (b == typeof(RectTransform)) return true;
				if (b.Namespace == "UnityEngine.UI") return true;
				if (b == typeof(Canvas) || b == typeof(CanvasGroup)) return true;
			}
			return false;
		}

		// UI objects: the Transform becomes a RectTransform with the same place in the hierarchy
		internal static void MakeRectTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.CopyFrom(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) { int i = old.m_Parent.m_Children.IndexOf(old); old.m_Parent.m_Children[i] = rt; }
			foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
			old.m_Children.Clear();
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			if (go.m_InScene) Register(rt);
		}

		// ---- life cycle ----
		static void AwakeAndEnable(Component c)
		{
			if (c.m_Destroyed) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, "Awake");
			}
			if (!c.m_Destroyed && c.m_GameObject.IsLive) Enable(c);
		}

		static void Enable(Component c)
		{
			if (c.m_EnableCalled || !c.IsEnabledFlag) return;
			c.m_EnableCalled = true;
			Call(c, "OnEnable");
			if (!c.m_Started && !c.m_StartQueued)
			{
				c.m_StartQueued = true;
				s_StartQueue.Add(c);
			}
		}

		static void Disable(Component c)
		{
			if (!c.m_EnableCalled) return;
			c.m_EnableCalled = false;
			Call(c, "OnDisable");
		}

		// the object became active in the hierarchy: Awake (first time) and OnEnable below it
		internal static void Activated(GameObject go)
		{
			if (!go.IsLive) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsLive) return;
				AwakeAndEnable(c);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_ActiveSelf && !t.m_Destroyed) Activated(t.m_GameObject);
		}

		// the object stopped being active in the hierarchy: OnDisable below it, coroutines stop
		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_ActiveSelf && !t.m_Destroyed) Deactivated(t.m_GameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_GameObject == null || !b.m_GameObject.IsLive) return;
			if (b.m_Enabled) AwakeAndEnable(b);
			else Disable(b);
		}

		static void RunStarts()
		{
			// A Start that enables further components queues them for another round in the same
			// pass. After 100 rounds, whatever is still queued waits for the next RunStarts.
			for (int guard = 0; s_StartQueue.Count > 0 && guard < 100; guard++)
			{
				List<Component> q = s_StartQueue;
				s_StartQueue = new List<Component>();
				// Queued components start in the order they were registered in the scene
				// (m_Order), not in the order they were enabled.
				q.Sort((a, b) => a.m_Order.CompareTo(b.m_Order));
				foreach (Component c in q)
				{
					c.m_StartQueued = false;
					if (c.m_Destroyed || c.m_Started || !c.m_EnableCalled) continue;
					c.m_Started = true;
					Call(c, "Start");
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (c.m_Destroyed || !c.m_Started || !c.m_EnableCalled) continue;
				Call(c, message);
			}
		}

		// calls a script's own message method (any visibility, inherited too); exceptions are logged
		internal static void Call(Component c, string message)
		{
			MethodInfo m = Messages.Find(c.GetType(), message);
			if (m == null) return;
			Invoke(c, m, null);
		}

		internal static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, args);
				// Any message method that returns an IEnumerator runs as a coroutine here, Update
				// and Awake included, whereas Unity rejects an Update or Awake written as a
				// coroutine with a script error.
				if (r is IEnumerator e && c is MonoBehaviour mb && !c.m_Destroyed) return Coroutines.Start(mb, e);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// SendMessage: a method of that name with no parameter or one parameter fitting the value
		internal static bool SendMessageTo(Component c, string methodName, object value)
		{
			MethodInfo m = Messages.FindByName(c.GetType(), methodName, value == null ? -1 : 1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) return false;
			Invoke(c, m, ps.Length == 0 ? null : new object[] { value });
			return true;
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f) s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
		}

		static void RunDestroys()
		{
			for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
			{
				if (s_DelayedDestroy[i].Value > Time.time + 1e-5f) continue;
				s_DestroyQueue.Add(s_DelayedDestroy[i].Key);
				s_DelayedDestroy.RemoveAt(i);
			}
			// An OnDestroy that destroys more objects adds them for another round. After 100
			// rounds, the rest is left for the next frame's RunDestroys.
			for (int guard = 0; s_DestroyQueue.Count > 0 && guard < 100; guard++)
			{
				Object[] q = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in q) if (!o.m_Destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed || obj.m_Dying) return;
			if (obj is GameObject go) { DestroyGameObject(go); return; }
			if (obj is Transform) { Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead."); return; }
			if (obj is Component c)
			{
				c.m_Dying = true;
				if (c.m_GameObject != null && c.m_GameObject.m_InScene)
				{
					Disable(c);
					if (c.m_Awoken) Call(c, "OnDestroy");
				}
				if (c is MonoBehaviour mb) Coroutines.Forget(mb);
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all) g.m_Dying = true;
			if (go.m_InScene)
			{
				if (go.IsLive) Deactivated(go);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
					{
						if (c.m_Awoken && !c.m_Destroyed) { c.m_Dying = true; Call(c, "OnDestroy"); }
					}
			}
			Transform t = go.m_Transform;
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			else RemoveRoot(go);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					if (c is MonoBehaviour mb) Coroutines.Forget(mb);
					c.m_Destroyed = true;
				}
				g.m_Destroyed = true;
				if (g.m_Transform.m_Parent == null) RemoveRoot(g);
			}
		}

		static void Subtree(GameObject go, List<GameObject> r)
		{
			r.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Subtree(c.gameObject, r);
		}

		// ---- instantiated or loaded hierarchies enter the scene ----
		internal static void EnterScene(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(root, all);
			foreach (GameObject g in all)
			{
				g.m_InScene = true;
				foreach (Component c in g.m_Components) Register(c);
			}
			if (root.m_Transform.m_Parent == null) AddRoot(root);
			if (root.IsLive) Activated(root);
		}
	}

	// the message methods of script types, looked up once per type
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static MethodInfo Find(Type type, string name)
		{
			if (!s_Cache.TryGetValue(type, out Dictionary<string, MethodInfo> d)) s_Cache[type] = d = new Dictionary<string, MethodInfo>();
			if (d.TryGetValue(name, out MethodInfo m)) return m;
			m = FindByName(type, name, 0);
			d[name] = m;
			return m;
		}

		// paramCount -1: no parameter preferred, else one
		public static MethodInfo FindByName(Type type, string name, int paramCount)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo one = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (paramCount >= 0 ? n == paramCount : n == 0) return m;
					if (paramCount < 0 && n == 1 && one == null) one = m;
				}
				if (one != null) return one;
			}
			return null;
		}
	}
}
