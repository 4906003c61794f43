/*
 * Plays the crate-carrying animation on a menu character, restricted to both arm collarbone
 * hierarchies.
 */
using UnityEngine;

public class MainMenuCharacter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		// Layer 1 outranks default-layer clips, so the arms keep the carry pose over them.
		animation["carryCrate"].layer = 1;
        animation["carryCrate"].AddMixingTransform(Helper.GetChildRecursively(transform, "CATRigRArmCollarbone"));
        animation["carryCrate"].AddMixingTransform(Helper.GetChildRecursively(transform, "CATRigLArmCollarbone"));
        animation.Play("carryCrate");
	}
}
