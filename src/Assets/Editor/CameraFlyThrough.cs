/*
 * A free-flying debug camera that a developer toggles with Y during play in developer mode. While
 * it is enabled, mouse movement turns it and the movement axes fly it, with Left Shift picking the
 * faster speed.
 */
using UnityEngine;

[AddComponentMenu("Control/Camera Fly Through")]
public class CameraFlyThrough : MonoBehaviour {
	
	/// <summary>
	/// Assigned and disabled in Start, so the fly camera stays off until toggled.
	/// </summary>
	private Camera Camera;

	public float Speed;
    public float FastSpeed;
	public float MouseSensitivity;
	/// <summary>
	/// Holds accumulated pitch (x) and yaw (y) in degrees, and the rotation is rebuilt from it each
	/// frame.
	/// </summary>
	private Vector3 Rotation;
	
	// Use this for initialization
	void Start () {
		Camera = GetComponent<Camera>();
		Camera.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		ToggleCamera();
		
		if(!Camera.enabled)
			return;
		
		UpdateCameraRotation();
		UpdateCameraPosition();
	}
	
	void UpdateCameraRotation()
	{
		Rotation.x += -Input.GetAxis("Mouse Y") * Time.deltaTime * MouseSensitivity;
        Rotation.y += +Input.GetAxis("Mouse X") * Time.deltaTime * MouseSensitivity;
		
		// Roll is held at zero so the view never tilts.
		Rotation.z = 0.0f;
		
		transform.rotation = Quaternion.Euler(Rotation);
	}
	
	void UpdateCameraPosition()
	{
		Vector3 Move = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");

        if(Input.GetKey(KeyCode.LeftShift))
			Move *= FastSpeed;
		else
			Move *= Speed;
		
		transform.position += Move * Time.deltaTime;
	}
	
	void ToggleCamera()
	{
		if(GameState.Mode == GameMode.Play && GameState.DeveloperMode)
		{
			if(Input.GetKeyDown(KeyCode.Y))
			{
				Camera.enabled = !Camera.enabled;
                // Sets the main camera to the opposite state, so only one of the two cameras
                // renders.
                Control.GetMainCamera().enabled = !Camera.enabled;

                Screen.lockCursor = Camera.enabled;
                Screen.showCursor = !Camera.enabled;
                
				// Holding Left Shift while enabling keeps the last fly position instead of
				// snapping to the main camera.
				if(Camera.enabled && !Input.GetKey(KeyCode.LeftShift))
				{
                    transform.position = Control.GetMainCamera().transform.position;
                    Rotation = Control.GetMainCamera().transform.rotation.eulerAngles;
				}
			}
		}
	}
}
