using UnityEngine;

// Loads the shaders the game switches to at run time (outlines), so that they are present in a build.
public class ShaderManager : MonoBehaviour
{
	/// <summary>
	/// Filled in the editor; a shader left out of this array is not kept in the build by it.
	/// </summary>
	public Shader[] Shaders;
}
