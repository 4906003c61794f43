using UnityEngine;

public class UvScroller : MonoBehaviour
{
	public Vector2 Speed;
	
	// Use this for initialization
	void Start ()
	{
		if(renderer == null || renderer.material == null) {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		Material material = renderer.material;
		material.mainTextureOffset += GameState.deltaTime * new Vector2(Speed.x / renderer.material.mainTextureScale.x, Speed.y / renderer.material.mainTextureScale.y);
	}
}
