using UnityEngine;

/// <summary>
/// Holds a damage amount for the tutorial, 100 by default.
/// </summary>
public class GuideHurt : MonoBehaviour {

    public int hurt = 100;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
