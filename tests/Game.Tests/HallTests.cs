/*
 * Tests the room hall and the room screen by driving the host program with scripted text commands
 * and checking what it prints. Each test builds a command script and hands it to Lobby. Lobby logs
 * a tourist in once so its account exists, edits that account (and any friend bots) in
 * server_accounts.json, then starts a second process that logs in again and runs the script.
 * Assertions slice the printed output with After, which looks for the echo of an exact command
 * line, so each "show" in an assertion must be spelled exactly as in its script. Waits give
 * asynchronous replies time to arrive before the next show.
 */
using static Game.Tests.HostRun;
using System.Text.Json.Nodes;

namespace Game.Tests;

/// <summary>The hall of rooms and the room, played through their panels against the server stand-in and its bots.</summary>
public class HallTests
{
	/// <summary>
	/// Panel prefixes end in "/" so an element name can be appended directly, as in Hall +
	/// "bt_refresh".
	/// </summary>
	const string Hall = "HallPanel/bg_room/";
	const string Room = "RoomInfoPanel/bg_room_pew/";
	const string Tanks = "RoomInfoPanel/select_tank/";
	/// <summary>
	/// With no suffix the path takes the first row; a "#2" suffix, as in the next constant, takes
	/// the second match.
	/// </summary>
	const string AnnsRoom = Hall + "room_list/room_item";
	// the second row: the room with a password (Bot-Bob's)
	const string LockedRoom = Hall + "room_list/room_item#2";
	/// <summary>
	/// Message boxes and the number/password input are separate panels, so their buttons are
	/// addressed from their own roots, not from the hall.
	/// </summary>
	const string Msgbox = "MsgboxPanel/img_bg/";
	const string Input = "RoomInputPanel/img_bg/";

	/// <summary>
	/// Seat(1) gives "RoomInfoPanel/bg_room_pew/player_list/player_item1/img_bg"; seat 0 is the
	/// first slot.
	/// </summary>
	static string Seat(int i) => Room + "player_list/player_item" + i + "/img_bg";
	/// <summary>
	/// Expands to four command lines: open the search box, type the number, confirm, wait 1 s for
	/// the reply. Run trims each line, so the indentation is harmless.
	/// </summary>
	static string Search(string number) => "click " + Hall + "bt_search\ntype " + Input + "input_content " + number + "\nclick " + Input + "bt_ok\nwait 1";
	/// <summary>
	/// Types into the same input panel that Search uses, so it only works while that panel is open
	/// after a locked room asked for a password.
	/// </summary>
	static string Password(string pwd) => "type " + Input + "input_content " + pwd + "\nclick " + Input + "bt_ok\nwait 1";
	/// <summary>
	/// Opens the create form and submits its defaults; the 2 s wait lets the owner's room open
	/// before the next command.
	/// </summary>
	const string CreateRoom = "click " + Hall + "bt_createroom\nclick CreateRoomPanel/bg_notice/bt_create\nwait 2";
	// the player's own seat -> tank selection -> camp N (img_camp index N-1) -> ok
	static string Camp(int seat, int camp) => "click " + Seat(seat) + "\nclick " + Tanks + "img_camp" + (camp - 1) + "\nclick " + Tanks + "bt_ok\nwait 1";

	/// <summary>A tourist with the tutorial done (and the given account changes) in the lobby after the commands (en_US texts).</summary>
	static string Lobby(HostRun host, string commands, Action<JsonObject> change = null, params string[] friendBots)
	{
		// Lang is passed on every Run, so it must be set before the first login; all asserted
		// texts are the en_US ones.
		host.Lang = "en_US";
		// This first run only makes the host log in, so the account keyed by host.Device exists in
		// the accounts file before it is edited.
		host.Run(HostRun.TouristLogin);
		var path = Path.Combine(host.Data, "server_accounts.json");
		var file = JsonNode.Parse(File.ReadAllText(path));
		var accounts = file["accounts"].AsArray().Select(a => a.AsObject()).ToList();
		// First throws if no record matches the device, which means the first login did not reach
		// the server.
		var me = accounts.First(a => (string)a["account"] == host.Device);
		me["hasFinishGuide"] = 1;
		// Runs after hasFinishGuide is set, so a test's change can still override it.
		change?.Invoke(me);
		// Each name links both records to each other; the friends lists are replaced, not appended
		// to.
		foreach (var name in friendBots)
		{
			var bot = accounts.First(a => (string)a["account"] == name);
			me["friends"] = new JsonArray(new JsonObject { ["dbid"] = (long)bot["dbid"], ["isApply"] = 0, ["applyTime"] = 0 });
			bot["friends"] = new JsonArray(new JsonObject { ["dbid"] = (long)me["dbid"], ["isApply"] = 0, ["applyTime"] = 0 });
		}
		// Written back before the second process starts, so its login reads the edited records.
		File.WriteAllText(path, file.ToJsonString());
		// Only this second run's output is returned, so After never sees the first login's text.
		return host.Run(HostRun.TouristLogin + "\n" + commands);
	}

