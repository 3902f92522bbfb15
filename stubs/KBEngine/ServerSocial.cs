// Stand-in for the game server: friends (requests by DBID or by the 9-digit show id, answers, removal,
// online states) and chat (private, kept for an away player until the login; hall; room). Part of ServerStandIn (see Server.cs).
namespace KBEngine
{
	using System;
	using System.Collections.Generic;

	public partial class ServerStandIn
	{
		// chat types (EnumChatType): 0 private, 1 hall, 2 room
		const UInt32 CHAT_P2P = 0;
		const UInt32 CHAT_HALL = 1;
		const UInt32 CHAT_ROOM = 2;

		public class ChatRec
		{
			public UInt64 dbid;
			public string name;
			public string content;
		}

		// friend states (EnumFriendState): 0 off, 1 hall, 2 room, 3 game
		int friendState(Account a)
		{
			if (a.isBot)
				return roomOf(a) != null ? (roomOf(a).state == ROOM_GAMING ? 3 : 2) : 1;
			if (cur == null || cur.acc != a || !client.connected)
				return 0;
			Room r = roomOf(a);
			if (r == null)
				return 1;
			return r.state == ROOM_GAMING ? 3 : 2;
		}

		void pushFriends()
		{
			List<object> values = new List<object>();
			Dictionary<string, object> states = new Dictionary<string, object>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder("{");
			foreach (FriendRec f in cur.acc.friends)
			{
				Account fa = findAccountByDBID(f.dbid);
				if (fa == null)
					continue;
				Dictionary<string, object> d = new Dictionary<string, object>();
				d["isApply"] = f.isApply;
				d["applyTime"] = f.applyTime;
				d["friendName"] = fa.name;
				d["friendID"] = (UInt32)fa.dbid;
				values.Add(d);
				if (sb.Length > 1)
					sb.Append(",");
				sb.Append("\"" + fa.dbid + "\":{\"state\":" + friendState(fa) + "}");
			}
			sb.Append("}");
			Dictionary<string, object> infos = new Dictionary<string, object>();
			infos["values"] = values;
			toClient("onFriendInfoList", infos);
			toClient("onFriendOnlineState", sb.ToString());
			// private messages sent while the player was away arrive with the list
			foreach (ChatRec c in cur.acc.offlineChats)
				toClient("onReciveChat", CHAT_P2P, (UInt32)0, c.dbid, c.name, c.content, "");
			if (cur.acc.offlineChats.Count > 0)
				dirty = true;
			cur.acc.offlineChats.Clear();
		}

		/// <summary>Tells the client player that a friend's state changed.</summary>
		void notifyFriendsState(Account a, int state)
		{
			if (cur == null || cur.acc == a)
				return;
			if (isFriend(cur.acc, a))
				toClient("onNotifyFriendOnOff", a.dbid, (UInt32)state);
		}

		bool isFriend(Account a, Account b)
		{
			return a.friends.Exists(f => f.dbid == b.dbid && f.isApply == 0);
		}

		void addFriendRec(Account a, UInt64 dbid, UInt32 isApply)
		{
			FriendRec f = a.friends.Find(x => x.dbid == dbid);
			if (f == null)
			{
				f = new FriendRec();
				f.dbid = dbid;
				a.friends.Add(f);
			}
			f.isApply = isApply;
			f.applyTime = now();
			dirty = true;
		}

		/// <summary>A friend request from one account to another (the client's or a bot's).</summary>
		void friendRequest(Account from, Account to)
		{
			if (from == to || isFriend(from, to))
				return;
			// both asked: they are friends
			if (from.friends.Exists(f => f.dbid == to.dbid && f.isApply == 1))
			{
				makeFriends(from, to);
				return;
			}
			addFriendRec(to, from.dbid, 1);
			if (to.isBot)
				botFriendRequest(to, from);
			else if (isClient(to))
				pushFriends();
		}

		void makeFriends(Account a, Account b)
		{
			addFriendRec(a, b.dbid, 0);
			addFriendRec(b, a.dbid, 0);
			if (isClient(a) || isClient(b))
				pushFriends();
		}

		void base_addFriend(int eid, UInt64 friendID, UInt32 trans)
		{
			Account me = cur.acc;
			Account to = trans == 1 ? store.accounts.Find(a => a.showid == friendID) : findAccountByDBID(friendID);
			if (to == null)
			{
				toClient("onMsgTips", MSG_PLAYER_NOT_FOUND);
				return;
			}
			if (to == me || isFriend(me, to))
				return;
			friendRequest(me, to);
		}

		void base_replyAddFriend(int eid, UInt64 friendID, UInt32 isAgree)
		{
			Account me = cur.acc;
			Account from = findAccountByDBID(friendID);
			FriendRec f = me.friends.Find(x => x.dbid == friendID && x.isApply == 1);
			if (from == null || f == null)
				return;
			if (isAgree != 0)
			{
				makeFriends(me, from);
			}
			else
			{
				me.friends.Remove(f);
				dirty = true;
				pushFriends();
			}
		}

		void base_delFriend(int eid, UInt64 friendID)
		{
			Account me = cur.acc;
			me.friends.RemoveAll(x => x.dbid == friendID);
			Account other = findAccountByDBID(friendID);
			if (other != null)
				other.friends.RemoveAll(x => x.dbid == me.dbid);
			dirty = true;
			pushFriends();
		}

		/// <summary>sendChat(recvDBID, chatType, senderEntityId, senderName, content, audio): delivered as onReciveChat.</summary>
		void base_sendChat(int eid, UInt64 recvID, UInt32 chatType, Int32 senderId, string sender, string content, string audioStr)
		{
			Account me = cur.acc;
			if (chatType == CHAT_P2P)
			{
				Account to = store.accounts.Find(a => (UInt32)a.dbid == (UInt32)recvID);
				if (to == null)
					return;
				if (to.isBot)
					botChat(to, me, content, CHAT_P2P);
				else if (!isClient(to))
				{
					ChatRec c = new ChatRec();
					c.dbid = me.dbid;
					c.name = sender;
					c.content = content;
					to.offlineChats.Add(c);
					dirty = true;
				}
				return;
			}
			// hall and room chat: every player of the channel gets it, the sender too
			UInt32 sendID = (UInt32)(senderId != 0 ? senderId : eid);
			toClient("onReciveChat", chatType, sendID, me.dbid, sender, content, audioStr);
			// bots' rule 8: the bots of the sender's room answer room chat, Bot-Dee in the hall answers hall chat
			Room r = roomOf(me);
			foreach (Bot b in bots)
				if (chatType == CHAT_ROOM ? r != null && roomOf(b.acc) == r : chatType == CHAT_HALL && r == null && b.asksFriends && roomOf(b.acc) == null)
					botChat(b.acc, me, content, chatType);
		}

		/// <summary>A message from an account (a bot) to the client player.</summary>
		void chatToClient(Account from, UInt32 chatType, string content)
		{
			toClient("onReciveChat", chatType, (UInt32)botEntityId(from), from.dbid, from.name, content, "");
		}
	}
}
