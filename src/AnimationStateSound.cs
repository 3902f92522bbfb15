/*
 * Animator state hook that, on entering and on leaving its state, passes the configured child name
 * to the animator object's AnimationSound, if it has one.
 */
using UnityEngine;

public class AnimationStateSound : StateMachineBehaviour
{
	/// <summary>
	/// Holds the name of a child under Anim_Sound, not an audio event id.
	/// </summary>
	public string StateEnterEvent = string.Empty;
	
	public string StateExitEvent = string.Empty;
    
    
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
		AnimationSound animationSound = animator.GetComponent<AnimationSound>();	
		if(animationSound != null)
		{
			animationSound.Anim_Sound(StateEnterEvent);
		}
	}

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
		AnimationSound animationSound = animator.GetComponent<AnimationSound>();	
		if(animationSound != null)
		{
			animationSound.Anim_Sound(StateExitEvent);
		}
	}
}