	[Fact]
	public void TheRefreshListsTheServersRoomsWithTheBotsRooms()
	{
		// The refresh reply arrives asynchronously, hence the wait before showing the list.
		var output = Lobby(new HostRun(), "click " + Hall + "bt_refresh\nwait 1\nshow " + Hall + "room_list");
		var list = After(output, "show " + Hall + "room_list");
		// The expected text includes the show tree's indentation: children of a shown node are
		// printed four spaces deeper per level.
		Assert.Contains("room_item\n    txt_name \"Bot-Ann's room\"\n    txt_num \"1/8\"\n    img_scorelow", list);
		Assert.Contains("room_item\n    txt_name \"Bot-Bob's room\"\n    txt_num \"1/8\"\n    img_lock", list);
		Assert.DoesNotContain("[Error]", output);
	}

	[Fact]
	public void ARoomFromTheListOpensWithItsPlayers()
	{
		// A guest clicking a listed room joins it directly; the 1 s wait lets the room panel open.
		var output = Lobby(new HostRun(), "click " + AnnsRoom + "\nwait 1\nshow " + Room);
		var room = After(output, "show " + Room);
		Assert.Contains("txt_roomID \"101\"", room);
		Assert.Contains("txt_roomname \"Bot-Ann's room\"", room);
		Assert.Contains("bt_ready\n    Text \"Ready\"", room);
		Assert.Contains("player_item0\n      img_bg [player_normal]", room);
		Assert.Contains("txt_name \"Bot-Ann\"", room);
		// The guest is placed in the first free slot, player_item1, after the owner in slot 0.
		Assert.Contains("player_item1\n      img_bg [player_self]", room);
		// a guest has no invite button
		Assert.DoesNotContain("bt_inviteFriend", room);
	}

	[Fact]
	public void ARoomWithAPasswordAsksForItAndRefusesAWrongOne()
	{
		// Sequence: locked room opens the password box, wrong "12" brings a message box, OK
		// dismisses it, the room is clicked again and "123" lets the player in.
		var output = Lobby(new HostRun(), "click " + LockedRoom + "\nwait 1\nshow gui_root/tip/RoomInputPanel\n" + Password("12")
			+ "\nshow gui_root/cover\nclick " + Msgbox + "bt_ok\nclick " + LockedRoom + "\nwait 1\n" + Password("123") + "\nshow " + Room + "bg_room_name");
		Assert.Contains("txt_desc \"Enter the room password\"", After(output, "show gui_root/tip/RoomInputPanel"));
		Assert.Contains("txt_desc \"Cannot enter the room.\"", After(output, "show gui_root/cover"));
		Assert.Contains("Bot-Bob's room", After(output, "show " + Room + "bg_room_name"));
	}

	[Fact]
	public void ARoomOutOfThePlayersScoreRangeCannotBeEntered()
	{
		// the bots' rooms take scores 0..99999
		var output = Lobby(new HostRun(), "click " + AnnsRoom + "\nwait 1\nshow gui_root/cover\nclick " + Msgbox + "bt_ok\n"
			+ Search("101") + "\nshow gui_root/cover\nshow gui_root/base", a => a["score"] = 100000);
		// The change lambda gives the account a score of 100000 before the second login, so a
		// direct click and a search by number are both turned away.
		Assert.Contains("txt_desc \"Cannot enter the room.\"", After(output, "show gui_root/cover"));
		// the search answers "full" (2) for it
		Assert.Contains("txt_desc \"Room not found.\"", After(output, "show gui_root/cover", 2));
		// The room panel never opened, so gui_root/base holds no RoomInfoPanel.
		Assert.DoesNotContain("RoomInfoPanel", After(output, "show gui_root/base"));
	}

