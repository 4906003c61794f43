using System;
using System.Collections.Generic;
using UnityEngine;

public class Minion : MonoBehaviour
{
    //--------------------------------------------------
    // data
    //--------------------------------------------------
    public enum ActionType
    {
        None,

        Water
    }

    //--------------------------------------------------
    // members
    //--------------------------------------------------
    private BaseCharacter Character;
    /// <summary>
    /// The dish this minion ordered. It stays set until OnDishServed clears it and is saved with
    /// the game.
    /// </summary>
    public ItemType WantsFoodType;
    private Tent HomeTent = null;
    private Texture2D Background;
    private bool DrawMenu = false;
    private WorkType Work = WorkType.Farm;
    /// <summary>
    /// Negative infinity makes the first eligible Update plan at once.
    /// </summary>
    private float LastUpdate = float.NegativeInfinity;
    /// <summary>
    /// Shared by the 12.0 door and order call-outs and the 3.0 hover guard.
    /// </summary>
    private float LastTimeYelledOut = float.NegativeInfinity;
    private RestaurantQueue RestaurantQueue;
    public ActionType CurrentAction = ActionType.None;
    public GameObject CurrentTarget = null;
    /// <summary>
    /// Filled once in Start, so ovens tagged later are not in this list; some searches below look
    /// up the tag on each call.
    /// </summary>
    private List<Oven> Ovens = new List<Oven>();

    //--------------------------------------------------
    // methods
    //--------------------------------------------------
    private void Start()
    {
        Character = GetComponent<BaseCharacter>();
        // Expects a scene object named Restaurant that carries a RestaurantQueue.
        RestaurantQueue = GameObject.Find("Restaurant").GetComponent<RestaurantQueue>();
        Background = (Texture2D)Resources.Load("UI/Backgrounds/Inventory");
        FillOvens();
    }

    private void FillOvens()
    {
        GameObject[] ovenObjects = GameObject.FindGameObjectsWithTag("Oven");
        foreach(GameObject item in ovenObjects)
        {
            Ovens.Add(item.GetComponent<Oven>());
        }
    }

    private void Update()
    {
        if(!this.enabled)
            return;

        if(GameState.IsDeserializing)
            return;

        // Planning only happens when the queue has no current task or its current task is exactly
        // TaskQueueTask. The type comparison is exact, so a subclass of it also blocks planning.
        if(Character.GetTaskQueue().GetCurrentTask() != null && Character.GetTaskQueue().GetCurrentTask().GetType() != typeof(TaskQueueTask))
            return;

        // initialize all variables which are used for menu
        CurrentAction = ActionType.None;
        CurrentTarget = null;

        // block movement while fighting
        if(Character.IsFighting != null)
        {
            // Fighting stops all planning; CurrentAction and CurrentTarget were already cleared
            // above.
            return;
        }

        // initial setup
        if(HomeTent == null)
        {
            // Until hired, the minion only walks to the door and calls out.
            UpdateIsNotHiredActions();
            return;
        }

        // if minion has finished his work
        if(HasCollectableInHand())
        {
            // Storing a collectable comes before eating or any other job.
            StoreCollectable();
            return;
        }

        // if minion wants to get something to eat, he should go there
        if(WantsToEat())
        {
            UpdateWantsToEat();
            return;
        }

        // if minion is not working and he is not at his tent then go to wait position
        if(IsWorkingTime() == false && IsAtTent() == false && IsAllRequiredWorkFinished())
        {
            // Outside working time, a minion away from its tent and with no cook work left walks
            // back.
            GotoTent();
            return;
        }

        // dont update too often
        if(LastUpdate + 2.0f < GameState.Time && !DrawMenu)
        {
            // FindNewAction runs at most once per 2.0 of GameState.Time, unless OnTaskAdded or a
            // rejected AddTask has reset LastUpdate to negative infinity. Nothing is planned while
            // the profession menu is open.
            LastUpdate = GameState.Time;
            FindNewAction();
        }
    }

    // Stores the current action and its target, always returns true
    private bool CanStartTask(ActionType type, GameObject target = null)
    {
        CurrentAction = type;
        CurrentTarget = target;

        return true;
    }

    // Sets the minions tent
    public void SetTent(Tent tent)
    {
        HomeTent = tent;
    }

    // Checks if it is working time
    private bool IsWorkingTime()
    {
        // Returns false only while the day-cycle progress lies in the closed range 0.58 to 0.85,
        // and true outside it. For example, progress 0.70 gives false, while 0.30 or 0.90 gives
        // true.
        return (Control.GetDaycycle().GetProgress() >= 0.58f && Control.GetDaycycle().GetProgress() <= 0.85f) == false;
    }

    private bool IsAllRequiredWorkFinished ()
    {
        // Only cooks can have unfinished work: any oven still Cooking or Done keeps them busy.
        // Farmers always count as finished.
        if(Work == WorkType.Cook)
            foreach(Oven item in Ovens)
                if(item.GetState() == Oven.CookingState.Cooking || item.GetState() == Oven.CookingState.Done)
                    return false;
        return true;
    }

    

    // Checks if minion is at its tent
    private bool IsAtTent()
    {
        Vector3 target = GetTentWaitPosition();
        if(transform.position == target)
            return true;
        return false;
    }

    // Returns minions’ tent
    public Tent GetHomeTent()
    {
        return HomeTent;
    }

    // Calculates the position where the minion should wait at his tent
    private Vector3 GetTentWaitPosition()
    {
        // Without a tent the origin is returned, so IsAtTent is then true only at the origin.
        if(HomeTent == null)
            return Vector3.zero;
        // The wait point lies three units to the tent's left, since transform.right is a unit
        // vector.
        return HomeTent.transform.position - HomeTent.transform.right * 3;
    }

    // Calculates the rotation where the minion should wait at his tent
    private Quaternion GetTentWaitRotation()
    {
        if(HomeTent == null)
            return Quaternion.identity;
        // Faces 90 degrees left of the tent's yaw, dropping any tilt. For example, a tent at 180
        // gives 90.
        return Quaternion.Euler(0, HomeTent.transform.rotation.eulerAngles.y - 90, 0);
    }

