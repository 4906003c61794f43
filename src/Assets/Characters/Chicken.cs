/*
 * Lays eggs on a countdown that UpdateNeeds lowers by GameState.deltaTime, but only while
 * MoveAround is set. At zero it drops an egg through LootDropper on the chicken's grid cell, plays
 * its sound and restarts the countdown. A successful feeding can only shorten the countdown. The
 * golden flag and the countdown are saved, so the countdown survives a reload.
 */
using UnityEngine;

// A chicken: strolls around, eats at a trough when hungry and lays an egg every now and then
// (sooner after a meal). The golden chicken from the chicken statue lays twice as often.
public class Chicken : BaseAnimal
{
	public float EggInterval = 90f;
	public Color GoldenColor = new Color(1f, 0.84f, 0.2f);

	private bool IsGolden;
	/// <summary>
	/// -1 means no countdown has started yet; the first UpdateNeeds replaces it with the full
	/// interval (90 seconds, or 45 when golden).
	/// </summary>
	private float TimeUntilNextEgg = -1f;

	public void MakeGolden()
	{
		IsGolden = true;
		Helper.SetMaterialColorRecursively(transform, GoldenColor);
	}

	public bool GetIsGolden()
	{
		return IsGolden;
	}

	private float GetEggInterval()
	{
		return IsGolden ? EggInterval * 0.5f : EggInterval;
	}

	protected override void UpdateNeeds()
	{
		if (!MoveAround)
		{
			return;
		}

		if (TimeUntilNextEgg < 0f)
		{
			TimeUntilNextEgg = GetEggInterval();
		}

		TimeUntilNextEgg -= GameState.deltaTime;
		// Any time that has run past zero is dropped, because the countdown restarts at the full
		// interval.
		if (TimeUntilNextEgg <= 0f)
		{
			LayEgg();
			TimeUntilNextEgg = GetEggInterval();
		}
	}

	private void LayEgg()
	{
		LootDropper.Drop(ItemType.Egg, Helper.GetGridPosition(transform.position));
		Control.GetAudio().GetOneShotManager().PlayChicken(transform.position);
	}

	public override void OnFeedingSuccess()
	{
		LastFeedingTime = GameState.Time;
		// Mathf.Min keeps a meal from ever delaying the egg. With an interval of 90 and 60 seconds
		// left, the countdown becomes 22.5; with 10 seconds left it stays 10.
		TimeUntilNextEgg = Mathf.Min(TimeUntilNextEgg, GetEggInterval() * 0.25f);
	}

	public override void OnFeedingFailure()
	{
		Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, gameObject);
	}

	public override string GetSerializationName()
	{
		return "Chicken";
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.Write("IsGolden", IsGolden);
		writer.Write("TimeUntilNextEgg", TimeUntilNextEgg);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize(reader, id, version);
		// Older saves keep the defaults: the chicken is not golden and the countdown is -1, so it
		// restarts at the full interval.
		if (version >= 5)
		{
			if (reader.ReadBool("IsGolden"))
			{
				// Going through MakeGolden also re-tints the materials, not just the flag.
				MakeGolden();
			}
			TimeUntilNextEgg = reader.ReadFloat("TimeUntilNextEgg");
		}
	}
}