	[Fact]
	public void ASearchFindsARoomByNumber()
	{
		// Script order: an empty search, an unknown number, the locked room 102 with its password,
		// leaving it, then room 101 by number.
		var output = Lobby(new HostRun(), "click " + Hall + "bt_search\nclick " + Input + "bt_ok\nwait 1\nshow gui_root/tip\nshow gui_root/cover\n"
			+ Search("999") + "\nshow gui_root/cover\nclick " + Msgbox + "bt_ok\n"
			+ Search("102") + "\nshow gui_root/tip/RoomInputPanel\n" + Password("123") + "\nshow " + Room + "bg_room_name\n"
			+ "click " + Room + "bt_close\nwait 1\n" + Search("101") + "\nshow " + Room + "txt_roomID");
		// an empty number does nothing
		Assert.DoesNotContain("RoomInputPanel", After(output, "show gui_root/tip"));
		// Only the echo and the bare "cover" node are printed, so the empty search raised no
		// message box.
		Assert.Equal("> show gui_root/cover\ncover", After(output, "show gui_root/cover").Trim());
		// The second cover show follows the search for 999.
		Assert.Contains("txt_desc \"Room not found.\"", After(output, "show gui_root/cover", 2));
		Assert.Contains("txt_desc \"Enter the room password\"", After(output, "show gui_root/tip/RoomInputPanel"));
		Assert.Contains("Bot-Bob's room", After(output, "show " + Room + "bg_room_name"));
		Assert.Contains("txt_roomID \"101\"", After(output, "show " + Room + "txt_roomID"));
	}

	[Fact]
	public void QuickJoinSeatsThePlayerAndTheCloseButtonLeaves()
	{
		// Quick join puts the player in the listed bot room; closing it returns to the hall's
		// scroll panels.
		var output = Lobby(new HostRun(), "click " + Hall + "bt_quickenter\nwait 1\nshow " + Room + "bg_room_name\nclick " + Room + "bt_close\nwait 1\nshow gui_root/base/ScrollPanels");
		Assert.Contains("Bot-Ann's room", After(output, "show " + Room + "bg_room_name"));
		var back = After(output, "show gui_root/base/ScrollPanels");
		Assert.DoesNotContain("RoomInfoPanel", back);
		// Deeper indentation here because the show starts higher up the tree; the count reads 1/8
		// again once the player has left.
		Assert.Contains("txt_name \"Bot-Ann's room\"\n            txt_num \"1/8\"", back);
	}

	[Fact]
	public void CreatingARoomMakesThePlayerItsOwner()
	{
		var host = new HostRun();
		const string Form = "CreateRoomPanel/bg_notice/";
		// Low tier starts at 1 and high at 3; two lowadd clicks raise low to 3, then highreduce
		// lowers high to 2 and low goes down with it.
		var output = Lobby(host, "click " + Hall + "bt_createroom\nwait 1\nshow gui_root/tip/CreateRoomPanel\nclick " + Form + "bt_lowadd\nclick " + Form + "bt_lowadd\n"
			+ "show " + Form + "bt_lowadd\nclick " + Form + "bt_highreduce\nshow " + Form + "\ntype " + Form + "room_name Tank night\ntype " + Form + "input_pwd 42\n"
			+ "click " + Form + "bt_create\nwait 2\nshow gui_root/tip\nshow " + Room);
		var form = After(output, "show gui_root/tip/CreateRoomPanel");
		Assert.Contains("room_name input=\"'s room\"", form);
		// At the defaults the buttons at the range ends, lowreduce and highadd, are disabled.
		Assert.Contains("img_scorelow [icon_score_1]\n    img_scorehigh [icon_score_3]\n    bt_lowadd\n    bt_lowreduce (disabled)\n    bt_highadd (disabled)", form);
		// After the two clicks low equals high, so lowadd is disabled too.
		Assert.Contains("bt_lowadd (disabled)", After(output, "show " + Form + "bt_lowadd"));
		// the high tier pushes the low one down with it
		Assert.Contains("img_scorelow [icon_score_2]\n  img_scorehigh [icon_score_2]", After(output, "show " + Form));
		// Creating closes the form, so the tip layer no longer holds it.
		Assert.DoesNotContain("CreateRoomPanel", After(output, "show gui_root/tip"));
		var room = After(output, "show " + Room);
		Assert.Contains("txt_roomname \"Tank night\"", room);
		// The typed password makes the owner's password button offer its removal.
		Assert.Contains("bt_modifypwd [pwd_enable]\n    Text \"Remove password\"", room);
		Assert.Contains("bt_ready\n    Text \"Start\"", room);
		Assert.Contains("bt_inviteFriend", room);
		// The regex lets any child lines of the owner's seat come between its img_bg line and
		// img_master.
		Assert.Matches("player_item0\n      img_bg \\[player_self\\](\n        .*)*\n        img_master", room);
		// roomconfig is stored as a JSON string and compared verbatim, so key order and spacing
		// must match.
		Assert.Equal("{\"roomname\":\"Tank night\",\"minpoint\":1000,\"maxpoint\":1999}", (string)host.Account()["roomconfig"]);
	}