    // Looks for the first tent which doesnt have a minion
    private Tent FindAvailableTent()
    {
        // find tent
        UpgradeData tentUpgrade = Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT1");
        // The four tent upgrades are tried in a fixed order. The first built one without an
        // inhabitant wins, and null means none is free.
        Tent tent = tentUpgrade.Upgrade.GetComponent<Tent>();
        if(tentUpgrade.Upgrade.GetWasUpgraded() && tent.GetInhabitant() == null)
            return tent;

        tentUpgrade = Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT2");
        tent = tentUpgrade.Upgrade.GetComponent<Tent>();
        if(tentUpgrade.Upgrade.GetWasUpgraded() && tent.GetInhabitant() == null)
            return tent;

        tentUpgrade = Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT3");
        tent = tentUpgrade.Upgrade.GetComponent<Tent>();
        if(tentUpgrade.Upgrade.GetWasUpgraded() && tent.GetInhabitant() == null)
            return tent;

        tentUpgrade = Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT4");
        tent = tentUpgrade.Upgrade.GetComponent<Tent>();
        if(tentUpgrade.Upgrade.GetWasUpgraded() && tent.GetInhabitant() == null)
            return tent;

        return null;
    }

    // Handles the actions if minion is not hired yet
    private void UpdateIsNotHiredActions()
    {
        Vector3 doorPosition = new Vector3(56, 0, 41);

        if(transform.position != doorPosition)
        {
            // Walks via a fixed waypoint to the door and turns to face it.
            Character.AddTask(new GotoTask(new Vector3(65, 0, 45), Character), false);
            Character.AddTask(new GotoTask(doorPosition, Character), false);
            Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 270, 0.0f), 220, Character), false);
        }
        else
        {
            // At the door, the minion calls out at most once per 12.0 of GameState.Time.
            if(LastTimeYelledOut + 12.0f < GameState.Time)
            {
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Exclamation, gameObject);
                LastTimeYelledOut = GameState.Time;
            }
        }
    }

    public void CallOutFoodOrder()
    {
        if(WantsFoodType != ItemType.None)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.None, WantsFoodType, gameObject);
            // Resets the shared timer, so the hover and periodic call-outs don't repeat right
            // after.
            LastTimeYelledOut = GameState.Time;
        }
    }

    /// <summary>
    /// A random available dish is picked only once per order and kept until it is served.
    /// </summary>
    private void UpdateWantsToEat()
    {
        // set food type that it gets from player
        if(WantsFoodType == ItemType.None)
            WantsFoodType = Control.GetDishManager().GetRandomAvailableDishForMinion().ItemType;

        // call out food type from time to time
        if(LastTimeYelledOut + 12.0f < GameState.Time)
        {
            CallOutFoodOrder();
        }
    }

    // Shows over head speak symbol
    private void OnMouseEnter()
    {
        // Hovering only repeats the order of a hired, waiting minion, and not within 3.0 of the
        // last call-out.
        if(HomeTent != null && WantsToEat() && LastTimeYelledOut + 3.0f < GameState.Time)
        {
            CallOutFoodOrder();
        }
    }

    // Checks if player clicks on minion, then it opens the profession windows
    // or gets the food from minion
    private void OnMouseDown()
    {
        if(GameState.Mode != GameMode.Play)
            return;

        if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
            return;

        if(!this.enabled)
            return;

        // set tent
        if(HomeTent == null)
        {
            // The first click hires the minion. Later clicks either send the player to take its
            // order or open the profession menu.
            InhabitAvailableTent();
            GameState.MouseDownUsed();
        }
        else
        {
            // if minion output takeout food
            if(WantsFoodType != ItemType.None)
            {
                Control.GetPlayer().AddTask(new ServeMinionTask(this, Control.GetPlayer(), true), false);
                GameState.MouseDownUsed();
                return;
            }

            // else: show profession menu
            DrawMenu = true;
            GameState.MouseDownUsed();
        }
    }

    // this method inhibits the first available tent
    private void InhabitAvailableTent()
    {
        Tent availTent = FindAvailableTent();
        if(availTent != null)
        {
            // inhabit tent and go there
            availTent.SetInhabitant(Character);
            HomeTent = availTent;
            // Waits 4.0, runs the GotoTent sequence, then steps one more unit to the tent's left.
            // It ends one unit past the wait point, where IsAtTent and WantsToEat are false.
            Character.AddTask(new WaitTask(4.0f, Character), false);
            GotoTent();
            Character.AddTask(new GotoTask(GetTentWaitPosition() - HomeTent.transform.right, Character), false);

            // show new minion
            Control.GetSpeechPopup().ShowText(Language.Get("TEXT_ENDLESS_MINION_HIRE"), gameObject, 6.0f);
        }
        else
        {
            Control.GetSpeechPopup().ShowText(Language.Get("TEXT_ENDLESS_MINION_NO_TENT"), gameObject, 7.0f);
        }
    }

    // runs a minion to the front of his tent
    private void GotoTent()
    {
        if(HomeTent == null)
            return;

        // Whatever is held is dropped on the nearest patch without soil before walking home.
        Character.AddTask(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(transform.position), Character), false);
        Character.AddTask(new GotoTask(GetTentWaitPosition(), Character), false);
        Character.AddTask(new RotateTowardsTask(GetTentWaitRotation(), 220, Character), false);
        Character.AddTask(new WaitTask(5.0f, Character), false);
    }

    // determines if the minion would like to have something to eat
    private bool WantsToEat()
    {
        // Unity's Vector3 equality tolerates only tiny differences, so this holds just while the
        // minion stands on the wait point itself and IsWorkingTime returns true.
        return transform.position == GetTentWaitPosition() && IsWorkingTime() == true;
    }

    /// <summary>
    /// Rejects a task equal to the last queued task of the player or of any NPC named exactly
    /// "Minion", so two workers don't plan the same job. Only the last task of each queue is
    /// compared. A rejection clears the throttle, so another action is searched on the next frame
    /// instead of after the 2.0 wait.
    /// </summary>
    private bool AddTask(BaseTask task)
    {
        // deny with same actions
        BaseTask lastTask = Control.GetPlayer().GetTaskQueue().GetLastTask();
        if(lastTask != null && lastTask.IsEqual(task))
        {
            LastUpdate = float.NegativeInfinity;
            return false;
        }

        // deny with action that other minions are about to do
        GameObject[] allMinions = GameObject.FindGameObjectsWithTag("NPC");
        foreach(GameObject minion in allMinions)
        {
            if(minion.name == "Minion")
            {
                lastTask = minion.GetComponent<BaseCharacter>().GetTaskQueue().GetLastTask();
                if(lastTask != null && lastTask.IsEqual(task))
                {
                    LastUpdate = float.NegativeInfinity;
                    return false;
                }
            }
        }

        Character.AddTask(task, false);
        OnTaskAdded();
        return true;
    }

    private void FindNewAction()
    {
        // Off duty and at the tent, nothing is planned.
        if(IsWorkingTime() == false && IsAtTent() == true)
            return;

        switch(Work)
        {
            case WorkType.Farm:
                FindNewFarmAction();
                break;
            case WorkType.Cook:
                FindNewCookAction();
                break;
        }
    }

    /// <summary>
    /// Tries the cook jobs in priority order and stops at the first one queued. First come a held
    /// dirty dish and serving what is in hand. During IsWorkingTime these are followed by pickups,
    /// ingredients, cooking, juicing, dish collection, burned ovens and drinks; outside it only
    /// finished oven dishes are moved.
    /// </summary>
    private void FindNewCookAction()
    {
        // Set to true to log which branch was chosen.
        bool debugOutput = false;
        string outputText = "find action - " + HasEmptyDishInHand().ToString() + ": ";
        // if minion has an empty plate, clean it
        if(HasEmptyDishInHand())
        {
            CleanEmptyDish();

            if(debugOutput)
                Debug.Log(outputText + "clean empty dish");
            return;
        }
        // if minion has food for a customer, serve it
        else if(FindServingAction())
        {
            if(debugOutput)
                Debug.Log(outputText + "serve food");
            return;
        }
        else if(IsWorkingTime())
        {
            // if ovens have finished food, pickup it
            if(FindPickupFinishedFoodForCustomerAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "pickup finished food");
                return;
            }
            // if an oven needs an ingredient, fetch it
            else if(FindFetchIngredientAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "fetch ingredient");
                return;
            }
            // start cooking food for the customers
            else if(FindStartCookingForCustomerAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "start cooking");
                return;
            }
            else if(FindStartJuicingForCustomerAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "start juicing");
                return;
            }
            // pickup a clean dish
            else if(FindPickupEmptyDishAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "pickup empty dish");
                return;
            }
            // clean burned dish
            else if(FindCleanBurnedDishAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "clean burned dish");
                return;
            }
            else if(FindPrepareDrinkAction())
            {
                if(debugOutput)
                    Debug.Log(outputText + "prepare drink");
                return;
            }
        }
        else
        {
            if(FindPickFinishedDishOfOvenAndDropOrServeIt())
            {
                if(debugOutput)
                    Debug.Log(outputText + "pickup dish and drop or serve it");
                return;
            }
        }
    }

    /// <summary>
    /// Picks up the first finished oven dish. It is served to a sitting customer without a dish who
    /// ordered its type, if one exists, and a drop is then queued. Returns true once the pickup is
    /// accepted, whatever the drop gives.
    /// </summary>
    private bool FindPickFinishedDishOfOvenAndDropOrServeIt ()
    {
        for(int l = 0; l < Ovens.Count; l++)
        {
            // if oven is done, pickup it
            if(Ovens[l].GetState() == Oven.CookingState.Done && AddTask(new PickUpFinishedDishTask(Ovens[l], Character)))
            {
                // The type is read now, while the dish is still in the oven, since the queued
                // pickup only runs later.
                ItemType type = Ovens[l].GetDish().Data.ItemType;
                // search for a customer, who would like to get this
                for(int i = 0; i < RestaurantQueue.GetSittingQueue().Count; i++)
                    // if a customer is sitting and his dish is null yet
                    // and the customer’s required dish is the one we just have in hand => serve it to him
                    if(RestaurantQueue.GetSittingQueue()[i].Npc.GetDishObject() == null && type == RestaurantQueue.GetSittingQueue()[i].Npc.WantsFoodType)
                    {
                        Character.AddTask(new ServeCustomerTask(RestaurantQueue.GetSittingQueue()[i].Npc, Character), false);
                        break;
                    }

                AddTask(new DropObjectTask(Character));
                return true;
            }
        }
        return false;
    }

    // this will start cooking food for a customer
    private bool FindStartCookingForCustomerAction ()
    {
        // if player does not have any empty plate => return
        if(Control.GetPlayer().GetInventory().GetAmount(ItemType.EmptyPlate) == 0)
            return false;

        // gether information: available ovens
        GameObject[] ovens = GameObject.FindGameObjectsWithTag("Oven");

        // search for a free oven first
        // gather information: customer in restaurant queue who is sitting and requires food
        for(int i = 0; i < RestaurantQueue.GetSittingQueue().Count; i++)
        {
            // Only customers both in the sitting queue and in Sitting state, and still without a
            // dish, are considered.
            if(RestaurantQueue.GetSittingQueue()[i].Npc.GetDishObject() == null && RestaurantQueue.GetSittingQueue()[i].Npc.State == BaseNpc.CustomerState.Sitting)
            {
                // check if player has all required ingredients
                Dish dish = Control.GetDishManager().GetDish(RestaurantQueue.GetSittingQueue()[i].Npc.WantsFoodType);
                // check if the dish has any states
                bool makeDish = true;
                // A dish that is unavailable, has no positive cooking time, or lacks any
                // ingredient in the player inventory is skipped for this customer.
                if(!dish.IsAvailableToPlayer() || dish.CookingTime <= 0.0f)
                    makeDish = false;
                foreach(DishState state in dish.Data.States)
                {
                    // if the player doesnt have the needed resource the dish cannot be made
                    if(Control.GetPlayer().GetInventory().GetAmount(state.Ingredient) == 0)
                    {
                        makeDish = false;
                    }
                }

                // if availalbe resources are availalbe, specified by customer
                // start cooking process
                if(makeDish)
                {

                    // check if a drink would be available upon time of serving
                    if(!AreResourcesAvailableToServeDrinkToCustomer(RestaurantQueue.GetSittingQueue()[i].Npc))
                    {
                        // Food is not started for a customer whose drink could not be made, so an
                        // order is not prepared only halfway.
                        continue;
                    }

                    // check if there is already any oven for the needed dish?
                    bool foundOvenWithSameDish = false;
                    for(int l = 0; l < ovens.Length; l++)
                    {
                        if(ovens[l] != null && foundOvenWithSameDish == false)
                        {
                            Oven oven = ovens[l].GetComponent<Oven>();
                            // we have our own dish in oven? stop looking for another oven
                            if(oven.enabled == true && oven.GetDish() != null && oven.GetDish().Data.ItemType == RestaurantQueue.GetSittingQueue()[i].Npc.WantsFoodType)
                            {
                                // Nulling the entry reserves this oven for the current customer,
                                // so a later customer ordering the same dish cannot count it
                                // again. With two customers ordering one dish and one oven already
                                // cooking it, a second oven is started for the second customer.
                                ovens[l] = null;
                                foundOvenWithSameDish = true;
                            }
                        }
                    }
                    // any oven found?
                    if(foundOvenWithSameDish == false)
                    {
                        // An empty, enabled oven is started only when no oven already holds the
                        // ordered dish.
                        for(int l = 0; l < ovens.Length; l++)
                        {
                            if(ovens[l] != null)
                            {
                                Oven oven = ovens[l].GetComponent<Oven>();
                                if(oven.GetDish() == null && oven.enabled == true && AddTask(new StartCookingTask(oven, RestaurantQueue.GetSittingQueue()[i].Npc.WantsFoodType, Character)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    // Start juicing juice for customers
    private bool FindStartJuicingForCustomerAction ()
    {
        // Juicing for customers requires at least one empty glass in the player inventory.
        if(Control.GetPlayer().GetInventory().GetAmount(ItemType.EmptyGlass) == 0)
            return false;

        // gether information: available juicers
        GameObject[] juicers = GameObject.FindGameObjectsWithTag("Juicer");
        
        // gather information: customer in restaurant queue who is sitting and requires a drink
        for(int i = 0; i < RestaurantQueue.GetSittingQueue().Count; i++)
        {
            for(int j = 0; j < juicers.Length; j++)
            {
                Juicer juicer = juicers[j].GetComponent<Juicer>();
                // if the customer’s required drink is the one this juicer creates
                // and the juicer is free
                if(juicer.GlasTypeCreated == RestaurantQueue.GetSittingQueue()[i].Npc.WantsDrinkType 
                    && juicer.enabled == true 
                    && juicer.HasFinishedGlass() == false 
                    && juicer.IsJuicing() == false
                    && Control.GetPlayer().GetInventory().GetAmount(juicer.ResourceTypeNeeded) > 0)
                {
                    // check if food would be available upon time of serving
                    if(!AreResourcesAvailableToServeDishToCustomer(RestaurantQueue.GetSittingQueue()[i].Npc))
                    {
                        // This continue moves to the next juicer for the same customer. The dish
                        // check depends only on the customer, so it fails for every juicer and the
                        // customer is in effect skipped.
                        continue;
                    }

                    if(AddTask(new StartJuicingTask(juicer, Character)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    // the required fruit can be created for oven directly or need to fetched from storage
    private bool FindFetchIngredientAction()
    {
        // go through all ovens and search for one which is in a incomplete state
        for(int j = 0; j < Ovens.Count; j++)
        {
            if(Ovens[j].enabled)
            {
                Oven.CookingState state = Ovens[j].GetState();
                if(state == Oven.CookingState.NeedIngredient1 ||
                   state == Oven.CookingState.NeedIngredient2 ||
                   state == Oven.CookingState.NeedIngredient3 ||
                   state == Oven.CookingState.NeedIngredient4)
                {
                    // find the needed ingredient and fetch it from the storage
                    ItemType neededFruit = Ovens[j].GetNextIngredient();

                    // if player has required resource, proceed
                    if(Control.GetPlayer().GetInventory().GetAmount(neededFruit) > 0)
                    {
                        TakeFromStorageTask fetchTask = null;
                        // fetch ingredient first, if needed from storage
                        if(Character.ObjectInHand == null || Character.ObjectInHand.ItemType != neededFruit)
                        {
                            // Only enabled, visible storages holding the needed item count. If
                            // there is none, the item is taken from the player storage.
                            GameObject nearestStorage = Helper.FindNearestGameObjectWithTag<ItemStorage>(transform.position, "Storage", (item) => {
                                return item.ItemType == neededFruit && item.enabled == true && (item.renderer == null || item.renderer.enabled == true);
                            });
                            if(nearestStorage == null)
                            {
                                nearestStorage = Helper.FindNearestGameObjectWithTag<BaseStorage>(transform.position, "PlayerStorage");
                            }
                            // get the stuff
                            fetchTask = new TakeFromStorageTask(nearestStorage.GetComponent<BaseStorage>(), neededFruit, Character);
                            // The fetch is queued directly, without the duplicate check. If the
                            // CookItemTask below is rejected, the fetch is taken back, so the
                            // minion doesn't fetch an ingredient for a cooking job another worker
                            // has planned.
                            Character.AddTask(fetchTask, false);
                        }

                        if(AddTask(new CookItemTask(Ovens[j], Character)))
                        {
                            return true;
                        }
                        // the cooking is planned by another: the ingredient is not fetched
                        if(fetchTask != null && Character.GetTaskQueue().GetLastTask() == fetchTask)
                        {
                            // The fetch is removed only while it is still the last task.
                            // UpdateEstimatedStates then recomputes the estimated hand contents
                            // without it.
                            Character.GetTaskQueue().RemoveLast();
                            Character.UpdateEstimatedStates();
                        }
                    }
                }
            }
        }

        return false;
    }

    // this will check all upgraded juicers and if one has nothing inside, prepare another drink
    private bool FindPrepareDrinkAction()
    {
        // check amount of juicers with empty juicer
        int emptyJuicers = 0;

        // check apple juicer
        Upgrade upgradeApple = Control.GetUpgradeDatabase().GetEntry("UPGRADE_APPLE_JUICER").Upgrade;
        // Only the three fixed juicer upgrades are counted, each one that is built and holds no
        // glass. A drink is only prepared when the player has a glass for every empty juicer; two
        // empty juicers and one glass prepare nothing.
        if(upgradeApple.GetWasUpgraded())
        {
            if(!upgradeApple.GetComponent<Juicer>().HasGlass())
                emptyJuicers++;
        }

        // check grape juicer
        Upgrade upgradeGrape = Control.GetUpgradeDatabase().GetEntry("UPGRADE_GRAPE_JUICER").Upgrade;
        if(upgradeGrape.GetWasUpgraded())
        {
            if(!upgradeGrape.GetComponent<Juicer>().HasGlass())
                emptyJuicers++;
        }

        // check milk machine
        Upgrade upgradeMilk = Control.GetUpgradeDatabase().GetEntry("UPGRADE_MILK_MACHINE").Upgrade;
        if(upgradeMilk.GetWasUpgraded())
        {
            if(!upgradeMilk.GetComponent<Juicer>().HasGlass())
                emptyJuicers++;
        }

        // compare glasses and juicer count
        if(Control.GetPlayer().GetInventory().GetAmount(ItemType.EmptyGlass) >= emptyJuicers)
        {
            // search for a juicer
            GameObject juicer = Helper.FindNearestGameObjectWithTag<Juicer>(transform.position, "Juicer", (item) => {
                return item.enabled == true && item.HasGlass() == false;
            });

            // if found start creating a drink
            if(juicer != null && Control.GetPlayer().GetInventory().GetAmount(juicer.GetComponent<Juicer>().ResourceTypeNeeded) > 0 && AddTask(new StartJuicingTask(juicer.GetComponent<Juicer>(), Character)))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Maps a drink to the raw item its juicer consumes. Any other type gives ItemType.None.
    /// </summary>
    private ItemType GetResourceTypeFromJuice(ItemType type)
    {
        switch(type)
        {
            case ItemType.AppelSaft:
                return ItemType.Apples;
            case ItemType.TraubenSaft:
                return ItemType.Grapes;
            case ItemType.MilchKuh:
                return ItemType.Milk;
        }
        return ItemType.None;
    }

    // returns wether a customer can be served a drink or not. 
    // if the juicer cannot create something which is needed for serving.
    private bool AreResourcesAvailableToServeDrinkToCustomer(BaseNpc customer)
    {
        // Returns false only when the customer wants a drink and has none yet, the player has none
        // of its resource, and an enabled juicer for that drink holds no glass. A juicer that
        // already holds a glass, or the absence of any matching juicer, gives true.
        if(customer.WantsDrinkType != ItemType.None && customer.GetDrinkObject() == null)
        {
            // glass is created already?
            ItemType neededResource = GetResourceTypeFromJuice(customer.WantsDrinkType);

            if(Control.GetPlayer().GetInventory().GetAmount(neededResource) == 0)
            {
                // gather information: available juicers
                GameObject[] juicers = GameObject.FindGameObjectsWithTag("Juicer");

                for(int i = 0; i < juicers.Length; i++)
                {
                    Juicer juicer = juicers[i].GetComponent<Juicer>();
                    // if juicer is empty the drink cannot be created
                    // potential problem: if customer only comes after juicer is free again => customer will be angry
                    if(juicer.enabled == true && juicer.GlasTypeCreated == customer.WantsDrinkType && juicer.HasGlass() == false)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    // returns wether a customer can be served a dish or not. 
    // if the dish is not available or the oven is free and the ingredients are not available => return false
    private bool AreResourcesAvailableToServeDishToCustomer(BaseNpc customer)
    {
        // customer has food and wants to eat right away
        if(customer.WantsFoodType != ItemType.None && customer.GetDishObject() == null)
        {
            // dish is not available then return that it cannot be created
            if(!Control.GetDishManager().IsDishAvailable(customer.WantsFoodType))
                return false;

            // if required food is created in any oven return true
            for(int l = 0; l < Ovens.Count; l++)
            {
                // Any oven holding this dish type counts, whatever its cooking state.
                if(Ovens[l].GetDish() != null && Ovens[l].GetDish().Data.ItemType == customer.WantsFoodType)
                {
                    return true;
                }
            }

            // Without such an oven, each dish state needs at least one of its ingredient in the
            // player inventory. Amounts beyond one are not checked.
            Dish dish = Control.GetDishManager().GetDish(customer.WantsFoodType);

            // check if the dish has any states, player should have all ingredients
            foreach(DishState state in dish.Data.States)
            {
                if(Control.GetPlayer().GetInventory().GetAmount(state.Ingredient) == 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private bool FindServingAction()
    {
        // if minion has dish in hand, give it to any customer, which wants to eat right away
        if(Character.ObjectInHand != null)
        {
            // check if we got a plate in our hand, which is decayed
            if(Character.ObjectInHand.GetComponent<Plate>() != null && Character.ObjectInHand.GetComponent<Plate>().IsDecayed())
            {
                // A decayed plate is never served. HasEmptyDishInHand treats it as dirty, so the
                // cook loop washes it first.
                return false;
            }

            // go through sitting queue and find first customer who doesnt have any food
            for(int i = 0; i < RestaurantQueue.GetSittingQueue().Count; i++)
            {
                BaseNpc customer = RestaurantQueue.GetSittingQueue()[i].Npc;
                if(customer.GetDishObject() == null && Character.ObjectInHand.ItemType == customer.WantsFoodType && Character.ObjectInHand.ItemType != ItemType.EmptyPlate)
                {
                    // check if a drink would be available upon time of serving
                    if(!AreResourcesAvailableToServeDrinkToCustomer(customer))
                    {
                        // The continue also skips the drink check below for this customer.
                        continue;
                    }

                    if(AddTask(new ServeCustomerTask(customer, Character)))
                    {
                        // serve it to customer
                        return true;
                    }
                }
                // same for drink, but not with an empty glass
                if(customer.WantsDrinkType != ItemType.None && customer.GetDrinkObject() == null && Character.ObjectInHand.ItemType == customer.WantsDrinkType && Character.ObjectInHand.ItemType != ItemType.EmptyGlass)
                {
                    // check if food would be available upon time of serving
                    if(!AreResourcesAvailableToServeDishToCustomer(customer))
                    {
                        continue;
                    }

                    if(AddTask(new ServeCustomerTask(customer, Character)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private bool FindCleanBurnedDishAction()
    {
        // if oven has burned a meal, clean it
        for(int k = 0; k < Ovens.Count; k++)
        {
            // if oven has burned, pickup it
            if(Ovens[k].GetState() == Oven.CookingState.Burned && AddTask(new PickUpFinishedDishTask(Ovens[k], Character)))
            {
                return true;
            }
        }
        return false;
    }

    private bool FindPickupFinishedFoodForCustomerAction()
    {
        GameObject[] juicers = GameObject.FindGameObjectsWithTag("Juicer");

        // check first if a customer is sitting who doesn't have any meal yet
        for(int i = 0; i < RestaurantQueue.GetSittingQueue().Count; i++)
        {
            // Only customers in Sitting state are handled. A dish is fetched only when their drink
            // could follow, and a drink only when their dish could.
            if(RestaurantQueue.GetSittingQueue()[i].Npc.State == BaseNpc.CustomerState.Sitting)
            {
                // check if customer has no dish and is done cooking
                if(RestaurantQueue.GetSittingQueue()[i].Npc.GetDishObject() == null)
                {
                    // check if a drink would be available upon time of serving
                    if(!AreResourcesAvailableToServeDrinkToCustomer(RestaurantQueue.GetSittingQueue()[i].Npc))
                    {
                        // The continue also skips the drink branch below for this customer.
                        continue; // next sitting customer?
                    }

                    // find a suitable oven or another: found an oven
                    for(int l = 0; l < Ovens.Count; l++)
                    {
                        // Only an oven in Done state holding the ordered dish type is picked up.
                        if(Ovens[l].GetDish() != null && Ovens[l].GetDish().Data.ItemType == RestaurantQueue.GetSittingQueue()[i].Npc.WantsFoodType && Ovens[l].GetState() == Oven.CookingState.Done && AddTask(new PickUpFinishedDishTask(Ovens[l], Character)))
                        {
                            return true;
                        }
                    }
                }
                // drink not empty? 
                if(RestaurantQueue.GetSittingQueue()[i].Npc.WantsDrinkType != ItemType.None && RestaurantQueue.GetSittingQueue()[i].Npc.GetDrinkObject() == null)
                {
                    // check if food would be available upon time of serving
                    if(!AreResourcesAvailableToServeDishToCustomer(RestaurantQueue.GetSittingQueue()[i].Npc))
                    {
                        continue; // next sitting customer?
                    }

                    // any suited juicer?
                    for(int j = 0; j < juicers.Length; j++)
                    {
                        Juicer juicer = juicers[j].GetComponent<Juicer>();
                        if(juicer.GlasTypeCreated == RestaurantQueue.GetSittingQueue()[i].Npc.WantsDrinkType && juicer.HasFinishedGlass() == true && AddTask(new PickUpFinishedGlasTask(juicer, Character)))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    private bool FindPickupEmptyDishAction()
    {
        // search for a dish which needs to be cleaned
        GameObject dish = Helper.FindNearestGameObjectWithTag<HandHeldObject>(transform.position, "EmptyDish", (HandHeldObject item) => {
            return item.CanBePickedUpBy(Character);
        });
        if(dish != null)
        {
            if(AddTask(new PickUpObjectTask(dish.GetComponent<HandHeldObject>(), Character)))
            {
                return true;
            }
        }
        return false;
    }

    private void CleanEmptyDish()
    {
        // Used for empty plates, empty glasses and decayed plates alike. The WashingPan object is
        // looked up by name on each call.
        Character.AddTask(new WashPlateTask(GameObject.Find("WashingPan").GetComponent<WashingPan>(), Character), false);
    }

    private bool HasEmptyDishInHand()
    {
        if(Character.ObjectInHand != null)
        {
            // normal plate
            if(Character.ObjectInHand.ItemType == ItemType.EmptyPlate)
                return true;

            // empty glass
            if(Character.ObjectInHand.ItemType == ItemType.EmptyGlass)
                return true;

            // decayed plate
            if(Character.ObjectInHand.GetComponent<Plate>() != null && Character.ObjectInHand.GetComponent<Plate>().IsDecayed() == true)
                return true;
        }
        return false;
    }

    private bool HasCollectableInHand()
    {
        if(Character.ObjectInHand != null)
        {
            // A crate only counts once it is full, so a partly filled crate keeps being filled.
            // Fertilizer is held on to for FertilizePlant rather than stored.
            if(Character.ObjectInHand.ItemType == ItemType.Crate)
            {
                return Character.ObjectInHand.GetComponent<Crate>().IsFull();
            }
            return Character.ObjectInHand.GetComponent<Collectable>() != null && Character.ObjectInHand.ItemType != ItemType.Fertilizer;
        }
        return false;
    }

    private void StoreCollectable()
    {
        // Always stores into the first object tagged PlayerStorage.
        GameObject storage = GameObject.FindGameObjectWithTag("PlayerStorage");
        Character.AddTask(new StoreTask(storage.GetComponent<BaseStorage>(), Character), false);
        OnTaskAdded();
    }

    private void FindNewFarmAction()
    {
        GameObject[] soil = GameObject.FindGameObjectsWithTag("Soil");

        float closestHarvest = float.PositiveInfinity;
        Soil soilHarvest = null;

        float closestWater = float.PositiveInfinity;
        Soil soilWater = null;

        Soil withered = null;

        float closestFertilize = float.PositiveInfinity;
        Soil soilFertilize = null;

        float minHumidity = float.PositiveInfinity;
        float minFertility = float.PositiveInfinity;
        foreach(GameObject item in soil)
        {
            // Only soil whose plant has NormalPlantData is considered. For it, the nearest
            // fertilize, water and harvest targets and the driest soil are tracked separately.
            float distance = Vector3.Distance(transform.position, item.transform.position);
            Soil soilItem = item.GetComponent<Soil>();

            // filter not normal plants
            if(soilItem.GetPlant() != null && soilItem.GetPlant().GetComponent<NormalPlantData>() != null)
            {
                // fertilize only closest
                if(distance < closestFertilize && soilItem.GetFertility() < GameState.WitheredThreshold)
                {
                    soilFertilize = soilItem;
                    closestFertilize = distance;
                }

                // water only closest
                if(distance < closestWater && soilItem.GetHumidity() < GameState.WitheredThreshold)
                {
                    soilWater = soilItem;
                    closestWater = distance;
                }

                // harvest only closest
                if(soilItem.GetPlant().GetComponent<NormalPlantData>().Type != PlantType.Gras && distance < closestHarvest && soilItem.GetPlant().IsFullyGrown() && soilItem.GetPlant().CanBeHarvested())
                {
                    soilHarvest = soilItem;
                    closestHarvest = distance;
                }
                
                if(soilItem.GetFertility() < minFertility)
                {
                    minFertility = soilItem.GetFertility();
                }

                if(soilItem.GetHumidity() < minHumidity)
                {
                    withered = soilItem;
                    minHumidity = soilItem.GetHumidity();
                }
            }
        }

        // water withered plant
        if(soilWater != null && soilWater.GetHumidity() < GameState.WitheredThreshold)
        {
            // The order below sets priority: watering a withered plant, fertilizing, picking up
            // fruit, harvesting, routine watering, storing a crate, and finally dropping whatever
            // is held.
            if(WaterPlant(soilWater))
                return;
        }

        // fertilize withered plant
        if(soilFertilize != null)
        {
            if(soilFertilize.GetFertility() < GameState.WitheredThreshold && FertilizePlant(soilFertilize))
                return;
        }

        // pickup fruits
        if(PickupFruits())
        {
            return;
        }

        // harvest
        if(soilHarvest != null)
        {
            // A crate is fetched first, and the harvest itself is planned on a later pass.
            if(PickupCrate())
            {
                return;
            }

            // After an accepted harvest, a held item other than a crate is queued at the front, so
            // it is dropped before harvesting.
            if(AddTask(new HarvestTask(soilHarvest, Character, false, true)))
            {
                // drop object
                if(Character.ObjectInHand != null && Character.ObjectInHand.ItemType != ItemType.Crate)
                    Character.AddTaskToFront(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(transform.position), Character));
                return;
            }
        }

        // minHumidity stays at positive infinity when no soil qualified, so a null withered is
        // never passed here. Otherwise the driest plant is watered once its humidity is below 0.8,
        // even if it is not withered.
        if(minHumidity < 0.8f)
        {
            if(WaterPlant(withered))
                return;
        }

        // store crate
        if(Character.ObjectInHand != null && Character.ObjectInHand.ItemType == ItemType.Crate)
        {
            // if crate is empty proceed with next step: dropping it
            if(!Character.ObjectInHand.GetComponent<Crate>().IsEmpty())
            {
                // A non-empty crate is stored; an empty one falls through to being dropped.
                StoreCollectable();
                return;
            }
        }

        // drop object in hand
        if(DropObjectInHand())
        {
            return;
        }
    }

    private bool PickupFruits()
    {
        // if minion has crate, he should go for the crate first!
        if(Character.EstimatedObjectInHand != ItemType.Crate && Character.EstimatedObjectInHand != ItemType.None)
            return false;

        // The check above uses the estimated hand contents after queued tasks, so fruit is only
        // sought when the hands will be empty or hold a crate.
        GameObject fruit = Helper.FindNearestGameObjectWithTag<HandHeldObject>(Character.transform.position, "Fruit", delegate(HandHeldObject item) {
            return item.enabled == true && item.CanBePickedUpBy(Character) == true;
        });
        if(fruit != null)
        {
            // if no crate then get it first!
            if(PickupCrate())
            {
                return true;
            }

            // If no crate is available, the fruit is picked up by hand.
            if(AddTask(new PickUpObjectTask(fruit.GetComponent<HandHeldObject>(), Character)))
            {
                return true;
            }
        }
        return false;
    }

    private bool PickupCrate()
    {
        // The minion already holds, or is about to hold, a crate.
        if(Character.EstimatedObjectInHand == ItemType.Crate)
            return false;

        GameObject crate = Helper.FindNearestGameObjectWithTag<HandHeldObject>(Character.transform.position, "Crate", delegate(HandHeldObject item) {
            return item.CanBePickedUpBy(Character) == true;
        });
        if(crate != null && AddTask(new PickUpObjectTask(crate.GetComponent<HandHeldObject>(), Character)))
        {
            return true;
        }
        return false;
    }

    private bool DropObjectInHand()
    {
        // drop object
        if(Character.ObjectInHand != null)
        {
            Character.AddTask(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(transform.position), Character), false);
            OnTaskAdded();
            return true;
        }
        return false;
    }

    private bool FertilizePlant(Soil targetSoil)
    {
        // pick up a fertilizer
        if(Character.ObjectInHand == null || Character.ObjectInHand.ItemType != ItemType.Fertilizer)
        {
            // Returns true once a fertilizer pickup is queued. Fertilizing follows on a later
            // pass, since the check below reads the current hand, not the estimated one.
            GameObject fertilizer = Helper.FindNearestGameObjectWithTag<HandHeldObject>(transform.position, "Fertilizer", delegate(HandHeldObject item) {
                return item.CanBePickedUpBy(Character) == true;
            });
            if(fertilizer != null)
            {
                if(AddTask(new PickUpObjectTask(fertilizer.GetComponent<HandHeldObject>(), Character)))
                {
                    return true;
                }
            }
        }
        if(Character.ObjectInHand != null && Character.ObjectInHand.ItemType == ItemType.Fertilizer && AddTask(new FertilizeTask(targetSoil, Character)))
        {
            return true;
        }
        return false;
    }

    private bool WaterPlant(Soil targetSoil)
    {
        if(Character.ObjectInHand == null || (Character.ObjectInHand.ItemType != ItemType.WateringCan && Character.ObjectInHand.ItemType != ItemType.GoldenWateringCan))
        {
            // search for golden can first
            GameObject wateringCan = Helper.FindNearestGameObjectWithTag<HandHeldObject>(transform.position, "WateringCan", delegate(HandHeldObject item) {
                // A golden can is preferred over a regular one.
                return item.CanBePickedUpBy(Character) == true && item.ItemType == ItemType.GoldenWateringCan;
            });

            // then search for regular can
            if(wateringCan == null)
                wateringCan = Helper.FindNearestGameObjectWithTag<HandHeldObject>(transform.position, "WateringCan", delegate(HandHeldObject item) {
                    return item.CanBePickedUpBy(Character) == true;
                });

            if(wateringCan != null && AddTask(new PickUpObjectTask(wateringCan.GetComponent<HandHeldObject>(), Character)))
            {
                return true;
            }
        }
        if(Character.ObjectInHand != null && (Character.ObjectInHand.ItemType == ItemType.WateringCan || Character.ObjectInHand.ItemType == ItemType.GoldenWateringCan))
        {
            // An empty can is refilled at the nearest pump before any watering.
            if(Character.ObjectInHand.GetComponent<WateringCan>().CurrentTank == 0)
            {
                GameObject pump = Helper.FindNearestGameObjectWithTag(transform.position, "WateringPump");
                if(AddTask(new PumpWaterTask(pump, Character)))
                {
                    return true;
                }
            }
            else if(AddTask(new WaterTask(targetSoil, Character)))
            {
                return true;
            }
        }

        return false;
    }

    private void OnTaskAdded()
    {
        // Clearing the throttle makes the next Update plan again without waiting.
        LastUpdate = float.NegativeInfinity;
    }

    // handles destroying the plate and clean minion up after customer has eaten the food
    public void OnDishServed(HandHeldObject handHeldObject)
    {
        // Clears the order first. The queued steps then swap the food in hand for an empty plate
        // and carry it to a fixed point before dropping it.
        WantsFoodType = ItemType.None;
        Character.AddTask(new WaitTask(5, Character), false); // Wait for X seconds and Walk to a certain point.
        // Destroying before creating keeps a single object in hand.
        Character.AddTask(new DestroyObjectInHandTask(Character), false);
        Character.AddTask(new CreateObjectInHandTask(ItemType.EmptyPlate, Character), false);
        Character.AddTask(new WaitTask(1, Character), false);
        Character.AddTask(new GotoTask(new Vector3(52, 0, 47), Character), false);
        Character.AddTask(new DropObjectTask(Character), false);
    }

    private void OnGUI()
    {
        if(WantsToEat() && WantsFoodType != ItemType.None)
        {
            Character.DrawAlarm(Color.white, new Color32(200, 0, 0, 255), false);
        }

        if(!DrawMenu)
            return;
        // Set on every GUI pass while the menu is open, so OnMouseDown ignores clicks meant for
        // the menu.
        GameState.IsMouseOverGui = true;

        // draw background
        Rect menuRect = new Rect((Screen.width - Background.width) / 2, (Screen.height - Background.height) / 2, Background.width, Background.height);
        // The menu is centred using integer division. For example, a 1920-wide screen and a
        // 600-wide texture give x = 660.
        GUI.DrawTexture(menuRect, Background);

        // draw options
        DrawChooseProfessionButtons(menuRect);

        // draw close button
        DrawCloseButton();
    }

    private void DrawChooseProfessionButtons(Rect menuRect)
    {
        // Rows are 70 pixels apart, and each label sits 7 pixels lower than its 40x40 button.
        int offsetY = 90;
        GUI.Label(new Rect(menuRect.xMin + 120, menuRect.yMin + offsetY + 7, 350, 30), Language.Get("MINION_MENU_FARM"), Styles.Label);
        if(GUI.Button(new Rect(menuRect.xMin + 70, menuRect.yMin + offsetY, 40, 40), string.Empty, GetButtonStyle(Work == WorkType.Farm)))
        {
            Work = WorkType.Farm;
        }

        offsetY = 160;
        GUI.Label(new Rect(menuRect.xMin + 120, menuRect.yMin + offsetY + 7, 350, 30), Language.Get("MINION_MENU_COOK"), Styles.Label);
        if(GUI.Button(new Rect(menuRect.xMin + 70, menuRect.yMin + offsetY, 40, 40), string.Empty, GetButtonStyle(Work == WorkType.Cook)))
        {
            Work = WorkType.Cook;
        }
    }

    private GUIStyle GetButtonStyle(bool isMarked)
    {
        if(isMarked)
            return Styles.GetCloseButtonStyle();
        return Styles.GetRadioButtonStyle();
    }

    private void DrawCloseButton()
    {
        // Sits 50 pixels in from the menu's right edge and 10 below its top. With the same sizes,
        // the button starts at x = 1210.
        Rect buttonRect = new Rect((Screen.width + Background.width) / 2 - 50, ((Screen.height - Background.height) / 2) + 10, 40, 40);
        if(GUI.Button(buttonRect, string.Empty, Styles.GetCloseButtonStyle()))
        {
            DrawMenu = false;
            GameState.MouseDownUsed();
        }
    }

    /// <summary>
    /// Stored as an int by OnSerialize, so reordering the members changes what saved games load.
    /// </summary>
    private enum WorkType
    {
        Farm,
        Cook
    }

    public void OnSerialize(SerializerBaseWriter writer)
    {
        // Both enums are written as ints under these keys, which must match OnDeserialize.
        writer.Write("Work", (int)Work);
        writer.Write("WantsFoodType", (int)WantsFoodType);
    }

    public void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        // Only the profession and the pending order are restored; the keys must match OnSerialize.
        Work = (WorkType)reader.ReadInt("Work");
        WantsFoodType = (ItemType)reader.ReadInt("WantsFoodType");
    }
}
