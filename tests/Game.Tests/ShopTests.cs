/*
 * Plays the shop through a HostRun. A tourist who finished the guide starts in the lobby with
 * account data seeded as the server holds it, and a command script opens tabs and buys or sells.
 * The assertions read both the printed UI and the account stored afterwards. Shown picks the nth
 * output of a show, and Bag reduces the stored bag to four item ids. PaidShopTests instead runs
 * Program.Main in this process, so that a static flag it sets reaches the payment code.
 */
using System.Text.Json.Nodes;

namespace Game.Tests;

/// <summary>The shop page: tabs, tanks, battle items, gold, diamonds and auto-buy, as the player uses them.</summary>
public class ShopTests
{
	/// <summary>
	/// These paths end in a slash, so tests append a child name directly.
	/// </summary>
	public const string Main = "gui_root/main/MainPanel/main_function/panel_btn_function/";
	public const string Resources = "gui_root/main/MainPanel/main_resource/";
	public const string Tanks = "ShopPanel/bg_storeTank/ScrollView/Viewport/Content/";
	public const string Items = "ShopPanel/bg_storeItem/ScrollView/Viewport/Content/";
	public const string Golds = "ShopPanel/bg_storeGold/ScrollView/Viewport/Content/";
	public const string OpenShop = "click " + Main + "bt_shop\nwait 1";
	public const string OpenItems = OpenShop + "\nclick ShopPanel/bt_type_item\nwait 1";
	public const string OpenGold = OpenShop + "\nclick ShopPanel/bt_type_gold\nwait 1";
	/// <summary>
	/// Confirms the message box's ok button; tests check the box text with a show before running
	/// this.
	/// </summary>
	public const string BoxOk = "click MsgboxPanel/img_bg/bt_ok\nwait 1";
	/// <summary>From the lobby into Bot-Ann's room, a battle in which the player fires the item of bag slot 1 and gives up, and back to the lobby.</summary>
	public const string BattleUsingAnItem = "click " + Main + "bt_hall\nwait 1\nclick HallPanel/bg_room/room_list/room_item\nwait 2\n"
		+ "click RoomInfoPanel/bg_room_pew/bt_ready\nwait 18\nclick ControlPanel/bt_useitem0\npress ControlPanel/bt_quit\nrelease ControlPanel/bt_quit\n"
		+ "wait 4\nclick BalancePanel/bt_close\nwait 6";

	/// <summary>A tourist who finished the tutorial, with the account changed as the server's database would hold it, in the lobby after the commands.</summary>
	public static string InLobby(HostRun run, Action<JsonObject> change, string commands) => run.InLobby(commands, change);

	/// <summary>What the nth `show PATH` printed.</summary>
	public static string Shown(string output, string path, int n = 0) => HostRun.After(output, "show " + path, n + 1);

	/// <summary>
	/// Reads slots 1 to 4 of the stored bag JSON, and a missing slot or item reads 0. Example:
	/// {"1":{"item":101},"2":{"item":0}} gives 101,0,0,0.
	/// </summary>
	public static string Bag(string package) => string.Join(",", Enumerable.Range(1, 4).Select(s => (int?)JsonNode.Parse(package)[s.ToString()]?["item"] ?? 0));

