/*
 * Moves this object to the mouse cursor each frame, shows a short trail and plays a swipe sound
 * while the player is cutting. Update runs the steps in a fixed order: the cursor is projected
 * first, then its position is recorded, then the sound check reads the velocity from those
 * records. The records are kept in a list of at most five positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CookingGameControls : MonoBehaviour {

    private TrailRenderer TrailRenderer;
    /// <summary>
    /// The plane is z = 0 with its normal facing backwards, so cursor rays from the camera are
    /// projected onto it.
    /// </summary>
    private Plane TrailPlane = new Plane(Vector3.back, 0f);
    private CookingGame Game;

    /// <summary>
    /// When set, IsCutting returns true even if the game is finished or paused.
    /// </summary>
    public bool AlwaysCut = false;

    public AudioClip[] WooshSounds;
    private bool WooshPlayed = false;

    /// <summary>
    /// This holds the saved positions, oldest first. SaveMousePosition caps it at five.
    /// </summary>
    private List<Vector3> MousePositions = new List<Vector3>();
    private float LastMousePositionTime = -1;
    private float LastWooshPlayed = -1;

	void Start () {
        TrailRenderer = GetComponent<TrailRenderer>();
        Game = GameObject.Find("CookingGame").GetComponent<CookingGame>();
	}
	
	void Update () {
        UpdatePositionToMousePosition();
        UpdateTrailRendererVisibility();
        UpdateMousePositions();
        UpdateWooshSounds();
	}

    private void UpdateWooshSounds()
    {
        // At exactly 0.5 the flag is not reset and no sound plays. The flag lets one swipe play
        // only one sound until it slows down, and the 0.14 s gap limits how quickly sounds can
        // follow each other.
        if (GetVelocity().magnitude < .5f)
            WooshPlayed = false;

        if(GetVelocity().magnitude > .5f && !WooshPlayed && Time.realtimeSinceStartup > LastWooshPlayed + .14f)
            if (IsCutting())
            {
                LastWooshPlayed = Time.realtimeSinceStartup;
                WooshPlayed = true;
                AudioSource.PlayClipAtPoint(WooshSounds[Random.Range(0, WooshSounds.Length)], Vector3.zero, 0.7f);
            }
    }

    private void UpdateMousePositions()
    {
        if (Time.realtimeSinceStartup > LastMousePositionTime + .05f ||
            (MousePositions.Count > 0 && Vector3.Distance(MousePositions[MousePositions.Count-1], transform.position) > .1f))
            SaveMousePosition();

    }

    /// <summary>
    /// This is a displacement, not a rate: the current position minus the oldest saved position,
    /// not divided by time. It needs at least one saved entry, which UpdateMousePositions adds
    /// before UpdateWooshSounds runs.
    /// </summary>
    public Vector3 GetVelocity()
    {
        return transform.position - MousePositions[0];
    }
    private void SaveMousePosition()
    {
        MousePositions.Add(transform.position);
        if (MousePositions.Count > 5)
            MousePositions.RemoveAt(0);
    }

    private void UpdateTrailRendererVisibility()
    {
        // A trail time of zero makes the trail show nothing while the player is not cutting.
        if (IsCutting())
            TrailRenderer.time = 0.15f;
        else
            TrailRenderer.time = 0f;

        TrailRenderer.enabled = (GameState.Mode == GameMode.Ingame);
    }

    private void UpdatePositionToMousePosition()
    {
        Ray ray = Control.GetMainCamera().ScreenPointToRay(Input.mousePosition);
        float rayDistance = 0f;
        // If the ray does not hit the plane, the object keeps its previous position.
        if (TrailPlane.Raycast(ray, out rayDistance))
        {
            Vector3 position = ray.origin + ray.direction * rayDistance;
            transform.position = position;
        }
    }

    public bool IsCutting()
    {
        if (AlwaysCut) return true;
        if (Game.IsFinished() || Game.IsPaused) return false;

        return Input.GetMouseButton(0);
    }
    
}
