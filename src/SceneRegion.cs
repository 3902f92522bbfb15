/*
 * Scales a sprite so it covers the terrain size given by SceneInfo. The sprite's world size is its
 * pixel rect divided by pixels per unit, and the scale is terrain size over that size. For
 * example, a 100×100 pixel sprite at 100 pixels per unit over 50×50 terrain gets scale 50.
 */
using UnityEngine;

public class SceneRegion : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SpriteRenderer regionRender = GetComponent<SpriteRenderer>();
		float terrainWidth = SceneInfo.instance.terrainWidth;
		float terrainHeight = SceneInfo.instance.terrainHeight;
		Vector2 spriteSize = new Vector2(regionRender.sprite.rect.width / regionRender.sprite.pixelsPerUnit,
									   regionRender.sprite.rect.height / regionRender.sprite.pixelsPerUnit);
		Rect drawRect = new Rect();
		drawRect.width = terrainWidth;
		drawRect.height = terrainHeight;
		drawRect.center = Vector2.zero;
		transform.localScale = new Vector3(drawRect.width / spriteSize.x, drawRect.height / spriteSize.y);
	}

	// Update is called once per frame
	void Update () {
		
		
	}
}
