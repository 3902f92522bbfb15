/*
 * Battle entity for a player's tank. When it is the locally controlled tank, it subscribes to
 * inbound gameplay, chat, friend and purchase events and relays them as remote calls, most to its
 * server cell part and account-level ones to the base part. Server callbacks and weather property
 * changes become outbound events for the scene and interface. updateTank writes the entity's
 * position and direction directly instead of making a remote call.
 */
namespace KBEngine
{
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  
  public class Tank : KBEngine.SceneEntity
  {
	public Tank():base()
	{
	}
	
	public override void __init__()
	{
		base.__init__();

		// Only the controlled tank subscribes here; the id-filtered events that base.__init__
		// registers stay registered on every tank.
		if(this.isPlayer())
		{
			  Event.registerIn("tankFireStart", this, "tankFireStart");
			  Event.registerIn("tankFire", this, "tankFire");
			  Event.registerIn("bulletDestroy", this, "bulletDestroy");	
			  Event.registerIn("moveStart", this, "moveStart");
			  Event.registerIn("moveForbid", this, "moveForbid");
			  Event.registerIn("moveStop", this, "moveStop");
			  Event.registerIn("dropBegin", this, "dropBegin");
			  Event.registerIn("dropEnd", this, "dropEnd");
			  Event.registerIn("addDelayValue", this, "addDelayValue");
			  Event.registerIn("sceneHaveLoaded", this, "sceneHaveLoaded");
			  Event.registerIn("updateTank", this, "updateTank");
			  // setName, addFriend, delFriend, replyAddFriend, payItem and sendChat are also
			  // registered by Player for its local entity, and both use the same remote names.
			  Event.registerIn("setName", this, "setName");
			  Event.registerIn("exitGame", this, "exitGame");
			  Event.registerIn("nextTurn", this, "nextTurn");
			  Event.registerIn("giveUp", this, "giveUp");
			  Event.registerIn("addFriend", this, "addFriend");
			  Event.registerIn("delFriend", this, "delFriend");
			  Event.registerIn("replyAddFriend", this, "replyAddFriend");	
			  Event.registerIn("sendChatGameing", this, "sendChatGameing");			
			  Event.registerIn("useItem", this, "useItem");			
			  Event.registerIn("introduceEnd", this, "introduceEnd");			
			  Event.registerIn("voiceRecordSuccess", this, "voiceRecordSuccess");			
			  Event.registerIn("generatPillar", this, "generatPillar");			
			  Event.registerIn("generatWeather", this, "generatWeather");			
	    	  Event.registerIn("turnControlStart", this, "turnControlStart");
			  Event.registerIn("payItem", this, "payItem");
			  Event.registerIn("sendChat", this, "sendChat");
			  Event.registerIn("playAnim", this, "playAnim");
			  Event.registerIn("reloginBattle", this, "reloginBattle");
		}
	}
	
        /// <summary>
        /// deregisterIn drops every subscription this object holds, including the ones registered
        /// in SceneEntity.
        /// </summary>
        public override void onDestroy()
        {
	  Event.deregisterIn(this);
        }
	
	/// <summary>
	/// Example: scene pos (3, 5, 0) is stored as (3, 0, 5), while dir is stored as given, without
	/// any axis swap.
	/// </summary>
	public void updateTank(Vector3 pos, Vector3 dir)
	{
		// The plugin sends the player's position to the server, in the server layout (x, 0, y) that
		// set_position and the reconnect read; pos is a scene position (x, y, 0).
		position = new Vector3(pos.x, pos.z, pos.y);
		direction =  dir;
	}
	
	public void waitIntoRoom()
	{
		Event.fireOut("waitIntoRoom", new object[]{});
	}
	
	// cell 通知客户端开始战斗
	public void onIntoRoom(string sceneName, int playerNum, int turnTime)
	{
		Event.fireOut("onIntoRoom", new object[]{sceneName, playerNum, turnTime});
	}
	
	public void exitGame()
	{
		// Leaving a battle goes to the base part, while in-battle actions go to the cell.
		base.baseCall("exitGame");
	}
	
	public void tankFireStart()
	{
		base.cellCall("tankFireStart");
	}
	
	public void tankFire(UInt32 skillID, Vector3 bulletPos, Vector3 bulletDir, float bulletPower, UInt64 ssid)
	{
		// The argument order of skillID, position, direction, power and serial id matches the
		// onTankFire callback, which adds this tank's id in front.
		base.cellCall("tankFire", skillID, bulletPos, bulletDir, bulletPower, ssid);
	}
	
	public void bulletDestroy(int playerID, UInt32 skillID, UInt64 skillSerialID, Vector3 bulletPos, Vector3 bulletDir, float releasePower)
	{
		// Bullet reports addressed to another id are dropped; dropBegin and dropEnd filter the
		// same way.
		if(this.id != playerID)
			return;
			
		base.cellCall("bulletDestroy", skillID, skillSerialID, bulletPos, bulletDir, releasePower);
	}
	