	/// <summary>
	/// Each tab hides the other panels. With hide-owned on, the starter tank drops out and the list
	/// is one cell shorter, and a fresh login keeps the toggle on with no errors.
	/// </summary>
	[Fact]
	public void TheTabsSwitchAndHidingOwnedTanksIsKept()
	{
		var run = new HostRun();
		// besides the starter tank the player owns tank 12, which the shop does not sell
		var output = InLobby(run, a => a["tanks"].AsArray().Add(new JsonObject { ["tankDBID"] = (long)a["dbid"] * 1000 + 2, ["tankID"] = 12 }), OpenShop + "\nshow ShopPanel\nclick ShopPanel/bt_type_item\nwait 1\nshow ShopPanel\nclick ShopPanel/bt_type_gold\nwait 1\nshow ShopPanel\n"
			+ "click ShopPanel/bt_type_tank\nwait 1\nclick ShopPanel/bg_storeTank/ScrollView/toggle_hide\nwait 1\nshow ShopPanel");
		var tanks = Shown(output, "ShopPanel");
		Assert.Contains("shop_tank_item_3", tanks);
		Assert.Contains("ui_tank_1", tanks);
		Assert.DoesNotContain("bg_storeItem", tanks);
		var items = Shown(output, "ShopPanel", 1);
		Assert.Contains("icon_props [icon_item_103]", items);
		Assert.DoesNotContain("bg_storeTank", items);
		var golds = Shown(output, "ShopPanel", 2);
		Assert.Contains("txt_name \"一堆钻石\"", golds);
		Assert.DoesNotContain("bg_storeItem", golds);
		var hidden = Shown(output, "ShopPanel", 3);
		Assert.Contains("toggle_hide (on)", hidden);
		Assert.DoesNotContain("ui_tank_1", hidden);
		Assert.Contains("img_name [name_tank_2_cn]", hidden);
		Assert.Contains("shop_tank_item_2", hidden);
		Assert.DoesNotContain("shop_tank_item_3", hidden);

		output = run.Run(HostRun.TouristLogin + "\n" + OpenShop + "\nshow ShopPanel/bg_storeTank");
		Assert.Contains("toggle_hide (on)", output);
		Assert.DoesNotContain("ui_tank_1", output);
		Assert.DoesNotContain("[Error]", output);
	}

	/// <summary>
	/// With 500 diamonds, tank 2 costs 100: the balance becomes 400, its shop cell drops the price,
	/// and the tank becomes selectable in a room.
	/// </summary>
	[Fact]
	public void ATankIsBoughtWithDiamonds()
	{
		var run = new HostRun();
		var output = InLobby(run, a => a["cash"] = 500, OpenShop + "\nclick " + Tanks + "shop_tank_item_1\nwait 1\nshow shop_tank_attr\n"
			+ "click shop_tank_attr/img_bg/bt_ok\nwait 1\nshow " + Resources + "bar_diamond\nshow " + Tanks + "shop_tank_item_1\n"
			+ "click " + Main + "bt_hall\nwait 1\nclick HallPanel/bg_room/room_list/room_item\nwait 2\nclick RoomInfoPanel/bg_room_pew/player_list/player_item1/img_bg\nwait 1\nshow RoomInfoPanel/select_tank");
		var detail = Shown(output, "shop_tank_attr");
		Assert.Contains("img_name [name_tank_2_cn]", detail);
		Assert.Contains("slider0 slider=1 (disabled)", detail);
		Assert.Contains("txt_price \"<color=#FFFFFFFF>100</color>\"", detail);
		Assert.Contains("tx_ok \"购买\"", detail);
		Assert.Contains("Text \"400\"", Shown(output, Resources + "bar_diamond"));
		var cell = Shown(output, Tanks + "shop_tank_item_1");
		Assert.Contains("ui_tank_2", cell);
		Assert.DoesNotContain("txt_price", cell);
		Assert.Contains("tank_item2 [icon_tank_2_select]", Shown(output, "RoomInfoPanel/select_tank"));
		Assert.DoesNotContain("[Error]", output);
		Assert.Equal(400, (int)run.Account()["cash"]);
		Assert.Contains(run.Account()["tanks"].AsArray(), t => (int)t["tankID"] == 2);
	}

