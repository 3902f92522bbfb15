using System.Diagnostics;

namespace Game.Tests;

/// <summary>Runs the host program as a player runs it: typed commands in, printed lines out.</summary>
public sealed class HostRun
{
	public string Data { get; } = Directory.CreateTempSubdirectory("tankgame-test-").FullName;
	public string Device { get; set; } = "test-device-" + Guid.NewGuid().ToString("N")[..8];
	public string Lang { get; set; } = "zh_CN";

	/// <summary>Runs the commands (one a line) in a new host process on this data folder; returns what it printed.</summary>
	public string Run(string commands)
	{
		var host = typeof(Program).Assembly.Location;
		var start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = Path.GetDirectoryName(host),
		};
		foreach (var a in new[] { host, "--data", Data, "--device", Device, "--lang", Lang })
			start.ArgumentList.Add(a);
		using var process = Process.Start(start);
		var err = process.StandardError.ReadToEndAsync();
		process.StandardInput.Write(commands.Replace("\t", ""));
		process.StandardInput.Close();
		var output = process.StandardOutput.ReadToEnd();
		if (!process.WaitForExit(120_000))
			process.Kill(true);
		return output + err.Result;
	}
}
