/*
 * Drives a non-player tank from engine events. Each handler ignores events meant for other
 * entities. A move start or stop maps onto the inherited left and right press and release calls,
 * and a fire event becomes a short nudge toward the aim's horizontal side followed by a shot.
 * After gameEnd, motion halts and later move starts and fires are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class AiTankController : TankController {


	private bool moveForward = false;
	private bool isGameEnd = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	override protected void initEvent(){
		base.initEvent ();
		KBEngine.Event.registerOut ("onAiMoveStart", this, "onAiMoveStart");
		KBEngine.Event.registerOut ("onAiMoveStop", this, "onAiMoveStop");
		KBEngine.Event.registerOut ("onAiFire", this, "onAiFire");

		KBEngine.Event.registerOut ("gameEnd", this, "gameEnd");
	}

	public override bool isPlayer(){
		return false;
	}

	public void onAiFire(int entityID, uint bulletType, Vector3 pos, Vector3 dir, float power){
		if (entityID != playerID) {
			return;
		}
		if (isGameEnd) {
			return;
		}
		if (!player.checkFire ()) {
			return;
		}
		StartCoroutine (aiFire (bulletType, pos, dir, power));
	}

	IEnumerator aiFire(uint bulletType, Vector3 pos, Vector3 dir, float power){
		int moveState = 0;
		// Converting dir to a Vector2 makes this dot product equal dir.x. For example, dir (0.3,
		// 0.9, 0) gives 0.3, so the tank steps right, while an x of zero or below steps left.
		if (Vector2.Dot (Vector2.right, dir) > 0) {
			moveState = 1;
		} else {
			moveState = -1;
		}
		mover.moveState = moveState;
		yield return new WaitForSeconds (0.1f);
		mover.moveState = 0;
		player.FireStart ();
		yield return new WaitForSeconds (0.5f);
	}

	public void onAiMoveStart(int entityID, byte moveforward, Vector3 pos){
		if (entityID != playerID) {
			return;
		}
		if (isGameEnd) {
			return;
		}
		if (moveforward == 0) {
			moveForward = false;
		} else {
			moveForward = true;
		}
		if (moveForward) {
			MoveLeftDown ();
		} else {
			MoveRightDown ();
		}
	}

	public void onAiMoveStop(int entityID){
		if (playerID != entityID) {
			return;
		}
		// Releases whichever side the last move start pressed, read from the stored flag, then
		// reports the resulting position through refreshPos.
		if (moveForward) {
			MoveLeftUp ();
		} else {
			MoveRightUp ();
		}
		KBEngine.Event.fireIn ("refreshPos", new object[]{ playerID, transform.position });
	}

	public void gameEnd(byte win){
		mover.moveState = 0;
		isGameEnd = true;
	}

}
