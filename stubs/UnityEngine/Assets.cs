// Stand-in for the Unity engine: TextAsset, Resources (Assets/Resources), AssetBundle and WWW over the files in Assets/StreamingAssets, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[NonSerialized] byte[] m_Bytes;
		[NonSerialized] string m_Text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }

		public string text
		{
			get
			{
				if (m_Text == null)
				{
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}
		public override string ToString() { return text; }
	}

	// turns a resource file into the asset a caller asks for, by the file's extension
	internal static class AssetFiles
	{
		static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>(StringComparer.Ordinal);
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.Ordinal);

		internal static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".lua", ".html", ".htm", ".yaml" };
		internal static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
		internal static readonly string[] AudioExt = { ".ogg", ".wav", ".mp3", ".aif", ".aiff" };

		static bool Has(string[] list, string ext) { return Array.IndexOf(list, ext) >= 0; }

		// the prefab template of a file (one per file; not in the scene)
		internal static GameObject Template(string file)
		{
			string full = Path.GetFullPath(file);
			if (s_Templates.TryGetValue(full, out GameObject go) && go) return go;
			go = PrefabLoader.Load(full, t => s_Templates[full] = t);
			if (go != null) s_Templates[full] = go;
			return go;
		}

		internal static void Forget(string file)
		{
			string full = Path.GetFullPath(file);
			if (s_Templates.TryGetValue(full, out GameObject go)) { Object.DestroyImmediate(go); s_Templates.Remove(full); }
			foreach (string k in new List<string>(s_Assets.Keys))
				if (k.StartsWith(full + "|", StringComparison.Ordinal)) { s_Assets[k].m_Destroyed = true; s_Assets.Remove(k); }
		}

		internal static Object Load(string file, Type type)
		{
			if (type == null) type = typeof(Object);
			if (!File.Exists(file)) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (ext == ".prefab")
			{
				GameObject go = Template(file);
				if (go == null) return null;
				if (type.IsAssignableFrom(typeof(GameObject))) return go;
				if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return go.GetComponent(type);
				return null;
			}
			string key = Path.GetFullPath(file) + "|" + type.FullName;
			if (s_Assets.TryGetValue(key, out Object cached) && cached) return cached;
			Object o = null;
			if (Has(TextExt, ext))
			{
				if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(name, File.ReadAllBytes(file));
			}
			else if (Has(ImageExt, ext))
			{
				// a blank picture: the size its PNG header gives, 4 x 4 for an empty placeholder
				byte[] head = new byte[24];
				using (FileStream f = File.OpenRead(file)) if (f.Read(head, 0, 24) < 24) head[12] = 0;
				int w = head[12] == (byte)'I' ? (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19] : 4;
				int h = head[12] == (byte)'I' ? (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23] : 4;
				if (type == typeof(Sprite))
				{
					Texture2D tex = new Texture2D(w, h);
					tex.name = name;
					o = Sprite.Create(tex, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 100f);
				}
				else if (type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(w, h);
			}
			else if (Has(AudioExt, ext)) o = Make(type, "UnityEngine.AudioClip");
			else if (ext == ".mat") o = Make(type, "UnityEngine.Material");
			else if (ext == ".controller" || ext == ".overridecontroller") o = Make(type, "UnityEngine.RuntimeAnimatorController");
			else if (ext == ".shader") o = Make(type, "UnityEngine.Shader");
			else if (type != typeof(Object) && !typeof(Component).IsAssignableFrom(type)) o = Make(type, null);
			else o = new TextAsset(name, File.ReadAllBytes(file));
			if (o == null) return null;
			o.name = name;
			s_Assets[key] = o;
			return o;
		}

		// a blank asset of the kind the file holds, if the caller's type can take it
		static Object Make(Type requested, string kindName)
		{
			Type kind = kindName != null ? typeof(Object).Assembly.GetType(kindName) : requested;
			if (kind == null || !requested.IsAssignableFrom(kind) || kind.IsAbstract || typeof(Component).IsAssignableFrom(kind)) return null;
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in kind.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = c.GetParameters();
				bool ok = true;
				foreach (ParameterInfo p in ps) if (p.ParameterType.IsValueType) ok = false;
				if (!ok) continue;
				if (best == null || ps.Length < best.GetParameters().Length) best = c;
			}
			try
			{
				if (best != null) return (Object)best.Invoke(new object[best.GetParameters().Length]);
				return (Object)RuntimeHelpers.GetUninitializedObject(kind);
			}
			catch (Exception e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		// a file by a path from a url ("file://..." or a plain path)
		internal static string PathOfUrl(string url)
		{
			if (url == null) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string p = url.Substring(7);
				return Uri.UnescapeDataString(p);
			}
			if (url.Contains("://")) return null;
			return url;
		}
	}

	public static class Resources
	{
		static string Find(string path, Type type)
		{
			string basePath = Path.Combine(Application.resourcesPath, path);
			string dir = Path.GetDirectoryName(basePath), file = Path.GetFileName(basePath);
			if (!Directory.Exists(dir)) return null;
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(f) != file) continue;
				string ext = Path.GetExtension(f).ToLowerInvariant();
				if (ext == ".meta") continue;
				if (type == typeof(TextAsset) && Array.IndexOf(AssetFiles.TextExt, ext) < 0) continue;
				if (found == null || string.CompareOrdinal(f, found) < 0) found = f;
			}
			return found;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string f = Find(path, systemTypeInstance);
			return f == null ? null : AssetFiles.Load(f, systemTypeInstance);
		}
	}

	// a bundle is the resource file itself (one resource a bundle)
	public class AssetBundle : Object
	{
		[NonSerialized] internal string m_File;

		internal AssetBundle(string file)
		{
			m_File = file;
			name = Path.GetFileName(file);
		}

		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle(path) : null; }

		public bool Contains(string name) { return string.Equals(name, Path.GetFileNameWithoutExtension(m_File), StringComparison.OrdinalIgnoreCase) || string.Equals(name, Path.GetFileName(m_File), StringComparison.OrdinalIgnoreCase); }

		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed) return null;
			if (name != null && !Contains(name) && !string.Equals(Path.GetFileName(name), Path.GetFileName(m_File), StringComparison.OrdinalIgnoreCase)) return null;
			return AssetFiles.Load(m_File, type);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) AssetFiles.Forget(m_File);
			m_Destroyed = true;
		}
	}

	// reads a local file; done one frame after it was made; no network (other urls fail)
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		readonly int m_Frame;
		readonly string m_File;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle m_Bundle;

		public WWW(string url)
		{
			m_Url = url;
			m_Frame = Time.frameCount;
			m_File = AssetFiles.PathOfUrl(url);
			if (m_File == null) m_Error = "Cannot connect to destination host";
			else if (!File.Exists(m_File)) m_Error = "Couldn't open file " + m_File;
			else m_Bytes = File.ReadAllBytes(m_File);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { WWW w = new WWW(url); Caching.Keep(w, version); return w; }

		public string url { get { return m_Url; } }
		public bool isDone { get { return Time.frameCount > m_Frame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bytes == null) return null;
				return m_Bundle ?? (m_Bundle = new AssetBundle(m_File));
			}
		}

		public void Dispose() { }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		// the cache: a copy of each bundle loaded through LoadFromCacheOrDownload, in a folder of the data folder
		internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }
		internal static void Keep(WWW w, int version)
		{
			if (!enabled || w.error != null) return;
			string dir = Path.Combine(Folder, version.ToString());
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(AssetFiles.PathOfUrl(w.url))), w.bytes);
		}
		public static bool CleanCache()
		{
			if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
			return true;
		}
	}
}
