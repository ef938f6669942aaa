/*
 * Turns taps and CollectBehavior's broadcast messages into balloon UI for a collecting building. A
 * tap while producing shows a progress balloon with the task text, and a tap while waiting calls
 * Collect. The message handlers then keep the matching balloon's progress bar in step with
 * CollectBehavior.CurrentPercentage. They also dismiss the balloon when each phase completes and
 * pass completions to the tutorial when one is running.
 */
using UnityEngine;

[RequireComponent(typeof(CollectBehavior))]
[AddComponentMenu("Game/Collect Behavior Control")]
public class CollectBehaviorControl : BehaviorBaseControl
{
	public GameObject _productionBalloonPrefab;
	public GameObject _waitingCollectBalloonPrefab;
	public GameObject _collectingBalloonPrefab;
	public string _taskDescription;

	private CollectBehavior _collectBehavior;

	protected override void Awake()
	{
		base.Awake();
		
		_collectBehavior = GetComponent<CollectBehavior>();
		if(_collectBehavior == null)
		{
			Debug.LogError("Missing Collect Behavior", this);
		}
	}

	protected override bool OnInteract()
	{
		if(base.OnInteract())
		{
			// When the base class handles the tap, this reports false and production is left
			// untouched.
			return false;
		}
		
		// Only Producing and WaitingCollect react to taps; None and Collecting fall through to the
		// default.
		switch(_collectBehavior.CurrentProductionState)
		{
		case CollectBehavior.ProductionState.Producing:
			ShowProductionBalloon();
			BroadcastMessage("OnTapWhileProducing", SendMessageOptions.DontRequireReceiver);
			return true;
		case CollectBehavior.ProductionState.WaitingCollect:
			_collectBehavior.Collect();
			return true;
		default:
			return false;
		}
	}

	private void OnProductionProgress()
	{
		// Updates only a production balloon already opened by a tap; it never opens one itself.
		if(! IsBalloonShowing(_productionBalloonPrefab))
		{
			return;
		}
		
		ProgressBalloonHandler balloonHandler = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
		// Reads the percentage from the behavior rather than from the message argument.
		balloonHandler.ProgressBar.Value = _collectBehavior.CurrentPercentage;
	}
	
	private void OnProductionCompleted() 
	{ 
		if(IsBalloonShowing(_productionBalloonPrefab)) 
		{ 
			CurrentBalloonPanel.Dismiss(); 
		} 
		
		if(TutorialManager.Instance.RunningTutorial) 
		{ 
			TutorialManager.Instance.NotifyPlaceableEvent(this.name, TutorialPlaceableStates.ProducingCompleted); 
		} 
	} 
	
	private void ShowProductionBalloon()
	{
		if(! CanShowUI() || _productionBalloonPrefab == null)
		{
			return;
		}
		
		CurrentBalloon = AcquireBalloon(_productionBalloonPrefab);
		ProgressBalloonHandler balloonHandler = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
		if(balloonHandler == null)
		{
			Debug.LogError("Missing UI handler on object", CurrentBalloon);
		}
		
		SpriteText label = CurrentBalloon.transform.FindChild("Back/Text").gameObject.GetComponent<SpriteText>();
		if(label != null)
		{
			// An empty description falls back to the fixed label text.
			if(_taskDescription != string.Empty)
			{
				label.Text = _taskDescription;
			}
			else
			{
				label.Text = "Selling";
			}
		}
	}

	private void OnCollectWaitProgress()
	{
		if(! CanShowUI() || _waitingCollectBalloonPrefab == null)
		{
			return;
		}
		
		// Called every frame of the wait, so a balloon that was dismissed or replaced is acquired
		// again on the next frame.
		if(! IsBalloonShowing(_waitingCollectBalloonPrefab))
		{
			CurrentBalloon = AcquireBalloon(_waitingCollectBalloonPrefab);
		}
	}
	
	private void OnCollectWaitCompleted() 
	{ 
		if(IsBalloonShowing(_waitingCollectBalloonPrefab))
		{ 
			CurrentBalloonPanel.Dismiss(); 
		} 
		
		if(TutorialManager.Instance.RunningTutorial) 
		{ 
			TutorialManager.Instance.NotifyPlaceableEvent(this.name, TutorialPlaceableStates.WaitCollectCompleted); 
		} 
	} 
	
	private void OnCollectProgress()
	{
		if(! CanShowUI() || _collectingBalloonPrefab == null)
		{
			return;
		}
		
		// Unlike production, the collecting balloon opens itself on the first progress message.
		if(! IsBalloonShowing(_collectingBalloonPrefab))
		{
			CurrentBalloon = AcquireBalloon(_collectingBalloonPrefab);
		}

		ProgressBalloonHandler balloonHandler = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
		balloonHandler.ProgressBar.Value = _collectBehavior.CurrentPercentage;
	}
	
	private void OnCollectCompleted() 
	{ 
		if(IsBalloonShowing(_collectingBalloonPrefab))
		{ 
			CurrentBalloonPanel.Dismiss(); 
		} 
		
		if(TutorialManager.Instance.RunningTutorial) 
		{ 
			TutorialManager.Instance.NotifyPlaceableEvent(this.name, TutorialPlaceableStates.CollectingCompleted); 
		} 
	}
}
