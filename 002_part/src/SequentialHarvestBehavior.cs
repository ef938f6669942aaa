/*
 * Runs a repeating production cycle as a state machine over ProductionState: None, WaitingRecipes,
 * Producing, WaitingCollect, Collecting, then back to None through NewCycle. SetSlotRecipe and
 * DoneSelectingRecipes set the inputs, and AccelerateProduction and Collect raise flags. Each
 * state has a coroutine that polls these values every frame and moves on when they change.
 * Production progress is measured against GameManager.Instance.CurrentTime rather than frame time,
 * so time passes even while no coroutine runs. Every step is announced with BroadcastMessage to
 * this object and its children. Save and Load persist the fields UpdateState needs to restart the
 * coroutine for the current state.
 */
using UnityEngine;
using System.Collections;


[AddComponentMenu("Game/Sequential Harvest Behavior")]
public class SequentialHarvestBehavior : BehaviorBase
{
  /// <summary>
  /// Phases in cycle order; the value is saved and decides which coroutine UpdateState restarts.
  /// </summary>
  public enum ProductionState
  {
    None,
    WaitingRecipes,
    Producing,
    WaitingCollect,
    Collecting
  }

  public HarvestRecipeList	_recipes;
  /// <summary>
  /// Slot count set in the inspector; Awake sizes _productionRecipeSlots from it, and a null entry
  /// is an empty slot.
  /// </summary>
  public int 				_numProductionSlots;
  
  protected HarvestRecipe[]	_productionRecipeSlots;
  protected int				_numFilledSlots;
  protected bool			_doneSelectingSlots;
  
  /// <summary>
  /// Totals recomputed from the filled slots by UpdateTotals.
  /// </summary>
  protected Cost				_totalCost;
  protected System.TimeSpan	_totalTime;
  protected Reward			_totalReward;
  protected Cost			 	_totalCostToAccelerateProduction;

  /// <summary>
  /// _productionStartTime anchors overall progress and _lastRecipeStartTime the current recipe's
  /// progress; _curProductionSlot is the slot now producing and _numProducedSlots counts finished
  /// recipes.
  /// </summary>
  protected System.DateTime	_productionStartTime;
  protected System.DateTime	_lastRecipeStartTime;
  protected int				_curProductionSlot;
  protected int				_numProducedSlots;
  
  protected System.DateTime	_collectStartTime;
  
  protected ProductionState	_productionState;
  protected bool			_accelerateProduction;

  protected bool			_collect;

  #region Properties

  public HarvestRecipe[] ProductionRecipeSlots
  {
    get { return _productionRecipeSlots; }
  }

  public int CurrentProductionSlot
  {
    get { return _curProductionSlot; }
  }

  public ProductionState CurrentProductionState
  {
    get { return _productionState; }
  }

  public bool AcceleratedProduction
  {
    get { return _accelerateProduction; }
  }

  public HarvestRecipeList Recipes
  {
    get { return _recipes; }
  }

  public int NumProductionSlots
  {
    get { return _numProductionSlots; }
  }

  public float CurrentRecipePercentage { get; protected set; }
  public System.TimeSpan CurrentRecipeRemaining { get; protected set; }

  public HarvestRecipe CurrentRecipe
  {
    // No null check; valid once StartProduction has moved _curProductionSlot to a filled slot.
    get { return _productionRecipeSlots[_curProductionSlot]; }
  }

  public Cost TotalCost { get { return _totalCost; } }
  public int NumFilledSlots { get { return _numFilledSlots; } }
  public Reward TotalReward { get { return _totalReward; } }
  public System.TimeSpan TotalTime { get { return _totalTime; } }
  public Cost TotalCostToAccelerateProduction { get { return _totalCostToAccelerateProduction; } }

  #endregion

  protected override void Awake()
  {
    base.Awake();
    // Must run before SetSlotRecipe or Load, which write into this array.
    _productionRecipeSlots = new HarvestRecipe[_numProductionSlots];
  }

  void NewCycle()
  {
    _productionState = ProductionState.None;
    // Inherited counter, raised once per finished cycle before the state machine restarts from
    // None.
    ++_numberOfCycles;
    UpdateState();
  }

  protected override bool UpdateState()
  {
    // When the base class handles the update this returns at once. Otherwise the switch restarts
    // the coroutine for the current state, which is how a state restored by Load resumes.
    if(base.UpdateState()) { return true; }
    UpdateTotals();

    switch(_productionState)
    {
    case ProductionState.None:
        StartWaitForRecipes();
        break;

    case ProductionState.WaitingRecipes:
        StartCoroutine(DoWaitForRecipes());
        break;

    case ProductionState.Producing:
        StartCoroutine(DoProduction());
        break;

    case ProductionState.WaitingCollect:
        StartCoroutine(DoWaitCollect());
        break;

    case ProductionState.Collecting:
        StartCoroutine(DoCollecting());
        break;
    }
    return true;
  }

