namespace Game.Tests;

/// <summary>
/// The battle, played from the lobby as a player plays it: join Bot-Ann's room, get ready, and the bot's owner
/// rule starts the game. Bot-Ann has the first turn (she moves, fires at the player's place: her shell bursts 0.5 short
/// of it, 0.56 from the tank's hurt centre: 300 x (1 - 0.56 / 3) = 244), the player's turn begins about 15 s after the ready click.
/// </summary>
public class BattleTests
{
	const string Start = "click HallPanel/bg_room/room_list/room_item\nwait 2\nclick RoomInfoPanel/bg_room_pew/bt_ready\nwait 10\n";

	/// <summary>A lobby account (changed first by <paramref name="account"/>) that starts the battle, runs <paramref name="botTurn"/>
	/// (one second) in the bot's first turn and <paramref name="commands"/> in its own first turn.</summary>
	static string Battle(HostRun run, string commands, Action<System.Text.Json.Nodes.JsonObject> account = null, string botTurn = "wait 1")
	{
		run.Run(HostRun.TouristLogin);
		run.SetAccount(a =>
		{
			a["hasFinishGuide"] = 1;
			account?.Invoke(a);
		});
		return run.Run(HostRun.TouristLogin + "\n" + Start + botTurn + "\nwait 5\n" + commands);
	}

	/// <summary>The output after the last line that starts with <paramref name="marker"/>.</summary>
	static string After(string output, string marker) => output[output.LastIndexOf(marker)..];

	[Fact]
	public void EnteringTheBattleShowsItsPanelsAndTheBotPlaysItsTurn()
	{
		var output = Battle(new HostRun(), "show\nshow tank_1\nshow hit_tip(Clone)\nshow stage_fog(Clone)");
		Assert.Contains("结束加载场景 Prefabs/Scenes/Stage_1.prefab", output);
		Assert.Contains("ControlPanel", output);
		Assert.Contains("GameChatPanel", output);
		Assert.Contains("Text \"2/2\"", output);                       // the minimap counts both tanks
		Assert.Contains("    bt_power\n", output);                      // the player's turn: the power button is on
		Assert.Matches("txt_countdown \"1[0-5]\"", output);
		Assert.Contains("txt_name \"<color=#F85151>Bot-Ann</color>\"", output);   // the bot's head bar
		Assert.Contains("Text \"244\"", output);                        // the bot's shot hit the player
		Assert.Contains("sl_hp slider=0.76", output);
		Assert.Contains("stage_fog(Clone)", After(output, "> show stage_fog(Clone)"));   // the desert's fog
		Assert.DoesNotContain("[Error]", output);
	}

	[Fact]
	public void MoveAimSwitchTheShellAndFire()
	{
		var output = Battle(new HostRun(),
			"press ControlPanel/bg_remote/bt_left\nwait 1\nrelease ControlPanel/bg_remote/bt_left\n" +
			"press ControlPanel/bg_remote/bt_up\nwait 1\nrelease ControlPanel/bg_remote/bt_up\n" +
			"press ControlPanel/bg_remote/bt_down\nrelease ControlPanel/bg_remote/bt_down\n" +
			"press ControlPanel/bt_maingun\nrelease ControlPanel/bt_maingun\nwait 0.5\nshow ControlPanel\n" +
			"press ControlPanel/bg_power/bt_power\nwait 1\nrelease ControlPanel/bg_power/bt_power\nwait 0.5\nshow ControlPanel\nwait 4\nshow RoundPanel");
		var aimed = After(output, "> show ControlPanel\n");
		var before = output[output.IndexOf("> show ControlPanel\n")..output.LastIndexOf("> show ControlPanel\n")];
		Assert.Matches("sl_mp slider=0\\.[6-8]", before);              // moving used some of the move budget
		Assert.Contains("txt_angle \"79°\"", before);                   // held up to the tank's 80°, one step down
		Assert.Contains("bullet_icon [icon_gun_1002]", before.Split("bt_vicegun")[0]);   // the vice gun is on
		Assert.Matches("sl_lastsp slider=0\\.5", aimed);                // one second of power
		Assert.Contains("bt_power (disabled)", aimed);
		Assert.Contains("turn_begin\n    enemy", After(output, "> show RoundPanel"));   // the shot ended the turn
		Assert.DoesNotContain("[Error]", output);
	}

