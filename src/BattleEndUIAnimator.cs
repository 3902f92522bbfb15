/*
 * Drives the end-of-battle medal animations. Start finds the Animators on Rank_Icon and
 * Rank_Icon_new, and each setter sets the "down" or "up" bool on one of them, so Start must have
 * run before BattleEndInfoCtrl calls them.
 */
using UnityEngine;
using DG.Tweening;

public class BattleEndUIAnimator : MonoBehaviour 
{
	private Animator oldMedalAnimator;
	private Animator newMedalAnimator;

	public  BattleEndUIAnimator ()
	{

	}


	void Start () 
	{
		oldMedalAnimator = transform.FindChild ("Rank_Icon").GetComponent<Animator> ();
		newMedalAnimator = transform.FindChild ("Rank_Icon_new").GetComponent<Animator> ();
	}

	public void setOldMedalAni(bool down)
	{
		if (down) 
		{
			oldMedalAnimator.SetBool("down", true);
		}
		else
		{
			oldMedalAnimator.SetBool("up", true);
		}
	}

	public void setNewMedalAni(bool down)
	{
		if (down) 
		{
			newMedalAnimator.SetBool("down", true);
		}
		else
		{
			newMedalAnimator.SetBool("up", true);
		}
	}
	void Update () 
	{
	}
}
