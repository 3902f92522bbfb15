using System.Diagnostics;
using System.Text.Json.Nodes;

namespace Game.Tests;

/// <summary>Runs the host program as a player runs it: typed commands in, printed lines out.</summary>
public sealed class HostRun
{
	public string Data { get; } = Directory.CreateTempSubdirectory("tankgame-test-").FullName;
	public string Device { get; set; } = "test-device-" + Guid.NewGuid().ToString("N")[..8];
	public string Lang { get; set; } = "zh_CN";
	/// <summary>The folder that holds Assets/ (null: the project's own).</summary>
	public string ContentRoot { get; set; }

	/// <summary>The project's folder, found from where this file was compiled.</summary>
	public static string ProjectRoot([System.Runtime.CompilerServices.CallerFilePath] string file = "") =>
		Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

	/// <summary>Runs the commands (one a line) in a new host process on this data folder; returns what it printed.</summary>
	public string Run(string commands)
	{
		var host = typeof(Program).Assembly.Location;
		var start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = ContentRoot ?? ProjectRoot(),
		};
		foreach (var a in new[] { host, "--data", Data, "--device", Device, "--lang", Lang })
			start.ArgumentList.Add(a);
		using var process = Process.Start(start);
		var err = process.StandardError.ReadToEndAsync();
		foreach (var line in commands.Split('\n'))
			process.StandardInput.WriteLine(line.Trim());
		process.StandardInput.Close();
		var output = process.StandardOutput.ReadToEnd();
		if (!process.WaitForExit(120_000))
			process.Kill(true);
		return output + err.Result;
	}

	/// <summary>The server stand-in's record of this device's account.</summary>
	public JsonObject Account()
	{
		var file = JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "server_accounts.json")));
		return file["accounts"].AsArray().Select(a => a.AsObject()).First(a => (string)a["account"] == Device);
	}

	/// <summary>Changes this device's account in the server stand-in's file, as its database would hold it.</summary>
	public void SetAccount(Action<JsonObject> change)
	{
		var path = Path.Combine(Data, "server_accounts.json");
		var file = JsonNode.Parse(File.ReadAllText(path));
		change(file["accounts"].AsArray().Select(a => a.AsObject()).First(a => (string)a["account"] == Device));
		File.WriteAllText(path, file.ToJsonString());
	}

	public const string TouristLogin = "click gui_root/base/LoginPanel/bt_touristLogin\nwait 6";

	/// <summary>A tourist account that has finished the tutorial (its record changed as given, as the server's database would
	/// hold it), logged in and standing in the lobby after the given commands.</summary>
	public string InLobby(string commands, Action<JsonObject> change = null)
	{
		Run(TouristLogin);
		SetAccount(a =>
		{
			a["hasFinishGuide"] = 1;
			change?.Invoke(a);
		});
		return Run(TouristLogin + "\n" + commands);
	}

	/// <summary>What the nth (1-based) run of a command line printed, from its "> ..." echo up to the next command.</summary>
	public static string After(string output, string command, int nth = 1)
	{
		int at = -1;
		for (int i = 0; i < nth; i++)
		{
			at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
			Assert.True(at >= 0, "no command " + command + " in\n" + output);
		}
		int next = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
		return next < 0 ? output[at..] : output[at..next];
	}
}
