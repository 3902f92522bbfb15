// Stand-in for the game server (not rebuilt): a plain in-process server that answers the client's requests
// with the calls the client expects back. This file: the core (accounts kept in a JSON file in
// Application.persistentDataPath as a server keeps them in its database, login, relogin, the client's
// entities, request dispatch, timers, the data tables). Each area adds its answers in its own file
// (ServerRooms, ServerShop, ServerSocial, ServerTasks, ServerBattle) and the bots live in Bots.cs.
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using UnityEngine;

	public partial class ServerStandIn
	{
		// ---- where a new player starts ----
		public const UInt64 START_MONEY = 1000;          // gold
		public const UInt64 START_CASH = 50;             // diamonds
		public const UInt32 START_LEVEL = 1;
		public const Int32 START_SCORE = 1000;
		public const int START_TANK_COUNT = 1;           // the first rows of TankDataInfoTable (by tankID): tank 1
		public static readonly int[] DAILY_TASKS = { 1, 2, 4 };   // the DailyTaskTable rows a day's tasks are

		public const string ACCOUNTS_FILE = "server_accounts.json";

		// onMsgTips ids (the client's MsgDict maps them to text keys)
		public const UInt32 MSG_FAILED = 16;
		public const UInt32 MSG_GOLD_LACK = 2;
		public const UInt32 MSG_DIAMOND_LACK = 3;
		public const UInt32 MSG_BAG_FULL = 4;
		public const UInt32 MSG_TANK_OWNED = 13;
		public const UInt32 MSG_PLAYER_NOT_FOUND = 1;
		public const UInt32 MSG_TASK_NOT_DONE = 6;
		public const UInt32 MSG_EXP_LACK = 5;

		public class TankRec
		{
			public UInt64 tankDBID;
			public UInt32 tankID;
		}

		public class FriendRec
		{
			public UInt64 dbid;
			public UInt32 isApply;       // 1: a request from that player waiting for this account's answer
			public UInt32 applyTime;
		}

		public class Account
		{
			public string account = "";
			public string password = "";
			public bool isBot;
			public UInt64 dbid;
			public UInt64 showid;
			public string name = "";
			public UInt32 level = START_LEVEL;
			public UInt32 exp;
			public UInt64 money = START_MONEY;
			public UInt64 cash = START_CASH;
			public Int32 score = START_SCORE;
			public Int32 lastRankOrder;
			public byte hasFinishGuide;
			public Int32 curGuideSection;
			public string questconfig = "{\"continuewintimes\":0,\"continuewinrewards\":0,\"changedailyquesttime\":\"\"}";
			public string userconfig = "{\"autobuy\":0}";
			public string roomconfig = "{\"roomname\":\"\",\"minpoint\":0,\"maxpoint\":0}";
			public string package = "{}";
			public string dailyTasks = ";";
			public string taskDay = "";
			public List<TankRec> tanks = new List<TankRec>();
			public List<FriendRec> friends = new List<FriendRec>();
			public List<ChatRec> offlineChats = new List<ChatRec>();   // private messages that came while the player was away
			public List<string> payOrders = new List<string>();
		}

		public class Store
		{
			// stand-in settings, kept in the accounts file as a server keeps its configuration (a try may change them there)
			public string serverVersion = null;        // null: the client's version (no update needed)
			public string serverScriptVersion = null;  // null: the client's script version
			public bool acceptRelogin = true;          // false: reLoginBaseapp fails as if the server were gone
			public UInt64 nextDBID = 100000001;   // 9 digits: a DBID is also the friend code a player shows and types (showid)
			public List<Account> accounts = new List<Account>();
			public List<string> feedback = new List<string>();   // sendFeedback: "account <email>: content"
		}

		/// <summary>The server side of a connected player: its account and the id of its current proxy entity.</summary>
		class Session
		{
			public Account acc;
			public int entityId;
			public string className = "Player";
		}

		class Timer
		{
			public float time;
			public Action action;
		}

		KBEngineApp client;
		Store store;
		Session cur;                      // the local client's session (null before login)
		int nextEntityId = 1;
		bool dirty;
		List<KeyValuePair<string, object[]>> requests = new List<KeyValuePair<string, object[]>>();
		List<Action> pending = new List<Action>();
		List<Timer> timers = new List<Timer>();

		public ServerStandIn(KBEngineApp client)
		{
			this.client = client;
			load();
		}

		// ---------------- frame ----------------

		internal void process()
		{
			List<Action> acts = pending;
			pending = new List<Action>();
			foreach (Action a in acts)
				run(a);

			List<KeyValuePair<string, object[]>> reqs = requests;
			requests = new List<KeyValuePair<string, object[]>>();
			foreach (KeyValuePair<string, object[]> r in reqs)
				dispatch(r.Key, r.Value);

			float now = Time.time;
			List<Timer> due = timers.FindAll(t => t.time <= now);
			timers.RemoveAll(t => t.time <= now);
			foreach (Timer t in due)
				run(t.action);

			botsUpdate();
			syncPlayerPosition();

			if (dirty)
				save();
		}

		void run(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		void after(float seconds, Action a)
		{
			Timer t = new Timer();
			t.time = Time.time + seconds;
			t.action = a;
			timers.Add(t);
		}

		/// <summary>A remote call from the client: base methods are answered by base_NAME, cell methods by cell_NAME.</summary>
		internal void receive(int entityId, bool cell, string method, object[] args)
		{
			object[] full = new object[args.Length + 1];
			full[0] = entityId;
			Array.Copy(args, 0, full, 1, args.Length);
			requests.Add(new KeyValuePair<string, object[]>((cell ? "cell_" : "base_") + method, full));
		}

		void dispatch(string name, object[] args)
		{
			MethodInfo m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (m == null)
			{
				Debug.LogWarning("server stand-in: no answer for " + name);
				return;
			}
			Event.invoke(this, m, args, "server " + name);
		}

		int newEntityId()
		{
			return nextEntityId++;
		}

		static UInt32 now()
		{
			return (UInt32)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// ---------------- to the client ----------------

		void toClient(string method, params object[] args)
		{
			if (cur == null || !client.connected)
				return;
			client.callEntity(cur.entityId, method, args);
		}

		void toEntity(int id, string method, params object[] args)
		{
			if (cur == null || !client.connected)
				return;
			client.callEntity(id, method, args);
		}

		/// <summary>Sets a property of the client's entity (its set_ hook runs on the client).</summary>
		void setProp(int id, string name, object value)
		{
			if (cur == null || !client.connected)
				return;
			client.setProperty(id, name, value);
		}

		bool isClient(Account a)
		{
			return cur != null && a == cur.acc && client.connected;
		}

		// ---------------- login ----------------

		internal void login(string account, string password, string playerName, string clientVersion, string clientScriptVersion)
		{
			pending.Add(() => doLogin(account, password, playerName, clientVersion, clientScriptVersion));
		}

		void doLogin(string account, string password, string playerName, string clientVersion, string clientScriptVersion)
		{
			// the bots start with the first login, when the client has loaded the data tables their accounts need
			if (bots.Count == 0)
				initBots();
			if (store.serverVersion != null && store.serverVersion != clientVersion)
			{
				Event.fireOut("onVersionNotMatch", clientVersion, store.serverVersion);
				return;
			}
			if (store.serverScriptVersion != null && store.serverScriptVersion != clientScriptVersion)
			{
				Event.fireOut("onScriptVersionNotMatch", clientScriptVersion, store.serverScriptVersion);
				return;
			}
			if (string.IsNullOrEmpty(account))
			{
				Event.fireOut("onLoginFailed", KBEngineApp.ERR_NAME);
				return;
			}

			Account acc = findAccount(account);
			if (acc != null && acc.password != password)
			{
				Event.fireOut("onLoginFailed", KBEngineApp.ERR_NAME_PASSWORD);
				return;
			}
			if (acc == null)
				acc = newAccount(account, password, playerName ?? "", false);

			if (cur != null)
				sessionEnd();

			Event.fireOut("onLoginBaseapp");
			cur = new Session();
			cur.acc = acc;
			cur.entityId = newEntityId();
			createPlayer();
			rebindMember();
			sessionStart();
		}

		/// <summary>Gives the client a Player entity (the hall proxy) with the account's properties, then the login pushes.</summary>
		void createPlayer()
		{
			Account a = cur.acc;
			cur.className = "Player";
			Dictionary<string, object> props = new Dictionary<string, object>();
			props["name"] = a.name;
			props["level"] = a.level;
			props["exp"] = a.exp;
			props["money"] = a.money;
			props["cash"] = a.cash;
			props["score"] = a.score;
			props["questconfig"] = a.questconfig;
			props["userconfig"] = a.userconfig;
			props["roomconfig"] = a.roomconfig;
			props["package"] = a.package;
			props["curGuideSection"] = a.curGuideSection;
			props["hasFinishGuide"] = a.hasFinishGuide;
			props["showid"] = a.showid;
			client.createEntity("Player", cur.entityId, props, true);

			toClient("onSelfDBID", a.dbid);
			toClient("onSyncTime", now());
			pushTankList();
			pushFriends();
			pushDailyTasks();
			toClient("onNotifyCash");
		}

		internal bool canRelogin(string account)
		{
			return store.acceptRelogin && cur != null && cur.acc.account == account;
		}

		/// <summary>A player is online (after login): friends hear of it.</summary>
		void sessionStart()
		{
			notifyFriendsState(cur.acc, 1);
			botsPlayerLogin(cur.acc);
		}

		/// <summary>The player's session ends (another login replaces it): it leaves its room and battle.</summary>
		void sessionEnd()
		{
			leaveAll(cur.acc);
			notifyFriendsState(cur.acc, 0);
			cur = null;
		}

		// the hall re-push after a reconnect
		void base_reloginHall(int eid)
		{
			pushFriends();
			toClient("onSyncTime", now());
			tableReinfo();
		}

		// ---------------- accounts ----------------

		Account findAccount(string account)
		{
			return store.accounts.Find(a => a.account == account);
		}

		Account findAccountByDBID(UInt64 dbid)
		{
			return store.accounts.Find(a => a.dbid == dbid);
		}

		Account newAccount(string account, string password, string name, bool isBot)
		{
			Account a = new Account();
			a.account = account;
			a.password = password;
			a.isBot = isBot;
			a.name = name;
			a.dbid = store.nextDBID++;
			a.showid = a.dbid;
			List<int> tankIDs = new List<int>(table("TankDataInfoTable").Keys);
			tankIDs.Sort();
			for (int i = 0; i < START_TANK_COUNT; i++)
				addTank(a, (UInt32)tankIDs[i]);
			a.dailyTasks = newDailyTasks(a);
			store.accounts.Add(a);
			dirty = true;
			return a;
		}

		void addTank(Account a, UInt32 tankID)
		{
			TankRec t = new TankRec();
			t.tankDBID = a.dbid * 1000 + (UInt64)a.tanks.Count + 1;
			while (a.tanks.Exists(x => x.tankDBID == t.tankDBID))
				t.tankDBID++;
			t.tankID = tankID;
			a.tanks.Add(t);
			dirty = true;
		}

		void pushTankList()
		{
			List<object> values = new List<object>();
			foreach (TankRec t in cur.acc.tanks)
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				d["tankDBID"] = t.tankDBID;
				d["tankID"] = t.tankID;
				values.Add(d);
			}
			Dictionary<string, object> infos = new Dictionary<string, object>();
			infos["values"] = values;
			toClient("onTankInfoList", infos);
		}

		string accountsPath()
		{
			return Path.Combine(Application.persistentDataPath, ACCOUNTS_FILE);
		}

		void load()
		{
			string path = accountsPath();
			store = File.Exists(path) ? System.Text.Json.JsonSerializer.Deserialize<Store>(File.ReadAllText(path), jsonOptions()) : new Store();
		}

		void save()
		{
			dirty = false;
			File.WriteAllText(accountsPath(), System.Text.Json.JsonSerializer.Serialize(store, jsonOptions()));
		}

		static System.Text.Json.JsonSerializerOptions jsonOptions()
		{
			System.Text.Json.JsonSerializerOptions o = new System.Text.Json.JsonSerializerOptions();
			o.IncludeFields = true;
			o.WriteIndented = true;
			return o;
		}

		// ---------------- data tables (the client's, as TableDataManager loaded them) ----------------

		static Dictionary<int, object> table(string tableName)
		{
			return TableDataManager.instance.getTableData(tableName);
		}
	}
}