  #region Process

  protected void UpdateTotals()
  {
    _totalCost = new Cost(false);
    _totalTime = new System.TimeSpan();
    _totalReward = new Reward(false);
    _totalCostToAccelerateProduction = new Cost(false);

    _numFilledSlots = 0;
    for(int i=0; i<_numProductionSlots; ++i)
    {
      HarvestRecipe recipe = _productionRecipeSlots[i];

      if(recipe != null)
      {
        _totalCost += recipe.Cost;
        _totalTime += recipe.TimeToProduce;
        _totalReward += recipe.Reward;

        // Acceleration cost counts only the current and later slots. Example: filled slots 0 and 1
        // with accelerate costs 3 and 5, and current slot 1, give a total of 5.
        if(i >= CurrentProductionSlot)
        {
          _totalCostToAccelerateProduction += recipe.CostToAccelerate;
        }
        
        ++_numFilledSlots;
      }
    }
  }

  public void StartWaitForRecipes()
  {
    // Clear the recipe list and wait for new recipes
    for(int i=0; i<_numProductionSlots; ++i) { _productionRecipeSlots[i] = null; }
    _productionState = ProductionState.WaitingRecipes;
    // Resetting this makes DoWaitForRecipes wait again for DoneSelectingRecipes.
    _doneSelectingSlots = false;
    _numFilledSlots = 0;
    UpdateTotals();

    // Do the coroutine
    StartCoroutine(DoWaitForRecipes());

    BroadcastMessage("OnWaitForRecipesStarted", SendMessageOptions.DontRequireReceiver);
  }

  public void SetSlotRecipe(int slot, HarvestRecipe recipe)
  {
    _productionRecipeSlots[slot] = recipe;
    UpdateTotals();
  }
  
  public HarvestRecipe GetRecipeOnSlot (int slot)
  {
	return _productionRecipeSlots [slot];
  }

  public void DoneSelectingRecipes()
  {
    // Committing with every slot empty is ignored, so DoWaitForRecipes keeps waiting until at
    // least one slot is filled.
    if(_numFilledSlots > 0) { _doneSelectingSlots = true; }
  }

  protected IEnumerator DoWaitForRecipes()
  {
    while(!_doneSelectingSlots)
    {
      BroadcastMessage("OnWaitForRecipesProgress", SendMessageOptions.DontRequireReceiver);
      yield return null;
    }

    // Keeps production from starting twice: when two waits run, for example one from
    // StartWaitForRecipes and one from UpdateState, the first to finish changes the state and the
    // other stops here.
    if(_productionState != ProductionState.WaitingRecipes) { yield break; }
    BroadcastMessage("OnWaitForRecipesCompleted", SendMessageOptions.DontRequireReceiver);
    StartProduction();
  }

  protected void StartProduction()
  {
    _productionState = ProductionState.Producing;

    _productionStartTime = GameManager.Instance.CurrentTime;
    _lastRecipeStartTime = GameManager.Instance.CurrentTime;

    // Reorder the list
    for(int i=0; i<NumProductionSlots; ++i)
    {
      // Compacts recipes toward the front by moving the nearest later recipe into each empty slot.
      // Example: [empty, A, empty, B] becomes [A, B, empty, empty]. Each move goes through
      // SetSlotRecipe, which recomputes the totals.
      if(GetRecipeOnSlot(i) == null && i+1 < NumProductionSlots)
      {
        for(int j=i+1; j<NumProductionSlots; ++j)
        {
          if(GetRecipeOnSlot(j) != null)
          {
            SetSlotRecipe(i, GetRecipeOnSlot(j));
            SetSlotRecipe(j, null);
            break;
          }
        }
      }
    }
    
    _curProductionSlot = 0;
    // Skips to the first filled slot; this relies on at least one filled slot, which
    // DoneSelectingRecipes requires.
    while(_productionRecipeSlots[_curProductionSlot] == null) { ++_curProductionSlot; }
    
    _numProducedSlots = 0;
    _accelerateProduction = false;
    UpdateTotals();

    BroadcastMessage("OnProductionStarted", SendMessageOptions.DontRequireReceiver);

    // Fire the current recipe started event
    CurrentRecipePercentage = 0.0f;
    CurrentRecipeRemaining = CurrentRecipe.TimeToProduce;
    BroadcastMessage("OnProductionRecipeStarted", _curProductionSlot, SendMessageOptions.DontRequireReceiver);

    StartCoroutine(DoProduction());
  }

