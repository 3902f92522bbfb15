/*
 * Client-side player account entity for the lobby. When it is the locally controlled entity, it
 * subscribes to a set of named inbound events and relays each one as a remote call to its server
 * base part, mostly with the arguments unchanged. Calls arriving from the server become outbound
 * events, usually with the same arguments, for the interface to consume. The local state it writes
 * is the tank dictionary, rebuilt from each server snapshot, and playerDBID. onDestroy ends all
 * the subscriptions.
 */
namespace KBEngine
{
  using UnityEngine; 
  using System;
  using System.Collections.Generic;
  public class Player : KBEngine.Entity
  {
		/// <summary>
		/// Owned tanks keyed by tankDBID; each value is the server's raw info dictionary for that
		/// tank, stored as received.
		/// </summary>
		public Dictionary<UInt64, Dictionary<string, object>> tanks = new Dictionary<UInt64, Dictionary<string, object>>();
 
	  public Player():base()
	  {
	  }
	  
	  public override void __init__()
	  {
		  base.__init__();

		  // Only the locally controlled player subscribes; replicated copies of other players
		  // register nothing, so they never relay these events.
		  if(this.isPlayer())
		  {
				Event.registerIn("startGame", this, "startGame");
				Event.registerIn("setName", this, "setName");
				Event.registerIn("addFriend", this, "addFriend");
				Event.registerIn("delFriend", this, "delFriend");
				Event.registerIn("replyAddFriend", this, "replyAddFriend");
				// Login is announced from the local player's initialisation, with no arguments,
				// rather than from a server callback.
				Event.fireOut("onLoginSuccessfully", new object[]{});
				Event.registerIn("createTable", this, "createTable");
				Event.registerIn("quitTable", this, "quitTable");
				Event.registerIn("joinTable", this, "joinTable");
				Event.registerIn("quickJoinTable", this, "quickJoinTable");
				Event.registerIn("searchTable", this, "searchTable");
				Event.registerIn("changePlayerInfo", this, "changePlayerInfo");
				Event.registerIn("changeReady", this, "changeReady");
				Event.registerIn("refreshTableList", this, "refreshTableList");
				Event.registerIn("refreshTableInfo", this, "refreshTableInfo");
				Event.registerIn("operSeat", this, "operSeat");
				Event.registerIn("removeSeatPlayer", this, "removeSeatPlayer");
				Event.registerIn("changeSceneid", this, "changeSceneid");
				Event.registerIn("changeRoundSpeed", this, "changeRoundSpeed");
				Event.registerIn("changeItemOnOff", this, "changeItemOnOff");
				Event.registerIn("changeEnterPoint", this, "changeEnterPoint");
				Event.registerIn("cancelEnterPwd", this, "cancelEnterPwd");
				Event.registerIn("inviteFriendJoin", this, "inviteFriendJoin");
				Event.registerIn("replyInviteFriendJoin", this, "replyInviteFriendJoin");	
				Event.registerIn("sendChat", this, "sendChat");
				Event.registerIn("buyItem", this, "buyItem");
				Event.registerIn("sellItem", this, "sellItem");
				Event.registerIn("buyItemForAuto", this, "buyItemForAuto");	
                // The inbound name userconfig is relayed under the remote name setUserConfig.
                Event.registerIn("userconfig", this, "userconfig");
                Event.registerIn("dailytaskGetReward", this, "dailytaskGetReward");
                Event.registerIn("requestChangeDailyQuest", this, "requestChangeDailyQuest");
                Event.registerIn("dailyContinueWinReward", this, "dailyContinueWinReward");
                Event.registerIn("upgradeLevel", this, "upgradeLevel");
                Event.registerIn("finishGuide", this, "finishGuide");
                Event.registerIn("setCurGuideSection", this, "setCurGuideSection");
				Event.registerIn("requestRank", this, "requestRank");	
				Event.registerIn("addGuideBalance", this, "addGuideBalance");
				Event.registerIn("payItem", this, "payItem");
				Event.registerIn("sendFeedback", this, "sendFeedback");
				Event.registerIn("onFeedbackSuccess", this, "onFeedbackSuccess");	
				Event.registerIn("reloginHall", this, "reloginHall");  
		  }
	  }
	  
