/*
 * Runs interactive placement of the Placeable on this object. DoPlacing is a coroutine that shows
 * a balloon panel, makes one tile marker per footprint cell and lifts the object off its grid.
 * Each frame it then checks the footprint until a balloon button or the remove popup clears
 * _placing. Meanwhile OnPointerEvent moves the object along the grid plane under a single held
 * pointer and drives camera dragging. Tile markers forward their pointer events back here. When
 * the loop ends, the object is placed, restored or left off the grid depending on the chosen
 * Action and the last check, OnPlacingEnd is broadcast and the visuals are torn down.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Placeable))]
[AddComponentMenu("Grid System/Placing Controller")]
public class PlacingController : MonoBehaviour, IPointerEventHandler
{
	public enum Action
	{
		Add,
		Cancel,
		Remove
	}

	public GameObject _newPlacementBalloonPrefab;
	public GameObject _replacementBalloonPrefab;
	public GameObject _tileVisualPrefab;
	
	public Transform _balloonAnchor;
	
	public bool _snapPlacing = false;
	public bool _snapOnlyWhenReleased = false;
	
	public bool _allowReplace = true;
	
	// Placing management
	private bool _grabbed = false;
	/// <summary>
	/// Offset from the pointer's plane hit to the object position, taken on the first press so the
	/// grabbed point stays under the pointer instead of the object jumping to it.
	/// </summary>
	private Vector3 _grabbedOffset = Vector3.zero;
	/// <summary>
	/// Number of pointers currently down; the object only follows the pointer while this is exactly
	/// 1.
	/// </summary>
	private int _numPressedPointers = 0;
	
	// Placing support
	private bool _placing;
	/// <summary>
	/// One marker per footprint cell; the first index runs over Width and the second over Height,
	/// matching the projected tile X and Y used in CheckFootprint.
	/// </summary>
	private GameObject[,] _visualFootprintTiles;
	private Placeable _placeable;
	/// <summary>
	/// The button outcome that ended placing, read by DoPlacing after its loop and sent along with
	/// OnPlacingEnd.
	/// </summary>
	private Action _placingAction;
	private GameObject _balloon;
		
	public bool AllowReplace
	{
		get { return _allowReplace; }
	}
	
	public bool Placing
	{
		get { return _placing; }
	}
	
	/// <summary>
	/// Centre of the box around the object position and all projected tile centres, refreshed by
	/// every CheckFootprint; it is the snap target and the final position of a new placement.
	/// </summary>
	public Vector3 PlacingCenter
	{
		get;
		private set;
	}
	
	public Action PlacingAction
	{
		get { return _placingAction; }
	}

	/// <summary>
	/// Missing prefabs are only logged here, so a later use of them can still fail.
	/// </summary>
	private void Awake()
	{
		if (_newPlacementBalloonPrefab == null)
		{
			Debug.LogError("Missing placement balloon prefab", this);
		}

		if (_replacementBalloonPrefab == null)
		{
			Debug.LogError("Missing placement balloon prefab", this);
		}
		
		if (_tileVisualPrefab == null)
		{
			Debug.LogError("A visual tile prefab is required", this);
		}
		else if (_tileVisualPrefab.GetComponent<TileVisual>() == null)
		{
			Debug.LogError("Visual tiles require a TileVisual component attached");
		}

		_placeable = GetComponent<Placeable>();
	}
	
	/// <summary>
	/// While placing, pointer events move the object; otherwise only taps are reported to
	/// SceneManager.
	/// </summary>
	public void OnPointerEvent(ref PointerEvent pointerEvent)
	{
		Camera cam = Camera.main;
		
		CameraController camController = cam.GetComponent<CameraController>();
		
		if (_placing)
		{
			// Plane.Raycast fails when the ray is parallel to the plane or points away from it,
			// and in that case the current position is used.
			Vector3 proposedPlacement = transform.position;	// Fallback, should not use this

			float distance;
			
			if (_placeable.Grid.Plane.Raycast(pointerEvent.TestRay, out distance))
			{
				// Foundation collides with touch at least in one point: previous placement validation
				proposedPlacement = pointerEvent.TestRay.GetPoint(distance);
			}
			
			switch (pointerEvent.EventType)
			{
			case PointerEvent.Type.Press:
			{
				++_numPressedPointers;
				// Only the first press grabs; a second pointer raises the count to 2, which stops
				// Drag from moving the object until the count is back to 1.
				if (_numPressedPointers == 1)
				{
					_grabbed = true;
					
					// Example: object at (5,0,5) pressed at hit (4,0,6) gives an offset of
					// (1,0,-1); dragging to hit (7,0,7) then puts the object at (8,0,6).
					_grabbedOffset = transform.position - proposedPlacement;
					
					camController.DraggingMode = true;
					camController.DraggingPos = pointerEvent.DevicePosition;
				}
				break;
			}
			
			// NoChange is handled like Drag, so the position is recomputed from the current ray on
			// every event while the pointer is held.
			case PointerEvent.Type.NoChange:
			case PointerEvent.Type.Drag:
			{
				if (_numPressedPointers == 1)
				{
					transform.position = proposedPlacement + _grabbedOffset;
					camController.DraggingPos = pointerEvent.DevicePosition;
				}
				break;
			}
			
			case PointerEvent.Type.Tap:
			case PointerEvent.Type.Release:
			{
				// Tap and Release both end a press; the count is clamped back to 0 so extra
				// releases cannot leave it negative.
				--_numPressedPointers;
				if (_numPressedPointers <= 0)
				{
					camController.DraggingMode = false;
					// Only the last release ends camera dragging and passes the event on to the
					// camera object.
					pointerEvent.DispatchTo(cam.gameObject);
					_grabbed = false;
					_numPressedPointers = 0;
				}
				break;
			}
			}
		}
		else
		{
			if (pointerEvent.EventType == PointerEvent.Type.Tap)
			{
				SceneManager.Instance.NotifyPlaceableTap(gameObject);
			}
		}
	}

	/// <summary>
	/// Outside play mode nothing is torn down; in play mode disabling during placement removes the
	/// markers and the balloon.
	/// </summary>
	public void OnDisable()
	{
		if (Application.isPlaying)
		{
			DestroyTileVisuals();
			DestroyPlacementPanel();
		}
	}

	/// <summary>
	/// AddPlacing and CancelPlacing are balloon button targets; clearing _placing ends the
	/// DoPlacing loop on its next frame.
	/// </summary>
	public void AddPlacing()
	{
		_placing = false;
		_placingAction = Action.Add;
	}
	
	public void CancelPlacing()
	{
		_placing = false;
		_placingAction = Action.Cancel;
	}
	
	/// <summary>
	/// Target of the popup's Yes button: it closes the popup and broadcasts OnRemovePlacing before
	/// ending the loop with the Remove action.
	/// </summary>
	public void RemovePlacing()
	{
		PopupManager.Instance.ClosePopup();
		BroadcastMessage("OnRemovePlacing", SendMessageOptions.DontRequireReceiver);
		
		_placing = false;
		_placingAction = Action.Remove;
	}

	/// <summary>
	/// Target of the Sell button when selling is allowed; it needs an ItemName component, and a
	/// nonzero soft-currency sell cost switches the popup to the sell wording with that amount.
	/// </summary>
	private void ConfirmRemovePlacing()
	{
		ItemName itemName = GetComponent<ItemName>();
		PopupInfo info = new PopupInfo();
		info.PopupID = 0;
		
		if (itemName.Data.SellCost.SoftCurrency != 0)
		{
			info.Title = "Sell Building.";
			info.Message = "Do you really want to sell this building for "+itemName.Data.SellCost.SoftCurrency+" coins?";
		}
		else
		{
			info.Title = "Remove building.";
			info.Message = "Remove this building?";
		}

		info.ButtonOneLabel = "No";
		info.ButtonOneScriptToInvoke = PopupManager.Instance;
		info.ButtonOneMethodToInvoke = "ClosePopup";
		info.ButtonTwoLabel = "Yes";
		info.ButtonTwoScriptToInvoke = this;
		// Yes calls RemovePlacing on this controller by name, and No only closes the popup.
		info.ButtonTwoMethodToInvoke = "RemovePlacing";
		info.ButtonCancelScriptToInvoke = null;
		info.ButtonCancelMethodToInvoke = string.Empty;
		info.IconOneID = 0;
		PopupManager.Instance.ShowPopup(info);
	}
	
	private void NotifyCantBeRemoved()
	{
		PopupInfo info = new PopupInfo();
		info.PopupID = 0;
		info.Title = "Can't sell this item";
		info.Message = "This item can't be sold";
		info.ButtonCancelScriptToInvoke = PopupManager.Instance;
		info.ButtonCancelMethodToInvoke = "ClosePopup";
		info.IconOneID = 0;
		PopupManager.Instance.ShowPopup(info);
	}
	
	public void FlipX()
	{
		_placeable.FlippedX = !_placeable.FlippedX;
	}
	
	public void FlipY()
	{
		_placeable.FlippedY = !_placeable.FlippedY;
	}
	
	/// <summary>
	/// Rotation toggles between 0 and 90 degrees; any other rotation, such as 180, becomes 0.
	/// </summary>
	public void FlipRotate()
	{
		if (_placeable.Rotation == Placeable.RotateAngle.Angle0)
		{
			_placeable.Rotation = Placeable.RotateAngle.Angle90;
		}
		else
		{
			_placeable.Rotation = Placeable.RotateAngle.Angle0;
		}
	}

	public IEnumerator DoPlacing(bool isNew, bool canSell)
	{
		_placing = true;
		
		// Balloon things
		
		UIButton applyButton;
		UIPanel balloonPanel = CreatePlacementPanel(isNew, canSell, out applyButton);
		balloonPanel.BringIn();
		
		CreateTileVisuals();
		
		// We need to remove the from its current position to don't collide on checkings
		var lastValidState = _placeable.PlacedState;
		
		_placeable.Remove();
		
		BroadcastMessage("OnPlacingStart", SendMessageOptions.DontRequireReceiver);	
		
		bool validPlace = false;
		while (_placing)
		{
			// Besides validating, each check moves the markers and may snap the object, so it must
			// run every frame while placing.
			validPlace = CheckFootprint();
			if (!isNew)
			{
				// If the grab I'm dragging, update last valid if correct placement
				if (!_grabbed && validPlace)
				{
					lastValidState = _placeable.PlacedState;
				}
			}
			else
			{
				// For new objects the Confirm button is enabled only while the current footprint
				// is valid.
				applyButton.controlIsEnabled = validPlace;
			}
			
			yield return null;
		}
		
		// validPlace holds the result of the last check before the loop ended.
		if (isNew)
		{
			// A new object is placed at PlacingCenter only when Add was chosen on a valid spot;
			// after Cancel, Remove or an invalid spot it stays off the grid, as Remove left it.
			if (_placingAction == Action.Add && validPlace)
			{
				transform.position = PlacingCenter;
				_placeable.Place();
			}
		}
		else
		{
			// An existing object is always placed again whatever the action, and falls back to
			// lastValidState when the last check failed.
			if (!validPlace)
			{
				// On invalid position return it to its last valid position
				_placeable.SetPlaceableState(lastValidState);
			}
			_placeable.Place();
		}
		
		// The action goes with the message so receivers can tell Add, Cancel and Remove apart.
		BroadcastMessage("OnPlacingEnd", _placingAction, SendMessageOptions.DontRequireReceiver);
		DestroyTileVisuals();
		DestroyPlacementPanel();
	}
	
	/// <summary>
	/// Any previous balloon is destroyed first. New objects get Confirm and Cancel buttons,
	/// existing objects get Sell, and both get Flip. The buttons are found by fixed child paths
	/// under "Body". applyButton is null for existing objects, and DoPlacing only uses it when
	/// isNew.
	/// </summary>
	private UIPanel CreatePlacementPanel(bool isNew, bool allowRemove, out UIButton applyButton)
	{
		DestroyPlacementPanel();
		
		_balloon = Instantiate(isNew? _newPlacementBalloonPrefab : _replacementBalloonPrefab) as GameObject;
		
		UIPanel balloonPanel = _balloon.GetComponent<UIPanel>();
		if (balloonPanel == null)
		{
			Debug.LogError("Balloon should contain a UIPanel", _balloon);
		}
		
		UICameraAnchor cameraAnchor = _balloon.GetComponent<UICameraAnchor>();
		if (cameraAnchor == null)
		{
			Debug.LogError("No camera anchor on placement balloon", _balloon);
		}
		
		// Without an explicit balloon anchor, the balloon follows this object's own transform.
		Transform anchor = _balloonAnchor != null? _balloonAnchor : transform;
		cameraAnchor.Anchor = anchor;
		
		// Connect balloon buttons to this controller
		
		UIButton buttonFlip = _balloon.transform.FindChild("Body/ButtonFlip").gameObject.GetComponent<UIButton>();
		buttonFlip.scriptWithMethodToInvoke = this;
		buttonFlip.methodToInvoke = "FlipRotate";
		
		if (isNew)
		{
			applyButton = _balloon.transform.FindChild("Body/ButtonConfirm").gameObject.GetComponent<UIButton>();
			applyButton.scriptWithMethodToInvoke = this;
			applyButton.methodToInvoke = "AddPlacing";
			
			UIButton buttonCancel = _balloon.transform.FindChild("Body/ButtonCancel").gameObject.GetComponent<UIButton>();
			buttonCancel.scriptWithMethodToInvoke = this;
			buttonCancel.methodToInvoke = "CancelPlacing";
		}
		else
		{
			applyButton = null;
			
			UIButton buttonSell = _balloon.transform.FindChild("Body/ButtonSell").gameObject.GetComponent<UIButton>();
			buttonSell.scriptWithMethodToInvoke = this;
			if (allowRemove)
			{
				// Selling first asks for confirmation; when selling is not allowed the same button
				// only shows a notice.
				buttonSell.methodToInvoke = "ConfirmRemovePlacing";
			}
			else
			{
				buttonSell.methodToInvoke = "NotifyCantBeRemoved";
			}
		}
		
		return balloonPanel;
	}
	
	/// <summary>
	/// The panel is dismissed at once but destroyed only after 1 second, and clearing _balloon
	/// makes repeated calls return early.
	/// </summary>
	private void DestroyPlacementPanel()
	{
		if (_balloon == null)
		{
			return;
		}

		UIPanel balloonPanel = _balloon.GetComponent<UIPanel>();
		balloonPanel.Dismiss();
		
		Destroy(_balloon, 1.0f);
		
		_balloon = null;
	}
	
	/// <summary>
	/// Markers are parented to the grid's transform and send their pointer input back to this
	/// controller.
	/// </summary>
	private void CreateTileVisuals()
	{
		_visualFootprintTiles = new GameObject[_placeable.Footprint.Width, _placeable.Footprint.Height];
		
		for (int y = 0; y < _placeable.Footprint.Width; ++y)
		{
			for (int x = 0; x < _placeable.Footprint.Height; ++x)
			{
				_visualFootprintTiles[y, x] = Instantiate(_tileVisualPrefab) as GameObject;
				_visualFootprintTiles[y, x].transform.parent = _placeable.Grid.transform;
				_visualFootprintTiles[y, x].GetComponent<TileVisual>().InputTarget = this;
			}
		}
	}
	
	/// <summary>
	/// Cleanup loops over the current footprint size, so it relies on the same Width and Height
	/// that were used in CreateTileVisuals.
	/// </summary>
	private void DestroyTileVisuals()
	{
		if (_visualFootprintTiles == null) {return;}
		
		for (int y = 0; y < _placeable.Footprint.Width; ++y)
		{
			for (int x = 0; x < _placeable.Footprint.Height; ++x)
			{
				Destroy(_visualFootprintTiles[y, x]);
			}
		}
		
		_visualFootprintTiles = null;
	}
	
	/// <summary>
	/// For each projected cell with a placement rule set, the grid tile must exist, contain every
	/// required flag and none of the excluded flags. For example, required A and excluded B accept
	/// a tile with A|C but reject A|B or C alone. Cells without a set are hidden and never make the
	/// result invalid.
	/// </summary>
	private bool CheckFootprint()
	{
		bool resultIsValid = true;
		
		// For 0 and 180 degree rotations no offset is applied; for the other rotations every
		// position, including the start of the bounds, is shifted by the same small amount on x
		// and z.
		Vector3 invaseOffset = (_placeable.Rotation == Placeable.RotateAngle.Angle0 || _placeable.Rotation == Placeable.RotateAngle.Angle180)?
				Vector3.zero : new Vector3(-0.001f, 0, -0.001f);
		
		Vector3 pos = transform.position;
		pos.y = 0;
		// The bounds start with zero size at the object's centred position and grow to include
		// each tile centre.
		Bounds occupied = new Bounds(_placeable.Grid.WorldToWorldCentered(pos)+invaseOffset, Vector3.zero);
		
		Footprint.PlacementCheckLayer placementCheck = _placeable.Footprint.PlacementCheck;
	
		foreach (Placeable.ProjectedTile proj in _placeable.ProjectFootprint())
		{
			Vector3 gridPos = proj.GridPos;
			gridPos.y = 0;
			Vector3 worldPos = _placeable.Grid.GridToWorldCentered(gridPos) + invaseOffset;
			occupied.Encapsulate(worldPos);

			// The projected X and Y must fall within the footprint size used when the markers were
			// created.
			GameObject tileGO = _visualFootprintTiles[proj.X, proj.Y];
			tileGO.transform.position = worldPos;

			TileVisual tileVisual = tileGO.GetComponent<TileVisual>();
			
			// Check placeable requires restrictions
			
			Footprint.PlacementCheckLayer.Set tileSet = placementCheck.GetTileSet(proj.X, proj.Y);
			if (tileSet != null)
			{
				if (_placeable.Grid.IsValidGridPosition(proj.GridPos))
				{
					Tile allocTile = _placeable.Grid.GetTile(proj.GridPos);
					
					if ((allocTile.Flags & tileSet.RequiredFlags) == tileSet.RequiredFlags &&
						(allocTile.Flags & tileSet.ExcludedFlags) == 0)
					{
						tileVisual.SetState(TileVisual.State.Valid);
					}
					else
					{
						tileVisual.SetState(TileVisual.State.Invalid);
						resultIsValid = false;
					}
					
					// Any occupant of the tile is told about the overlap, whether or not the flag
					// test passed.
					if (allocTile.Placeable != null)
					{
						// Notify intersection to the occupped tile
						allocTile.Placeable.BroadcastMessage("OnPlaceableIntersect");
					}
				}
				else
				{
					// A cell that has rules but lies off the grid is always invalid.
					tileVisual.SetState(TileVisual.State.Invalid);
					resultIsValid = false;
				}
			}
			else
			{
				tileVisual.SetState(TileVisual.State.Hidden);
			}
		}
		
		PlacingCenter = occupied.center;
		
		if (_snapPlacing)
		{
			// With snapping on, the object jumps to PlacingCenter every check, or only while it is
			// not grabbed when _snapOnlyWhenReleased is set.
			if (!_snapOnlyWhenReleased || (_snapOnlyWhenReleased && !_grabbed))
			{
				transform.position = PlacingCenter;
			}
		}
		
		return resultIsValid;
	}
}
