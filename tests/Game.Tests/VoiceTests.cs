/*
 * In a battle, holding the voice button records a clip, the clip is posted to the voice panel, and
 * tapping play suspends the game's Wwise audio until the clip ends. IntoBattle joins the first
 * room and readies up, and the script then times each step.
 */
using static Game.Tests.HostRun;
namespace Game.Tests;

public class VoiceTests
{
	/// <summary>
	/// The wait of 8 gives the room time to turn into a battle before the voice button is pressed.
	/// </summary>
	const string IntoBattle = "click HallPanel/bg_room/room_list/room_item\nwait 3\nclick bg_room_pew/bt_ready\nwait 8";
	const string Panel = "gui_root/base/ControlPanel/VoicePanel";

	[Fact]
	public void InBattleTheVoiceButtonRecordsBoardsTheClipToThePanelAndPlayPlaysIt()
	{
		var output = new HostRun().InLobby(IntoBattle + "\npress ControlPanel/VoicePanel/bt_voice\nwait 2.5\nshow " + Panel
			+ "\npress ControlPanel/VoicePanel/bt_voice\nwait 1\nshow " + Panel
			+ "\nwait 2\nshow VoicePanel/VoiceShowPanel0\nclick VoicePanel/VoiceShowPanel0/bt_play\nwait 4\nwait 2");
		Assert.Contains("bt_voice (disabled)\n  VoiceRecordPanel\n    tip \"还能说3秒\"", After(output, "show " + Panel));
		Assert.Contains("tip \"还能说2秒\"", After(output, "show " + Panel, 2));   // a press on the disabled button starts no second countdown
		Assert.Contains("VoiceShowPanel0\n  content \"你说：(5.0s)\"\n  bt_play", After(output, "show VoicePanel/VoiceShowPanel0"));
		var playing = After(output, "click VoicePanel/VoiceShowPanel0/bt_play");
		// The clip's 5.0 s span comes from a 2.5 s and a 1 s wait after the presses, plus the 2 s
		// wait that follows them.
		Assert.Contains("VoiceSDK playing clip 1 (5.0 s)", playing);
		Assert.Contains("Wwise Suspend", playing);
		// The wake-up must come after the 4 s wait but within the next 2 s, which brackets the 5.0
		// s clip.
		Assert.DoesNotContain("Wwise WakeupFromSuspend", After(output, "wait 4"));
		Assert.Contains("Wwise WakeupFromSuspend", After(output, "wait 2", 2));
	}
}
