/*
 * Plays the leaderboard and daily-task pages through a HostRun, reusing ShopTests' paths, lobby
 * helper and Shown to pick out each show's output. Tasks are seeded through WithTasks, which
 * writes the server's task string and stamps it with today's UTC date. Each test reads back the
 * stored string to check what the server kept.
 */
using System.Text.Json.Nodes;

namespace Game.Tests;

/// <summary>The leaderboard and the daily tasks, as the player uses them.</summary>
public class RankTaskTests
{
	const string Tasks = "DailyTaskPanel/task_bg/img_bg/";
	const string OpenTasks = "click " + ShopTests.Main + "bt_daily\nwait 1";

	/// <summary>The account's daily tasks as the server keeps them ("key:taskID:progress;…"), given today.</summary>
	static Action<JsonObject> WithTasks(string tasks) => a =>
	{
		a["dailyTasks"] = tasks;
		// Stamped with today's date so that the seeded tasks are the current day's.
		a["taskDay"] = DateTime.UtcNow.ToString("yyyyMMdd");
	};

	/// <summary>
	/// With score 1300 the all-players tab lists five rows: one bot first at 1500, the player
	/// second and another bot fifth. The friends tab lists the player alone, in first place.
	/// </summary>
	[Fact]
	public void TheLeaderboardShowsEveryoneAndTheFriendsByScore()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, a => a["score"] = 1300,
			"click " + ShopTests.Main + "bt_leaderboard\nwait 1\nshow RankPanel\nclick RankPanel/bg_rank/bt_page2\nwait 1\nshow RankPanel");
		var everyone = ShopTests.Shown(output, "RankPanel");
		Assert.Contains("bt_page1 [tab_select]", everyone);
		// Splitting on the row names leaves the text before the first row as element 0, which
		// Skip(1) drops, so each remaining element is one row.
		var rows = System.Text.RegularExpressions.Regex.Split(everyone, @"rank_item_\d+").Skip(1).ToList();
		Assert.Equal(5, rows.Count);
		var ann = rows.Single(r => r.Contains("txt_name \"Bot-Ann\""));
		Assert.Contains("txt_order \"1\"", ann);
		Assert.Contains("bg_ranking [order1]", ann);
		Assert.Contains("txt_score \"1500\"", ann);
		var mine = rows.Single(r => r.Contains("[self_bg]"));
		Assert.Contains("txt_order \"2\"", mine);
		Assert.Contains("txt_score \"1300\"", mine);
		Assert.Contains("txt_order \"5\"", rows.Single(r => r.Contains("txt_name \"Bot-Dee\"")));

		var friends = ShopTests.Shown(output, "RankPanel", 1);
		Assert.Contains("bt_page2 [tab_select]", friends);
		rows = System.Text.RegularExpressions.Regex.Split(friends, @"rank_item_\d+").Skip(1).ToList();
		Assert.Single(rows);
		Assert.Contains("[self_bg]", rows[0]);
		Assert.Contains("txt_order \"1\"", rows[0]);
		Assert.DoesNotContain("txt_ordertrun", rows[0]);
	}

	/// <summary>
	/// The first task is complete (progress 1). Clicking it sends a diamond flying and removes the
	/// row, diamonds go from 50 to 60, and the server drops the 1000 entry from the stored string.
	/// </summary>
	[Fact]
	public void AFinishedTaskPaysItsDiamondsOnce()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, WithTasks("1000:1:1;1001:2:0;1002:4:0;"),
			OpenTasks + "\nshow " + Tasks + "daily_task_item0\nclick " + Tasks + "daily_task_item0\nwait 0.3\nshow gui_root/tip\nshow DailyTaskPanel\nwait 4\nshow DailyTaskPanel\nshow " + ShopTests.Resources + "bar_diamond");
		var finished = ShopTests.Shown(output, Tasks + "daily_task_item0");
		Assert.Contains("txt_progress \"已完成\"", finished);
		Assert.Contains("img_task_complete", finished);
		Assert.Contains("imgDiamond", ShopTests.Shown(output, "gui_root/tip"));
		Assert.DoesNotContain("daily_task_item0", ShopTests.Shown(output, "DailyTaskPanel"));
		var after = ShopTests.Shown(output, "DailyTaskPanel", 1);
		Assert.DoesNotContain("打一场", after);
		Assert.Contains("赢一场", after);
		Assert.Contains("Text \"60\"", ShopTests.Shown(output, ShopTests.Resources + "bar_diamond"));
		Assert.Equal(60, (int)run.Account()["cash"]);
		Assert.Equal("1001:2:0;1002:4:0;", (string)run.Account()["dailyTasks"]);
	}

	/// <summary>
	/// Swapping the second task puts task 3, at 0 of 3, in task 2's slot, and questconfig records
	/// today's date.
	/// </summary>
	[Fact]
	public void ATaskIsSwappedOnceADay()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, WithTasks("1000:1:0;1001:2:0;1002:4:0;"),
			OpenTasks + "\nclick " + Tasks + "daily_task_item1/bt_change\nwait 1\nshow DailyTaskPanel");
		var panel = ShopTests.Shown(output, "DailyTaskPanel");
		Assert.Contains("txt_tank \"打三场\"", panel);
		Assert.Contains("txt_progress \"0/3\"", panel);
		Assert.DoesNotContain("赢一场", panel);
		Assert.Equal("1000:1:0;1001:3:0;1002:4:0;", (string)run.Account()["dailyTasks"]);
		Assert.Contains(DateTime.UtcNow.ToString("yyyyMMdd"), (string)run.Account()["questconfig"]);
	}

	/// <summary>
	/// Clicking the third task at 1 of 2 pays nothing. After one swap of the first task the swap
	/// buttons are gone, and they stay gone on a fresh login the same day; the stored string shows
	/// that task 1 became 3.
	/// </summary>
	[Fact]
	public void AnUnfinishedTaskPaysNothingAndASecondSwapTheSameDayIsNotOffered()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, WithTasks("1000:1:0;1001:2:0;1002:4:1;"),
			OpenTasks + "\nclick " + Tasks + "daily_task_item2\nwait 1\nclick " + Tasks + "daily_task_item0/bt_change\nwait 1\nshow DailyTaskPanel\nshow " + ShopTests.Resources + "bar_diamond");
		Assert.Contains("Text \"50\"", ShopTests.Shown(output, ShopTests.Resources + "bar_diamond"));
		Assert.DoesNotContain("bt_change", ShopTests.Shown(output, "DailyTaskPanel"));
		Assert.Equal(50, (int)run.Account()["cash"]);

		output = run.Run(HostRun.TouristLogin + "\n" + OpenTasks + "\nshow DailyTaskPanel");
		var panel = ShopTests.Shown(output, "DailyTaskPanel");
		Assert.DoesNotContain("bt_change", panel);
		Assert.Contains("txt_progress \"1/2\"", panel);
		Assert.StartsWith("1000:3:0;1001:2:0;1002:4:1;", (string)run.Account()["dailyTasks"]);
	}

	/// <summary>
	/// Two entries share the key 1000, and the tip must still list all three tasks in order.
	/// </summary>
	[Fact]
	public void TheLoginTipListsEveryTaskEvenWhenTwoShareTheirDate()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, WithTasks("1000:1:0;1000:2:0;1002:4:0;"), "show gui_root/tip/DailytaskTipsPanel");
		var tip = ShopTests.Shown(output, "gui_root/tip/DailytaskTipsPanel");
		Assert.Contains("daily_task_item0\n        txt_tank \"打一场\"", tip);
		Assert.Contains("daily_task_item1\n        txt_tank \"赢一场\"", tip);
		Assert.Contains("daily_task_item2\n        txt_tank \"用道具\"", tip);
	}

	/// <summary>
	/// One battle in which the player uses the slot-1 item and gives up raises task 1 to done and
	/// task 4 to 1 of 2, and leaves task 2 at 0 of 1.
	/// </summary>
	[Fact]
	public void TheTasksAdvanceAsThePlayerPlays()
	{
		var run = new HostRun();
		var output = ShopTests.InLobby(run, a =>
		{
			WithTasks("1000:1:0;1001:2:0;1002:4:0;")(a);
			a["package"] = "{\"1\":{\"item\":101},\"2\":{\"item\":0},\"3\":{\"item\":0},\"4\":{\"item\":0}}";
		}, ShopTests.BattleUsingAnItem + "\n" + OpenTasks + "\nshow DailyTaskPanel");
		var panel = ShopTests.Shown(output, "DailyTaskPanel");
		Assert.Contains("daily_task_item0\n        txt_tank \"打一场\"", panel);
		Assert.Contains("txt_progress \"已完成\"", panel);
		Assert.Contains("txt_progress \"0/1\"", panel);
		Assert.Contains("txt_progress \"1/2\"", panel);
		Assert.Equal("1000:1:1;1001:2:0;1002:4:1;", (string)run.Account()["dailyTasks"]);
	}
}
