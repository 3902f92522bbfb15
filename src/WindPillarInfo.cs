using UnityEngine;

/// <summary>
/// Holds tuning values only; this component has no behaviour of its own.
/// </summary>
public class WindPillarInfo : MonoBehaviour {

    public float radius = 1;
    public float angleSpeed = 10;
    public float riseSpeed = 1;
    public float flyOutPower = 5;
    public float duration = 2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
