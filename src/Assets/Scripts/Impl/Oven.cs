/*
 * Runs a cooking station as a state machine. StartCooking picks a dish and enters NeedIngredient1.
 * SetState performs each state's entry actions and may chain forward, and GotoNextCookingStep adds
 * one to the enum, so the enum order is the step order. Update drives the timer from Cooking to
 * Done to Burned. Clicks queue player tasks chosen by state, and OnDishPickedUp resets everything.
 * The dish, state and times are saved, then replayed through SetState on load.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(EggTimer))]
[RequireComponent(typeof(CookingMenu))]
public class Oven : Serializable {

	/// <summary>
	/// Anchor for the pot model; its renderer is hidden while the oven is idle.
	/// </summary>
	public Transform PotPosition;

	/// <summary>
	/// Values are saved as ints and advanced by adding one, so reordering changes both the step
	/// order and how existing saves load.
	/// </summary>
	public enum CookingState
	{		
		NotCooking=0,
		NeedIngredient1,
		NeedIngredient2,
		NeedIngredient3,
		NeedIngredient4,
		LastIngredientAdded,
		Cooking,
		Done,
		Burned,
	}
	private CookingState State;

	// start cooking:
	private Dish Dish;

	/// <summary>
	/// One request popup per ingredient slot, indexed like Dish.Data.States; all are hidden once
	/// cooking starts.
	/// </summary>
	private SpeechPopup.Object[] SpeechPopupObjects;



	/// <summary>
	/// Seconds heated so far; the ratio to MaxCookingTime drives the egg timer and burning.
	/// </summary>
	private float CurrentCookingTime;
	private float MaxCookingTime;

	private MouseOverHighlight MouseOverHighlight;

	void Start() {
		SetState(CookingState.NotCooking);

		SpeechPopupObjects = new SpeechPopup.Object[4];

		MouseOverHighlight = GetComponent<MouseOverHighlight>();
	}

	void Update() {

		if(State == CookingState.Cooking || State == CookingState.Done)
		{
			if (State == CookingState.Cooking)
			{
				CurrentCookingTime += GameState.deltaTime;


				// Cooking + 1 is Done, so reaching the dish's time finishes it and the timer
				// pulses.
				if(CurrentCookingTime >= MaxCookingTime)
				{
					GetComponent<EggTimer>().StartPulsing();
					GotoNextCookingStep();
				}
			}
			else // if it's done, the meal keeps heating at half speed
			{
				CurrentCookingTime += GameState.deltaTime/2f;
			}

			// burn the meal
			float progress = CurrentCookingTime/MaxCookingTime;
			GetComponent<EggTimer>().SetProgress(progress);

			// Example: with MaxCookingTime 60, Done comes at 60s; heating then continues at half
			// speed, so reaching 120 (burned) takes another 120 seconds.
			if(progress >= 2) // 200%
			{
				SetState(CookingState.Burned);
			}
		}

		// Abort cooking
		if(MouseOverHighlight.IsHighlighted()
		   && Input.GetMouseButtonDown(1) // right Button
			)
		{
			// Right-click abort only works while ingredients are still being added; it does
			// nothing during Cooking, Done or Burned.
			if(State == CookingState.NeedIngredient1 
			   || State == CookingState.NeedIngredient2
			   || State == CookingState.NeedIngredient3
			   || State == CookingState.NeedIngredient4
			   )
			{
				Control.GetPlayer().AddTask(new AbortCookTask(this, Control.GetPlayer()));
			}
		}
	}


	/// <summary>
	/// Undoes one ingredient step by handing the last added ingredient back and returning to the
	/// previous Need state; at NeedIngredient1 nothing was added, so the whole dish is cancelled.
	/// </summary>
	public void GotoPreviousCookingStep()
	{
		if(State == CookingState.NeedIngredient1)
		{
			OnDishPickedUp();
		}
		// take the ingredient out of the pot, keep the pot and ask for the next ingredient
		else if(State == CookingState.NeedIngredient2)
		{
			// The state is set before the ingredient is handed back; otherwise NeedIngredient1
			// would find the matching item in hand, consume it and advance again.
			SetState(CookingState.NeedIngredient1);
			Control.GetPlayer().CreateObjectInHand(Dish.Data.States[0].Ingredient);
			
			
		}
		else if(State == CookingState.NeedIngredient3)
		{
			Control.GetPlayer().CreateObjectInHand(Dish.Data.States[1].Ingredient);
			SetState(CookingState.NeedIngredient2);
			
		}
		else if(State == CookingState.NeedIngredient4)
		{
			Control.GetPlayer().CreateObjectInHand(Dish.Data.States[2].Ingredient);
			SetState(CookingState.NeedIngredient3);
			
			
		}
	}

	// called when the player adds the last ingredient to the pot
	void OnAllIngredientsAdded()
	{
		// Reached through SetState at LastIngredientAdded, or earlier when a Need state has no
		// recipe entry.
		GetComponent<EggTimer>().enabled = true;
		GetComponent<EggTimer>().SetProgress(0);

		MaxCookingTime = Dish.CookingTime;

		CurrentCookingTime = 0;

		// This runs inside an outer SetState, which returns right after, so State ends as Cooking.
		SetState(CookingState.Cooking);
	}


	void OnMouseDown()
	{
		if(GameState.Mode != GameMode.Ingame) 
		{
			return;
		}
		if(!enabled)
		{
			return;
		}
		
		// Clicks count only in game mode, while enabled, and when no other handler or GUI element
		// took this press.
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) // if the mouse down event was already used or a click on a gui elem happened, return  
		{
			return;
		}

		// Each state queues a player task instead of acting directly; clicks during Cooking and
		// LastIngredientAdded queue nothing.
		switch(State)
		{
			case CookingState.NotCooking:
				Control.GetPlayer().AddTask(new CookMenuTask(this, Control.GetPlayer()));
				break;
			case CookingState.NeedIngredient1:
			case CookingState.NeedIngredient2:
			case CookingState.NeedIngredient3:
			case CookingState.NeedIngredient4:
				Control.GetPlayer().AddTask(new CookItemTask(this, Control.GetPlayer()));
				break;
			case CookingState.Done:
			case CookingState.Burned:
				Control.GetPlayer().AddTask(new PickUpFinishedDishTask(this, Control.GetPlayer()));
				break;
		}
		
		// The press is marked as used even when nothing was queued, so later handlers skip it.
		GameState.MouseDownUsed();
	}

	public void OpenMenu() {
		GetComponent<CookingMenu>().Open(this);
	}

	/// <summary>
	/// NeedIngredientN maps to recipe entry N-1; every other state gives Empty.
	/// </summary>
	public ItemType GetNextIngredient() {

		switch(State) 
		{
			case CookingState.NeedIngredient1: return Dish.Data.States[0].Ingredient;
			case CookingState.NeedIngredient2: return Dish.Data.States[1].Ingredient;
			case CookingState.NeedIngredient3: return Dish.Data.States[2].Ingredient;
			case CookingState.NeedIngredient4: return Dish.Data.States[3].Ingredient;
			default: return ItemType.Empty;
		}
	}

	/// <summary>
	/// Entering NeedIngredient1 may at once consume a matching ingredient the player already holds.
	/// </summary>
	public void StartCooking(Dish dish) {

		this.Dish = dish;

		SetState(CookingState.NeedIngredient1);
	}

	public CookingState GetState() {
		return State;
	}

	public Dish GetDish() {
		return Dish;
	}

	/// <summary>
	/// Pot model parented under the oven; it is replaced at each step so its look follows the
	/// recipe.
	/// </summary>
	GameObject CurrentPot;

	void SetPot(ItemType itemType)
	{
		if(CurrentPot != null)
		{
			Destroy(CurrentPot);
		}
		CurrentPot = Control.GetItemManager().CreateItem(itemType);
		CurrentPot.transform.parent = transform;
		CurrentPot.transform.position = PotPosition.position;
		CurrentPot.transform.rotation = PotPosition.rotation;
	}

	/// <summary>
	/// A null prefab keeps the current pot rather than clearing it.
	/// </summary>
	void SetPot(GameObject potPreab)
	{
		if(potPreab == null)
		{
			return;
		}

		if(CurrentPot != null)
		{
			Destroy(CurrentPot);
		}
		
		DebugUtil.Log(DebugType.Default);
		
		CurrentPot = (GameObject)Instantiate(potPreab, PotPosition.position, PotPosition.rotation);
		CurrentPot.transform.parent = transform;
	}

	/// <summary>
	/// Runs the entry actions of newState, then stores it. Cases that chain into another state
	/// return early, skipping the final assignment so the inner call's state stays.
	/// </summary>
	void SetState(CookingState newState)
	{
		switch(newState)
		{
			case CookingState.NotCooking:
				// Only the reference is dropped; OnDishPickedUp destroys the model before calling
				// this.
				CurrentPot = null;
				PotPosition.renderer.enabled = false;
				break;
			case CookingState.NeedIngredient1:

				// collect all ingredients from the player's hands:
				if(Control.GetPlayer().ObjectInHand != null 
				   	&& Control.GetPlayer().ObjectInHand.GetComponent<Collectable>() != null 
				   	&& Control.GetPlayer().ObjectInHand.GetComponent<HandHeldObject>().ItemType == Dish.Data.States[0].Ingredient)
				{
					// A stack loses one item, and the last item is removed from the hand.
					if(Control.GetPlayer().ObjectInHand.GetComponent<Collectable>().Amount > 1)
					{
						Control.GetPlayer().ObjectInHand.GetComponent<Collectable>().Amount--;
					}
					else
					{
						Control.GetPlayer().DestroyObjectInHand();
					}

					// Chains straight on to request the second ingredient.
					SetState(CookingState.NeedIngredient2);
					return;
				}
				else
				{
					SetPot(Dish.Data.EmptyPotPrefab);
					// The first request stays open indefinitely and is offset above the oven.
					SpeechPopupObjects[0] = Control.GetSpeechPopup().Show(SpeechPopupType.Speech, Control.GetItemManager().GetTexture(Dish.Data.States[0].Ingredient), this.gameObject, false, float.PositiveInfinity, new Vector3(-0.2f, 4, 0));
				}
				break;
			case CookingState.NeedIngredient2: 
				// Example: a two-ingredient dish reaches NeedIngredient3 after its second item,
				// finds Length 2 < 3 and starts cooking.
				if(Dish.Data.States.Length < 2) {
					OnAllIngredientsAdded();
					return;
				} else {
					// Each Need state shows the pot prefab of the ingredient just added.
					SetPot(Dish.Data.States[0].PotPrefab);
					SpeechPopupObjects[1] = Control.GetSpeechPopup().Show(SpeechPopupType.Speech, Control.GetItemManager().GetTexture(Dish.Data.States[1].Ingredient), this.gameObject, false);
				}
				break;
			case CookingState.NeedIngredient3: 
				if(Dish.Data.States.Length < 3) {
					OnAllIngredientsAdded();
					return;
				} else {
					SetPot(Dish.Data.States[1].PotPrefab);
					SpeechPopupObjects[2] = Control.GetSpeechPopup().Show(SpeechPopupType.Speech, Control.GetItemManager().GetTexture(Dish.Data.States[2].Ingredient), this.gameObject, false);
				}
				break;
			case CookingState.NeedIngredient4: 
				if(Dish.Data.States.Length < 4) {
					OnAllIngredientsAdded();
					return;
				} else {
					SetPot(Dish.Data.States[2].PotPrefab);
					SpeechPopupObjects[3] = Control.GetSpeechPopup().Show(SpeechPopupType.Speech, Control.GetItemManager().GetTexture(Dish.Data.States[3].Ingredient), this.gameObject, false);					
				}
				break;
			case CookingState.LastIngredientAdded: 
				OnAllIngredientsAdded();
				return;
			case CookingState.Cooking:
				GetComponent<EggTimer>().StartCooking();

				for(int i=0; i<SpeechPopupObjects.Length; i++)
				{
					if(SpeechPopupObjects[i] != null)
					{
						SpeechPopupObjects[i].Hide();
					}
				}
				// The cooking pot always uses the last recipe entry's prefab, whatever the
				// ingredient count.
				SetPot(Dish.Data.States[Dish.Data.States.Length-1].PotPrefab);

				CookingParticles.enableEmission = true;
				break;
			case CookingState.Done:

				// notify dish manager (not again when a savegame brings the done dish back)
				if(!GameState.IsDeserializing)
				{
					// When a specific dish is awaited for the current accepted count, only that
					// dish raises the count and notifies the story; an Empty answer lets any dish
					// notify without raising the count.
					ItemType itemType = Control.GetDishManager().ProgressDatabase.GetWaitForDish(GameState.DishesAccepted);
					if(itemType != ItemType.Empty)
					{
						if(itemType == Dish.Data.ItemType)
						{
							GameState.DishesAccepted++;
						}
					}

					if(itemType == ItemType.Empty || itemType == Dish.Data.ItemType)
					{
						Control.GetStoryteller().CurrentChapter.OnDishCooked(this.Dish.Data.ItemType);
						Control.GetStoryteller().OnUpgradeBuilt(this.Dish.Data.Name);
					}
				}
				break;
			case CookingState.Burned:	
				
				// Burning swaps the cooking particles for the burned ones.
				CookingParticles.enableEmission = false;

				BurnedParticles.enableEmission = true;
				break;
		}
		
		State = newState;
	}

	public void GotoNextCookingStep() 
	{
		// Example: NeedIngredient4 + 1 is LastIngredientAdded, which starts cooking.
		SetState(State+1);
	}

	public ParticleSystem CookingParticles;
	public ParticleSystem BurnedParticles;

	public void OnDishPickedUp()
	{
		// Resets timer, pot, dish, particles and every popup tied to this oven.
		GetComponent<EggTimer>().Stop();

		if(CurrentPot != null)
		{
			Destroy(CurrentPot);
		}
		Dish = null;


		SetState(CookingState.NotCooking);
		
		CookingParticles.enableEmission = false;
		BurnedParticles.enableEmission = false;

		Control.GetSpeechPopup().HideAllPopups(gameObject);
		
	}



	
	#region serialization
	
	public override string GetSerializationName()
	{
		return "Oven";
	}
	
	public override int GetSerializationVersion()
	{
		return 1;
	}
	
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		// An empty oven is saved with Empty as its dish type.
		writer.Write("DishType", (this.Dish == null? ItemType.Empty: Dish.Data.ItemType));
		writer.Write("CookingState", (int)State);	
		writer.Write("CurrentCookingTime", CurrentCookingTime);	
		writer.Write("MaxCookingTime", MaxCookingTime);	
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1)
		{
			ItemType dishType = reader.ReadItem("DishType");
			// The dish is restored before SetState because the Need and Cooking cases read
			// Dish.Data.
			this.Dish = Control.GetDishManager().GetDish(dishType);
			
			// Replays the entry actions, such as showing ingredient popups; in Done,
			// IsDeserializing stops the story from being notified twice.
			SetState((CookingState)reader.ReadInt("CookingState"));
			// Read after SetState, so the saved times override any reset done when entering a
			// state.
			CurrentCookingTime = reader.ReadFloat("CurrentCookingTime");
			MaxCookingTime = reader.ReadFloat("MaxCookingTime");
		}
	}
	

	public override bool IsMainSerializable()
	{
		return true;
	}
	

	public override void OnDeserializationComplete()
	{
		// Loading Burned only switches particles, so the pot and a full, pulsing egg timer are
		// rebuilt here; progress 2 matches the burn threshold in Update.
		if(State == CookingState.Burned)
		{
			SetPot(Dish.Data.States[Dish.Data.States.Length-1].PotPrefab);

			GetComponent<EggTimer>().enabled = true;
			GetComponent<EggTimer>().SetProgress(2);
			GetComponent<EggTimer>().StartPulsing();
		}
	}
	
	#endregion
}
