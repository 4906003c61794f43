using UnityEngine;

[AddComponentMenu("Control/Camera Controls")]
public class CameraControls : Serializable
{
    // The speed at which the camera moves around
    float CameraSpeed = 30.0f;

    // The distance that is the boundary for the different directions from the
    // AnchorPoint
    public float TopBoundary = 100.0f;
    public float BottomBounday;
    public float LeftBoundary;
    public float RightBoundary = 100.0f;

    // The boundary can be visualized in this game object.
    // In other words AnchorPoint.y + BoundaryTop = boundary top height
    public Vector3 BoundaryAnchor;

    // This is the force we apply to the camera movement depending on the mouse
    // distance from the screen borders
    private Vector2 CurrentBoundaryCameraForce;

    // This is the camera force we want to apply. Other forces add to the
    // movement depending on buttons, and in time the CurrentBoundaryForce gets
    // closer to the TargetBoundaryCameraForce
    private Vector2 TargetBoundaryCameraForce;

    // If this is > 0, a part of the screen is grayed out since it is outside
    // the camera range
    private float BlackBarsProgress = 0.0f;

    // Show border debugging in the scene
    public bool MovementDebug = true;
    public bool VisibilityDebug = true;

    // This plane is placed at y = 0 to simplify mouse dragging
    private Plane DragPlane = new Plane(Vector3.up, 0);
    private bool IsDragging = false;
    private Vector3 DragStartCameraPosition;
    private Vector3 DragStartMousePosition;

    private bool EnableControls = true;

    // Move automatically to a position
    bool DoMoveCameraTowardsPosition = false;
    Vector3 MoveCameraTowardsPositionTarget = Vector3.zero;
    private float MoveCameraTowardsPositionSpeed;

    private Vector3 CameraOffsetFromGround = Vector3.zero;

    private Camera MapCamera;
    private Camera MainCamera;

    private GameObject SnapToObject;

    private float LastRealtimeSinceStartup = 0.0f;
    private float DeltaTimeUnpaused = 0.0f;

    private float HorizontalAxis = 0.0f;
    private float VerticalAxis = 0.0f;

    // Use this for initialization
    void Start()
    {
        // CameraOffsetFromGround runs from the ground point under the view centre back to the
        // camera. For example, a camera 10 above y = 0 looking straight down gets (0, 10, 0). If
        // the view ray misses the ground, the offset stays zero.
        Ray Down = new Ray(Control.GetMainCamera().transform.position, Control.GetMainCamera().transform.forward);
        Plane Ground = new Plane(Vector3.up, 0.0f);

        float Distance = 0.0f;
        if(Ground.Raycast(Down, out Distance))
        {
            CameraOffsetFromGround = Control.GetMainCamera().transform.forward * -Distance;
        }

        MainCamera = camera;

        if(GameObject.Find("Camera Map") != null)
        {
            MapCamera = GameObject.Find("Camera Map").GetComponent<Camera>();
        }
    }
	
    // Update is called once per frame
    void Update()
    {
        // Real time is unaffected by Time.timeScale, so scrolling still works while the game is
        // paused. On the first frame the last value is 0, so the step covers the whole time since
        // startup.
        DeltaTimeUnpaused = Time.realtimeSinceStartup - LastRealtimeSinceStartup;
        LastRealtimeSinceStartup = Time.realtimeSinceStartup;
		
        // Switch camera modes
        UpdateMapMode();

        // Automatically moving
        UpdateMoveAutomatically();

        // Move camera
        if(MainCamera.enabled && EnableControls)
        {
            // Following an object replaces keyboard, border and drag movement entirely.
            if(SnapToObject != null)
            {
                CenterOnSnapToObject();
            }
            else
            {
                // Keyboard / screen border based
                UpdateTargetBoundaryCameraForce();
                UpdateCurrentForces();
                UpdateCameraPosition();

                // Drag 'n' pan camera
                UpdateDragging();
            }
        }
    }

    public void SetControlsEnabled(bool value)
    {
        EnableControls = value;
    }

