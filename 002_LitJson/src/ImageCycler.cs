/*
 * Animates a sprite sheet of xTiles by yTiles cells by scaling the main texture to one cell and,
 * each LateUpdate, offsetting it to the cell for currentAnimationFrame.
 */
using UnityEngine;

public class ImageCycler : MonoBehaviour {
	public float xTiles = 8;
	public float yTiles = 8;
	public float currentAnimationFrame;
	private Renderer ourRenderer;
	void Awake() {
		ourRenderer = renderer;
		ourRenderer.material.mainTextureScale = new Vector2(1.0f / xTiles, 1.0f / yTiles);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		float xOffset = (int)currentAnimationFrame / xTiles;
		float yOffset = (1.0f - (((int)(currentAnimationFrame / xTiles) + 1) * (1.0f / yTiles)));
		ourRenderer.material.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
	}
}