	[Fact]
	public void AGuestGetsReadyAndCancelsButCannotChangeTheRoom()
	{
		// in Bot-Ann's camp (1) she does not start, so the ready can be taken back
		var output = Lobby(new HostRun(), "click " + AnnsRoom + "\nwait 1\n" + Camp(1, 1) + "\nclick " + Room + "bt_ready\nwait 2\nshow " + Room + "bt_ready\nshow " + Seat(1)
			+ "\nclick " + Seat(1) + "\nshow " + Tanks + "bt_ok\nclick " + Room + "bt_ready\nwait 1\nshow " + Room + "bt_ready\n"
			+ "click " + Room + "bt_game_speed\nclick " + Room + "bt_map_item\nwait 1\nshow " + Room + "bt_game_speed\nshow gui_root/tip\n"
			+ "click " + Seat(0) + "\nwait 1\nshow player_infoselect/img_selectbg/bt_kickout\nclick player_infoselect/img_selectbg/bt_kickout\nwait 1\nshow gui_root/tip\nshow " + Seat(0));
		// Camp(1, 1) puts the guest in the bot's camp; the first ready click turns the button into
		// "Not ready".
		Assert.Contains("Text \"Not ready\"", After(output, "show " + Room + "bt_ready"));
		Assert.Contains("img_state [state_ready_", After(output, "show " + Seat(1)));
		// a ready guest cannot change the tank
		Assert.Contains("! no active object", After(output, "show " + Tanks + "bt_ok"));
		// The second ready click took the ready back.
		Assert.Contains("Text \"Ready\"", After(output, "show " + Room + "bt_ready", 2));
		// A guest's clicks on speed and map change nothing: speed stays Slow and no map panel
		// opens.
		Assert.Contains("Text \"Slow\"", After(output, "show " + Room + "bt_game_speed"));
		Assert.DoesNotContain("SelectMapPanel", After(output, "show gui_root/tip"));
		// the seat popup of a guest: kicking is greyed and only closes the popup
		Assert.Contains("bt_kickout [kick_disable]", After(output, "show player_infoselect/img_selectbg/bt_kickout"));
		// nth 2 is the tip shown after the greyed kick button closed the popup.
		Assert.DoesNotContain("player_infoselect", After(output, "show gui_root/tip", 2));
		// The owner is still seated after the guest's kick attempt.
		Assert.Contains("txt_name \"Bot-Ann\"", After(output, "show " + Seat(0)));
	}