    private void CenterOnSnapToObject()
    {
        MoveCameraTowardsPositionTarget = SnapToObject.transform.position;
        // The target is flattened to the ground so that adding CameraOffsetFromGround keeps the
        // camera's usual height and angle.
        MoveCameraTowardsPositionTarget.y = 0;

        // Speed ramps toward 50 at 40 per second, so starting from 0 it reaches full speed after
        // 1.25 s.
        MoveCameraTowardsPositionSpeed = Mathf.MoveTowards(MoveCameraTowardsPositionSpeed, 50.0f, 40.0f * Time.deltaTime);

        Vector3 MoveToPosition = MoveCameraTowardsPositionTarget + CameraOffsetFromGround;
        // Speed is capped at 7 times the remaining distance to ease in: 2 units away allows at
        // most 14 units per second. MoveTowards never overshoots.
        float ActualSpeed = Mathf.Min(MoveCameraTowardsPositionSpeed, Vector3.Distance(transform.position, MoveToPosition) * 7.0f);
        Vector3 NewPosition = transform.position;
        NewPosition = Vector3.MoveTowards(NewPosition, MoveToPosition, ActualSpeed * Time.deltaTime);

        transform.position = ClampCameraPosition(NewPosition);
    }
	
    void UpdateMapMode()
    {
        if(MapCamera == null)
            return;

        // Tab only switches between Play and MapMode. Other modes ignore it.
        if(GameState.Mode != GameMode.Play && GameState.Mode != GameMode.MapMode)
            return;

        // Tab shows the whole farm from above, and goes back
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            bool toMap = GameState.Mode != GameMode.MapMode;
            GameState.Mode = toMap ? GameMode.MapMode : GameMode.Play;
            MapCamera.enabled = toMap;
            MainCamera.enabled = !toMap;
        }
    }
	
    // Check for dragging events and update them
    void UpdateDragging()
    {
        // Mouse button 2 is the middle button.
        if(Input.GetMouseButtonDown(2))
            OnDraggingStart();
		
        if(Input.GetMouseButtonUp(2))
            OnDraggingEnd();
		
        if(IsDragging)
            OnDragging();
    }
	
    // Move the camera slowly towards a position
    public void MoveCameraTowardsPosition(Vector3 target, float speed = 30.0f)
    {
        DoMoveCameraTowardsPosition = true;
        MoveCameraTowardsPositionSpeed = speed;
        // The stored target is a camera position, not a ground point. GetCameraTarget subtracts
        // the same offset to get back to the ground.
        MoveCameraTowardsPositionTarget = target + CameraOffsetFromGround;
    }
	
    public Vector3 GetCameraTarget()
    {
        return transform.position - CameraOffsetFromGround;
    }
	
    // Calculate most movement using the keyboard / mouse buttons
    void UpdateCameraPosition()
    {
        // Do nothing during dragging since mixing BoH and dragging was an experienc in frustration
        if(IsDragging)
            return;
		
        Vector3 NewPosition = Control.GetMainCamera().transform.localPosition;
		
        float StrafeSpeedHorizontal = 0.0f;
        float StrafeSpeedVertical = 0.0f;
		
        if(GameState.Mode == GameMode.Play)
        {
            // End up at 0 immediately when switching direction
            if(Mathf.Sign(Input.GetAxisRaw("Horizontal")) != Mathf.Sign(HorizontalAxis) && Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.0f)
                HorizontalAxis = 0.0f;
			
            if(Mathf.Sign(Input.GetAxisRaw("Vertical")) != Mathf.Sign(VerticalAxis) && Mathf.Abs(Input.GetAxisRaw("Vertical")) > 0.0f)
                VerticalAxis = 0.0f;

            // Smooth horizontal and vertical axis
            HorizontalAxis = Mathf.MoveTowards(HorizontalAxis, Input.GetAxisRaw("Horizontal"), DeltaTimeUnpaused * 5.0f);
            VerticalAxis = Mathf.MoveTowards(VerticalAxis, Input.GetAxisRaw("Vertical"), DeltaTimeUnpaused * 5.0f);

            // Border force and keys are summed, then clamped so both together never exceed
            // CameraSpeed.
            StrafeSpeedHorizontal = Mathf.Clamp(CurrentBoundaryCameraForce.x + HorizontalAxis, -1, 1);
            StrafeSpeedVertical = Mathf.Clamp(CurrentBoundaryCameraForce.y + VerticalAxis, -1, 1);
        }

        // Both directions are flattened to the ground plane. The camera's up vector serves as
        // "forward" because the camera looks down at the ground.
        Vector3 right = transform.right;
        right.y = 0.0f;
        right.Normalize();

        Vector3 forward = transform.up;
        forward.y = 0.0f;
        forward.Normalize();
        
        // At full input the camera moves CameraSpeed (30) world units per second. Outside Play
        // both speeds are 0, but the position is still clamped.
        NewPosition += right * StrafeSpeedHorizontal * DeltaTimeUnpaused * CameraSpeed;
        NewPosition += forward * StrafeSpeedVertical * DeltaTimeUnpaused * CameraSpeed;
		
        Control.GetMainCamera().transform.localPosition = ClampCameraPosition(NewPosition);
    }
	
    // Slowly move the camera to a specific position
    void UpdateMoveAutomatically()
    {
        if(DoMoveCameraTowardsPosition)
        {
            Control.GetMainCamera().transform.position = Vector3.MoveTowards(
                Control.GetMainCamera().transform.position,
                MoveCameraTowardsPositionTarget,
                GameState.deltaTime * MoveCameraTowardsPositionSpeed
            );

            // Exact equality works because MoveTowards returns the target itself once it is within
            // one step.
            if(Control.GetMainCamera().transform.position == MoveCameraTowardsPositionTarget)
                DoMoveCameraTowardsPosition = false;
        }
    }
	
    public void SetSnapToObject(GameObject snapToObject)
    {
        // following an object takes the place of an automatic move
        if(snapToObject != null)
        {
            // Speed is reset so that CenterOnSnapToObject ramps up from 0. Passing null leaves any
            // pending automatic move untouched.
            MoveCameraTowardsPositionSpeed = 0.0f;
            DoMoveCameraTowardsPosition = false;
        }

        SnapToObject = snapToObject;
    }
	
    // Clamp a position so it is not outside boundaries
    Vector3 ClampCameraPosition(Vector3 newPosition)
    {
        // Matrix that places things at 45 degrees
        Vector3 axisL = new Vector3(-1, 0, 1);
        Vector3 axisT = new Vector3(1, 0, 1);

        // Clamp new position onto boundary
        float ScreenSpaceX = (BoundaryAnchor.x - BoundaryAnchor.z - newPosition.x + newPosition.z) * 0.5f;
        float ScreenSpaceZ = (BoundaryAnchor.x + BoundaryAnchor.z - newPosition.x - newPosition.z) * 0.5f;

        // X is limited to [-RightBoundary, LeftBoundary] and Z to [-TopBoundary, BottomBounday].
        ScreenSpaceX = Mathf.Clamp(ScreenSpaceX, -RightBoundary, LeftBoundary);
        ScreenSpaceZ = Mathf.Clamp(ScreenSpaceZ, -TopBoundary, BottomBounday);

        // Update new x and z based on ScreenSpaceX and ScreenSpaceZ values
        Vector3 WorldPosition = -axisL * ScreenSpaceX - axisT * ScreenSpaceZ;

        WorldPosition.y = newPosition.y;

        float tmp = WorldPosition.x;
        WorldPosition.x = WorldPosition.z;
        WorldPosition.z = tmp;
        WorldPosition += BoundaryAnchor;

        // A NaN coordinate sends the camera to the origin rather than storing NaN. Only x is
        // checked.
        if(float.IsNaN(WorldPosition.x))
        {
            return Vector3.zero;
        }

        return WorldPosition;
    }
	
    float GetCameraLeftBoundary()
    {
        return LeftBoundary;
    }
	
    float GetCameraRightBoundary()
    {
        return RightBoundary;
    }
	
    float GetCameraBottomBoundary()
    {
        return BottomBounday;
    }
	
    float GetCameraTopBoundary()
    {
        return TopBoundary;
    }
	
    // Update the camera force we already use to scroll around
    void UpdateCurrentForces()
    {
        // Get progress based on 1/[amount of frames to get there]
        float Progress = Mathf.Clamp01(DeltaTimeUnpaused * 15.0f);

        CurrentBoundaryCameraForce += (TargetBoundaryCameraForce - CurrentBoundaryCameraForce) * Progress;

        // Prevent overflow
        CurrentBoundaryCameraForce.x = Mathf.Clamp(CurrentBoundaryCameraForce.x, -1.0f, 1.0f);
        CurrentBoundaryCameraForce.y = Mathf.Clamp(CurrentBoundaryCameraForce.y, -1.0f, 1.0f);
    }
	
    void UpdateTargetBoundaryCameraForce()
    {
        // The division is integer division: a 1280-pixel-wide window gives a 32-pixel border.
        // Fullscreen uses a fixed 2 pixels.
        float ScrollBorder = Screen.width / 40;

        if(Screen.fullScreen)
        {
            ScrollBorder = 2.0f;
        }

        // The force is reset every frame, so it is only non-zero in Play with the mouse inside the
        // window.
        TargetBoundaryCameraForce = Vector2.zero;

        if(GameState.Mode != GameMode.Play)
            return;
        
        Vector3 MousePos = Input.mousePosition;

        // Return if outside of screen
        if(MousePos.x < 0 || MousePos.x > Screen.width || MousePos.y < 0 || MousePos.y > Screen.height)
            return;

        // Hox left
        if(MousePos.x < ScrollBorder && MousePos.x >= 0)
        {
            TargetBoundaryCameraForce.x = -1;
        }

        // Hox right
        if(MousePos.x > Screen.width - ScrollBorder && MousePos.x <= Screen.width)
        {
            TargetBoundaryCameraForce.x = 1;
        }

        // Hox top
        if(MousePos.y < ScrollBorder && MousePos.y >= 0)
        {
            // Near y = 0, a 640-pixel band around the horizontal centre does not scroll. On a
            // 1280-wide screen that is x from 320 to 960.
            if(MousePos.x < Screen.width*0.5f - 320 || MousePos.x > Screen.width*0.5f + 320)
            {
                TargetBoundaryCameraForce.y = -1;
            }
        }

        // Hox bottom
        if(MousePos.y > Screen.height - ScrollBorder && MousePos.y <= Screen.height)
        {
            TargetBoundaryCameraForce.y = 1;
        }
    }
	
    void OnDrawGizmos()
    {
        if(!enabled)
            return;

        // Matrix to convert 1,0,0 to a vector pointing 45 degrees
        Vector3 axisL = new Vector3(-1, 0.0f, 1);
        Vector3 axisT = new Vector3(1, 0, 1);

        // Movement boundaries
        Vector3 TopLeft = BoundaryAnchor + axisL * LeftBoundary + axisT * TopBoundary + new Vector3(0, transform.position.y, 0);
        Vector3 TopRight = BoundaryAnchor - axisL * RightBoundary + axisT * TopBoundary + new Vector3(0, transform.position.y, 0);
        Vector3 BottomLeft = BoundaryAnchor + axisL * LeftBoundary - axisT * BottomBounday + new Vector3(0, transform.position.y, 0);
        Vector3 BottomRight = BoundaryAnchor - axisL * RightBoundary - axisT * BottomBounday + new Vector3(0, transform.position.y, 0);

        if(MovementDebug)
        {
            // Movement boundaries
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(TopLeft, TopRight);
            Gizmos.DrawLine(TopRight, BottomRight);
            Gizmos.DrawLine(BottomRight, BottomLeft);
            Gizmos.DrawLine(BottomLeft, TopLeft);
        }

        // Visibility boundaries
        TopLeft = BoundaryAnchor + axisL * (LeftBoundary + 12.4f) + axisT * (TopBoundary + 25.7f);
        TopRight = BoundaryAnchor - axisL * (RightBoundary + 12.4f) + axisT * (TopBoundary + 25.7f);
        BottomLeft = BoundaryAnchor + axisL * (LeftBoundary + 6.7f) - axisT * (BottomBounday - 8.2f);
        BottomRight = BoundaryAnchor - axisL * (RightBoundary + 6.7f) - axisT * (BottomBounday - 8.2f);

        Vector3 FarBottomLeft = BoundaryAnchor + axisL * (LeftBoundary + 12.4f) - axisT * (BottomBounday - 25.7f);
        Vector3 FarBottomRight = BoundaryAnchor - axisL * (RightBoundary + 12.4f) - axisT * (BottomBounday - 25.7f);
        Vector3 FarTopLeft = BoundaryAnchor + axisL * (LeftBoundary + 6.7f) + axisT * (TopBoundary + 25.7f);
        Vector3 FarTopRight = BoundaryAnchor - axisL * (RightBoundary + 6.7f) + axisT * (TopBoundary + 25.7f);

        if(VisibilityDebug)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(TopLeft, TopRight);
            Gizmos.DrawLine(TopRight, FarBottomRight);
            Gizmos.DrawLine(FarBottomRight, BottomRight);
            Gizmos.DrawLine(BottomRight, BottomLeft);
            Gizmos.DrawLine(BottomLeft, FarBottomLeft);
            Gizmos.DrawLine(FarBottomLeft, TopLeft);
            Gizmos.DrawLine(BottomLeft, FarTopLeft);
            Gizmos.DrawLine(BottomRight, FarTopRight);
        }
    }
	
    void OnDraggingStart()
    {
        IsDragging = true;
        DragStartCameraPosition = Control.GetMainCamera().transform.localPosition;
        DragStartMousePosition = Input.mousePosition;
    }
	
    Vector3 GetDragPlanMousePosition(Vector3 mousePosition)
    {
        float Distance = 0.0f;
        Ray MouseRay = Control.GetMainCamera().ScreenPointToRay(mousePosition);

        // A ray that misses the y = 0 plane yields Vector3.zero.
        if(DragPlane.Raycast(MouseRay, out Distance))
        {
            return MouseRay.origin + MouseRay.direction * Distance;
        }

        return Vector3.zero;
    }
	
    void OnDraggingEnd()
    {
        IsDragging = false;
    }
	
    void OnDragging()
    {
        // Stop dragging when camera is not in play mode
        if(GameState.Mode != GameMode.Play)
        {
            IsDragging = false;
            return;
        }
		
        // Both ground points are taken through the current camera. Since the camera only
        // translates, their difference does not depend on how far it has already moved, so the
        // result is measured from the drag start rather than accumulated.
        Vector3 DifferenceBetweenClickPoints = GetDragPlanMousePosition(Input.mousePosition) - GetDragPlanMousePosition(DragStartMousePosition);

        Control.GetMainCamera().transform.localPosition = ClampCameraPosition(DragStartCameraPosition - DifferenceBetweenClickPoints);
    }
	
    void OnGUI()
    {
        // OnGUI runs for each GUI event: the bars move on the frame's repaint only
        float BarsStep = Event.current.type == EventType.Repaint ? GameState.deltaTime * 0.4f : 0.0f;

        if(GameState.Mode == GameMode.NotebookPaused)
        {
            BlackBarsProgress = Mathf.MoveTowards(BlackBarsProgress, 1.0f, BarsStep);
        }
        else
        {
            BlackBarsProgress = Mathf.MoveTowards(BlackBarsProgress, 0.0f, BarsStep);
        }

        if(BlackBarsProgress == 0.0f)
            return;

        // Each bar reaches 1/12 of the screen height, e.g. 90 pixels at 1080. Full bars take 2.5 s
        // at 0.4 per second.
        float BarHeight = (BlackBarsProgress * Screen.height) / 12;

        GUI.color = Color.black;
        GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, BarHeight), Helper.GetSolidTexture(), ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(0.0f, Screen.height - BarHeight, Screen.width, BarHeight), Helper.GetSolidTexture(), ScaleMode.StretchToFill);
        GUI.color = Color.white;
    }

    // Interface implementation
    public override bool IsMainSerializable()
    {
        return true;
    }
	
    public override string GetSerializationName()
    {
        return "Camera";
    }
	
    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("Position", transform.localPosition);
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        transform.localPosition = reader.ReadVector();

        // A loaded game always leaves the main camera at field of view 31.
        if(MainCamera.fov != 31)
        {
            Debug.Log("Resetting Camera FOV to 31");
            MainCamera.fov = 31;
        }
    }
}
