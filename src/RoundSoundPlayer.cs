/*
 * Plays the round countdown clips through one AudioSource, either the object's own or one added in
 * Start. Each play method sets its volume and clip before playing, so a later call replaces the
 * sound of an earlier one.
 */
using UnityEngine;

public class RoundSoundPlayer : MonoBehaviour {

    public static RoundSoundPlayer instance;

    public AudioClip countDownClip;
    public AudioClip countDownCloseClip;

    AudioSource player;
    
    // Use this for initialization
    void Start () {

        // instance is only set in Start, so callers running before Start find it null.
        instance = this;
        player = GetComponent<AudioSource>();
        if (player == null)
        {
            player = gameObject.AddComponent<AudioSource>();
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void PlayRoundCountSound()
    {
        player.volume = 0.3f;
        player.clip = countDownClip;
        player.Play();
    }
    
    public void PlayRoundCountCloseSound()
    {
        player.volume = 1.0f;
        player.clip = countDownCloseClip;
        player.Play();
    }

    public void StopRoundCountSound()
    {
        player.Stop();
    }
}