	/// <summary>
	/// With 5 diamonds and no gold, four boxes appear in turn, read by index. Box 0 says the tank
	/// is unaffordable and box 1 says the gold pack is. Box 2 says item 0 lacks 100 gold, which 12
	/// diamonds would cover. Box 3, after ok, says those 12 diamonds are lacking too and offers the
	/// shop. Both shop offers lead to the gold tab, and the account is left unchanged.
	/// </summary>
	[Fact]
	public void TooFewDiamondsForATankAGoldPackOrTheMissingGoldLeadToTheGoldTab()
	{
		var run = new HostRun();
		var output = InLobby(run, a => { a["cash"] = 5; a["money"] = 0; }, OpenShop + "\nclick " + Tanks + "shop_tank_item_1\nwait 1\nclick shop_tank_attr/img_bg/bt_ok\nwait 1\n"
			+ "show gui_root/cover\n" + BoxOk + "\nshow ShopPanel/bt_type_gold\n"
			+ "click " + Golds + "shop_gold_item_0\nwait 1\nclick EnsureBuyPanel/img_bg/bt_buy\nwait 1\nshow gui_root/cover\n" + BoxOk + "\n"
			+ "click ShopPanel/bt_type_item\nwait 1\nclick " + Items + "shop_item_0\nwait 1\nshow gui_root/cover\n" + BoxOk + "\nshow gui_root/cover\n" + BoxOk + "\nshow ShopPanel/bt_type_gold");
		Assert.Contains("txt_desc \"钻石不够，去买一些吧。\"", Shown(output, "gui_root/cover"));
		Assert.Contains("Text \"去商店\"", Shown(output, "gui_root/cover"));
		Assert.Contains("bt_type_gold [btn_gold_select_cn]", Shown(output, "ShopPanel/bt_type_gold"));
		Assert.Contains("txt_desc \"钻石不够，去买一些吧。\"", Shown(output, "gui_root/cover", 1));
		var shortfall = Shown(output, "gui_root/cover", 2);
		Assert.Contains("txt_desc \"还差100金币，用钻石补上吗？\"", shortfall);
		Assert.Contains("Text \"12\"", shortfall);
		Assert.Contains("Text \"去商店\"", Shown(output, "gui_root/cover", 3));
		Assert.Contains("bt_type_gold [btn_gold_select_cn]", Shown(output, "ShopPanel/bt_type_gold", 1));
		var account = run.Account();
		Assert.Equal(5, (int)account["cash"]);
		Assert.Equal(0, (int)account["money"]);
		Assert.Single(account["tanks"].AsArray());
		Assert.Equal("0,0,0,0", Bag((string)account["package"]));
	}

	/// <summary>
	/// Item 0 costs 100 gold, so 1000 becomes 900 and the item goes into the first empty slot.
	/// </summary>
	[Fact]
	public void AnItemIsBoughtWithGold()
	{
		var run = new HostRun();
		var output = InLobby(run, a => { }, OpenItems + "\nclick " + Items + "shop_item_0\nwait 1\nshow ShopPanel/bg_storeItem/item_0\nshow " + Resources + "bar_gold");
		Assert.Contains("icon_item [icon_item_101]", Shown(output, "ShopPanel/bg_storeItem/item_0"));
		Assert.Contains("Text \"900\"", Shown(output, Resources + "bar_gold"));
		Assert.Equal(900, (int)run.Account()["money"]);
		Assert.Equal("101,0,0,0", Bag((string)run.Account()["package"]));
	}

	/// <summary>
	/// With 150 gold, item 2 lacks 150, which the box prices at 18 diamonds. Accepting leaves gold
	/// at 0, diamonds at 32 (50 minus 18) and the item in slot 1.
	/// </summary>
	[Fact]
	public void TheMissingGoldOfAnItemIsPaidInDiamonds()
	{
		var run = new HostRun();
		var output = InLobby(run, a => a["money"] = 150, OpenItems + "\nclick " + Items + "shop_item_2\nwait 1\nshow gui_root/cover\n" + BoxOk + "\n"
			+ "show ShopPanel/bg_storeItem/item_0\nshow " + Resources);
		var box = Shown(output, "gui_root/cover");
		Assert.Contains("txt_desc \"还差150金币，用钻石补上吗？\"", box);
		Assert.Contains("Text \"18\"", box);
		Assert.Contains("img_icon [icon_diamond]", box);
		Assert.Contains("icon_item [icon_item_103]", Shown(output, "ShopPanel/bg_storeItem/item_0"));
		var bars = Shown(output, Resources);
		Assert.Contains("bar_gold\n    Text \"0\"", bars);
		Assert.Contains("bar_diamond\n    Text \"32\"", bars);
		Assert.Equal(32, (int)run.Account()["cash"]);
		Assert.Equal("103,0,0,0", Bag((string)run.Account()["package"]));
	}

