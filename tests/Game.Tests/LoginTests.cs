namespace Game.Tests;

public class LoginTests
{
	[Fact]
	public void ATouristWhoFinishedTheTutorialLogsInToTheLobby()
	{
		var host = new HostRun();
		var output = host.InLobby("show gui_root/main/MainPanel/main_resource");
		Assert.Contains("bar_gold\n    Text \"1000\"", output);
		Assert.Contains("bar_diamond\n    Text \"50\"", output);
		Assert.Equal(1, (int)host.Account()["hasFinishGuide"]);
	}
}
