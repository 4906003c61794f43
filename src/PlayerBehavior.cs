using UnityEngine;
using System.Collections.Generic;

// The character the player steers. A click on the ground (TerrainGotoListener) walks there along an AStar path;
// holding the button down steers towards the mouse; a double click with a shovel in hand digs a soil patch;
// a right click puts down what is in the hand. The player owns tools: they are taken out of the tool belt
// into the hand (CreateObjectInHandTask) and put back (DestroyObjectInHandTask) instead of being dropped.
public class PlayerBehavior : BaseCharacter
{
	// as TutorialEventDoubleclickArea, which teaches digging
	private const float DoubleClickTime = 1f;
	// how long the button must be held on the ground before the player steers towards the mouse
	private const float MouseDirectionHoldTime = 0.3f;

	private List<ItemType> Tools = new List<ItemType>();

	private float InvincibleUntil = -1f;
	private bool WasFightableBeforeInvincible;

	private float LastMouseDownTime = -100f;
	private Vector3 LastMouseDownCell;
	private GotoTask LastClickGotoTask;
	private bool IsMouseHeldOnTerrain = false;

	private new void Start()
	{
		base.Start();
		InitiateAnimations();
	}

	private void Update()
	{
		UpdateInvincibility();
		UpdateMouseDirection();
	}

	/* Tools */
	public void AddTool(ItemType type)
	{
		if(!Tools.Contains(type))
			Tools.Add(type);
	}

	public void RemoveTool(ItemType type)
	{
		Tools.Remove(type);
	}

	public bool HasTool(ItemType type)
	{
		return Tools.Contains(type);
	}

	public List<ItemType> GetTools()
	{
		return Tools;
	}

	public bool HasToolInHand()
	{
		return ObjectInHand != null && HasTool(ObjectInHand.ItemType);
	}

	// the tool the player will be holding goes back to the tool belt, unless it is the can or the fertilizer that Soil uses on its plant
	public void DiscardTool()
	{
		GameObject prefab = Control.GetItemManager().GetEntry(EstimatedObjectInHand) != null ? Control.GetItemManager().GetEntry(EstimatedObjectInHand).Prefab : null;
		if(HasTool(EstimatedObjectInHand) && (prefab == null || (prefab.GetComponent<WateringCan>() == null && prefab.GetComponent<Fertilizer>() == null)))
			AddTask(new DestroyObjectInHandTask(this));
	}

	/* Fights */
	// nobody can start a fight with the player for a while
	public void MakeInvincible(float duration)
	{
		if(InvincibleUntil < 0f)
			WasFightableBeforeInvincible = IsFightable;
		IsFightable = false;
		InvincibleUntil = Mathf.Max(InvincibleUntil, GameState.Time + duration);
	}

	private void UpdateInvincibility()
	{
		if(InvincibleUntil >= 0f && GameState.Time >= InvincibleUntil) {
			InvincibleUntil = -1f;
			IsFightable = WasFightableBeforeInvincible;
		}
	}

	/* Ground clicks */
	// called by TerrainGotoListener when the left button goes down on the ground, and when it is let go after steering
	public void OnTerrainMouseDown(Vector3 position)
	{
		if(GameState.Mode != GameMode.Normal)
			return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
			return;

		Vector3 target = Helper.GetGridPosition(position);

		// the button was let go after steering towards the mouse: walk on to where it points
		if(!Input.GetMouseButtonDown(0)) {
			if(!AStar.Instance.IsPositionBlocked(target, GetCharacterWeight()))
				AddTask(new GotoTask(target, this));
			GameState.MouseDownUsed();
			return;
		}

		bool isDoubleClick = Time.realtimeSinceStartup - LastMouseDownTime < DoubleClickTime && target == LastMouseDownCell;
		LastMouseDownTime = Time.realtimeSinceStartup;
		LastMouseDownCell = target;
		GameState.MouseDownUsed();

		// a double click with a shovel in hand digs there instead of walking there
		if(isDoubleClick && IsShovel(EstimatedObjectInHand) && Control.GetTerrain() != null && !Control.GetTerrain().HasSoil(target)) {
			if(LastClickGotoTask != null && GetTaskQueue().GetLastTask() == LastClickGotoTask)
				GetTaskQueue().RemoveLast();
			LastClickGotoTask = null;
			IsMouseHeldOnTerrain = false;
			AddTask(new DigTask(target, this, true));
			return;
		}

		Vector3 from = GetTaskQueue().IsEmpty() ? transform.position : EstimatedPosition;
		if(AStar.Instance.IsPositionBlocked(target, GetCharacterWeight()) || !AStar.PathExists(from, target)) {
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoPath, gameObject);
			return;
		}

