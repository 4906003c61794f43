/*
 * Serializable settings for one fruit shot, covering where, how hard and at what angle it is
 * thrown and how long to wait after it.
 */
using System;

[System.Serializable]
public class CookingGameLevelStep : ICloneable
{
	public float Height = 0;		
	public CookingGame.ShootPosition Position;
	public CookingGame.FruitType Type = CookingGame.FruitType.Corn;
	public float Strength = 5.5f;
	public float Angle = 45;
	public float WaitAfterwards = 1;
		
	/// <summary>
	/// Copies all six fields into a new step, so reassigning a field on the clone leaves the
	/// original step unchanged.
	/// </summary>
	public Object Clone()
	{
		return new CookingGameLevelStep()
		{
			Type = this.Type,
			Strength = this.Strength,
			Angle = this.Angle,
			Height = this.Height,
			Position = this.Position,
			WaitAfterwards = this.WaitAfterwards,
		};
	}
}