	[Fact]
	public void APlayerPicksATankAndCampButNotALockedTank()
	{
		var host = new HostRun();
		// Script: tank 2 is shown and picked while locked, OK is tried while disabled, then tank
		// 0, then tank 1 with camp 1 and OK.
		var output = Lobby(host, "click " + AnnsRoom + "\nwait 1\nclick " + Seat(1) + "\nshow " + Tanks + "tank_item2\nclick " + Tanks + "tank_item2\nshow " + Tanks
			+ "\nclick " + Tanks + "bt_ok\nwait 0.5\nclick " + Tanks + "tank_item0\nwait 0.5\nshow " + Tanks + "GameObject\nclick " + Tanks + "tank_item1\nclick " + Tanks + "img_camp0\nclick " + Tanks + "bt_ok\nwait 1\nshow " + Seat(1));
		Assert.DoesNotContain("[Error]", output);
		// A locked tank's icon uses its disabled sprite.
		Assert.Contains("tank_item2 [icon_tank_2_disable]", After(output, "show " + Tanks + "tank_item2"));
		Assert.Contains("img_tank_name_s [random_name_en]", After(output, "show " + Tanks + "GameObject"));   // the random tank
		var locked = After(output, "show " + Tanks);
		// Picking the locked tank shows the lock over its name and disables OK.
		Assert.Contains("GameObject\n    img_tank_lock\n    img_tank_name_s [name_tank_2_", locked);
		Assert.Contains("bt_ok (disabled)", locked);
		// Checks the output of the tank_item1 click itself: the panel was still active after the
		// disabled OK.
		Assert.DoesNotContain("! no active object", After(output, "click " + Tanks + "tank_item1"));   // the greyed button kept the panel
		var seat = After(output, "show " + Seat(1));
		// img_camp0 is camp 1, shown on the seat as icon_camp_1_s.
		Assert.Contains("img_camp [icon_camp_1_s]", seat);
		Assert.Contains("ui_tank_1", seat);
	}

	[Fact]
	public void TheItemShopOpensFromTheTankSelection()
	{
		// The shop button in the tank panel opens the shop; the main panel's shop button is then
		// shown selected.
		var output = Lobby(new HostRun(), "click " + AnnsRoom + "\nwait 1\nclick " + Seat(1) + "\nclick " + Tanks + "bt_store\nwait 1\nshow ShopPanel\nshow gui_root/main/MainPanel/main_function/panel_btn_function/bt_shop");
		var shop = After(output, "show ShopPanel");
		Assert.Contains("bt_type_item [btn_item_select_", shop);
		Assert.Contains("icon_props [icon_item_101]", shop);
		Assert.Contains("bt_shop [btn_select]", After(output, "show gui_root/main/MainPanel/main_function/panel_btn_function/bt_shop"));
	}

	[Fact]
	public void TheOwnerChangesMapScoreRangeSpeedItemsAndPassword()
	{
		const string Map = "SelectMapPanel/ScrollView/Viewport/Content/";
		const string Score = "SelectScorePanel/img_bg/";
		// Room created with password 999. Clicking the first map item (the current one) only
		// closes the panel; the second clone picks another map.
		var output = Lobby(new HostRun(), "click " + Hall + "bt_createroom\ntype CreateRoomPanel/bg_notice/input_pwd 999\nclick CreateRoomPanel/bg_notice/bt_create\nwait 2\n"
			// the current map (random) only closes the panel
			+ "click " + Room + "bt_map_item\nwait 1\nclick " + Map + "map_item\nwait 1\nshow gui_root/tip\n"
			+ "click " + Room + "bt_map_item\nwait 1\nclick " + Map + "map_item(Clone)#2\nwait 1\nshow " + Room + "bt_map_item\n"
			+ "click " + Room + "bt_score\nwait 1\nclick " + Score + "bt_lowadd\nwait 1\nclick " + Score + "bt_highreduce\nwait 1\nshow " + Score + "\nshow " + Room + "bt_score\n"
			+ "click " + Room + "bt_score\nwait 1\nclick " + Room + "bt_game_speed\nwait 1\nclick " + Room + "bt_itemswitch\nwait 1\n"
			+ "click " + Room + "bt_modifypwd\nwait 1\nshow DelRoompwdPanel\nclick DelRoompwdPanel/img_bg/bt_ok\nwait 1\nshow gui_root/tip\nshow " + Room);
		// First tip show: the map panel closed after the current map was clicked.
		Assert.DoesNotContain("SelectMapPanel", After(output, "show gui_root/tip"));
		Assert.Contains("img_mapicon [icon_map_2]\n  txt_mapname \"Desert\"", After(output, "show " + Room + "bt_map_item"));
		// The room's default tiers are 1 and 3; lowadd makes low 2 and highreduce makes high 2.
		Assert.Contains("img_scorelow [icon_score_2]\n  img_scorehigh [icon_score_2]", After(output, "show " + Score));
		// Clicking bt_score again closes the score panel and applies the tiers to the room's
		// button.
		Assert.Contains("img_low [icon_score_2]\n  img_high [icon_score_2]", After(output, "show " + Room + "bt_score"));
		Assert.Contains("txt_title \"Room password: 999. Remove it?\"", After(output, "show DelRoompwdPanel"));
		// nth 2 is the tip shown after the password removal was confirmed.
		var tip = After(output, "show gui_root/tip", 2);
		Assert.DoesNotContain("SelectScorePanel", tip);
		Assert.DoesNotContain("DelRoompwdPanel", tip);
		var room = After(output, "show " + Room);
		Assert.Contains("bt_game_speed [speed_enable]\n    Text \"Fast\"", room);
		Assert.Contains("bt_itemswitch [item_enable]\n    Text \"Items off\"", room);
		// With the password removed the password button is gone from the room.
		Assert.DoesNotContain("bt_modifypwd", room);
		Assert.Contains("txt_mapname \"Desert\"", room);
	}