	[Fact]
	public void TheTurnPassesOnTimeOutAndByTheButton()
	{
		var output = Battle(new HostRun(), "wait 1\nshow RoundPanel\nwait 16\nshow ControlPanel/bg_power\nwait 14\nshow ControlPanel/bg_power\n" +
			"click ControlPanel/bg_power/bg_next_turn/bt_next_turn\nwait 2\nshow ControlPanel/bg_power");
		Assert.Matches("txt_countdown \"1[0-4]\"", output.Split("> show RoundPanel")[1]);
		var shows = output.Split("> show ControlPanel/bg_power");
		Assert.Contains("bt_power (disabled)", shows[1]);                // 15 s later the countdown gave the turn away
		Assert.DoesNotContain("(disabled)", shows[2]);                   // the player's next turn
		Assert.Contains("bt_next_turn (disabled)", shows[3]);            // the next-turn button ended it
	}

	[Fact]
	public void AnItemIsFiredInTheTurnOnlyAndLeavesTheBag()
	{
		var run = new HostRun();
		var output = Battle(run, "click ControlPanel/bt_useitem1\npress ControlPanel/bg_power/bt_power\nwait 0.6\nrelease ControlPanel/bg_power/bt_power\n" +
			"wait 8\nshow hit_tip(Clone)", a => a["package"] = "{\"1\":{\"item\":101},\"2\":{\"item\":102}}",
			"click ControlPanel/bt_useitem0\nwait 1");          // the bot's turn: nothing happens
		Assert.Contains("Text \"258\"", After(output, "> show hit_tip(Clone)"));   // the gun shell's late next turn left Bot-Ann her shot
		var package = (string)run.Account()["package"];
		Assert.Contains("\"1\":{\"item\":101}", package);
		Assert.Contains("\"2\":{\"item\":0}", package);
	}

	[Fact]
	public void ChatInTheBattleReachesEveryoneButNotTwiceInThreeSeconds()
	{
		var output = Battle(new HostRun(), "type GameChatPanel/input_chat hello all\nwait 1\ntype GameChatPanel/input_chat again\nwait 1\nshow GameChatPanel");
		Assert.Contains("<color=#8CD8FF>hello all</color>", output);
		Assert.DoesNotContain("again</color>", output);
	}