	public void moveStart()
	{
		base.cellCall("moveStart");
	}

	public void moveForbid()
	{
		base.cellCall("moveForbid");
	}
	
	public void moveStop()
	{
		base.cellCall("moveStop");
	}
	
	public void dropBegin(int playerID, Vector3 pos)
	{
		if(this.id != playerID)
			return;
			
		base.cellCall("dropBegin", pos);
	}
	
	public void dropEnd(int playerID, Vector3 pos)
	{
		if(this.id != playerID)
			return;
			
		base.cellCall("dropEnd", pos);
	}
	
	public void sceneHaveLoaded()
	{
		base.cellCall("sceneHaveLoaded");
	}
	
	public void voiceRecordSuccess(string audioID, string text)
	{
		// Relayed under the remote name boardVoice; the onBoardVoice callback publishes voice
		// messages as onVoiceReceived.
		base.cellCall("boardVoice", audioID, text);
	}
	
	public void setName(string name)
	{
		base.baseCall("setName", name);
	}
	
	public void introduceEnd()
	{
		base.cellCall("introduceEnd");
	}
	
	public void addDelayValue(float value)
	{
		base.cellCall("addDelayValue", value);
	}
	
	public void nextTurn(float delay)
	{
	    base.cellCall("nextTurn", delay);
	}
	
	public void giveUp()
	{
		base.cellCall("giveUp");
	}

	public void generatPillar(uint pillarType, Vector3 pos)
	{
		base.cellCall("generatPillar", pillarType, pos);
	}

	public void generatWeather(uint weatherType, Vector3 pos)
	{
		base.cellCall("generatWeather", weatherType, pos);
	}
	
	
	public void turnControlStart()
	{
		base.cellCall("turnControlStart");
	}

	public void playAnim(string animName)
	{
		base.cellCall("playAnim", animName);
	}
	
	public void addFriend(UInt64 friendID, UInt32 trans)
	{
		base.baseCall("addFriend", friendID, trans);
	}
	
	//client
	public void onTankFireStart()
	{
		// The server passes no arguments, so the event names the tank by its own id.
		Event.fireOut("onTankFireStart", new object[]{this.id});
	}
	
	//client
    public void onTankFire(UInt32 skillID, Vector3 bulletPos, Vector3 bulletDir, float bulletPower, UInt64 ssid)
    {
		Event.fireOut("onTankFire", new object[]{this.id, skillID, bulletPos, bulletDir, bulletPower, ssid});
	}
	
	//client
	public void onBulletDestroy(int playerID, UInt32 skillID, UInt64 skillSerialID, Vector3 bulletPos, Vector3 bulletDir, float releasePower)
	{
		// Uses the playerID argument rather than this.id, so the event names the bullet's owner as
		// the server reported it.
		Event.fireOut("onBulletDestroy", new object[]{playerID, skillID, skillSerialID, bulletPos, bulletDir, releasePower});
	}
		
	//client
	public void onMoveStart()
	{
		Event.fireOut("onMoveStart", new object[]{this.id});
	}
	
	public void onMoveForbid()
	{
		Event.fireOut("onMoveForbid", new object[]{this.id});
	}
	
	//client
	public void onMoveStop()
	{
		Event.fireOut("onMoveStop", new object[]{this.id});
	}
	
	public void onDropBegin(int playerID, Vector3 pos)
	{
		Event.fireOut("onDropBegin", new object[]{playerID, pos});
	}
	
	public void onDropEnd(int playerID, Vector3 pos)
	{
		Event.fireOut("onDropEnd", new object[]{playerID, pos});
	}

	public void set_wind(object old)
	{
		// Weather callbacks re-read the property, so wind and snow must be stored as boxed floats.
		Event.fireOut("onRefreshWind", new object[]{(float)getDefinedPropterty("wind")});
	}

	public void set_snow(object old)
	{		
		Event.fireOut("onRefreshSnow", new object[]{(float)getDefinedPropterty("snow")});

	}
	
	public void set_enableSnow(object old)
	{
		// Any nonzero byte means enabled, so 2 gives true here.
		Event.fireOut("onRefreshEnableSnow", new object[]{
			((byte)getDefinedPropterty("enableSnow") == 0 ? false : true)});
	}

	public void set_enableFog(object old)
	{
		Event.fireOut("onRefreshEnableFog", new object[]{
			((byte)getDefinedPropterty("enableFog") == 0 ? false : true)});

	}

        public void onGameStart()
	{
		 Event.fireOut("onGameStart", new object[]{});
	}
	