		LastClickGotoTask = new GotoTask(target, this, true);
		AddTask(LastClickGotoTask);
		IsMouseHeldOnTerrain = true;
	}

	// a right click on the ground puts down what the player will be holding: a tool goes back to the tool belt
	public void OnTerrainRightClicked(Vector3 position)
	{
		if(GameState.Mode != GameMode.Normal)
			return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
			return;
		if(EstimatedObjectInHand == ItemType.None || EstimatedObjectInHand == ItemType.Unknown)
			return;

		if(HasTool(EstimatedObjectInHand))
			AddTask(new DestroyObjectInHandTask(this));
		else
			AddTask(new DropObjectTask(position, this, true));
		GameState.MouseDownUsed();
	}

	// the button stays down after a click on the ground: the click's walk becomes steering towards the mouse
	private void UpdateMouseDirection()
	{
		if(!IsMouseHeldOnTerrain)
			return;
		if(!Input.GetMouseButton(0) || GameState.Mode != GameMode.Normal) {
			IsMouseHeldOnTerrain = false;
			return;
		}
		if(Time.realtimeSinceStartup - LastMouseDownTime < MouseDirectionHoldTime)
			return;

		IsMouseHeldOnTerrain = false;
		if(LastClickGotoTask == null || GetTaskQueue().GetLastTask() != LastClickGotoTask)
			return;
		GetTaskQueue().RemoveLast();
		LastClickGotoTask = null;
		AddTask(new GotoMouseDirectionTask(this), true);
	}

	// a task taken from the queue may have changed the hand (DestroyObjectInHand forgets the tasks still queued)
	public override void OnTasksChanged()
	{
		UpdateEstimatedStates();
	}

	private bool IsShovel(ItemType type)
	{
		if(ObjectInHand != null && ObjectInHand.ItemType == type)
			return ObjectInHand.GetComponent<Shovel>() != null;
		InventoryData entry = Control.GetItemManager().GetEntry(type);
		return entry != null && entry.Prefab != null && entry.Prefab.GetComponent<Shovel>() != null;
	}

	/* Serialization: the character (name, looks, position, hand) plus the hair and hat attachments and the tools */
	public override string GetSerializationName()
	{
		return "Player";
	}

	public override int GetSerializationVersion()
	{
		return 5;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.WriteStartElement("Attachments");
		for(int i = 0; i < (int)AttachmentPosition.Count; i++) {
			CharacterAttachmentData data = GetAttachments().GetCurrentData((AttachmentPosition)i);
			writer.Write("Filename", data != null ? data.Filename : string.Empty);
			writer.Write("TextureVariation", data != null ? data.TextureVariationIndex : -1);
		}
		writer.WriteEndElement();
		writer.Write("NumTools", Tools.Count);
		foreach(ItemType tool in Tools) {
			writer.Write("Tool", (int)tool);
		}
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize(reader, id, version);
		if(version >= 5) {
			if(reader.ReadToFollowing("Attachments")) {
				for(int i = 0; i < (int)AttachmentPosition.Count; i++) {
					string filename = reader.ReadString("Filename");
					int textureVariation = reader.ReadInt("TextureVariation");
					if(string.IsNullOrEmpty(filename))
						RemoveAttachment((AttachmentPosition)i);
					else
						AddAttachment(filename, textureVariation);
				}
			}
			Tools.Clear();
			int count = reader.ReadInt("NumTools");
			for(int i = 0; i < count; i++) {
				AddTool((ItemType)reader.ReadInt("Tool"));
			}
		}
	}
}
