// Stand-in for the game server: the hall's rooms (tables): list, create, join, quick join, search, leave,
// seats, tank and camp, ready, owner settings (map, score range, speed, items, password), kick, invitations,
// and the owner's start. Every room change is broadcast as onRefreshTableInfo. Part of ServerStandIn.
namespace KBEngine
{
	using System;
	using System.Collections.Generic;

	public partial class ServerStandIn
	{
		public const int SEAT_COUNT = 8;
		const int SEAT_EMPTY = 0;
		const int SEAT_CLOSED = -1;
		const int SEAT_INVITED = -2;
		const int ROOM_WAITING = 0;
		const int ROOM_GAMING = 1;        // ProtoMsg.EnumGameState_gameing
		const int MEMBER_IN_ROOM = 1;
		const int MEMBER_IN_GAME = 3;
		public const int ROOM_MAX_POINT = 99999;

		class Member
		{
			public Account acc;
			public int id;                 // entity id
			public int tankID;             // 0: random
			public int camp;               // 1..8
			public byte isReady;
		}

		class Invite
		{
			public Account acc;
			public Account inviter;
			public int pos;
			public UInt32 time;
		}

		class Room
		{
			public int id;
			public string name = "";
			public string password = "";
			public int ownerID;
			public UInt32 createTime;
			public int minpoint;
			public int maxpoint = ROOM_MAX_POINT;
			public int roundSpeed = 0;
			public int sceneid = 0;
			public int itemOnOff = 1;
			public int state = ROOM_WAITING;
			public int[] seats = new int[SEAT_COUNT];
			public List<Member> players = new List<Member>();
			public List<Invite> invites = new List<Invite>();
			public List<Account> kicked = new List<Account>();
		}

		List<Room> rooms = new List<Room>();
		int nextRoomId = 101;

		Room roomOf(Account a)
		{
			return rooms.Find(r => r.players.Exists(m => m.acc == a));
		}

		Room findRoom(int id)
		{
			return rooms.Find(r => r.id == id);
		}

		Member memberOf(Room r, Account a)
		{
			return r == null ? null : r.players.Find(m => m.acc == a);
		}

		/// <summary>The entity id an account has in the hall: the client's proxy entity, or the bot's.</summary>
		int entityIdOf(Account a)
		{
			if (cur != null && cur.acc == a)
				return cur.entityId;
			return botEntityId(a);
		}

		Dictionary<string, object> tableInfo(Room r)
		{
			Dictionary<string, object> t = new Dictionary<string, object>();
			t["id"] = r.id;
			t["state"] = r.state;
			t["ownerID"] = r.ownerID;
			t["createTime"] = r.createTime;
			t["needPwd"] = r.password.Length > 0 ? 1 : 0;
			t["minpoint"] = r.minpoint;
			t["maxpoint"] = r.maxpoint;
			t["roundSpeed"] = r.roundSpeed;
			t["sceneid"] = r.sceneid;
			t["itemOnOff"] = r.itemOnOff;
			t["name"] = r.name;
			t["password"] = r.password;
			List<object> seats = new List<object>();
			foreach (int s in r.seats)
				seats.Add(s);
			t["seats"] = seats;
			List<object> players = new List<object>();
			foreach (Member m in r.players)
			{
				Dictionary<string, object> p = new Dictionary<string, object>();
				p["id"] = m.id;
				p["dbid"] = m.acc.dbid;
				p["name"] = m.acc.name;
				p["tankID"] = m.tankID;
				p["camp"] = m.camp;
				p["isReady"] = m.isReady;
				p["state"] = r.state == ROOM_GAMING ? MEMBER_IN_GAME : MEMBER_IN_ROOM;
				p["point"] = m.acc.score;
				players.Add(p);
			}
			t["players"] = players;
			List<object> invites = new List<object>();
			foreach (Invite iv in r.invites)
			{
				Dictionary<string, object> p = new Dictionary<string, object>();
				p["id"] = entityIdOf(iv.acc);
				p["pos"] = iv.pos;
				p["time"] = iv.time;
				p["dbid"] = (Int64)iv.acc.dbid;
				invites.Add(p);
			}
			t["inviteplayers"] = invites;
			return t;
		}

		/// <summary>The client hears of a change of its room by onRefreshTableInfo (the bots look each second).</summary>
		void roomChanged(Room r)
		{
			if (cur != null && r.players.Exists(m => m.acc == cur.acc) && cur.className == "Player")
				toClient("onRefreshTableInfo", tableInfo(r));
		}