  public void AccelerateProduction()
  {
    _accelerateProduction = true;
  }

  protected IEnumerator DoProduction()
  {
    // Overall progress compares clock time since the start with the sum of all recipe times, so
    // time spent away still counts. Example: recipes of 10 s and 20 s give _totalTime 30 s, and at
    // 12 s elapsed CurrentRemaining is 18 s.
    var elapsed = GameManager.Instance.CurrentTime - _productionStartTime;
    while(elapsed < _totalTime)
    {
      // Check percentage completed...
      CurrentPercentage = Mathf.Clamp01(Utils.TimeSpanPercent(elapsed, _totalTime));
      CurrentRemaining = _totalTime - elapsed;

      // Handle the production of each slot
      if(_numProducedSlots < _numFilledSlots)
      {
        // Per-recipe progress counts from _lastRecipeStartTime. Example: if the 10 s recipe is
        // found finished at 12 s, the next filled slot becomes current and its timer starts at 12
        // s, not at 10 s. At most one recipe completes per pass of the loop.
        var currentElapsed = GameManager.Instance.CurrentTime - _lastRecipeStartTime;
        CurrentRecipePercentage = Mathf.Clamp01(Utils.TimeSpanPercent(currentElapsed, CurrentRecipe.TimeToProduce));
        CurrentRecipeRemaining = CurrentRecipe.TimeToProduce - currentElapsed;

        // Handle progression of the slots...
        if(currentElapsed > CurrentRecipe.TimeToProduce)
        {
          // Trigger an event that a recipe production has been completed
          BroadcastMessage("OnProductionRecipeCompleted", _curProductionSlot, SendMessageOptions.DontRequireReceiver);
          ++_numProducedSlots;

          // If there are still filled slots, update the produce time slots
          if(_numProducedSlots < _numFilledSlots)
          {
            ++_curProductionSlot;
            while(_productionRecipeSlots[_curProductionSlot] == null) { ++_curProductionSlot; }
            _lastRecipeStartTime = GameManager.Instance.CurrentTime;
            CurrentRecipePercentage = 0.0f;
            CurrentRecipeRemaining = CurrentRecipe.TimeToProduce;

            UpdateTotals();

            BroadcastMessage("OnProductionRecipeStarted", _curProductionSlot, SendMessageOptions.DontRequireReceiver);
          }
        }
      }

      // Acceleration leaves the loop once DoAcceleratedProduction has reported full progress; the
      // remaining recipes then get no completion message.
      if(_accelerateProduction)
      {
        yield return StartCoroutine(DoAcceleratedProduction(CurrentPercentage));
        break;
      }
      else
      {
        BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
      }

      yield return null;

      elapsed = GameManager.Instance.CurrentTime - _productionStartTime;
    }

    // The last recipe ends with the production
    if(!_accelerateProduction && _numProducedSlots < _numFilledSlots)
    {
      // The loop ends on total time, which can arrive before the per-recipe check fires for the
      // last recipe, so that recipe is completed here.
      CurrentRecipePercentage = 1.0f;
      CurrentRecipeRemaining = System.TimeSpan.Zero;
      BroadcastMessage("OnProductionRecipeCompleted", _curProductionSlot, SendMessageOptions.DontRequireReceiver);
      ++_numProducedSlots;
    }

    BroadcastMessage("OnProductionCompleted", SendMessageOptions.DontRequireReceiver);
    StartWaitCollect();
  }

  /// <summary>
  /// Sets progress to complete in a single step and broadcasts it once.
  /// </summary>
  protected IEnumerator DoAcceleratedProduction(float startPercent)
  {
    // Just set the percentage to one...
    CurrentPercentage = 1.0f;
    CurrentRemaining = System.TimeSpan.Zero;

    BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
    yield break;
  }

  protected void StartWaitCollect()
  {
    // Clearing the flag makes DoWaitCollect wait for a fresh Collect call.
    _collect = false;
    _productionState = ProductionState.WaitingCollect;
    _collectStartTime = GameManager.Instance.CurrentTime;
    StartCoroutine(DoWaitCollect());

    BroadcastMessage("OnCollectWaitStarted", SendMessageOptions.DontRequireReceiver);
  }

  public void Collect()
  {
    _collect = true;
  }

