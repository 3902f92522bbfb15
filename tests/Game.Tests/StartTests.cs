/*
 * Checks the game's start-up by feeding HostRun a script of commands and searching its printed
 * output. One test runs against the full content and expects the login panel to be reached with no
 * error. The other two use ContentWithout to build a temporary copy of Assets that lacks certain
 * files, then point ContentRoot at it. A missing score-level table halts the start before login,
 * while missing language text files only log errors and still leave the lobby usable.
 */
namespace Game.Tests;

public class StartTests
{
	[Fact]
	public void TheStartEndsOnTheLoginScreen()
	{
		var output = new HostRun().Run("show");
		Assert.Contains("LoginPanel", output);
		Assert.Contains("bt_touristLogin", output);
		Assert.DoesNotContain("[Error]", output);
		// A line indented four spaces that starts with "loading" would mean a loading entry was
		// still in the shown tree.
		Assert.DoesNotContain("\n    loading", output);
	}

	/// <summary>A copy of the project's content without the files whose names end as given; returns the folder that holds it.</summary>
	internal static string ContentWithout(params string[] endings)
	{
		var root = Directory.CreateTempSubdirectory("tankgame-content-").FullName;
		var source = Path.Combine(HostRun.ProjectRoot(), "Assets");
		foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			var target = Path.Combine(root, "Assets", Path.GetRelativePath(source, file));
			// The folder is created even for a skipped file, so the copied directory tree keeps
			// the same shape as the source.
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			// The match runs on the full path, so "/en_US.txt" removes only a file named exactly
			// en_US.txt, while img_en_US.txt survives that ending because its name does not end
			// with "/en_US.txt".
			if (!endings.Any(file.EndsWith))
				File.Copy(file, target);
		}
		return root;
	}

	[Fact]
	public void ATableThatFailsToLoadStopsTheStartInInit()
	{
		var output = new HostRun { ContentRoot = ContentWithout("d_scorelevel.json") }.Run("wait 2\nshow");
		Assert.Contains("[Error]", output);
		Assert.Contains("d_scoreLevel", output);
		Assert.DoesNotContain("LoginPanel", output);
	}

	[Fact]
	public void WithoutTheTextFilesOfTheLanguageTheLobbyStillComesUp()
	{
		var host = new HostRun { ContentRoot = ContentWithout("/en_US.txt", "/img_en_US.txt", "/MsgDict.txt"), Lang = "en_US" };
		var output = host.InLobby("show gui_root/main/MainPanel/main_resource/bg_player_exp\nshow gui_root/main/MainPanel/main_function/panel_btn_function/bt_hall");
		// Slicing from the show command keeps the check inside that command's output.
		Assert.Contains("txt_level \"1\"", HostRun.After(output, "show gui_root/main/MainPanel/main_resource/bg_player_exp"));
		Assert.Contains("bt_hall [btn_select]", HostRun.After(output, "show gui_root/main/MainPanel/main_function/panel_btn_function/bt_hall"));
		Assert.DoesNotContain("TypeInitializationException", output);
		Assert.Contains("[Error] Local/en_US is not exist", output);
		Assert.Contains("[Error] Local/img_en_US is not exist", output);
		Assert.Contains("[Error] Local/MsgDict is not exist", output);
	}
}