	/// <summary>
	/// Slot 4 is the only empty one. The owned tank's ok just closes its detail without a box, and
	/// clicking the empty slot sells nothing. The first item purchase fills slot 4 for 100 gold and
	/// the second meets the full-bag box, so gold ends at 900 and diamonds stay at 50.
	/// </summary>
	[Fact]
	public void AnOwnedTankOnlyClosesAFullBagBuysNothingAndAnEmptySlotSellsNothing()
	{
		var run = new HostRun();
		var output = InLobby(run, a => a["package"] = "{\"1\":{\"item\":101},\"2\":{\"item\":102},\"3\":{\"item\":101},\"4\":{\"item\":0}}",
			OpenShop + "\nclick " + Tanks + "shop_tank_item_0\nwait 1\nshow shop_tank_attr\nclick shop_tank_attr/img_bg/bt_ok\nwait 1\nshow gui_root/tip\nshow gui_root/cover\n"
			+ "click ShopPanel/bt_type_item\nwait 1\nclick ShopPanel/bg_storeItem/item_3\nwait 1\nclick " + Items + "shop_item_0\nwait 1\nclick " + Items + "shop_item_0\nwait 1\nshow gui_root/cover\nshow " + Resources + "bar_gold");
		var detail = Shown(output, "shop_tank_attr");
		Assert.Contains("tx_ok \"确定\"", detail);
		Assert.Contains("txt_have \"已拥有\"", detail);
		Assert.DoesNotContain("txt_price", detail);
		Assert.DoesNotContain("shop_tank_attr", Shown(output, "gui_root/tip"));
		Assert.DoesNotContain("MsgboxPanel", Shown(output, "gui_root/cover"));
		var full = Shown(output, "gui_root/cover", 1);
		Assert.Contains("txt_title \"背包满了\"", full);
		Assert.Contains("txt_desc \"背包最多放4个道具。\"", full);
		Assert.Contains("Text \"900\"", Shown(output, Resources + "bar_gold"));
		Assert.Equal("101,102,101,101", Bag((string)run.Account()["package"]));
		Assert.Equal(50, (int)run.Account()["cash"]);
	}

	/// <summary>
	/// The detail popup for shop item 1 shows item 102 at 200 gold. Clicking bag slot 1 then sells
	/// that item, raising gold from 1000 to 1100 and emptying the bag.
	/// </summary>
	[Fact]
	public void ItemDetailsShowAndABagItemIsSold()
	{
		var run = new HostRun();
		var output = InLobby(run, a => a["package"] = "{\"1\":{\"item\":102},\"2\":{\"item\":0},\"3\":{\"item\":0},\"4\":{\"item\":0}}",
			OpenItems + "\nclick " + Items + "shop_item_1/bt_info\nwait 1\nshow gui_root/tip/ItemDetailPrefab\nclick ItemDetailPrefab/bg_detail/bt_close\nwait 1\n"
			+ "click ShopPanel/bg_storeItem/item_0\nwait 1\nshow ShopPanel/bg_storeItem/item_0\nshow " + Resources + "bar_gold\nshow gui_root/tip");
		var detail = Shown(output, "gui_root/tip/ItemDetailPrefab");
		Assert.Contains("img_item [icon_item_102]", detail);
		Assert.Contains("txt_title \"大炸弹\"", detail);
		Assert.Contains("txt_info \"炸开一个大坑。\"", detail);
		Assert.Contains("txt_price \"价格：200金币\"", detail);
		Assert.DoesNotContain("ItemDetailPrefab", Shown(output, "gui_root/tip"));
		Assert.DoesNotContain("icon_item", Shown(output, "ShopPanel/bg_storeItem/item_0"));
		Assert.Contains("Text \"1100\"", Shown(output, Resources + "bar_gold"));
		Assert.Equal("0,0,0,0", Bag((string)run.Account()["package"]));
	}

