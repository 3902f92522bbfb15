// Stand-in for the Unity engine: Time, Debug, Application, SystemInfo, Screen and PlayerPrefs (kept in a file), values set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static double s_Time, s_FixedTime;
		static int s_FrameCount;
		static bool s_InFixed;

		public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : Engine.FrameTime; } }
		/// <summary>
		/// This is always 0.02 and has no setter. Unity also starts at 0.02 but lets scripts change
		/// it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		// game time, not wall time: the host runs 30 frames for each game second
		public static float realtimeSinceStartup { get { return (float)s_Time; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_Time = s_FrameCount / 30.0;
		}

		internal static bool NextFixedStep()
		{
			if (s_FixedTime + fixedDeltaTime > s_Time + 1e-5f) return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixed = true;
			return true;
		}

		internal static void EndFixedStep() { s_InFixed = false; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static void Write(LogType type, string message, string stack)
		{
			string mark = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
			Console.Out.WriteLine(mark + message);
			if (!string.IsNullOrEmpty(stack)) Console.Out.WriteLine(stack.TrimEnd());
			Console.Out.Flush();
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Text(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
		}
	}

	public static class Application
	{
		static string s_ContentRoot, s_Persistent;

		// the folder that holds Assets/
		public static string contentRoot
		{
			get { return s_ContentRoot ?? Directory.GetCurrentDirectory(); }
			set { s_ContentRoot = value == null ? null : Path.GetFullPath(value); }
		}
		public static string streamingAssetsPath { get { return Path.Combine(contentRoot, "Assets", "StreamingAssets"); } }
		internal static string resourcesPath { get { return Path.Combine(contentRoot, "Assets", "Resources"); } }
		/// <summary>
		/// This can be set here, while Unity's is read-only. Setting it empties the PlayerPrefs
		/// cache, so the next access reads the file in the new folder.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_Persistent == null) s_Persistent = Path.Combine(Path.GetTempPath(), "game-persistent");
				return s_Persistent;
			}
			set { s_Persistent = value; PlayerPrefs.Reload(); }
		}

		public static int targetFrameRate { get; set; } = -1;

		// Quit stops the host's loop
		public static bool quitRequested { get; set; }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}

		/// <summary>
		/// This only logs the address, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This is a fixed value that can be set. Unity's is read-only and comes from the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get; set; } = "device-0001";
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1280 by 720, where Unity reports the real window or screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	// kept as lines "key<TAB>type<TAB>value" in a file in Application.persistentDataPath, written on each Set
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		internal static void Reload() { s_Values = null; }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				string path = FilePath;
				if (!File.Exists(path)) return s_Values;
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] p = line.Split(new[] { '\t' }, 3);
					if (p.Length < 3) continue;
					string key = Unescape(p[0]), v = Unescape(p[2]);
					if (p[1] == "i" && int.TryParse(v, out int i)) s_Values[key] = i;
					else s_Values[key] = v;
				}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : "s";
				b.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(kv.Value.ToString())).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}

		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		// the scene's roots in order; objects marked DontDestroyOnLoad live in another scene, as in Unity
		public GameObject[] GetRootGameObjects()
		{
			System.Collections.Generic.List<GameObject> r = new System.Collections.Generic.List<GameObject>();
			foreach (GameObject go in Engine.RootObjects) if (!go.m_DontDestroyOnLoad) r.Add(go);
			return r.ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
