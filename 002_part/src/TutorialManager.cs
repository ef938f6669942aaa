/*
 * Drives a scripted tutorial as an ordered array of states, each holding actions that fire once
 * after their own delay. Once Load or NewLocal has initialized the manager in the local player
 * scene, Update starts the tutorial on its first frame and then calls RunState on the current
 * state every frame. A state ends when an action sets its change-state flag, a registered button
 * is tapped, or game code reports a matching event through the Check and Notify methods. Each of
 * these calls ChangeState, which logs an analytics step, cleans up the state's objects and
 * advances the index, with an optional jump. The manager is a lazily found singleton, and Save
 * writes the nearest savable state index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One configurable tutorial step whose public fields are set in the inspector. The private fields
/// track run progress: time waited, whether the step has fired, and whether it asked for a state
/// change.
/// </summary>
[System.Serializable]
public class TutorialAction
{
	public ActionType	_actionType;
	public GameObject	_target;
	public string		_targetName;
	/// <summary>
	/// Read by the manager when a production-completed or placeable-interaction match ends the
	/// state. -1 means no jump, and the manager only honours values above 1 that do not exceed the
	/// state count.
	/// </summary>
	public int			_skipToState = -1;
	/// <summary>
	/// Offset added to the spawn position for ActionCreate, and the end value for the translate,
	/// scale and rotate animations.
	/// </summary>
	public Vector3		_transform = new Vector3(0, 0, 0);
	public float		_delay;
	public float		_duration;
	public string		_textID;
	/// <summary>
	/// Either the literal "UICamera", which uses the position cached by the manager, or the name of
	/// a scene object found with GameObject.Find.
	/// </summary>
	public string		_positionRelativeTo = "UICamera";
	public Color		_color;
	public TutorialPlaceableStates _state;
	public bool			_linkToPlaceable;
	public bool			_destroyAtEndState;
	public bool			_disableAtEndState;
	public bool			_callFunctionAtEnd;
	public string		_childOf = string.Empty;
	/// <summary>
	/// Only a positive value is applied to the game's time multiplier; zero or a negative value
	/// leaves it unchanged.
	/// </summary>
	public float		_speed = 1f;
	public bool			_controlEnabled = true;

	private float		_timeElapsed;
	/// <summary>
	/// Once _executed is set, nothing in TutorialAction clears it, so ExecuteAction runs a single
	/// time per instance.
	/// </summary>
	private bool		_executed;
	private bool		_changeState;
	/// <summary>
	/// Instance ID of the clone made by the last ActionCreate; it is zero until one runs.
	/// </summary>
	private int			_instanceID;

	//-------------------------------------------------------------------------
	public int InstanceID
	{
		get { return _instanceID; }
	}

	//-------------------------------------------------------------------------
	public void ExecuteAction()
	{
		// The inspector reference wins; otherwise the target is found by name. ActionSetText skips
		// this step because it parses _targetName itself.
		GameObject target = _target;

		if (_target == null && _actionType != ActionType.ActionSetText)
		{
			target = GameObject.Find(_targetName);
		}

		switch (_actionType)
		{
			case ActionType.ActionChangeStateOnClick:
				if (target!=null)
				{
					UIButton button = target.GetComponent<UIButton>();
					if (button != null)
					{
						// Registers the manager's tap handler, which advances the state and then
						// removes itself from this button.
						button.AddInputDelegate(TutorialManager.Instance.OnClickChangeState);
						button.controlIsEnabled = true;
					}
				}
				else
				{
					// Fallback lookup under MainGrid; the found object is only checked so a
					// warning can be logged, and no delegate is attached.
					target = GameObject.Find("MainGrid/" + _targetName);
					if (target == null)
					{
						Debug.LogWarning("Target not found in ActionChangeStateOnClick");
					}
				}
				break;

			case ActionType.ActionChangeState:
				_changeState = true;
				break;
	
			case ActionType.ActionEnable:
				if (target!=null)
				{
					// The true argument includes inactive children, so buttons on hidden UI are
					// switched as well.
					UIButton[] buttons = target.GetComponentsInChildren<UIButton>(true);

					for (int i=0; i<buttons.GetLength(0); i++)
					{
						buttons[i].controlIsEnabled = true;
					}
				}
				break;

			case ActionType.ActionDisable:
				if (target!=null)
				{
					UIButton[] buttons = target.GetComponentsInChildren<UIButton>(true);
					for (int i=0; i<buttons.GetLength(0); i++)
					{
						buttons[i].controlIsEnabled = false;
					}
				}
				else
				{
					Debug.Log("Target on tutorial is null");
				}
				break;

			case ActionType.ActionDestroy:
				if (target!=null)
				{
					Object.Destroy(target);
					target = null;
				}
				break;

			case ActionType.ActionCreate:
				if (target == null)
				{
					break;
				}

				// Clones the target, which serves as a prefab; only the clone is positioned and
				// tracked.
				GameObject newObject = Object.Instantiate(target) as GameObject;
				
				// Only clones given a parent name are recorded in RemoveFromPool, so that
				// ReleaseFromPool destroys them at the next state change. Other clones rely on
				// DestroyObjects finding their "(Clone)" name when _destroyAtEndState is set.
				if (_childOf != string.Empty)
				{
					GameObject o = GameObject.Find(_childOf);
					if (o != null)
					{
						newObject.transform.parent = o.transform;
					}
					TutorialManager.Instance.RemoveFromPool.Add(newObject);
				}

				_instanceID = newObject.GetInstanceID();

				Vector3 position = new Vector3(0, 0 ,0);
				
				// Example: with the default "UICamera", a _transform of (0, 2, 0) and the cached
				// position still at its default (0, 1000, 0), the clone lands at (0, 1002, 0).
				if (_positionRelativeTo == "UICamera")
				{
					position = TutorialManager.Instance.UiCameraPosition;
				}
				else
				{
					GameObject go = GameObject.Find(_positionRelativeTo);
					
					if (go != null)
					{
						position = go.transform.position;
					}
					
					// For a placeable link, the anchor sprite is offset by the placeable's
					// position. A separate TutorialAnchor object is created at the clone's final
					// position and handed to a UICameraAnchor added to the clone.
					if (_linkToPlaceable == true && go != null)
					{
						Transform anchor = go.transform.FindChild("UIAnchor");
						SpriteRoot sr = anchor.GetComponent<SpriteRoot>();
						
						if (sr != null)
						{
							sr.SetOffset(position);
						}
						
						UICameraAnchor cameraAnchor = newObject.AddComponent<UICameraAnchor>();
						GameObject tutorialAnchor = new GameObject("TutorialAnchor");
						tutorialAnchor.layer = 8;
						tutorialAnchor.transform.position = position + _transform;
						cameraAnchor._anchor = tutorialAnchor.transform;
					}
				}

				newObject.transform.position = position + _transform;
				break;

			case ActionType.ActionTranslate:
				if (target!=null)
				{
					// Animates to _transform as an end value over _duration seconds, with no delay
					// and no callbacks; scale and rotate follow the same pattern.
					AnimatePosition.Do(target, EZAnimation.ANIM_MODE.To, _transform, EZAnimation.linear, _duration, 0, null, null);
				}
				break;

			case ActionType.ActionScale:
				if (target!=null)
				{
					AnimateScale.Do(target, EZAnimation.ANIM_MODE.To, _transform, EZAnimation.linear, _duration, 0, null, null);
				}
				break;

			case ActionType.ActionRotate:
				if (target!=null)
				{
					AnimateRotation.Do(target, EZAnimation.ANIM_MODE.To, _transform, EZAnimation.linear, _duration, 0, null, null);
				}
				break;

			case ActionType.ActionFade:
				if (target!=null)
				{
					// Each sprite under the target, including inactive ones, fades toward _color
					// over _duration.
					SpriteRoot[] sprites = target.GetComponentsInChildren<SpriteRoot>(true);

					for (int i=0; i<sprites.GetLength(0); i++)
					{
						FadeSprite.Do(sprites[i], EZAnimation.ANIM_MODE.To, _color, EZAnimation.linear, _duration, 0, null, null);
					}
				}
				break;

			case ActionType.ActionBringIn:
				if (target!=null)
				{
					UIPanel panel = target.GetComponent<UIPanel>();
					if (panel != null)
					{
						// The transition name must match one defined on the panel, or nothing
						// plays.
						panel.StartTransition("Bring In Forward");
					}
				}
				break;

			case ActionType.ActionDismiss:
				if (target!=null)
				{
					UIPanel panel = target.GetComponent<UIPanel>();
					if (panel != null)
					{
						panel.StartTransition("Dismiss Back");
					}
				}
				break;

			case ActionType.ActionSetText:
				// A _targetName of the form "Parent-Child" finds Parent, then its child named
				// Child. Without a dash, the whole string is a plain object name. With more than
				// one dash, as in "A-B-C", only A and B are used.
				string [] targetMap = _targetName.Split('-');

				if (targetMap.GetLength(0) > 1)
				{
					target = GameObject.Find(targetMap[0]);

					if (target != null)
					{
						Transform child = target.transform.FindChild(targetMap[1]);
						target = child != null ? child.gameObject : null;
					}
				}
				else
				{
					target = GameObject.Find(_targetName);
				}

				if (target != null)
				{
					SpriteText txt = target.GetComponent<SpriteText>();

					if (txt != null)
					{
						// _textID is assigned to the text unchanged; no lookup is done here.
						txt.Text = _textID;
					}
				}
				break;

			case ActionType.ActionCallMethodOnTarget:
				break;

			case ActionType.ActionShowTip:
				// Both calls go through the manager's MessageBar, which CreateTip assigns when the
				// tutorial starts.
				TutorialManager.Instance.MessageBar.ShowMessage();
				TutorialManager.Instance.MessageBar.SetMessageText(_textID);
				break;

			case ActionType.ActionHideTip:
				TutorialManager.Instance.MessageBar.HideMessage();
				break;

			case ActionType.ActionEnableShopItem:
				// Records the single shop item the tutorial currently allows. StartTutorial
				// gathers every such ID into ShopItemData in advance.
				TutorialManager.Instance.CurrentShopItemEnabled = _textID;
				break;

			case ActionType.ActionSetTabOnShop:
				ShopMenu.Instance.GoToTab(_targetName);
				break;

			case ActionType.ActionDisablePanning:
				if (TutorialManager.Instance._colliderPrefab!=null)
				{
					// When no target reference is set, the collider clone's name replaces
					// _targetName. Later name lookups, such as DestroyObjects with
					// _destroyAtEndState, then find this instance.
					GameObject collider = Object.Instantiate(TutorialManager.Instance._colliderPrefab) as GameObject;

					if (_target==null)
					{
						_targetName = collider.name;
					}
				}
				break;

			// Does nothing when executed; NotifyPlaceableEvent matches this action against
			// reported placeable events instead.
			case ActionType.ActionProductionCompleted:
				break;

			case ActionType.ActionEnableRecipe:
				TutorialManager.Instance.CurrentRecipe = _textID;
				break;

			case ActionType.ActionHideBalloon:
				if (target!=null)
				{
					BehaviorBaseControl bcontrol = target.GetComponent<BehaviorBaseControl>();
					bcontrol.HideBalloon = true;
					bcontrol.OnHideUI();
				}
				break;

			case ActionType.ActionShowBalloon:
				if (target!=null)
				{
					BehaviorBaseControl bcontrol1 = target.GetComponent<BehaviorBaseControl>();
					bcontrol1.HideBalloon = false;
				}
				break;
	
			case ActionType.ActionChangeSpeed:
				if (_speed > 0f)
				{
					GameManager.Instance.TimeMultiplier = _speed;
				}
				break;

			// Does nothing when executed; CheckWaitColletRewards matches this action by name
			// instead.
			case ActionType.ActionWaitCollectRewards:
				break;
		}
	}

	//-------------------------------------------------------------------------
	public bool RunAction()
	{
		// Time accumulates only until the action fires. With _delay 0 it fires on the first call;
		// with _delay 0.5 at 60 frames per second it fires around the 31st call.
		if (_timeElapsed>=_delay && !_executed)
		{
			_executed = true;
			ExecuteAction();
		}

		if (!_executed)
		{
			_timeElapsed += Time.deltaTime;
		}

		// The flag stays set once ActionChangeState has run, so RunState sees true from that call
		// on.
		return _changeState;
	}
}

[System.Serializable]
public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Cached singleton, found lazily by Instance and cleared in OnDestroy so that a later lookup
	/// can find a replacement.
	/// </summary>
	private static TutorialManager _instance = null;

	public	TutorialStateList[] _states = new TutorialStateList[0];
	/// <summary>
	/// Index into _states. A value equal to or past the array length means the tutorial is over,
	/// and Update handles that on its next frame.
	/// </summary>
	public	int _currentState;
	public  GameObject _arrowPrefab;
	public	GameObject _spotLightPrefab;
	public	GameObject _popupTipPrefab;
	public	GameObject _colliderPrefab;

	private List<string> _shopItemData = new List<string>();
	private bool _runTutorial;
	private string _methodToInvoke;
	private MonoBehaviour _scriptToInvoke;
	private bool _showPopup;
	/// <summary>
	/// One-shot jump target for the next ChangeState. -1 means none, and ChangeState resets it
	/// after each use.
	/// </summary>
	private int _skipToState = -1;
	private bool _initialized;
	private	GameObject _arrowToDestroy;
	private MessageBarBehavior _messageBar;
	private	GameObject _popupTip;
	/// <summary>
	/// True until the first initialized Update, which spends that frame calling StartTutorial
	/// instead of running a state.
	/// </summary>
	private bool _delayRun = true;
	/// <summary>
	/// Clones created by ActionCreate under a parent; ReleaseFromPool unparents and destroys them
	/// on each state change.
	/// </summary>
	private List<GameObject> _removeFromPool = new List<GameObject>();
	private string _currentRecipe = string.Empty;
	/// <summary>
	/// Used for UICamera-relative placement until StartTutorial copies the real position of the
	/// object named UICamera.
	/// </summary>
	private Vector3 _uiCameraPosition = new Vector3(0, 1000, 0);
	private string _currentShopItemEnabled = string.Empty;

	//-------------------------------------------------------------------------
	public static TutorialManager Instance
	{ 
        get 
        {      
            if(_instance == null) 
            { 
                _instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager; 
			} 
            return _instance; 
        } 
    } 

	//-------------------------------------------------------------------------
	private void OnDestroy()
	{
		_instance = null;
	}

	//-------------------------------------------------------------------------
	public List<GameObject> RemoveFromPool
	{
		get
		{
			return _removeFromPool;
		}
		set
		{
			_removeFromPool = value;
		}
	}

	//-------------------------------------------------------------------------
	public string CurrentRecipe
	{
		get
		{
			return _currentRecipe;
		}
		set
		{
			_currentRecipe = value;
		}
	}

	//-------------------------------------------------------------------------
	public Vector3 UiCameraPosition
	{
		get
		{
			return _uiCameraPosition;
		}
	}

	//-------------------------------------------------------------------------
	public string CurrentShopItemEnabled
	{
		get
		{
			return _currentShopItemEnabled;
		}
		set
		{
			_currentShopItemEnabled = value;
		}
	}

	//-------------------------------------------------------------------------
	public GameObject ArrowToDestroy
	{
		set
		{
			_arrowToDestroy = value;
		}
	}

	//-------------------------------------------------------------------------
	public bool RunningTutorial
	{
		get
		{
			return _runTutorial;
		}
	}

	//-------------------------------------------------------------------------
	public List<string> ShopItemData
	{
		get
		{
			return _shopItemData;
		}
		set
		{
			_shopItemData = value;
		}
	}

	//-------------------------------------------------------------------------
	public int CurrentState
	{
		get
		{
			return _currentState;
		}
		set
		{
			_currentState = value;
		}
	}

	//-------------------------------------------------------------------------
	public MessageBarBehavior MessageBar
	{
		get
		{
			return _messageBar;
		}
	}

	//-------------------------------------------------------------------------
	public GameObject PopupTip
	{
		get
		{
			return _popupTip;
		}
	}

	//-------------------------------------------------------------------------
	private void Start()
	{
		// Hides the balloon on MainGrid/Bigtop(Clone) after 0.4 seconds, calling the method by
		// name through Invoke.
		Invoke("HideBalloon", 0.4f);
	}

	//-------------------------------------------------------------------------
	private void ShowBalloon()
	{
		GameObject bigTop = GameObject.Find("MainGrid/Bigtop(Clone)");

		if (bigTop != null)
		{
			BehaviorBaseControl bcontrol = bigTop.GetComponent<BehaviorBaseControl>();
			bcontrol.HideBalloon = false;
		}
	}

	//-------------------------------------------------------------------------
	private void HideBalloon()
	{
		GameObject bigTop = GameObject.Find("MainGrid/Bigtop(Clone)");

		if (bigTop != null)
		{
			BehaviorBaseControl bcontrol = bigTop.GetComponent<BehaviorBaseControl>();
			bcontrol.HideBalloon = true;
			bcontrol.OnHideUI();
		}
	}

	//-------------------------------------------------------------------------
	private void Update()
	{
		// Nothing runs outside the local player's scene.
		if (!SceneManager.Instance.IsLocalPlayerScene)
		{
			return;
		}

		// Until Load or NewLocal calls Initialize(true), HUD buttons are forced off on every
		// frame.
		if (_initialized == false)
		{
			DisableAll();
			return;
		}

		// The first initialized frame only starts the tutorial; states begin running on the next
		// frame.
		if (_delayRun)
		{
			_delayRun = false;

			if (_runTutorial)
			{
				GameManager.Instance.TutorialEnabled = true;
				StartTutorial();
			}
		}
		else
		{
			if (_runTutorial)
			{
				// An index past the end means every state has run. Controls come back, the message
				// bar is destroyed after one second, and camera zoom is re-enabled with a zoom to
				// 0.3. Clearing _runTutorial stops this branch from repeating.
				if (_states.GetLength(0) > _currentState)
				{
					RunState(_currentState);
				}
				else
				{
					// End
					EnableAll();

					GameManager.Instance.TutorialEnabled = false;
					_runTutorial = false;

					if (_messageBar != null)
					{
						UnityEngine.Object.DestroyObject(_messageBar.gameObject, 1f);
					}

					CameraController cam = Camera.mainCamera.GetComponent<CameraController>();
					cam.ZoomEnabled = true;
					cam.ZoomTo(0.3f);

					Debug.Log("End Tutorial");
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	public void StartTutorial()
	{
		// With an empty state array, the tutorial stays off.
		if (_states.GetLength(0) > 0)
		{
			GameObject uiCamera = GameObject.Find("UICamera");

			if (uiCamera!=null)
			{
				_uiCameraPosition = uiCamera.transform.position;
			}

			// The welcome popup appears only when starting from state 0. Its OK button calls
			// ClosePopup, which advances past that state.
			if (_currentState==0)
			{
				CreateWelcomePopup();
			}
			
			_runTutorial = true;

			// Get the list of all the items to be enabled in the shop later
			foreach (TutorialStateList states in _states)
			{
				foreach (TutorialAction action in states._actions)
				{
					// Collects each distinct, non-empty shop item ID across all states. Entries
					// already in _shopItemData are kept, so repeated calls add no duplicates.
					if (action._actionType==ActionType.ActionEnableShopItem && action._textID!=string.Empty && !_shopItemData.Contains(action._textID))
					{
						_shopItemData.Add(action._textID);
					}
				}
			}

			// CreateTip must run before any action uses MessageBar, because it assigns
			// _messageBar. HUD buttons then start disabled, and zoom stays locked until the
			// tutorial ends or is skipped.
			CreateTip();
			DisableAll();

			CameraController cameraController = Camera.mainCamera.GetComponent<CameraController>();
			cameraController.ZoomEnabled = false;

			SetState(_currentState);
		}
	}

	//-------------------------------------------------------------------------
	public void SetState(int state)
	{
		_currentState = state;
	}

	//-------------------------------------------------------------------------
	public void ChangeState()
	{
		// Leaving a state hides any tip and sets the time multiplier back to 1, undoing
		// ActionChangeSpeed.
		if (_messageBar)
		{
			_messageBar.HideMessage();
		}

		GameManager.Instance.TimeMultiplier = 1;

		// Past the last state, this only restores HUD buttons and destroys the tip after 0.2
		// seconds.
		if (_currentState<_states.GetLength(0))
		{
			string analyticsStep = string.Empty;
			// Maps the Name of the finishing state to an analytics event. A name must match
			// exactly; unmatched names log nothing.
			switch (_states[_currentState].Name)
			{
				case "First text and enable shop icon":
					analyticsStep = "TUTORIAL_STEP_01_TAP_ON_HAMMER_CAROUSEL";
					break;

				case "Shop menu, select CT":
					analyticsStep = "TUTORIAL_STEP_02_TAP_ON_CAROUSEL";
					break;

				case "Disable ballon placement buttons":
					analyticsStep = "TUTORIAL_STEP_03_PLACE_CAROUSEL";
					break;

				case "Show hint: well done!":
					analyticsStep = "TUTORIAL_STEP_04_COLLECT_FROM_CAROUSEL";
					break;

				case "Build a vending stand":
					analyticsStep = "TUTORIAL_STEP_05_TAP_ON_HAMMER_VENDING_STAND";
					break;

				case "Shop vending stand":
					analyticsStep = "TUTORIAL_STEP_06_TAP_ON_VENDING_STAND";
					break;
	
				case "Placing a Vending Stand":
					analyticsStep = "TUTORIAL_STEP_07_PLACE_VENDING_STAND";
					break;

				case "Popup building - speed up":
					analyticsStep = "TUTORIAL_STEP_08_SPEED_UP_VENDING_STAND";
					break;

				case "Choose a recipe":
					analyticsStep = "TUTORIAL_STEP_09_SET_RECIPE";
					break;
	
				case "We're almost done":
					analyticsStep = "TUTORIAL_STEP_10_TAP_ON_HAMMER_MAGICIAN";
					break;

				case "Shop magician":
					analyticsStep = "TUTORIAL_STEP_11_TAP_ON_MAGICIAN";
					break;
	
				case "Placing a magician":
					analyticsStep = "TUTORIAL_STEP_12_PLACE_MAGICIAN";
					break;
	
				case "Show Big Top":
					analyticsStep = "TUTORIAL_STEP_13_TAP_ON_BIGTOP";
					break;

				case "Select slot 1":
					analyticsStep = "TUTORIAL_STEP_14_TAP_ON_SLOT1_BIGTOP";
					break;

				case "Select Participant":
					analyticsStep = "TUTORIAL_STEP_15_TAP_ON_MAGICIAN_BIGTOP";
					break;

				case "Perform Show":
					analyticsStep = "TUTORIAL_STEP_16_TAP_ON_PERFORM_SHOW";
					break;
			}

			if (analyticsStep != string.Empty)
			{
				GameAnalytics.QueueLogEvent(analyticsStep);
			}

			TutorialStateList state = _states[_currentState];

			TutorialAction [] actions = state._actions;

			// A script registered through SetScript and SetScriptMethod is attached to each
			// click-to-advance button of the finishing state. It is invoked at once if any action
			// has _callFunctionAtEnd, then cleared, so it applies to a single transition.
			if (_scriptToInvoke!=null)
			{
				bool doInvoke = false;

				for (int i=0; i<actions.GetLength(0); i++)
				{
					if (actions[i]._callFunctionAtEnd)
					{
						doInvoke = true;
					}

					if (actions[i]._actionType==ActionType.ActionChangeStateOnClick)
					{
						GameObject target = actions[i]._target;
						
						if (actions[i]._target == null)
						{
							target = GameObject.Find(actions[i]._targetName);
						}

						UIButton button = target != null ? target.GetComponent<UIButton>() : null;

						if (button != null)
						{
							button.scriptWithMethodToInvoke = _scriptToInvoke;
							button.methodToInvoke = _methodToInvoke;
						}
					}
				}

				if (doInvoke)
				{
					_scriptToInvoke.Invoke(_methodToInvoke, 0);
				}

				_scriptToInvoke = null;
			}

			// Cleanup runs in this order: objects the finishing state marked, pooled clones, the
			// spotlight found by name, then the arrow set through ArrowToDestroy.
			_states[_currentState].DestroyObjects();

			ReleaseFromPool();

			GameObject spotlight = GameObject.Find("Spotlight(Clone)");
			
			if (spotlight!=null)
			{
				Object.DestroyObject(spotlight);
				spotlight = null;
			}

			if (_arrowToDestroy != null)
			{
				_arrowToDestroy.transform.parent = null;
				Object.DestroyObject(_arrowToDestroy);
				_arrowToDestroy = null;
			}

			_currentRecipe = string.Empty;
			// Advances by one, then applies any pending jump. Example: with 10 states and
			// _skipToState 5, the index becomes 4. Values of 0, 1 or above 10 are ignored, and the
			// plain increment stands.
			_currentState++;

			if (_skipToState>1 && _skipToState<=_states.GetLength(0))
			{
				_currentState = _skipToState - 1;
			}

			_skipToState = -1;

			if (_states.GetLength(0) > _currentState)
			{
				Debug.Log ("STATE: " + _states[_currentState].Name);
			}
		}
		else
		{
			EnableAll();

			if (_popupTip != null)
			{
				Object.DestroyObject(_popupTip, 0.2f);
				_popupTip = null;
			}
		}
	}

	//-------------------------------------------------------------------------
	public void RunState(int state)
	{
		// Runs the state's actions in order. The first action that reports a state change triggers
		// ChangeState and stops the loop, so the remaining actions of that state are skipped.
		TutorialStateList tState = _states[state];

		TutorialAction [] actions = tState._actions;

		for (int i=0; i<actions.GetLength(0); i++)
		{
			bool changeState = actions[i].RunAction();

			if (changeState)
			{
				ChangeState();
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	public void DisableAll()
	{
		// Only buttons under the object named HUD are affected, including inactive ones.
		GameObject HUD = GameObject.Find("HUD");

		if (HUD!=null)
		{
			DisableButtons(HUD);
		}
	}

	//-------------------------------------------------------------------------
	public void EnableAll()
	{
		GameObject HUD = GameObject.Find("HUD");
		
		if (HUD!=null)
		{
			EnableButtons(HUD);
		}
	}

	//-------------------------------------------------------------------------
	public void SetScript(MonoBehaviour script)
	{
		// Paired with SetScriptMethod; ChangeState uses both on the next transition and then drops
		// the script.
		_scriptToInvoke = script;
	}

	//-------------------------------------------------------------------------
	public void SetScriptMethod(string methodToInvoke)
	{
		_methodToInvoke = methodToInvoke;
	}

	//-------------------------------------------------------------------------
	private void DisableButtons(GameObject target)
	{
		UIButton [] buttons = target.GetComponentsInChildren<UIButton>(true);
		
		for (int i=0; i<buttons.GetLength(0); i++)
		{
			buttons[i].controlIsEnabled = false;
		}
	}

	//-------------------------------------------------------------------------
	private void EnableButtons(GameObject target)
	{
		UIButton [] buttons = target.GetComponentsInChildren<UIButton>(true);
		
		for (int i=0; i<buttons.GetLength(0); i++)
		{
			buttons[i].controlIsEnabled = true;
		}
	}

	//-------------------------------------------------------------------------
	private void CreateTip()
	{
		if (_popupTipPrefab!=null)
		{
			_popupTip = Object.Instantiate(_popupTipPrefab) as GameObject;
			_messageBar = _popupTip.GetComponent<MessageBarBehavior>();
		}
	}

	//-------------------------------------------------------------------------
	public void OnClickChangeState(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}

		// Only a tap advances the state. The handler then removes itself from the tapped button,
		// so each registration advances the tutorial once.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ChangeState();

			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
			button.RemoveInputDelegate(OnClickChangeState);
		}
	}

	//-------------------------------------------------------------------------
	public void CreateWelcomePopup()
	{
		PopupInfo obj = new PopupInfo();
		obj.PopupID = 0;
		obj.Title = "Welcome to Circus!";
        obj.Message = "Follow my lead and you will be up and running in no time!";
        obj.ButtonOneLabel = "OK";
		// Button one calls ClosePopup on this manager by name. _showPopup marks that closing the
		// popup should advance the state.
		obj.ButtonOneScriptToInvoke = this;
		obj.ButtonOneMethodToInvoke = "ClosePopup";
		obj.IconOneID = 0;

        PopupManager.Instance.ShowPopup(obj);
		
		_showPopup = true;
	}
	
	//-------------------------------------------------------------------------
	private void ClosePopup()
	{
		PopupManager.Instance.ClosePopup();

		// The flag lets only the first close after the welcome popup advance the state; toggling
		// it back prevents a second advance.
		if (_showPopup)
		{
			ChangeState();
			_showPopup = !_showPopup;
		}
	}

	//-------------------------------------------------------------------------
	public bool CheckObjectDisabled(string name)
	{
		// Reports whether the current state has an ActionDisable naming this object. It matches
		// the target reference's name when one is set, otherwise _targetName. _currentState must
		// be a valid index.
		TutorialAction [] actions = _states[_currentState]._actions;

		for (int i=0; i<actions.GetLength(0); i++)
		{
			if (actions[i]._actionType==ActionType.ActionDisable)
			{
				if (actions[i]._target!=null)
				{
					if (actions[i]._target.name==name)
					{
						return true;
					}
				}
				else
				{
					if (actions[i]._targetName==name)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	//-------------------------------------------------------------------------
	public void NotifyPlaceableEvent(string placeableName, TutorialPlaceableStates state)
	{
		// Advances when a production-completed action in the current state matches both the
		// placeable name and the reported state, taking that action's skip target. Only the first
		// match counts.
		TutorialAction [] actions = _states[_currentState]._actions;

		for (int i=0; i<actions.GetLength(0); i++)
		{
			if (actions[i]._actionType==ActionType.ActionProductionCompleted)
			{
				if (actions[i]._target!=null)
				{
					if (actions[i]._target.name==placeableName && state==actions[i]._state)
					{
						_skipToState = actions[i]._skipToState;
						ChangeState();
						break;
					}
				}
				else
				{
					if (actions[i]._targetName==placeableName && state==actions[i]._state)
					{
						_skipToState = actions[i]._skipToState;
						ChangeState();
						break;
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	public void CheckWaitColletRewards(string name)
	{
		// Uses the same name matching as NotifyPlaceableEvent, for reward-collection actions, but
		// sets no skip target.
		TutorialAction [] actions = _states[_currentState]._actions;
		
		for (int i=0; i<actions.GetLength(0); i++)
		{
			if (actions[i]._actionType==ActionType.ActionWaitCollectRewards)
			{
				if (actions[i]._target!=null)
				{
					if (actions[i]._target.name==name)
					{
						ChangeState();
						break;
					}
				}
				else
				{
					if (actions[i]._targetName==name)
					{
						ChangeState();
						break;
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	private void Initialize(bool isLocalScene)
	{
		// Also re-enables HUD buttons; StartTutorial disables them again if the tutorial goes on
		// to run.
		_initialized = isLocalScene;
		GameManager.Instance.TutorialEnabled = isLocalScene;
		EnableAll();
	}

	//-------------------------------------------------------------------------
	public bool NewLocal()
	{
		// Returns true only on the first call in a local player scene, which starts the tutorial
		// from state 0.
		if (_initialized)
		{
			return false;
		}

		if (SceneManager.Instance == null || !SceneManager.Instance.IsLocalPlayerScene)
		{
			return false;
		}

		Initialize(true);

		_runTutorial = true;
		_currentState = 0;

		return true;
	}

	//-------------------------------------------------------------------------
	public void CheckPlaceableInteraction(string name)
	{
		// Only _targetName is compared, not a target reference. A match applies the action's skip
		// target and advances.
		TutorialAction [] actions = _states[_currentState]._actions;

		for (int i=0; i<actions.GetLength(0); i++)
		{
			if (actions[i]._actionType==ActionType.ActionChangeStateOnClick && actions[i]._targetName==name)
			{
				_skipToState = actions[i]._skipToState;
				ChangeState();
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	public void SkipTutorial()
	{
		// Skipping tears down the same UI as normal completion but leaves _currentState unchanged.
		if (!_initialized || !_runTutorial)
		{
			return;
		}

		if (_messageBar)
		{
			_messageBar.HideMessage();
		}

		_states[_currentState].DestroyObjects();

		if (_arrowToDestroy != null)
		{
			_arrowToDestroy.transform.parent = null;
			Object.DestroyObject(_arrowToDestroy);
			_arrowToDestroy = null;
		}
		
		_runTutorial = false;

		GameManager.Instance.TutorialEnabled = false;
		GameManager.Instance.TimeMultiplier = 1;

		EnableAll();

		Camera.mainCamera.GetComponent<CameraController>().ZoomEnabled = true;

		if (_popupTip != null)
		{
			Object.DestroyObject(_popupTip, 0.2f);
			_popupTip = null;
		}
	}

	//-------------------------------------------------------------------------
	public void ReleaseFromPool()
	{
		// Unparents and destroys each pooled clone, then empties the list so that no clone is
		// handled twice.
		foreach (GameObject go in _removeFromPool)
		{
			go.transform.parent = null;
			Object.DestroyObject(go);
		}

		_removeFromPool.Clear();
	}

	//-------------------------------------------------------------------------
	public void Save( SaveObject saveObject, SaveDocument doc )
	{
		saveObject["TutorialEnabled"] = _runTutorial;

		// Walks back from the current state to the nearest one not flagged _doNotSaveThisState.
		// Example: at state 5 with states 5 and 4 flagged, state 3 is saved. An index at or past
		// the end, as after finishing, is saved unchanged. If every state down to 0 is flagged, no
		// TutorialState is written.
		for (int i=_currentState; i>=0; i--)
		{
			if (i>=_states.GetLength(0))
			{
				saveObject["TutorialState"] = i;
				break;	
			}

			if (!_states[i]._doNotSaveThisState)
			{
				saveObject["TutorialState"] = i;
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	public void Load( SaveObject saveObject, SaveDocument doc )
	{
		// Outside the local player scene, only re-enables HUD buttons after 1.5 seconds.
		if ( SceneManager.Instance == null || !SceneManager.Instance.IsLocalPlayerScene )
		{
			Invoke("EnableAll", 1.5f);
			return;
		}

		// Initialize sets _initialized, so Update becomes active from here on. The loaded flag
		// then decides whether StartTutorial actually begins.
		Initialize(SceneManager.Instance.IsLocalPlayerScene);

		_runTutorial = (bool)saveObject["TutorialEnabled"];
		_currentState = (int)saveObject["TutorialState"];

		if (!_runTutorial)
		{
			// With the tutorial finished, the balloon hidden in Start is shown again after 0.5
			// seconds.
			Invoke("ShowBalloon", 0.5f);
		}
	}
}
