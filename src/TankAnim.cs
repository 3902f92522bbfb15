/*
 * Turns tank game events into Animator triggers. Move, idle and hit choices follow
 * Player.isLowBlood, using the "2" variants at low blood and the "1" variants otherwise. Hit
 * triggers are reset after the frame ends by delaySetIdle, which then requests the matching idle.
 * MoveEnd likewise resets the move and forbid triggers so stale ones cannot fire later. Start must
 * run first, since it fetches the animator and player.
 */
using UnityEngine;
using System.Collections;

public class TankAnim : MonoBehaviour
{
    public GameObject prepareObj;
    private Animator animator;

    private Player player;

    // Use this for initialization
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        player = GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void playAnim(string animName)
    {
        // Only "idle" is handled; any other name is ignored.
        if (animName == "idle")
        {
            playIdle();
        }
    }

    public void MoveBegin()
    {
        if (player.isLowBlood())
        {
            animator.SetTrigger("move2");
        }
        else
        {
            animator.SetTrigger("move1");
        }
    }

    public void ForbidMove()
    {
        animator.SetTrigger("forbid");
    }

    public void resetAnimatorTrigger(string animatorName)
    {
        animator.ResetTrigger(animatorName);
    }

    public void MoveEnd()
    {
        playIdle();
        resetAnimatorTrigger("forbid");
        resetAnimatorTrigger("move1");
        resetAnimatorTrigger("move2");
    }

    public void PlayHold()
    {
        animator.SetTrigger("ready");
    }

    public void Die()
    {
        animator.SetTrigger("die");
    }

    public void Relive()
    {
        playIdle();
    }

    public void PlayHit()
    {
        animator.SetTrigger("hit1");
        StartCoroutine(delaySetIdle(false));
    }

    private IEnumerator delaySetIdle(bool acute){
        // The reset waits until the end of the frame, so the trigger is still set during this
        // frame's Animator update.
        yield return new WaitForEndOfFrame();
        if(acute){
            animator.ResetTrigger("hit2");
        }else{
            animator.ResetTrigger("hit1");
        }
        playIdle();
    }

    public void PlayAcuteHit()
    {
        animator.SetTrigger("hit2");
        StartCoroutine(delaySetIdle(true));
    }

    public void playIdle()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (player.isLowBlood())
        {
            // The idle trigger is set only when the Animator is not already in that idle state, so
            // repeated calls do not queue a re-entry.
            if (!info.IsName("subIdle.idle2"))
            {
                animator.SetTrigger("idle2");
            }
        }
        else
        {
            if (!info.IsName("subIdle.idle1"))
            {
                animator.SetTrigger("idle1");
            }
        }
    }

    public void playSkillAction(int attackType)
    {
        animator.ResetTrigger("ready");
        animator.SetInteger("attackType", attackType);
        // An attackType of 0 returns to idle; other values are left for the Animator's parameter
        // to act on.
        if (attackType == 0)
        {
            playIdle();
        }
    }
}
