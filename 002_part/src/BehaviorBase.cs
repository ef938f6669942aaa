/*
 * Drives a placed object through a build-and-repair lifecycle as a state machine. It waits for the
 * Placeable to report placement, times construction against the GameManager clock, and marks the
 * object Ready; from Ready it can move to waiting for repair and then to repairing. UpdateState
 * dispatches on the current state and starts the matching coroutine, and each coroutine sets the
 * next state and calls UpdateState again when it finishes. Progress and transitions go out through
 * BroadcastMessage, so components on this object and its children can react without a reference to
 * this class. Save and Load keep the start times, state, flags and cycle counters, and UpdateState
 * continues from whatever state is held when Start runs.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(Placeable))]
[AddComponentMenu("Game/Behavior Base")]
public class BehaviorBase : MonoBehaviour, ISaveable
{
	/// <summary>
	/// Lifecycle stages. UpdateState maps each stage to the coroutine or transition that continues
	/// it, and Ready is the stage where it may do nothing further.
	/// </summary>
	public enum BuildingState
	{
		None,
		Placed,
		Building,
		Ready,
		WaitingRepair,
		Repairing,
	}
	
	/// <summary>
	/// Length in seconds of the opening phase of DoBuilding, during which OnPreBuildingProgress is
	/// sent instead of OnBuildingProgress. For example, with 10 and a 60 s build, the first 10 s
	/// report pre-progress from 0 to 1 and the rest report overall progress.
	/// </summary>
	public int _preBuildTime = 10;

	/// <summary>
	/// Compared directly with TimeSpan values, so a zero duration takes the Placed state straight
	/// to Ready without a build phase.
	/// </summary>
	public TimeSpanWrapper _timeToBuild;
	public Cost _costToAccelerateBuild;
	public Reward _rewardOnReady;
	/// <summary>
	/// A NumberOfCycles of zero turns breaking off. Any other value starts a repair wait once that
	/// many cycles have passed since the last break.
	/// </summary>
	public BreakConditions _breakConditions;
	public string _localNotificationBuiltText = "Building is built!";
	
	public TimeSpanWrapper _timeToRepair;
	public Cost _costToAccelerateRepair;
	public string _localNotificationRepairText = "Repair is done!";
	
	public string _category;
	
	DateTime _buildStartTime;
	BuildingState _buildingState = BuildingState.None;
	/// <summary>
	/// Set by AccelerateBuild and polled every frame by DoBuilding, which then hands over to a
	/// one-second animated finish.
	/// </summary>
	bool _accelerateBuild = false;
	
	DateTime _repairStartTime;
	bool _accelerateRepair = false;
	
	/// <summary>
	/// Set by Repair and polled every frame by DoWaitRepair. It is cleared when a wait starts, so
	/// only a Repair call made after that point ends the wait.
	/// </summary>
	bool _repair = false;
	
	public Cost CostToAccelerateBuild { get { return _costToAccelerateBuild; } }
	public Cost CostToAccelerateRepair { get { return _costToAccelerateRepair; } }
	
	public BuildingState CurrentBuildingState { get { return _buildingState; } }
	public bool AcceleratedBuild { get { return _accelerateBuild; } }
	public bool AcceleratedRepair { get { return _accelerateRepair; } }
	
	public string LocalNotificationBuiltText { get { return _localNotificationBuiltText; } set { _localNotificationBuiltText = value; } }
	public string LocalNotificationRepairText { get { return _localNotificationRepairText; } set { _localNotificationRepairText = value; } }
	
	public string Category { get { return _category; } }
	
	/// <summary>
	/// Rewritten every frame by the progress coroutines and read by UI code to fill banners.
	/// </summary>
	public float CurrentPercentage { get; protected set; }
	public TimeSpan CurrentRemaining { get; protected set; }
	
	protected Placeable _placeable;
	/// <summary>
	/// Measured against _lastBrokenCycle in the Ready case of UpdateState. For example, a limit of
	/// 3 with a count of 5 and a last break at 2 gives 3 cycles and starts a repair wait.
	/// </summary>
	protected int _numberOfCycles = 0;
	int _lastBrokenCycle = 0;
	
	/// <summary>
	/// RequireComponent guarantees that a Placeable is present to cache here.
	/// </summary>
	virtual protected void Awake()
	{
		_placeable = GetComponent<Placeable>();
	}

	/// <summary>
	/// A newly spawned object starts waiting for placement here, while one whose state was restored
	/// by Load continues from that state.
	/// </summary>
	void Start()
	{
		UpdateState();
	}
	
	protected void NotifyReward(Reward reward)
	{
		BroadcastMessage("OnReward", reward, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Only affects an object still in None. If DoWaitPlaced is already running, it still sets
	/// Placed once the object is placed.
	/// </summary>
	public void SkipToReady()
	{
		if(_buildingState == BuildingState.None)
		{
			_buildingState = BuildingState.Ready;	
		}
	}
	
	/// <summary>
	/// Returns true when a coroutine or transition was started. Returns false when nothing is left
	/// to do, either because the object is Ready and not due to break or because a zero build time
	/// finished at once. Outside the local player's scene it returns true without acting, so
	/// nothing advances there.
	/// </summary>
	virtual protected bool UpdateState()
	{
		if (!SceneManager.Instance.IsLocalPlayerScene)
		{
			return true;	
		}
		
		switch(_buildingState)
		{
			case BuildingState.None:
				StartCoroutine(DoWaitPlaced());
				return true;
			case BuildingState.Placed:
				// Zero build time finishes immediately with the same OnReady and reward as
				// DoBuilding, but OnBuildingCompleted is not sent.
				if(_timeToBuild == TimeSpan.Zero)
				{
					_buildingState = BuildingState.Ready;
					BroadcastMessage("OnReady", SendMessageOptions.DontRequireReceiver);
					NotifyReward(_rewardOnReady);
					return false;
				}
				else
				{
					StartBuild();
				}
				return true;
			case BuildingState.Building:
				StartCoroutine(DoBuilding());
				return true;
			case BuildingState.Ready:
				if(_breakConditions.NumberOfCycles != 0)
				{
					int cyclesSinceBreak =_numberOfCycles - _lastBrokenCycle;
					if(cyclesSinceBreak >= _breakConditions.NumberOfCycles)
					{
						StartWaitRepair();
						return true;
					}
				}
				break;
			case BuildingState.WaitingRepair:
				StartCoroutine(DoWaitRepair());
				return true;
			case BuildingState.Repairing:
				StartCoroutine(DoRepairing());
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The do-while loop yields at least one frame, even when the object is already placed.
	/// </summary>
	protected IEnumerator DoWaitPlaced()
	{
		do
		{
			yield return null;
		}
		while(!_placeable.Placed);
		
		_buildingState = BuildingState.Placed;
		UpdateState();
	}
	
	/// <summary>
	/// Records the start time from the game clock and clears any earlier acceleration. It also
	/// sends the placement rotation to listeners.
	/// </summary>
	protected void StartBuild()
	{
		_buildStartTime = GameManager.Instance.CurrentTime;
		_buildingState = BuildingState.Building;
		_accelerateBuild = false;
		BroadcastMessage("OnBuildingStarted", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("OnRotation", _placeable.Rotation, SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DoBuilding());
	}
	
	public void AccelerateBuild()
	{
		_accelerateBuild = true;
	}
	
	/// <summary>
	/// Elapsed time is recomputed from the stored start time each frame, so a reload in the
	/// Building state resumes from the saved start rather than restarting. If the build time has
	/// already passed, the loop is skipped and completion fires in the same frame.
	/// </summary>
	protected IEnumerator DoBuilding()
	{
		var elapsed = GameManager.Instance.CurrentTime - _buildStartTime;
		while(elapsed < _timeToBuild)
		{
			CurrentPercentage = Utils.TimeSpanPercent(elapsed, _timeToBuild);
			float prePercentage = Mathf.Clamp01(Utils.TimeSpanPercent(elapsed, TimeSpan.FromSeconds(_preBuildTime)));
			CurrentRemaining = _timeToBuild - elapsed;
			
			if(_accelerateBuild)
			{
				// Waits for the accelerated animation to finish, then leaves the loop so the
				// completion steps below run.
				yield return StartCoroutine(DoAcceleratedBuilding(CurrentPercentage));
				break;	
			}
			
			if(elapsed.TotalSeconds > _preBuildTime)
			{
				BroadcastMessage("OnBuildingProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				BroadcastMessage("OnPreBuildingProgress", prePercentage, SendMessageOptions.DontRequireReceiver);
			}
			
			yield return null;
				
			elapsed = GameManager.Instance.CurrentTime - _buildStartTime;
		}
		
		_buildingState = BuildingState.Ready;
		BroadcastMessage("OnBuildingCompleted", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("OnReady", SendMessageOptions.DontRequireReceiver);
		NotifyReward(_rewardOnReady);
		// Calling UpdateState again runs the break check for the new Ready state.
		UpdateState();
	}
	
	/// <summary>
	/// Animates from startPercent to full over about one second of frame time, with the remaining
	/// time shown as zero. For example, starting at 0.4, after 0.5 s the percentage is 0.4 + 0.5 ×
	/// 0.6 = 0.7.
	/// </summary>
	protected IEnumerator DoAcceleratedBuilding(float startPercent)
	{
		float timer = 0.0f;
		const float totalTimer = 1.0f;
		while(timer < totalTimer)
		{
			timer += Time.deltaTime;
			
			CurrentPercentage = startPercent + (timer / totalTimer) * (1.0f - startPercent);
			CurrentRemaining = TimeSpan.Zero;
			
			BroadcastMessage("OnBuildingProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Enters the repair wait, records the cycle counter and clears the repair flag before the
	/// waiting coroutine starts polling it.
	/// </summary>
	protected void StartWaitRepair()
	{ 
		_buildingState = BuildingState.WaitingRepair;
		_numberOfCycles = _lastBrokenCycle;
		_repair = false;
		StartCoroutine(DoWaitRepair());
		BroadcastMessage("OnWaitingRepairStarted", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Repair()
	{
		_repair = true;
	}
	
	/// <summary>
	/// Broadcasts progress on every frame until Repair is called. UI listeners use this broadcast
	/// to keep the broken balloon visible.
	/// </summary>
	protected IEnumerator DoWaitRepair()
	{
		while(!_repair)
		{
			BroadcastMessage("OnWaitingRepairProgress", SendMessageOptions.DontRequireReceiver);
			yield return null;
		}
		
		BroadcastMessage("OnWaitingRepairCompleted", SendMessageOptions.DontRequireReceiver);
		StartRepair();
	}
	
	protected void StartRepair()
	{
		_repairStartTime = GameManager.Instance.CurrentTime;
		_buildingState = BuildingState.Repairing;
		_accelerateRepair = false;
		BroadcastMessage("OnRepairStarted", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DoRepairing());
	}
	
	public void AccelerateRepair()
	{
		_accelerateRepair = true;
	}
	
	/// <summary>
	/// Works like DoBuilding but has no pre-build phase. It returns to Ready and calls UpdateState,
	/// which may start another repair wait.
	/// </summary>
	protected IEnumerator DoRepairing()
	{
		var elapsed = GameManager.Instance.CurrentTime - _repairStartTime;
		
		while(elapsed < _timeToRepair)
		{	
			CurrentPercentage = Utils.TimeSpanPercent(elapsed, _timeToRepair);
			CurrentRemaining = _timeToRepair - elapsed;
			
			if(_accelerateRepair)
			{
				yield return StartCoroutine(DoAcceleratedRepairing(CurrentPercentage));
				break;	
			}
		
			BroadcastMessage("OnRepairProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			
			yield return null;
				
			elapsed = GameManager.Instance.CurrentTime - _repairStartTime;
		}
		
		_buildingState = BuildingState.Ready;
		BroadcastMessage("OnRepairCompleted", SendMessageOptions.DontRequireReceiver);
		
		UpdateState();
	}
	
	protected IEnumerator DoAcceleratedRepairing(float startPercent)
	{
		float timer = 0.0f;
		const float totalTimer = 1.0f;
		while(timer < totalTimer)
		{
			timer += Time.deltaTime;
			
			CurrentPercentage = startPercent + (timer / totalTimer) * (1.0f - startPercent);
			CurrentRemaining = TimeSpan.Zero;
			
			BroadcastMessage("OnRepairProgress", CurrentPercentage, SendMessageOptions.DontRequireReceiver);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// The keys written here must match those read back in Load.
	/// </summary>
	public virtual void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject["BuildStartTime"] = SaveUtils.SaveDateTime(_buildStartTime);
		saveObject["BuildingState"] = SaveUtils.SaveEnum<BuildingState>(_buildingState);
		saveObject["AccelerateBuild"] = _accelerateBuild;
		saveObject["NumberOfCycles"] = _numberOfCycles;
		saveObject["LastBrokenCycle"] = _lastBrokenCycle;
		saveObject["Repair"] = _repair;
		saveObject["RepairStartTime"] = SaveUtils.SaveDateTime(_repairStartTime);
		saveObject["AccelerateRepair"] = _accelerateRepair;
	}
	
	/// <summary>
	/// Restores fields only and starts no coroutines. The lifecycle resumes only when UpdateState
	/// runs afterwards, as it does from Start.
	/// </summary>
	public virtual void Load(SaveObject saveObject, SaveDocument document)
	{
		_buildStartTime = SaveUtils.LoadDateTime(saveObject["BuildStartTime"]);
		_buildingState = SaveUtils.LoadEnum<BuildingState>(saveObject["BuildingState"]);
		_accelerateBuild = saveObject["AccelerateBuild"];
		_numberOfCycles = saveObject["NumberOfCycles"];
		_lastBrokenCycle = saveObject["LastBrokenCycle"];
		_repair = saveObject["Repair"];
		_repairStartTime = SaveUtils.LoadDateTime(saveObject["RepairStartTime"]);
		_accelerateRepair = saveObject["AccelerateRepair"];
	}
}
