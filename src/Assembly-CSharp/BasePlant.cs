/*
 * Base class for plants. It keeps the Soil a plant sits in and a withered flag, and leaves growth,
 * harvest and wither reactions to subclasses.
 */
using System;
using UnityEngine;

public abstract class BasePlant : Serializable
{
	protected Soil Soil;

	protected bool isWithered;

	protected float LastNeedWaterCall;

	protected float LastNeedFertilizerCal;

	public bool IsWithered
	{
		get
		{
			return this.isWithered;
		}
		set
		{
			this.isWithered = value;
			// Runs on every assignment, even when the value does not change.
			this.OnWitheredChanged();
		}
	}

	protected BasePlant()
	{
		// Both timestamps start at -10, before time zero.
		this.LastNeedWaterCall = -10f;
		this.LastNeedFertilizerCal = -10f;
	}

	private void Awake()
	{
	}

	public Soil GetSoil()
	{
		return this.Soil;
	}

	public abstract bool IsFullyGrown();

	protected abstract void OnWitheredChanged();

	public abstract bool CanBeHarvested();
}
