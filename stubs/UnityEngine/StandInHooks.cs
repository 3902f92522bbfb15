// Stand-in for the Unity engine: ties the physics step and the animators to the engine's frame loop when
// the engine assembly loads.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class StandInHooks
	{
#pragma warning disable CA2255 // the engine assembly hooks itself in when it loads
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Init()
		{
			Engine.onFixedStep += Physics2D.Step;
			Engine.onLateUpdate += Animator.UpdateAll;
		}
	}
}
