// Stand-in for spine-unity's SkeletonGraphic (a uGUI Graphic playing a Spine skeleton): it keeps the
// animation state and advances it each frame by the game time; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonGraphic : MaskableGraphic
	{
		[NonSerialized] private Spine.AnimationState state;

		public Spine.AnimationState AnimationState
		{
			get
			{
				if (state == null)
					state = new Spine.AnimationState();
				return state;
			}
		}

		private void Update()
		{
			AnimationState.Update(Time.deltaTime);
		}
	}
}
