/*
 * Plays an animation sound by finding the named child under the "Anim_Sound" child and firing its
 * AkEvent. A missing sound child or AkEvent ends the call silently.
 */
using UnityEngine;

public class AnimationSound : MonoBehaviour
{
	public void Anim_Sound(string soundName)
	{
		GameObject Anim_Sound = transform.Find("Anim_Sound").gameObject;
		
		Transform soundTransform = Anim_Sound.transform.Find(soundName);
		if(soundTransform == null)
		{
			return;
		}
		
		GameObject Sound = soundTransform.gameObject;	
		if(Sound == null)
		{
			return;
		}
		
		AkEvent akEvent = Sound.GetComponent<AkEvent>();
		if(akEvent == null)
		{
			return;
		}
		
		// Posts the event on the Anim_Sound holder instead of on the sound child itself.
		akEvent.useOtherObject = true;
		akEvent.HandleEvent(Anim_Sound);

	}
}
