// Stand-in for the game server: the battle space of a started room. The client's Player entity gives way to
// Tank entities for the humans and AiTank entities for the bots (properties set before __init__), then
// onIntoRoom, the tanks' attributes, onGameStart and the intro tour once the scene is loaded, turns by
// isInTurn (a turn ends when its own fighter asks, nextTurn, or at its time), echoes of moves and shots to
// every tank, damage from calHurt, weather, the result (onBalanceResult) and, on exitGame, a new Player
// entity back in the room.
// Damage: the gun's hurt (d_tankDataInfo; ITEM_HURT for item skills), falling off linearly with the distance the
// client reports in calHurt (for a bot's shell too) to DAMAGE_MIN at DAMAGE_RANGE.
// Wind: the battle's n-th turn (from 0) blows WINDS[n % WINDS.Length], so a battle plays the same way again.
// Weather: snow on SNOW_SCENES, fog on FOG_SCENES (the map the room plays), set when the first turn begins.
// Places: a tank stands at its spawn spot until its client reports another (updateTank, refreshPos).
// Part of ServerStandIn (see Server.cs).
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public partial class ServerStandIn
	{
		public const int TURN_TIME_SLOW = 20;             // roundSpeed 0
		public const int TURN_TIME_FAST = 12;             // roundSpeed 1
		public static readonly float[] WINDS = { 1f, -1.5f, 0.5f, 2f, -2.5f, 0f };
		public static readonly int[] SNOW_SCENES = { 1 };
		public static readonly int[] FOG_SCENES = { 2 };
		public const float DAMAGE_RANGE = 3f;             // hurt falls off linearly to DAMAGE_MIN at this distance
		public const float DAMAGE_MIN = 0.2f;
		public static readonly Dictionary<int, float> ITEM_HURT = new Dictionary<int, float>() { { 4001, 200f }, { 4002, 300f }, { 4003, 400f } };
		public const int WIN_SCORE = 20, WIN_EXP = 50, WIN_GOLD = 100;      // the balance of a winner
		public const int LOSE_SCORE = -10, LOSE_EXP = 20, LOSE_GOLD = 30;   // and of a loser
		public const float BOT_AIM_MISS = 0.5f;           // a bot's shot lands this far from its target
		public const float BOT_GUN_HEIGHT = 0.5f;         // a bot's shell leaves this far above its place
		public const float BOT_FLIGHT_TIME = 2f;          // and flies this long
		public const float GRAVITY = 9.8f;                // a shell's fall (BulletParabolaPath)

		class Fighter
		{
			public Account acc;
			public int id;
			public bool isBot;
			public UInt32 tankID;
			public byte camp;
			public float hp;
			public float maxHP;
			public Vector3 pos;           // scene position (x, y, 0)
			public bool dead;
			public bool moving;
			public int side;
			public int order;
		}

		class Battle
		{
			public Room room;
			public List<Fighter> fighters = new List<Fighter>();
			public string scene = "";
			public int turnTime;
			public int turn = -1;
			public int turnSerial;
			public bool loaded;
			public bool started;
			public bool over;
			public float wind;
			public int winds;
			public int sceneID;
			public UInt32 shotSerial;
			public List<Account> exited = new List<Account>();
		}

		List<Battle> battles = new List<Battle>();

		Battle battleOf(Account a)
		{
			return battles.Find(b => b.fighters.Exists(f => f.acc == a) && !b.exited.Contains(a));
		}

		Fighter fighter(Battle b, int id)
		{
			return b == null ? null : b.fighters.Find(f => f.id == id);
		}

		Battle myBattle()
		{
			return cur == null ? null : battleOf(cur.acc);
		}

		TankDataInfo tankRow(UInt32 tankID)
		{
			return (TankDataInfo)table("TankDataInfoTable")[(int)tankID];
		}

		/// <summary>The map the room chose, or (sceneid 0) one picked by the room's id.</summary>
		SceneDataInfo sceneRow(Room r)
		{
			Dictionary<int, object> scenes = table("ScenesTable");
			object row;
			if (!scenes.TryGetValue(r.sceneid, out row))
				row = new List<object>(scenes.Values)[r.id % scenes.Count];
			return (SceneDataInfo)row;
		}

		void battleStart(Room r)
		{
			Battle b = new Battle();
			b.room = r;
			SceneDataInfo scene = sceneRow(r);
			b.scene = scene.resourceAddr;
			b.sceneID = scene.sceneID;
			b.turnTime = r.roundSpeed == 1 ? TURN_TIME_FAST : TURN_TIME_SLOW;
			Dictionary<int, int> perCamp = new Dictionary<int, int>();
			foreach (Member m in r.players)
			{
				Fighter f = new Fighter();
				f.acc = m.acc;
				f.isBot = m.acc.isBot;
				f.id = newEntityId();
				f.tankID = m.tankID > 0 ? (UInt32)m.tankID : m.acc.tanks[0].tankID;
				f.camp = (byte)m.camp;
				f.maxHP = tankRow(f.tankID).hp;
				f.hp = f.maxHP;
				f.side = Math.Max(0, m.camp - 1);
				int n;
				perCamp.TryGetValue(m.camp, out n);
				f.order = n;
				perCamp[m.camp] = n + 1;
				b.fighters.Add(f);
			}
			battles.Add(b);
			after(1f, () => enterBattle(b));
		}

		Dictionary<string, object> fighterProps(Battle b, Fighter f, bool isPlayer)
		{
			Dictionary<string, object> p = new Dictionary<string, object>();
			p["spawnSide"] = f.side;
			p["spawnOrder"] = f.order;
			p["spawnSeed"] = 0;
			p["tankIDC"] = f.tankID;
			p["camp"] = f.camp;
			p["nameC"] = f.acc.name;
			p["playerScore"] = (UInt32)Math.Max(0, f.acc.score);
			p["hp"] = f.hp;
			p["maxHP"] = f.maxHP;
			p["isInTurn"] = (byte)0;
			if (isPlayer)
			{
				p["playerDBID"] = (Int64)f.acc.dbid;
				p["wind"] = b.wind;
				p["snow"] = isSnow(b) ? 1f : 0f;
				p["enableSnow"] = (byte)(isSnow(b) ? 1 : 0);
				p["enableFog"] = (byte)(isFog(b) ? 1 : 0);
			}
			return p;
		}

		/// <summary>[0, maxHP, moveDist, mainGunHurt, slaveGunHurt, rounderDelay, minGunAngle, maxGunAngle, maxObscaleAngle, moveCost] (EnumTankAttribute order).</summary>
		List<object> tankAttrs(Fighter f)
		{
			TankDataInfo row = tankRow(f.tankID);
			List<object> a = new List<object>();
			a.Add(0f);
			a.Add(f.maxHP);
			a.Add(row.moveDist);
			a.Add(row.mainGunHurt);
			a.Add(row.vicGunHurt);
			a.Add(0f);
			a.Add(row.minGunAngle);
			a.Add(row.maxGunAngle);
			a.Add(row.maxObscaleAngle);
			a.Add(1f);
			return a;
		}

		/// <summary>The client's player leaves the hall entity for its tank; every tank enters the world.</summary>
		void enterBattle(Battle b)
		{
			Fighter me = cur == null ? null : b.fighters.Find(f => f.acc == cur.acc);
			if (me == null || !client.connected)
				return;
			client.destroyEntity(cur.entityId);
			cur.entityId = me.id;
			cur.className = "Tank";
			foreach (Fighter f in b.fighters)
			{
				client.createEntity(f.isBot ? "AiTank" : "Tank", f.id, fighterProps(b, f, f == me), f == me);
				client.enterWorld(f.id, new Vector3(0, 0, 0), Vector3.zero);
			}
			toClient("onIntoRoom", b.scene, b.fighters.Count, b.turnTime);
			foreach (Fighter f in b.fighters)
				toEntity(f.id, "onTankAttributeList", (UInt32)f.id, tankAttrs(f));
			// if the client never reports its scene, the battle starts anyway
			after(30f, () => { if (!b.loaded) cell_sceneHaveLoaded(me.id); });
		}

		void cell_sceneHaveLoaded(int eid)
		{
			Battle b = myBattle();
			if (b == null || b.loaded)
				return;
			b.loaded = true;
			foreach (Fighter f in b.fighters)
			{
				Transform spot = RoomManager.instance.getSpawnSpot(f.side, f.order, 0);
				if (spot != null)
					f.pos = spot.position;
			}
			toClient("onGameStart");
			List<object> ids = new List<object>();
			foreach (Fighter f in b.fighters)
				ids.Add(f.id);
			toClient("onIntroduce", ids);
			after(20f, () => battleBegin(b));
		}

		void cell_introduceEnd(int eid)
		{
			battleBegin(myBattle());
		}

		void battleBegin(Battle b)
		{
			if (b == null || b.started || b.over)
				return;
			b.started = true;
			setProp(cur.entityId, "snow", isSnow(b) ? 1f : 0f);
			setProp(cur.entityId, "enableSnow", (byte)(isSnow(b) ? 1 : 0));
			setProp(cur.entityId, "enableFog", (byte)(isFog(b) ? 1 : 0));
			setWind(b);
			nextTurn(b);
		}

		bool isSnow(Battle b)
		{
			return Array.IndexOf(SNOW_SCENES, b.sceneID) >= 0;
		}

		bool isFog(Battle b)
		{
			return Array.IndexOf(FOG_SCENES, b.sceneID) >= 0;
		}

		void setWind(Battle b)
		{
			b.wind = WINDS[b.winds++ % WINDS.Length];
			setProp(cur.entityId, "wind", b.wind);
		}

		// ---------------- turns ----------------

		Fighter inTurn(Battle b)
		{
			return b.turn >= 0 && b.turn < b.fighters.Count ? b.fighters[b.turn] : null;
		}

		void nextTurn(Battle b)
		{
			if (b.over)
				return;
			for (int i = 1; i <= b.fighters.Count; i++)
			{
				int k = (b.turn + i) % b.fighters.Count;
				if (!b.fighters[k].dead)
				{
					b.turn = k;
					break;
				}
			}
			Fighter f = inTurn(b);
			int serial = ++b.turnSerial;
			foreach (Fighter x in b.fighters)
				x.moving = false;
			setProp(f.id, "isInTurn", (byte)1);
			after(b.turnTime + 5, () => { if (b.turnSerial == serial) endTurn(b, 0f); });
			if (f.isBot)
				botTurn(b, f, serial);
		}

		void endTurn(Battle b, float delay)
		{
			Fighter f = inTurn(b);
			if (f == null || b.over)
				return;
			int serial = ++b.turnSerial;
			after(delay, () =>
			{
				if (b.turnSerial != serial || b.over)
					return;
				setProp(f.id, "isInTurn", (byte)0);
				if (checkOver(b))
					return;
				setWind(b);
				nextTurn(b);
			});
		}

		void cell_nextTurn(int eid, float delay)
		{
			Battle b = myBattle();
			Fighter f = b == null ? null : inTurn(b);
			if (f == null || f.id != eid)
				return;
			endTurn(b, delay);
		}

		void cell_addDelayValue(int eid, float value)
		{
		}

		void cell_turnControlStart(int eid)
		{
		}

		// ---------------- moves and shots: echoed to every tank ----------------

		bool myTurn(int eid)
		{
			Battle b = myBattle();
			Fighter f = b == null ? null : inTurn(b);
			return f != null && f.id == eid;
		}

		void cell_moveStart(int eid)
		{
			Fighter f = fighter(myBattle(), eid);
			if (f == null || !myTurn(eid) || f.moving)
				return;
			f.moving = true;
			toEntity(eid, "onMoveStart");
		}

		void cell_moveStop(int eid)
		{
			Fighter f = fighter(myBattle(), eid);
			if (f == null || !f.moving)
				return;
			f.moving = false;
			toEntity(eid, "onMoveStop");
		}

		void cell_moveForbid(int eid)
		{
		}

		void cell_dropBegin(int eid, Vector3 pos)
		{
			toClient("onDropBegin", eid, pos);
		}

		void cell_dropEnd(int eid, Vector3 pos)
		{
			Fighter f = fighter(myBattle(), eid);
			if (f != null)
				f.pos = pos;
			toClient("onDropEnd", eid, pos);
		}

		void cell_playAnim(int eid, string anim)
		{
			toClient("onPlayAnim", anim);
		}

		void cell_tankFireStart(int eid)
		{
			toEntity(eid, "onTankFireStart");
		}

		void cell_tankFire(int eid, UInt32 skillID, Vector3 pos, Vector3 dir, float power, UInt64 ssid)
		{
			toEntity(eid, "onTankFire", skillID, pos, dir, power, ssid);
		}

		void cell_bulletDestroy(int eid, UInt32 skillID, UInt64 ssid, Vector3 pos, Vector3 dir, float power)
		{
			toClient("onBulletDestroy", eid, skillID, ssid, pos, dir, power);
		}

		void cell_generatWeather(int eid, UInt32 type, Vector3 pos)
		{
			if (type == 1)
				toClient("onGeneratorFire", (byte)1, pos);
			else if (type == 2)
				toClient("onGeneratorWindPillar", (byte)1, pos, (byte)(myBattle() != null && myBattle().wind >= 0 ? 1 : 0));
		}

		void cell_generatPillar(int eid, UInt32 type, Vector3 pos)
		{
			cell_generatWeather(eid, type, pos);
		}

		void cell_enterRegion(int eid, UInt64 ssid, UInt32 skillID, float elapsed)
		{
		}

		void cell_leaveRegion(int eid, UInt64 ssid)
		{
		}

		void cell_skillStateTrigger(int eid, UInt32 skillID)
		{
		}

		void cell_refreshPos(int eid, Vector3 pos)
		{
			Fighter f = fighter(myBattle(), eid);
			if (f != null)
				f.pos = pos;
		}

		void cell_sendChatInGame(int eid, UInt64 senderDBID, UInt32 channel, string sender, string content, string audio)
		{
			toClient("onRecvChatInGame", cur.acc.dbid, channel, sender, content, audio);
		}

		void cell_boardVoice(int eid, string audioID, string text)
		{
			Fighter f = fighter(myBattle(), eid);
			toClient("onBoardVoice", (UInt32)eid, f != null ? f.acc.name : "", audioID, text);
		}

		void base_useItem(int eid, string slotText)
		{
			Account a = cur.acc;
			SortedDictionary<int, int> bag = bagOf(a);
			int slot;
			if (!int.TryParse(slotText, out slot) || !bag.ContainsKey(slot) || bag[slot] <= 0)
			{
				toEntity(eid, "onUseItemRst", slotText, 1);
				return;
			}
			int item = bag[slot];
			bag.Remove(slot);
			setBag(a, bag);
			taskEvent(a, TASK_USE_ITEM, item);
			toEntity(eid, "onUseItemRst", slotText, 0);
		}

		// ---------------- damage ----------------

		float gunHurt(Fighter attacker, UInt32 skillID)
		{
			float h;
			if (ITEM_HURT.TryGetValue((int)skillID, out h))
				return h;
			TankDataInfo row = tankRow(attacker.tankID);
			return row.vicGun == (int)skillID ? row.vicGunHurt : row.mainGunHurt;
		}

		void cell_calHurt(int eid, Int32 attackerId, UInt32 skillID, List<object> dists, List<object> victims)
		{
			Battle b = myBattle();
			Fighter attacker = fighter(b, attackerId);
			if (attacker == null)
				return;
			float hurt = gunHurt(attacker, skillID);
			for (int i = 0; i < victims.Count && i < dists.Count; i++)
			{
				Fighter v = fighter(b, (int)Convert.ToInt64(victims[i]));
				if (v == null)
					continue;
				float d = Convert.ToSingle(dists[i]);
				hurtTank(b, attacker, v, hurt * Mathf.Max(DAMAGE_MIN, 1f - d / DAMAGE_RANGE));
			}
		}

		void hurtTank(Battle b, Fighter attacker, Fighter v, float damage)
		{
			if (v.dead || b.over)
				return;
			int sub = Mathf.Max(1, Mathf.RoundToInt(damage));
			v.hp = Mathf.Max(0f, v.hp - sub);
			setProp(v.id, "hp", v.hp);
			toEntity(v.id, "onRefresHurtFlutter", (byte)1, sub, (byte)0, (UInt32)attacker.id, (UInt32)v.id);
			if (v.hp <= 0)
				kill(b, v);
		}

		void kill(Battle b, Fighter f)
		{
			if (f.dead)
				return;
			f.dead = true;
			f.hp = 0;
			setProp(f.id, "hp", 0f);
			toEntity(f.id, "onDie", f.id);
			Fighter t = inTurn(b);
			if (checkOver(b))
				return;
			if (t == f)
				endTurn(b, 1f);
		}

		void cell_die(int eid)
		{
			Battle b = myBattle();
			Fighter f = fighter(b, eid);
			if (f != null)
				kill(b, f);
		}

		void cell_giveUp(int eid)
		{
			cell_die(eid);
		}

		// ---------------- the end ----------------

		/// <summary>One camp left: the result to every human, the balance on the accounts.</summary>
		bool checkOver(Battle b)
		{
			if (b.over)
				return true;
			HashSet<byte> alive = new HashSet<byte>();
			foreach (Fighter f in b.fighters)
			{
				if (!f.dead)
					alive.Add(f.camp);
			}
			if (alive.Count > 1)
				return false;
			b.over = true;
			b.turnSerial++;
			List<object> rows = new List<object>();
			foreach (Fighter f in b.fighters)
			{
				bool win = alive.Contains(f.camp);
				int score = win ? WIN_SCORE : LOSE_SCORE;
				int exp = win ? WIN_EXP : LOSE_EXP;
				int gold = win ? WIN_GOLD : LOSE_GOLD;
				addScore(f.acc, score);
				addExp(f.acc, exp);
				setMoney(f.acc, f.acc.money + (UInt64)gold);
				taskEvent(f.acc, TASK_PLAY, 0);
				taskEvent(f.acc, TASK_PLAY_TANK, (int)f.tankID);
				if (win)
					taskEvent(f.acc, TASK_WIN, 0);
				winStreak(f.acc, win);
				Dictionary<string, object> r = new Dictionary<string, object>();
				r["isWin"] = win ? 1 : -1;
				r["tankID"] = (int)f.tankID;
				r["name"] = f.acc.name;
				r["score"] = f.acc.score;
				r["deltaScore"] = score;
				r["deltaExp"] = exp;
				r["deltaCoins"] = gold;
				r["dbID"] = f.acc.dbid;
				rows.Add(r);
			}
			Fighter me = cur == null ? null : b.fighters.Find(f => f.acc == cur.acc);
			if (me != null)
				toEntity(me.id, "onBalanceResult", (byte)(alive.Contains(me.camp) ? 1 : 0), rows);
			foreach (Fighter f in b.fighters)
			{
				if (f.isBot)
					b.exited.Add(f.acc);
			}
			battleDone(b);
			return true;
		}

		/// <summary>The client leaves the battle: its tanks go, a Player entity comes back (in the room).</summary>
		void base_exitGame(int eid)
		{
			Battle b = myBattle();
			if (b == null)
				return;
			Fighter me = b.fighters.Find(f => f.acc == cur.acc);
			if (!b.over)
				kill(b, me);
			b.exited.Add(cur.acc);
			foreach (Fighter f in b.fighters)
				client.destroyEntity(f.id);
			cur.entityId = newEntityId();
			createPlayer();
			rebindMember();
			battleDone(b);
			toClient("upDailyContinuWins");
		}

		/// <summary>When everyone has left, the battle closes and its room waits again.</summary>
		void battleDone(Battle b)
		{
			if (!b.fighters.TrueForAll(f => b.exited.Contains(f.acc)))
				return;
			battles.Remove(b);
			Room r = b.room;
			r.state = ROOM_WAITING;
			foreach (Member m in r.players)
				m.isReady = 0;
			foreach (Member m in r.players)
				notifyFriendsState(m.acc, 2);
			if (rooms.Contains(r))
				roomChanged(r);
		}

		/// <summary>The account leaves the room while a battle runs there (another login): its tank is out.</summary>
		void battleLeave(Room r, Account a)
		{
			Battle b = battleOf(a);
			if (b == null)
				return;
			Fighter f = b.fighters.Find(x => x.acc == a);
			b.exited.Add(a);
			if (!b.over)
				kill(b, f);
			battleDone(b);
		}

		/// <summary>After a reconnect in battle: the tanks enter again (the client binds them to its tank objects) with their state.</summary>
		void cell_reloginBattle(int eid)
		{
			Battle b = myBattle();
			if (b == null)
				return;
			foreach (Fighter f in b.fighters)
				client.leaveWorld(f.id);
			foreach (Fighter f in b.fighters)
			{
				Entity e = client.findEntity(f.id);
				if (e == null)
					continue;
				// server layout (x, _, y): scene y is the server z
				client.enterWorld(f.id, new Vector3(f.pos.x, 0, f.pos.y), e.direction);
				setProp(f.id, "hp", f.hp);
			}
		}

		// ---------------- the bots' turn (rule 9 of Bots.cs) ----------------

		void botTurn(Battle b, Fighter bot, int serial)
		{
			Fighter target = null;
			float best = float.MaxValue;
			foreach (Fighter f in b.fighters)
			{
				if (f.dead || f.camp == bot.camp)
					continue;
				float d = Mathf.Abs(f.pos.x - bot.pos.x);
				if (d < best)
				{
					best = d;
					target = f;
				}
			}
			if (target == null)
				return;
			Fighter t = target;
			byte forward = (byte)(t.pos.x < bot.pos.x ? 1 : 0);
			after(1.5f, () =>
			{
				if (b.turnSerial != serial) return;
				toEntity(bot.id, "onMoveStart", forward, bot.pos);
			});
			after(2.5f, () =>
			{
				if (b.turnSerial != serial) return;
				toEntity(bot.id, "onMoveStop");
			});
			after(3.5f, () =>
			{
				if (b.turnSerial != serial) return;
				UInt32 skill = (UInt32)tankRow(bot.tankID).mainGun;
				// the velocity whose parabola (the turn's wind across, gravity down) reaches the aim point in the flight time
				Vector3 from = bot.pos + new Vector3(0f, BOT_GUN_HEIGHT, 0f);
				Vector3 land = new Vector3(t.pos.x + (forward == 1 ? BOT_AIM_MISS : -BOT_AIM_MISS), t.pos.y, 0f);
				float time = BOT_FLIGHT_TIME;
				Vector3 v = new Vector3(land.x - from.x - b.wind * time * time / 2f, land.y - from.y + GRAVITY * time * time / 2f, 0f) / time;
				toEntity(bot.id, "onFire", skill, from, v.normalized, v.magnitude);
				UInt64 ssid = ((UInt64)(UInt32)bot.id << 48) | ((UInt64)(++b.shotSerial) << 16);
				// an AiTank has no onTankFire of its own: the shot goes out as the Tank's out-event with the bot's id
				Event.fireOut("onTankFire", bot.id, skill, from, v.normalized, v.magnitude, ssid);
				Vector3 fall = new Vector3(v.x + b.wind * time, v.y - GRAVITY * time, 0f).normalized;
				after(time, () =>
				{
					if (b.over) return;
					toClient("onBulletDestroy", bot.id, skill, ssid, land, fall, v.magnitude);
					if (!b.over && b.turnSerial == serial)
						endTurn(b, 1f);
				});
			});
		}

		/// <summary>The client's own tank position, as the plugin uploads it each frame (server layout (x, 0, y)).</summary>
		void syncPlayerPosition()
		{
			Battle b = myBattle();
			if (b == null || !client.connected)
				return;
			Fighter f = fighter(b, cur.entityId);
			Entity e = client.player();
			if (f != null && e != null)
				f.pos = new Vector3(e.position.x, e.position.z, 0);
		}
	}
}
