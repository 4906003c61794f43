/*
 * Gives a game character its shared behaviour: holding one item on a hand bone with a layered
 * carry animation, playing body clips and shifting its capsule collider to match, blinking by
 * clearing the head texture, taking damage, being stunned and starting fights on trigger contact.
 * Tasks go through the TaskQueue component, and each accepted task is folded into the Estimated
 * fields, which predict position, held item and amount once the queue has run. Face and cloth
 * textures keep one entry per layer, sorted by Order and bound to a shader chosen by layer count.
 * On load the held item is stored as an id and only picked up again in OnDeserializationComplete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Save state is written by OnSerialize and restored by OnDeserialize; subclasses override the
/// virtual Write and Read hooks to change single parts of it.
/// </summary>
public class BaseCharacter : Serializable {
	public HandHeldObject ObjectInHand;
	public enum GenderType {
		Male,
		Female
	}

	[HideInInspector]
		public float BaseWalkingSpeed = 1.7f;

	[HideInInspector]
		public float BaseRunningSpeed = 6f;

	public float WalkingSpeed = 7f;
	/// <summary>
	/// Predicted state after all queued tasks have run. UpdateEstimatedStates rebuilds these fields
	/// from the live state and then folds in each task in order, so decisions such as OnMouseDown's
	/// throw check look at the end of the queue, not the present.
	/// </summary>
	public Vector3 EstimatedPosition = Vector3.zero;
	public ItemType EstimatedObjectInHand = ItemType.None;
	public int EstimatedItemAmount = 0;
	public GenderType Gender;
	protected Inventory Inventory;
	private Transform RightHandBone;
	private Transform RightCollarBone;
	private Transform LeftHandBone;
	private Transform LeftCollarBone;
	private Transform BothNoAttachBone;
	/// <summary>
	/// Record which bone was added as a mixing transform on LastCarryAnimationName, so
	/// StartCarryAnimation can remove it before it sets up the next carry clip.
	/// </summary>
	private bool RightCollarBoneAdded = false;
	private bool LeftCollarBoneAdded = false;
	private bool BothNoAttachBoneAdded = false;
	protected bool EnableAnimations = true;
	protected TaskQueue Queue;
	/// <summary>
	/// Cleared by ReturnToIdleDelayedIfNotRunning and set by any PlayAnimation call that passes its
	/// checks; the delayed routine plays idle only if the flag is still false.
	/// </summary>
	private bool PlayedNewAnimationSinceReturnToIdleWasCalled = false;
	private CoroutineBase ReturnToIdleRoutine;
	private CoroutineBase blinkingRoutine;
	private Material HeadMaterial;
	private Material BodyMaterial;
	/// <summary>
	/// Speed of each AnimationState in enumeration order, saved by PauseAnimations and restored by
	/// position in ResumeAnimations.
	/// </summary>
	private List<float> PrePauseAnimationSpeeds = new List<float>();
	public Fight IsFighting;
	public bool IsFightable = false;
	public FightTeamType FightTeam;
	public bool OffsetColliderOnAnimation = true;
	/// <summary>
	/// Last clip PlayAnimation cross-faded to. A repeat of the same name is skipped, and null means
	/// nothing has played yet, which InitiateAnimations uses to start idle.
	/// </summary>
	private string LastAnimationPlayed;
	private string LastCarryAnimationName;
	/// <summary>
	/// Held item id read from a save; -1 means an empty hand.
	/// </summary>
	private int DeserializedObjectInHandId = -1;
	/// <summary>
	/// Each list holds at most one entry per Layer, because the Add methods remove entries with the
	/// same Layer first.
	/// </summary>
	List<CharacterTextureData> FaceTextures = new List<CharacterTextureData>();
	List<CharacterTextureData> ClothTextures = new List<CharacterTextureData>();
	private Texture EyeTexture;
	protected GameObject StunParticles;
	protected bool IsStunned = false;
	protected float MaxHealth;
	public float Health = 6f;
	public float Strength = 1f;
	protected BaseCharacterWeight CharacterWeight;
	/// <summary>
	/// Set in OnDestroy so a pending return-to-idle routine does not play a clip afterwards.
	/// </summary>
	private bool IsDestroyed = false;
	private Cart PullingCart = null;
	
	/// <summary>
	/// Records the starting Health as the maximum and delays blinking by 0.1 s. AlwaysAnimate keeps
	/// clips playing even when the character is off screen.
	/// </summary>
	protected void Start()
	{
		this.Queue = GetComponent<TaskQueue>();
		this.Inventory = this.GetComponent<Inventory>();
		this.MaxHealth = this.Health;
		this.Invoke("StartBlinking", 0.1f);
		this.GetAnimatedObject().cullingType = AnimationCullingType.AlwaysAnimate;		
	}
	
	public float GetMaxHealth()
	{
		return this.MaxHealth;
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the result is 0 or 1, Male or Female.
	/// </summary>
	public static GenderType GetRandomGender()
	{
		return (GenderType) UnityEngine.Random.Range(0, 2);
	}
	
	protected void InitiateAnimations()
	{
		//Check so that the animation list isn't full if we returned from stasis before AddAnimations got executed
		if(this.GetAnimatedObject().GetClipCount() != Control.GetCharacterManager().MaleAnimations.Length + Control.GetCharacterManager().MaleFemaleAnimations.Length) {
			Control.GetCharacterManager().AddAnimations(this.GetAnimatedObject().gameObject, CharacterManager.CharacterType.Npc, this.Gender);
		}
		
		// Idle only starts if no clip has played yet, so a character that already runs an
		// animation keeps it.
		if(LastAnimationPlayed == null)
			PlayAnimation("idle", 0.1f);
	}
	
	/// <summary>
	/// Runs by Invoke from Start. Blinking only starts if the renderer has a material whose name
	/// contains Head.
	/// </summary>
	private void StartBlinking()
	{
		this.HeadMaterial = GetHeadMaterial();
		if(this.HeadMaterial != null) {
			blinkingRoutine = CM.Start(BlinkingRoutine());
		}
	}
	
	/// <summary>
	/// Loops while the object and head material exist: waits 5 to 8 s, hides the eye texture, waits
	/// 0.1 to 0.15 s, restores it. The handle is kept in blinkingRoutine so OnDestroy can stop it.
	/// </summary>
	private IEnumerable BlinkingRoutine()
	{
		while(this.gameObject != null && this.HeadMaterial != null) {
			yield return new CM.WaitForSeconds(UnityEngine.Random.Range(5f, 8f));
			this.CloseEyes(-1);
			yield return new CM.WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.15f));
			this.OpenEyes();
		}
	}

	/// <summary>
	/// Saves the head's _MainTex in EyeTexture and clears it. A duration above 0 reopens the eyes
	/// by Invoke after that many seconds; the default -1 leaves them closed until OpenEyes runs.
	/// HeadMaterial must already be set, as StartBlinking does.
	/// </summary>
	public void CloseEyes(float duration = -1)
	{
		this.EyeTexture = this.HeadMaterial.GetTexture("_MainTex");
		this.HeadMaterial.SetTexture("_MainTex", null);
		if(duration > 0) {
			this.Invoke("OpenEyes", duration);
		}
	}

	public void OpenEyes()
	{
		if(this.EyeTexture != null) {
			this.HeadMaterial.SetTexture("_MainTex", this.EyeTexture);
		}
	}

	/// <summary>
	/// Both sides must be fightable and on different teams; two characters on the same FightTeam
	/// never fight.
	/// </summary>
	public bool CanBeFoughtBy(BaseCharacter attacker)
	{
		if(!this.IsFightable)
			return false;
		if(!attacker.IsFightable)
			return false;
		return attacker.FightTeam != FightTeam;
	}

	/// <summary>
	/// Looks the palm bone up by name once and caches it; while it cannot be found, each call logs
	/// an error and returns null.
	/// </summary>
	private Transform GetRightHandBone()
	{
		if(this.RightHandBone == null) {
			this.RightHandBone = Helper.GetChildRecursively(this.transform, "CATRigRPalmBone001");
		}
		if(this.RightHandBone == null) {
			Debug.LogError("Could not find CATRigRPalmBone001 on " + this.name);
		}
		return this.RightHandBone;
	}

	private Transform GetLeftHandBone()
	{
		if(this.LeftHandBone == null) {
			this.LeftHandBone = Helper.GetChildRecursively(this.transform, "CATRigLPalmBone001");
		}
		if(this.LeftHandBone == null) {
			Debug.LogError("Could not find CATRigLPalmBone001 on " + this.name);
		}
		return this.LeftHandBone;
	}

	protected void OnDestroy()
	{
		IsDestroyed = true;
		if(this.ReturnToIdleRoutine != null && this.ReturnToIdleRoutine.isRunning())
			this.ReturnToIdleRoutine.Destroy();
		if(this.blinkingRoutine != null && this.blinkingRoutine.isRunning())
			this.blinkingRoutine.Destroy();
	}

	public void LookAt(BaseCharacter other)
	{
		this.LookAt(other.transform.position);
	}

	public void LookAt(MonoBehaviour other)
	{
		this.LookAt(other.transform.position);
	}

	public void LookAt(GameObject other)
	{
		this.LookAt(other.transform.position);
	}

	/// <summary>
	/// Faces the point, then keeps only the yaw snapped to the nearest multiple of 45 degrees and
	/// drops pitch and roll. Example: a yaw of 100 gives round(2.22) = 2, so 90 degrees.
	/// </summary>
	public void LookAt(Vector3 position)
	{
		transform.LookAt(position);
		// Clip the rotation to 45 degrees using euler angles
		var rotation = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(0, (Mathf.Round(rotation.y / 45) * 45), 0);
	}

	/// <summary>
	/// The character's first child is its visuals root; GetAnimatedObject, GetRenderer and
	/// GetUvCharacter all go one child deeper.
	/// </summary>
	public GameObject GetVisuals()
	{
		if(this.transform == null)
			return null;
		if(this.transform.GetChild(0) == null)
			return null;
		return this.transform.GetChild(0).gameObject;
	}

	public virtual Renderer GetRenderer()
	{
		return this.GetVisuals().transform.GetChild(0).renderer;
	}

	public TaskQueue GetTaskQueue()
	{
		if(!this.Queue) {
			this.Queue = this.GetComponent<TaskQueue>();
		}
		return this.Queue;
	}

	/// <summary>
	/// Any scale other than exactly 1 counts as paused, and every clip then runs at the scale
	/// itself, so a scale of 0 freezes them.
	/// </summary>
	public void OnGameTimeScaleChange()
	{
		if(GameState.GameTimeScale == 1f)
			this.ResumeAnimations();
		else
			this.PauseAnimations();
	}
	
	/// <summary>
	/// Saves every state's speed in enumeration order, then sets each to the current time scale.
	/// </summary>
	private void PauseAnimations()
	{
		this.PrePauseAnimationSpeeds.Clear();
		foreach(AnimationState animation in this.GetAnimatedObject()) {
			this.PrePauseAnimationSpeeds.Add(animation.speed);
			animation.speed = GameState.GameTimeScale;
		}
	}
	
	/// <summary>
	/// Speeds are restored by position; states beyond the saved count keep their current speed.
	/// </summary>
	private void ResumeAnimations()
	{
		int i = 0;
		foreach(AnimationState animation in this.GetAnimatedObject()) {
			if(i < this.PrePauseAnimationSpeeds.Count) {
				animation.speed = this.PrePauseAnimationSpeeds[i];
				i++;
			}
		}
	}

	/// <summary>
	/// Created on first use and bound to this game object as its owner.
	/// </summary>
	public virtual BaseCharacterWeight GetCharacterWeight()
	{
		if(this.CharacterWeight == null) {
			this.CharacterWeight = new BaseCharacterWeight();
			this.CharacterWeight.Owner = this.gameObject;
		}
		return this.CharacterWeight;
	}

	public virtual Animation GetAnimatedObject()
	{
		GameObject visualsObject = this.GetVisuals();
		if(visualsObject == null)
			return null;
		return visualsObject.transform.GetChild(0).animation;
	}

	public float GetWalkingSpeed()
	{
		return this.WalkingSpeed;
	}

	public void DropObject(bool makeSound = true)
	{
		// Drops onto the grid cell under the character.
		DropObject(Helper.GetGridPosition(transform.position), makeSound);
	}
	
	/// <summary>
	/// Does nothing with an empty hand. The carry blend is stopped while ObjectInHand is still set,
	/// because StopCarryAnimation reads it; then the item's layers are reset except the two named
	/// ones, it is unparented, placed unless UpdatePositionOnDrop is off, told OnDropped, and the
	/// reference is cleared.
	/// </summary>
	public virtual void DropObject(Vector3 position, bool makeSound = true)
	{
		if(this.ObjectInHand == null) {
			return;
		}
		if(makeSound) {
			Control.GetAudio().GetOneShotManager().PlayThud(position);
		}
		this.StopCarryAnimation();
		Helper.SetLayerRecursively(this.ObjectInHand.gameObject, LayerMask.NameToLayer("Default"), new[] { "IgnoreRaycast", "ZombieAttraction" });
		this.ObjectInHand.GetComponent<MouseOverHighlight>().UnHighlight();
		this.ObjectInHand.transform.parent = null;
		if(this.ObjectInHand.UpdatePositionOnDrop) {
			this.ObjectInHand.transform.position = position;
			this.ObjectInHand.transform.rotation = Quaternion.identity;
		}
		this.ObjectInHand.BroadcastMessage("OnDropped", SendMessageOptions.DontRequireReceiver);
		this.ObjectInHand = null;
		// The character turns only when the drop point differs from its own position, so a drop
		// exactly at its feet keeps the current facing.
		if(position != this.transform.position)
			LookAt(position);
	}
	
	/// <summary>
	/// A null target is ignored, and a held item is dropped first at the character's grid cell. The
	/// new item moves to Ignore Raycast so clicks pass through it, loses its highlight and
	/// outlines, and gets OnPickedUp with this character as argument.
	/// </summary>
	public void PickUpObject(HandHeldObject target, bool makeSound = true)
	{
		if(target == null) {
			return;
		}
		if(this.ObjectInHand != null)
			DropObject();
		if(makeSound) {
			Control.GetAudio().GetOneShotManager().PlayPickup(transform.position);
		}
		Helper.SetLayerRecursively(target.gameObject, LayerMask.NameToLayer("Ignore Raycast"));
		target.GetComponent<MouseOverHighlight>().UnHighlight();
        Helper.SetShaderOutlinesRecursively(target.gameObject, false, GameState.PlayerOutlineColor, 2026);
		this.ObjectInHand = target;
		this.ObjectInHand.BroadcastMessage("OnPickedUp", this, SendMessageOptions.DontRequireReceiver);
		
		// BothNoAttach items stay unparented; any other item goes under the right palm, or the
		// left for Left, and then takes its configured local offset and rotation.
		if(target.HandPosition != HandHeldObject.HandPositionType.BothNoAttach) {
			target.transform.parent = this.GetRightHandBone();
			if(target.HandPosition == HandHeldObject.HandPositionType.Left)
				target.transform.parent = this.GetLeftHandBone();
			target.transform.localPosition = target.LocalPosition;
			target.transform.localRotation = Quaternion.Euler(target.LocalRotation);
		}
		
		// Runs after ObjectInHand is set, since the carry setup reads the held item's hand
		// position and animation name.
		this.StartCarryAnimation();
		Control.GetStoryteller().OnEvent("pickedUp", gameObject);
	}
	
	private string GetCarryAnimationNameFromHandHeldObject(HandHeldObject handHeldObject)
	{
		// The item's override name wins when it is not empty; otherwise the clip named carry is
		// used.
		if(handHeldObject.CarryAnimationOverride != string.Empty)
			return handHeldObject.CarryAnimationOverride;
		else
			return "carry";
	}
	
	/// <summary>
	/// Blends the carry clip's weight to 0 over duration instead of stopping it, so it fades out of
	/// layer 1.
	/// </summary>
	public void StopCarryAnimation(float duration = 0.2f)
	{
		if(this.ObjectInHand == null)
			return;
		GetAnimatedObject().Blend(this.GetCarryAnimationNameFromHandHeldObject(this.ObjectInHand.GetComponent<HandHeldObject>()), 0, duration);
	}
	
	/// <summary>
	/// Removes the bones added for the previous carry clip, puts the new clip on layer 1 and limits
	/// it to the bones for the hand position: right collarbone for Right or Both, left for Left or
	/// Both, spine for BothNoAttach. Clips on lower layers keep driving the rest of the body.
	/// </summary>
	public void StartCarryAnimation(float fadeTime = 0.2f)
	{
		if(this.ObjectInHand == null || this.GetAnimatedObject() == null)
			return;
		if(this.RightCollarBoneAdded) {
			this.GetAnimatedObject()[this.LastCarryAnimationName].RemoveMixingTransform(this.RightCollarBone);
			this.RightCollarBoneAdded = false;
		}
		if(this.LeftCollarBoneAdded) {
			this.GetAnimatedObject()[this.LastCarryAnimationName].RemoveMixingTransform(this.LeftCollarBone);
			this.LeftCollarBoneAdded = false;
		}
		if(this.BothNoAttachBoneAdded) {
			this.GetAnimatedObject()[this.LastCarryAnimationName].RemoveMixingTransform(this.BothNoAttachBone);
			this.BothNoAttachBoneAdded = false;
		}
		string animationName = GetCarryAnimationNameFromHandHeldObject(this.ObjectInHand.GetComponent<HandHeldObject>());
		// A missing clip is logged and the method returns with no mixing bones set and
		// LastCarryAnimationName unchanged.
		if(this.GetAnimatedObject()[animationName] == null) {
			Debug.LogWarning("Carry Animation '" + animationName + "' doesn't exist for " + this.ObjectInHand.name);
			return ;
		}
		this.GetAnimatedObject()[animationName].layer = 1;
		if(this.ObjectInHand.GetComponent<HandHeldObject>().HandPosition == HandHeldObject.HandPositionType.Right || this.ObjectInHand.GetComponent<HandHeldObject>().HandPosition == HandHeldObject.HandPositionType.Both) {
			this.RightCollarBone = Helper.GetChildRecursively(this.GetAnimatedObject().transform, "CATRigRArmCollarbone");
			this.RightCollarBoneAdded = true;
			this.GetAnimatedObject()[animationName].AddMixingTransform(this.RightCollarBone);
		}
		if(this.ObjectInHand.GetComponent<HandHeldObject>().HandPosition == HandHeldObject.HandPositionType.Left || this.ObjectInHand.GetComponent<HandHeldObject>().HandPosition == HandHeldObject.HandPositionType.Both) {
			this.LeftCollarBone = Helper.GetChildRecursively(this.GetAnimatedObject().transform, "CATRigLArmCollarbone");
			this.LeftCollarBoneAdded = true;
			this.GetAnimatedObject()[animationName].AddMixingTransform(this.LeftCollarBone);
		}
		if(this.ObjectInHand.GetComponent<HandHeldObject>().HandPosition == HandHeldObject.HandPositionType.BothNoAttach) {
			this.BothNoAttachBone = Helper.GetChildRecursively(this.GetAnimatedObject().transform, "CATRigSpine4");
			this.BothNoAttachBoneAdded = true;
			this.GetAnimatedObject()[animationName].AddMixingTransform(this.BothNoAttachBone);
		}
		this.GetAnimatedObject().CrossFade(animationName, fadeTime);
		this.LastCarryAnimationName = animationName;
	}

	public void DestroyObjectInHand()
	{
		if(this.ObjectInHand == null) {
			return;
		}
		this.StopCarryAnimation();
		Destroy(this.ObjectInHand.gameObject);
		this.ObjectInHand = null;
		// The estimate is reset directly because the hand is now empty.
		this.EstimatedObjectInHand = ItemType.None;
	}
	
	/// <summary>
	/// Creates the item through the item manager and picks it up without sound; anything held
	/// before is dropped by PickUpObject.
	/// </summary>
	public void CreateObjectInHand(ItemType type)
	{
		GameObject newObject = Control.GetItemManager().CreateItem(type);
		this.PickUpObject(newObject.GetComponent<HandHeldObject>(), false);
	}
	
	public string GetLastAnimationPlayed()
	{
		return this.LastAnimationPlayed;
	}

	/// <summary>
	/// Ignored when animations are disabled, the name is empty, there is no animated object or the
	/// clip doesn't exist. A valid call counts as a new animation even if that clip is already
	/// playing, which cancels a pending return to idle; only a different name cross-fades.
	/// </summary>
	public void PlayAnimation(string animationName, float crossFadeTime = 0.1f)
	{
		if(!this.EnableAnimations)
			return ;
		if(animationName == string.Empty)
			return ;
		if(this.GetAnimatedObject() == null)
			return ;
		if(this.GetAnimatedObject().GetClip(animationName) == null)
			return ;
		PlayedNewAnimationSinceReturnToIdleWasCalled = true;
		if (LastAnimationPlayed == animationName) {
			return;
		}
		LastAnimationPlayed = animationName;
		this.GetAnimatedObject().CrossFade(animationName, crossFadeTime);
		// The capsule moves forward along local z for run and sit: run gives -0.24 + 0.48 = 0.24,
		// sit 0.30, and any other clip resets it to -0.24. The cast expects a CapsuleCollider on
		// this object.
		if (OffsetColliderOnAnimation) {
			CapsuleCollider capsuleCollider = collider as CapsuleCollider;
			switch (animationName) {
			case "run":
				capsuleCollider.center = new Vector3(0, 1.55f, -0.24f + 0.48f);
				break;
			case "sit":
				capsuleCollider.center = new Vector3(0, 1.55f, -0.24f + 0.54f);
				break;
			default:
				capsuleCollider.center = new Vector3(0, 1.55f, -0.24f);
				break;
			}
		}
	}
	
	/// <summary>
	/// Plays idle after waitFrames frames unless PlayAnimation succeeds in between.
	/// </summary>
	public void ReturnToIdleDelayedIfNotRunning(int waitFrames)
	{
		this.PlayedNewAnimationSinceReturnToIdleWasCalled = false;
		this.ReturnToIdleRoutine = CM.Start(this.ReturnToIdleDelayedIfNotRunningRoutine(waitFrames));
	}
	
	private IEnumerable ReturnToIdleDelayedIfNotRunningRoutine(int waitFrames)
	{
		// Yields null waitFrames times; a value of 0 or less checks at once.
		int i = 0;
		while(i < waitFrames) {
			yield return null;
			i++;
		}
		if(!this.PlayedNewAnimationSinceReturnToIdleWasCalled && !IsDestroyed) {
			if(this.gameObject == null) {
				Debug.Log("was destroyed but wants to return to idle");
			} else
				this.PlayAnimation("idle");
		}
		// The handle is cleared at the end so OnDestroy finds nothing left to stop.
		this.ReturnToIdleRoutine = null;
	}

	public Vector3 GetGridPosition()
	{
		return Helper.GetGridPosition(transform.position);
	}

	public Inventory GetInventory()
	{
		if(!this.Inventory) {
			this.Inventory = this.GetComponent<Inventory>();
		}
		return this.Inventory;
	}
	
	/// <summary>
	/// Health is clamped at zero, and OnHealthReachedZero runs for every hit that leaves it at or
	/// below zero, including hits on a character already at 0. A negative amount raises Health with
	/// no cap at MaxHealth.
	/// </summary>
	public void ReduceHealth(float amount)
	{
		this.Health -= amount;
		if(this.Health <= 0f) {
			this.Health = 0f;
			this.OnHealthReachedZero();
		}
	}
	
	/// <summary>
	/// Damage always applies; a character already stunned gets no new stun or recovery timer.
	/// Otherwise StunRecover is scheduled by name after stunTime seconds.
	/// </summary>
	public void OnThrownHit(float strength, float stunTime = 3f)
	{
		this.ReduceHealth(strength);
		if(this.IsStunned)
			return ;
		if(stunTime > 0f) {
			this.Stun();
			this.Invoke("StunRecover", stunTime);
		}
	}
	
	/// <summary>
	/// Empty hook for subclasses.
	/// </summary>
	protected virtual void OnHealthReachedZero()
	{
	}

	/// <summary>
	/// Dead characters are not stunned. The task queue stops performing, any old stun particles
	/// fade out over 3 s and are replaced by new stars above the head, the stunned clip plays, and
	/// the current story chapter is told.
	/// </summary>
	public void Stun()
	{
	    if (Health <= 0)
	        return;
	    
		this.IsStunned = true;
		this.GetComponent<TaskQueue>().SetIsPerforming(false);
		DebugUtil.Log(DebugType.BaseCharacter);
		if(this.StunParticles != null) {
			this.StunParticles.GetComponent<ParticleDestroyer>().StopEmittingAndDestroy(3f);
		}
		this.StunParticles = (GameObject) UnityEngine.Object.Instantiate(Control.GetPrefabManager().StunnedStarsParticles);
		this.StunParticles.transform.parent = transform;
		this.StunParticles.transform.localPosition = new Vector3(0f, 2.9f, -0.8140717f);
		this.StunParticles.transform.localRotation = Quaternion.Euler(90f, 180f, 180f);
		this.PlayAnimation("stunned", 0.2f);
		Control.GetStoryteller().CurrentChapter.OnStun(this);
	}

    public void StunRecover()
    {
        this.StunRecover(2f);
    }
    
	/// <summary>
	/// Skipped while fighting, when not stunned, or without stun particles. A recoverTime of 0
	/// unstuns at once; any other value invokes UnStun after that many seconds, so the
	/// parameterless overload waits 2 s.
	/// </summary>
	public void StunRecover(float recoverTime)
	{
		if(this.IsFighting != null || !this.IsStunned || this.StunParticles == null) {
			return ;
		}
		if(recoverTime == 0f) {
		    UnStun();
		} else {
            Invoke("UnStun", recoverTime);
        }
	}

	/// <summary>
	/// Reverses Stun: fades out the particles over 3 s, lets the queue perform again, plays idle
	/// and tells the story chapter.
	/// </summary>
	private void UnStun()
	{
	    if (!GetIsStunned())
	        return;
	        
        StunParticles.GetComponent<ParticleDestroyer>().StopEmittingAndDestroy(3f);
	    StunParticles = null;
	    IsStunned = false;
	    GetComponent<TaskQueue>().SetIsPerforming(true);
	    PlayAnimation("idle", 0.3f);
	    Control.GetStoryteller().CurrentChapter.OnUnStun(this);
	}

    public BaseCharacter GetFightingOpponent()
    {
        if (IsFighting == null)
            return null;
		else
            return IsFighting.GetOpponent(this);
	}
	
	public bool GetIsStunned()
	{
	 	return this.IsStunned;
	}
	
	/// <summary>
	/// Starts a fight when a fightable NPC or Player on another team touches this character, both
	/// task queues are enabled, and both are alive and not stunned. The other character is passed
	/// to Fight.Start first, with a random winner.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{
		if(!this.IsFightable) 
			return ;
		if(!GetComponent<TaskQueue>().enabled) 
			return ;
		if(collider.tag == "NPC" || collider.tag == "Player") {
			BaseCharacter character = collider.GetComponent<BaseCharacter>();
			if(!this.CanBeFoughtBy(character))
				return ;
			if(!character.GetComponent<TaskQueue>().enabled)
				return ;
			if(character.Health > 0 && this.Health > 0 && !character.IsStunned && !this.IsStunned) {
				Fight.Start(character, this, Fight.Winner.Random, 2f);
			}
		}
	}
	
	/// <summary>
	/// Acts only in build mode, when the click was not used by the GUI or another handler, on a
	/// fightable character not already fighting. The player throws if its predicted held item after
	/// its queued tasks is throwable, otherwise it walks here; the click is then marked as used.
	/// </summary>
	private void OnMouseDown()
	{
		if(GameState.Mode != GameMode.BuildMode)
			return ;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
			return ;
		if(this.IsFighting != null || !this.IsFightable)
			return ;
				
		if(Control.GetPlayer().EstimatedObjectInHand != ItemType.None && Control.GetItemManager().GetEntry(Control.GetPlayer().EstimatedObjectInHand).IsThrowable) {
			Control.GetPlayer().AddTask(new ThrowAtZombieTask(this, Control.GetPlayer()));
		} else {
			Control.GetPlayer().AddTask(new GotoZombieTask(this, Control.GetPlayer()));
		}
		GameState.MouseDownUsed();
	}
	
	public void SetPullingCart(Cart cart)
	{
		PullingCart = cart;
	}
	
	public Cart GetPullingCart()
	{
	    return PullingCart;
	}
	
	public void ClearTaskQueue()
	{
		this.Queue.AbortAllTasks();
	}

	/// <summary>
	/// The queue is fetched lazily. A task equal to the last queued one is dropped, marked aborted
	/// and stripped of its marker, unless forceEnqueue is set; otherwise it is queued and folded
	/// into the estimates, which keeps them in step with the end of the queue.
	/// </summary>
	public void AddTask(BaseTask task, bool forceEnqueue = false, bool ignoreEnabled = false)
	{
		if(this.Queue == null) {
			this.Queue = this.GetComponent<TaskQueue>();
			if(this.Queue == null)  {
				Debug.Log("Queue for '" + name + "' is null. Cannot add task " + task.GetType());
				return ;
			}
		}
		if(this.Queue.GetNumberOfTasks() > 0 && !forceEnqueue && task.IsEqual(this.Queue.GetLastTask())) {
			task.MarkAborted(false);
			task.RemoveMarker();
			return ;
		}
		this.Queue.Add(task, forceEnqueue, ignoreEnabled);
		this.UpdateEstimatedStatesForTask(task);
	}
	
	/// <summary>
	/// A task at the front changes everything after it, so the estimates are rebuilt from scratch
	/// instead of folding in one task.
	/// </summary>
	public void AddTaskToFront(BaseTask task)
	{
		this.Queue.AddToFront(task);
		UpdateEstimatedStates();
	}
	
	public void RemoveTask(int index)
	{
		if (Queue == null)
			return;
		// Indexes at or past the task count are ignored.
		if (index >= this.Queue.GetTasks().Count)
			return ;
		this.Queue.Remove(index);
	}

	/// <summary>
	/// Starts from the real state: held item type, grid position, and an amount of 1 for a plain
	/// item, the Collectable amount, or the watering can's tank, which wins if both exist. Then
	/// each queued task is folded in order.
	/// </summary>
	public void UpdateEstimatedStates()
	{
		if(this.Queue == null)
			return ;
		
		EstimatedObjectInHand = GetObjectInHandType();
			
		EstimatedPosition = Helper.GetGridPosition(transform.position);
		EstimatedItemAmount = 0;
		
		if(ObjectInHand != null) {
			EstimatedItemAmount = 1;
			if(ObjectInHand.GetComponent<Collectable>() != null) {
				EstimatedItemAmount = ObjectInHand.GetComponent<Collectable>().Amount;
			}
			if(ObjectInHand.GetComponent<WateringCan>() != null) {
				EstimatedItemAmount = ObjectInHand.GetComponent<WateringCan>().CurrentTank;
			}
		}
			
		List<BaseTask> tasks = this.Queue.GetTasks();
		foreach(BaseTask task in tasks) {
			UpdateEstimatedStatesForTask(task);
		}
	}
	
	public ItemType GetObjectInHandType()
	{
		if(ObjectInHand != null) {
			return ObjectInHand.GetComponent<HandHeldObject>().ItemType;
		}
		
		return ItemType.None;
	}
	
	/// <summary>
	/// Lets the task move the estimates, then corrects them: no item means an amount of 0, and an
	/// amount that falls from above 0 to 0 empties the hand unless the item is a watering can or
	/// generator. Example: holding 3 collectables and a task that uses all 3 leaves ItemType.None
	/// and 0.
	/// </summary>
	protected void UpdateEstimatedStatesForTask(BaseTask task)
	{
		int previousAmount = EstimatedItemAmount;
		task.UpdateEstimatedStates(ref EstimatedPosition, ref EstimatedObjectInHand, ref EstimatedItemAmount);
		if(EstimatedObjectInHand == ItemType.None) {
			EstimatedItemAmount = 0;
		} else if(previousAmount > 0 && EstimatedItemAmount == 0 && EstimatedObjectInHand != ItemType.WateringCan 
														&& EstimatedObjectInHand != ItemType.Generator) {
			EstimatedObjectInHand = ItemType.None;
		}
	}
	
	/* Face textures */
	public void AddFaceTexture(string path)
	{
		// The looked-up texture goes to the overload below, which ignores null.
		this.AddFaceTexture(Control.GetCharacterManager().GetFaceTexture(path));
	}
	
	/* Face textures */
	public void AddFaceTexture(CharacterTextureData textureData)
	{
		// Null is ignored. Any entry on the same Layer is replaced and the head material is
		// rebuilt.
		if(textureData == null) {
			return ;
		}
		this.FaceTextures.RemoveAll(delegate(CharacterTextureData item) {
			return item.Layer == textureData.Layer;
		});
		this.FaceTextures.Add(textureData);
		this.UpdateFaceTextures();
	}
	
	public void AddClothTexture(string path)
	{
		this.AddClothTexture(Control.GetCharacterManager().GetClothTexture(path));
	}
	
	public void AddClothTexture(CharacterTextureData textureData)
	{
		if(textureData == null) {
			return ;
		}
		
		this.ClothTextures.RemoveAll(delegate(CharacterTextureData item) {
			return item.Layer == textureData.Layer;
		});
		// An empty Filename only clears its layer, which removes a piece of clothing; face
		// textures have no such case.
		if(textureData.Filename != string.Empty)
			this.ClothTextures.Add(textureData);
		this.UpdateClothTextures();
	}

	public List<CharacterTextureData> GetClothTextures()
	{
		return this.ClothTextures;
	}
	
	public List<CharacterTextureData> GetFaceTextures()
	{
		return this.FaceTextures;
	}
		
	/// <summary>
	/// Sorts by descending Order, picks the shader named after the layer count, such as one ending
	/// in 3 Layer for three entries, and binds entry i to _MainTex, _MainTex2, _MainTex3, so the
	/// highest Order lands in _MainTex.
	/// </summary>
	private void UpdateClothTextures()
	{
		ClothTextures.Sort(delegate(CharacterTextureData t1, CharacterTextureData t2) {			
			return t2.Order.CompareTo(t1.Order);
		});
		
		string shaderName = "FFYL/Character " + this.ClothTextures.Count + " Layer";
		this.GetBodyMaterial().shader = Shader.Find(shaderName);
		for(int i = 0; i < this.ClothTextures.Count; i++) {
			this.GetBodyMaterial().SetTexture(GetTexturePropertyName(i), this.ClothTextures[i].Texture);
		}
	}
	
	/// <summary>
	/// Works like the cloth version on the head material; the entry bound to _MainTex is the one
	/// CloseEyes saves and clears when blinking.
	/// </summary>
	private void UpdateFaceTextures()
	{
		FaceTextures.Sort(delegate(CharacterTextureData t1, CharacterTextureData t2) {			
			return t2.Order.CompareTo(t1.Order);
		});
		
		string shaderName = "FFYL/Character " + this.FaceTextures.Count + " Layer";
		this.GetHeadMaterial().shader = Shader.Find(shaderName);
		for(int i = 0; i < FaceTextures.Count; i++) {
			this.GetHeadMaterial().SetTexture(GetTexturePropertyName(i), FaceTextures[i].Texture);
		}
	}
	
	public void AddAttachment(string path, int textureVariation = -1, bool useZombieTexture = false)
	{
		// Passes a clone of the character manager's attachment data rather than the manager's own
		// instance.
		this.AddAttachment(Control.GetCharacterManager().GetAttachment(path, textureVariation, useZombieTexture).Clone() as CharacterAttachmentData);
	}
	
	public void AddAttachment(CharacterAttachmentData data)
	{
		this.GetAttachments().SetAttachment(data);
	}
	
	public void RemoveAttachment(AttachmentPosition layer)
	{
		this.GetAttachments().RemoveAttachment(layer);
	}
	
	public Attachments GetAttachments()
	{
		// The Attachments component lives on the visuals root.
		return GetVisuals().GetComponent<Attachments>();
	}
	
	/// <summary>
	/// 0 gives _MainTex, 1 gives _MainTex2, 2 gives _MainTex3.
	/// </summary>
	private string GetTexturePropertyName(int i)
	{
		if(i == 0)
			return "_MainTex";
		return "_MainTex" + (i + 1);
	}
	
	/// <summary>
	/// Cached after the first successful lookup; a null result is looked up again on the next call.
	/// </summary>
	protected Material GetHeadMaterial()
	{
		if(this.HeadMaterial == null) {
			this.HeadMaterial = this.GetMaterialWithName("Head");
		}
		return this.HeadMaterial;
	}
	
	protected Material GetBodyMaterial()
	{
		if(this.BodyMaterial == null) {
			this.BodyMaterial = this.GetMaterialWithName("Body");
		}
		return this.BodyMaterial;
	}
	
	public bool IsQueueEmpty()
	{
		return this.Queue.IsEmpty();
	}
	
	/// <summary>
	/// By default the object two levels below the visuals root, the same one GetRenderer uses;
	/// subclasses may point elsewhere.
	/// </summary>
	protected virtual Transform GetUvCharacter()
	{
		return this.GetAnimatedObject().transform.GetChild(0);
	}
	
	/// <summary>
	/// Returns the first renderer material whose name contains the text, or null. Reading
	/// renderer.materials gives this renderer its own material instances, so shader and texture
	/// changes touch only this character.
	/// </summary>
	private Material GetMaterialWithName(string name)
	{
		Transform uvCharacter = this.GetUvCharacter();
		foreach(Material material in uvCharacter.renderer.materials) {
			if(material.name.Contains(name)) {
				return material;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Both modifiers default to a neutral 1 for subclasses to override.
	/// </summary>
	public virtual float GetMyObjectValueModifier(ItemType type)
	{
		return 1;
	}
	
	public virtual float GetOthersObjectValueModifier(ItemType type)
	{
		return 1;
	}

	/// <summary>
	/// Draws an exclamation marker for a character that is off screen, clamped to the screen edge
	/// with an arrow pointing outward. Nothing is drawn while the character is on screen or close
	/// to its edge.
	/// </summary>
	public void DrawAlarm(Color backgroundColor, Color exclamationColor, bool pulse = false)
	{
		Vector3 a = new Vector3(1, 0, 1);
		Vector3 b = new Vector3(1, 0, -1);
		float width = 40;
		float height = 40;
		float arrowWidth = 32;
		float arrowHeight = 16;

		var cameraPosition = Control.GetCameraControls().GetCameraTarget();

		var distance = cameraPosition - transform.position;
		// Splits the camera-to-character offset along the diagonals a and b, and b*x + a*z
		// rebuilds it exactly. Example: offset (4,0,2) gives x = 1, z = 3.
		var x = (distance.x - distance.z) / 2;
		var z = (distance.x + distance.z) / 2;
		// Unclamped, this is the character's own position; clamping keeps it within plus or minus
		// 8 times the aspect along b and from -16 to 9 along a, and it is then lifted 3 units.
		Vector3 finalPos = cameraPosition
			- b * Mathf.Clamp(x, -8 * Control.GetMainCamera().aspect, 8 * Control.GetMainCamera().aspect)
			- a * Mathf.Clamp(z, -16f, 9f);
		finalPos += new Vector3(0, 3f, 0);
		Vector3 pos = Control.GetMainCamera().WorldToScreenPoint(finalPos);
		// WorldToScreenPoint counts y up from the bottom, while GUI rects count down from the top.
		pos.y = Screen.height-pos.y;
		
		Vector3 screenPos = pos;
		int minX = -4;
		int maxX = Screen.width - 62;
		int minY = 0;
		int maxY = Screen.height - 58;
		screenPos.x = Mathf.Clamp(screenPos.x, minX, maxX);
		screenPos.y = Mathf.Clamp(screenPos.y, minY, maxY);
		// ease is 1 while the clamped point is within 60 pixels of the true point and falls to 0
		// at 120. Only ease below 1 draws, so the marker appears once the point is over 60 pixels
		// off screen and sits fully at the edge from 120 on.
		float ease = Mathf.Clamp01(2f - Vector3.Distance(screenPos, pos) / (60f));
		if(ease < 1) {
			Vector3 p = Vector3.Lerp(screenPos, pos, ease);
			Rect discRect = new Rect(p.x, p.y, Control.GetSpeechPopup().ExclamationSmallImage.width, Control.GetSpeechPopup().ExclamationSmallImage.height);
			Rect backgroundRect = new Rect(discRect.xMin + 13, discRect.yMin + 9, width, height);
			Rect expandedBackgroundRect = new Rect(backgroundRect);
			if(pulse) {
				// expand swings between 0 and 4 pixels; the background grows by that on each side
				// and the disc by twice that.
				float expand = (Mathf.Sin(GameState.Time * 8f) + 1) * 2;
				expandedBackgroundRect.xMin -= expand;
				expandedBackgroundRect.xMax += expand;
				expandedBackgroundRect.yMin -= expand;
				expandedBackgroundRect.yMax += expand;
				discRect.xMin -= expand * 2;
				discRect.xMax += expand * 2;
				discRect.yMin -= expand * 2;
				discRect.yMax += expand * 2;
			}
			
			GuiHelper.DrawSpeechBackground(expandedBackgroundRect, backgroundColor);
			
				GUI.color = backgroundColor;
				
				// Arrows show only on the edge the point is pinned to; the top and bottom arrows
				// skip the corners, where the left or right arrow is drawn instead.
				if(screenPos.y == minY && screenPos.x != minX && screenPos.x != maxX) {
					GUI.DrawTexture(new Rect(backgroundRect.xMin + ((backgroundRect.width - arrowWidth) / 2), backgroundRect.yMin - arrowHeight + 1, arrowWidth, arrowHeight), Dialog.GetArrowUpTexture());
				}
				if(screenPos.y == maxY && screenPos.x != minX && screenPos.x != maxX) {
					GUI.DrawTexture(new Rect(backgroundRect.xMin + ((backgroundRect.width - arrowWidth) / 2), backgroundRect.yMin + height - 1, arrowWidth, arrowHeight), Dialog.GetArrowDownTexture());
				}
				if(screenPos.x == minX) {
					GUI.DrawTexture(new Rect(backgroundRect.xMin - arrowHeight + 1, backgroundRect.yMin + ((backgroundRect.height - arrowWidth) / 2), arrowHeight, arrowWidth), Dialog.GetArrowLeftTexture());
				}
				if(screenPos.x == maxX) {
					GUI.DrawTexture(new Rect(backgroundRect.xMin + width - 1, backgroundRect.yMin + ((backgroundRect.height - arrowWidth) / 2), arrowHeight, arrowWidth), Dialog.GetArrowRightTexture());
				}
			
			GUI.color = exclamationColor;
			GUI.DrawTexture(discRect, Control.GetSpeechPopup().ExclamationSmallImage);
			// Resets the tint so later GUI drawing is not coloured.
			GUI.color = Color.white;
		}
	}
	
	public virtual void OnRecalculatedPath()
	{
	}
	
	public virtual void OnDialogStarted(DialogObject dialog)
	{
		
	}
	
	public virtual void OnNextDialogEvent()
	{
		
	}
	
	public virtual void OnAttachmentsChanged()
	{
		
	}
	
	public virtual void OnTasksChanged()
	{
		
	}

	public override string GetSerializationName()
	{
		return "Character";
	}

	public override int GetSerializationVersion()
	{
		// OnDeserialize only distinguishes versions below 1 from the rest.
		return 4;
	}
	
	/// <summary>
	/// The order must match OnDeserialize, which reads in sequence: gender attribute, name,
	/// transform, held item id, face and cloth textures, then health, strength, fightable flag and
	/// team.
	/// </summary>
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		this.WriteGender(writer);
		this.WriteName(writer);
		this.WriteTransform(writer);
		this.WriteObjectInHand(writer);
		this.WriteFaceTextures(writer);
		this.WriteClothTextures(writer);
		writer.Write("Health", this.Health);
		writer.Write("Strength", this.Strength);
		writer.Write("IsFightable", this.IsFightable);
		writer.Write("FightTeam", (int)this.FightTeam);
	}
	
	protected virtual void WriteGender(SerializerBaseWriter writer)
	{
		((SerializerXmlWriter) writer).GetWriter().WriteAttributeString("Gender", ((int)this.Gender).ToString());
	}
	
	protected virtual void WriteName(SerializerBaseWriter writer)
	{
		writer.Write("Name", name);
	}
	
	protected virtual void WriteTransform(SerializerBaseWriter writer)
	{
		// Position is snapped to the grid on save, so a character between cells loads on its cell.
		writer.Write("Position", Helper.GetGridPosition(transform.position));
		writer.Write("Rotation", transform.rotation);
	}
	
	protected virtual void WriteObjectInHand(SerializerBaseWriter writer)
	{
		// Stores the held item's SerializableAgent id, or -1 for an empty hand.
		int id = -1;
		if(this.ObjectInHand != null)
			id = this.ObjectInHand.GetComponent<SerializableAgent>().GetId();
		writer.Write("ObjectInHand", id);
	}
	
	/// <summary>
	/// Only filenames are saved; on load each is resolved again through AddFaceTexture, which sorts
	/// them again and rebuilds the material.
	/// </summary>
	private void WriteFaceTextures(SerializerBaseWriter writer)
	{
		writer.WriteStartElement("FaceTextures");
		writer.Write("Count", this.FaceTextures.Count);
		foreach(CharacterTextureData textureData in this.FaceTextures) {
			writer.Write("Filename", textureData.Filename);
		}
		writer.WriteEndElement();
	}
	
	private void WriteClothTextures(SerializerBaseWriter writer)
	{
		writer.WriteStartElement("ClothTextures");
		writer.Write("Count", this.ClothTextures.Count);
		foreach(CharacterTextureData textureData in this.ClothTextures) {
			writer.Write("Filename", textureData.Filename);
		}
		writer.WriteEndElement();
	}
	
	/// <summary>
	/// Gender is always read; every other field only for version 1 and above, so older data keeps
	/// the current values.
	/// </summary>
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		this.ReadGender(reader);
		if(version >= 1) {
			this.ReadName(reader);
			this.ReadTransform(reader);
			this.ReadObjectInHand(reader);
			this.ReadFaceTextures(reader);
			this.ReadClothTextures(reader);
			this.Health = reader.ReadFloat("Health");
			this.Strength = reader.ReadFloat("Strength");
			this.IsFightable = reader.ReadBool("IsFightable");
			this.FightTeam = (FightTeamType)reader.ReadInt("FightTeam");
		}
	}
	
	protected virtual void ReadGender(SerializerBaseReader reader)
	{
		this.Gender = (GenderType) Convert.ToInt32(reader.GetAttribute("Gender"));
	}
	
	protected virtual void ReadName(SerializerBaseReader reader)
	{
		name = reader.ReadString("Name");
	}
	
	protected virtual void ReadObjectInHand(SerializerBaseReader reader)
	{
		// Only the id is kept here; the pickup happens in OnDeserializationComplete.
		this.DeserializedObjectInHandId = reader.ReadSerializable("ObjectInHand");
	}
	
	/// <summary>
	/// After moving to Count, Read steps onto its text node so Value holds the number, and each
	/// Filename is read the same way. A missing element ends the loop quietly and keeps what was
	/// read so far.
	/// </summary>
	protected virtual void ReadFaceTextures(SerializerBaseReader reader)
	{
		if(!reader.ReadToFollowing("FaceTextures"))
			return ;
		if(!reader.ReadToFollowing("Count"))
			return ;
		((SerializerXmlReader) reader).GetReader().Read();
		int count = Convert.ToInt32(((SerializerXmlReader) reader).GetReader().Value);
		for(int i = 0; i < count; i++) {
			if(!reader.ReadToFollowing("Filename"))
				return;
			((SerializerXmlReader) reader).GetReader().Read();
			this.AddFaceTexture(((SerializerXmlReader) reader).GetReader().Value);
		}
	}
	
	protected virtual void ReadClothTextures(SerializerBaseReader reader)
	{
		if(!reader.ReadToFollowing("ClothTextures"))
			return ;
		if(!reader.ReadToFollowing("Count"))
			return ;
		((SerializerXmlReader) reader).GetReader().Read();
		int count = Convert.ToInt32(((SerializerXmlReader) reader).GetReader().Value);
		for(int i = 0; i < count; i++) {
			if(!reader.ReadToFollowing("Filename"))
				return;
			((SerializerXmlReader) reader).GetReader().Read();
			this.AddClothTexture(((SerializerXmlReader) reader).GetReader().Value);
		}
	}
	
	protected virtual void ReadTransform(SerializerBaseReader reader)
	{
		// Read without names, so the position must come before the rotation, as WriteTransform
		// writes them.
		transform.position = reader.ReadVector();
		transform.rotation = reader.ReadQuaternion();
	}
	
	public override bool IsMainSerializable()
	{
		return true;
	}
	
	protected override void OnPreDeserialize()
	{
		// Drops any held item before loading, so the character starts empty-handed with no carry
		// animation.
		this.DropObject();
	}
	
	public override void OnDeserializationComplete()
	{
		// Looks the saved id up in the serialize manager and picks the object up with sound; an id
		// with no registered object is logged and the hand stays empty.
		if(this.DeserializedObjectInHandId != -1) {
			SerializableAgent idObject = (SerializableAgent)StandardControl.GetSerializeManager().GetRegisteredObject(this.DeserializedObjectInHandId);
			if(idObject != null) {
				this.PickUpObject(idObject.GetComponent<HandHeldObject>(), true);
			} else {
				Debug.LogError("'" + name + "' was supposed to pickup object with id " + this.DeserializedObjectInHandId + " but it does not exist");
			}
		}
		// Estimates are rebuilt last so they include the held item and the current queue.
		this.UpdateEstimatedStates();
	}
}