	/// <summary>
	/// Returns the field itself, not a copy. onTankInfoList clears and refills this same instance,
	/// so a held reference sees each new snapshot, and any edits a caller makes persist.
	/// </summary>
	public Dictionary<UInt64, Dictionary<string, object>>  getTankDict()
	{
		return tanks;
	}
	  
      public override void onDestroy()
      {
        // Deregistering before base teardown keeps handlers from being invoked on a destroyed
        // entity; it removes every inbound subscription this object made.
        Event.deregisterIn(this);
        base.onDestroy();
      }
	
		//client
		public void onSelfDBID(UInt64 DBID)
		{
			// Keeps the account's database id in playerDBID.
			playerDBID = DBID;			
		}
		
		public void startGame(UInt32 tankID, UInt64 tankDBID, UInt32 matchType)
		{
			// Relayed to the base with tankID, tankDBID and matchType, in that order.
			base.baseCall("startGame",  tankID, tankDBID, matchType);
		}

		public void onSyncTime(UInt32 serverTime)
		{
			Event.fireOut("eventSyncTime", new object[]{serverTime});
		}
		
		public void setName(string name)
		{
			base.baseCall("setName", name);
		}
		
		public void addFriend(UInt64 friendID, UInt32 trans)
		{
			base.baseCall("addFriend", friendID, trans);
		}
		
		public void delFriend(UInt64 friendID)
		{
			base.baseCall("delFriend", friendID);
		}
		
		public void replyAddFriend(UInt64 friendID, UInt32 isAgree)
		{
			base.baseCall("replyAddFriend", friendID, isAgree);
		}
		
		//client
		public void onTankInfoList(Dictionary<string, object> infos)
		{
			// Clearing first makes each call a full replacement, so a tank missing from the new
			// snapshot disappears. For example, old keys {11, 12} and a snapshot holding only 12
			// leave {12}.
			tanks.Clear(); 
			// The snapshot must carry a "values" list. A missing key or a different type throws
			// before any tank is added, which leaves the dictionary empty because it was already
			// cleared.
			List<object> tankInfos = (List<object>)infos["values"]; 
			
			for(int i  = 0; i < tankInfos.Count; i++)
			{
				Dictionary<string, object> tankInfo = (Dictionary<string, object>)tankInfos[i];
				// tankDBID must be boxed as exactly UInt64, since unboxing to any other type
				// throws. It must also be unique in the snapshot, because Add throws on a repeat
				// and stops the loop with only the earlier tanks stored.
				tanks.Add((UInt64)tankInfo["tankDBID"], tankInfo);  
			}
		}
		
		//client
		public void onFriendInfoList(Dictionary<string, object> infos)
		{
			Event.fireOut("eventFriendInfoList", new object[]{infos});
		}
		
		//client
		public void onFriendOnlineState(string states) 
		{
			Event.fireOut("eventFriendState", new object[]{states});
		}
		
		public void onNotifyFriendOnOff(UInt64 DBID, UInt32 state)
		{
			// Relays one friend's online change as the friend's database id and a state code.
			Event.fireOut("eventFriendStateChange", new object[]{DBID, state});		
		}
		
		public void sendChat(UInt64 playerID, UInt32 curChatType, string sender, string content, string audioStr)
		{
			// Adds this entity's id as the sender id after the chat type, so the base receives six
			// values; Tank.sendChat fills the same slot through a DBID lookup instead.
			base.baseCall("sendChat", playerID, curChatType, this.id,  sender, content, audioStr);
		}
		
		// client
		public void refreshRoomList(Dictionary<string, object> roomListInfo)
		{
			Event.fireOut("refreshRoomList", new object[]{roomListInfo});
		}

		//client
		public void onReciveChat(UInt32 chatType, UInt32 sendID, UInt64 sendDBID, string sender, string content, string audioStr)
		{
			Event.fireOut("onReciveChat", new object[]{chatType, sendID, sendDBID ,sender, content, audioStr});
		}
		
		public void refreshTableList()
		{
			base.baseCall("refreshTableList");
		}
		
		public void refreshTableInfo()
		{
			base.baseCall("refreshTableInfo");
		}
		