	[Fact]
	public void TheOwnerClosesAndOpensASeat()
	{
		// The first click on empty seat 2 closes it and the second opens it again.
		var output = Lobby(new HostRun(), CreateRoom + "\nclick " + Seat(2) + "\nwait 1\nshow " + Seat(2) + "\nclick " + Seat(2) + "\nwait 1\nshow " + Room + "player_list/player_item2");
		Assert.Contains("img_bg [seat_disable_", After(output, "show " + Seat(2)));
		Assert.Contains("img_bg [seat_null_", After(output, "show " + Room + "player_list/player_item2"));
	}

	[Fact]
	public void TheSeatPopupSendsAFriendRequestAndKicks()
	{
		// Bot-Cid sits down in a room a player owns
		var host = new HostRun();
		const string Popup = "player_infoselect/img_selectbg/";
		// The created room gets a bot in seat 1; the popup sends a friend request, its message box
		// is dismissed, then the same popup kicks the bot.
		var output = Lobby(host, CreateRoom + "\nclick " + Seat(1) + "\nwait 1\nshow gui_root/tip/player_infoselect\nclick " + Popup + "bt_addfriend\nwait 2\nshow gui_root/cover\n"
			+ "click " + Msgbox + "bt_ok\nclick " + Seat(1) + "\nwait 1\nclick " + Popup + "bt_kickout\nwait 3\nshow gui_root/tip\nshow " + Room);
		var popup = After(output, "show gui_root/tip/player_infoselect");
		Assert.Contains("txt_name \"Bot-Cid\"", popup);
		Assert.Contains("bt_kickout [kick_normal]", popup);
		Assert.Contains("txt_desc \"Friend request sent.\"", After(output, "show gui_root/cover"));
		// The bot's dbid is read from the accounts file so the player's friends list can be
		// matched against it.
		var cid = (long)JsonNode.Parse(File.ReadAllText(Path.Combine(host.Data, "server_accounts.json")))["accounts"].AsArray().First(a => (string)a["account"] == "bot:cid")["dbid"];
		Assert.Contains(host.Account()["friends"].AsArray(), f => (long)f["dbid"] == cid && (int)f["isApply"] == 0);
		Assert.DoesNotContain("player_infoselect", After(output, "show gui_root/tip"));
		var room = After(output, "show " + Room);
		Assert.DoesNotContain("Bot-Cid", room);
		// Once the bot is kicked the owner is alone and Start is disabled.
		Assert.Contains("bt_ready (disabled)", room);
	}

	[Fact]
	public void TheOwnerInvitesAFriendWhenASeatIsFree()
	{
		const string Row = "FriendPanel/ScrollView/Viewport/Content/Friend/friend_infoitem";
		// Range(3, 5) yields seats 3 to 7, so with seats 0 to 2 filled every seat is taken or
		// closed.
		var closeAll = string.Concat(Enumerable.Range(3, 5).Select(i => "click " + Seat(i) + "\nwait 0.6\n"));
		// bot:dee is passed as a friend; the row's view button invites it into free seat 2.
		var output = Lobby(new HostRun(), CreateRoom + "\nclick " + Room + "bt_inviteFriend\nwait 1\nclick " + Row + "/bt_view\nwait 0.5\nshow " + Room + "player_list/player_item2\n"
			+ "wait 3\nshow " + Seat(2) + "\nclick " + Row + "/CloseBG\n" + closeAll + "click " + Room + "bt_inviteFriend\nwait 1\nshow " + Row
			+ "\nclick " + Room + "bt_close\nwait 2\n" + CreateRoom + "\nshow " + Seat(1), null, "bot:dee");
		var waiting = After(output, "show " + Room + "player_list/player_item2");
		// 0.5 s after inviting, the seat still shows the waiting state.
		Assert.Contains("img_bg [player_wait]", waiting);
		// counted down from 20 s on the server's clock
		Assert.Matches("txt_countDown \"(19|20|21) s\"", waiting);
		// By the later show, 3 s on, the invited bot has sat down.
		var seated = After(output, "show " + Seat(2));
		Assert.Contains("txt_name \"Bot-Dee\"", seated);
		Assert.DoesNotContain("img_invite", seated);
		// no free seat left: no invite button
		var row = After(output, "show " + Row);
		Assert.Contains("Bot-Dee", row);
		Assert.DoesNotContain("bt_view", row);
		// left with Bot-Cid and the ready Bot-Dee, the room does not start: Bot-Cid leaves it and sits down in the next one
		Assert.Contains("txt_name \"Bot-Cid\"", After(output, "show " + Seat(1)));
	}

