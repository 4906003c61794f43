/*
 * Shows a quest panel mesh only while the quest control reports quests, and sizes and places it by
 * screen height and camera aspect. Start caches the renderer and lays it out once; OnResize is
 * public so it can be laid out again.
 */
using UnityEngine;

public class QuestBackground : MonoBehaviour {
    public float Offset;
    public float OffsetY;
    public float Left;
    public float Top;
    
    private Camera MainCamera;
    
    private MeshRenderer Renderer; 
    
	// Use this for initialization
	void Start () {
        Renderer = GetComponent<MeshRenderer>();
        OnResize();
	}
	
	// Update is called once per frame
	void Update () {
        Renderer.enabled = Control.GetQuestControl().HasQuests();
	}
    
    public void OnResize()
    {
        // Layout is skipped while hidden, and Update turns the renderer off whenever there are no
        // quests.
        if (! Renderer.enabled)
            return;
            
        if (MainCamera == null)
            MainCamera = GameObject.Find("Camera Main").GetComponent<Camera>();
        
        // Scale is inverse to screen height: 756 pixels gives 1 and 1512 gives 0.5. The x position
        // follows the camera aspect, while Offset and OffsetY scale with size.
        float size = 756 / (float)Screen.height;
        
        transform.localScale = new Vector3(0.7873164f, 1f, 0.1625024f) * size;
        transform.localPosition = new Vector3((11.57f + Left) * MainCamera.aspect + Offset * 1f*size, 8.896273f + Top + OffsetY*1f*size, 45.46964f); 
    }
}
