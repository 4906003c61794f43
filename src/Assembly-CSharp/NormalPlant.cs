/*
 * Grows a crop on a soil tile in two phases. First InitialGrowProgress takes it from seed to
 * plant, then GrowProgress regrows it to harvestable after each harvest. The visual prefab is
 * swapped whenever progress crosses a step. Update advances growth only while a soil is attached,
 * scaled by that soil's fertility and humidity. It also refreshes the visuals and shows water or
 * fertilizer speech bubbles. On save the plant writes its soil id and both progress values; on
 * load it reattaches to that soil by id once all objects exist.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(NormalPlantData))]
public class NormalPlant : BasePlant
{
	/// <summary>
	/// A value of -1 means no visual has been chosen, so the next UpdateVisuals always builds one.
	/// </summary>
	private int CurrentVisualIndex;

	private float InitialGrowProgress;

	private float GrowProgress;

	private NormalPlantData PlantData;

	private GameObject Visuals;

	private bool IsMouseOver;

	/// <summary>
	/// Holds the saved soil id between OnDeserialize and OnDeserializationComplete.
	/// </summary>
	private int DeserializedSoilId;

	private Texture2D Fertility;

	private Texture2D FertilityOverlay;

	private Texture2D Humidity;

	private Texture2D HumidityOverlay;

	public NormalPlant() : base()
	{
		this.CurrentVisualIndex = -1;
		this.DeserializedSoilId = -1;
	}

	private void Start()
	{
		this.PlantData = base.GetComponent<NormalPlantData>();
		this.Fertility = (Texture2D)Resources.Load("UI/Plants/Fertility");
		this.FertilityOverlay = (Texture2D)Resources.Load("UI/Plants/FertilityOverlay");
		this.Humidity = (Texture2D)Resources.Load("UI/Plants/Humidity");
		this.HumidityOverlay = (Texture2D)Resources.Load("UI/Plants/HumidityOverlay");
	}

	/// <summary>
	/// Clears the soil's link so a disabled plant no longer occupies it.
	/// </summary>
	private void OnDisable()
	{
		if (this.Soil != null)
		{
			this.Soil.SetPlant(null);
		}
	}

	public void SetSoil(Soil soil)
	{
		this.Soil = soil;
		this.Soil.SetPlant(this);
		// The small y offset sets the plant just above the soil surface.
		base.transform.position = this.Soil.transform.position + new Vector3(0f, 0.03f, 0f);
	}

	public float GetGrowProgress()
	{
		return this.GrowProgress;
	}

	public void SetGrowProgress(float newProgress)
	{
		this.GrowProgress = newProgress;
	}

	public float GetInitialGrowProgress()
	{
		return this.InitialGrowProgress;
	}

	public void SetInitialGrowProgress(float newProgress)
	{
		this.InitialGrowProgress = newProgress;
	}

	public void Harvest()
	{
		// Only the second phase is reset. InitialGrowProgress stays at 1, so regrowth uses
		// GrowTimeAfterHarvest and the grown-state visuals.
		this.GrowProgress = 0f;
		this.UpdateVisuals();
		this.OnHarvested();
		iTween.PunchScale(this.Visuals, new Vector3(0.7f, 0f, 0.7f), 1.5f);
	}

	private void Update()
	{
		if (this.Soil != null)
		{
			this.UpdateGrowProgress();
			this.UpdateVisuals();
			this.UpdateYelling();
		}
		if (this.IsMouseOver)
		{
			if (Control.GetPlayer().GetObjectInHandType() != ItemType.WateringCan && Control.GetPlayer().GetObjectInHandType() != ItemType.FertilizerCan)
			{
				Helper.SetShaderOutlinesRecursively(base.gameObject, true, MouseOverHighlight.GetColorFromType(MouseOverHighlightType.Yellow, false, true), Layer.Plants, true, 0.1f);
			}
			else
			{
				Helper.SetShaderOutlinesRecursively(base.gameObject, true, MouseOverHighlight.GetColorFromType(MouseOverHighlightType.Blue, false, true), Layer.Plants, true, 0.1f);
			}
		}
	}

	private void UpdateYelling()
	{
		// Each bubble has its own timestamp, so water and fertilizer reminders repeat at most once
		// every 7 seconds of game time.
		if (this.IsWithered && this.LastNeedWaterCall + 7f < GameState.Time)
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.SpeechSmall, SpeechPopupImages.WaterSmall, base.gameObject, false, 3f, new Vector3(0f, 2.2f, 0f), new Vector2(-10f, 0f));
			this.LastNeedWaterCall = GameState.Time;
		}
		if (this.Soil.GetFertility() < GameState.WitheredThreshold && this.LastNeedFertilizerCal + 7f < GameState.Time)
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.SpeechSmall, SpeechPopupImages.FertilizerSmall, base.gameObject, new Vector3(0f, 2.2f, 0f), new Vector2(-10f, 0f));
			this.LastNeedFertilizerCal = GameState.Time;
		}
	}

	/// <summary>
	/// Boosts a soil value by 1.8 and caps it at 1, so anything from about 0.56 upward gives full
	/// speed. For example, 0.3 gives 0.54.
	/// </summary>
	private float GetGrowModifierCurve(float value)
	{
		return Mathf.Clamp01(value * 1.8f);
	}

	private void UpdateGrowProgress()
	{
		if (this.InitialGrowProgress < 1f)
		{
			// The seed phase uses the boosted curve. With fertility 0.3, humidity 1, modifier 1
			// and InitialGrowTime 60, progress gains 0.54 × 1 / 60 = 0.009 per second.
			this.InitialGrowProgress = this.InitialGrowProgress + GameState.deltaTime * this.GetGrowModifierCurve(this.Soil.GetFertility()) * this.GetGrowModifierCurve(this.Soil.GetHumidity()) * GameState.GrowSpeedModifier / this.PlantData.InitialGrowTime;
			if (this.InitialGrowProgress > 1f)
			{
				this.InitialGrowProgress = 1f;
				// Resetting the index forces UpdateVisuals to rebuild from the grown-state array,
				// even if the new index equals the old number.
				this.CurrentVisualIndex = -1;
			}
		}
		else if (this.GrowProgress < 1f)
		{
			// The regrow phase uses raw fertility and humidity, so poor soil slows it
			// proportionally with no boost.
			this.GrowProgress = this.GrowProgress + GameState.deltaTime * this.Soil.GetFertility() * this.Soil.GetHumidity() * GameState.GrowSpeedModifier / this.PlantData.GrowTimeAfterHarvest;
			if (this.GrowProgress > 1f)
			{
				this.GrowProgress = 1f;
				// These run when progress passes 1 and is clamped. The branch is skipped until the
				// next harvest resets progress.
				this.OnFullyGrown();
				Control.GetStoryteller().OnEvent("plantFullyGrown", base.gameObject);
			}
		}
	}

	private void UpdateVisuals()
	{
		if (this.InitialGrowProgress >= 1f)
		{
			this.UpdateVisualsWithInput(this.GrowProgress, this.PlantData.GrownPlantStates, 0);
		}
		else
		{
			this.UpdateVisualsWithInput(this.InitialGrowProgress, this.PlantData.GrowingPlantStates, 1);
		}
	}

	private void UpdateVisualsWithInput(float growProgress, GameObject[] growStates, int addStatesStep = 0)
	{
		// Grown states use Length-1 steps, so progress 1 lands on the last state: 4 states give a
		// step of 1/3 and index 3. Growing states use Length steps, so each gets an equal share
		// below 1: 4 states give a step of 0.25, and 0.8 maps to index 3.
		float stepSize = 1f / (float)(growStates.Length - 1 + addStatesStep);
		int currentVisualIndex = Mathf.FloorToInt(growProgress / stepSize);
		if (currentVisualIndex != this.CurrentVisualIndex)
		{
			UnityEngine.Object.Destroy(this.Visuals);
			this.CurrentVisualIndex = currentVisualIndex;
			// Indexes at or beyond the array length leave the plant with no visual.
			if (this.CurrentVisualIndex < growStates.Length)
			{
				DebugUtil.Log(DebugType.Instantiate);
				this.Visuals = (GameObject)UnityEngine.Object.Instantiate(growStates[this.CurrentVisualIndex], base.transform.position, base.transform.rotation);
				this.Visuals.transform.parent = base.transform;
				this.Visuals.GetComponentInChildren<Renderer>().castShadows = false;
				if (this.IsMouseOver)
				{
					Helper.SetShaderOutlinesRecursively(this.Visuals, true, GameState.PlantOutlineColor, Layer.PlantsUI, true, 0.1f);
				}
				// A new visual arrives with its prefab colors, so the withered or normal tint is
				// applied again.
				this.OnWitheredChanged();
			}
		}
	}

	public override bool IsFullyGrown()
	{
		// True only when both phases have been clamped to exactly 1.
		return (this.GrowProgress != 1f ? false : this.InitialGrowProgress == 1f);
	}

	public override bool CanBeHarvested()
	{
		return this.PlantData.CanBeHarvested;
	}

	private void OnMouseEnter()
	{
		this.IsMouseOver = true;
	}

	private void OnMouseExit()
	{
		this.IsMouseOver = false;
	}

	private void OnMouseDown()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
		{
			return;
		}
		if (this.Soil != null)
		{
			this.Soil.OnMouseDown();
		}
	}

	private void OnGUI()
	{
		// The bars show while the plant is hovered, or for every plant while Left Alt is held.
		if (!this.IsMouseOver && !Input.GetKey(KeyCode.LeftAlt))
		{
			return;
		}
		Vector3 screenPosition = Control.GetMainCamera().WorldToViewportPoint(base.transform.position);
		screenPosition.x = screenPosition.x * (float)Screen.width;
		// Viewport y is flipped to GUI coordinates. The rect is then shifted 32 left to centre the
		// 64-wide bar and 44 up. The fertility bar sits 16 above the humidity bar.
		screenPosition.y = 1f - screenPosition.y;
		screenPosition.y = screenPosition.y * (float)Screen.height;
		screenPosition.y = screenPosition.y - 20f;
		screenPosition.x = screenPosition.x - 32f;
		screenPosition.y = screenPosition.y - 24f;
		if (GameState.DrawPlantsHumidity)
		{
			Helper.DrawProgressBar(new Rect(screenPosition.x, screenPosition.y, 64f, 32f), this.Humidity, this.HumidityOverlay, this.Soil.GetHumidity(), 9);
		}
		screenPosition.y = screenPosition.y - 16f;
		if (GameState.DrawPlantsFertility)
		{
			Helper.DrawProgressBar(new Rect(screenPosition.x, screenPosition.y, 64f, 32f), this.Fertility, this.FertilityOverlay, this.Soil.GetFertility(), 14);
		}
	}

	protected override void OnWitheredChanged()
	{
		if (this.isWithered)
		{
			Helper.SetMaterialColorRecursively(base.transform, this.PlantData.WitheredColor);
		}
		else
		{
			// A mid grey tint is the non-withered color.
			Helper.SetMaterialColorRecursively(base.transform, new Color(0.5882353f, 0.5882353f, 0.5882353f, 1f));
		}
	}

	public override string GetSerializationName()
	{
		return "NormalPlant";
	}

	public override int GetSerializationVersion()
	{
		return 1;
	}

	protected virtual void OnFullyGrown()
	{
	}

	protected virtual void OnHarvested()
	{
		Control.GetAudio().GetOneShotManager().PlayHarvest(base.transform.position);
	}

	public override bool IsMainSerializable()
	{
		return true;
	}

	/// <summary>
	/// A plant without soil logs a warning and writes no data.
	/// </summary>
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		if (this.Soil == null)
		{
			Debug.LogWarning(string.Concat(new object[] { "No Soil is set for this plant ", this.PlantData.Type, " ", this.PlantData.PlantName }));
			return;
		}
		(writer as SerializerXmlWriter).GetWriter().WriteAttributeString("PlantType", ((int)this.PlantData.Type).ToString());
		writer.Write("SoilId", this.Soil.GetId());
		writer.Write("InitialGrowProgress", this.InitialGrowProgress);
		writer.Write("GrowProgress", this.GrowProgress);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		// Version 0 data leaves every field at its default.
		if (version >= 1)
		{
			this.DeserializedSoilId = reader.ReadInt("SoilId");
			this.InitialGrowProgress = reader.ReadFloat("InitialGrowProgress");
			this.GrowProgress = reader.ReadFloat("GrowProgress");
		}
	}

	protected override void OnPreDeserialize()
	{
		base.OnPreDeserialize();
		// When a load begins, an existing plant unregisters and destroys itself, so the save's
		// plants replace it.
		StandardControl.GetSerializeManager().Unregister(base.GetId());
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override void OnDeserializationComplete()
	{
		SerializableAgent registeredObject = (SerializableAgent)StandardControl.GetSerializeManager().GetRegisteredObject(this.DeserializedSoilId);
		// If the saved id resolves to nothing, or to an object without Soil, the plant is logged
		// and destroyed.
		if (registeredObject == null || registeredObject.GetComponent<Soil>() == null)
		{
			Debug.LogError(string.Concat(new object[] { "Soil with id '", this.DeserializedSoilId, "' for plant '", base.name, "' with id '", base.GetId(), "' not found" }));
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			this.SetSoil(registeredObject.GetComponent<Soil>());
		}
	}
}
