namespace KBEngine
{
  using UnityEngine;
  using System;

	public class AiTank : SceneEntity
	{


		public AiTank()
		{
		}


		public override void __init__()
		{
			base.__init__();

			Event.registerIn("refreshPos", this, "refreshPos");
		}


		public override void onEnterWorld()
		{
			base.onEnterWorld();
		}


		public override void onLeaveWorld()
		{
			base.onLeaveWorld();

		}

		public void onMoveStart(byte moveForward, Vector3 pos)
		{			
			Event.fireOut("onAiMoveStart",  new object[]{this.id, moveForward, pos});
		}

		public void onMoveStop()
		{
			Event.fireOut("onAiMoveStop",  new object[]{this.id});
		}

		public void onFire(UInt32 bulletType, Vector3 pos, Vector3 dir, float power)
		{	
			Event.fireOut("onAiFire",  new object[]{this.id, bulletType, pos, dir, power });
		}
	
		// cell
		public void refreshPos(int entityID, Vector3 pos)
		{
			// Every AiTank registers refreshPos, so each one ignores positions addressed to
			// another entity.
			if(this.id != entityID)
				return;
				
			base.cellCall("refreshPos", new object[] { pos});
		}


		
	}
}