		//client
		public void onRefreshTableList(Dictionary<string, object> tableListInfo)
		{
			Event.fireOut("onRefreshTableList", new object[]{tableListInfo});
		}

		//client
		public void onRefreshTableInfo(Dictionary<string, object> tableInfo)
		{
			Event.fireOut("onRefreshTableInfo", new object[]{tableInfo});
		}
		
		public void operSeat(int roomID, int pos, bool bOpen)
		{
			// bOpen is sent as a bool, whereas changeReady converts its flag to an int.
			base.baseCall("operSeat",roomID, pos, bOpen);
		}
		
		public void removeSeatPlayer(int roomID, int pos, int playerID)
		{
			base.baseCall("removeSeatPlayer",roomID,pos,playerID);
		}
		
		public void changeSceneid(int sceneID)
		{
			base.baseCall("changeSceneid",sceneID);
		}
		
		public void changeRoundSpeed(int speed)
		{
			base.baseCall("changeRoundSpeed", speed);
		}
		
		public void changeItemOnOff(int useEnable)
		{
			base.baseCall("changeItemOnOff", useEnable);
		}
		
		public void changeEnterPoint(int scoreLow, int scoreHigh)
		{
			// Sends the entry score bounds as signed ints, whereas createTable sends them as
			// UInt32.
			base.baseCall("changeEnterPoint", scoreLow, scoreHigh);
		}
		
		public void cancelEnterPwd()
		{
			base.baseCall("cancelEnterPwd");
		}
		
		public void inviteFriendJoin(UInt64 playerID)
		{
			base.baseCall("inviteFriendJoin", playerID);
		}
		
		//client
		public void onInvitePlayer(UInt64 playerID, UInt32 roomID)
		{
			Event.fireOut("eventInviteToGame", new object[]{playerID, roomID});
		}
		
		public void replyInviteFriendJoin(UInt64 playerID, UInt32 roomID, int reply)
		{
			base.baseCall("replyInviteFriendJoin", playerID, roomID, reply);
		}

		public void onQuitTable()
		{
			Event.fireOut("onQuitTable", new object[]{});
		}
		
		public void onJoinTableFailed()
		{
			Event.fireOut("onJoinTableFailed", new object[]{});
		}

		public void createTable(string name, UInt32 scoreLow, UInt32 scoreHigh, string roomPwd)
		{
			base.baseCall("createTable", name, scoreLow, scoreHigh, roomPwd);
		}

		public void quitTable()
		{
			// An explicit empty array binds directly as the argument list, so no arguments are
			// sent, the same as the bare calls elsewhere.
			base.baseCall("quitTable", new object[]{});
		}
		
		public void joinTable(int tableID, string pwd)
		{
			base.baseCall("joinTable", tableID, pwd);
		}
		
		public void quickJoinTable()
		{
			base.baseCall("quickJoinTable", new object[]{});
		}
		
		public void searchTable(int tableID)
		{
			base.baseCall("searchTable", tableID);
		}
		
		public void onSearchTableRst(UInt32 tableID, UInt32 rst)
		{
			Event.fireOut("eventSearchTableRst", new object[]{tableID, rst});
		}
		
		public void changePlayerInfo(Int64 tankDBID, int tankID, int camp)
		{
			base.baseCall("changePlayerInfo", tankDBID, tankID, camp);
		}
		
		public void changeReady(bool isReady)
		{
			// The flag travels as an int: true sends 1 and false sends 0.
			base.baseCall("changeReady", (isReady?1:0));
		}
		
		public void onGameReady()
		{
			Event.fireOut("onGameReady", new object[]{});
		}

		public void buyItem(UInt32 itemID, UInt32 useCash, UInt32 buyType)
		{
			base.baseCall("buyItem", itemID, useCash, buyType);
		}
		
		public void sellItem(UInt32 itemID)
		{
			// The item id is sent as its decimal string, so 1203 becomes "1203".
			// dailytaskGetReward and requestChangeDailyQuest send their keys the same way.
			base.baseCall("sellItem", itemID + "");
		}
		
		public void buyItemForAuto(string itemList)
		{
			base.baseCall("buyItemForAuto", itemList);
		}

