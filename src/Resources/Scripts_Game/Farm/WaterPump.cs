/*
 * Clicking the pump queues a PumpWaterTask for the player. OnPumpingStart replays the pump
 * animation on the Arm and Stange objects from the start and turns on water particles and sound
 * 1.4 seconds later. OnPumpingStop turns the particles off.
 */
using UnityEngine;

public class WaterPump : MonoBehaviour {
	
	public ParticleSystem Particles;
	public AudioClip WaterPumpClip;
	
	private GameObject Arm;
	private GameObject Stange;
	
	
	void Start () {
		Arm = GameObject.Find("WasserpumpeArm");
		Stange = GameObject.Find("WasserpumpeStange");
		
		
		// Samples the arm at its last frame, so it rests in the end pose before any pumping.
		Arm.animation["pump"].normalizedTime = 1;
		Arm.animation.Sample();
		
		Stange.animation["pump"].normalizedTime = 0;
	}
	
	void OnMouseDown() {
		if(GameState.Mode != GameMode.Normal) return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) return;
		
		GameState.MouseDownUsed();
		
		Control.GetPlayer().AddTask(
			new PumpWaterTask(gameObject, Control.GetPlayer(), true),
			false, false);
		
	}
	
	public void OnPumpingStart() {
		Invoke("ParticleStart", 1.4f);
		
		Arm.animation["pump"].normalizedTime = 0;
		Arm.animation.Play("pump");
		
		Stange.animation["pump"].normalizedTime = 0;
		Stange.animation.Play("pump");
	}
	void ParticleStart() {
		Particles.enableEmission = true;
		Control.GetAudio().GetOneShotManager().PlayWaterPump(transform.position, 0.3f);
	}
	public void OnPumpingStop() {
		Particles.enableEmission = false;
	}

}
