// Stand-in for the game server: its bots, a few accounts of the server (they never log in from a client)
// that act by the plain rules below, so that a single client can run every job that needs another player.
//
//  1. Bot-Ann and Bot-Bob each own a room in the hall ("Bot-Ann's room" open, "Bot-Bob's room" with the
//     password BOB_ROOM_PASSWORD); when they are in no room they open it again.
//  2. A bot that owns a room starts the game as soon as every other player in it is ready and at least two
//     camps are there (the owner's start button rule); a room with no human player does not start.
//  3. Bot-Cid takes a seat in a room owned by a player when no bot sits there yet, there is a free seat and
//     he was not kicked from it; he picks a camp other than the owner's. He leaves a room without players.
//  4. A bot seated in someone else's room with a player in it gets ready.
//  5. Every bot accepts a friend request and an invitation to a room one second after it arrives
//     (an invitation only while it is not in a game).
//  6. Bot-Dee asks every player who is not her friend to be friends, two seconds after the player logs in.
//  7. Bot-Ann invites each of her friends who is in the hall (in no room) to her room, once per login,
//     three seconds after the login.
//  8. A bot answers a message by sending the same text back one second later on the same channel: a private
//     message to it, a room message in its room, and (Bot-Dee, who stays in the hall) a hall message.
//  9. In battle each bot plays as an AiTank (ServerBattle.cs): on its turn it moves towards the nearest
//     enemy, then fires at it: its shell leaves BOT_GUN_HEIGHT above it and flies the client's parabola
//     (the turn's wind, gravity) in BOT_FLIGHT_TIME to the point BOT_AIM_MISS short of the enemy's place,
//     where it bursts; the damage is what the client reports for the tanks in the blast (calHurt).
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public partial class ServerStandIn
	{
		public const string BOB_ROOM_PASSWORD = "123";

		class Bot
		{
			public Account acc;
			public int entityId;
			public bool ownsRoom;
			public string roomPassword = "";
			public bool takesSeats;
			public bool asksFriends;
			public bool invitesFriends;
		}

		List<Bot> bots = new List<Bot>();
		float botNextCheck;

		void initBots()
		{
			addBot("bot:ann", "Bot-Ann", 1500, 3, true, "", false, false, true);
			addBot("bot:bob", "Bot-Bob", 1200, 2, true, BOB_ROOM_PASSWORD, false, false, false);
			addBot("bot:cid", "Bot-Cid", 900, 2, false, "", true, false, false);
			addBot("bot:dee", "Bot-Dee", 600, 1, false, "", false, true, false);
			botsAct();
		}

		void addBot(string account, string name, int score, UInt32 level, bool ownsRoom, string pwd, bool takesSeats, bool asksFriends, bool invitesFriends)
		{
			Account a = findAccount(account);
			if (a == null)
			{
				a = newAccount(account, "", name, true);
				a.score = score;
				a.level = level;
				a.hasFinishGuide = 1;
			}
			Bot b = new Bot();
			b.acc = a;
			b.entityId = newEntityId();
			b.ownsRoom = ownsRoom;
			b.roomPassword = pwd;
			b.takesSeats = takesSeats;
			b.asksFriends = asksFriends;
			b.invitesFriends = invitesFriends;
			bots.Add(b);
		}

		Bot botOf(Account a)
		{
			return bots.Find(b => b.acc == a);
		}

		int botEntityId(Account a)
		{
			Bot b = botOf(a);
			return b == null ? 0 : b.entityId;
		}

		bool hasHuman(Room r)
		{
			return r.players.Exists(m => !m.acc.isBot);
		}

		void botsUpdate()
		{
			if (Time.time < botNextCheck)
				return;
			botNextCheck = Time.time + 1f;
			botsAct();
		}

		void botsAct()
		{
			foreach (Bot b in bots)
			{
				Room r = roomOf(b.acc);
				if (r == null)
				{
					if (b.ownsRoom)
					{
						// rule 1
						Room nr = newRoom(b.acc, b.acc.name + "'s room", 0, ROOM_MAX_POINT, b.roomPassword);
						roomChanged(nr);
					}
					else if (b.takesSeats && cur != null)
					{
						// rule 3
						Room pr = roomOf(cur.acc);
						if (pr != null && pr.state == ROOM_WAITING && pr.ownerID == memberOf(pr, cur.acc).id
							&& !pr.players.Exists(m => m.acc.isBot) && freeSeat(pr) >= 0 && !pr.kicked.Contains(b.acc))
						{
							Member m = seat(pr, b.acc, -1);
							Member owner = memberOf(pr, cur.acc);
							m.camp = owner.camp == 1 ? 2 : 1;
							roomChanged(pr);
						}
					}
					continue;
				}
				if (r.state != ROOM_WAITING)
					continue;
				Member me = memberOf(r, b.acc);
				if (r.ownerID == me.id && (b.ownsRoom || hasHuman(r)))
				{
					// rule 2
					if (hasHuman(r) && canStart(r))
						startGame(r);
				}
				else if (!hasHuman(r))
				{
					unseat(r, b.acc);
					if (rooms.Contains(r))
						roomChanged(r);
				}
				else if (me.isReady != 1)
				{
					// rule 4
					me.isReady = 1;
					roomChanged(r);
				}
			}
		}

		/// <summary>Rule 5: a friend request to a bot is accepted a second later.</summary>
		void botFriendRequest(Account bot, Account from)
		{
			after(1f, () =>
			{
				if (bot.friends.Exists(f => f.dbid == from.dbid && f.isApply == 1))
					makeFriends(bot, from);
			});
		}

		/// <summary>Rule 5: an invitation to a bot is accepted a second later.</summary>
		void botInvited(Account bot, Room r, Invite iv)
		{
			after(1f, () =>
			{
				Room mine = roomOf(bot);
				if (mine != null && mine.state == ROOM_GAMING)
				{
					inviteEnd(r, iv, false);
					return;
				}
				inviteEnd(r, iv, true);
			});
		}

		/// <summary>Rule 8: a message comes back on its channel while the player is still there.</summary>
		void botChat(Account bot, Account from, string content, UInt32 chatType)
		{
			Room r = roomOf(from);
			after(1f, () =>
			{
				if (cur != null && cur.acc == from && (chatType == CHAT_P2P || roomOf(from) == r))
					chatToClient(bot, chatType, content);
			});
		}

		/// <summary>Rules 6 and 7, when a player logs in.</summary>
		void botsPlayerLogin(Account player)
		{
			foreach (Bot b in bots)
			{
				Bot bot = b;
				if (bot.asksFriends && !isFriend(bot.acc, player) && !player.friends.Exists(f => f.dbid == bot.acc.dbid))
					after(2f, () => friendRequest(bot.acc, player));
				if (bot.invitesFriends && isFriend(bot.acc, player))
				{
					after(3f, () =>
					{
						Room r = roomOf(bot.acc);
						if (cur == null || cur.acc != player || roomOf(player) != null || r == null || r.state != ROOM_WAITING)
							return;
						int pos = freeSeat(r);
						if (pos >= 0 && !r.invites.Exists(iv => iv.acc == player))
							invite(r, bot.acc, player, pos);
					});
				}
			}
		}
	}
}
