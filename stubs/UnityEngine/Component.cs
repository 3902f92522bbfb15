// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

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
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		// enabled as the life cycle sees it: Behaviours answer their flag, other components are always on
		internal virtual bool IsEnabledFlag { get { return true; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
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
				if (m_Destroyed || value == m_Enabled) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; }

		public static void print(object message) { Debug.Log(message); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return Coroutines.Start(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Messages.FindByName(GetType(), methodName, value == null ? -1 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!Coroutines.CanStart(this)) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, args); }
			catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, this); return null; }
			return Coroutines.Start(this, e, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		// ---- invoke ----
		public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Coroutines.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }
	}
}
