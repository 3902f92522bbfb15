/*
 * Plays tank sound effects through a single AudioSource, which Start finds or adds. Every method
 * overwrites that one source's clip, volume and loop flag, so starting any sound cuts off the
 * current one. The moving, power and aiming sounds loop until their End call stops them. Any call
 * before Start runs finds player unset.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public AudioClip moveClip;
    public AudioClip powerClip;
    public AudioClip fireClip;
    public AudioClip adjustFireClip;
    public AudioClip buttonAClip;
    public AudioClip buttonBClip;

    private AudioSource player;

    // Use this for initialization
    void Start()
    {
        player = GetComponent<AudioSource>();
        if (player == null)
        {
            player = gameObject.AddComponent<AudioSource>();
        }
    }

    public void BeginMove()
    {
        player.volume = 0.4f;
        player.loop = true;
        player.clip = moveClip;
        player.Play();
    }

    public void EndMove()
    {
        player.Stop();
    }

    public void BeginPower()
    {
        player.volume = 0.3f;
        player.loop = true;
        player.clip = powerClip;
        player.Play();
    }

    public void EndPower()
    {
        player.Stop();
        // Stopping the power loop goes straight into the non-looping fire clip.
        Fire();
    }

    private void Fire()
    {
        player.volume = 0.3f;
        player.loop = false;
        player.clip = fireClip;
        player.Play();
    }

    public void ButtonAPress()
    {
        player.volume = 0.4f;
        player.loop = false;
        player.clip = buttonAClip;
        player.Play();
    }

    public void ButtonBPress()
    {
        player.volume = 0.4f;
        player.loop = false;
        player.clip = buttonBClip;
        player.Play();
    }

    public void BeginAdjustFire()
    {
        player.volume = 0.22f;
        player.loop = true;
        player.clip = adjustFireClip;
        player.Play();
    }

    public void EndAdjustFire()
    {
        player.Stop();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
