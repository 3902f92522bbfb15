namespace Game.Tests;

/// <summary>
/// The tutorial a new account plays, driven by the guide step prefabs: section 0 is the guide hall, the practice room
/// and the tutorial battle against a scripted enemy; section 1 is the lobby (name, level-up, tasks, hall); then finishGuide.
/// </summary>
public class TutorialTests
{
	/// <summary>Section 0 as a player plays it: join the practice room, pick the second camp, keep the tank, get ready,
	/// tap through the welcome, drive to the flag, raise the gun, fire at the mark (a hit: 500 of the enemy's 1000 hp);
	/// the enemy hits back (100) and tips the tank into a crater, so the gun is lowered before the second, winning shot.</summary>
	const string Section0 =
		"click Practice Room\nwait 2\nclick player_item1/img_bg\nwait 1\nclick select_tank/img_camp1\nwait 1\n" +
		"click select_tank/bt_ok\nwait 1\nclick bg_room_pew/bt_ready\nwait 6\nshow\nclick guild_root/cover_panel\nwait 1\n" +
		"press bt_right\nwait 6\nrelease bt_right\nwait 1\npress bt_up\nwait 3\nrelease bt_up\nwait 1\n" +
		"press bt_power\nwait 1.6\nrelease bt_power\nwait 8\nshow tank_5\nshow tank_12\nshow ControlPanel/guide_panel\n" +
		"press bt_down\nwait 0.5\nrelease bt_down\nwait 1\npress bt_power\nwait 1.05\nrelease bt_power\nwait 7\n" +
		"show BalancePanel\nclick BalancePanel/bt_close\nwait 6";

	/// <summary>Section 1: name, level-up, daily tasks, back to the hall.</summary>
	const string Section1 =
		"show gui_root/base/GuideModifyName\ntype GuideModifyName/bg/InputField Tester\nclick GuideModifyName/bg/ok\nwait 2\n" +
		"click main_resource/bg_player_exp\nwait 2\nclick LevelUpgradePanel/bg/upgrade\nwait 2\nclick gui_root/tip/LevelUpgradePanel\nwait 2\n" +
		"click panel_btn_function/bt_daily\nwait 2\nclick panel_btn_function/bt_hall\nwait 3";

	static string After(string output, string marker) => output[output.IndexOf(marker)..];

	[Fact]
	public void ANewTouristPlaysTheWholeTutorialAndTheNextLoginIsInTheLobby()
	{
		var run = new HostRun();
		var output = run.Run(HostRun.TouristLogin + "\nshow HallPanel\n" + Section0 + "\n" + Section1);
		Assert.DoesNotContain("[Error]", output);
		Assert.DoesNotContain("\n! ", output);                                      // every typed command found its object
		var hall = After(output, "> show HallPanel");
		Assert.Contains("txt_name \"练习房间\"", hall);                              // the guide hall's practice room
		Assert.Contains("infoTips \"点击练习房间，开始训练对战。\"", hall);
		Assert.Contains("content \"欢迎来到训练场，指挥官！点击屏幕继续。\"", After(output, "> show\n"));
		Assert.Contains("txt_name \"新玩家\"\n    sl_blood slider=0.9", After(output, "> show tank_5"));   // the enemy's shot
		Assert.Contains("txt_name \"敌人\"\n    sl_blood slider=0.5", After(output, "> show tank_12"));   // the first shot
		Assert.Contains("压低炮口", After(output, "> show ControlPanel/guide_panel"));
		var balance = After(output, "> show BalancePanel");
		Assert.Contains("img_status [balance_win]", balance);
		Assert.Contains("txt_delta_coins \"+200\"", balance);
		Assert.Contains("infoTips \"你赢了！点击领取奖励。\"", balance);
		Assert.Contains("infoTips \"输入你的指挥官名字，然后点击确定。\"", After(output, "> show gui_root/base/GuideModifyName"));

		var account = run.Account();
		Assert.Equal(1, (int)account["hasFinishGuide"]);
		Assert.Equal(1, (int)account["curGuideSection"]);                           // kept at the section change
		Assert.Equal("Tester", (string)account["name"]);
		Assert.Equal(1100, (int)account["score"]);                                  // addGuideBalance: 100 score
		Assert.Equal(2, (int)account["level"]);                                     // 100 exp, then the level-up

		var again = run.Run(HostRun.TouristLogin + "\nshow HallPanel\nshow gui_root/main/MainPanel/main_resource/bg_player_exp");
		Assert.Contains("txt_name \"Bot-Ann's room\"", again);                       // the normal hall
		Assert.DoesNotContain("练习房间", again);
		Assert.DoesNotContain("Guide_TextPanel_CN(Clone)", again);
		Assert.Contains("txt_name \"Tester\"", again);
	}

	[Fact]
	public void APlayerWhoQuitAfterTheBattleResumesAtTheLobbySectionAndAnEmptyNameGetsTheDefault()
	{
		var run = new HostRun();
		run.Run(HostRun.TouristLogin);
		run.SetAccount(a => a["curGuideSection"] = 1);                              // what the server kept at the section change
		var output = run.Run(HostRun.TouristLogin + "\nshow gui_root/base\nclick GuideModifyName/bg/ok\nwait 2\nshow gui_root/main");
		Assert.DoesNotContain("[Error]", output);
		var lobby = After(output, "> show gui_root/base");
		Assert.Contains("txt_name \"Bot-Ann's room\"", lobby);                       // the normal hall, not the practice room
		Assert.DoesNotContain("练习房间", lobby);
		Assert.Contains("infoTips \"输入你的指挥官名字，然后点击确定。\"", lobby);
		Assert.Contains("infoTips \"战斗获得了经验，点击这里升级。\"", After(output, "> show gui_root/main"));   // the next step
		Assert.Equal("新玩家", (string)run.Account()["name"]);
		Assert.Equal(0, (int)run.Account()["hasFinishGuide"]);
	}
}