	[Fact]
	public void GivingUpLosesAndTheResultsLeadBackToTheRoom()
	{
		var run = new HostRun();
		// the bot's turn: the quit button is greyed, but its press still reaches the game, which gives up at once
		var output = Battle(run, "show gui_root/tip\n" +
			"click BalancePanel/bg_panel/info_list/balance_info(Clone)/btn_add_friend\nwait 2\nclick BalancePanel/bt_close\nwait 5\nshow",
			null, "show ControlPanel/bt_quit\npress ControlPanel/bt_quit\nrelease ControlPanel/bt_quit");
		Assert.Contains("bt_quit (disabled)", output);
		var results = After(output, "> show gui_root/tip");
		Assert.Contains("Music_Defeat", output);
		var rows = results.Split("balance_info(Clone)");
		Assert.Contains("txt_name \"Bot-Ann\"", rows[1]);
		Assert.Contains("img_status [balance_win]", rows[1]);
		Assert.Contains("txt_delta_exp \"+50\"", rows[1]);
		Assert.Contains("btn_add_friend", rows[1]);
		Assert.Contains("img_status [balance_lost]", rows[2]);
		Assert.Contains("txt_delta_coins \"+30\"", rows[2]);
		Assert.DoesNotContain("btn_add_friend", rows[2]);               // no friend button on the player's own row
		var lobby = After(output, "> show\n");
		Assert.Contains("txt_roomname \"Bot-Ann's room\"", lobby);   // back in the room
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(lobby, @"\n +MainPanel\n"));   // the lobby entered again, once
		Assert.DoesNotContain("ControlPanel", lobby);
		var account = run.Account();
		Assert.Equal(990, (int)account["score"]);
		Assert.Equal(20, (int)account["exp"]);
		Assert.Equal(1030, (int)account["money"]);
		var accounts = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(run.Data, "server_accounts.json")))["accounts"].AsArray();
		var ann = (long)accounts.First(a => (string)a["account"] == "bot:ann")["dbid"];
		Assert.Contains(account["friends"].AsArray(), f => (long)f["dbid"] == ann);   // the add-friend button
	}

	[Fact]
	public void SnowFallsOnTheGrasslandOfBotBobsRoom()
	{
		var output = new HostRun().InLobby("click img_lock\nwait 1\ntype RoomInputPanel/img_bg/input_content 123\nclick RoomInputPanel/img_bg/bt_ok\nwait 1\n" +
			"click RoomInfoPanel/bg_room_pew/bt_ready\nwait 16\nshow node_root\nshow ControlPanel/sl_wind\nshow hit_tip(Clone)\nshow stage_fog(Clone)");
		Assert.InRange(After(output, "> show node_root").Split("stage_snow(Clone)").Length - 1, 1, 30);   // snow falls, at most maxWindNodeNum flakes
		Assert.Contains("sl_wind_l slider=-0.4", output);                    // the second turn's wind, -1.5
		Assert.Contains("Text \"244\"", output);                           // Bot-Bob's shot hit the player
		Assert.Contains("! no active object stage_fog(Clone)", output);
		Assert.DoesNotContain("[Error]", output);
	}

	[Fact]
	public void ShotsAndABombWinTheBattleInTheOwnRoomAgainstBotCid()
	{
		// the player's own room: Bot-Cid sits down in camp 2 and gets ready, the owner starts and has the first turn;
		// the winds of the player's turns are 1, 0.5, -2.5 (ServerBattle.cs WINDS); Bot-Cid's shells dig the player ever
		// deeper into a hole, so in the third turn the player drives down to its floor, lowers the gun to 67° and sends
		// a full-power shell and the huge bomb after it into the head wind: 266 + 277 + 255 + 346 hp off Bot-Cid's 1000
		const string Up = "press ControlPanel/bg_remote/bt_up\nwait 1\nrelease ControlPanel/bg_remote/bt_up\n";
		static string Fire(string hold) => "press ControlPanel/bg_power/bt_power\nwait " + hold + "\nrelease ControlPanel/bg_power/bt_power\n";
		var down = string.Concat(Enumerable.Repeat("press ControlPanel/bg_remote/bt_down\nrelease ControlPanel/bg_remote/bt_down\n", 13));
		var run = new HostRun();
		var output = run.InLobby("click HallPanel/bg_room/bt_createroom\nclick CreateRoomPanel/bg_notice/bt_create\nwait 4\n" +
			"click RoomInfoPanel/bg_room_pew/bt_ready\nwait 10\n" + Fire("1") + "wait 2\nshow hit_tip(Clone)\nwait 10\n" + Up + Fire("1.05") +
			"wait 12\npress ControlPanel/bg_remote/bt_right\nwait 1\nrelease ControlPanel/bg_remote/bt_right\n" + down + Fire("2.2") +
			"click ControlPanel/bt_useitem0\nwait 4\nshow RoundPanel\nwait 3\nshow gui_root/tip", a => a["package"] = "{\"1\":{\"item\":103}}");
		Assert.Contains("Text \"266\"", After(output, "> show hit_tip(Clone)"));   // a direct hit: 300 x (1 - 0.34 / 3)
		Assert.Contains("turn_end_succeed", After(output, "> show RoundPanel"));
		Assert.Contains("Music_Victory", output);
		var rows = After(output, "> show gui_root/tip").Split("balance_info(Clone)");
		Assert.Contains("img_status [balance_win]", rows[1]);
		Assert.Contains("txt_delta_exp \"+50\"", rows[1]);
		Assert.Contains("txt_name \"Bot-Cid\"", rows[2]);
		Assert.Contains("img_status [balance_lost]", rows[2]);
		var account = run.Account();
		Assert.Equal(1020, (int)account["score"]);
		Assert.Equal(1100, (int)account["money"]);
		Assert.DoesNotContain("[Error]", output);
	}

	[Fact]
	public void AMoveAndADropInTheBattleReconnectAndTheBattleGoesOn()
	{
		// the player drives down to the floor of the crater of Bot-Ann's first shot, then the connection drops
		var output = Battle(new HostRun(), "press ControlPanel/bg_remote/bt_left\nwait 1\nrelease ControlPanel/bg_remote/bt_left\n" +
			"drop\nwait 6\nshow\nwait 20\nshow ControlPanel/sl_hp");
		Assert.Contains("连接状态： True", output);
		Assert.Contains("ControlPanel", After(output, "> show\n"));
		Assert.Contains("sl_hp slider=0.51", output);                    // her second shot, at the new place: 244 again
		Assert.DoesNotContain("[Error]", output);
	}
}
