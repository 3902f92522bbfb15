using System.Text.Json.Nodes;

namespace Game.Tests;

/// <summary>Friends and chat, run from the lobby as a player runs them (friend tip, friend panel, add-friend panel,
/// friend chat, hall and room chat), against the server stand-in and its bots.</summary>
public class FriendChatTests
{
	const string Tip = "gui_root/main/MainPanel/FriendTip";
	const string Panel = "gui_root/tip/FriendPanel";
	const string Lists = Panel + "/ScrollView/Viewport/Content";
	const string Request = Lists + "/Invite/friend_inviteitem";
	const string Row = Lists + "/Friend/friend_infoitem";
	const string Add = "gui_root/tip/AddFriendPanel/img_bg";
	const string Box = "gui_root/cover/MsgboxPanel/img_bg";
	const string Chat = "gui_root/tip/FriendChatPanel";
	/// <summary>
	/// Opens the friend panel from the main panel's tip and gives it a second to appear; the tests
	/// prefix their panel scripts with it.
	/// </summary>
	const string Open = "click " + Tip + "/bt_friend\nwait 1";
	/// <summary>
	/// The DBIDs under which the server file holds Bot-Ann, Bot-Cid and Bot-Dee, whose names the
	/// assertions below read back through Name.
	/// </summary>
	const ulong Ann = 100000001, Cid = 100000003, Dee = 100000004;

	/// <summary>A tourist past the tutorial whose name and friends (both ways) are set in the server's file.</summary>
	static HostRun Player(string name, params ulong[] friends)
	{
		var run = new HostRun();
		// The login has to come first: Befriend looks the account up by device with First, which
		// throws while the server file has no record for it.
		run.Run(HostRun.TouristLogin);
		Befriend(run, name, friends);
		return run;
	}

	static void Befriend(HostRun run, string name, params ulong[] friends)
	{
		var path = Path.Combine(run.Data, "server_accounts.json");
		var accounts = JsonNode.Parse(File.ReadAllText(path));
		// A tourist's record is keyed by its device string in the "account" field, so Of finds it
		// by the string overload.
		var me = Of(accounts, run.Device);
		me["hasFinishGuide"] = 1;
		me["name"] = name;
		foreach (var dbid in friends)
		{
			// Each friendship is written on both sides with isApply 0, the value FriendsOf counts
			// as a made friendship by default.
			me["friends"].AsArray().Add(new JsonObject { ["dbid"] = dbid, ["isApply"] = 0, ["applyTime"] = 0 });
			Of(accounts, dbid)["friends"].AsArray().Add(new JsonObject { ["dbid"] = (ulong)me["dbid"], ["isApply"] = 0, ["applyTime"] = 0 });
		}
		// The whole parsed file is written back, so every other account in it is kept as read.
		File.WriteAllText(path, accounts.ToJsonString());
	}

	/// <summary>Another tourist account on the same server, logged in once and away since; returns its DBID.</summary>
	static ulong Other(HostRun run, string device)
	{
		var mine = run.Device;
		// Swapping Device makes this login create a separate account; Account() is read before the
		// swap back, so it returns the other account's DBID.
		run.Device = device;
		run.Run(HostRun.TouristLogin);
		var dbid = (ulong)run.Account()["dbid"];
		run.Device = mine;
		return dbid;
	}

	/// <summary>
	/// A string key matches the "account" field, any other key is unboxed as ulong and matched
	/// against "dbid". An int passed here would throw InvalidCastException on unboxing, which is
	/// why the DBID constants and casts are ulong. No match makes First throw.
	/// </summary>
	static JsonObject Of(JsonNode file, object key) => file["accounts"].AsArray().Select(a => a.AsObject())
		.First(a => key is string s ? (string)a["account"] == s : (ulong)a["dbid"] == (ulong)key);

	/// <summary>
	/// Re-read on each call, so it reflects only what the runs so far have saved.
	/// </summary>
	static JsonNode Server(HostRun run) => JsonNode.Parse(File.ReadAllText(Path.Combine(run.Data, "server_accounts.json")));

