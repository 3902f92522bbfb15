/*
 * Drives the game host through scripted login sessions and checks the printed UI tree, the log and
 * the host's data files. Each test runs newline-separated commands (click, type, wait, show, drop)
 * on a fresh HostRun and cuts the output at a command's echo to see what followed it. Server
 * behaviour is steered by editing server_accounts.json before a run. Several tests run the host
 * twice on the same data, so the second run sees what the first saved.
 */
using static Game.Tests.HostRun;
using System.Text.Json.Nodes;

namespace Game.Tests;

public class LoginTests
{
	const string Panel = "gui_root/base/LoginPanel";
	/// <summary>
	/// Fills in the account form without submitting it, so a test can inspect the typed fields
	/// before the register click; AccountLogin adds that click and three seconds for the reply.
	/// </summary>
	const string TypeAccount = "click " + Panel + "/bt_accLogin\ntype " + Panel + "/panel/account alice\ntype " + Panel + "/panel/password pw1\ntype "
		+ Panel + "/panel/name Alice";
	const string AccountLogin = TypeAccount + "\nclick " + Panel + "/panel/bt_register\nwait 3";

	/// <summary>The text of a localisation key as the player reads it (zh_CN).</summary>
	internal static string Local(string key) =>
		File.ReadLines(Path.Combine(HostRun.ProjectRoot(), "Assets", "Resources", "Local", "zh_CN.txt"))
			.First(l => l.StartsWith(key + "=")).Substring(key.Length + 1);

	/// <summary>Sets one of the server stand-in's settings in its data file (made if missing).</summary>
	internal static void SetServer(HostRun host, string key, JsonNode value)
	{
		var path = Path.Combine(host.Data, "server_accounts.json");
		// A missing file starts as an empty object, while an existing one keeps its other keys,
		// because only this key is overwritten before the whole document is written back.
		var file = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
		file[key] = value;
		File.WriteAllText(path, file.ToJsonString());
	}

	/// <summary>
	/// Prefs are checked as tab-separated lines of name, a one-letter type tag and the value, such
	/// as loginType, i, 2.
	/// </summary>
	static string Prefs(HostRun host) => File.ReadAllText(Path.Combine(host.Data, "playerprefs.txt"));

	/// <summary>
	/// A tourist login stores loginType 2 and the device id as the account name, while the account
	/// login in the next test stores 1 and the typed account.
	/// </summary>
	[Fact]
	public void ATouristWhoFinishedTheTutorialLogsInToTheLobby()
	{
		var host = new HostRun();
		var output = host.InLobby("show gui_root/main/MainPanel/main_resource\nshow gui_root/cover");
		Assert.DoesNotContain("loading", After(output, "show gui_root/cover"));
		Assert.Contains("bar_gold\n    Text \"1000\"", output);
		Assert.Contains("bar_diamond\n    Text \"50\"", output);
		Assert.Equal(1, (int)host.Account()["hasFinishGuide"]);
		Assert.Contains("loginType\ti\t2", Prefs(host));
		Assert.Contains("accountName\ts\t" + host.Device, Prefs(host));
	}

	/// <summary>
	/// The show before the register click proves the name field holds the typed text; the account
	/// is then looked up in the server file to check that all three fields were sent.
	/// </summary>
	[Fact]
	public void AnAccountLoginMakesTheAccountWithTheTypedName()
	{
		var host = new HostRun();
		var output = host.Run(TypeAccount + "\nshow " + Panel + "/panel\nclick " + Panel + "/panel/bt_register\nwait 3");
		Assert.Contains("name input=\"Alice\"", After(output, "show " + Panel + "/panel"));
		Assert.Contains("[Log] 连接到网关， 请稍后...", After(output, "wait 3"));
		var account = JsonNode.Parse(File.ReadAllText(Path.Combine(host.Data, "server_accounts.json")))["accounts"].AsArray()
			.Single(a => (string)a["account"] == "alice");
		Assert.Equal("pw1", (string)account["password"]);
		Assert.Equal("Alice", (string)account["name"]);
		Assert.Contains("loginType\ti\t1", Prefs(host));
		Assert.Contains("accountName\ts\talice", Prefs(host));
	}

	/// <summary>
	/// With no account typed, the server refuses with NAME, the retry tip replaces the form, and no
	/// empty account may reach the server file.
	/// </summary>
	[Fact]
	public void AnEmptyAccountIsRefusedAndTheRetryTipShows()
	{
		var host = new HostRun();
		var output = host.Run("click " + Panel + "/bt_accLogin\nclick " + Panel + "/panel/bt_register\nwait 2\nshow " + Panel + "\nwait 1\nshow " + Panel + "/loading");
		Assert.Contains("[Error] 登陆失败, err=NAME", output);
		var shown = After(output, "show " + Panel);
		Assert.Contains("LoginTips\n    Text \"" + Local("UI.LoginFail") + "\"\n    Button", shown);
		Assert.DoesNotContain("  panel", shown);
		// the progress stops where the failure found it
		var stopped = shown[shown.IndexOf("loading slider=")..].Split('\n')[0];
		Assert.Contains(stopped.Trim(), After(output, "show " + Panel + "/loading"));
		Assert.DoesNotContain("\"account\": \"\"", File.ReadAllText(Path.Combine(host.Data, "server_accounts.json")));
	}

