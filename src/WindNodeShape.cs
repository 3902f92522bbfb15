/*
 * Cycles sprite frames from anim at animSpeed frames per second and spins the object at xRota,
 * yRota and zRota degrees per second. Both are driven by real time elapsed since Start, so they
 * ignore the game's time scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindNodeShape : MonoBehaviour {

	public List<Sprite> anim;
	public float animSpeed = 0;

	private SpriteRenderer spriteRenderer;

	private float startTime;
	public float xRota = 0;
	public float yRota = 0;
	public float zRota = 0;
	// Use this for initialization
	void Start () {
		startTime = Time.realtimeSinceStartup;
		initAnimation ();
	}

	void initAnimation(){
		// Any existing Renderer, a SpriteRenderer included, ends setup here and leaves
		// spriteRenderer null, so updateAnimation then changes nothing.
		if (GetComponent<Renderer> () != null) {
			return;
		}
		if (anim == null || anim.Count == 0) {
			return;
		}
		spriteRenderer = GetComponent<SpriteRenderer> ();
		if(spriteRenderer == null){
			spriteRenderer = gameObject.AddComponent<SpriteRenderer> ();
		}
	}

	void updateAnimation(){
		if (spriteRenderer == null) {
			return;
		}
		if (anim.Count == 1 || animSpeed == 0) {
			spriteRenderer.sprite = anim [0];
		} else {
			float totalTime = Time.realtimeSinceStartup - startTime;
			// For example, 1.3 s elapsed at animSpeed 8 with 4 sprites gives frame 10 % 4 = 2.
			int spriteIndex = (int)(totalTime * animSpeed) % anim.Count;
			spriteRenderer.sprite = anim [spriteIndex];
		}
	}

	void updateRota(){
		if (xRota == 0 && yRota == 0 && zRota == 0) {
			return;
		}
		float totalTime = Time.realtimeSinceStartup - startTime;
		float xAngle = (xRota * totalTime) % 360;
		float yAngle = (yRota * totalTime) % 360;
		float zAngle = (zRota * totalTime) % 360;
		transform.localRotation = Quaternion.Euler (xAngle, yAngle, zAngle);
	}

	// Update is called once per frame
	void Update () {
		updateAnimation ();
		updateRota ();
	}
}