  protected IEnumerator DoWaitCollect()
  {
    while(!_collect)
    {
      BroadcastMessage("OnCollectWaitProgress", SendMessageOptions.DontRequireReceiver);

      yield return null;
    }

    BroadcastMessage("OnCollectWaitCompleted", SendMessageOptions.DontRequireReceiver);
    StartCollecting();
  }

  protected void StartCollecting()
  {
    BroadcastMessage("OnCollectStart", SendMessageOptions.DontRequireReceiver);
    StartCoroutine(DoCollecting());
    // State is set after StartCoroutine, and by then the coroutine has already run up to its first
    // yield.
    _productionState = ProductionState.Collecting;
  }

  protected IEnumerator DoCollecting()
  {
    // Hmmm most likely this should just be 100% to 0
    float timer = 0.0f;
    // Collecting is a fixed one-second progress animation driven by Time.deltaTime, separate from
    // the production clock.
    float totalTimer = 1.0f;

    while(timer < totalTimer)
    {
      timer += Time.deltaTime;
      CurrentPercentage = Mathf.Clamp01(timer / totalTimer);
      CurrentRemaining = System.TimeSpan.Zero;

      BroadcastMessage("OnCollectProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);

      yield return null;
    }

    // Spawn the reward
    BroadcastMessage("OnCollectCompleted", SendMessageOptions.DontRequireReceiver);
    
    // UI Reward
    foreach(HarvestRecipe recipe in _productionRecipeSlots)
      if(recipe != null)
        QuestManager.Instance.SendQuestEvent(QuestType.QuestHarvest, recipe.Name);
	// Runs after one quest event for each filled slot; it passes on the summed reward of all slots
	// as computed by UpdateTotals.
	NotifyReward(TotalReward);

    // Goes straight into the next cycle...
    NewCycle();
  }

  #endregion

  #region Message Handlers

  #region Persistent Storage

  public override void Save(SaveObject saveObject, SaveDocument document)
  {
    base.Save(saveObject, document);

    // Slots are saved by recipe name in slot order, with an empty string for an empty slot, so
    // Load can rebuild them through _recipes.
    SaveArray slotsObj = new SaveArray();
    for(int i = 0; i < _numProductionSlots; ++i)
    {
      var recipe = _productionRecipeSlots[i];
      slotsObj.Add(recipe != null ? recipe.Name : string.Empty);
    }

    saveObject["ProductionRecipeSlots"] = slotsObj;
    saveObject["ProductionStartTime"] = SaveUtils.SaveDateTime(_productionStartTime);
    saveObject["ProductionState"] = SaveUtils.SaveEnum(_productionState);
    saveObject["AccelerateProduction"] = _accelerateProduction;
    saveObject["CollectStartTime"] = SaveUtils.SaveDateTime(_collectStartTime);
    saveObject["Collect"] = _collect;
    saveObject["DoneSelectingSlots"] = _doneSelectingSlots;
    saveObject["LastRecipeStartTime"] = SaveUtils.SaveDateTime(_lastRecipeStartTime);
    saveObject["CurProductionSlot"] = _curProductionSlot;
    saveObject["NumProducedSlots"] = _numProducedSlots;
    saveObject["NumFilledSlots"] = _numFilledSlots;
  }

  public override void Load(SaveObject saveObject, SaveDocument document) 
  {
    base.Load(saveObject, document);

    // Saved entries beyond _numProductionSlots are skipped, and slots beyond the saved array keep
    // their current values.
    int i = 0;
    var slotsObj = (SaveArray)saveObject["ProductionRecipeSlots"];
    foreach(SaveString slot in slotsObj)
    {
      // Only numProductionSlots can be loaded
      if (i < _numProductionSlots)
        _productionRecipeSlots[i++] = !string.IsNullOrEmpty(slot) ? _recipes[slot] : null;
    }

    // Only data is restored here and no coroutine is started; the state resumes when UpdateState
    // next runs.
    _productionStartTime = SaveUtils.LoadDateTime(saveObject["ProductionStartTime"]);
    _productionState = SaveUtils.LoadEnum<ProductionState>(saveObject["ProductionState"]);
    _accelerateProduction = saveObject["AccelerateProduction"];
    _collectStartTime = SaveUtils.LoadDateTime(saveObject["CollectStartTime"]);
    _collect = saveObject["Collect"];
    _doneSelectingSlots = saveObject["DoneSelectingSlots"];
    _lastRecipeStartTime = SaveUtils.LoadDateTime(saveObject["LastRecipeStartTime"]);
    _curProductionSlot = saveObject["CurProductionSlot"];
    _numProducedSlots = saveObject["NumProducedSlots"];
    _numFilledSlots = saveObject["NumFilledSlots"];
  }


  #endregion

  #endregion
}
