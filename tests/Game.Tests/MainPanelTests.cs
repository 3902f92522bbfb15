/*
 * Checks the lobby's resource bars, bottom buttons, tips, chest, level-up, shop shortcuts,
 * feedback form and quit prompt by driving a HostRun. Most tests start a tourist who finished the
 * guide in the lobby, with the daily-task summary dismissed and the server-held account changed
 * first. Results come from the printed UI tree, the log and the server data file.
 * FlyingDiamondTests instead steps engine frames in this process and counts event callbacks.
 */
using System.Text.Json.Nodes;
using static Game.Tests.HostRun;
using static Game.Tests.LoginTests;

namespace Game.Tests;

public class MainPanelTests
{
	const string Main = "gui_root/main/MainPanel";
	const string Res = Main + "/main_resource";
	const string Btns = Main + "/main_function/panel_btn_function";
	const string Tip = "gui_root/tip/MainBtnTipPanel";
	// the player first dismisses the daily-task summary that covers the lobby after login
	const string Dismiss = "click gui_root/tip/DailytaskTipsPanel\nwait 0.5\n";

	/// <summary>A tourist who finished the tutorial, with the account changed as given, in the lobby after the commands.</summary>
	static string Lobby(HostRun host, Action<JsonObject> change, string commands) => host.InLobby(Dismiss + commands, change);

	/// <summary>Output after the last time the given command line was run.</summary>
	static string Last(string output, string command) => output[output.LastIndexOf("> " + command + "\n")..];

	/// <summary>
	/// Builds questconfig as a JSON string, not a nested object: Stars(3, 0) gives
	/// {"continuewintimes":3,"continuewinrewards":0,"changedailyquesttime":""}.
	/// </summary>
	static string Stars(int stars, int taken) =>
		"{\"continuewintimes\":" + stars + ",\"continuewinrewards\":" + taken + ",\"changedailyquesttime\":\"\"}";

	/// <summary>
	/// Parsing fails if the file or its feedback list is missing, so the Assert.Empty in the
	/// empty-feedback test also needs the list to exist.
	/// </summary>
	static JsonArray Feedback(HostRun host) =>
		JsonNode.Parse(File.ReadAllText(Path.Combine(host.Data, "server_accounts.json")))["feedback"].AsArray();

	/// <summary>
	/// The leaderboard page hides the resource bar and the friend tip; a left swipe brings back the
	/// hall page, shown by which buttons carry the selected sprite.
	/// </summary>
	[Fact]
	public void TheBottomButtonsAndSwipesSwitchTheLobbyPage()
	{
		var output = new HostRun().InLobby(Dismiss + "click " + Btns + "/bt_leaderboard\nwait 1\nshow " + Main + "\nswipe left\nwait 1\nshow " + Btns
			+ "\nclick " + Btns + "/bt_daily\nwait 1\nshow " + Btns + "/bt_daily");
		var rank = After(output, "show " + Main);
		Assert.Contains("bt_leaderboard [btn_select]", rank);
		Assert.DoesNotContain("main_resource", rank);
		Assert.DoesNotContain("FriendTip", rank);
		var hall = After(output, "show " + Btns);
		Assert.Contains("bt_leaderboard [btn_normal]", hall);
		Assert.Contains("bt_hall [btn_select]", hall);
		Assert.Contains("bt_daily [btn_select]", After(output, "show " + Btns + "/bt_daily"));
	}

	/// <summary>
	/// Clicking the score bar opens its tip, clicking the tip closes it, and the gold bar then
	/// opens its own. The trailing slash on the last show makes it a different command line, so
	/// After finds it apart from the first.
	/// </summary>
	[Fact]
	public void AResourceBarShowsItsTipUntilClicked()
	{
		var output = new HostRun().InLobby(Dismiss + "click " + Res + "/bar_score\nwait 0.5\nshow gui_root/tip\nclick " + Tip + "\nwait 0.5\nshow " + Tip
			+ "\nclick " + Res + "/bar_gold\nwait 0.5\nshow gui_root/tip/");
		Assert.Contains("MainBtnTipPanel\n    img_bg\n      Text \"" + Local("Main.Score") + "\"", After(output, "show gui_root/tip"));
		Assert.Contains("! no active object " + Tip, After(output, "show " + Tip));
		Assert.Contains("Text \"" + Local("Main.Gold") + "\"", After(output, "show gui_root/tip/"));
	}

