// Stand-in for the Unity engine: Instantiate's deep copy of a hierarchy with its serialized fields, references inside it pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static bool IsEngineType(Type t) { return t.Assembly == s_Engine; }

		// the fields Unity would serialize: public or [SerializeField] (every field of the engine's own types), not static/readonly/[NonSerialized]
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!(f.IsPublic || engine || f.IsDefined(typeof(SerializeField), false))) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			r = list.ToArray();
			s_Fields[type] = r;
			return r;
		}

		internal static bool IsSerializable(Type t)
		{
			if (IsPlain(t)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t == typeof(object)) return false;
			// A nested collection, such as an array of int arrays or a List of Lists, passes as
			// serializable here because only the element type is checked. Unity's serializer skips
			// such fields.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(object).Assembly) return false;
			if (t.IsGenericTypeDefinition) return false;
			if (IsEngineType(t) && t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsPlain(Type t) { return t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal); }

		internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (IsPlain(t)) return v;
			if (depth > 10) return null;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (v is IList list && IsList(t))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in list) c.Add(CopyValue(x, map, depth + 1));
				return c;
			}
			if (!IsSerializable(t)) return v;
			object copy;
			if (t.IsValueType) copy = s_MemberwiseClone.Invoke(v, null);
			else
			{
				try { copy = Activator.CreateInstance(t, true); }
				catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			}
			foreach (FieldInfo f in SerializedFields(t))
			{
				object fv = f.GetValue(v);
				if (t.IsValueType && (fv == null || IsPlain(fv.GetType()))) continue;
				f.SetValue(copy, CopyValue(fv, map, depth + 1));
			}
			return copy;
		}

		// what Unity's serializer gives a script's fields that were never set: "" strings, empty arrays and lists, instances of serializable classes
		internal static void FillDefaults(object target) { FillDefaults(target, 0); }
		static void FillDefaults(object target, int depth)
		{
			Type type = target.GetType();
			if (IsEngineType(type) || depth > 7) return;
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (IsEngineType(f.DeclaringType)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (v != null)
				{
					if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && !IsPlain(ft) && !ft.IsArray && !IsList(ft) && !IsEngineType(ft)) FillDefaults(v, depth + 1);
					continue;
				}
				if (ft == typeof(string)) f.SetValue(target, "");
				else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType && !ft.IsAbstract)
				{
					object inst;
					try { inst = Activator.CreateInstance(ft, true); }
					catch (Exception) { continue; }
					FillDefaults(inst, depth + 1);
					f.SetValue(target, inst);
				}
			}
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcGo, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				Component src = p.Key, dst = p.Value;
				if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
				foreach (FieldInfo f in SerializedFields(src.GetType()))
				{
					try { f.SetValue(dst, CopyValue(f.GetValue(src), map, 0)); }
					catch (Exception e) { Debug.LogException(e); }
				}
				FillDefaults(dst);
			}
			root.name = srcGo.name + "(Clone)";
			Transform rt = root.m_Transform, st = srcGo.m_Transform;
			if (st.m_Parent != null)
			{
				rt.m_LocalPosition = st.position;
				rt.m_LocalRotation = st.rotation;
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			Engine.EnterScene(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, false, src.m_Transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			Transform t = go.m_Transform;
			t.CopyFrom(src.m_Transform);
			map[src.m_Transform] = t;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n;
				try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_Transform.m_Children)
				if (!child.m_Destroyed) CloneTree(child.gameObject, t, map, pairs);
			return go;
		}
	}
}
