using UnityEngine;

/// <summary>
/// Terrain size in world units. SceneRegion scales its sprite to cover it.
/// </summary>
public class SceneInfo : MonoBehaviour {
	public static SceneInfo instance;
	//场景长宽
	public float terrainWidth = 50;
	public float terrainHeight = 50;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}
}