	public void onExitGame(UInt32 id)
	{
		 Event.fireOut("onExitGame", new object[]{id});
	}

    public void onPlayerScore(UInt32 id, UInt32 score)
    {
        // Published under the name onRefresPlayerScore, spelled as listeners must subscribe to it.
        Event.fireOut("onRefresPlayerScore", new object[]{id, score});
    }
    
	public void onBoardVoice(UInt32 playerID, string playerName, string audioID, string text)
	{
		Event.fireOut("onVoiceReceived", new object[]{playerID, playerName, audioID, text});
	}
	
	public void onIntroduce(List<object> rounders)
	{
		Event.fireOut("onIntroduce", new object[]{rounders});
	}
	
	public void onBalanceResult(byte isWin, List<object> result)
	{
		Debug.Log("onBalanceResult ...............");
		// isWin becomes a bool by the same nonzero rule, and result is the server's list, passed
		// through as is.
		Event.fireOut("onBalanceResult", new object[]{(isWin==0 ? false : true), result});
	}

	public void onFlyToTarget(UInt32 playerID, UInt32 targetID, float length)
	{
		Debug.Log("onFlyTarget" + playerID + "targetID" + targetID + "length" + length);
		Event.fireOut("onFlyToTarget", new object[]{playerID, targetID, length});
	}
	
	public void useItem(string itemPos)
	{
		// useItem and onUseItemRst both identify the item by the same itemPos string.
		base.baseCall("useItem", itemPos);
	}

    public void payItem(string orderID, UInt32 itemID)
    {
		Debug.Log("===============payItem:" + orderID + ", itemID:" + itemID);
        base.baseCall("payItem", orderID, itemID);
    }

    public void onUseItemRst(string itemPos,  int opResult)
	{
		Event.fireOut("eventUseItemRst", new object[]{itemPos, opResult});
	}
	
	// cell
	public void onGeneratorFire(byte enable, Vector3 randomPos)
	{
		Event.fireOut("onGeneratorFire", new object[]{(enable==0 ? false : true), randomPos});
	}

    public void onGeneratorWindPillar(byte enable, Vector3 randomPos, byte forward)
	{
		// Both enable and forward are byte flags converted with the nonzero rule.
		Event.fireOut("onGeneratorWindPillar", new object[]{(enable==0 ? false : true), randomPos, (forward==0 ? false:true)});
	}
	
	public void onRefreshWindPillarFlyDir(byte forward)
	{
		Event.fireOut("onRefreshWindPillarFlyDir", new object[]{( forward==0 ? false:true)});
	}
	
	public void sendChatGameing(UInt64 senddbid, UInt32 curChatType, string sender, string content, string audioStr)
	{
		// In-battle chat goes to the cell as sendChatInGame without a sender entity id, while
		// sendChat below goes to the base.
		base.cellCall("sendChatInGame", senddbid, curChatType, sender, content, audioStr);
	}
	
	public void onRecvChatInGame(UInt64 senddbid, UInt32 chatType, string sender, string content, string audioStr)
	{
		Event.fireOut("eventReciveGameingChat", new object[]{senddbid, chatType, sender, content, audioStr});
	}
	
	//client
	public void onFriendInfoList(Dictionary<string, object> infos)
	{
		Event.fireOut("eventFriendInfoList", new object[]{infos});
	}
	
	public void onReciveChat(UInt32 chatType, UInt32 sendID, UInt64 sendDBID, string sender, string content, string audioStr)
	{
		Event.fireOut("onReciveChat", new object[]{chatType, sendID, sendDBID ,sender, content, audioStr});
	}
	
	public void sendChat(UInt64 playerID, UInt32 curChatType, string sender, string content, string audioStr)
	{
		// The sender id slot is filled by mapping this client's player DBID to a room player id
		// through RoomInfoMgr, rather than by using this.id as Player.sendChat does.
		base.baseCall("sendChat", playerID, curChatType, 
		              RoomInfoMgr.Instance.getPlayerIDByDBID(ChatFriendManager.instance.getMyPlayerDBID()), 
		              sender, content, audioStr);
	}
	
	public void onPlayAnim(string animName)
	{
		Event.fireOut("onPlayAnim", new object[]{animName});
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
	public void onFriendOnlineState(string states) 
	{
		Event.fireOut("eventFriendState", new object[]{states});
	}
	
	public void onNotifyFriendOnOff(UInt64 DBID, UInt32 state)
	{
		Event.fireOut("eventFriendStateChange", new object[]{DBID, state});		
	}

    public void onMsgTips(UInt32 msgID)
    {
        Event.fireOut("eventMsgTips", new object[] { msgID });
    }

	public void reloginBattle()
	{
		// Battle reconnection goes to the cell part, unlike Player.reloginHall, which calls the
		// base.
		base.cellCall("reloginBattle");
	}

  }
}
