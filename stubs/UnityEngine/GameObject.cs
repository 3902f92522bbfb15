// Stand-in for the Unity engine: GameObject (components, active state, tags and layers, Find), LayerMask and SortingLayer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_InScene;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] string m_Tag = "Untagged";
		[NonSerialized] int m_Layer;
		[NonSerialized] string m_GoName;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.s_TemplateDepth == 0, false) { }

		// inScene false: a template (prefab asset) outside the scene: no life cycle, not found.
		internal GameObject(string name, bool inScene, bool rect)
		{
			m_GoName = name;
			m_InScene = inScene;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene) Engine.AddRoot(this);
		}

		internal override string GetName() { return m_GoName; }
		internal override void SetName(string value) { m_GoName = value; }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform.m_Parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		// in the scene, active in the hierarchy and not destroyed: takes part in the life cycle
		internal bool IsLive { get { return m_InScene && !m_Destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_Destroyed || value == m_ActiveSelf) return;
			bool was = IsLive;
			m_ActiveSelf = value;
			bool now = IsLive;
			if (was && !now) Engine.Deactivated(this);
			else if (!was && now) Engine.Activated(this);
		}

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is stored here, and null or empty becomes "Untagged". Unity
			// instead throws when the tag is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, while Unity rejects a layer outside 0 to 31.
			set { m_Layer = value; }
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) r.Add(t);
			return r.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				c = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (c != null) return c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			CollectInChildren(r, includeInactive);
			return r.ToArray();
		}

		void CollectInChildren<T>(List<T> r, bool includeInactive)
		{
			if (m_Destroyed || (!includeInactive && !activeInHierarchy)) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) r.Add(t);
			foreach (Transform child in m_Transform.m_Children)
				child.gameObject.CollectInChildren(r, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (!c.m_Destroyed && Engine.SendMessageTo(c, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.ActiveSceneObjects())
					if (go.name == name) return go;
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in rootOnly ? Engine.ActiveRoots() : Engine.ActiveSceneObjects())
			{
				if (go.name != parts[0]) continue;
				Transform t = go.m_Transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.FindActiveChild(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just finds nothing here and gives null, unlike Unity,
			// which throws for an undefined tag.
			foreach (GameObject go in Engine.ActiveSceneObjects())
				if (go.m_Tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in Engine.ActiveSceneObjects())
				if (go.m_Tag == tag) r.Add(go);
			return r.ToArray();
		}
	}

	public struct LayerMask
	{
		// the project's layers
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				// Only these three names map to layers in this stub, and any other name gives -1.
				// Unity looks the name up in the project's layer settings.
				case "Default": return 0;
				case "UI": return 5;
				case "Terrian": return 8;
			}
			return -1;
		}
	}

	public struct SortingLayer
	{
		static readonly List<string> s_Layers = new List<string> { "Default" };

		// sorting layers are added on first use of a name: ids are stable for the run
		public static int NameToID(string name)
		{
			int i = s_Layers.IndexOf(name);
			if (i < 0) { s_Layers.Add(name); i = s_Layers.Count - 1; }
			return i;
		}
	}
}
