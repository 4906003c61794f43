/*
 * Makes a cart that a character can pick up and pull. While it is pulled, it trails the character
 * one grid cell behind, turns to face it and spins its wheels by the distance covered. The Karren
 * part rocks in time with the character's run or idle animation and slides forward or back
 * depending on running and on a diagonal heading. While standing, the cart blocks its grid cell
 * for AStar; picking it up frees the cell and dropping it blocks the cell again. Its yaw is saved
 * after the base data.
 */
using UnityEngine;

public class Cart : HandHeldObject
{
	public Transform WheelLeft;
	public Transform WheelRight;
	public Transform Karren;
	public AnimationCurve IdleXRotation;
	public AnimationCurve RunXRotation;

	private BaseCharacter PullingCharacter = null;
	
	private Vector3 LastCharacterPosition;
	private Vector3 NextTargetPosition;
	
	private float KarrenZOffset = -0.39f;
	private float KarrenZOffsetTarget = -0.39f;
	
	private void Start()
	{
		AddToBlockingList();
	}

	private void Update()
	{
		UpdatePosition();
		UpdateKarrenRotation();
		UpdateKarrenPosition();
	}
	
	private bool IsDiagonal()
	{
		// True when the yaw modulo 10 lies within 0.1 of 5: 45 degrees gives 5, true; 90 gives 0,
		// false.
		return Mathf.Abs(transform.rotation.eulerAngles.y%10-5) < 0.1f;
	}
	
	private void UpdateKarrenPosition()
	{
		// calculate target
		if(PullingCharacter != null && PullingCharacter.GetLastAnimationPlayed() == "run")
		{
			if(IsDiagonal())
			{
				KarrenZOffsetTarget = 0.05f;
			}
			else
			{
				KarrenZOffsetTarget = -0.3f;
			}
		}
		else
		{
			if(IsDiagonal())
			{
				KarrenZOffsetTarget = 0.15f;
			}
			else
			{
				KarrenZOffsetTarget = -0.39f;
			}
		}
		
		// move value towards target
		KarrenZOffset = Mathf.MoveTowards(KarrenZOffset, KarrenZOffsetTarget, Time.deltaTime*5f);
		// MoveTowards above limits the change to 5 units per second, so the Karren slides between
		// targets instead of jumping.
		Karren.localPosition = new Vector3(0, 0, KarrenZOffset);
	}
	
	private void UpdateKarrenRotation()
	{
		if(PullingCharacter == null)
		{
			return;
		}
	
		float angle = 0;
	
		if(PullingCharacter.GetLastAnimationPlayed() == "run")
		{
			// The curve is sampled at the fractional part of the animation's normalized time, so
			// each loop of the animation replays the same rocking.
			angle = RunXRotation.Evaluate(PullingCharacter.GetAnimatedObject()["run"].normalizedTime%1f);
		}
		else
		{
			angle = IdleXRotation.Evaluate(PullingCharacter.GetAnimatedObject()["idle"].normalizedTime%1f);
		}
		
		Karren.localRotation = Quaternion.Euler(angle, 180, 0);
	}
	
	private void UpdatePosition()
	{
		if(PullingCharacter == null)
		{
			return;
		}

		// If the character did not move this frame, the cart does not move and the wheels do not
		// spin.
		if(PullingCharacter.transform.position == LastCharacterPosition)
		{
			return;
		}

		Vector3 currentCharacterPosition = PullingCharacter.transform.position;

		// When the character lands exactly on a grid position, the cart jumps to the old target
		// and takes the character's cell as the next one, which keeps it a cell behind. Between
		// cells it advances by the same distance the character moved.
		if(currentCharacterPosition == Helper.GetGridPosition(currentCharacterPosition))
		{
			transform.position = NextTargetPosition;
			NextTargetPosition = currentCharacterPosition;
			transform.LookAt(NextTargetPosition);
		}
		
		float distance = Vector3.Distance(LastCharacterPosition, PullingCharacter.transform.position);
		transform.position = Vector3.MoveTowards(transform.position, NextTargetPosition, distance);
		LastCharacterPosition = currentCharacterPosition;

		// Wheel spin in degrees is linear in distance: 0.1 units gives about -13.2 degrees.
		WheelLeft.Rotate(-distance*Mathf.PI*42f, 0, 0, Space.Self);
		WheelRight.Rotate(-distance*Mathf.PI*42f, 0, 0, Space.Self);
	}
	
	private void OnPickedUp(BaseCharacter owner)
	{
		base.OnPickedUp(owner);
		
		RemoveFromBlockingList();
	
		PullingCharacter = owner;
		LastCharacterPosition = owner.transform.position;
		NextTargetPosition = LastCharacterPosition;
		transform.LookAt(NextTargetPosition);
		// The owner is turned to the cart's yaw so that both start out aligned.
		owner.transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
	}

	private void OnDropped()
	{
		base.OnDropped();
		
		PullingCharacter = null;
		// Resting tilt while nobody pulls; UpdateKarrenRotation leaves it alone once
		// PullingCharacter is null.
		Karren.localRotation = Quaternion.Euler(-17, 180, 0);
		
		AddToBlockingList();
	}

	private void AddToBlockingList()
	{
		Vector3 gridPos = Helper.GetGridPosition(transform.position);
		AStar.Instance.AddToBlockingList((int)gridPos.x, (int)gridPos.z);
	}
	
	private void RemoveFromBlockingList()
	{
		Vector3 gridPos = Helper.GetGridPosition(transform.position);
		AStar.Instance.RemoveFromBlockingList((int)gridPos.x, (int)gridPos.z);
	}

	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.Write("Rotation", transform.rotation.eulerAngles.y);
	}
	
	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize (reader, id, version);
	
		if(version >= 1)
		{
			transform.rotation = Quaternion.Euler(0, reader.ReadFloat("Rotation"), 0);
		}
	}
}
