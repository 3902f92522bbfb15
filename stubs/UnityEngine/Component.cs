// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		// life cycle state (see Engine)
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_EnableCalled;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_StartQueued;
		[NonSerialized] internal int m_Order;

		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : null; }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }

		// enabled as the life cycle sees it: Behaviours answer their flag, other components are always on
		internal virtual bool IsEnabledFlag { get { return true; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_Enabled = true;

		internal override bool IsEnabledFlag { get { return m_Enabled; } }

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				// Setting enabled on a destroyed behaviour is silently ignored here, unlike Unity,
				// which throws a MissingReferenceException when a destroyed object is used.
				if (m_Destroyed || value == m_Enabled) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.Invoke(this, m, null) as Coroutine;
		}

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		// ---- invoke ----
		public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }
	}
}