		int freeSeat(Room r)
		{
			for (int i = 0; i < SEAT_COUNT; i++)
			{
				if (r.seats[i] == SEAT_EMPTY)
					return i;
			}
			return -1;
		}

		int seatCount(Room r)
		{
			int n = 0;
			foreach (int s in r.seats)
			{
				if (s != SEAT_CLOSED)
					n++;
			}
			return n;
		}

		Room newRoom(Account owner, string name, int low, int high, string pwd)
		{
			leaveAll(owner);
			Room r = new Room();
			r.id = nextRoomId++;
			r.name = name ?? "";
			r.password = pwd ?? "";
			r.minpoint = low;
			r.maxpoint = high;
			r.createTime = now();
			rooms.Add(r);
			seat(r, owner, 0);
			r.ownerID = entityIdOf(owner);
			return r;
		}

		/// <summary>Seats an account in the room (at pos, or the first free seat).</summary>
		Member seat(Room r, Account a, int pos)
		{
			if (pos < 0)
				pos = freeSeat(r);
			if (pos < 0)
				return null;
			foreach (Invite own in r.invites.FindAll(iv => iv.acc == a))
				r.seats[own.pos] = SEAT_EMPTY;
			r.invites.RemoveAll(iv => iv.acc == a || iv.pos == pos);
			Member m = new Member();
			m.acc = a;
			m.id = entityIdOf(a);
			m.tankID = a.tanks.Count > 0 ? (int)a.tanks[0].tankID : 0;
			m.camp = pos % 2 + 1;
			r.seats[pos] = m.id;
			r.players.Add(m);
			if (r.players.Count == 1)
				r.ownerID = m.id;
			notifyFriendsState(a, 2);
			return m;
		}

		/// <summary>Takes an account out of its room; the next player owns it; an empty room closes.</summary>
		void unseat(Room r, Account a)
		{
			Member m = memberOf(r, a);
			if (m == null)
				return;
			r.players.Remove(m);
			for (int i = 0; i < SEAT_COUNT; i++)
			{
				if (r.seats[i] == m.id)
					r.seats[i] = SEAT_EMPTY;
			}
			r.invites.RemoveAll(iv => iv.inviter == a);
			for (int i = 0; i < SEAT_COUNT; i++)
			{
				if (r.seats[i] == SEAT_INVITED && !r.invites.Exists(iv => iv.pos == i))
					r.seats[i] = SEAT_EMPTY;
			}
			if (r.players.Count == 0)
			{
				rooms.Remove(r);
			}
			else if (r.ownerID == m.id)
			{
				r.ownerID = r.players[0].id;
				r.players[0].isReady = 0;
			}
			notifyFriendsState(a, 1);
		}

		void leaveAll(Account a)
		{
			Room r = roomOf(a);
			if (r == null)
				return;
			battleLeave(r, a);
			unseat(r, a);
			if (rooms.Contains(r))
				roomChanged(r);
		}

		/// <summary>Why an account cannot join a room: 0 it can, 1 needs a password, 2 full or playing, 3 not found, 4 out of its score range.</summary>
		int joinCheck(Room r, Account a, string pwd)
		{
			if (r == null)
				return 3;
			if (r.state == ROOM_GAMING || freeSeat(r) < 0)
				return 2;
			if (r.password.Length > 0 && r.password != pwd)
				return 1;
			if (a.score < r.minpoint || a.score > r.maxpoint)
				return 4;
			return 0;
		}

		void join(Room r, Account a)
		{
			Room old = roomOf(a);
			if (old == r)
			{
				roomChanged(r);
				return;
			}
			if (old != null)
				leaveAll(a);
			seat(r, a, -1);
			roomChanged(r);
		}

		Member ownerOp()
		{
			Room r = roomOf(cur.acc);
			if (r == null || r.state == ROOM_GAMING || r.ownerID != cur.entityId)
				return null;
			return memberOf(r, cur.acc);
		}

		// ---------------- requests ----------------

		void base_refreshTableList(int eid)
		{
			List<object> values = new List<object>();
			foreach (Room r in rooms)
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				d["id"] = r.id;
				d["name"] = r.name;
				d["state"] = r.state;
				d["playerNum"] = r.players.Count;
				d["maxPlayerNum"] = seatCount(r);
				d["needPwd"] = r.password.Length > 0 ? 1 : 0;
				d["minpoint"] = r.minpoint;
				d["maxpoint"] = r.maxpoint;
				d["createTime"] = r.createTime;
				values.Add(d);
			}
			Dictionary<string, object> infos = new Dictionary<string, object>();
			infos["values"] = values;
			toClient("onRefreshTableList", infos);
		}

