// Stand-in for the game server: the shop (tanks for diamonds, battle items for gold or the missing gold in
// diamonds, gold for diamonds), selling bag items, auto-buy after a battle, the user config and paid
// diamonds. Prices come from the data tables TankDataBuyTable, ItemDataTable and ResDataBuyTable.
// Part of ServerStandIn (see Server.cs).
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using LitJson;
	using UnityEngine;

	public partial class ServerStandIn
	{
		public const int BAG_SLOTS = 4;
		public const float DIAMONDS_PER_GOLD = 0.12f;     // the missing gold of an item, paid in diamonds (rounded up)
		public const float SELL_RATE = 0.5f;              // a sold item gives back this part of its gold price

		// ShopTabType
		const UInt32 SHOP_TANK = 0;
		const UInt32 SHOP_ITEM = 1;
		const UInt32 SHOP_GOLD = 2;
		// PackOperType and results
		const UInt32 PACK_CHANGE = 1;
		const UInt32 PACK_OK = 0;
		const UInt32 PACK_FAILED = 1;

		/// <summary>The bag: 1-based slot -> item id (the package property's JSON).</summary>
		SortedDictionary<int, int> bagOf(Account a)
		{
			SortedDictionary<int, int> bag = new SortedDictionary<int, int>();
			JsonData d = JsonMapper.ToObject(a.package);
			foreach (string k in d.Keys)
				bag[int.Parse(k)] = (int)d[k]["item"];
			return bag;
		}

		void setBag(Account a, SortedDictionary<int, int> bag)
		{
			// every slot is listed, an empty one with item 0 (the client's auto-buy list counts the slots)
			System.Text.StringBuilder sb = new System.Text.StringBuilder("{");
			for (int slot = 1; slot <= BAG_SLOTS; slot++)
			{
				int item;
				if (slot > 1)
					sb.Append(",");
				sb.Append("\"" + slot + "\":{\"item\":" + (bag.TryGetValue(slot, out item) ? Math.Max(item, 0) : 0) + "}");
			}
			sb.Append("}");
			a.package = sb.ToString();
			dirty = true;
			if (isClient(a))
				setProp(cur.entityId, "package", a.package);
		}

		int freeSlot(SortedDictionary<int, int> bag)
		{
			for (int i = 1; i <= BAG_SLOTS; i++)
			{
				if (!bag.ContainsKey(i) || bag[i] <= 0)
					return i;
			}
			return -1;
		}

		void setMoney(Account a, UInt64 money)
		{
			a.money = money;
			dirty = true;
			if (isClient(a))
				setProp(cur.entityId, "money", a.money);
		}

		void setCash(Account a, UInt64 cash)
		{
			a.cash = cash;
			dirty = true;
			if (isClient(a))
			{
				setProp(cur.entityId, "cash", a.cash);
				if (cur.className == "Player")
					toClient("onNotifyCash");
			}
		}

		void packResult(UInt32 result, UInt32 msg)
		{
			if (msg != 0)
				toClient("onMsgTips", msg);
			toClient("onPackOperRst", PACK_CHANGE, result);
		}

		void base_buyItem(int eid, UInt32 itemID, UInt32 useCash, UInt32 buyType)
		{
			Account a = cur.acc;
			if (buyType == SHOP_TANK)
			{
				object row;
				if (!table("TankDataBuyTable").TryGetValue((int)itemID, out row))
				{
					packResult(PACK_FAILED, MSG_FAILED);
					return;
				}
				if (a.tanks.Exists(t => t.tankID == itemID))
				{
					packResult(PACK_FAILED, MSG_TANK_OWNED);
					return;
				}
				UInt64 price = ((tankDataBuyInfo)row).price;
				if (a.cash < price)
				{
					packResult(PACK_FAILED, MSG_DIAMOND_LACK);
					return;
				}
				setCash(a, a.cash - price);
				addTank(a, itemID);
				pushTankList();
				packResult(PACK_OK, 0);
			}
			else if (buyType == SHOP_ITEM)
			{
				object row;
				SortedDictionary<int, int> bag = bagOf(a);
				int slot = freeSlot(bag);
				if (!table("ItemDataTable").TryGetValue((int)itemID, out row))
				{
					packResult(PACK_FAILED, 0);
					return;
				}
				if (slot < 0)
				{
					packResult(PACK_FAILED, MSG_BAG_FULL);
					return;
				}
				if (!pay(a, ((ItemDataInfo)row).itemPrice, useCash != 0))
					return;
				bag[slot] = (int)itemID;
				setBag(a, bag);
				packResult(PACK_OK, 0);
			}
			else if (buyType == SHOP_GOLD)
			{
				object found;
				// real-money packs come only through payItem
				if (!table("ResDataBuyTable").TryGetValue((int)itemID, out found) || ((resDataBuyInfo)found).buyType == 1)
				{
					packResult(PACK_FAILED, 0);
					return;
				}
				// the price the client shows (its table holds the one of its language)
				resDataBuyInfo row = (resDataBuyInfo)found;
				UInt64 price = (UInt64)row.price;
				if (a.cash < price)
				{
					packResult(PACK_FAILED, MSG_DIAMOND_LACK);
					return;
				}
				setCash(a, a.cash - price);
				give(a, row);
				packResult(PACK_OK, 0);
			}
		}

		/// <summary>Pays a gold price; with useCash the missing gold is paid in diamonds.</summary>
		bool pay(Account a, UInt64 price, bool useCash)
		{
			if (a.money >= price)
			{
				setMoney(a, a.money - price);
				return true;
			}
			if (!useCash)
			{
				packResult(PACK_FAILED, MSG_GOLD_LACK);
				return false;
			}
			UInt64 diamonds = (UInt64)Mathf.CeilToInt((price - a.money) * DIAMONDS_PER_GOLD);
			if (a.cash < diamonds)
			{
				packResult(PACK_FAILED, MSG_DIAMOND_LACK);
				return false;
			}
			setCash(a, a.cash - diamonds);
			setMoney(a, 0);
			return true;
		}

		/// <summary>What a ResDataBuyTable row gives: getNum diamonds (getType 1) or gold.</summary>
		void give(Account a, resDataBuyInfo row)
		{
			UInt64 n = row.getNum;
			if (row.getType == 1)
				setCash(a, a.cash + n);
			else
				setMoney(a, a.money + n);
		}

		void base_sellItem(int eid, string slotText)
		{
			Account a = cur.acc;
			int slot;
			SortedDictionary<int, int> bag = bagOf(a);
			if (!int.TryParse(slotText, out slot) || !bag.ContainsKey(slot) || bag[slot] <= 0)
			{
				packResult(PACK_FAILED, 0);
				return;
			}
			ItemDataInfo row = (ItemDataInfo)table("ItemDataTable")[bag[slot]];
			bag.Remove(slot);
			setBag(a, bag);
			setMoney(a, a.money + (UInt64)(row.itemPrice * SELL_RATE));
			packResult(PACK_OK, 0);
		}

		/// <summary>buyItemForAuto("i1:i2:i3:i4"): each slot gets its item again, paid in gold, while the gold lasts.</summary>
		void base_buyItemForAuto(int eid, string itemList)
		{
			Account a = cur.acc;
			string[] ids = itemList.Split(':');
			SortedDictionary<int, int> bag = bagOf(a);
			bool changed = false;
			for (int i = 0; i < ids.Length && i < BAG_SLOTS; i++)
			{
				int id;
				int slot = i + 1;
				if (!int.TryParse(ids[i], out id) || id <= 0 || (bag.ContainsKey(slot) && bag[slot] == id))
					continue;
				UInt64 price = ((ItemDataInfo)table("ItemDataTable")[id]).itemPrice;
				if (a.money < price)
					continue;
				setMoney(a, a.money - price);
				bag[slot] = id;
				changed = true;
			}
			if (changed)
				setBag(a, bag);
			toClient("onPackOperRst", PACK_CHANGE, changed ? PACK_OK : PACK_FAILED);
		}

		void base_setUserConfig(int eid, string key, UInt32 val)
		{
			Account a = cur.acc;
			JsonData d = JsonMapper.ToObject(a.userconfig);
			d[key] = (int)val;
			a.userconfig = d.ToJson();
			dirty = true;
			setProp(cur.entityId, "userconfig", a.userconfig);
		}

		/// <summary>A paid order (the billing platform said paid): the ResDataBuyTable row's diamonds, once per order.</summary>
		void base_payItem(int eid, string orderID, UInt32 productID)
		{
			Account a = cur.acc;
			if (a.payOrders.Contains(orderID))
				return;
			a.payOrders.Add(orderID);
			give(a, (resDataBuyInfo)table("ResDataBuyTable")[(int)productID]);
		}
	}
}
