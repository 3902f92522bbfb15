using UnityEngine;

public class SceneRegion : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SpriteRenderer raceTrackRender = GetComponent<SpriteRenderer>();
		float terrainWidth = SceneInfo.instance.terrainWidth;
		float terrainHeight = SceneInfo.instance.terrainHeight;
		Vector2 raceSize = new Vector2(raceTrackRender.sprite.rect.width / raceTrackRender.sprite.pixelsPerUnit,
									   raceTrackRender.sprite.rect.height / raceTrackRender.sprite.pixelsPerUnit);
		Rect drawRect = new Rect();
		drawRect.width = terrainWidth;
		drawRect.height = terrainHeight;
		drawRect.center = Vector2.zero;
		// Scale is terrain size divided by sprite size in units. A 1000 px sprite at 100 px per
		// unit is 10 units, so a width of 50 gives a scale of 5.
		transform.localScale = new Vector3(drawRect.width / raceSize.x, drawRect.height / raceSize.y);
	}

	// Update is called once per frame
	void Update () {
		
		
	}
}