		void base_refreshTableInfo(int eid)
		{
			// answered on the next frame, as over a network: the hall asks from its Start, before it is placed in the lobby
			pending.Add(tableReinfo);
		}

		void tableReinfo()
		{
			Room r = rebindMember();
			if (r != null)
				toClient("onRefreshTableInfo", tableInfo(r));
		}

		/// <summary>Back from a battle or a new login the player's hall entity has a new id: the room follows it.</summary>
		Room rebindMember()
		{
			Room r = roomOf(cur.acc);
			if (r == null)
				return null;
			Member m = memberOf(r, cur.acc);
			if (m.id != cur.entityId)
			{
				for (int i = 0; i < SEAT_COUNT; i++)
				{
					if (r.seats[i] == m.id)
						r.seats[i] = cur.entityId;
				}
				if (r.ownerID == m.id)
					r.ownerID = cur.entityId;
				m.id = cur.entityId;
			}
			return r;
		}

		void base_createTable(int eid, string name, UInt32 scoreLow, UInt32 scoreHigh, string pwd)
		{
			Room r = newRoom(cur.acc, name, (int)scoreLow, (int)scoreHigh, pwd);
			cur.acc.roomconfig = "{\"roomname\":" + System.Text.Json.JsonSerializer.Serialize(r.name) + ",\"minpoint\":" + r.minpoint + ",\"maxpoint\":" + r.maxpoint + "}";
			dirty = true;
			setProp(cur.entityId, "roomconfig", cur.acc.roomconfig);
			roomChanged(r);
		}

		void base_joinTable(int eid, Int32 tableID, string pwd)
		{
			Room r = findRoom(tableID);
			if (roomOf(cur.acc) == r && r != null)
			{
				roomChanged(r);
				return;
			}
			if (joinCheck(r, cur.acc, pwd) != 0)
			{
				toClient("onJoinTableFailed");
				return;
			}
			join(r, cur.acc);
		}

		void base_quickJoinTable(int eid)
		{
			Room r = rooms.Find(x => x.password.Length == 0 && joinCheck(x, cur.acc, "") == 0);
			if (r == null)
			{
				toClient("onJoinTableFailed");
				return;
			}
			join(r, cur.acc);
		}

		void base_searchTable(int eid, Int32 tableID)
		{
			// answered a frame later, as over a network: the search box that sent it is gone by then
			pending.Add(() =>
			{
				Room r = findRoom(tableID);
				int rst = joinCheck(r, cur.acc, "");
				if (rst == 4)
					rst = 2;
				toClient("onSearchTableRst", (UInt32)tableID, (UInt32)rst);
				if (rst == 0)
					join(r, cur.acc);
			});
		}

		void base_quitTable(int eid)
		{
			Room r = roomOf(cur.acc);
			if (r != null && r.state != ROOM_GAMING)
			{
				unseat(r, cur.acc);
				if (rooms.Contains(r))
					roomChanged(r);
			}
			toClient("onQuitTable");
		}

		void base_changeReady(int eid, Int32 ready)
		{
			Room r = roomOf(cur.acc);
			if (r == null || r.state == ROOM_GAMING)
				return;
			Member m = memberOf(r, cur.acc);
			if (r.ownerID == m.id)
			{
				if (canStart(r))
					startGame(r);
				else
					roomChanged(r);
				return;
			}
			m.isReady = (byte)(ready != 0 ? 1 : 0);
			roomChanged(r);
		}

		/// <summary>The owner may start when every other player is ready and at least two camps are in the room.</summary>
		bool canStart(Room r)
		{
			HashSet<int> camps = new HashSet<int>();
			foreach (Member m in r.players)
			{
				camps.Add(m.camp);
				if (m.id != r.ownerID && m.isReady != 1)
					return false;
			}
			return camps.Count >= 2;
		}

		void startGame(Room r)
		{
			r.state = ROOM_GAMING;
			r.invites.Clear();
			for (int i = 0; i < SEAT_COUNT; i++)
			{
				if (r.seats[i] == SEAT_INVITED)
					r.seats[i] = SEAT_EMPTY;
			}
			foreach (Member m in r.players)
				notifyFriendsState(m.acc, 3);
			if (cur != null && memberOf(r, cur.acc) != null)
				toClient("onGameReady");
			battleStart(r);
		}

		void base_changePlayerInfo(int eid, Int64 tankDBID, Int32 tankID, Int32 camp)
		{
			Room r = roomOf(cur.acc);
			if (r == null || r.state == ROOM_GAMING)
				return;
			Member m = memberOf(r, cur.acc);
			if (tankDBID != 0 && !cur.acc.tanks.Exists(t => (Int64)t.tankDBID == tankDBID))
			{
				roomChanged(r);
				return;
			}
			m.tankID = tankID;
			if (camp >= 1 && camp <= SEAT_COUNT)
				m.camp = camp;
			roomChanged(r);
		}