	[Fact]
	public void AnInvitationIsAcceptedRejectedOrLeftToRunOut()
	{
		// Bot-Ann invites her friends three seconds after they log in
		var host = new HostRun();
		// Login waits 6 s, so the bot's invitation message box is already on the cover when the
		// script starts.
		var accept = Lobby(host, "show gui_root/cover\nclick " + Msgbox + "bt_ensure\nwait 1\nshow " + Room, null, "bot:ann");
		var box = After(accept, "show gui_root/cover");
		Assert.Contains("txt_desc \"Bot-Ann invites you to play\"", box);
		Assert.Contains("bt_ensure\n        Text \"Accept\"", box);
		// The title counts down the remaining seconds of the invitation.
		Assert.Contains("txt_title \"Tip: 18s\"", box);
		var room = After(accept, "show " + Room);
		Assert.Contains("txt_roomname \"Bot-Ann's room\"", room);
		Assert.Contains("player_item1\n      img_bg [player_self]", room);
		// refused or run out, the invited seat is free again at once: the player then takes it; closed with X, it is freed when he joins
		foreach (var (answer, seat) in new[] { ("click " + Msgbox + "bt_cancle\nwait 1", "[player_self]"), ("wait 18.5", "[player_self]"), ("click " + Msgbox + "bt_close", "[seat_null_") })
		{
			// The same host, device and data folder are reused, so the account keeps its friend
			// and finished tutorial; each run logs in again.
			var output = host.Run(HostRun.TouristLogin + "\n" + answer + "\nshow gui_root/cover\nclick " + AnnsRoom + "\nwait 0.2\nshow " + Seat(1));
			// Index 1 is the first printed line after the echo, the cover node itself.
			Assert.Equal("cover", After(output, "show gui_root/cover").Split('\n')[1].Trim());
			// Refused or run out, seat 1 is free and the player takes it; after closing with X it
			// shows as empty.
			Assert.Contains("img_bg " + seat, After(output, "show " + Seat(1)));
		}
	}

	[Fact]
	public void TheOwnerStartsOnlyWithEveryoneReadyInTwoCamps()
	{
		// Bot-Cid sits down in camp 2 and gets ready
		var output = Lobby(new HostRun(), CreateRoom + "\n" + Camp(0, 2) + "\nshow " + Room + "bt_ready\nclick " + Room + "bt_ready\nwait 0.5\nshow gui_root/cover\n" + Camp(0, 1)
			+ "\nshow " + Room + "bt_ready\nclick " + Room + "bt_ready\nwait 0.5\nshow gui_root/cover\nwait 3");
		// The owner in camp 2 shares a camp with the ready bot, so Start is disabled.
		Assert.Contains("bt_ready (disabled)\n  Text \"Start\"", After(output, "show " + Room + "bt_ready"));
		Assert.DoesNotContain("loading", After(output, "show gui_root/cover"));   // the greyed button starts nothing
		// After moving to camp 1 the two players are in different camps and Start is enabled.
		Assert.Contains("bt_ready\n  Text \"Start\"", After(output, "show " + Room + "bt_ready", 2));
		Assert.Contains("loading", After(output, "show gui_root/cover", 2));
		// "wait 3" occurs once in this script, so After picks the lines printed while the stage
		// loaded.
		Assert.Contains("[Log] onIntoRoom sceneName:Stage_1", After(output, "wait 3"));
	}
}