	/// <summary>
	/// Three stars with no chest taken: the full chest shows, and a click plays the chest tip and a
	/// flying diamond. After three seconds the diamond is gone, diamonds read 60 (50 plus 10), the
	/// stars reset and the first chest shows, and the server records one chest taken.
	/// </summary>
	[Fact]
	public void ThreeStarsOpenTheChestAndItsDiamondsFlyToTheBar()
	{
		var host = new HostRun();
		var output = Lobby(host, a => a["questconfig"] = Stars(3, 0), "show " + Res + "/bar_taskreward\nclick " + Res + "/bar_taskreward\nwait 1\nshow gui_root/tip\nwait 3\nshow "
			+ Res + "\nshow gui_root/tip/imgDiamond");
		Assert.Contains("img_box_2", After(output, "show " + Res + "/bar_taskreward"));
		var flying = After(output, "show gui_root/tip");
		Assert.Contains("DailyTaskChestTips\n    chest_anim\n    Text \"" + Local("UI.ChestGet") + "\"", flying);
		Assert.Contains("imgDiamond", flying);
		var after = After(output, "show " + Res);
		Assert.Contains("bar_diamond\n    Text \"60\"", after);
		Assert.Contains("img_star0 [icon_star_bg]", after);
		Assert.Contains("img_box\n      img_box_1\n", after);
		Assert.Contains("! no active object gui_root/tip/imgDiamond", output);
		Assert.Equal(60, (int)host.Account()["cash"]);
		Assert.Contains("\"continuewinrewards\":1", (string)host.Account()["questconfig"]);
	}

	/// <summary>
	/// One star is too few, and three taken out of three means full; each click only shows a text
	/// tip and leaves cash at 50. The second case edits the data file and logs in again, so the
	/// lobby reads the new questconfig.
	/// </summary>
	[Fact]
	public void WithTooFewStarsOrEveryChestTakenTheChestOnlyShowsATip()
	{
		var host = new HostRun();
		const string Claim = "click " + Res + "/bar_taskreward\nwait 1\nshow gui_root/tip";
		var output = Lobby(host, a => a["questconfig"] = Stars(1, 0), Claim);
		var tip = After(output, "show gui_root/tip");
		Assert.Contains("Text \"" + Local("Main.Box") + "\"", tip);
		Assert.DoesNotContain("DailyTaskChestTips", tip);
		host.SetAccount(a => a["questconfig"] = Stars(3, 3));
		tip = After(host.Run(HostRun.TouristLogin + "\n" + Dismiss + Claim), "show gui_root/tip");
		Assert.Contains("Text \"" + Local("Main.BoxFull") + "\"", tip);
		Assert.DoesNotContain("DailyTaskChestTips", tip);
		Assert.Equal(50, (int)host.Account()["cash"]);
	}

	/// <summary>
	/// At level 3 with 300 of 300 exp the upgrade button is active. A warning box must be confirmed
	/// before the level rises to 4 with 0 of 400 exp. The bars then show gold 1300 (1000 plus 300)
	/// and diamonds 80 (50 plus 30).
	/// </summary>
	[Fact]
	public void AtFullExpTheLevelUpPanelRaisesTheLevelAfterTheFullTaskListWarning()
	{
		const string Panel = "gui_root/tip/LevelUpgradePanel";
		var host = new HostRun();
		var output = Lobby(host, a => { a["level"] = 3; a["exp"] = 300; }, "click " + Res + "/bg_player_exp\nwait 0.5\nshow " + Panel + "\nclick " + Panel
			+ "/bg/upgrade\nwait 0.5\nshow gui_root/cover\nclick gui_root/cover/MsgboxPanel/img_bg/bt_ensure\nwait 1\nshow " + Panel + "\nshow " + Res);
		var before = After(output, "show " + Panel);
		Assert.Contains("level \"3\"", before);
		Assert.Contains("expText \"300/300\"", before);
		Assert.Contains("upgrade [btn_normal]", before);
		Assert.Contains("txt_title \"" + Local("Level.TaskFull") + "\"\n      txt_desc \"" + Local("Level.ContinueUpgrade") + "\"", After(output, "show gui_root/cover"));
		// Last matches the whole echoed line, so this finds the second show of the panel rather
		// than the first.
		var after = Last(output, "show " + Panel);
		Assert.Contains("level \"4\"", after);
		Assert.Contains("expText \"0/400\"", after);
		var bar = After(output, "show " + Res);
		Assert.Contains("txt_level \"4\"", bar);
		Assert.Contains("bar_gold\n    Text \"1300\"", bar);
		Assert.Contains("bar_diamond\n    Text \"80\"", bar);
		Assert.Equal(4, (int)host.Account()["level"]);

		// the last row's exp raises the level to the top one, which has no row
		host.SetAccount(a => { a["level"] = 10; a["exp"] = 99999999; });
		output = host.Run(TouristLogin + "\n" + Dismiss + "click " + Res + "/bg_player_exp\nwait 0.5\nclick " + Panel + "/bg/upgrade\nwait 1\nshow " + Panel);
		var top = After(output, "show " + Panel);
		Assert.Contains("level \"11\"", top);
		Assert.Contains("expText \"0/1\"", top);
		Assert.DoesNotContain("reward", top);
		Assert.DoesNotContain("upgrade [", top);
		Assert.Contains("levelup_eff", top);
		Assert.DoesNotContain("[Error]", output);
	}

