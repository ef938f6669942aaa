/*
 * Provides the UI for a BehaviorBase on the same object. Taps, from pointer events or from a
 * balloon button, go to OnInteract, which shows a building or repair progress banner or starts a
 * repair, depending on the current state. Handlers named after the messages BehaviorBase
 * broadcasts refresh the banner's percent, bar and remaining time, and dismiss banners and
 * balloons when a phase ends. They also schedule or cancel a local notification for the end of
 * building or repair. Banners and balloons come from GameObjectPool and each is tagged with a
 * PrefabReference to its source prefab, so the script can tell which one is showing; a dismiss
 * delegate later returns each one to the pool.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BehaviorBase))]
[AddComponentMenu("Game/Behavior Base Control")]
public class BehaviorBaseControl : MonoBehaviour, IPointerEventHandler
{
    /// <summary>
    /// The transform that balloons follow. When unset, AcquireBalloon uses this object's own
    /// transform.
    /// </summary>
    public Transform _balloonAnchor;
    public GameObject _buildingBannerPrefab;
    public GameObject _brokenBalloonPrefab;
    public GameObject _repairBannerPrefab;
	
	BehaviorBase _behaviorBase;
	
	/// <summary>
	/// Holds the scheduled notification so that only one is added at a time. It is removed and
	/// cleared when the phase completes or the component is disabled.
	/// </summary>
	protected NotificationsManager.Notification _notification;
	
	public bool HideBalloon
	{
		get
		{
			return _hideBalloon;
		}
		set
		{
			_hideBalloon = value;
		}
	}
	
	/// <summary>
	/// When true, CanShowUI refuses every banner and balloon, not just balloons.
	/// </summary>
	protected bool _hideBalloon;
	
	GameObject _currentBanner;
	/// <summary>
	/// Kept in step with _currentBanner by the setter and the dismiss delegate. IsBannerShowing
	/// compares against this prefab.
	/// </summary>
	GameObject _currentBannerPrefab;
	GameObject _currentBalloon;
	GameObject _currentBalloonPrefab;
	
	/// <summary>
	/// Returns false while an object is being placed, while the shop is open, outside the local
	/// player's scene, or when no SceneManager exists.
	/// </summary>
	protected bool CanShowUI()
	{
		if(_hideBalloon)
		{
			return false;	
		}
		if(SceneManager.Instance == null)
		{
			return false;	
		}
		return !SceneManager.Instance.Placing && 
			   !ShopMenu.Instance.ShowingShop &&
				SceneManager.Instance.IsLocalPlayerScene;
	}
	
	protected virtual  void Awake()
	{
		_behaviorBase = GetComponent<BehaviorBase>();
		if(_behaviorBase == null)
		{
			Debug.LogError("Missing Behavior", this);
		}
		
		_notification = null;
	}
	
	/// <summary>
	/// Invokes the panels' dismiss delegates directly. These reach BannerDismissCompleteDelegate
	/// and BalloonDismissCompleteDelegate, which release the objects into GameObjectPool, so the
	/// pool check comes first.
	/// </summary>
	public void OnDisable()
	{
		if(!Application.isPlaying)
		{
			// Avoid doing anything when the game is shutting down because
			// Unity is destroying the scene, which can causes errors depending
			// on the order the Unity decides to destroy Monobehaviors.
			return;
		}
		
		if(GameObjectPool.Instance == null)
		{
			return;
		}
		
		if(_currentBanner != null)
		{
			CurrentBannerPanel.CallDismissDelegate();
			_currentBanner = null;
			_currentBannerPrefab = null;
		}
		
		if(_currentBalloon != null)
		{
			CurrentBalloonPanel.CallDismissDelegate();
			_currentBalloon = null;
			_currentBalloonPrefab = null;
		}
		
		// Each manager is checked before use because either one may already be gone when this
		// component is disabled.
		if(_notification != null && 
		   GameManager.Instance != null &&
		   GameManager.Instance.NotificationsManager != null)
		{
			GameManager.Instance.NotificationsManager.Remove(_notification);
			_notification = null;
		}
	}
	
	/// <summary>
	/// Only taps act, and they are ignored while placing or when the event is filtered.
	/// </summary>
	public void OnPointerEvent(ref PointerEvent pointerEvent)
	{
		if(SceneManager.Instance.Placing)
		{
			return;
		}
		
		if(pointerEvent.IsFiltered)
		{
			return;
		}
		
		if(pointerEvent.EventType == PointerEvent.Type.Tap)
		{
			OnInteract();
		}
	}
	
	/// <summary>
	/// Assigning null goes through the setters, which dismiss the current panels; the dismiss
	/// delegates then return them to the pool.
	/// </summary>
	public void OnScenePlacingStart()
	{
		// Hide the build banner or any balloon 
		CurrentBanner = null;
		CurrentBalloon = null;
	}
	
	public void OnHideUI()
	{
		// Hide the build banner or any balloon 
		CurrentBanner = null;
		CurrentBalloon = null;
	}

	/// <summary>
	/// Returns true when the tap was handled, and false for None, Placed and Ready so an override
	/// can act on those states. The scene is told of the interaction before the tutorial check, so
	/// even a tutorial-disabled object reports the tap.
	/// </summary>
	virtual protected bool OnInteract()
	{
		SceneManager.Instance.NotifyBehaviorInteract(gameObject);
		
		if(TutorialManager.Instance.RunningTutorial)
		{
			if(TutorialManager.Instance.CheckObjectDisabled(gameObject.name))
			{
				return true;
			}
			TutorialManager.Instance.CheckPlaceableInteraction(gameObject.name);
		}

		if (!SceneManager.Instance.IsLocalPlayerScene)
		{
			return true;	
		}
		
		switch(_behaviorBase.CurrentBuildingState)
		{
			case BehaviorBase.BuildingState.Building:
				BroadcastMessage("OnTapWhileBuilding", SendMessageOptions.DontRequireReceiver);
				ShowBuildingBanner();
				return true;
			case BehaviorBase.BuildingState.WaitingRepair:
				// A tap while waiting sets the repair flag, which DoWaitRepair sees on its next
				// frame, and also opens the repair banner.
				_behaviorBase.Repair();
				ShowRepairingBanner();
				return true;
			case BehaviorBase.BuildingState.Repairing:
				ShowRepairingBanner();
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A null recorded prefab never matches, so a missing banner prefab never counts as showing.
	/// </summary>
	protected bool IsBannerShowing(GameObject prefab)
	{
		return (_currentBannerPrefab != null) && (_currentBannerPrefab == prefab);
	}

	protected UIPanelBase CurrentBannerPanel
	{
		get
		{
			return (_currentBanner != null) ? _currentBanner.GetComponent<UIPanelBase>() : null;
		}
	}
	
	/// <summary>
	/// The setter dismisses the old banner before tracking the new one, so only one banner is
	/// tracked at a time. The prefab is read from PrefabReference, so an assigned object must carry
	/// one; AcquireBanner adds it.
	/// </summary>
	protected GameObject CurrentBanner
	{
		get
		{
			return _currentBanner;
		}
		set
		{
			if(_currentBanner != null)
			{
				CurrentBannerPanel.Dismiss();
			}
			_currentBanner = value;
			_currentBannerPrefab = (_currentBanner != null) ? _currentBanner.GetComponent<PrefabReference>().Prefab : null;
		}
	}
	
	/// <summary>
	/// Takes a banner from the pool and tags it with its source prefab, adding a PrefabReference if
	/// the pooled object lacks one. It then brings the panel in and registers the release delegate.
	/// </summary>
	protected GameObject AcquireBanner(GameObject prefab)
	{
		GameObject obj = GameObjectPool.Instance.Acquire(prefab);
		PrefabReference prefabRef = obj.GetComponent<PrefabReference>();
		if(prefabRef == null)
		{
			prefabRef = obj.AddComponent<PrefabReference>();	
		}
		prefabRef.Prefab = prefab;
		
		UIPanelBase panel = obj.GetComponent<UIPanelBase>();
		if(panel == null)
		{
			Debug.LogError("Missing panel on banner", obj);
		}
		panel.BringIn();
		panel.AddDismissDelegate(BannerDismissCompleteDelegate);
		
		return obj;
	}
	
	/// <summary>
	/// Clears tracking only when the dismissed panel is still the current one, because the setter
	/// may already point to a replacement. The tag and the delegate are removed before release, so
	/// a reused pooled object starts with no stale prefab and no duplicate callback.
	/// </summary>
	private void BannerDismissCompleteDelegate(UIPanelBase panel)
	{
		if(_currentBanner != null && _currentBanner == panel.gameObject)
		{
			_currentBanner = null;
			_currentBannerPrefab = null;
		}
		
		DestroyImmediate(panel.gameObject.GetComponent<PrefabReference>());
		panel.RemoveDismissDelegate(BannerDismissCompleteDelegate);
		GameObjectPool.Instance.ReleaseRecursive(panel.gameObject);
	}

	protected bool IsBalloonShowing(GameObject prefab)
	{
		return (_currentBalloonPrefab != null) && (_currentBalloonPrefab == prefab);
	}
	
	protected UIPanelBase CurrentBalloonPanel
	{
		get
		{
			return (_currentBalloon != null) ? _currentBalloon.GetComponent<UIPanelBase>() : null;
		}
	}
	
	protected GameObject CurrentBalloon
	{
		get
		{
			return _currentBalloon;
		}
		set
		{
			if(_currentBalloon != null)
			{
				CurrentBalloonPanel.Dismiss();
			}
			_currentBalloon = value;
			_currentBalloonPrefab = (_currentBalloon != null) ? _currentBalloon.GetComponent<PrefabReference>().Prefab : null;
		}
	}
	
	/// <summary>
	/// Prepared like a banner, but the balloon's button is also wired by name to OnBalloonButton,
	/// so tapping the balloon acts like tapping the object.
	/// </summary>
	protected GameObject AcquireBalloon(GameObject prefab)
	{
		GameObject obj = GameObjectPool.Instance.Acquire(prefab);
		PrefabReference prefabRef = obj.GetComponent<PrefabReference>();
		if(prefabRef == null)
		{
			prefabRef = obj.AddComponent<PrefabReference>();	
		}
		prefabRef.Prefab = prefab;
		
		UICameraAnchor anchor = obj.GetComponent<UICameraAnchor>();
		if(anchor == null)
		{
			Debug.LogError("No camera anchor on balloon", obj);
		}
		UIButton balloonButton = obj.GetComponentInChildren<UIButton>();
		if(balloonButton != null)
		{
			balloonButton.scriptWithMethodToInvoke = this;
			balloonButton.methodToInvoke = "OnBalloonButton";
		}
		// Make the anchored thing the balloon anchor or the object root.
		anchor.Anchor = _balloonAnchor != null ? _balloonAnchor : transform;
		
		UIPanelBase panel = obj.GetComponent<UIPanelBase>();
		if(panel == null)
		{
			Debug.LogError("Missing panel on balloon", obj);
		}
		panel.BringIn();
		panel.AddDismissDelegate(BalloonDismissCompleteDelegate);
		
		return obj;
	}

	/// <summary>
	/// Releases a dismissed balloon with the same steps as the banner delegate.
	/// </summary>
	private void BalloonDismissCompleteDelegate(UIPanelBase panel)
	{
		if(_currentBalloon != null && _currentBalloon == panel.gameObject)
		{
			_currentBalloon = null;
			_currentBalloonPrefab = null;
		}
		
		DestroyImmediate(panel.gameObject.GetComponent<PrefabReference>());
		panel.RemoveDismissDelegate(BalloonDismissCompleteDelegate);
		GameObjectPool.Instance.ReleaseRecursive(panel.gameObject);
	}
	
	public void OnBalloonButton()
	{
		OnInteract();
	}
	
	/// <summary>
	/// Dismisses the banner only when it is the building banner, so a repair banner stays up.
	/// </summary>
	void OnBuildingCompleted()
	{
		if(IsBannerShowing(_buildingBannerPrefab))
		{
			CurrentBannerPanel.Dismiss();
		}
		
		if(TutorialManager.Instance.RunningTutorial)
		{
			TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name, TutorialPlaceableStates.BuildingCompleted);
		}
		
		if(_notification != null)
		{
			GameManager.Instance.NotificationsManager.Remove(_notification);
			_notification = null;
		}
	}
	
	/// <summary>
	/// Called by name from the banner's accelerate button. The cost is charged only while the
	/// building banner is showing. On success the button is disabled so a second press cannot
	/// charge again; if the cost cannot be paid, the ticket popup appears instead.
	/// </summary>
	void AccelerateBuild()
	{
		if(!IsBannerShowing(_buildingBannerPrefab))
		{
			return;
		}
		
		if(GameManager.Instance.LocalPlayer.ApplyCost(_behaviorBase.CostToAccelerateBuild))
		{
			_behaviorBase.AccelerateBuild();
			
			ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
			progressBannerHandler.AccelerateButton.controlIsEnabled = false;
		}
		else
		{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
	}
	
	/// <summary>
	/// Updates the same banner. The method takes no argument and reads its values from BehaviorBase
	/// directly.
	/// </summary>
	void OnPreBuildingProgress()
	{
		OnBuildingProgress();
	}
	
	void OnBuildingProgress()
	{
		// The notification is scheduled once, on the first progress message, for the current UTC
		// time plus the remaining time. None is scheduled during a tutorial.
		if(_notification == null)
		{
			if(GameManager.Instance != null && GameManager.Instance.NotificationsManager != null)
			{
				if (TutorialManager.Instance == null || !TutorialManager.Instance.RunningTutorial)
				{
					BehaviorBase behaviorBase = GetComponent<BehaviorBase>();
					
					_notification = new NotificationsManager.Notification(NotificationsManager.NotificationType.Construction, 
																		  behaviorBase.LocalNotificationBuiltText, 
																		  DateTime.UtcNow + _behaviorBase.CurrentRemaining,
																		  "Open Circus");
					GameManager.Instance.NotificationsManager.Add(_notification);
				}
			}
		}
		
		if(!IsBannerShowing(_buildingBannerPrefab))
		{
			return;
		}
		
		ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
		
		// With under 0.2 s left and no acceleration, the banner shows 100%. Otherwise it shows the
		// percentage less one point, floored at zero; for example, 0.5 gives 0.49, shown as "49%".
		if(_behaviorBase.CurrentRemaining.TotalSeconds < 0.2f && !_behaviorBase.AcceleratedBuild)
		{
			progressBannerHandler.PercentText.Text = "100%";
			progressBannerHandler.ProgressBar.Value = 1.0f;
		}
		else
		{
			progressBannerHandler.PercentText.Text = Mathf.Max(_behaviorBase.CurrentPercentage - 0.01f, 0.0f).ToString("00%");
			progressBannerHandler.ProgressBar.Value = Mathf.Max(_behaviorBase.CurrentPercentage - 0.01f, 0.0f);
		}
		
		progressBannerHandler.TimeRemainingText.Text = Utils.FormattedTimeSpan(_behaviorBase.CurrentRemaining);
	}
	
	/// <summary>
	/// Replaces any current banner and fills in its values through OnBuildingProgress before wiring
	/// the button. The accelerate button is enabled only when the build has not been accelerated
	/// yet.
	/// </summary>
	void ShowBuildingBanner()
	{
		if(!CanShowUI() || _buildingBannerPrefab == null)
		{
			return;
		}
		
		CurrentBanner = AcquireBanner(_buildingBannerPrefab);
		
		OnBuildingProgress();
		
		ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
		if(progressBannerHandler == null)
		{
			Debug.LogError("Missing UI handler on object", CurrentBanner);
		}
		progressBannerHandler.AccelerateButton.methodToInvoke = "AccelerateBuild";
		progressBannerHandler.AccelerateButton.scriptWithMethodToInvoke = this;
		progressBannerHandler.AccelerateCostText.Text = "x" + _behaviorBase.CostToAccelerateBuild.HardCurrency.ToString();
		progressBannerHandler.AccelerateButton.controlIsEnabled = !_behaviorBase.AcceleratedBuild;
	}
	
	/// <summary>
	/// Sent every frame while waiting. The balloon is acquired only when it is not already showing,
	/// so the pool is not drawn from on every frame.
	/// </summary>
	void OnWaitingRepairProgress()
	{
		if(!CanShowUI() || _brokenBalloonPrefab == null)
		{
			return;
		}
		
		if(!IsBalloonShowing(_brokenBalloonPrefab))
		{
			CurrentBalloon = AcquireBalloon(_brokenBalloonPrefab);
		}
	}
	
	void OnWaitingRepairCompleted()
	{
		if(IsBalloonShowing(_brokenBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	/// <summary>
	/// The repair notification is set 5 seconds beyond the remaining time and is skipped when no
	/// time remains.
	/// </summary>
	void OnRepairProgress()
	{
		if(_notification == null)
		{
			if(GameManager.Instance != null && GameManager.Instance.NotificationsManager != null)
			{
				if(_behaviorBase.CurrentRemaining.TotalSeconds > 0)
				{
					if (TutorialManager.Instance == null || !TutorialManager.Instance.RunningTutorial)
					{
						_notification = new NotificationsManager.Notification(NotificationsManager.NotificationType.Repair, 
																			  _behaviorBase.LocalNotificationRepairText, 
																			  DateTime.UtcNow + _behaviorBase.CurrentRemaining + new TimeSpan(0,0,5),
																			  "Open Circus");
						GameManager.Instance.NotificationsManager.Add(_notification);
					}
				}
			}
		}
		
		if(!IsBannerShowing(_repairBannerPrefab))
		{
			return;
		}
		
		ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
		
		// Uses the same near-end and minus-one-point display rule as building progress.
		if(_behaviorBase.CurrentRemaining.TotalSeconds < 0.2f && !_behaviorBase.AcceleratedRepair)
		{
			progressBannerHandler.PercentText.Text = "100%";
			progressBannerHandler.ProgressBar.Value = 1.0f;
		}
		else
		{
			progressBannerHandler.PercentText.Text = Mathf.Max(_behaviorBase.CurrentPercentage - 0.01f, 0.0f).ToString("00%");
			progressBannerHandler.ProgressBar.Value = Mathf.Max(_behaviorBase.CurrentPercentage - 0.01f, 0.0f);
		}
		
		progressBannerHandler.TimeRemainingText.Text = Utils.FormattedTimeSpan(_behaviorBase.CurrentRemaining);
	}
	
	/// <summary>
	/// Dismisses the banner only when it is the repair banner, then drops the pending notification.
	/// </summary>
	void OnRepairCompleted()
	{
		if(IsBannerShowing(_repairBannerPrefab))
		{
			CurrentBannerPanel.Dismiss();
		}
		
		if(_notification != null)
		{
			GameManager.Instance.NotificationsManager.Remove(_notification);
			_notification = null;
		}
	}
	
	/// <summary>
	/// Uses the same charge, disable and ticket-popup flow as AccelerateBuild, but applies the
	/// repair cost and repair banner.
	/// </summary>
	void AccelerateRepair()
	{
		if(!IsBannerShowing(_repairBannerPrefab))
		{
			return;
		}
		
		if(GameManager.Instance.LocalPlayer.ApplyCost(_behaviorBase.CostToAccelerateRepair))
		{
			_behaviorBase.AccelerateRepair();
			
			ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
			progressBannerHandler.AccelerateButton.controlIsEnabled = false;
		}
		else
		{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
	}
	
	/// <summary>
	/// Replaces the current banner and fills in values through OnRepairProgress, then wires the
	/// accelerate button to AccelerateRepair.
	/// </summary>
	void ShowRepairingBanner()
	{
		if(!CanShowUI() || _repairBannerPrefab == null)
		{
			return;
		}
		
		CurrentBanner = AcquireBanner(_repairBannerPrefab);
		
		OnRepairProgress();
		
		ProgressBannerHandler progressBannerHandler = CurrentBanner.GetComponent<ProgressBannerHandler>();
		if(progressBannerHandler == null)
		{
			Debug.LogError("Missing UI handler on object", CurrentBanner);
		}
		progressBannerHandler.AccelerateButton.methodToInvoke = "AccelerateRepair";
		progressBannerHandler.AccelerateButton.scriptWithMethodToInvoke = this;
		progressBannerHandler.AccelerateCostText.Text = "x" + _behaviorBase.CostToAccelerateRepair.HardCurrency.ToString();
		progressBannerHandler.AccelerateButton.controlIsEnabled = !_behaviorBase.AcceleratedRepair;
	}
	
	/// <summary>
	/// Dismisses any banner and balloon before opening the shop at its ticket section.
	/// </summary>
	virtual protected void GoToTicketOffice()
	{
		if(CurrentBannerPanel != null)
		{
			CurrentBannerPanel.Dismiss();
		}
		if(CurrentBalloonPanel != null)
		{
			CurrentBalloonPanel.Dismiss();
		}
		SceneManager.Instance.OpenShopMenu();
		ShopMenu.Instance.GoToTicketOffice();		
	}
}
