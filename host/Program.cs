// The start: builds the first scene the scripts expect, runs the frame loop in game time and reads
// typed commands (one a line, from standard input or a file) in place of the touch screen and keyboard.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		var lang = LanguageType.zh_CN;
		string data = null, device = "host-device", script = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--lang": lang = Enum.Parse<LanguageType>(args[++i]); break;
				case "--data": data = args[++i]; break;
				case "--device": device = args[++i]; break;
				default: script = args[i]; break;
			}
		}
		Application.contentRoot = FindContentRoot();
		Application.persistentDataPath = Path.GetFullPath(data ?? Path.Combine(Path.GetTempPath(), "tankgame-" + Guid.NewGuid().ToString("N")));
		Directory.CreateDirectory(Application.persistentDataPath);
		SystemInfo.deviceUniqueIdentifier = device;

		BuildFirstScene(lang);
		// The start runs until the login screen is up, as long as loading takes (at most 10 s).
		for (int i = 0; i < 300 && !(GameStateManager.instance != null && GameStateManager.instance.currentState == GameState.Login); i++)
			Engine.Frame();
		Engine.Run(1f);
		TextReader input = script == null ? Console.In : new StringReader(File.ReadAllText(script));
		string line;
		while (!Application.quitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Run(line))
				break;
		}
		Console.Out.Flush();
		return 0;
	}

	/// <summary>The folder that holds Assets/: the current one, or the nearest above the program.</summary>
	static string FindContentRoot()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets")))
					return dir.FullName;
			}
		}
		return Directory.GetCurrentDirectory();
	}

	/// <summary>The first scene: the UI root with its layers, the event system, the server driver and Global.</summary>
	static void BuildFirstScene(LanguageType lang)
	{
		var camera = new GameObject("gui_camera").AddComponent<Camera>();
		camera.orthographic = true;

		var root = new GameObject("gui_root");
		root.layer = LayerMask.NameToLayer("UI");
		root.AddComponent<Canvas>();
		root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
		root.AddComponent<GraphicRaycaster>();
		foreach (var name in new[] { "base", "main", "tip", "cover" })
			Child(root, name);
		Child(Child(root, "cover"), "loading").AddComponent<Image>();
		Child(Child(root, "guide_panel"), "guide_dialog");

		var events = new GameObject("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<StandaloneInputModule>();

		new GameObject("KBEMain").AddComponent<KBEngine.KBEMain>();

		var global = new GameObject("Global");
		var config = global.AddComponent<GlobalConfig>();
		config.Language = lang;
		// the servers the code names are the stand-ins on this machine
		config.debugServerIP = "127.0.0.1";
		JalneMex.VoiceMessageParam.setServerAddress("127.0.0.1", JalneMex.VoiceMessageParam.SERVER_PORT);
		global.AddComponent<Global>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		var found = parent.transform.Find(name);
		if (found != null)
			return found.gameObject;
		var go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>Runs one command; false ends the program.</summary>
	static bool Run(string line)
	{
		// the path is the rest of the line (object names may hold spaces); `type` ends it at the first space
		var parts = line.Split(' ', line.StartsWith("type ") ? 3 : 2, StringSplitOptions.RemoveEmptyEntries);
		string verb = parts[0], arg = parts.Length > 1 ? parts[1] : null;
		switch (verb)
		{
			case "quit":
				return false;
			case "wait":
				Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				return true;
			case "show":
				Show(arg ?? "gui_root");
				return true;
			case "drop":
				KBEngine.KBEngineApp.app?.dropConnection();
				break;
			case "key":
				Input.PressKey(Enum.Parse<KeyCode>(arg));
				break;
			case "swipe":
				EasyTouch.SimulateSwipe(arg == "left" ? EasyTouch.SwipeDirection.Left : EasyTouch.SwipeDirection.Right);
				break;
			case "click":
			case "press":
			case "release":
			case "type":
				var go = GameObject.Find(arg);
				bool done = go != null && verb switch
				{
					"click" => EventSystem.current.Click(go),
					"press" => EventSystem.current.PointerDown(go),
					"release" => EventSystem.current.PointerUp(go),
					_ => EventSystem.current.Type(go, parts.Length > 2 ? parts[2] : ""),
				};
				if (!done)
					Console.WriteLine(go == null ? "! no active object " + arg : "! " + arg + " takes no input");
				break;
			default:
				Console.WriteLine("! unknown command: " + verb);
				return true;
		}
		Engine.Frame();
		return true;
	}

	/// <summary>Prints the active objects under a path with what a player would read on them.</summary>
	static void Show(string path)
	{
		var go = GameObject.Find(path);
		if (go == null)
		{
			Console.WriteLine("! no active object " + path);
			return;
		}
		Print(go.transform, 0);
	}

	static void Print(Transform t, int depth)
	{
		var go = t.gameObject;
		var line = new System.Text.StringBuilder(new string(' ', depth * 2)).Append(go.name);
		var text = go.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		var image = go.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null)
			line.Append(" [").Append(image.sprite.name).Append(']');
		var input = go.GetComponent<InputField>();
		if (input != null)
			line.Append(" input=\"").Append(input.text).Append('"');
		var slider = go.GetComponent<Slider>();
		if (slider != null)
			line.Append(" slider=").Append(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		var toggle = go.GetComponent<Toggle>();
		if (toggle != null)
			line.Append(toggle.isOn ? " (on)" : " (off)");
		var button = go.GetComponent<Selectable>();
		if (button != null && !button.interactable)
			line.Append(" (disabled)");
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++)
		{
			var child = t.GetChild(i);
			if (child.gameObject.activeSelf)
				Print(child, depth + 1);
		}
	}
}