	/// <summary>
	/// 50 exp is not enough to upgrade, so the level bar shows only its tip and the level stays 1.
	/// </summary>
	[Fact]
	public void WithTooLittleExpTheLevelBarOnlyShowsATip()
	{
		var host = new HostRun();
		var output = Lobby(host, a => a["exp"] = 50, "click " + Res + "/bg_player_exp\nwait 0.5\nshow gui_root/tip");
		var tip = After(output, "show gui_root/tip");
		Assert.Contains("Text \"" + Local("Main.LV") + "\"", tip);
		Assert.DoesNotContain("LevelUpgradePanel", tip);
		Assert.Equal(1, (int)host.Account()["level"]);
	}

	/// <summary>
	/// Either add button opens the shop on the gold tab; the diamond one reselects that tab even
	/// after the player has moved to the tank tab.
	/// </summary>
	[Fact]
	public void TheAddButtonsOpenTheShopOnTheGoldTab()
	{
		var output = new HostRun().InLobby(Dismiss + "click " + Res + "/bar_gold/btn_add\nwait 1\nshow " + Btns + "/bt_shop\nshow ShopPanel\nclick ShopPanel/bt_type_tank\nwait 0.5\nclick "
			+ Res + "/bar_diamond/btn_add\nwait 1\nshow ShopPanel/bt_type_gold");
		Assert.Contains("bt_shop [btn_select]", After(output, "show " + Btns + "/bt_shop"));
		var shop = After(output, "show ShopPanel");
		Assert.Contains("bt_type_gold [btn_gold_select_cn]", shop);
		Assert.Contains("bg_storeGold", shop);
		Assert.DoesNotContain("bg_storeTank", shop);
		Assert.Contains("bt_type_gold [btn_gold_select_cn]", After(output, "show ShopPanel/bt_type_gold"));
	}

	/// <summary>
	/// Joining a room and then going to the shop shows a right-hand hint back to the room, and its
	/// button reselects the hall page. From the leaderboard the left-hand hint does the same, after
	/// which no hint remains.
	/// </summary>
	[Fact]
	public void TheBackToRoomHintsReturnToTheRoomPage()
	{
		var output = new HostRun().InLobby(Dismiss + "click HallPanel/bg_room/room_list/room_item\nwait 2\nclick " + Btns + "/bt_shop\nwait 1\nshow " + Main + "/backroom_tips\nclick "
			+ Main + "/backroom_tips/BackRoom_tips_right/Button\nwait 1\nshow " + Btns + "/bt_hall\nclick " + Btns + "/bt_leaderboard\nwait 1\nclick "
			+ Main + "/backroom_tips/BackRoom_tips_left/Button\nwait 1\nshow " + Main);
		Assert.Contains("backroom_tips\n  BackRoom_tips_right\n    Button", After(output, "show " + Main + "/backroom_tips"));
		Assert.Contains("bt_hall [btn_select]\n  img_hall [txt_room_cn]", After(output, "show " + Btns + "/bt_hall"));
		// No click from the room join onward may miss its target.
		Assert.DoesNotContain("! no active object", output[output.IndexOf("> click HallPanel")..]);
		var back = After(output, "show " + Main);
		Assert.Contains("bt_hall [btn_select]", back);
		Assert.DoesNotContain("BackRoom_tips", back);
	}

	/// <summary>
	/// Send is clicked twice on an empty form, which must give one message box, not two, and send
	/// nothing to the server.
	/// </summary>
	[Fact]
	public void EmptyFeedbackIsNotSent()
	{
		var host = new HostRun();
		var output = host.InLobby(Dismiss + "click " + Btns + "/bt_set\nwait 0.5\nclick gui_root/tip/FeedbackPanel/SendBtn\nclick gui_root/tip/FeedbackPanel/SendBtn\nwait 0.5\nshow gui_root/cover");
		var box = After(output, "show gui_root/cover");
		Assert.Contains("txt_desc \"" + Local("Feedback.ContentIsNull") + "\"", box);
		Assert.Single(box.Split('\n'), l => l.Trim() == "MsgboxPanel");
		Assert.Empty(Feedback(host));
	}

