/*
 * Keeps a milk level between 0 and 1. Grass and trough meals raise it, talking to the cow raises
 * it a little, milking empties it, and UpdateNeeds drains it over time. When the cow is idle,
 * DecideNextAction sends her to the nearest fully grown grass within range unless she is full;
 * otherwise she wanders. A click hands the player either a milking or a talking task, depending on
 * CanBeMilked, and OnGUI draws the level as a bar above her head.
 */
using UnityEngine;

// The cow: eating gras and fodder from the trough fills up her milk, which slowly goes down again
// (MilkLevelDecayTime = seconds from full to empty). With enough milk the player can milk her,
// otherwise a click makes the player talk to her.
public class Cow : BaseAnimal
{
	public bool ShowOverlay = true;
	public Texture2D MilkBackground;
	public Texture2D MilkOverlay;

	public float MilkNeededForMilking = 0.5f;
	public float MilkFromGras = 0.25f;
	public float MilkFromTrough = 0.5f;
	public float MilkFromTalking = 0.05f;
	public float GrasSearchRange = 8f;

	private float MilkLevel;
	private float MilkLevelDecayTime = 600f;

	/// <summary>
	/// Every gain goes through this clamp, so any excess is lost. For example, 0.9 plus a trough
	/// meal of 0.5 gives 1, not 1.4.
	/// </summary>
	public void SetMilkLevel(float level)
	{
		MilkLevel = Mathf.Clamp01(level);
	}

	public float GetMilkLevel()
	{
		return MilkLevel;
	}

	public void SetMilkLevelDecayTime(float decayTime)
	{
		MilkLevelDecayTime = decayTime;
	}

	public bool CanBeMilked()
	{
		// The check is inclusive: a level of exactly 0.5 can already be milked.
		return MilkLevel >= MilkNeededForMilking;
	}

	public void OnMilked()
	{
		MilkLevel = 0f;
	}

	public void OnTalkedTo()
	{
		// a happy cow gives a little more milk
		SetMilkLevel(MilkLevel + MilkFromTalking);
		LookAt(Control.GetPlayer());
		Wait(2f);
	}

	public void OnFinishedEating()
	{
		SetMilkLevel(MilkLevel + MilkFromGras);
	}

	public override void OnFeedingSuccess()
	{
		LastFeedingTime = GameState.Time;
		SetMilkLevel(MilkLevel + MilkFromTrough);
	}

	public override void OnFeedingFailure()
	{
		Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, gameObject);
	}

	protected override void UpdateNeeds()
	{
		// This guard also avoids a division by zero: a decay time of zero or less turns decay off.
		if (MilkLevelDecayTime > 0f && MilkLevel > 0f)
		{
			// Each second removes 1/MilkLevelDecayTime. With 600, a full cow is empty after 600
			// seconds, and a level of 0.5 is empty after 300.
			SetMilkLevel(MilkLevel - GameState.deltaTime / MilkLevelDecayTime);
		}
	}

	// an idle cow that is not full grazes on nearby gras, otherwise she strolls
	protected override void DecideNextAction()
	{
		// A full cow (level 1) skips grazing and only wanders.
		if (MilkLevel < 1f)
		{
			GrasPlant gras = FindNearestGras();
			if (gras != null)
			{
				AddTask(new EatGrasTask(gras, this), true);
				return;
			}
		}
		Wander();
	}

	private GrasPlant FindNearestGras()
	{
		GrasPlant nearest = null;
		// Starting from GrasSearchRange means only plants within that range count. Because the
		// test is <=, a later plant at the same distance replaces an earlier one.
		float nearestDistance = GrasSearchRange;
		foreach (GrasPlant gras in (GrasPlant[])FindObjectsOfType(typeof(GrasPlant)))
		{
			if (!gras.IsFullyGrown())
			{
				continue;
			}
			float distance = Vector3.Distance(gras.transform.position, transform.position);
			if (distance <= nearestDistance)
			{
				nearestDistance = distance;
				nearest = gras;
			}
		}
		return nearest;
	}

	private void OnMouseDown()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		// The click is ignored if another handler has already used it or if the pointer is over
		// the GUI.
		if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
		{
			return;
		}

		if (CanBeMilked())
		{
			Control.GetPlayer().AddTask(new MilkTask(this, Control.GetPlayer(), true), false);
		}
		else
		{
			Control.GetPlayer().AddTask(new TalkToCowTask(this, Control.GetPlayer(), true), false);
		}
		// This sets the used flag checked above, so the same click is not handled twice.
		GameState.MouseDownUsed();
	}

	private void OnGUI()
	{
		if (!ShowOverlay || GameState.Mode != GameMode.Normal || Control.GetMainCamera() == null)
		{
			return;
		}

		// Viewport coordinates run from 0 to 1, taken at a point 3 units above the cow.
		Vector3 position = Control.GetMainCamera().WorldToViewportPoint(transform.position + Vector3.up * 3f);
		// A negative z means the point is behind the camera.
		if (position.z < 0)
		{
			return;
		}
		// This converts to pixels and centres the 64x32 bar. GUI y runs downward, hence 1 - y. For
		// example, viewport x 0.5 on a 1920-pixel screen gives 960 - 32 = 928.
		position.x = position.x * Screen.width - 32f;
		position.y = (1f - position.y) * Screen.height - 16f;

		// Without assigned textures, both parts of the bar use the plain solid texture.
		Texture2D background = MilkBackground != null ? MilkBackground : Helper.GetSolidTexture();
		Texture2D overlay = MilkOverlay != null ? MilkOverlay : Helper.GetSolidTexture();
		Helper.DrawProgressBar(new Rect(position.x, position.y, 64f, 32f), background, overlay, MilkLevel, 9);
	}

	public override string GetSerializationName()
	{
		return "Cow";
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.Write("MilkLevel", MilkLevel);
		writer.Write("MilkLevelDecayTime", MilkLevelDecayTime);
		writer.Write("ShowOverlay", ShowOverlay);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize(reader, id, version);
		// Saves older than version 5 keep the field defaults.
		if (version >= 5)
		{
			MilkLevel = reader.ReadFloat("MilkLevel");
			MilkLevelDecayTime = reader.ReadFloat("MilkLevelDecayTime");
			ShowOverlay = reader.ReadBool("ShowOverlay");
		}
	}
}
