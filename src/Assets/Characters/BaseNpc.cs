/*
 * Drives a restaurant customer from the queue through seating, ordering, eating and leaving, and
 * stocks its inventory at random from a spending budget. Clicks go through OnMouseDown. On the
 * first click it picks the wanted dish and drink and fills the inventory. It then either queues a
 * fight task or acts on the current CustomerState. A served plate arrives through OnDishServed,
 * which starts a two-stage timer that Update counts down to swap the plates for used ones and send
 * the customer home. The dish, drink and chair are saved as object references but read back as
 * ids, which OnDeserializationComplete resolves once loading has finished.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an item type with its value, so that candidate inventory items can be sorted by value and
/// divided into the budget.
/// </summary>
public class ItemValuePair
{
    public ItemType Type;
    public float Value;
}

/// <summary>
/// Customer-specific behaviour on top of BaseCharacter: order state, served plates, eating timers
/// and save/load of those.
/// </summary>
public class BaseNpc : BaseCharacter
{
    /// <summary>
    /// Sitting is set by OnSittingDown and Eating by OnDishServed. OnLeaving and the click and GUI
    /// handlers branch on the current value.
    /// </summary>
    public enum CustomerState
    {
        None, Enqueued, Sitting, Eating, Leaving
    };
    public ItemProperties[] FavoriteProperties;
    public ItemType WantsFoodType = ItemType.None;
    public ItemType WantsDrinkType = ItemType.None;
    public float MinTargetValueRatio = 1f;
    public float MaxTargetValueRatio = 1f;
    public float PatienceEnqueued = 90;
    public float PatienceSitting = 60;
    /// <summary>
    /// Game time of the last spoken order, used to throttle hover-triggered callouts to one every 3
    /// seconds.
    /// </summary>
    private float LastFoodCall;
    public CustomerState State = CustomerState.None;
    public bool ShouldDrawAlarm = false;
    /// <summary>
    /// Filled and sorted once per FillInventory call, from the most valuable item to the least.
    /// </summary>
    private List<ItemValuePair> PossibleInventoryItems = new List<ItemValuePair>();
    private GameObject DishObject = null;
    private GameObject DrinkObject = null;
    private Chair RestaurantChair = null;
    /// <summary>
    /// Seconds of eating left. A value of -1 means it has not been started, and the finishing step
    /// runs when it crosses zero.
    /// </summary>
    private float EatingTime1 = -1;
    /// <summary>
    /// Seconds of post-meal sitting left, set to 2 after the meal. A value of -1 means it has not
    /// been started, which OnDeserializationComplete checks exactly.
    /// </summary>
    private float EatingTime2 = -1;
    /// <summary>
    /// Registry ids read during load. They stay -1 until OnDeserialize runs and are resolved in
    /// OnDeserializationComplete.
    /// </summary>
    private int DeserializedDishId = -1;
    private int DeserializedDrinkId = -1;
    private int DeserializedChairId = -1;

    // Use this for initialization
    void Start()
    {
        base.Start();
        InitiateAnimations();
    }



    /// <summary>
    /// The budget is a random float between 0.7 and 3 times the larger of two values: the priciest
    /// available dish, or the wanted food plus drink. For example, a base of 10 gives a budget
    /// anywhere from 7 to 30.
    /// </summary>
    private void SetWantedObjectsAndFillInventory()
    {
        DishData dish = Control.GetDishManager().GetRandomAvailableDishFromProgress();
        WantsFoodType = dish.ItemType;
        WantsDrinkType = Control.GetDishManager().GetRandomAvailableDrinkFromProgress();

        float maximumValue = Mathf.Max(Control.GetDishManager().GetMostExpensiveAvailableDishValue(), Control.GetItemManager().GetValue(WantsFoodType)+ Control.GetItemManager().GetValue(WantsDrinkType));

        FillInventory(UnityEngine.Random.Range(maximumValue * 0.7f, maximumValue * 3));
    }

    // Update is called once per frame
    void Update()
    {
        // Skips timers and decay checks while a load is in progress, so that references that are
        // not yet resolved are not touched.
        if (GameState.IsDeserializing)
            return;
        UpdateEatingTimes();
        CheckForDishDecay();
    }

    private void CheckForDishDecay()
    {
        // Drops the reference to a decayed plate so that the customer asks for the dish again. A
        // plate being eaten is left alone, because the finishing step needs DishObject.
        if (DishObject != null && State != CustomerState.Eating && DishObject.GetComponent<Plate>().IsDecayed())
        {
            DishObject = null;
        }
    }

    private void UpdateEatingTimes()
    {
        if (State != CustomerState.Eating)
            return;

        // The first stage plays the eat animation. When it expires, it replaces the real plate and
        // glass with used ones that keep the same chair, then starts the second stage.
        if (EatingTime1 > 0)
        {
            PlayAnimation("eat", 0.1f);
            EatingTime1 -= GameState.deltaTime;
            if (EatingTime1 <= 0)
            {
                GameObject newDish = Control.GetItemManager().CreateItem(ItemType.UsedDish);
                newDish.transform.position = DishObject.transform.position;
                newDish.GetComponent<Plate>().SetChair(DishObject.GetComponent<Plate>().GetChair());
                newDish.GetComponent<Plate>().OnFinishedEating();
                Destroy(DishObject);
                if (DrinkObject != null)
                {
                    GameObject newDrink = Control.GetItemManager().CreateItem(ItemType.UsedGlass);
                    newDrink.transform.position = DrinkObject.transform.position;
                    newDrink.GetComponent<Plate>().SetChair(DrinkObject.GetComponent<Plate>().GetChair());
                    newDrink.GetComponent<Plate>().OnFinishedEating();
                    // The used glass and the used dish are linked to each other in both
                    // directions.
                    newDrink.GetComponent<Plate>().SetOtherPlate(newDish.GetComponent<Plate>());
                    newDish.GetComponent<Plate>().SetOtherPlate(newDrink.GetComponent<Plate>());
                    Destroy(DrinkObject);
                }
                // EatingTime2 is checked below in the same frame, so the 2-second sit phase starts
                // at once.
                EatingTime2 = 2;
            }
        }
        if (EatingTime2 > 0)
        {
            PlayAnimation("sit2", 0.1f);
            EatingTime2 -= GameState.deltaTime;
            if (EatingTime2 <= 0)
            {
                // The false flag is passed to SendHome after the sit phase ends.
                GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().SendHome(this, false);
            }
        }
    }

    private void AddItemToPossibleItems(ItemType type, float chance, int minimumDishesAccepted)
    {
        // Items are locked until enough dishes have been accepted. For example, Steak needs 50
        // accepted dishes.
        if(GameState.DishesAccepted< minimumDishesAccepted)
            return;

        // With a float range of 0 to 1 and a chance of 1.0 the test always passes, so items with
        // chance 1.0 are added whenever they are unlocked.
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= chance)
        {
            ItemValuePair itemValue = new ItemValuePair();
            itemValue.Type = type;
            itemValue.Value = Control.GetItemManager().GetValue(type);
            PossibleInventoryItems.Add(itemValue);
        }
    }

    private void AddPossibleInventoryItems()
    {
        // Water and Ice always pass with chance 1.0 and no unlock threshold, so the candidate list
        // is never empty.
        AddItemToPossibleItems(ItemType.Water, 1.0f, 0);
        AddItemToPossibleItems(ItemType.Ice, 1.0f, 0);
        AddItemToPossibleItems(ItemType.Apple, 0.3f, 0);
        AddItemToPossibleItems(ItemType.Cucumber, 0.2f, 0);
        AddItemToPossibleItems(ItemType.Lettuce, 0.15f, 10);
        AddItemToPossibleItems(ItemType.Strawberry, 0.1f, 20);
        AddItemToPossibleItems(ItemType.Egg, 0.03f, 30);
        AddItemToPossibleItems(ItemType.Carrot, 0.08f, 40);
        AddItemToPossibleItems(ItemType.Steak, 0.02f, 50);
        AddItemToPossibleItems(ItemType.Paprika, 0.06f, 60);
        AddItemToPossibleItems(ItemType.Onion, 0.04f, 70);
        // Sorted by descending value, so the cheapest item comes last and takes whatever budget is
        // left.
        PossibleInventoryItems.Sort((t1, t2) => t2.Value.CompareTo(t1.Value));
    }

    private ItemType GetRecipeFromDish(ItemType dishType)
    {
        if (dishType < ItemType.Salad || dishType > ItemType.CucumberCurry)
            return ItemType.None;
        return dishType + 2999;
    }

    private void FillInventory(float maximumValue)
    {
        // Raises the budget to at least twice the value of a Salad, with no upper bound.
        maximumValue = Mathf.Clamp(maximumValue, Control.GetItemManager().GetValue(ItemType.Salad) * 2, float.PositiveInfinity);

        AddPossibleInventoryItems();

        for (int i = 0; i < PossibleInventoryItems.Count; i++)
        {
            ItemValuePair itemValuePair = PossibleInventoryItems[i];
            // Each item may take up to the number of whole copies the remaining budget can buy.
            // The integer Random.Range excludes its upper bound, so maxCount+1 allows from 0 up to
            // maxCount.
            int maxCount = Mathf.FloorToInt(maximumValue / itemValuePair.Value);
            int count = maxCount;
            // Only the last, cheapest item gets the full maxCount. For example, with a budget of
            // 10 and values 4 and 1, the first item may draw 1 (leaving 6), and the last then gets
            // 6 copies.
            if (i < PossibleInventoryItems.Count - 1)
                count = UnityEngine.Random.Range(0, maxCount + 1);

            if (count > 0)
            {
                float spentValue = count * itemValuePair.Value;
                Inventory.PutItem(itemValuePair.Type, count);
                maximumValue -= spentValue;
            }
        }
        // Independently of the budget, there is a 20% chance of carrying used dishes. That is 1
        // dish, or with a further 30% chance Random.Range(1,3), which gives 1 or 2.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.2f)
        {
            int dishcount = 1;
            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
                dishcount = UnityEngine.Random.Range(1, 3);
            Inventory.PutItem(ItemType.UsedDish, dishcount);
        }
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.2f)
        {
            int glascount = 1;
            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
                glascount = UnityEngine.Random.Range(1, 3);
            Inventory.PutItem(ItemType.UsedGlass, glascount);
        }
    }

    /// <summary>
    /// Rounds each coordinate to a whole number, so that, for example, (2.6, 0.4, 3.2) becomes (3,
    /// 0, 3).
    /// </summary>
    public Vector3 GetPosition()
    {
        return new Vector3(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y), Mathf.Round(transform.position.z));
    }

    private void OnMouseEnter()
    {
        // Hovering over a seated customer repeats the order, at most once every 3 seconds of game
        // time.
        if (State == CustomerState.Sitting && GameState.Time > (LastFoodCall + 3))
            CallOutFoodOrder();
    }

    /// <summary>
    /// Only apple juice, grape juice and milk have their own popup image. Any other drink maps to
    /// None.
    /// </summary>
    private SpeechPopupImages GetSpeechPopupImageForDrink()
    {
        switch (WantsDrinkType)
        {
            case ItemType.AppleJuice:
                return SpeechPopupImages.AppleJuice;
            case ItemType.GrapeJuice:
                return SpeechPopupImages.GrapeJuice;
            case ItemType.Milk:
                return SpeechPopupImages.Milk;
            default:
                return SpeechPopupImages.None;
        }
    }

    public Chair GetRestaurantChair()
    {
        return RestaurantChair;
    }

    public GameObject GetDishObject()
    {
        return DishObject;
    }

    public GameObject GetDrinkObject()
    {
        return DrinkObject;
    }

    /// <summary>
    /// While a wanted drink is missing and no dish has been served, the popup shows the drink image
    /// together with the food. Once the dish is in, only the drink is shown. Otherwise only the
    /// food is shown.
    /// </summary>
    public void CallOutFoodOrder()
    {
        if (WantsDrinkType != ItemType.None && DrinkObject == null)
        {
            if (DishObject == null)
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, GetSpeechPopupImageForDrink(), WantsFoodType, gameObject);
            else
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, WantsDrinkType, gameObject);
        }
        else
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, WantsFoodType, gameObject);
        LastFoodCall = GameState.Time;
    }

    private void OnMouseDown()
    {
        // The click is ignored outside normal mode, or when an earlier handler or the GUI already
        // consumed it.
        if (GameState.Mode != GameMode.Normal)
            return;
        if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
            return;
        // The first click on a customer with no order picks the order and fills the inventory.
        // DishesAccepted only advances while the progress database still has a wait-for-dish entry
        // for the next count.
        if (WantsFoodType == ItemType.None)
        {
            SetWantedObjectsAndFillInventory();
            if (Control.GetDishManager().ProgressDatabase.GetWaitForDish(GameState.DishesAccepted+1) != ItemType.None)
                GameState.DishesAccepted++;
        }

        // A fight takes priority when the player can fight this character and no fight is running.
        // A throwable item in hand leads to a throw task, otherwise the player walks over.
        if (CanBeFoughtBy(Control.GetPlayer())&&IsFighting==null)
        {
            if (Control.GetPlayer().EstimatedObjectInHand != ItemType.None && Control.GetItemManager().GetEntry(Control.GetPlayer().EstimatedObjectInHand).IsThrowable)
            {
                Control.GetPlayer().AddTask(new ThrowAtZombieTask(this, Control.GetPlayer(),  3), false);
            }
            else
            {
                Control.GetPlayer().AddTask(new GotoZombieTask(this, Control.GetPlayer(),  true), false);
            }
            GameState.MouseDownUsed();
        }
        else
        switch (State)
        {
            case CustomerState.Enqueued:
                OnMouseDownWhileEnqueued();
                GameState.MouseDownUsed();
                break;
            case CustomerState.Sitting:
                OnMouseDownWhileSitting();
                GameState.MouseDownUsed();
                break;
            default:
                // In any other state the player talks to the customer only if the storyteller has
                // a dialog for it. Otherwise the click is left unconsumed.
                if (Control.GetStoryteller().RequestDialog(this) == null)
                    return;
	            Control.GetPlayer().AddTask(new TalkToTask(this, Control.GetPlayer()), false);
	            GameState.MouseDownUsed();
	            break;
        }
    }

    private void OnMouseDownWhileEnqueued()
    {
        // A seat task is issued only when a chair is free and can be reached. Otherwise a no-path
        // icon or a crossed-out sit icon explains why.
        if (GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().HasAvailableChairs())
        {
            if(GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().DoesPathToAvailableChairExist(this))
                Control.GetPlayer().AddTask(new TalkToCustomerTask(this, Control.GetPlayer()), false);
            else
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoPath, gameObject);
        }
        else
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, (Texture2D)Resources.Load("TaskIcons/Sit"), gameObject);
    }

    private void OnMouseDownWhileSitting()
    {
        // The player serves only when the estimated item in hand matches the wanted food or drink.
        // Anything else repeats the order.
        if (Control.GetPlayer().EstimatedObjectInHand != ItemType.None 
            && (WantsFoodType == Control.GetPlayer().EstimatedObjectInHand || WantsDrinkType == Control.GetPlayer().EstimatedObjectInHand))
            Control.GetPlayer().AddTask(new ServeCustomerTask(this, Control.GetPlayer()), false);
        else
            CallOutFoodOrder();
    }

    public void OnSittingDown(Chair chair)
    {
        State = CustomerState.Sitting;
        RestaurantChair = chair;
    }

    public void OnLeaving()
    {
        // The chair goes back to the queue's free pool only when leaving from Sitting. The
        // reference is cleared in every case.
        if(State==CustomerState.Sitting)
            GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().AddAvailableChair(RestaurantChair);
        RestaurantChair = null;
    }

    public void OnDishServed(HandHeldObject foodObject)
    {
        // Both plates must be present, or no drink wanted, before eating starts. Eating takes 25
        // seconds, or 35 with a drink, and both plates are then marked as being eaten.
        Control.GetSpeechPopup().HideAllPopups(gameObject);
        if (foodObject.ItemType == WantsFoodType)
        {
            DishObject = foodObject.gameObject;
            DishObject.GetComponent<Plate>().SetChair(RestaurantChair);
        }
        if (foodObject.ItemType == WantsDrinkType)
        {
            DrinkObject = foodObject.gameObject;
            DrinkObject.GetComponent<Plate>().SetChair(RestaurantChair);
        }
        if (DishObject != null)
        {
            if (DrinkObject != null || WantsDrinkType == ItemType.None)
            {
                EatingTime1 = 25;
                if (DrinkObject != null)
                    EatingTime1 += 10;
                State = CustomerState.Eating;
                if (DishObject != null)
                    DishObject.GetComponent<Plate>().OnStartedEating();
                if (DrinkObject != null)
                    DrinkObject.GetComponent<Plate>().OnStartedEating();
            }
        }
    }

    public void OnFoodDecayed(GameObject foodObject)
    {
        // Only the dish is cleared. A decayed drink object is not handled here.
        if (foodObject == DishObject)
            DishObject = null;
    }

    public override void OnDialogStarted(DialogObject dialog)
    {
    }

    public override void OnNextDialogEvent()
    {
    }

    void OnGUI()
    {
        // The alarm is drawn while queued, or when ShouldDrawAlarm is set from outside.
        if (State == CustomerState.Enqueued || ShouldDrawAlarm)
            DrawAlarm(Color.white, new Color32(200, 0, 0, 255), false);
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        // The write order must match the read order in OnDeserialize. Each optional component's
        // data comes straight after its flag.
        base.OnSerialize(writer);
        writer.Write("WantsFoodType", (int)WantsFoodType);
        writer.Write("WantsDrinkType", (int)WantsDrinkType);
        writer.Write("LastFoodCall", LastFoodCall);
        writer.Write("State", (int)State);
        // Object references are written here but read back as int ids.
        writer.Write("DishObject", DishObject);
        writer.Write("DrinkObject", DrinkObject);
        writer.Write("RestaurantChair", RestaurantChair);
        writer.Write("EatingTime1", EatingTime1);
        writer.Write("EatingTime2", EatingTime2);
        writer.Write("IsMinion", GetComponent<Minion>() != null);
        if (GetComponent<Minion>() != null)
        {
            GetComponent<Minion>().OnSerialize(writer);
        }
        writer.Write("IsProfessor", GetComponent<Professor>() != null);
        if (GetComponent<Professor>() != null)
        {
            GetComponent<Professor>().OnSerialize(writer);
        }

    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        base.OnDeserialize(reader, id, version);
        // Version 1 saves contain the order and timer fields and the Minion block. The Professor
        // flag exists only from version 2 on.
        if (version >= 1)
        {
            WantsFoodType = (ItemType)reader.ReadInt("WantsFoodType");
            WantsDrinkType = (ItemType)reader.ReadInt("WantsDrinkType");
            LastFoodCall = reader.ReadFloat("LastFoodCall");
            State = (CustomerState)reader.ReadInt("State");
            DeserializedDishId = reader.ReadInt("DishObject");
            DeserializedDrinkId = reader.ReadInt("DrinkObject");
            DeserializedChairId = reader.ReadInt("RestaurantChair");
            EatingTime1 = reader.ReadFloat("EatingTime1");
            EatingTime2 = reader.ReadFloat("EatingTime2");
            if (reader.ReadBool("IsMinion"))
            {
                // The component is added before its data is read, so that it reads its block from
                // the same position in the stream.
                Minion minion = gameObject.AddComponent<Minion>();
                minion.OnDeserialize(reader, id, version);
            }
        }
        if (version >= 2)
        {
            if (reader.ReadBool("IsProfessor"))
            {
                Professor professor = gameObject.AddComponent<Professor>();
                professor.OnDeserialize(reader, id, version);
            }
        }
    }

    public override void OnDeserializationComplete()
    {
        base.OnDeserializationComplete();
        // Ids are resolved only after every object is registered. An id that cannot be found
        // leaves the matching reference null.
        SerializableBase dishBase = StandardControl.GetSerializeManager().GetRegisteredObject(DeserializedDishId);
        SerializableBase drinkBase = StandardControl.GetSerializeManager().GetRegisteredObject(DeserializedDrinkId);
        SerializableBase chairBase = StandardControl.GetSerializeManager().GetRegisteredObject(DeserializedChairId);
        if (dishBase != null)
        {
            DishObject=dishBase.gameObject;
        }
        if (drinkBase != null)
        {
            DrinkObject = drinkBase.gameObject;
        }
        if (chairBase != null && chairBase.GetComponent<Chair>() != null)
        {
            RestaurantChair = chairBase.GetComponent<Chair>();
            // A restored chair also queues a SitTask, so the customer returns to the seat.
            AddTask(new SitTask(RestaurantChair, this, false), false);
        }
        // When the customer is Eating but neither timer has started, the meal is set to finish
        // after 0.1 seconds.
        if (State == CustomerState.Eating && EatingTime1 < 0 && EatingTime2 == -1)
        {
            EatingTime1 = 0.1f;
        }
    }

    void OnDrawGizmos()
    {
        // In the editor, draws a translucent orange column above the reserved chair.
        if (RestaurantChair != null)
        {
            Gizmos.color = new Color(1, 0.7f, 0, 0.5f);
            Gizmos.DrawCube(RestaurantChair.transform.position+Vector3.up*2, new Vector3(1, 4, 1));
        }
    }
}
