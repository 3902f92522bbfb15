// Stand-in for the game server: the player's progress: name, tutorial, level-up, daily tasks and the win
// streak chest, the leaderboard, feedback. Numbers come from the data tables DailyTaskTable, StarRewardTable
// and LevelRewardTable. Part of ServerStandIn (see Server.cs).
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using LitJson;

	public partial class ServerStandIn
	{
		public const int STARS_FOR_CHEST = 3;             // wins in a row that light the chest
		public const int RANK_ROWS = 50;

		// DailyTaskTable taskType: what counts for a task
		public const int TASK_PLAY = 1;                   // play battles
		public const int TASK_WIN = 2;                    // win battles
		public const int TASK_USE_ITEM = 3;               // use items in battle (the row's useItem, if set)
		public const int TASK_PLAY_TANK = 4;              // play battles with the row's usetank

		static string today()
		{
			return DateTime.UtcNow.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
		}

		class Task
		{
			public UInt32 key;
			public int taskID;
			public int progress;
		}

		List<Task> tasksOf(Account a)
		{
			List<Task> r = new List<Task>();
			foreach (string s in a.dailyTasks.Split(';'))
			{
				string[] f = s.Split(':');
				if (f.Length != 3)
					continue;
				Task t = new Task();
				t.key = UInt32.Parse(f[0]);
				t.taskID = int.Parse(f[1]);
				t.progress = int.Parse(f[2]);
				r.Add(t);
			}
			return r;
		}

		void setTasks(Account a, List<Task> tasks)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (Task t in tasks)
				sb.Append(t.key + ":" + t.taskID + ":" + t.progress + ";");
			// a string without ';' is refused by the client, so an empty list is ";"
			a.dailyTasks = sb.Length == 0 ? ";" : sb.ToString();
			dirty = true;
		}

		int otherTask(List<Task> tasks)
		{
			List<int> ids = new List<int>(table("DailyTaskTable").Keys);
			ids.Sort();
			return ids.Find(id => !tasks.Exists(x => x.taskID == id));
		}

		DailyTaskDataInfo taskRow(int taskID)
		{
			return (DailyTaskDataInfo)table("DailyTaskTable")[taskID];
		}

		/// <summary>The day's tasks: the DAILY_TASKS rows of the table (keyed by the time they were given).</summary>
		string newDailyTasks(Account a)
		{
			List<Task> tasks = new List<Task>();
			UInt32 key = now();
			foreach (int id in DAILY_TASKS)
			{
				Task t = new Task();
				t.key = key + (UInt32)tasks.Count;
				t.taskID = id;
				tasks.Add(t);
			}
			a.taskDay = today();
			setTasks(a, tasks);
			return a.dailyTasks;
		}

		/// <summary>A new day: new tasks, and the win streak chest starts again.</summary>
		void checkNewDay(Account a)
		{
			if (a.taskDay == today())
				return;
			newDailyTasks(a);
			JsonData q = questOf(a);
			q["continuewintimes"] = 0;
			q["continuewinrewards"] = 0;
			a.questconfig = q.ToJson();
			dirty = true;
		}

		JsonData questOf(Account a)
		{
			return JsonMapper.ToObject(a.questconfig);
		}

		void setQuest(Account a, JsonData q)
		{
			a.questconfig = q.ToJson();
			dirty = true;
			if (isClient(a))
				setProp(cur.entityId, "questconfig", a.questconfig);
		}

		void pushDailyTasks()
		{
			checkNewDay(cur.acc);
			toClient("onDailyTasks", cur.acc.dailyTasks);
		}

		/// <summary>Something that daily tasks count happened (kind TASK_..., with the tank or item id).</summary>
		void taskEvent(Account a, int kind, int id)
		{
			checkNewDay(a);
			List<Task> tasks = tasksOf(a);
			bool changed = false;
			foreach (Task t in tasks)
			{
				DailyTaskDataInfo row = taskRow(t.taskID);
				if (row.taskType != kind || t.progress >= row.triggerCount)
					continue;
				string need = kind == TASK_PLAY_TANK ? row.useTank : kind == TASK_USE_ITEM ? row.useItem : "";
				if (need.Length > 0 && need != "0" && need != id.ToString())
					continue;
				t.progress++;
				changed = true;
			}
			if (!changed)
				return;
			setTasks(a, tasks);
			if (isClient(a) && cur.className == "Player")
				toClient("onDailyTasks", a.dailyTasks);
		}

		void base_dailytaskGetReward(int eid, string taskKey)
		{
			Account a = cur.acc;
			List<Task> tasks = tasksOf(a);
			Task t = tasks.Find(x => x.key.ToString() == taskKey);
			if (t == null || t.progress < taskRow(t.taskID).triggerCount)
			{
				toClient("onMsgTips", MSG_TASK_NOT_DONE);
				return;
			}
			tasks.Remove(t);
			setTasks(a, tasks);
			setCash(a, a.cash + (UInt64)taskRow(t.taskID).diamond);
			toClient("onGetDailyQuestReward", taskKey);
			toClient("onDailyTasks", a.dailyTasks);
		}

		void base_requestChangeDailyQuest(int eid, string taskKey)
		{
			Account a = cur.acc;
			JsonData q = questOf(a);
			List<Task> tasks = tasksOf(a);
			Task t = tasks.Find(x => x.key.ToString() == taskKey);
			if (t == null || q["changedailyquesttime"].ToString() == today())
				return;
			if (t.progress >= taskRow(t.taskID).triggerCount)
				return;
			int next = otherTask(tasks);
			if (next == 0)
				return;
			t.taskID = next;
			t.progress = 0;
			setTasks(a, tasks);
			q["changedailyquesttime"] = today();
			setQuest(a, q);
			toClient("onDailyTasks", a.dailyTasks);
		}

		/// <summary>A battle's end for the win streak: a win lights a star, a loss puts them out.</summary>
		void winStreak(Account a, bool win)
		{
			checkNewDay(a);
			JsonData q = questOf(a);
			int stars = (int)q["continuewintimes"];
			stars = win ? Math.Min(stars + 1, STARS_FOR_CHEST) : 0;
			q["continuewintimes"] = stars;
			setQuest(a, q);
		}

		void base_dailyContinueWinReward(int eid)
		{
			Account a = cur.acc;
			JsonData q = questOf(a);
			int taken = (int)q["continuewinrewards"];
			object row;
			if ((int)q["continuewintimes"] < STARS_FOR_CHEST || !table("StarRewardTable").TryGetValue(taken + 1, out row))
				return;
			q["continuewintimes"] = 0;
			q["continuewinrewards"] = taken + 1;
			setQuest(a, q);
			setCash(a, a.cash + (UInt64)((StarRewardDataInfo)row).rewardNum);
			toClient("onGetDailyContinuWinReward");
			toClient("upDailyContinuWins");
		}

		// ---------------- name, tutorial, level ----------------

		void base_setName(int eid, string name)
		{
			cur.acc.name = name ?? "";
			dirty = true;
			setProp(cur.entityId, "name", cur.acc.name);
		}

		void base_finishGuide(int eid)
		{
			cur.acc.hasFinishGuide = 1;
			dirty = true;
			setProp(cur.entityId, "hasFinishGuide", cur.acc.hasFinishGuide);
		}

		void base_setCurGuideSection(int eid, Int32 section)
		{
			cur.acc.curGuideSection = section;
			dirty = true;
			setProp(cur.entityId, "curGuideSection", section);
		}

		void addExp(Account a, int exp)
		{
			a.exp = (UInt32)Math.Max(0, (Int64)a.exp + exp);
			dirty = true;
			if (isClient(a))
				setProp(cur.entityId, "exp", a.exp);
		}

		void addScore(Account a, int score)
		{
			a.score = Math.Max(0, a.score + score);
			dirty = true;
			if (isClient(a))
				setProp(cur.entityId, "score", a.score);
		}

		void base_addGuideBalance(int eid, Int32 score, Int32 exp, Int32 money)
		{
			Account a = cur.acc;
			addScore(a, score);
			addExp(a, exp);
			setMoney(a, (UInt64)Math.Max(0, (Int64)a.money + money));
		}

		/// <summary>Level up when the exp reaches the LevelRewardTable row of the level; that row's gold and diamonds are the reward.</summary>
		void base_upgradeLevel(int eid)
		{
			Account a = cur.acc;
			object found;
			if (!table("LevelRewardTable").TryGetValue((int)a.level, out found) || a.exp < ((LevelRewardDataInfo)found).exp)
			{
				toClient("onMsgTips", MSG_EXP_LACK);
				return;
			}
			LevelRewardDataInfo row = (LevelRewardDataInfo)found;
			a.exp -= (UInt32)row.exp;
			a.level++;
			dirty = true;
			setProp(cur.entityId, "exp", a.exp);
			setProp(cur.entityId, "level", a.level);
			setMoney(a, a.money + (UInt64)row.gold);
			setCash(a, a.cash + (UInt64)row.diamond);
			// the task reward: one more daily task while the list has room (a full list loses it)
			List<Task> tasks = tasksOf(a);
			int extra = otherTask(tasks);
			if (row.task && tasks.Count < DAILY_TASKS.Length && extra != 0)
			{
				Task t = new Task();
				t.key = now();
				while (tasks.Exists(x => x.key == t.key))
					t.key++;
				t.taskID = extra;
				tasks.Add(t);
				setTasks(a, tasks);
				toClient("onDailyTasks", a.dailyTasks);
			}
		}

		// ---------------- leaderboard ----------------

		static string rankName(string n)
		{
			return (n ?? "").Replace(":", " ").Replace(";", " ");
		}

		/// <summary>requestRank(0 everyone / 1 friends): the accounts by score.</summary>
		void base_requestRank(int eid, Int32 rankType)
		{
			Account me = cur.acc;
			List<Account> list = rankType == 1
				? store.accounts.FindAll(a => a == me || isFriend(me, a))
				: new List<Account>(store.accounts);
			list.Sort((x, y) => x.score != y.score ? y.score.CompareTo(x.score) : x.dbid.CompareTo(y.dbid));
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			UInt32 myOrder = 0;
			for (int i = 0; i < list.Count; i++)
			{
				Account a = list[i];
				int order = i + 1;
				if (a == me)
					myOrder = (UInt32)order;
				if (i < RANK_ROWS)
					sb.Append(order + ":" + a.dbid + ":" + a.score + ":" + a.level + ":" + rankName(a.name) + ":" + (rankType == 1 ? order : a.lastRankOrder) + ";");
			}
			UInt32 lastOrder = rankType == 1 ? myOrder : (UInt32)me.lastRankOrder;
			if (rankType != 1)
			{
				for (int i = 0; i < list.Count; i++)
					list[i].lastRankOrder = i + 1;
				dirty = true;
			}
			toClient("onRequestRank", rankType, myOrder, lastOrder, sb.ToString());
		}

		// ---------------- feedback ----------------

		void base_sendFeedback(int eid, string email, string content)
		{
			store.feedback.Add(cur.acc.account + " <" + email + ">: " + content);
			dirty = true;
			toClient("onFeedbackSuccess");
		}
	}
}
