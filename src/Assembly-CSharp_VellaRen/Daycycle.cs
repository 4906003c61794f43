/*
 * Tracks the day as a fraction from 0 to 1 that advances each update by elapsed game time over the
 * cycle length and wraps around. It can be held at a pause point, and both the position and the
 * pause point are saved and restored through the serializer.
 */
using UnityEngine;

public class Daycycle : Serializable
{
	public float MinutesPerCycle;
	public float PercentageMorning, PercentageAfternoon, PercentageEvening, PercentageNight;

	private float Progress = 0f;
	private float PauseProgress = -1f; //-1 = no pause, values between 0 and 1 will lock the time progress.

	private void Update()
	{
		// With MinutesPerCycle 10, one full cycle takes 600 seconds of GameState.deltaTime.
		SetProgress(Progress + GameState.deltaTime / (MinutesPerCycle * 60f));
	}

	public float GetProgress()
	{
		return this.Progress;
	}

	public void SetProgress(float progress)
	{
		this.Progress = Mathf.Repeat(progress, 1f);
		// Progress stops at the pause point instead of passing it, and a wrapped value below the
		// pause point is left as it is.
		if (PauseProgress >= 0f && Progress > PauseProgress)
			this.Progress = PauseProgress;
	}

	public void SetPauseProgress(float pause)
	{
		this.PauseProgress = pause;
	}

	public float GetPauseProgress()
	{
		return this.PauseProgress;
	}

	public void UnsetPauseProgress()
	{
		this.PauseProgress = -1f;
	}

	public override string GetSerializationName()
    {
        return "Daycycle";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
		//Cant store variables, where unity-inspector values are stored in prefab..
		writer.Write("DaylightPauseProgress", Control.GetDaycycle().GetPauseProgress());
		writer.Write("DaylightProgress", Control.GetDaycycle().GetProgress());
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
		// The pause point is restored first, so SetProgress checks the loaded progress against it.
		SetPauseProgress(reader.ReadFloat("DaylightPauseProgress"));
		SetProgress(reader.ReadFloat("DaylightProgress"));
    }
    
    public override bool IsMainSerializable()
    {
        return true;
    }
}
