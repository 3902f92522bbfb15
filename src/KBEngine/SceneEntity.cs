/*
 * Base for in-battle entities. Every instance subscribes to five inbound events that carry a
 * player id, and each one forwards to its server cell part only when that id is its own. Server
 * callbacks become outbound events with byte flags turned into bools, and some server pushes also
 * update the local attribute list and the list of active state ids.
 */
namespace KBEngine
{
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  public class SceneEntity : KBEngine.Entity
  {
	private List<object> tankAttrList = new List<object>();        
	
	public List<UInt32> tankStateList = new List<UInt32>();
        
	public SceneEntity():base()
	{
	}
	
	public override void __init__()
	{
	  Event.registerIn("die", this, "die");
	  Event.registerIn("enterRegion", this, "enterRegion");
	  Event.registerIn("leaveRegion", this, "leaveRegion");
	  Event.registerIn("calHurt", this, "calHurt");
	  Event.registerIn("skillStateTrigger", this, "skillStateTrigger");
        }
        
        public override void onDestroy()
        {
	  Event.deregisterIn(this);
        }
	
	public override void onEnterWorld()
	{
		base.onEnterWorld();
	}
	
	public override void onLeaveWorld()
	{
		base.onLeaveWorld();
	}

	public List<object> getTankAttrList()
	{
		return tankAttrList;
	}

 // cell
	public void die(int playerID)
	{
		// Every SceneEntity on the client receives this event, so the id check lets only the named
		// entity call its cell; the other four relays use the same filter.
		if(playerID != this.id)
			return;
			
		base.cellCall("die");
	}
	
	public void enterRegion(int playerID, UInt64 skillSerialID, UInt32 skillID, float elapseTime)
	{
		if(playerID != this.id)
			return;

		base.cellCall("enterRegion", skillSerialID, skillID, elapseTime);
	}
	
	public void leaveRegion(int playerID, UInt64 skillSerialID)
	{
		if(playerID != this.id)
			return;

		base.cellCall("leaveRegion", skillSerialID);
	}
	
	public void calHurt(int playerID, int attackPlayerID, UInt32 skillID, List<object> hurtLengthList, List<object> sufferList)
	{
		if(playerID != this.id)
			return;

		base.cellCall("calHurt", attackPlayerID, skillID, hurtLengthList, sufferList);
	}
	
	public void skillStateTrigger(int playerID, UInt32 skillID)
	{
		if(playerID != this.id)
			return;
			
		base.cellCall("skillStateTrigger", skillID);
	}
	
	//client
	public void onDie(int playerID)
	{
		Event.fireOut("onDie", new object[]{playerID});
	}
	
	// client
	public void onSubHp(int playerID, byte subByAttack, float hp)
	{
		// Only a byte of 1 counts as true, so 2 is reported as false; Tank's flags treat any
		// nonzero value as true.
		Event.fireOut("onSubHp", new object[]{playerID, (subByAttack == 1) ? true : false, hp});
	}
	
	public void set_isInTurn(object old)
	{
	    	// isInTurn must be stored as a boxed byte; the event includes this entity's id to show
	    	// whose turn flag changed.
	    	bool isInTurn = ((byte)getDefinedPropterty("isInTurn") == 1) ? true : false;
		Event.fireOut("inTurn", new object[]{this.id, isInTurn});
	}
	
	// client
	public void onTankAttributeList(UInt32 id, List<object> attrList)
	{
		tankAttrList = attrList;
	}
	
	public void onAddState(UInt32 id, UInt32 stateID)
	{
		// Duplicates are kept, and Remove drops only the first match. A state added twice
		// therefore needs two removals, and removing an absent id changes nothing but still fires
		// the event.
		tankStateList.Add(stateID);
		Event.fireOut("onAddState", new object[]{id, stateID});
	}
	
	public void onRemoveState(UInt32 id, UInt32 stateID)
	{
		tankStateList.Remove(stateID);
		Event.fireOut("onRemoveState", new object[]{id, stateID});
	}

	public void onRefresHurtFlutter(byte sub, int hp, byte critical, UInt32 attackID, UInt32 sufferID )
	{
		Event.fireOut("onRefresHurtFlutter", new object[]{ sub == 1  ? true : false,  hp,
			critical == 1 ? true : false, attackID, sufferID});
	}
  }
}