	/// <summary>
	/// The server stores feedback as the device id, the email in angle brackets, a colon and the
	/// text. Closing the success box hides the form, and reopening it shows the email field
	/// emptied.
	/// </summary>
	[Fact]
	public void FeedbackIsSentAndTheFormCleared()
	{
		const string Form = "gui_root/tip/FeedbackPanel";
		var host = new HostRun();
		var output = host.InLobby(Dismiss + "click " + Btns + "/bt_set\nwait 0.5\ntype " + Form + "/EmailInputField me@example.com\ntype ContentInputField More maps please\nclick "
			+ Form + "/SendBtn\nwait 0.5\nshow gui_root/cover\nclick gui_root/cover/MsgboxPanel/img_bg/bt_ok\nwait 0.5\nshow " + Form + "\nclick " + Btns + "/bt_set\nwait 0.5\nshow "
			+ Form + "/EmailInputField\nclick " + Form + "/FacebookBtn\nwait 0.5");
		Assert.Contains("txt_desc \"" + Local("Feedback.SeedSuccess") + "\"", After(output, "show gui_root/cover"));
		Assert.Contains("! no active object " + Form, After(output, "show " + Form));
		Assert.Contains("EmailInputField input=\"\"", After(output, "show " + Form + "/EmailInputField"));
		Assert.Equal(host.Device + " <me@example.com>: More maps please", (string)Feedback(host).Single());
		Assert.Contains("Application.OpenURL http://weibo.com/", After(output, "click " + Form + "/FacebookBtn"));
	}

	/// <summary>
	/// Without Dismiss the summary is visible right after login, listing the tasks with their
	/// progress, and one click on it hides it.
	/// </summary>
	[Fact]
	public void TheDailyTaskSummaryShowsAfterLoginUntilClicked()
	{
		var output = new HostRun().InLobby("show gui_root/tip\nclick gui_root/tip/DailytaskTipsPanel\nwait 0.5\nshow gui_root/tip/");
		var summary = After(output, "show gui_root/tip");
		Assert.Contains("DailytaskTipsPanel", summary);
		Assert.Contains("daily_task_item2", summary);
		Assert.Contains("txt_progress \"0/1\"", summary);
		Assert.DoesNotContain("DailytaskTipsPanel", After(output, "show gui_root/tip/"));
	}

	/// <summary>
	/// Confirming the quit box logs Application.Quit, and the host runs no further command, so the
	/// echo of the next wait never appears.
	/// </summary>
	[Fact]
	public void EscapeAsksAndTheConfirmEndsTheGame()
	{
		var output = new HostRun().InLobby(Dismiss + "key Escape\nwait 0.5\nshow gui_root/cover\nclick gui_root/cover/MsgboxPanel/img_bg/bt_ensure\nwait 1\nshow");
		Assert.Contains("txt_desc \"" + Local("Common.EscGame") + "\"", After(output, "show gui_root/cover"));
		Assert.Contains("[Log] Application.Quit", output);
		Assert.DoesNotContain("> wait 1", output);
	}
}

/// <summary>A reward's flying diamond, run in this process on the engine stand-in.</summary>
[Collection("host in this process")]
public class FlyingDiamondTests
{
	/// <summary>
	/// Counts event deliveries. It is registered by the method name as a string, so that string and
	/// onPaid must match.
	/// </summary>
	public class Payouts
	{
		public int paid;
		public void onPaid(ulong total) => paid++;
	}

	/// <summary>
	/// Three diamonds are made, each in its own frame, and the count must be three, one per
	/// diamond, even in frames that run two physics steps.
	/// </summary>
	[Fact]
	public void ADiamondAtTheBarPaysOutOnceEvenInAFrameOfTwoPhysicsSteps()
	{
		var money = new UnityEngine.GameObject("money").AddComponent<MoneyAnimMgr>();
		var payouts = new Payouts();
		KBEngine.Event.registerOut("eventDiamondIncrease", payouts, "onPaid");
		try
		{
			UnityEngine.Engine.Frame();
			// at 30 frames a second, two frames in three run two physics steps of 0.02 s
			for (int i = 0; i < 3; i++)
			{
				var diamond = new UnityEngine.GameObject("imgDiamond");
				diamond.AddComponent<UnityEngine.Rigidbody2D>();
				diamond.AddComponent<DiamondCreateCtrl>().setInitData(UnityEngine.Vector3.zero, 7, UnityEngine.Vector2.zero, 0);
				UnityEngine.Engine.Frame();
			}
			// Delivers the queued out-events to the registered Payouts before the count is read.
			KBEngine.Event.processOutEvents();
			Assert.Equal(3, payouts.paid);
		}
		finally
		{
			// Deregistering keeps this Payouts from receiving events raised by later tests in the
			// same process; the money object is destroyed for the same reason.
			KBEngine.Event.deregisterOut(payouts);
			UnityEngine.Object.DestroyImmediate(money.gameObject);
		}
	}
}
