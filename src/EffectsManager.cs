using UnityEngine;

// Holds the particle effect prefabs that game objects instantiate.
public class EffectsManager : MonoBehaviour
{
	public GameObject SmileFx;
	public GameObject PoofFx;
	public GameObject DecayFx;
	public GameObject StoneFx;
	public GameObject PumpkinSplashFx;
}
