using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Provides the state and behavior for a multi-lane harvest.
/// </summary>
[AddComponentMenu("Game/Simultaneous Harvest Behavior")]
public class SimultaneousHarvestBehavior : BehaviorBase
{
	/// <summary>
	/// The production state enumeration.
	/// </summary>
	public enum ProductionState
	{
		/// <summary>
		/// Nothing.
		/// </summary>
		None,
		/// <summary>
		/// Waiting for the player to select a production slot.
		/// </summary>
		WaitingRecipes,
		/// <summary>
		/// Running production.
		/// </summary>
		Producing,
		/// <summary>
		/// Waiting for the player to collect.
		/// </summary>
		WaitingCollect,
		/// <summary>
		/// Playing the collect animation.
		/// </summary>
		Collecting
	}

	/// <summary>
	/// The recipes that can be produced.
	/// </summary>
	public HarvestRecipeList _recipes = null;

	/// <summary>
	/// The number of production slots
	/// </summary>
	public int _numProductionSlots;

	/// <summary>
	/// The recipes that are in the active slots.
	/// </summary>
	protected HarvestRecipe[] _productionRecipeSlots = null;

	/// <summary>
	/// The number of slots in use.
	/// </summary>
	protected int _numFilledSlots = 0;

	/// <summary>
	/// Is the player done selecting recipes?
	/// </summary>
	protected bool _doneSelectingSlots = false;

	/// <summary>
	/// Is the player done selecting recipes for the slot?
	/// </summary>
	protected bool[] _doneSelectingRecipe = null;

	/// <summary>
	/// The total cost.
	/// </summary>
	protected Cost[] _totalCost = null;

	/// <summary>
	/// The total time.
	/// </summary>
	protected TimeSpan[] _totalTime = null;

	/// <summary>
	/// The total rewards.
	/// </summary>
	protected Reward[] _totalReward = null;

	/// <summary>
	/// The total cost to accelerate.
	/// </summary>
	protected Cost[] _totalCostToAccelerateProduction = null;

	/// <summary>
	/// The total cost to accelerate.
	/// </summary>
	protected Cost _costToAccelerateAll = null;

	/// <summary>
	/// The percentage [0..1].
	/// </summary>
	protected float[] _slotPercentage = null;
	/// <summary>
	/// The percentage [0..1].
	/// </summary>
	public float[] SlotPercentage { get { return _slotPercentage; } }

	/// <summary>
	/// The time remaining.
	/// </summary>
	protected TimeSpan[] _slotRemaining = null;
	/// <summary>
	/// The time remaining.
	/// </summary>
	public TimeSpan[] SlotRemaining { get { return _slotRemaining; } }

	/// <summary>
	/// The current cost to accelerate.
	/// </summary>
	public Cost CostToAccelerateAll { get { return _costToAccelerateAll; } }


	/// <summary>
	/// The time (in gameticks) that we started producing.
	/// </summary>
	protected DateTime[] _productionStartTime = null;

	/// <summary>
	/// The time (in gameticks) when we last started a recipe.
	/// </summary>
	protected DateTime[] _lastRecipeStartTime = null;

	/// <summary>
	/// Gets or sets the currently active recipes.
	/// </summary>
	/// <value>
	/// The recipes.
	/// </value>
	public HarvestRecipe[] ProductionRecipeSlots { get { return _productionRecipeSlots; } }

	/// <summary>
	/// The current production slot we are on.
	/// </summary>
	protected int _curProductionSlot = 0;

	/// <summary>
	/// The number of slots we have finished producing.
	/// </summary>
	protected int _numProducedSlots = 0;

	public int CurrentProductionSlot { get { return _curProductionSlot; } }

	/// <summary>
	/// The time (in gameticks) that we started collecting.
	/// </summary>
	protected DateTime[] _collectStartTime = null;

	public float CurrentRecipePercentage { get; protected set; }

	public TimeSpan CurrentRecipeRemaining { get; protected set; }

	/// <summary>
	/// The current production state.
	/// </summary>
	protected ProductionState[] _productionState = null;

	/// <summary>
	/// Gets the state of the current production.
	/// </summary>
	/// <value>
	/// The state of the current production.
	/// </value>
	public ProductionState[] CurrentProductionState { get { return _productionState; } }

