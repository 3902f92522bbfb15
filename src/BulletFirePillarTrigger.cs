using UnityEngine;

/// <summary>
/// Placeholder trigger for fire pillars; entering it has no effect here.
/// </summary>
public class BulletFirePillarTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter2D( Collider2D other )
    {
    }

	// Update is called once per frame
	void Update () {
	
	}
}