		public void onPackOperRst(UInt32 opType, UInt32 opResult)
		{
			Event.fireOut("eventPackOperRst", new object[]{opType, opResult});
		}

        public void userconfig(string strKey, UInt32 val)
        {
            base.baseCall("setUserConfig", strKey, val);
        }

	    public void onDailyTasks(string taskData)
	    {
             
	        Event.fireOut("onDailyTasks", new object[] { taskData });

	    }

		public void dailytaskGetReward(UInt32 taskKey)
		{
			base.baseCall("dailytaskGetReward", taskKey + "");
			
		}

        public void requestChangeDailyQuest(UInt32 taskKey)
        {
            base.baseCall("requestChangeDailyQuest", taskKey + "");

        }

        public void onGetDailyQuestReward(string taskKey)
        {
            // Parses the string key back to UInt32 and fires it under a different event name. A
            // non-numeric or out-of-range key makes Parse throw, and then nothing is fired.
            Event.fireOut("onGetTaskReward", new object[] { UInt32.Parse(taskKey)});

	    }
	    
	    public void upDailyContinuWins()
	    {
	        Event.fireOut("upDailyContinuWins", new object[] { });
	    }
        
	    public void dailyContinueWinReward()
        {
            base.baseCall("dailyContinueWinReward");
        }
        
        public void onNotifyCash()
        {
            // Reads the current cash property instead of taking a parameter. The stored value must
            // be a boxed UInt64 or the cast throws; listeners receive it as onRefreshDiamond.
            Event.fireOut("onRefreshDiamond", new object[]{(UInt64)getDefinedPropterty("cash")});
        }

        public void upgradeLevel()
        {
            base.baseCall("upgradeLevel");
        }

        public void finishGuide()
        {
            base.baseCall("finishGuide");
        }
        
        public void setCurGuideSection(int section)
        {
            base.baseCall("setCurGuideSection", section);
        }

        public void payItem(string orderID, UInt32 itemID)
        {
            Debug.Log("!!!!!!!!payItem:" + orderID + ", itemID:" + itemID);
            base.baseCall("payItem", orderID, itemID);
        }

        public void onGetDailyContinuWinReward()
        {
            Event.fireOut("onGetDailyContinuWinReward", new object[] { });
        }

		public void requestRank(int rankType)
		{
			base.baseCall("requestRank", rankType);
		}

		public void addGuideBalance(int score, int exp, int money)
		{
			base.baseCall("addGuideBalance", score, exp, money);
		}

		public void onRequestRank(int rankType, UInt32 myOrder, UInt32 lastOrder, string data)
		{
			Event.fireOut("onRequestRank", new object[] { rankType, myOrder, lastOrder, data });
		}

		public void onMsgTips(UInt32 msgID)
		{
			Event.fireOut("eventMsgTips", new object[] { msgID });
		}
		
		/// <summary>
		/// Property-change callback: the old value is ignored, and the current value is re-read and
		/// unboxed, so exp must be stored as UInt32. level, money and name follow the same pattern
		/// with UInt32, UInt64 and string.
		/// </summary>
		public void set_exp(object old)
	    {
	        Event.fireOut("onRefreshPlayerExp", new object[]{(UInt32)getDefinedPropterty("exp")});
	    }
	    
	    public void set_level(object old)
	    {
	        Event.fireOut("onRefreshPlayerLevel", new object[]{(UInt32)getDefinedPropterty("level")});
	    }
	    
	    public void set_money(object old)
	    {
	        // money is published as onRefreshGold, separate from the cash value sent as
	        // onRefreshDiamond.
	        Event.fireOut("onRefreshGold", new object[]{(UInt64)getDefinedPropterty("money")});
	    }
	    
	    public void set_name(object old)
	    {
	        Event.fireOut("onRefreshName", new object[]{(string)getDefinedPropterty("name")});
	    }

		public void sendFeedback(string email, string content)
		{
			base.baseCall("sendFeedback", email, content);
		}

		public void onFeedbackSuccess()
		{
			Event.fireOut("onFeedbackSuccess", new object[]{});
		}

		public void reloginHall()
		{
			base.baseCall("reloginHall");
		}
  }
}