		void base_operSeat(int eid, Int32 roomID, Int32 pos, bool seatIsClosed)
		{
			if (pos < 0 || pos >= SEAT_COUNT)
				return;
			ownerSet(r =>
			{
				if (r.seats[pos] == SEAT_CLOSED)
					r.seats[pos] = SEAT_EMPTY;
				else if (r.seats[pos] == SEAT_EMPTY)
					r.seats[pos] = SEAT_CLOSED;
			});
		}

		void base_removeSeatPlayer(int eid, Int32 roomID, Int32 pos, Int32 playerID)
		{
			Member me = ownerOp();
			if (me == null || playerID == me.id)
				return;
			Room r = roomOf(cur.acc);
			Member m = r.players.Find(x => x.id == playerID);
			if (m == null)
				return;
			unseat(r, m.acc);
			if (!r.kicked.Contains(m.acc))
				r.kicked.Add(m.acc);
			roomChanged(r);
		}

		/// <summary>A room setting only its owner changes, outside a battle.</summary>
		void ownerSet(Action<Room> change)
		{
			if (ownerOp() == null)
				return;
			Room r = roomOf(cur.acc);
			change(r);
			roomChanged(r);
		}

		void base_changeSceneid(int eid, Int32 sceneID)
		{
			ownerSet(r => r.sceneid = sceneID);
		}

		void base_changeRoundSpeed(int eid, Int32 speed)
		{
			ownerSet(r => r.roundSpeed = speed);
		}

		void base_changeItemOnOff(int eid, Int32 useEnable)
		{
			ownerSet(r => r.itemOnOff = useEnable);
		}

		void base_changeEnterPoint(int eid, Int32 low, Int32 high)
		{
			ownerSet(r =>
			{
				r.minpoint = Math.Min(low, high);
				r.maxpoint = Math.Max(low, high);
			});
		}

		void base_cancelEnterPwd(int eid)
		{
			ownerSet(r => r.password = "");
		}

		void base_inviteFriendJoin(int eid, UInt64 friendDBID)
		{
			Room r = roomOf(cur.acc);
			Account f = findAccountByDBID(friendDBID);
			if (r == null || r.state == ROOM_GAMING || f == null || roomOf(f) == r || r.invites.Exists(iv => iv.acc == f))
				return;
			int pos = freeSeat(r);
			if (pos < 0)
			{
				roomChanged(r);
				return;
			}
			invite(r, cur.acc, f, pos);
		}

		void invite(Room r, Account from, Account to, int pos)
		{
			Invite iv = new Invite();
			iv.acc = to;
			iv.inviter = from;
			iv.pos = pos;
			iv.time = now();
			r.invites.Add(iv);
			r.seats[pos] = SEAT_INVITED;
			roomChanged(r);
			if (to.isBot)
				botInvited(to, r, iv);
			else if (isClient(to) && cur.className == "Player")
				toClient("onInvitePlayer", from.dbid, (UInt32)r.id);
			// an invitation lapses after 20 s
			after(21f, () => inviteEnd(r, iv, false));
		}

		/// <summary>An invitation is answered (or lapses): the seat is freed, and taken when accepted.</summary>
		void inviteEnd(Room r, Invite iv, bool accept)
		{
			if (!r.invites.Contains(iv))
				return;
			r.invites.Remove(iv);
			if (r.seats[iv.pos] == SEAT_INVITED)
				r.seats[iv.pos] = SEAT_EMPTY;
			if (accept && rooms.Contains(r) && r.state != ROOM_GAMING && roomOf(iv.acc) != r)
			{
				if (roomOf(iv.acc) != null)
					leaveAll(iv.acc);
				seat(r, iv.acc, iv.pos);
			}
			if (rooms.Contains(r))
				roomChanged(r);
		}

		void base_replyInviteFriendJoin(int eid, UInt64 inviterDBID, UInt32 roomID, Int32 reply)
		{
			Room r = findRoom((int)roomID);
			if (r == null)
			{
				if (reply != 0)
					toClient("onJoinTableFailed");
				return;
			}
			Invite iv = r.invites.Find(x => x.acc == cur.acc);
			if (iv == null)
			{
				if (reply != 0)
					toClient("onJoinTableFailed");
				return;
			}
			inviteEnd(r, iv, reply != 0);
		}
	}
}
