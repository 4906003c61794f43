/*
 * A Unity catching game that launches ingredient objects in a timed, repeating sequence of level
 * steps and counts catches toward the current dish's recipe. Start picks the level from saved
 * settings or the inspector and sizes the catch counters. Each Update first recomputes the speed
 * factor, then advances the timer, which calls AdvanceLevel whenever TimePassed reaches
 * NextFruitTime. AdvanceLevel cycles through the steps, launching each through Shoot and
 * scheduling the next one. OnFruitCached and OnWholeFruitMissed update counts, progress, the
 * wrong-fruit list and the speed penalty; three wrong catches end in OnFail, and full progress
 * ends in OnEndGame, both of which enable the end screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class CookingGame : MonoBehaviour {
    public enum FruitType {
        Carrot,
        Corn,
        Potato,
        Pumpkin,
        Salad,
        SugarBeet,
        Tomato,
        Wheat,
        Egg,
        Apple
    }

    public enum ShootPosition {
        Left,
        Right
    }

    public GameObject CookingFruitBasePrefab;
    public GameObject CarrotPrefab, CornPrefab, PotatoPrefab, PumpkinPrefab, SaladPrefab, SugarBeetPrefab, TomatoPrefab, WheatPrefab, EggPrefab, ApplePrefab;
    public List<CookingGameLevel> Levels = new List<CookingGameLevel>();

    public CookingGameLevel CurrentLevel;
    private DishData CurrentDish;
    public int CurrentLevelStepIndex;

    private bool isFinished = false;
    private bool isFailed = false;
    private float TimePassed;
    private float Progress;
    private float TimeScale = 1.0f;

    private float NextFruitTime;
    private int WholeFruitsMissed;

    private CookingGameGui GameGui;
    /// <summary>
    /// One counter per entry of CurrentDish.States, in the same index order; allocated once the
    /// dish is known in Start.
    /// </summary>
    private int[] NumberOfFruitsCached;
    public List<FruitType> WrongFruits = new List<FruitType>();

    /// <summary>
    /// Together with LastWrongFruitTime this filters out repeated reports of the same wrong fruit
    /// within one second.
    /// </summary>
    private FruitType LastWrongFruitType;
    private float LastWrongFruitTime = -1;

    private bool ShowTutorial;
    
    public bool IsPaused {
        // Reports paused whenever GameState.Mode is not Ingame, whatever the isPaused field holds.
        get { return (GameState.Mode != GameMode.Ingame || isPaused);  }
        set { isPaused = value; }
    }
    /// <summary>
    /// Starts true so the timer does not run until StartGame clears it.
    /// </summary>
    private bool isPaused = true;
    
    void Start () {
        Physics.IgnoreLayerCollision(11, 11);
        GameGui = GameObject.Find("Gui").GetComponent<CookingGameGui>();

        // With a saved dish, the matching level is used and the game starts at once; if no level
        // matches, nothing is chosen or started.
        if (Settings.HasKey("CookingGameDish"))
        {
            ItemType dish = (ItemType)Settings.GetInt("CookingGameDish", 0);
            CookingGameLevel level = Levels.Find(delegate(CookingGameLevel item) { return item.Dish == dish; });
            if (level != null)
            {
                CurrentLevel = level;
                CurrentDish = Control.GetDishManager().GetDishData(CurrentLevel.Dish);
                NumberOfFruitsCached = new int[CurrentDish.States.Length];
                StartGame();
            }
        }
        else
        {
            // Without a saved dish the inspector-assigned CurrentLevel is used, but StartGame is
            // not called here.
            CurrentDish = Control.GetDishManager().GetDishData(CurrentLevel.Dish);
            NumberOfFruitsCached = new int[CurrentDish.States.Length];
        }

        if (Settings.HasKey("CookingGameTutorial"))
        {
            ShowTutorial = Settings.GetInt("CookingGameTutorial", 0) == 1;
            // The tutorial flag is deleted after reading, so it applies to this load only.
            Settings.DeleteKey("CookingGameTutorial");
        }
        Debug.Log("ShowTutorial: " + ShowTutorial);
	}
	
	void Update () {
        UpdateTimeScale();
        UpdateTimer();
	}

    private void UpdateTimeScale()
    {
        // Base speed is 1.25 minus 0.05 per five units of TimePassed, clamped to 0..1: at 0 it
        // clamps to 1, at 30 it is 1.25 - 6*0.05 = 0.95. During the -4 lead-in, Floor gives -1,
        // which yields 1.30, and that clamps to 1.
        TimeScale = Mathf.Clamp01(1.25f - Mathf.Floor(TimePassed * 0.2f) * 0.05f);
        // Penalty of 0.05 per step of Floor((missed+1)*0.4): 0 or 1 misses cost nothing, 2 cost
        // 0.05, 4 cost 0.10.
        TimeScale -= Mathf.Floor((WholeFruitsMissed + 1) * 0.4f) * 0.05f;
        TimeScale = Mathf.Max(TimeScale, 0.5f);
    }

    private void UpdateTimer()
    {
        // Dividing by TimeScale makes the game clock run faster as TimeScale drops; at 0.5,
        // TimePassed gains two units per real second.
        if (HasStarted() && !isFinished)
            TimePassed += Time.deltaTime / TimeScale;

        // This check is not guarded by HasStarted, but AdvanceLevel itself returns early when
        // paused or finished.
        if(TimePassed >= NextFruitTime)
            AdvanceLevel();
    }

    public void ResetValues()
    {
        Progress = 0;
        NextFruitTime = 0;
        TimeScale = 1;
        WholeFruitsMissed = 0;
        TimePassed = 0;
    }

    public void StartGame()
    {
        for (int i = 0; i < CurrentDish.States.Length; i++)
            NumberOfFruitsCached[i] = 0;
        GameGui.ClearWrongFruints();
        WrongFruits.Clear();
        isPaused = false;
        isFinished = false;
        // The negative start gives four units of lead-in before the first launch, which is due at
        // NextFruitTime 0.
        TimePassed = -4;
        Progress = 0f;
        NextFruitTime = 0;
        TimeScale = 1;
        WholeFruitsMissed = 0;
        Time.timeScale = 1;
        // Set to -1 so that the first AdvanceLevel increments it to step 0.
        CurrentLevelStepIndex = -1;
    }

    public bool HasStarted()
    {
        return !IsPaused;
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    public bool IsFailed()
    {
        return isFailed;
    }
    
    public float GetTimePassed() { return TimePassed; }
    public float GetProgress() { return Progress; }

    public void AdvanceLevel()
    {
        if (IsPaused || isFinished) return;
        CurrentLevelStepIndex++;
        
        // The steps loop back to the first one; the game ends only through a fail or full
        // progress.
        if (CurrentLevelStepIndex >= CurrentLevel.Steps.Count)
            CurrentLevelStepIndex = 0;

        ShootCurrentStep();

        float inverseTimeScale = 1 / TimeScale;
        // The wait is multiplied by 1/TimeScale squared in TimePassed units. With TimeScale 0.5
        // and a wait of 2, that is 8 units, and since the clock then runs at double speed, it
        // comes to 4 real seconds, which is the wait divided by TimeScale.
        NextFruitTime = TimePassed + CurrentLevel.Steps[CurrentLevelStepIndex].WaitAfterwards * inverseTimeScale * inverseTimeScale;
    }

    public void ShootCurrentStep()
    {
        Shoot(CurrentLevel.Steps[CurrentLevelStepIndex]);
    }

    private void Shoot(CookingGameLevelStep step)
    {
        Shoot(step.Type, step.Strength, step.Angle, step.Height, step.Position);
    }

    private void Shoot(FruitType type, float strength, float angle, float height, ShootPosition position)
    {
        // Spawns at x = 3 with the step's height and a random depth between -1 and 0; Left mirrors
        // this to x = -3.
        Vector3 startingPosition = new Vector3(3, height, Random.Range(-1f, 0f));
        if (position == ShootPosition.Left)
            startingPosition.x *= -1;

        GameObject fruit = (GameObject)Instantiate(CookingFruitBasePrefab);
        fruit.transform.position = startingPosition;
        fruit.name = "Fruit " + type.ToString();
        
        fruit.GetComponent<CookingFruit>().FruitType = type;
        fruit.GetComponent<CookingFruit>().GravityModifier = TimeScale;

        GameObject subFruit = CreateFruitFromType(type);
        subFruit.transform.parent = fruit.transform;
        subFruit.transform.localPosition = Vector3.zero;

        // The angle is measured from +x, so 60 degrees gives (0.5, 0.866). Right-side launches
        // mirror x so that both sides aim toward the centre.
        Vector3 direction = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
        direction.Normalize();
        if (position == ShootPosition.Right)
            direction.x *= -1;

        // The launch impulse shrinks with TimeScale, and the fruit also receives TimeScale as its
        // GravityModifier.
        fruit.rigidbody.AddForce(direction * strength * TimeScale, ForceMode.Impulse);
        fruit.rigidbody.AddTorque(Random.Range(0.2f, 2f), Random.Range(0.2f, 2f), Random.Range(0.2f, 2f), ForceMode.Impulse);
        fruit.rigidbody.useGravity = false;
    }

    /// <summary>
    /// Wheat is not listed and comes from the fallback, as does any type without a case.
    /// </summary>
    private GameObject CreateFruitFromType(FruitType type)
    {
        switch (type)
        {
            case FruitType.Carrot:
                return (GameObject)Instantiate(CarrotPrefab);
            case FruitType.Corn:
                return (GameObject)Instantiate(CornPrefab);
            case FruitType.Potato:
                return (GameObject)Instantiate(PotatoPrefab);
            case FruitType.Pumpkin:
                return (GameObject)Instantiate(PumpkinPrefab);
            case FruitType.Salad:
                return (GameObject)Instantiate(SaladPrefab);
            case FruitType.SugarBeet:
                return (GameObject)Instantiate(SugarBeetPrefab);
            case FruitType.Tomato:
                return (GameObject)Instantiate(TomatoPrefab);
            case FruitType.Egg:
                return (GameObject)Instantiate(EggPrefab);
            case FruitType.Apple:
                return (GameObject)Instantiate(ApplePrefab);
        }
        return (GameObject)Instantiate(WheatPrefab);
    }

    /// <summary>
    /// Any type without a case, Wheat included, maps to ItemType.Wheat.
    /// </summary>
    private ItemType GetItemTypeFromFruitType(FruitType type)
    {
        switch(type)
        {
            case FruitType.Apple: return ItemType.Apple;
            case FruitType.Carrot: return ItemType.Karot;
            case FruitType.Corn: return ItemType.Corn;
            case FruitType.Egg: return ItemType.Egg;
            case FruitType.Potato: return ItemType.Potatoes;
            case FruitType.Pumpkin: return ItemType.Pumpkin;
            case FruitType.Salad: return ItemType.Salat;
            case FruitType.SugarBeet: return ItemType.Zuckerrueben;
            case FruitType.Tomato: return ItemType.Tomaten;
        }
        return ItemType.Wheat;
    }

    /// <summary>
    /// Returns -1 when the ingredient is not in the dish; OnFruitCached calls this only after
    /// IsValidFruit succeeds.
    /// </summary>
    private int GetIndexFromFruitType(FruitType type)
    {
        for (int i = 0; i < CurrentDish.States.Length; i++)
            if (CurrentDish.States[i].Ingredient == GetItemTypeFromFruitType(type))
                return i;
        
        return -1;
    }

    private bool IsValidFruit(FruitType type)
    {
        foreach (DishState s in CurrentDish.States)
            if (s.Ingredient == GetItemTypeFromFruitType(type))
                return true;

        return false;
    }

    public int GetNumberOfFruitsCached(int index)
    {
        return NumberOfFruitsCached[index];
    }

    public bool IsFruitFinished(int index)
    {
        // Uses exact equality; counts rise only by one, and only while below this limit, in
        // OnFruitCached.
        return NumberOfFruitsCached[index] == CurrentLevel.NumberOfFruitsPerType;
    }

    /// <summary>
    /// Returns a float so that the Progress division in OnFruitCached is not integer division.
    /// </summary>
    private float GetTotalNumberOfFruitsCached()
    {
        float count = 0;
        for (int i = 0; i < NumberOfFruitsCached.Length; i++)
            count += NumberOfFruitsCached[i];
        return count;
    }

    public void OnFruitCached(FruitType type)
    {
        if (IsValidFruit(type))
        {
            int index = GetIndexFromFruitType(type);
            if (!IsFruitFinished(index))
            {
                NumberOfFruitsCached[index] += 1;
                // Progress is the total caught over the total needed: with 3 states and 5 per
                // type, 9 caught gives 9/15 = 0.6.
                Progress = GetTotalNumberOfFruitsCached() / (CurrentLevel.NumberOfFruitsPerType * CurrentDish.States.Length);
            }
        }
        else
        {
            // The same wrong type is ignored if it arrives within one second of the last; a
            // different wrong type is always recorded.
            if (LastWrongFruitType != type || Time.time - LastWrongFruitTime > 1f)
            {
                WrongFruits.Add(type);
                GameGui.OnWrongFruitAdded(GetItemTypeFromFruitType(type));
                LastWrongFruitType = type;
                LastWrongFruitTime = Time.time;
                // The third recorded wrong fruit fails the game.
                if (WrongFruits.Count >= 3)
                    OnFail();
            }
        }

        // The exact float comparison works because the counts cap at the per-type limit, making
        // the final ratio n/n.
        if (Progress == 1f)
        {
            OnEndGame();
        }
    }

    public float GetTimeForStars(int stars)
    {
        // Any value other than 3 returns the two-star threshold.
        if (stars == 3)
            return CurrentDish.TimeNeededFor3Stars;
        return CurrentDish.TimeNeededFor2Stars;
    }
    public int CalculateStarsReceived()
    {
        // Thresholds are inclusive and compared against TimePassed, so a lower time earns more
        // stars.
        if (GetTimePassed() <= CurrentDish.TimeNeededFor3Stars)
            return 3;
        if (GetTimePassed() <= CurrentDish.TimeNeededFor2Stars)
            return 2;
        return 1;
    }

    public float GetCookingTimeForStars(int stars)
    {
        if(stars == 3)
            return CurrentDish.CookingTime3Stars;
        if (stars == 2)
            return CurrentDish.CookingTime2Stars;
        return CurrentDish.CookingTime1Stars;
    }

    public void OnWholeFruitMissed(FruitType type)
    {
        // Only misses of ingredients that the dish uses count toward the speed penalty in
        // UpdateTimeScale.
        if (IsValidFruit(type))
        {
            WholeFruitsMissed += 1;
        }
    }

    private void OnFail()
    {
        isFinished = true;
        isPaused = true;
        isFailed = true;
        GetComponent<CookingGameEndScreen>().enabled = true;
        // Resetting TimeScale means later shots or reads see the normal speed.
        TimeScale = 1f;
    }

    private void OnEndGame()
    {
        float cookingTimeForStars = GetCookingTimeForStars(CalculateStarsReceived());
        // Saves the first result, and afterwards only a lower cooking time, keeping the best
        // value.
        if (!Settings.HasKey("CookingGameTime") || cookingTimeForStars < Settings.GetFloat("CookingGameTime", 0f))
            Settings.SetFloat("CookingGameTime", cookingTimeForStars);

        isFinished = true;
        isPaused = true;
        isFailed = false;
        
        GetComponent<CookingGameEndScreen>().enabled = true;
        TimeScale = 1f;
    }
}