	/// <summary>
	/// The first autobuy click explains the feature and the second does not, and turning the toggle
	/// on is stored in userconfig. After a battle that used the slot-1 item, that item is bought
	/// back into slot 1 with no message box.
	/// </summary>
	[Fact]
	public void AutoBuyIsExplainedOnceAndBuysTheUsedItemsBackAfterABattle()
	{
		var run = new HostRun();
		var output = InLobby(run, a => a["package"] = "{\"1\":{\"item\":101},\"2\":{\"item\":101},\"3\":{\"item\":102},\"4\":{\"item\":101}}",
			OpenItems + "\nclick ShopPanel/bg_storeItem/bt_autobuy\nwait 1\nshow gui_root/cover\n" + BoxOk + "\nclick ShopPanel/bg_storeItem/bt_autobuy\nwait 1\nshow gui_root/cover\n"
			+ "click ShopPanel/bg_storeItem/toggle_autobuy\nwait 1");
		var box = Shown(output, "gui_root/cover");
		Assert.Contains("txt_title \"自动购买\"", box);
		Assert.Contains("txt_desc \"打开后，每场对战结束自动买回用掉的道具。\"", box);
		Assert.DoesNotContain("MsgboxPanel", Shown(output, "gui_root/cover", 1));
		Assert.Contains("\"autobuy\":1", (string)run.Account()["userconfig"]);

		output = run.Run(HostRun.TouristLogin + "\n" + BattleUsingAnItem + "\nshow " + Resources + "bar_gold\nshow gui_root/cover\n" + OpenItems + "\nshow ShopPanel/bg_storeItem");
		// 930 fits 1000 plus the 30 that the next test's battle adds (50 to 80), less the 100 that
		// item 101 cost in AnItemIsBought.
		Assert.Contains("Text \"930\"", Shown(output, Resources + "bar_gold"));
		Assert.DoesNotContain("MsgboxPanel", Shown(output, "gui_root/cover"));
		var bag = Shown(output, "ShopPanel/bg_storeItem");
		Assert.Contains("toggle_autobuy (on)", bag);
		Assert.Contains("item_0\n    icon_item [icon_item_101]", bag);
		Assert.Equal("101,101,102,101", Bag((string)run.Account()["package"]));
		Assert.Equal(930, (int)run.Account()["money"]);
	}

	/// <summary>
	/// With 50 gold the used item cannot be bought back. A box says so, the toggle is off again,
	/// slot 1 stays empty and gold is 80 after the battle.
	/// </summary>
	[Fact]
	public void AutoBuyWithTooLittleGoldTellsThePlayerAndSwitchesOff()
	{
		var run = new HostRun();
		InLobby(run, a => { a["money"] = 50; a["package"] = "{\"1\":{\"item\":101},\"2\":{\"item\":101},\"3\":{\"item\":101},\"4\":{\"item\":101}}"; },
			OpenItems + "\nclick ShopPanel/bg_storeItem/toggle_autobuy\nwait 1");
		var output = run.Run(HostRun.TouristLogin + "\n" + BattleUsingAnItem + "\nshow gui_root/cover\n" + BoxOk + "\n" + OpenItems + "\nshow ShopPanel/bg_storeItem");
		var box = Shown(output, "gui_root/cover");
		Assert.Contains("txt_title \"金币不够\"", box);
		Assert.Contains("txt_desc \"金币不够，自动购买已关闭。\"", box);
		Assert.Contains("toggle_autobuy (off)", Shown(output, "ShopPanel/bg_storeItem"));
		Assert.Equal("0,101,101,101", Bag((string)run.Account()["package"]));
		Assert.Equal(80, (int)run.Account()["money"]);
	}

	/// <summary>
	/// Gold pack 1 gives 5000 gold for 45 diamonds, so gold goes from 1000 to 6000 and diamonds
	/// from 50 to 5. The digit grouping mark in the amount is wrapped in a transparent color tag.
	/// </summary>
	[Fact]
	public void GoldIsBoughtWithDiamonds()
	{
		var run = new HostRun();
		var output = InLobby(run, a => { }, OpenGold + "\nclick " + Golds + "shop_gold_item_1\nwait 1\nshow gui_root/tip/EnsureBuyPanel\nclick EnsureBuyPanel/img_bg/bt_buy\nwait 1\n"
			+ "show gui_root/tip\nshow " + Resources);
		var ensure = Shown(output, "gui_root/tip/EnsureBuyPanel");
		Assert.Contains("txt_desc \"一箱金币\"", ensure);
		Assert.Contains("txt_buyGold \"5<color=#00000000>'</color>000 金币\"", ensure);
		Assert.Contains("txt_money \"<color=#FFFFFFFF>45</color>\"", ensure);
		Assert.DoesNotContain("EnsureBuyPanel", Shown(output, "gui_root/tip"));
		var bars = Shown(output, Resources);
		Assert.Contains("bar_gold\n    Text \"6000\"", bars);
		Assert.Contains("bar_diamond\n    Text \"5\"", bars);
		Assert.Equal(6000, (int)run.Account()["money"]);
		Assert.Equal(5, (int)run.Account()["cash"]);
	}

