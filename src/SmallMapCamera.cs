using UnityEngine;

public class SmallMapCamera : MonoBehaviour {
	private Camera camera;
	public float aspect = 1.75f ;

	// Use this for initialization
	void Start () {
		camera = transform.GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		// Applied every frame, so changes to aspect show up immediately.
		camera.aspect = aspect;
		
	}
}
