/*
 * Runs a repeating produce-then-collect cycle as a state machine. None starts production, and
 * Producing compares elapsed game time with _timeToProduce. WaitingCollect polls until Collect is
 * called, and Collecting plays a one-second animation, pays _productionReward and loops back to
 * None. Each phase is a coroutine that starts the next phase itself, and each step is announced
 * with BroadcastMessage so that components such as CollectBehaviorControl can react. Production is
 * timed from a saved start time, so a state restored by Load can be resumed by UpdateState at the
 * point the game clock implies.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Game/Collect Behavior")]
public class CollectBehavior : BehaviorBase
{
	public TimeSpanWrapper _timeToProduce;
	public Cost _costToAccelerateProduction;
	public Reward _productionReward;
	
	public enum ProductionState
	{
		None,
		Producing,
		WaitingCollect,
		Collecting,
	}

	protected DateTime _productionStartTime;
	protected ProductionState _productionState = ProductionState.None;
	protected bool _accelerateProduction;
	protected bool _collect;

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
			return _costToAccelerateProduction;
		}
	}

	public ProductionState CurrentProductionState
	{
		get
		{
			return _productionState;
		}
	}

	/// <summary>
	/// Restarts the coroutine for the current state, such as one restored by Load. When the base
	/// class reports that it handled the update, this returns true without touching production.
	/// </summary>
	protected override bool UpdateState()
	{
		if(base.UpdateState())
		{
			return true;
		}
		
		switch(_productionState)
		{
		case ProductionState.None:
			StartProduction();
			break;
		case ProductionState.Producing:
			// Unlike StartProduction, resuming keeps the saved start time and acceleration flag,
			// so elapsed time includes any game time that passed in between.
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
	
	private void NewCycle()
	{
		_productionState = ProductionState.None;
		// _numberOfCycles is inherited and is raised once per finished cycle.
		_numberOfCycles++;
		UpdateState();
	}

	protected void StartProduction()
	{
		_productionState = ProductionState.Producing;
		_productionStartTime = GameManager.Instance.CurrentTime;
		_accelerateProduction = false;
		BroadcastMessage("OnProductionStart", SendMessageOptions.DontRequireReceiver);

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
		while(elapsed < _timeToProduce)
		{
			// Example: a _timeToProduce of 10 minutes with 4 minutes elapsed gives 0.4, with 6
			// minutes remaining.
			CurrentPercentage = Mathf.Clamp01(Utils.TimeSpanPercent(elapsed, _timeToProduce));
			CurrentRemaining = _timeToProduce - elapsed;
			
			// The flag is read every frame, so AccelerateProduction takes effect on the next frame
			// at any point during production.
			if(_accelerateProduction)
			{
				yield return StartCoroutine(DoAcceleratedProduction(CurrentPercentage));
				// After the fast-forward animation, the loop is left and production completes as
				// if the time had passed.
				break;
			}
			
			BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			yield return null;
			elapsed = GameManager.Instance.CurrentTime - _productionStartTime;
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
			// Fills the remaining share over one second of real time. Starting at 0.4, half a
			// second in gives 0.4 + 0.5 × 0.6 = 0.7.
			CurrentPercentage = Mathf.Clamp01(startPercent + (timer / totalTimer) * (1.0f - startPercent));
			CurrentRemaining = TimeSpan.Zero;
			BroadcastMessage("OnProductionProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			yield return null;
		}

	}

	protected void StartWaitCollect()
	{
		// Cleared before waiting so that a Collect flag left from the previous cycle cannot end
		// this wait.
		_collect = false;
		_productionState = ProductionState.WaitingCollect;
		StartCoroutine(DoWaitCollect());
		BroadcastMessage("OnCollectWaitStart", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Collect()
	{
		// Only raises the flag. DoWaitCollect sees it on its next frame and moves on to
		// collecting.
		_collect = true;
		// Logs the placeable's object name and the local player's level.
		GameAnalytics.QueueLogEvent("COLLECT",
		                                  new string[] { "PlaceableID", "PlayerLevel" },
		                                  new string[] { name, GameManager.Instance.LocalPlayer.Level.ToString() },
		                                  2);	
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
		
		// The coroutine's first frame runs inside StartCoroutine, so the first OnCollectProgress
		// message goes out before the state is switched to Collecting.
		StartCoroutine(DoCollecting());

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

		// Needs an ItemName component on this object; its Name identifies the harvest for quests.
		QuestManager.Instance.SendQuestEvent(QuestType.QuestHarvest, GetComponent<ItemName>().Name);
		NotifyReward(_productionReward);
		// The next cycle starts straight away, with no idle state in between.
		NewCycle();
	}

	public override void Save(SaveObject saveObject, SaveDocument document)
	{
		base.Save(saveObject, document);

		// The state is saved rather than the running coroutine. Together with the start time, this
		// is enough for UpdateState to rebuild progress.
		saveObject["ProductionStartTime"] = SaveUtils.SaveDateTime(_productionStartTime);
		saveObject["ProductionState"] = SaveUtils.SaveEnum<ProductionState>(_productionState);
		saveObject["AccelerateProduction"] = _accelerateProduction;
		saveObject["Collect"] = _collect;
	}
	
	public override void Load(SaveObject saveObject, SaveDocument document)
	{
		base.Load(saveObject, document);
		
		_productionStartTime = SaveUtils.LoadDateTime(saveObject["ProductionStartTime"]);
		// Loading only sets fields; nothing runs until UpdateState is called.
		_productionState = SaveUtils.LoadEnum<ProductionState>(saveObject["ProductionState"]);
		_accelerateProduction = (bool)saveObject["AccelerateProduction"];
		_collect = (bool)saveObject["Collect"];
	}
}
