// Stand-in for the Unity engine: TextAsset, Resources (Assets/Resources), AssetBundle and WWW over the files in Assets/StreamingAssets, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[NonSerialized] readonly string m_Text;

		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }

		public string text { get { return m_Text; } }
	}

	// turns a resource file into the asset a caller asks for, by the file's extension
	internal static class AssetFiles
	{
		static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>(StringComparer.Ordinal);
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.Ordinal);

		// the prefab template of a file (one per file; not in the scene)
		internal static GameObject Template(string file)
		{
			string full = Path.GetFullPath(file);
			if (s_Templates.TryGetValue(full, out GameObject go) && go) return go;
			go = PrefabLoader.Load(full);
			if (go != null) s_Templates[full] = go;
			return go;
		}

		internal static Object Load(string file, Type type)
		{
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
			if (ext == ".txt" || ext == ".json")
			{
				if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(name, File.ReadAllBytes(file));
			}
			else if (ext == ".png")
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
			else if (ext == ".mat" && type.IsAssignableFrom(typeof(Material))) o = new Material(null);
			if (o == null) return null;
			o.name = name;
			s_Assets[key] = o;
			return o;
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
		public static Object Load(string path)
		{
			string basePath = Path.Combine(Application.resourcesPath, path);
			string dir = Path.GetDirectoryName(basePath), file = Path.GetFileName(basePath);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == file) return AssetFiles.Load(f, typeof(Object));
			return null;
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

		public Object LoadAsset(string name, Type type)
		{
			if (!string.Equals(name, Path.GetFileNameWithoutExtension(m_File), StringComparison.OrdinalIgnoreCase)) return null;
			return AssetFiles.Load(m_File, type);
		}

		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	// reads a local file; done one frame after it was made; no network (other urls fail)
	public class WWW : CustomYieldInstruction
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
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bytes == null) return null;
				return m_Bundle ?? (m_Bundle = new AssetBundle(m_File));
			}
		}
		public void Dispose() { m_Bytes = null; }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		// the cache: a copy of each bundle loaded through LoadFromCacheOrDownload, in a folder of the data folder
		internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }
		internal static void Keep(WWW w, int version)
		{
			if (w.error != null) return;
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