	/// <summary>
	/// Gets the current recipe.
	/// </summary>
	/// <value>
	/// The current recipe.
	/// </value>
	public HarvestRecipe CurrentRecipe { get { return _productionRecipeSlots[_curProductionSlot]; } }

	/// <summary>
	/// The accelerate production slots.
	/// </summary>
	protected bool[] _accelerateProduction = null;

	/// <summary>
	/// Gets the accelerate production.
	/// </summary>
	/// <value>
	/// The accelerate production.
	/// </value>
	public bool[] AcceleratedProduction { get { return _accelerateProduction; } }

	/// <summary>
	/// Gets the total cost.
	/// </summary>
	/// <value>
	/// The total cost.
	/// </value>
	public Cost[] TotalCost { get { return _totalCost; } }

	/// <summary>
	/// Gets the list of recipes.
	/// </summary>
	/// <value>
	/// The recipe list.
	/// </value>
	public HarvestRecipeList Recipes { get { return _recipes; } }

	/// <summary>
	/// Gets the number of filled slots.
	/// </summary>
	/// <value>
	/// The number of filled slots.
	/// </value>
	public int NumFilledSlots { get { return _numFilledSlots; } }

	/// <summary>
	/// The collect slots.
	/// </summary>
	protected bool[] _collect = null;

	/// <summary>
	/// Gets the total reward.
	/// </summary>
	/// <value>
	/// The total reward.
	/// </value>
	public Reward[] TotalReward { get { return _totalReward; } }

	/// <summary>
	/// Gets the total time.
	/// </summary>
	/// <value>
	/// The total time.
	/// </value>
	public TimeSpan[] TotalTime { get { return _totalTime; } }

	/// <summary>
	/// Gets the total cost to accelerate production.
	/// </summary>
	/// <value>
	/// The total cost to accelerate production.
	/// </value>
	public Cost[] TotalCostToAccelerateProduction { get { return _totalCostToAccelerateProduction; } }

	/// <summary>
	/// Gets the number of production slots.
	/// </summary>
	/// <value>
	/// The number of production slots.
	/// </value>
	public int NumProductionSlots { get { return _numProductionSlots; } }

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		_numFilledSlots = 0;
		_doneSelectingRecipe = new bool[_numProductionSlots];

		_productionState = new ProductionState[_numProductionSlots];
		for (int i = 0; i < _productionState.Length; i++)
		{
			_productionState[i] = ProductionState.None;
		}

		_productionStartTime = new DateTime[_numProductionSlots];
		_lastRecipeStartTime = new DateTime[_numProductionSlots];

		_accelerateProduction = new bool[_numProductionSlots];

		_totalCost = new Cost[_numProductionSlots];
		_totalTime = new TimeSpan[_numProductionSlots];
		_totalReward = new Reward[_numProductionSlots];
		_totalCostToAccelerateProduction = new Cost[_numProductionSlots];

		_slotPercentage = new float[_numProductionSlots];
		_slotRemaining = new TimeSpan[_numProductionSlots];

		_productionRecipeSlots = new HarvestRecipe[_numProductionSlots];

		_collectStartTime = new DateTime[_numProductionSlots];