	/// <summary>
	/// The first run registers the account with pw1; the second types a wrong password, so the
	/// first try and the retry clicked on the tip both fail and the tip stays.
	/// </summary>
	[Fact]
	public void RetryLogsInAgainWithTheSavedAccount()
	{
		var host = new HostRun();
		host.Run(AccountLogin);
		var output = host.Run(AccountLogin.Replace("password pw1", "password wrong") + "\nshow " + Panel + "/LoginTips\nclick " + Panel + "/LoginTips/Button\nwait 2\nshow " + Panel + "/LoginTips");
		Assert.Contains("Button", After(output, "show " + Panel + "/LoginTips"));
		// Searching after wait 2 requires a failure logged after the retry click, not only the
		// first attempt's.
		Assert.Contains("[Error] 登陆失败, err=NAME_PASSWORD", After(output, "wait 2"));
		Assert.Contains("Button", output[output.LastIndexOf("> show")..]);
	}

	/// <summary>
	/// After an account login, the tourist button gives way to change-account; clicking that
	/// restores both login buttons and removes change-account and clear-cache.
	/// </summary>
	[Fact]
	public void ChangeAccountBringsBackTheLoginButtons()
	{
		var output = new HostRun().Run("click " + Panel + "/bt_accLogin\nclick " + Panel + "/panel/bt_register\nwait 1\nshow " + Panel + "\nclick " + Panel + "/bt_changeacc\nshow " + Panel);
		var before = After(output, "show " + Panel);
		Assert.DoesNotContain("bt_touristLogin", before);
		Assert.Contains("bt_changeacc", before);
		var after = output[output.LastIndexOf("> show")..];
		Assert.Contains("bt_accLogin", after);
		Assert.Contains("bt_touristLogin", after);
		Assert.DoesNotContain("bt_changeacc", after);
		Assert.DoesNotContain("bt_clear", after);
	}

	/// <summary>
	/// The first run fills the download cache; clear-cache in the second run removes the folder
	/// itself, not just its files.
	/// </summary>
	[Fact]
	public void ClearCacheEmptiesTheDownloadCache()
	{
		var host = new HostRun();
		host.Run("wait 1");
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(host.Data, "UnityCache"), "*", SearchOption.AllDirectories));
		host.Run("click " + Panel + "/bt_clear\nwait 1");
		Assert.False(Directory.Exists(Path.Combine(host.Data, "UnityCache")));
	}

	/// <summary>
	/// A server version that differs from the client's replaces the login and lobby with the fail
	/// panel, whose check button logs an OpenURL call.
	/// </summary>
	[Fact]
	public void AnotherServerVersionShowsTheUpdateScreenThatOpensTheStore()
	{
		var host = new HostRun();
		SetServer(host, "serverVersion", "2.0.0");
		var output = host.Run(HostRun.TouristLogin + "\nshow gui_root\nclick gui_root/tip/FailMsgPanel/bt_check");
		var shown = After(output, "show gui_root");
		Assert.Contains("FailMsgPanel\n      Text \"" + Local("Login.VersionNotMatch") + "\"\n      bt_check", shown);
		Assert.DoesNotContain("LoginPanel", shown);
		Assert.DoesNotContain("MainPanel", shown);
		Assert.Contains("Application.OpenURL http://play.google.com/store/apps/details?id=com.norravel.tank.google", After(output, "click gui_root/tip/FailMsgPanel/bt_check"));
	}

	[Fact]
	public void ADroppedConnectionReconnectsToTheLobby()
	{
		var output = new HostRun().InLobby("drop\nwait 1\nshow gui_root/cover\nwait 3\nshow gui_root");
		Assert.Contains("ReconnectPanel\n    txt_tip \"" + Local("UI.Reconnect") + "\"", After(output, "show gui_root/cover"));
		Assert.Contains("连接状态： True", After(output, "wait 3"));
		var shown = After(output, "show gui_root");
		Assert.DoesNotContain("ReconnectPanel", shown);
		Assert.Contains("MainPanel", shown);
		Assert.DoesNotContain("[Error]", output[output.IndexOf("> drop")..]);
	}

	/// <summary>
	/// The first run only creates the tourist account, so the guide flag can be set before the
	/// second run. With acceptRelogin false every reconnect is refused, and after the third attempt
	/// the login screen replaces both the lobby and the reconnect panel.
	/// </summary>
	[Fact]
	public void ThreeFailedReconnectsGoBackToTheLoginScreen()
	{
		var host = new HostRun();
		host.Run(HostRun.TouristLogin);
		host.SetAccount(a => a["hasFinishGuide"] = 1);
		SetServer(host, "acceptRelogin", false);
		var output = host.Run(HostRun.TouristLogin + "\ndrop\nwait 7\nshow gui_root\nwait 3\nshow gui_root");
		Assert.Contains("第[ 2 ]次重连", After(output, "wait 7"));
		Assert.Contains("ReconnectPanel", After(output, "show gui_root"));
		Assert.Contains("第[ 3 ]次重连", After(output, "wait 3"));
		var shown = output[output.LastIndexOf("> show gui_root")..];
		Assert.Contains("LoginPanel", shown);
		Assert.DoesNotContain("MainPanel", shown);
		Assert.DoesNotContain("ReconnectPanel", shown);
	}
}
