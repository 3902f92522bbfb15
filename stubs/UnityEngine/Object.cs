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
		[NonSerialized] readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);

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

		// a copy for Instantiate of an asset that is not a GameObject or Component
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			System.Reflection.FieldInfo f = typeof(Object).GetField("m_InstanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			f.SetValue(o, System.Threading.Interlocked.Increment(ref s_NextInstanceId));
			return o;
		}

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsDead(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsDead(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsDead(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component c) go = c.gameObject;
			if (go == null) return;
			Transform root = go.transform;
			while (root.parent != null) root = root.parent;
			root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, false, position, rotation); }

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
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
	}

	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }
}
