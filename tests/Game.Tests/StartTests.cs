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
		Assert.DoesNotContain("\n    loading", output);
	}

	[Fact]
	public void ATableThatFailsToLoadStopsTheStartInInit()
	{
		var root = Directory.CreateTempSubdirectory("tankgame-content-").FullName;
		var source = Path.Combine(HostRun.ProjectRoot(), "Assets");
		foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			var target = Path.Combine(root, "Assets", Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			if (!file.EndsWith("d_scorelevel.json"))
				File.Copy(file, target);
		}
		var output = new HostRun { ContentRoot = root }.Run("wait 2\nshow");
		Assert.Contains("[Error]", output);
		Assert.Contains("d_scoreLevel", output);
		Assert.DoesNotContain("LoginPanel", output);
	}
}