	/// <summary>
	/// The real-money row priced at 6.00 only logs an unpaid payment request: no confirm panel
	/// opens, diamonds stay at 50 and no pay order is stored.
	/// </summary>
	[Fact]
	public void DiamondsForRealMoneyStayUnpaid()
	{
		var run = new HostRun();
		var output = InLobby(run, a => { }, OpenGold + "\nshow " + Golds + "shop_gold_item_2\nclick " + Golds + "shop_gold_item_2\nwait 1\nshow gui_root/tip\nshow " + Resources + "bar_diamond");
		Assert.Contains("txt_price \"￥6.00\"", Shown(output, Golds + "shop_gold_item_2"));
		Assert.Contains("AnySDK payForProduct 301: unpaid", output);
		Assert.DoesNotContain("EnsureBuyPanel", Shown(output, "gui_root/tip"));
		Assert.Contains("Text \"50\"", Shown(output, Resources + "bar_diamond"));
		Assert.Equal(50, (int)run.Account()["cash"]);
		Assert.Empty(run.Account()["payOrders"].AsArray());
	}
}

/// <summary>
/// Tests in this collection change process-wide state (console, current directory, culture,
/// singletons, static flags), so xUnit runs the collection with no other collection in parallel.
/// </summary>
[CollectionDefinition("host in this process", DisableParallelization = true)]
public class HostInThisProcess
{
}

/// <summary>A purchase the billing stand-in lets succeed: only this test's own call can do that, so the host runs inside the test.</summary>
[Collection("host in this process")]
public class PaidShopTests
{
	[Fact]
	public void APaidPurchaseAddsTheDiamondsOfItsRow()
	{
		var run = new HostRun();
		// The first run creates the tourist account, and the guide flag is set afterwards so that
		// the in-process run starts in the lobby.
		run.Run(HostRun.TouristLogin);
		run.SetAccount(a => a["hasFinishGuide"] = 1);
		var commands = Path.Combine(run.Data, "commands.txt");
		// The script ends with quit, so the host stops after the last show.
		File.WriteAllText(commands, HostRun.TouristLogin + "\n" + ShopTests.OpenGold + "\nclick " + ShopTests.Golds + "shop_gold_item_2\nwait 1\nshow " + ShopTests.Resources + "bar_diamond\nquit\n");
		var output = new StringWriter();
		var console = Console.Out;
		var folder = Directory.GetCurrentDirectory();
		// Set before Main runs in this same process, so the payment for row 301 succeeds.
		anysdk.AnySDKIAP.nextPaymentSucceeds = true;
		try
		{
			// Main runs from the project root with its console output captured, and both the
			// directory and the console are restored in finally.
			Directory.SetCurrentDirectory(HostRun.ProjectRoot());
			Console.SetOut(output);
			Program.Main(new[] { "--data", run.Data, "--device", run.Device, commands });
		}
		finally
		{
			Console.SetOut(console);
			Directory.SetCurrentDirectory(folder);
		}
		var text = output.ToString();
		Assert.Contains("AnySDK payForProduct 301: paid (set by a test)", text);
		// Diamonds go from 50 to 150 and exactly one pay order is stored.
		Assert.Contains("Text \"150\"", ShopTests.Shown(text, ShopTests.Resources + "bar_diamond"));
		Assert.Equal(150, (int)run.Account()["cash"]);
		Assert.Single(run.Account()["payOrders"].AsArray());
	}
}
