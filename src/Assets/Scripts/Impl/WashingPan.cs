/*
 * A washing pan with two particle systems, a child and its grandchild found by name in Start. They
 * emit only between OnWashingStarted and OnWashingStopped. A click in game with a plate-range item
 * in hand queues a WashPlateTask; otherwise a cross speech popup about plates appears over the
 * player.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WashingPan : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		Particles = transform.Find("Particle System").GetComponent<ParticleSystem>();
		Particles2 = Particles.transform.Find("Particle System 2").GetComponent<ParticleSystem>();
	}

	private ParticleSystem Particles;
	private ParticleSystem Particles2;

	public void OnWashingStarted()
	{
		Particles.enableEmission = true;
		Particles2.enableEmission = true;
	}

	public void OnWashingStopped()
	{
		Particles.enableEmission = false;
		Particles2.enableEmission = false;
	}

	void OnMouseDown()
	{
		if(GameState.Mode != GameMode.Ingame) 
		{
			return;
		}
		
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) // if the mouse down event was already used or a click on a gui elem happened, return  
		{
			return;
		}

		// Plate-range means enum values from ItemType.Plate up to, but not including, Plate +
		// 2000.
		if(Control.GetPlayer().EstimatedObjectInHand >= ItemType.Plate && Control.GetPlayer().EstimatedObjectInHand < ItemType.Plate +2000)
		{
			Control.GetPlayer().AddTask(new WashPlateTask(this, Control.GetPlayer()));


		
		}
		else
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Plate, Control.GetPlayer().gameObject);
		}
	}
}
