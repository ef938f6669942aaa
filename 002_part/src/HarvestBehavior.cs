/*
 * Runs a repeating harvest cycle. It waits for a recipe, produces for the recipe's TimeToProduce
 * and then waits for collection. If collected in time, it plays the collection and pays the
 * recipe's reward; if the crop rots first, it waits for cleanup and cleans with no reward. Each
 * state has a coroutine that starts the next state itself, while Collect, Cleanup, SelectRecipe
 * and AccelerateProduction only set fields that those coroutines poll once per frame. Progress
 * goes out through the inherited CurrentPercentage and CurrentRemaining and is announced with
 * BroadcastMessage. Save stores the recipe by name along with the timestamps, and Load also
 * handles a saved recipe that the lookup no longer finds.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Game/Harvest Behavior")]
public class HarvestBehavior : BehaviorBase{

	public HarvestRecipeList _recipes;
	
	/// <summary>
	/// A cycle runs None, WaitingRecipe, Producing and WaitingCollect, then either Collecting, or
	/// WaitingCleanup and Cleaning when the harvest rots. Both branches end back at None.
	/// </summary>
	public enum ProductionState
	{
		None,
		WaitingRecipe,
		Producing,
		WaitingCollect,
		Collecting,
		WaitingCleanup,
		Cleaning,
	}

	protected HarvestRecipe _productionRecipe;
	protected DateTime _productionStartTime;
	/// <summary>
	/// Set when the wait for collection begins; rot time is measured from it.
	/// </summary>
	protected DateTime _collectStartTime;
	protected ProductionState _productionState = ProductionState.None;
	protected bool _accelerateProduction;
	protected bool _collect;
	/// <summary>
	/// Set by Cleanup and polled by DoWaitCleanup.
	/// </summary>
	protected bool _cleanup;

	public HarvestRecipeList Recipes
	{
		get
		{
			return _recipes;
		}
	}

	public HarvestRecipe ProductionRecipe
	{
		get
		{
			return _productionRecipe;
		}
	}

	public bool AcceleratedProduction
	{
		get
		{
			return _accelerateProduction;
		}
	}
	
	public bool Collected
	{
		get
		{
			return _collect;
		}
	}

	public Cost CostToAccelerateProduction
	{
		get
		{
			// Needs a selected recipe, because _productionRecipe is used without a null check.
			return _productionRecipe.CostToAccelerate;
		}
	}

	public ProductionState CurrentProductionState
	{
		get
		{
			return _productionState;
		}
	}
	
	private void NewCycle()
	{
		_productionState = ProductionState.None;
		_numberOfCycles++;
		UpdateState();
	}

	protected override bool UpdateState()
	{
		if(base.UpdateState())
		{
			return true;
		}
		
		switch(_productionState)
		{
		case ProductionState.None:
			StartWaitForRecipe();
			break;
		case ProductionState.WaitingRecipe:
			// Resumes a state restored by Load; Producing keeps the saved start time.
			StartCoroutine(DoWaitForRecipe());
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
		case ProductionState.WaitingCleanup:
			StartCoroutine(DoWaitCleanup());
			break;
		case ProductionState.Cleaning:
			StartCoroutine(DoCleaning());
			break;
		}
		
		return true;
	}

	protected void StartWaitForRecipe()
	{
		_productionState = ProductionState.WaitingRecipe;
		// Cleared so that the wait below lasts until SelectRecipe supplies a recipe.
		_productionRecipe = null;

		StartCoroutine(DoWaitForRecipe());

		BroadcastMessage("OnWaitRecipeStarted", SendMessageOptions.DontRequireReceiver);
	}

	public void SelectRecipe(string name)
	{
		// An empty name selects nothing, which keeps DoWaitForRecipe waiting. Any other name is
		// resolved through the recipe list's indexer.
		SelectRecipe(name != string.Empty ? _recipes[name] : null);
	}
	
	public void SelectRecipe(HarvestRecipe recipe)
	{
		// Choosing a recipe while waiting ends DoWaitForRecipe on its next frame.
		_productionRecipe = recipe;
	}

	public HarvestRecipe CurrentRecipe()
	{
		return _productionRecipe;
	}
	
	protected IEnumerator DoWaitForRecipe()
	{
		// wait for recipe selection
		while(_productionRecipe == null)
		{
			BroadcastMessage("OnWaitRecipeProgress", SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

		BroadcastMessage("OnWaitRecipeCompleted", SendMessageOptions.DontRequireReceiver);

		StartProduction();
	}
	
	protected void StartProduction()
	{
		_productionState = ProductionState.Producing;
		_productionStartTime = GameManager.Instance.CurrentTime;
		_accelerateProduction = false;
		BroadcastMessage("OnProductionStarted", SendMessageOptions.DontRequireReceiver);

		StartCoroutine(DoProduction());
	}
	
	public void AccelerateProduction()
	{
		_accelerateProduction = true;
	}

	protected IEnumerator DoProduction()
	{
		TimeSpan elapsed = GameManager.Instance.CurrentTime - _productionStartTime;
		
		// production loop
		if(_productionRecipe != null)
		{
			// With no recipe, the loop is skipped and production completes at once.
			while(elapsed < _productionRecipe.TimeToProduce)
			{
				// Example: a TimeToProduce of 2 hours with 30 minutes elapsed gives 0.25 and 1.5
				// hours remaining.
				CurrentPercentage = Utils.TimeSpanPercent(elapsed, _productionRecipe.TimeToProduce);
				CurrentRemaining = _productionRecipe.TimeToProduce - elapsed;
				
				if(_accelerateProduction)
				{
					// Acceleration fast-forwards from the current percentage over one second,
					// after which completion follows as usual.
					yield return StartCoroutine(DoAcceleratedProduction(CurrentPercentage));
					break;
				}
				
				BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
				yield return null;
				elapsed = GameManager.Instance.CurrentTime - _productionStartTime;
			}
		}
		
		BroadcastMessage("OnProductionCompleted", SendMessageOptions.DontRequireReceiver);

		StartWaitCollect();
	}
	
	protected IEnumerator DoAcceleratedProduction(float startPercent)
	{
		float timer = 0.0f;
		float totalTimer = 1.0f; // acceleration production animation length
		
		while(timer < totalTimer)
		{
			timer += Time.deltaTime;
			// Example: starting from 0.25, after 0.6 s of frames the value is 0.25 + 0.6 × 0.75 =
			// 0.7.
			CurrentPercentage = startPercent + (timer / totalTimer) * (1.0f - startPercent);
			CurrentRemaining = TimeSpan.Zero;
			BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

	}

	protected void StartWaitCollect()
	{
		_collect = false;
		_productionState = ProductionState.WaitingCollect;
		// The rot time in DoWaitCollect counts from this moment.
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
		// wait for timeout
		if(_productionRecipe.TimeToRot != TimeSpan.Zero)
		{
			TimeSpan elapsed = GameManager.Instance.CurrentTime - _collectStartTime;
			while(elapsed < _productionRecipe.TimeToRot)
			{
				// Here the percentage tracks rot, not production. A TimeToRot of 4 hours with 1
				// hour elapsed gives 0.25, with 3 hours remaining.
				CurrentPercentage = Mathf.Clamp01(Utils.TimeSpanPercent(elapsed, _productionRecipe.TimeToRot));
				CurrentRemaining = _productionRecipe.TimeToRot - elapsed;
				
				// Collection wins only if Collect arrives before the rot time. If the time has
				// already passed, for example after resuming much later, the loop never runs and
				// the harvest goes to cleanup.
				if(_collect)
				{
					BroadcastMessage("OnCollectWaitCompleted", SendMessageOptions.DontRequireReceiver);
					StartCollecting();
					yield break;
				}
				
				BroadcastMessage("OnCollectWaitProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
				yield return null;
				
				elapsed = GameManager.Instance.CurrentTime - _collectStartTime;
			}
			
			// After rotting, the collect flag is no longer read and no reward is paid.
			StartWaitCleanup();
		}
		else
		{
			// wait for collection
			while(!_collect)
			{
				BroadcastMessage("OnCollectWaitProgress", SendMessageOptions.DontRequireReceiver);
				yield return null;
			}
			BroadcastMessage("OnCollectWaitCompleted", SendMessageOptions.DontRequireReceiver);

			StartCollecting();
		}
	}
	
	protected void StartCollecting()
	{
		BroadcastMessage("OnCollectStart", SendMessageOptions.DontRequireReceiver);
		
		StartCoroutine(DoCollecting());

		// As with the first frame of DoCollecting above, the state becomes Collecting only after
		// StartCoroutine returns.
		_productionState = ProductionState.Collecting;
	}

	protected IEnumerator DoCollecting()
	{
		float timer = 0.0f;
		float totalTimer = 1.0f; // collection animation length
		
		while(timer < totalTimer)
		{
			timer += Time.deltaTime;
			CurrentPercentage = Mathf.Clamp01(timer / totalTimer);
			CurrentRemaining = TimeSpan.Zero;
			BroadcastMessage("OnCollectProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			yield return null;
		}
		
		BroadcastMessage("OnCollectCompleted", SendMessageOptions.DontRequireReceiver);

		// The quest event and the reward both come from the recipe, so it must still be set at
		// this point.
		QuestManager.Instance.SendQuestEvent(QuestType.QuestHarvest, _productionRecipe.Name);
		NotifyReward(_productionRecipe.Reward);
		NewCycle();
	}

	protected void StartWaitCleanup()
	{
		// Cleared so that a Cleanup flag left from an earlier cycle cannot skip this wait.
		_cleanup = false;
		_productionState = ProductionState.WaitingCleanup;

		StartCoroutine(DoWaitCleanup());
		BroadcastMessage("OnCleanupWaitStart", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Cleanup()
	{
		_cleanup = true;
	}

	protected IEnumerator DoWaitCleanup()
	{
		while(!_cleanup)
		{
			BroadcastMessage("OnCleanupWaitProgress", SendMessageOptions.DontRequireReceiver);
			yield return null;
		}
		
		BroadcastMessage("OnCleanupWaitCompleted", SendMessageOptions.DontRequireReceiver);

		StartCleaning();
	}
	
	protected void StartCleaning()
	{
		_productionState = ProductionState.Cleaning;
		
		StartCoroutine(DoCleaning());

		BroadcastMessage("OnCleaningStart", SendMessageOptions.DontRequireReceiver);
	}

	protected IEnumerator DoCleaning()
	{
		float timer = 0.0f;
		float totalTimer = 1.0f; // cleaning animation length
		
		while(timer < totalTimer)
		{
			timer += Time.deltaTime;
			CurrentPercentage = Mathf.Clamp01(timer / totalTimer);
			CurrentRemaining = TimeSpan.Zero;
			BroadcastMessage("OnCleaningProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			yield return null;
		}
		
		BroadcastMessage("OnCleaningCompleted", SendMessageOptions.DontRequireReceiver);

		// Cleaning ends the cycle without calling NotifyReward.
		NewCycle();
	}

	public override void Save(SaveObject saveObject, SaveDocument document)
	{
		base.Save(saveObject, document);

		// An empty string records that no recipe was selected.
		saveObject["ProductionRecipe"] = _productionRecipe != null ? _productionRecipe.Name : string.Empty;
		saveObject["ProductionStartTime"] = SaveUtils.SaveDateTime(_productionStartTime);
		saveObject["ProductionState"] = SaveUtils.SaveEnum<ProductionState>(_productionState);
		saveObject["AccelerateProduction"] = _accelerateProduction;
		saveObject["CollectStartTime"] = SaveUtils.SaveDateTime(_collectStartTime);
		saveObject["Collect"] = _collect;
		saveObject["Cleanup"] = _cleanup;
	}
	
	public override void Load(SaveObject saveObject, SaveDocument document)
	{
		base.Load(saveObject, document);

		string recipeName = (string)saveObject["ProductionRecipe"];
		// An empty name leaves _productionRecipe as it was.
		if(recipeName != string.Empty)
		{
			_productionRecipe = _recipes[recipeName];
		}
		
		_productionStartTime = SaveUtils.LoadDateTime(saveObject["ProductionStartTime"]);
		_productionState = SaveUtils.LoadEnum<ProductionState>(saveObject["ProductionState"]);
		_accelerateProduction = (bool)saveObject["AccelerateProduction"];
						
		// trunk may have changed the recipe timing, determine if we should accelerate
		if(recipeName != string.Empty && _productionRecipe == null && _productionState == ProductionState.Producing)
		{
			// A producing recipe that the indexer no longer finds is finished by acceleration when
			// resumed, instead of being timed.
			_accelerateProduction = true;

			// Falls back to a linear scan of the raw list, matching on Name.
			foreach(HarvestRecipe recipe in _recipes._recipes)
			{
				if(recipe.Name == recipeName)
				{
					_productionRecipe = recipe;
					break;
				}					
			}
			
			// the recipe is gone: wait for a new one
			if(_productionRecipe == null)
			{
				// None makes UpdateState call StartWaitForRecipe, which clears the recipe and
				// broadcasts a fresh wait.
				_productionState = ProductionState.None;
			}
		}
		
		// Only a name that fails to resolve while Producing is handled above. In other states the
		// recipe is whatever the indexer returned.
		_collectStartTime = SaveUtils.LoadDateTime(saveObject["CollectStartTime"]);
		_collect = (bool)saveObject["Collect"];
		_cleanup = (bool)saveObject["Cleanup"];
	}
}
