// Stand-in (not the asset's code): a plain stand-in of the Standard Assets image effect "Vignetting" on the camera.
// It keeps its settings and darkens nothing.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
}