		_collect = new bool[_numProductionSlots];
	}

	/// <summary>
	/// Start a new production cycle.
	/// </summary>
	private void NewCycleForSlot(int slot)
	{
		_productionState[slot] = ProductionState.None;
		UpdateStateForSlot(slot);
	}

	protected void UpdateStateForSlot(int slot)
	{
		UpdateValuesForSlot(slot);

		switch (_productionState[slot])
		{
			case ProductionState.None:
				StartWaitForRecipe(slot);
				break;
			case ProductionState.WaitingRecipes:
				StartCoroutine(DoWaitForRecipe(slot));
				break;
			case ProductionState.Producing:
				StartCoroutine(DoProductionForSlot(slot));
				break;
			case ProductionState.WaitingCollect:
				StartCoroutine(DoWaitCollectForSlot(slot));
				break;
			case ProductionState.Collecting:
				StartCoroutine(DoCollectingForSlot(slot));
				break;
		}

	}

	/// <summary>
	/// Update the behavior.
	/// </summary>
	protected override bool UpdateState()
	{
		if (base.UpdateState())
		{
			return true;
		}

		for (int i = 0; i < _productionState.Length; i++)
		{
			UpdateValuesForSlot(i);

			switch (_productionState[i])
			{
				case ProductionState.None:
					StartWaitForRecipe(i);
					break;
				case ProductionState.WaitingRecipes:
					StartCoroutine(DoWaitForRecipe(i));
					break;
				case ProductionState.Producing:
					StartCoroutine(DoProductionForSlot(i));
					break;
				case ProductionState.WaitingCollect:
					StartCoroutine(DoWaitCollectForSlot(i));
					break;
				case ProductionState.Collecting:
					StartCoroutine(DoCollectingForSlot(i));
					break;
			}
		}


		return true;
	}

	protected void UpdateValuesForSlot(int slot)
	{
		_numFilledSlots = 0;
		foreach (HarvestRecipe recipe in _productionRecipeSlots) { if (recipe != null) _numFilledSlots++; }

		HarvestRecipe currentRecipe = _productionRecipeSlots[slot];

		if (currentRecipe != null)
		{
			_totalCost[slot] = currentRecipe.Cost;
			_totalTime[slot] = currentRecipe.TimeToProduce;
			_totalReward[slot] = currentRecipe.Reward;
			_totalCostToAccelerateProduction[slot] = currentRecipe.CostToAccelerate;
		}

		if (_numFilledSlots > 1)
		{
			_costToAccelerateAll = new Cost(false);
			for (int i = 0; i < _numProductionSlots; i++)
			{
				if (_productionRecipeSlots[i] != null) _costToAccelerateAll += _productionRecipeSlots[i].CostToAccelerate;
			}
		}
		else
		{
			_costToAccelerateAll = new Cost(false);
		}
	}

	protected void UpdateTotals()
	{

	}

	//PRODUCTION
	//==========

	public void StartWaitForRecipe(int slot)
	{
		//reset our total recipe
		_productionRecipeSlots[slot] = null;
		_productionState[slot] = ProductionState.WaitingRecipes;
		_doneSelectingRecipe[slot] = false;

		UpdateValuesForSlot(slot);

		StartCoroutine(DoWaitForRecipe(slot));
		BroadcastMessage("OnWaitForRecipesStarted", SendMessageOptions.DontRequireReceiver);
	}

	public void StartWaitForRecipes()
	{

	}

	/// <summary>
	/// Set the recipe for a given slot.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="recipe">Recipe.</param>
	public void SetSlotRecipe(int slot, HarvestRecipe recipe)
	{
		_productionRecipeSlots[slot] = recipe;
		UpdateValuesForSlot(slot);
	}

	/// <summary>
	/// Gets the recipe in a given slot.
	/// </summary>
	/// <returns>The recipe on the slot, or null if no recipe.</returns>
	/// <param name="slot">Slot.</param>
	public HarvestRecipe GetRecipeOnSlot(int slot)
	{
		return _productionRecipeSlots[slot];
	}

	/// <summary>
	/// Finish selecting a recipe for a slot.
	/// </summary>
	/// <param name="slot">Slot.</param>
	public void DoneSelectingRecipeForSlot(int slot)
	{
		_doneSelectingRecipe[slot] = true;
	}

	public void DoneSelectingRecipes()
	{
		if (_numFilledSlots > 0)
		{
			_doneSelectingSlots = true;
		}
	}

	protected IEnumerator DoWaitForRecipe(int slot)
	{
		while (!_doneSelectingRecipe[slot])
		{
			BroadcastMessage("OnWaitForRecipesProgress", SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

		if (_productionState[slot] != ProductionState.WaitingRecipes) yield break;
		BroadcastMessage("OnWaitForRecipesCompleted", SendMessageOptions.DontRequireReceiver);

		StartProductionForSlot(slot);
	}

	protected void StartProductionForSlot(int slot)
	{
		_productionState[slot] = ProductionState.Producing;
		_productionStartTime[slot] = GameManager.Instance.CurrentTime;
		_lastRecipeStartTime[slot] = GameManager.Instance.CurrentTime;

		_accelerateProduction[slot] = false;

		UpdateValuesForSlot(slot);

		BroadcastMessage("OnProductionStarted", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DoProductionForSlot(slot));
	}

	protected void StartProduction()
	{

	}

	public void AccelerateProductionForSlot(int slot)
	{
		_accelerateProduction[slot] = true;
	}

	public void AccelerateProduction()
	{

	}

	protected IEnumerator DoProductionForSlot(int slot)
	{
		TimeSpan elapsed = (GameManager.Instance.CurrentTime - _productionStartTime[slot]);

		while (elapsed < _totalTime[slot])
		{
			_slotPercentage[slot] = Mathf.Clamp01(Utils.TimeSpanPercent(elapsed, _totalTime[slot]));
			_slotRemaining[slot] = _totalTime[slot] - elapsed;

			if (_accelerateProduction[slot])
			{
				yield return StartCoroutine(DoAcceleratedProductionForSlot(_slotPercentage[slot], slot));
				break;
			}
			else
			{
				BroadcastMessage("OnProductionProgress", slot, SendMessageOptions.DontRequireReceiver);
				yield return null;
			}

			elapsed = (GameManager.Instance.CurrentTime - _productionStartTime[slot]);
		}

		BroadcastMessage("OnProductionCompleted", SendMessageOptions.DontRequireReceiver);

		PopupManager.Instance.ShowEndShow(_productionRecipeSlots[slot].Text, _productionRecipeSlots[slot]._thumbImagePrefab, behavior: this, slot: slot);

		StartWaitCollectForSlot(slot);
	}

	protected IEnumerator DoAcceleratedProductionForSlot(float startPercent, int slot)
	{
		_slotPercentage[slot] = 1;
		_slotRemaining[slot] = TimeSpan.Zero;
		BroadcastMessage("OnProductionProgress", slot, SendMessageOptions.DontRequireReceiver);
		yield break;
	}

	//COLLECT
	//=======

	protected void StartWaitCollectForSlot(int slot)
	{
		_collect[slot] = false;
		_productionState[slot] = ProductionState.WaitingCollect;
		_collectStartTime[slot] = GameManager.Instance.CurrentTime;
		StartCoroutine(DoWaitCollectForSlot(slot));
		BroadcastMessage("OnCollectWaitStarted", SendMessageOptions.DontRequireReceiver);
	}

	protected void StartWaitCollect()
	{

	}

	public void CollectAll()
	{
		for (int i = 0; i < _numProductionSlots; i++)
		{
			if (CurrentProductionState[i] == ProductionState.WaitingCollect)
			{
				CollectSlot(i);
			}
		}
	}

	public void CollectSlot(int slot)
	{
		_collect[slot] = true;
	}

	public void Collect()
	{

	}

	protected IEnumerator DoWaitCollectForSlot(int slot)
	{
		while (!_collect[slot])
		{
			BroadcastMessage("OnCollectWaitProgress", SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

		BroadcastMessage("OnCollectWaitCompleted", SendMessageOptions.DontRequireReceiver);

		StartCollectingForSlot(slot);
	}

	protected void StartCollectingForSlot(int slot)
	{
		BroadcastMessage("OnCollectStart", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DoCollectingForSlot(slot));
		_productionState[slot] = ProductionState.Collecting;
	}

	protected IEnumerator DoCollectingForSlot(int slot)
	{
		float timer = 0;
		float totalTimer = 1.0f;

		while (timer < totalTimer)
		{
			timer += Time.deltaTime;
			_slotPercentage[slot] = Mathf.Clamp01(timer / totalTimer);
			_slotRemaining[slot] = TimeSpan.Zero;
			CurrentPercentage = _slotPercentage[slot];
			BroadcastMessage("OnCollectProgress", _slotPercentage[slot], SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

		BroadcastMessage("OnCollectCompleted", SendMessageOptions.DontRequireReceiver);

		QuestManager.Instance.SendQuestEvent(QuestType.QuestHarvest, _productionRecipeSlots[slot].Name);
		NotifyReward(TotalReward[slot]);

		NewCycleForSlot(slot);
	}

	/// <summary>
	/// Save the specified saveObject and document.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
	public override void Save(SaveObject saveObject, SaveDocument document)
	{
		base.Save(saveObject, document);

		SaveArray productionRecipeSlotsArr = new SaveArray();
		SaveArray productionStartTimeArr = new SaveArray();
		SaveArray productionStateArr = new SaveArray();
		SaveArray accelerateProductionArr = new SaveArray();
		SaveArray collectStartTimeArr = new SaveArray();
		SaveArray collectArr = new SaveArray();

		for (int i = 0; i < _numProductionSlots; i++)
		{
			HarvestRecipe hr = _productionRecipeSlots[i];
			productionRecipeSlotsArr.Add(hr != null ? hr.Name : string.Empty);

			DateTime ps = _productionStartTime[i];
			productionStartTimeArr.Add(SaveUtils.SaveDateTime(ps));

			ProductionState state = _productionState[i];
			productionStateArr.Add(SaveUtils.SaveEnum(state));

			bool accel = _accelerateProduction[i];
			accelerateProductionArr.Add(accel);

			DateTime cs = _collectStartTime[i];
			collectStartTimeArr.Add(SaveUtils.SaveDateTime(cs));

			bool col = _collect[i];
			collectArr.Add(col);
		}

		saveObject["ProductionRecipeSlotsArr"] = productionRecipeSlotsArr;
		saveObject["ProductionStartTimeArr"] = productionStartTimeArr;
		saveObject["ProductionStateArr"] = productionStateArr;
		saveObject["AccelerateProductionArr"] = accelerateProductionArr;
		saveObject["CollectStartTimeArr"] = collectStartTimeArr;
		saveObject["CollectArr"] = collectArr;
		saveObject["NumFilledSlotsArr"] = _numFilledSlots;
	}

	/// <summary>
	/// Load the specified saveObject and document.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
	public override void Load(SaveObject saveObject, SaveDocument document)
	{
		base.Load(saveObject, document);




		int productionRecipeSlotsArrCount = 0;
		SaveArray productionRecipeSlotsArr = saveObject["ProductionRecipeSlotsArr"] as SaveArray;
		if (productionRecipeSlotsArr != null)
		{
			foreach (SaveString productionRecipeSlot in productionRecipeSlotsArr)
			{
				if (productionRecipeSlotsArrCount < _numProductionSlots)
				{
					_productionRecipeSlots[productionRecipeSlotsArrCount++] = !string.IsNullOrEmpty(productionRecipeSlot) ?
						_recipes[productionRecipeSlot] : null;
				}

			}
		}

		int productionStartTimeArrCount = 0;
		SaveArray productionStartTimeArr = saveObject["ProductionStartTimeArr"] as SaveArray;
		if (productionStartTimeArr != null)
		{
			foreach (SaveNumber productionStartTimeSlot in productionStartTimeArr)
			{
				if (productionStartTimeArrCount < _numProductionSlots)
				{
					_productionStartTime[productionStartTimeArrCount++] = SaveUtils.LoadDateTime(productionStartTimeSlot);
				}
			}
		}


		int productionStateArrCount = 0;
		SaveArray productionStateArr = saveObject["ProductionStateArr"] as SaveArray;
		if (productionStateArr != null)
		{
			foreach (SaveString productionStateSlot in productionStateArr)
			{
				if (productionStateArrCount < _numProductionSlots)
				{
					_productionState[productionStateArrCount++] = SaveUtils.LoadEnum<ProductionState>(productionStateSlot.Value);
				}
			}
		}


		int accelerateProductionArrCount = 0;
		SaveArray accelerateProductionArr = saveObject["AccelerateProductionArr"] as SaveArray;
		if (accelerateProductionArr != null)
		{
			foreach (SaveBool accelerateProductionSlot in accelerateProductionArr)
			{
				if (accelerateProductionArrCount < _numProductionSlots)
				{
					_accelerateProduction[accelerateProductionArrCount++] = accelerateProductionSlot;
				}
			}
		}


		int collectStartTimeArrCount = 0;
		SaveArray collectStartTimeArr = saveObject["CollectStartTimeArr"] as SaveArray;
		if (collectStartTimeArr != null)
		{
			foreach (SaveNumber collectStartTimeSlot in collectStartTimeArr)
			{
				if (collectStartTimeArrCount < _numProductionSlots)
				{
					_collectStartTime[collectStartTimeArrCount++] = SaveUtils.LoadDateTime(collectStartTimeSlot);
				}
			}
		}


		int collectArrCount = 0;
		SaveArray collectArr = saveObject["CollectArr"] as SaveArray;
		if (collectArr != null)
		{
			foreach (SaveBool collectSlot in collectArr)
			{
				if (collectArrCount < _numProductionSlots)
				{
					_collect[collectArrCount++] = collectSlot;
				}
			}
		}

		_numFilledSlots = saveObject["NumFilledSlotsArr"];
	}

}