	/// <summary>
	/// Keeps the entries with the given isApply and maps each DBID to its account's name, in the
	/// file's order.
	/// </summary>
	static string[] FriendsOf(JsonNode file, object key, int isApply = 0) =>
		Of(file, key)["friends"].AsArray().Where(f => (int)f["isApply"] == isApply).Select(f => Name(file, (ulong)f["dbid"])).ToArray();

	static string Name(JsonNode file, ulong dbid) => (string)Of(file, dbid)["name"];

	/// <summary>What the nth run of a command printed (up to the next command), one trimmed line after another, '|' between.</summary>
	static string After(string output, string command, int nth = 1)
	{
		// Starting at -1 makes the first search begin at 0; each later search starts one past the
		// previous hit, so nth = 2 finds the second printing of the same command.
		var at = -1;
		for (var i = 0; i < nth; i++)
			at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
		// Checks the position the last search returned.
		Assert.True(at >= 0, "no output of: " + command);
		// Skips the prompt "> ", the command and its newline: for "show X" (6 characters) the
		// output starts 9 past the hit.
		var start = at + command.Length + 3;
		// The output runs to the next prompt, or to the end of the text after the last command.
		var end = output.IndexOf("\n> ", start, StringComparison.Ordinal);
		// Trimming drops the tree's indentation, and log lines are removed so only the printed
		// objects remain, e.g. "FriendTip|bt_friend|Text \"1\"|img_flag".
		var lines = output[start..(end < 0 ? output.Length : end)].Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("[Log]"));
		return string.Join("|", lines);
	}

	[Fact]
	public void TheFriendListShowsStatesCountsAndRequestsAndSlidesInAndOut()
	{
		var run = new HostRun();
		// Pat's account is made first and left unnamed, so it later shows as the default name
		// "新玩家" and as offline.
		var pat = Other(run, run.Device + "-pat");
		run.Run(HostRun.TouristLogin);
		Befriend(run, "Sam", Cid, pat);
		// The panel is shown 0.1 s after CloseBG, while it is still sliding, and again at 0.4 s,
		// after it has gone.
		var output = run.Run(HostRun.TouristLogin + "\nshow " + Tip + "\n" + Open + "\nshow " + Lists
			+ "\nclick " + Panel + "/CloseBG\nwait 0.1\nshow " + Panel + "/bt_add_friend\nwait 0.3\nshow " + Panel);

		// the tip counts the friends online and flags Bot-Dee's request
		Assert.Equal("FriendTip|bt_friend|Text \"1\"|img_flag", After(output, "show " + Tip));
		var lists = After(output, "show " + Lists);
		Assert.Contains("Invite|FirendGroupTitleItem|Text \"好友申请（1）\"|friend_inviteitem|Text \"Bot-Dee\"|txt_state \"", lists);
		Assert.Contains("分钟 前\"|bt_inviteagree", lists);
		Assert.Contains("Friend|FirendGroupTitleItem|Text \"好友（1/2）\"", lists);
		Assert.Contains("friend_infoitem|Text \"<color=#8CFF4AFF>Bot-Cid</color>\"|txt_state \"在大厅\"|img_rank|"
			+ "friend_infoitem|Text \"<color=#9D9D9DFF>新玩家</color>\"|txt_state \"离线\"", lists);
		// CloseBG slides the panel out (0.2 s) before it goes
		Assert.StartsWith("bt_add_friend", After(output, "show " + Panel + "/bt_add_friend"));
		Assert.Equal("! no active object " + Panel, After(output, "show " + Panel));
	}

	[Fact]
	public void AFriendIsAddedByCodeAfterTheCheckedMistakes()
	{
		var run = Player("Sam");
		var me = (ulong)run.Account()["dbid"];
		// Each Code call opens the add panel, submits one code, prints the message box text once,
		// then dismisses the box and the panel. So the nth "show .../txt_desc" below is the nth
		// Code call.
		string Code(string code) => "click " + Panel + "/bt_add_friend\nwait 0.5\ntype " + Add + "/input_friend_name_field " + code
			+ "\nclick " + Add + "/bt_ok\nwait 0.5\nshow " + Box + "/txt_desc\nclick " + Box + "/bt_ok\nclick " + Add + "/bt_cancel";
		// The first OK is clicked with the field empty, before any Code call, and prints no box.
		var output = run.Run(HostRun.TouristLogin + "\n" + Open + "\nclick " + Panel + "/bt_add_friend\nwait 0.5\nshow " + Add + "/txt_myid"
			+ "\nclick " + Add + "/bt_ok\nwait 0.5\nshow gui_root/tip/AddFriendPanel\n"
			+ Code("12345") + "\n" + Code(me.ToString()) + "\n" + Code(Dee.ToString()) + "\n" + Code(Ann.ToString())
			+ "\nwait 1.5\nshow " + Lists + "/Friend\n" + Code(Ann.ToString()));

		// The code is displayed with commas and a transparent apostrophe between its digits; both
		// are stripped before the comparison with the plain DBID.
		Assert.Equal("txt_myid \"我的好友码：" + me + "\"", After(output, "show " + Add + "/txt_myid").Replace("<color=#00000000>'</color>", "").Replace(",", ""));
		// empty: the panel just closes
		Assert.Equal("! no active object gui_root/tip/AddFriendPanel", After(output, "show gui_root/tip/AddFriendPanel"));
		Assert.Equal("txt_desc \"好友码应为9位数字。\"", After(output, "show " + Box + "/txt_desc", 1));
		Assert.Equal("txt_desc \"不能加自己为好友。\"", After(output, "show " + Box + "/txt_desc", 2));
		// Bot-Dee has asked already (bots' rule 6)
		Assert.Equal("txt_desc \"已经发过申请了。\"", After(output, "show " + Box + "/txt_desc", 3));
		// a right code goes out and Bot-Ann accepts a second later (rule 5)
		Assert.Contains("Text \"好友（1/1）\"|friend_infoitem|Text \"<color=#8CFF4AFF>Bot-Ann</color>\"|txt_state \"在房间\"", After(output, "show " + Lists + "/Friend"));
		// The fourth box, Bot-Ann's first request, is not checked; the fifth is the repeated
		// request after she accepted.
		Assert.Equal("txt_desc \"你们已经是好友了。\"", After(output, "show " + Box + "/txt_desc", 5));
		var server = Server(run);
		Assert.Equal(new[] { "Bot-Ann" }, FriendsOf(server, me));
		Assert.Contains("Sam", FriendsOf(server, Ann));
	}

	[Fact]
	public void ABotsFriendRequestIsRefusedAndAtTheNextLoginAccepted()
	{
		var run = Player("Sam");
		var me = (ulong)run.Account()["dbid"];
		var output = run.Run(HostRun.TouristLogin + "\n" + Open + "\nshow " + Request + "\nclick " + Request + "/bt_inviterefuse\nwait 1\nshow " + Lists);
		Assert.StartsWith("friend_inviteitem|Text \"Bot-Dee\"", After(output, "show " + Request));
		Assert.Equal("Content|Invite|Friend|FirendGroupTitleItem|Text \"好友（0/0）\"", After(output, "show " + Lists));
		var server = Server(run);
		// A refused request leaves no entry on either side, pending or made.
		Assert.Empty(Of(server, me)["friends"].AsArray());
		Assert.Empty(Of(server, Dee)["friends"].AsArray());

		// Bot-Dee asks again at the next login
		output = run.Run(HostRun.TouristLogin + "\n" + Open + "\nclick " + Request + "/bt_inviteagree\nwait 1\nshow " + Lists);
		Assert.Equal("Content|Invite|Friend|FirendGroupTitleItem|Text \"好友（1/1）\"|friend_infoitem|Text \"<color=#8CFF4AFF>Bot-Dee</color>\"|txt_state \"在大厅\"|img_rank",
			After(output, "show " + Lists));
		server = Server(run);
		Assert.Equal(new[] { "Bot-Dee" }, FriendsOf(server, me));
		Assert.Equal(new[] { "Sam" }, FriendsOf(server, Dee));
	}

	[Fact]
	public void AFriendIsDeletedOnlyAfterTheConfirmation()
	{
		var run = Player("Sam", Cid);
		var me = (ulong)run.Account()["dbid"];
		// Clicking a row opens the chat with that friend, so the chat panel is still open when the
		// message is typed after the confirmed deletion.
		var output = run.Run(HostRun.TouristLogin + "\n" + Open + "\nclick " + Panel + "/bt_del_friend\nshow " + Panel + "/bt_del_friend\nclick " + Row + "/bt_del\nwait 0.5\nshow " + Box
			+ "\nclick " + Box + "/bt_close\nwait 1\nshow " + Row + "\nclick " + Row + "\nwait 0.5\nclick " + Row + "/bt_del\nwait 0.5\nclick " + Box + "/bt_ok"
			+ "\ntype " + Chat + "/input_chat are you there\nwait 1\nshow " + Lists + "/Friend"
			+ "\nclick " + Panel + "/CloseBG\nwait 0.5\n" + Open + "\nshow " + Panel + "/bt_del_friend");

		Assert.Equal("bt_del_friend|Text \"取消删除\"", After(output, "show " + Panel + "/bt_del_friend"));
		Assert.Contains("txt_title \"提醒\"|txt_desc \"确定删除好友Bot-Cid吗？\"", After(output, "show " + Box));
		// closing the box keeps the friend
		Assert.StartsWith("friend_infoitem|Text \"<color=#8CFF4AFF>Bot-Cid</color>\"", After(output, "show " + Row));
		Assert.Equal("Friend|FirendGroupTitleItem|Text \"好友（0/0）\"", After(output, "show " + Lists + "/Friend"));
		// a message typed into the open chat just after the deletion still goes out
		Assert.Contains("sendChat fireIn sendFun：sendChat recvID : " + Cid + " sendChannel: 0  sendName :Sam content are you there", output);
		// closing the panel leaves delete mode, and it opens again in normal mode
		Assert.Equal("bt_del_friend|Text \"删除好友\"", After(output, "show " + Panel + "/bt_del_friend", 2));
		var server = Server(run);
		// Only made friendships (isApply 0) are excluded on the player's side, while Bot-Cid's
		// list has to be empty altogether.
		Assert.DoesNotContain(Of(server, me)["friends"].AsArray(), f => (int)f["isApply"] == 0);
		Assert.Empty(Of(server, Cid)["friends"].AsArray());
	}

	[Fact]
	public void FriendChatGoesBothWaysAndAnOfflineFriendGetsTheMessageAtLogin()
	{
		var run = new HostRun();
		var patDevice = run.Device + "-pat";
		var pat = Other(run, patDevice);
		run.Run(HostRun.TouristLogin);
		Befriend(run, "Sam", pat);
		var output = run.Run(HostRun.TouristLogin + "\n" + Open
			// Pat is away: the note shows, the message still goes out
			+ "\nclick " + Row + "\nwait 0.5\ntype " + Chat + "/input_chat see you later\nwait 0.5\nshow " + Chat + "/scrollView_chat"
			// Bot-Dee (rule 8) sends a private message back a second later
			+ "\nclick " + Request + "/bt_inviteagree\nwait 1\nclick " + Row + "\nwait 0.5\ntype " + Chat + "/input_chat hello\ntype " + Chat + "/input_chat \nwait 1.5\nshow " + Chat
			// her answer while the chat is closed flags her row
			+ "\ntype " + Chat + "/input_chat bye\nclick " + Chat + "/btn_black\nwait 1.5\nshow " + Row);

		Assert.Equal("scrollView_chat|Viewport|Content|ChatContentItem(Clone)|Name|Content \"<color=#EA5D4AFF>新玩家不在线，上线后会收到消息。</color>\"",
			After(output, "show " + Chat + "/scrollView_chat"));
		Assert.Contains("sendChat fireIn sendFun：sendChat recvID : " + pat + " sendChannel: 0  sendName :Sam content see you later", output);
		// Two lines show for one sent "hello": the player's own in green and Bot-Dee's reply in
		// white. The empty text typed after it added none.
		Assert.Equal("FriendChatPanel|txt_title \"与Bot-Dee聊天\"|btn_black|scrollView_chat|Viewport|Content"
			+ "|ChatContentItem(Clone)|Name|Content \"<color=#8CFF4AFF>hello</color>\""
			+ "|ChatContentItem(Clone)|Name|Content \"<color=#FFFFFFFF>hello</color>\""
			+ "|input_chat input=\"\"|Placeholder \"说点什么\"|Text|bt_input_change", After(output, "show " + Chat));
		Assert.Equal("friend_infoitem|Text \"<color=#8CFF4AFF>Bot-Dee</color>\"|txt_state \"在大厅\"|img_flag|img_rank", After(output, "show " + Row));

		// Pat logs in: the message waits as unread
		run.Device = patDevice;
		Befriend(run, "Pat");
		output = run.Run(HostRun.TouristLogin + "\n" + Open + "\nshow " + Row + "\nclick " + Row + "\nwait 0.5\nshow " + Chat + "/scrollView_chat");
		// Sam's run has ended, so he shows offline, and the flag marks the message that waited for
		// Pat.
		Assert.Equal("friend_infoitem|Text \"<color=#9D9D9DFF>Sam</color>\"|txt_state \"离线\"|img_flag|img_rank", After(output, "show " + Row));
		Assert.Equal("scrollView_chat|Viewport|Content|ChatContentItem(Clone)|Name|Content \"<color=#8CFF4AFF>see you later</color>\"",
			After(output, "show " + Chat + "/scrollView_chat"));
	}

	[Fact]
	public void HallAndRoomChatKeepTheirChannelsWithTheCooldownAndEmptyTextChecked()
	{
		const string Hall = "HallPanel/chat", Room = "RoomInfoPanel/chat";
		var run = Player("Sam");
		// "again" is typed right after the first message, inside the 3 s cooldown. The empty text
		// comes after a 3 s wait, so only its emptiness can stop it.
		var output = run.Run(HostRun.TouristLogin
			+ "\ntype " + Hall + "/input_chat hi 😀 all\ntype " + Hall + "/input_chat again\nshow " + Hall
			+ "\nwait 3\ntype " + Hall + "/input_chat \nwait 0.5\nshow " + Hall + "/scrollView_chat"
			+ "\nclick HallPanel/bg_room/room_list/room_item\nwait 1\ntype " + Room + "/input_chat in the room\nwait 1.5\nshow " + Room + "/scrollView_chat");

		// inside the 3 s cooldown the message stays in the field
		Assert.Equal("chat|scrollView_chat|Viewport|Content|ChatContentItem(Clone)|Name \"<color=#8BD6FE>[你]：</color>\"|Content \"<color=#00000000>[你]：:</color><color=#5A5959>hi 😀 all</color>\""
			+ "|input_chat input=\"again\"|Placeholder|Text \"again\"|bt_input_change", After(output, "show " + Hall));
		// Bot-Dee in the hall sends it back (rule 8); the empty text sent nothing
		Assert.Equal("scrollView_chat|Viewport|Content"
			+ "|ChatContentItem(Clone)|Name \"<color=#FFFFFF>[Bot-Dee]：</color>\"|Content \"<color=#00000000>[Bot-Dee]：:</color><color=#5A5959>hi 😀 all</color>\""
			+ "|ChatContentItem(Clone)|Name \"<color=#8BD6FE>[你]：</color>\"|Content \"<color=#00000000>[你]：:</color><color=#5A5959>hi 😀 all</color>\"",
			After(output, "show " + Hall + "/scrollView_chat"));
		// in Bot-Ann's room only the room's messages show
		Assert.Equal("scrollView_chat|Viewport|Content"
			+ "|ChatContentItem(Clone)|Name \"<color=#FFFFFF>[Bot-Ann]：</color>\"|Content \"<color=#00000000>[Bot-Ann]：:</color><color=#5A5959>in the room</color>\""
			+ "|ChatContentItem(Clone)|Name \"<color=#8BD6FE>[你]：</color>\"|Content \"<color=#00000000>[你]：:</color><color=#5A5959>in the room</color>\"",
			After(output, "show " + Room + "/scrollView_chat"));
	}
}
