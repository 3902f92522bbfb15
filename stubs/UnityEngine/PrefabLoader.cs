// Stand-in for the Unity engine: reads the plain text prefab format of the content (one object a line, components, "= Component.field value" lines) into a template GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		class Node
		{
			public char kind; // s string, n number, i identifier, l list, o object, t tuple, c colour, r reference, a asset
			public string text;
			public List<Node> items;
			public List<KeyValuePair<string, Node>> fields;
		}

		class Assign
		{
			public GameObject go;
			public string member;
			public string value;
			public int line;
		}

		// ---- types by simple name ----
		static Dictionary<string, List<Type>> s_Types;
		static int s_AssemblyCount;

		internal static Type ResolveComponent(string name)
		{
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (s_Types == null || asms.Length != s_AssemblyCount)
			{
				s_AssemblyCount = asms.Length;
				s_Types = new Dictionary<string, List<Type>>();
				foreach (Assembly a in asms)
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
						if (!s_Types.TryGetValue(t.Name, out List<Type> l)) s_Types[t.Name] = l = new List<Type>();
						l.Add(t);
					}
				}
			}
			if (!s_Types.TryGetValue(name, out List<Type> list)) return null;
			foreach (string ns in new[] { null, "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems" })
				foreach (Type t in list) if (t.Namespace == ns) return t;
			return list[0];
		}

		// ---- the file ----
		internal static GameObject Load(string file)
		{
			string[] lines;
			try { lines = File.ReadAllLines(file, Encoding.UTF8); }
			catch (Exception e) { Debug.LogError("Prefab " + file + ": " + e.Message); return null; }

			// first pass: which component types are there (a UI prefab gets RectTransforms)
			bool ui = false;
			foreach (string raw in lines)
			{
				string s = raw.Trim();
				if (s.Length == 0 || s[0] == '=') continue;
				int colon = NameEnd(s);
				if (colon < 0) continue;
				foreach (string cn in s.Substring(colon + 2).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Type t = ResolveComponent(cn);
					if (t != null && Engine.IsUiType(t)) ui = true;
				}
			}

			GameObject root = null;
			List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
			List<Assign> assigns = new List<Assign>();
			Engine.s_TemplateDepth++;
			try
			{
				for (int ln = 0; ln < lines.Length; ln++)
				{
					string raw = lines[ln].Replace("\t", "  ");
					string s = raw.Trim();
					if (s.Length == 0) continue;
					int indent = raw.Length - raw.TrimStart(' ').Length;
					while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
					if (s[0] == '=')
					{
						if (stack.Count == 0) { Debug.LogError(Where(file, ln) + "a field line outside an object"); continue; }
						string rest = s.Substring(1).Trim();
						int sp = rest.IndexOfAny(new[] { ' ', '\t' });
						assigns.Add(new Assign { go = stack[stack.Count - 1].Value, member = sp < 0 ? rest : rest.Substring(0, sp), value = sp < 0 ? "" : rest.Substring(sp + 1).Trim(), line = ln });
						continue;
					}
					int colon = NameEnd(s);
					string name = colon < 0 ? s : s.Substring(0, colon).Trim();
					bool active = true;
					if (name.StartsWith("-")) { active = false; name = name.Substring(1).Trim(); }
					GameObject parent = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
					if (parent == null && root != null)
					{
						Debug.LogWarning(Where(file, ln) + "a second root object '" + name + "' is put under the first");
						parent = root;
					}
					GameObject go = new GameObject(name, false, ui);
					go.m_ActiveSelf = active;
					if (parent != null)
					{
						go.m_Transform.m_Parent = parent.m_Transform;
						parent.m_Transform.m_Children.Add(go.m_Transform);
					}
					else root = go;
					stack.Add(new KeyValuePair<int, GameObject>(indent, go));
					if (colon < 0) continue;
					HashSet<Component> implicitOnes = new HashSet<Component>();
					foreach (string cn in s.Substring(colon + 2).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (cn == "Transform" || cn == "RectTransform") continue;
						Type t = ResolveComponent(cn);
						if (t == null) { Debug.LogError(Where(file, ln) + "unknown component " + cn); continue; }
						Component have = go.GetComponent(t);
						if (have != null && have.GetType() == t && implicitOnes.Remove(have)) continue;
						List<Component> before = new List<Component>(go.m_Components);
						Component c = Engine.AddComponent(go, t);
						foreach (Component x in go.m_Components)
							if (x != c && !before.Contains(x)) implicitOnes.Add(x);
					}
				}
				if (root == null) { Debug.LogError("Prefab " + file + " has no object"); return null; }
				foreach (Assign a in assigns)
				{
					try { Apply(a, root); }
					catch (Exception e) { Debug.LogError(Where(file, a.line) + a.member + ": " + (e.InnerException ?? e).Message); }
				}
			}
			finally { Engine.s_TemplateDepth--; }
			return root;
		}

		static int NameEnd(string s) { return s.IndexOf(" :", StringComparison.Ordinal); }

		static string Where(string file, int line) { return "Prefab " + Path.GetFileName(file) + ":" + (line + 1) + ": "; }

		// ---- fields ----
		static void Apply(Assign a, GameObject root)
		{
			string[] parts = a.member.Split('.');
			if (parts.Length != 2) throw new Exception("expected Component.field");
			object target = FindTarget(a.go, parts[0]);
			if (target == null) throw new Exception("no component " + parts[0] + " on " + a.go.name);
			int pos = 0;
			SetField(target, parts[1], Parse(a.value, ref pos), root);
		}

		static object FindTarget(GameObject go, string typeName)
		{
			if (typeName == "GameObject") return go;
			if (typeName == "Transform" || typeName == "RectTransform") return go.m_Transform;
			foreach (Component c in go.m_Components)
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					if (t.Name == typeName) return c;
			return null;
		}

		const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, MemberFlags);
				if (f != null && !f.IsLiteral) return f;
				PropertyInfo p = t.GetProperty(name, MemberFlags);
				if (p != null && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static void SetField(object target, string name, Node value, GameObject root)
		{
			MemberInfo m = FindMember(target.GetType(), name);
			if (m == null) throw new Exception("no field or property " + name + " in " + target.GetType().Name);
			if (m is FieldInfo f) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
			PropertyInfo p = (PropertyInfo)m;
			if (!p.CanWrite) throw new Exception("property " + p.Name + " has no setter");
			p.SetValue(target, Convert(value, p.PropertyType, root));
		}

		static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			object o = Activator.CreateInstance(t, true);
			Cloner.FillDefaults(o);
			return o;
		}

		// ---- values ----
		static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static Node Parse(string s, ref int i)
		{
			SkipWs(s, ref i);
			if (i >= s.Length) return new Node { kind = 'i', text = "" };
			char c = s[i];
			if (c == '"')
			{
				int end = s.IndexOf('"', i + 1);
				if (end < 0) end = s.Length;
				string text = s.Substring(i + 1, end - i - 1);
				i = end + 1;
				return new Node { kind = 's', text = text };
			}
			if (c == '[' || c == '(')
			{
				char close = c == '[' ? ']' : ')';
				Node n = new Node { kind = c == '[' ? 'l' : 't', items = new List<Node>() };
				i++;
				while (true)
				{
					SkipWs(s, ref i);
					if (i >= s.Length) break;
					if (s[i] == close) { i++; break; }
					if (s[i] == ',') { i++; continue; }
					n.items.Add(Parse(s, ref i));
				}
				return n;
			}
			if (c == '{')
			{
				Node n = new Node { kind = 'o', fields = new List<KeyValuePair<string, Node>>() };
				i++;
				while (true)
				{
					SkipWs(s, ref i);
					if (i >= s.Length) break;
					if (s[i] == '}') { i++; break; }
					if (s[i] == ',') { i++; continue; }
					int k = i;
					while (i < s.Length && s[i] != ':' && s[i] != '}') i++;
					string key = s.Substring(k, i - k).Trim();
					if (i < s.Length && s[i] == ':') i++;
					n.fields.Add(new KeyValuePair<string, Node>(key, Parse(s, ref i)));
				}
				return n;
			}
			int start = i;
			while (i < s.Length && s[i] != ',' && s[i] != ']' && s[i] != '}' && s[i] != ')') i++;
			string tok = s.Substring(start, i - start).Trim();
			if (c == '#') return new Node { kind = 'c', text = tok.Substring(1) };
			if (c == '$') return new Node { kind = 'a', text = tok.Substring(1).Trim() };
			if (c == '@') return new Node { kind = 'r', text = tok.Substring(1).Trim() };
			if (decimal.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal _)) return new Node { kind = 'n', text = tok };
			return new Node { kind = 'i', text = tok };
		}

		static float[] Floats(Node n)
		{
			if (n.items == null) return new[] { ToFloat(n.text) };
			float[] r = new float[n.items.Count];
			for (int i = 0; i < r.Length; i++) r[i] = ToFloat(n.items[i].text);
			return r;
		}
		static float ToFloat(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
		static float At(float[] f, int i, float def) { return i < f.Length ? f[i] : def; }

		static object Convert(Node n, Type t, GameObject root)
		{
			if (t == typeof(string)) return n.text ?? "";
			if (t == typeof(bool)) return string.Equals(n.text, "true", StringComparison.OrdinalIgnoreCase);
			if (t.IsEnum) return Enum.Parse(t, n.text, true);
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (n.kind != 'n')
				{
					if (t == typeof(int) && n.kind == 'i') { int l = LayerMask.NameToLayer(n.text); if (l >= 0) return l; }
					throw new Exception("'" + n.text + "' is not a number");
				}
				return System.Convert.ChangeType(decimal.Parse(n.text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
			}
			if (t == typeof(Vector2)) { float[] f = Floats(n); return new Vector2(At(f, 0, 0), At(f, 1, 0)); }
			if (t == typeof(Vector3)) { float[] f = Floats(n); return new Vector3(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0)); }
			if (t == typeof(Color))
			{
				float B(int k) { return int.Parse(n.text.Substring(k, 2), NumberStyles.HexNumber) / 255f; }
				return new Color(B(0), B(2), B(4), 1f);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<Node> items = n.kind == 'l' ? n.items : new List<Node> { n };
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], et, root), i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (Node x in items) list.Add(Convert(x, et, root));
				return list;
			}
			if (n.kind == 'r') return Reference(n, t, root);
			if (n.kind == 'a')
			{
				string file = Path.Combine(Application.streamingAssetsPath, n.text.ToLowerInvariant());
				if (!File.Exists(file)) throw new Exception("no asset " + n.text);
				Object o = AssetFiles.Load(file, t);
				if (o == null) throw new Exception("asset " + n.text + " does not give a " + t.Name);
				return o;
			}
			if (n.kind == 'o')
			{
				object o = NewInstance(t);
				foreach (KeyValuePair<string, Node> kv in n.fields)
					SetField(o, kv.Key, kv.Value, root);
				return o;
			}
			throw new Exception("cannot make a " + t.Name + " of '" + n.text + "'");
		}

		static object Reference(Node n, Type t, GameObject root)
		{
			Transform tr = n.text == "." ? root.m_Transform : root.m_Transform.Find(n.text.Trim('/'));
			if (tr == null) throw new Exception("no object @" + n.text);
			GameObject go = tr.gameObject;
			if (t.IsAssignableFrom(typeof(GameObject))) return go;
			if (typeof(Component).IsAssignableFrom(t))
			{
				Component c = go.GetComponent(t);
				if (c == null) throw new Exception("no " + t.Name + " on @" + n.text);
				return c;
			}
			throw new Exception("a reference cannot fill a " + t.Name);
		}
	}
}
