// Stand-in for the Unity engine: UnityEngine.Object (null checks of destroyed objects, Destroy, Instantiate, Find) and the attributes scripts carry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId;

		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_Dying;
		[NonSerialized] string m_Name;
		[NonSerialized] readonly int m_InstanceId = ++s_NextInstanceId;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static implicit operator bool(Object exists) { return !IsDead(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xd = IsDead(x), yd = IsDead(y);
			if (xd && yd) return true;
			if (xd || yd) return false;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other == null) return IsDead(this);
			return ReferenceEquals(this, other);
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsDead(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsDead(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			Transform root = go.transform;
			while (root.parent != null) root = root.parent;
			root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, position, rotation); }

		// ---- find ----
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in Engine.ActiveSceneObjects())
			{
				if (type.IsAssignableFrom(typeof(GameObject))) { if (type.IsInstanceOfType(go)) result.Add(go); continue; }
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}
	}

	// ---- attributes ----
	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only the one-type constructor exists here. Unity also has two- and three-type
		/// constructors, which store the extra types in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		/// <summary>
		/// The item name is dropped here. Unity keeps it in the attribute's menuItem field.
		/// </summary>
		public ContextMenu(string itemName) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }
}
