using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Manages the current game scene
[AddComponentMenu("Game/Scene Manager")]
public class SceneManager : MonoBehaviour
{
	private const float FadeDuration = 1.0f;
	private static SceneManager _instance = null;
	public static readonly string SaveFilename = "scene.dat";
	
	public static SceneManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;
			}
			
			return _instance;
		}
	}
	
	public Scene Scene {
		get {
			return _scene;
		}
	}	
	
	public List<LimitPlaceable> NumberOfPlaceablesByCategory
	{ 		
		set {
			_numberOfPlaceablesByCategory = value;
		} 
		get {
			return _numberOfPlaceablesByCategory;
		}
	}
	
	public GridPathfinder Pathfinder { get; internal set; }
	
	public Camera _mainCamera;
	public Camera _uiCamera;

	public Grid _mainGrid;
	public GridHitDispatcher _gridHitDispatcher;
	public GroundBoundsVisual _groundBoundsVisual;
	
	public SaveDocumentAsset _initialSceneSave;
	
	private long _numFrames = 0;
	private int _mainCameraCullingMask;
	private int _uiCameraCullingMask;
	private Texture2D _fadeTexture;
	private float _fadeTime;
	private int _fadeFrame;
	private Scene _scene;	
	
	private bool _isLocalPlayerScene;
	
	public GridBounds CurrentSceneBounds { 
		get {
			return _scene.CurrentBounds;	
		}	
	}

	public bool IsLocalPlayerScene {
		get {
			return _isLocalPlayerScene;
		}	
	}

	// placing stuff
	private GameObject _currentPlaceableObject = null;
	// The game object that is being placed
	public GameObject CurrentPlaceableObject {
		get {
			return _currentPlaceableObject;
		}
		
		set
		{
			if (value != _currentPlaceableObject)
			{
				if (_currentPlaceableObject != null)
				{
					PlacingController placingController = _currentPlaceableObject.GetComponent<PlacingController>();
					placingController.CancelPlacing();
				}
				_currentPlaceableObject = value;
			}
		}
	}
	
	public ICollection<GameObject> PlaceableObjects {
		get {
			return _scene.PlaceableObjects;
		}
	}
	
	// True if we're currently placing something
	private bool _placing = false;
	public bool Placing {
		get { return _placing; }
	}

	// True if we're showing the popup
	private bool _showingPopupNotification = false;
	
	// True if we're redesigning
	private bool _redesign = false;
	public bool Redesigning {
		get { return _redesign;  } 
		set { _redesign = value; }
	}
	
	private bool _initialized = false;
	public bool IsInitialized {
		get { return _initialized; }
	}
	
	public List<LimitPlaceable> _numberOfPlaceablesByCategory;
	
	public EventHandler Initialized;
	public EventHandler Uninitialized;
	
	public void Awake()
	{
		// Grab the main camera
		if (_mainCamera == null) {
			_mainCamera = Camera.main;
			if (_mainCamera == null) {
				Debug.LogWarning("Missing camera", this);
			}
		}
		
		if (_uiCamera == null) {
			_uiCamera = UIManager.mainCamera;
			if (_uiCamera == null) {
				Debug.LogError("Missing UI camera", this);
			}
		}
		
		if (_mainGrid == null) {
			GameObject mainGridObj = GameObject.FindGameObjectWithTag("MainGrid");
			if (mainGridObj != null) {
				_mainGrid = mainGridObj.GetComponent<Grid>();
			}
			
			if (_mainGrid == null) {
				Debug.LogError("A grid is required", this);
			}
		}
		
		if (_gridHitDispatcher == null) {
			Debug.LogError("Missing grid hit dispatcher", this);
		}
		
		if (_groundBoundsVisual == null) {
			Debug.LogError("Missing ground bound visual");
		}
				
		// Make sure we're configured to play music
		GameManager.Instance.MusicEnabled = (PlayerPrefs.GetInt("MusicEnabled") > 1);

		// Create a new scene
		_scene = new Scene();
		_isLocalPlayerScene = false;
		
		// Turn off rendering until we've been loaded
		_mainCameraCullingMask = _mainCamera.cullingMask;
		_uiCameraCullingMask = _uiCamera.cullingMask;
		_mainCamera.cullingMask = 0;
		_uiCamera.cullingMask = 0;
		
		// Create the texture for the fade
		_fadeTexture = new Texture2D(1, 1);
		_fadeTexture.SetPixel(0, 0, Color.black);
		_fadeTexture.Apply();
		_fadeTime = 0.0f;
	}
	
	private void Start()
	{
		// initial pathfinder is an A* pathfinder that will treat the scene's perimeter as an "out of bounds" tile
		Pathfinder = new GridPathfinderAStar(_mainGrid.Tiles);
	}
	
	public bool NewLocal()
	{
		if (_initialized) {
			return false;
		}
		
		_isLocalPlayerScene = true;
		
		SaveDocument doc = _initialSceneSave.Document;
		_scene.Load(doc.Root, doc);
		
		Initialize();
		QuestManager.Instance.ResetManagerData();

		// track game starts
		string[] keys = { "PlayerID" };
		string[] values = new string[1];

		if( GServeManager.Instance != null )
		{
			values[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
		}
		else
		{
			values[0] = "0";
		}

		GameAnalytics.LogEvent("GAME_INSTALLED", keys, values, keys.Length);
		
		StartCoroutine( ShowAllowNotification() );
		return true;
	}
	
	private void Initialize()
	{
		_initialized = true;
		
		SetMainGridBounds(_scene.CurrentBounds);
		_groundBoundsVisual.SetToBounds(_scene.CurrentBounds);

		// special case for showing a gift balloon at first load.
		if(!_isLocalPlayerScene && GameManager.Instance.CanSendGift)
		{
			// visit friend's circus
			SimultaneousHarvestBehaviorControl shbc = _scene.GetPlaceableByComponent<SimultaneousHarvestBehaviorControl>();
			if (shbc != null)
			{
				shbc.ShowGiftBalloon();
			}
		}

		// Broadcast to listeners that we're initialized
		if (Initialized != null)
			Initialized(this, EventArgs.Empty);
	}
	
	private void OnDisable()
	{
		// Broadcast to listeners that we're uninitialized.
		if (_initialized) {
			if (Uninitialized != null)
				Uninitialized(this, EventArgs.Empty);
			
			_initialized = false;
		}
	}
	
	private void OnDestroy()
	{
		_instance = null;
	}
	
	private void Update()
	{
		if (!_initialized) {
			return;
		}
		
		++_numFrames;
		if (_numFrames == 2) {
			// Restore the camera's culling mask at the end of the first frame so that
			// we don't see some problems with flickering scene stuff.
			_mainCamera.cullingMask = _mainCameraCullingMask;
			_uiCamera.cullingMask = _uiCameraCullingMask;
		}
		
		// Update the pathfinder
		Pathfinder.Update();
	}
	
	private void OnGUI()
	{
		if (!_initialized) {
			return;
		}
		
		if (_fadeTime < FadeDuration) {
			float alpha = 1.0f - _fadeTime / FadeDuration;
			GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			GUI.depth = -1000;
			GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), _fadeTexture);
			// OnGUI runs several times a frame: the fade advances once a frame
			if (_fadeFrame != Time.frameCount) {
				_fadeFrame = Time.frameCount;
				_fadeTime += Time.deltaTime;
			}
		}
	}
	
	public bool SaveLocal()
	{
		// Only the local player's scene saves out for now
		if (!_isLocalPlayerScene || !_initialized) {
			return false;
		}
		
		// Create a new save document
		SaveDocument document = new SaveDocument();
		
		// Have the scene save itself.
		Save(document.Root, document);
		QuestManager.Instance.Save();
		
		// Save the document to disk
		if (document.Save(SaveFilename)) {
			return true;
		}
		
		return false;
	}
	
	public bool LoadLocal()
	{
		if (_initialized) {
			return false;
		}
		
		// Load the document
		SaveDocument document = SaveDocument.Load(SaveFilename);
		if (document != null) {
			_isLocalPlayerScene = true;
			Load(document.Root, document);
			Initialize();
			QuestManager.Instance.Load();
			return true;
		}
			
		return false;
	}
	
	public bool Load(string filename)
	{
		if (_initialized) {
			return false;
		}
		
		// Load the document
		SaveDocument document = SaveDocument.Load(filename);
		if (document != null) {
			_isLocalPlayerScene = false;
			Load(document.Root, document);
			Initialize();
			return true;
		}
		
		return false;
	}
	
	protected void Save(SaveObject saveObject, SaveDocument doc)
	{
		// save the main scene
		_scene.Save(saveObject, doc);
		
		// save the tutorial, which will be the child of the main save object
		if(TutorialManager.Instance != null)
		{
			SaveObject tutorialSaveObject = new SaveObject();
			TutorialManager.Instance.Save(tutorialSaveObject, doc);
			saveObject["Tutorial"] = tutorialSaveObject;
		}
	}
	
	protected void Load(SaveObject saveObject, SaveDocument doc)
	{
		_scene.Load(saveObject, doc);

		// load the tutorial, which will exist as a child of the main save object
		if(TutorialManager.Instance != null)
		{
			TutorialManager.Instance.Load(saveObject["Tutorial"] as SaveObject, doc);
			if( TutorialManager.Instance.RunningTutorial )
			{
				GameManager.Instance.requestFeaturedApp = false;
				GameManager.Instance.displayFeaturedApp = false;
			}
			else
			{
				GameManager.Instance.requestFeaturedApp = true;
				GameManager.Instance.displayFeaturedApp = true;
			}
		}
	}
	
	

	/// <summary>
	/// Buys the terrain expansion.
	/// </summary>
	/// <returns><c>true</c>, if terrain expansion was bought, <c>false</c> otherwise.</returns>
	/// <param name="itemData">Item data.</param>
	public bool BuyTerrainExpansion(ItemData itemData) {
		if (!_isLocalPlayerScene) {	
			return false;
		}
		
		ExitPlacing();
		if (GameManager.Instance.LocalPlayer.BuyItem(itemData)) {	
			GridBounds newBounds = itemData.TerrainExpansionData.Bounds;
			SetMainGridBounds(newBounds);
			_mainCamera.GetComponent<CameraController>().ZoomOut();
			_groundBoundsVisual.Animate(_scene.CurrentBounds, newBounds, 1.0f, .25f);
			_scene.CurrentBounds = newBounds;
			GameManager.Instance.Save();	
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Buys the placeable.
	/// </summary>
	/// <returns><c>true</c>, if placeable was bought, <c>false</c> otherwise.</returns>
	/// <param name="itemData">Item data.</param>
	public bool BuyPlaceable(ItemData itemData) {
		if (!_isLocalPlayerScene) {
			return false;
		}
		
		// Kick out of redesign mode if we were in it
		ExitPlacing();
		StartCoroutine(DoBuyPlaceable(itemData));
		
		return true;
	}
	
	/// <summary>
	/// Buys the placeable.
	/// </summary>
	/// <returns><c>true</c>, if placeable was bought using additional crafting, <c>false</c> otherwise.</returns>
	/// <param name="itemData">Item data.</param>
	public bool BuyPlaceable(ItemData itemData, Cost extraCost) {
		if (!_isLocalPlayerScene) {
			return false;
		}
		
		// Kick out of redesign mode if we were in it
		ExitPlacing();
		StartCoroutine(DoBuyPlaceable(itemData, extraCost));
		
		return true;
	}
	
	/// <summary>
	/// Enters the redesign.
	/// </summary>
	public void EnterRedesign() {
		if (!_isLocalPlayerScene) {
			return;
		}
		
		ExitPlacing();
		Redesigning = true;
		StartCoroutine(DoRedesign());
	}

	/// <summary>
	/// Notifies the placeable tap.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void NotifyPlaceableTap(GameObject obj) {
		// if redesigning, attempt to replace placeable, otherwise do nothing as the behavior control should queue up the interaction
		if (_redesign)
		{
			PlacingController pc = obj.GetComponent<PlacingController>();
			if (pc != null && pc.AllowReplace)
			{
				StartCoroutine(DoPlacing(obj));
			}
		}
	}
	
	/// <summary>
	/// Notifies the behavior interact.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void NotifyBehaviorInteract(GameObject obj)
	{
		if (!_isLocalPlayerScene && GameManager.Instance.CanSendGift)
		{
			// visit friend's circus
			SimultaneousHarvestBehaviorControl shbc = _scene.GetPlaceableByComponent<SimultaneousHarvestBehaviorControl>();
			if(shbc != null && obj == shbc.gameObject)
			{
				if(GServeManager.Instance != null && GServeManager.Instance.Connected)
				{
					GameManager.Instance.SendGift();
					shbc.HideGiftBalloon();
				}
				else
				{
					GameManager.Instance.SendGiftFailed();
				}
			}
		}
	}

	/// <summary>
	/// Exits the redesign.
	/// </summary>
	public void ExitRedesign() {
		ExitPlacing();
	}
	
	/// <summary>
	/// Buys the placeable upgrade.
	/// </summary>
	/// <returns><c>true</c>, if placeable upgrade was bought, <c>false</c> otherwise.</returns>
	/// <param name="itemData">Item data.</param>
	public bool BuyPlaceableUpgrade(ItemData itemData) {
		if (!_isLocalPlayerScene) {
			return false;
		}
		
		// Kick out of redesign mode if we were in it
		ExitPlacing();		
		if (!GameManager.Instance.LocalPlayer.BuyItem(itemData)) {
			return false;
		}
				
		StartCoroutine(AnimatePlaceableUpgrade(itemData));	
		return true;
	}
	
	protected IEnumerator AnimatePlaceableUpgrade(ItemData itemData) {
		_mainCamera.GetComponent<CameraController>().ZoomOut();
		yield return new WaitForSeconds(1.0f);
		
		GameObject oldPrefab = itemData.PlaceableUpgradeData.Prefab;
		GameObject newPrefab = itemData.PlaceableUpgradeData.NewPrefab;

		PrefabName oldPrefabName = oldPrefab.GetComponent<PrefabName>();
		PrefabName newPrefabName = newPrefab.GetComponent<PrefabName>();
		
		List<GameObject> placeableObjects = new List<GameObject>(_scene.EnumeratePlaceables(oldPrefabName.Name));
		foreach (GameObject placeableObj in placeableObjects) {
			// Save its state
			SaveDocument doc = new SaveDocument();
			SaveObject savePlaceable = new SaveObject();
			SaveUtils.SaveComponents(placeableObj, savePlaceable, doc);
			
			// Remove it from the scene
			RemovePlaceableObject(placeableObj, true);
			
			// Create a new one from the new prefab
			GameObject newPlaceableObj = SaveUtils.InstantiatePrefab(newPrefabName.Name);
			
			// Load its state
			SaveUtils.LoadComponents(newPlaceableObj, savePlaceable, doc);
			
			// Add it to the scene
			AddPlaceableObject(newPlaceableObj, true);
		}
		
		GameManager.Instance.Save();
	}
	
	protected void AddPlaceableObject(GameObject placeableObj, bool addItem) {
		if (addItem) {
			ItemName itemName = placeableObj.GetComponent<ItemName>();
			if (itemName != null) {
				GameManager.Instance.LocalPlayer.AddItem(itemName.Data);
			}
		}
		
		_scene.PlaceableObjects.Add(placeableObj);
		
		Placeable placeable = placeableObj.GetComponent<Placeable>();
		placeable.Place();
	}
	
	protected void RemovePlaceableObject(GameObject placeableObj, bool removeItem) {
		if (removeItem) {
			ItemName itemName = placeableObj.GetComponent<ItemName>();
			if (itemName != null) {
				GameManager.Instance.LocalPlayer.RemoveItem(itemName.Data);
			}
		}
		
		placeableObj.GetComponent<Placeable>().Remove();
		
		_scene.PlaceableObjects.Remove(placeableObj);
		Destroy(placeableObj);
	}
	
	protected IEnumerator DoBuyPlaceable(ItemData itemData) {
		// Don't execute until the end of the frame in case something weird is going on.
		yield return null;
		
		_placing = true;
		_scene.BroadcastMessage("OnScenePlacingStart");
		
		while (_placing) {
			if (!GameManager.Instance.LocalPlayer.CanBuyItem(itemData)) {
				break;
			}
			
			// Instantiate the thing to place.
			GameObject go = Instantiate(itemData.PlaceableData.Prefab) as GameObject;
			ItemName itemName = go.GetComponent<ItemName>();
			itemName.Name = itemData.Name;
			
			// Move it to where we want to place
			Ray ray = _mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.3f, 0.0f));
			float distance;
			if (_mainGrid.Plane.Raycast(ray, out distance)) { 
				go.transform.position = ray.GetPoint(distance);
			} 
			
			// Place it
			yield return StartCoroutine(DoPlacing(go));
			
			// Break out if we don't allow more than one
			if (!itemData.AllowContinuousBuying || TutorialManager.Instance.RunningTutorial) {
				break;
			}
		}
		
		ExitPlacing();
		GameManager.Instance.Save();	
	}
	
	protected IEnumerator DoBuyPlaceable(ItemData itemData, Cost extraCost) {
		// Don't execute until the end of the frame in case something weird is going on.
		yield return null;
		
		_placing = true;
		_scene.BroadcastMessage("OnScenePlacingStart");
		
		while (_placing) {
			if (!GameManager.Instance.LocalPlayer.CanBuyItem(itemData, extraCost)) {
				break;
			}
			
			// Instantiate the thing to place.
			GameObject go = Instantiate(itemData.PlaceableData.Prefab) as GameObject;
			ItemName itemName = go.GetComponent<ItemName>();
			itemName.Name = itemData.Name;
			
			// Move it to where we want to place
			Ray ray = _mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.3f, 0.0f));
			float distance;
			if (_mainGrid.Plane.Raycast(ray, out distance)) { 
				go.transform.position = ray.GetPoint(distance);
			} 
			
			// Place it
			yield return StartCoroutine(DoPlacing(go, extraCost));
			
			// Break out if we don't allow more than one
			if (!itemData.AllowContinuousBuying || TutorialManager.Instance.RunningTutorial) {
				break;
			}
		}
		
		ExitPlacing();
		GameManager.Instance.Save();	
	}
	
	protected IEnumerator DoRedesign() {
		// Don't execute until the end of the frame in case something weird is going on.
		yield return null;
		
		_placing = true;
		_redesign = true;
		_scene.BroadcastMessage("OnScenePlacingStart");
		
		while (_placing) {			
			yield return null;
		}	
		
		ExitPlacing();
		GameManager.Instance.Save();
	}
	
	protected void ExitPlacing() {
		if (_placing) {
			_placing = false;
			_redesign = false;
			CurrentPlaceableObject = null;
			_scene.BroadcastMessage("OnScenePlacingEnd");
		}
	}
	
	protected IEnumerator DoPlacing(GameObject placeableObj) {
		CurrentPlaceableObject = placeableObj;
		PlacingController pc = placeableObj.GetComponent<PlacingController>();
		if (!pc) {
			Debug.LogError("Missing placing controller", placeableObj);
		}
		
		// Remember if the placeable is already placed
		Placeable placeable = placeableObj.GetComponent<Placeable>();
		bool isNew = !_scene.PlaceableObjects.Contains(placeableObj);
		
		// Find the item data for this object
		ItemName itemName = placeableObj.GetComponent<ItemName>();
		if (itemName == null) {
			Debug.LogError("Missing item name component on placeable object:", placeableObj);
		}
		ItemData itemData = itemName.Data;
		if (itemData == null) {
			Debug.LogError("Invalid item name " + itemName.Name, placeableObj);
		}
		
		// See whether we can refund
		bool canSell = GameManager.Instance.LocalPlayer.CanSellItem(itemData);
		
		// Wait for the placing controller to finish
		yield return StartCoroutine(pc.DoPlacing(isNew, canSell));
		
		if (isNew) {
			// Placement of a new object
			switch (pc.PlacingAction) {
			case PlacingController.Action.Add:
				// Try to buy the item (do this before adding it to the game in case it fails and we
				// have to cancel)
				if (placeable.Placed) {
					if (GameManager.Instance.LocalPlayer.BuyItem(itemData)) {	
						// Add the placeable to the scene
						AddPlaceableObject(placeableObj, false);
						QuestManager.Instance.SendQuestEvent(QuestType.QuestBuild, itemData.Name);
						
						if (itemData.Category == "VendingStands") {
							foreach (LimitPlaceable limitPlaceable in NumberOfPlaceablesByCategory) {
								if (limitPlaceable.category == "VendingStands") {
									++limitPlaceable.numberOfPlaceable;
								}
							}
						}
						
						if (itemData.Cost.HardCurrency > 0) {
							string[] keys = { "PlayerID", "PlaceableID", "PlayerLevel" };
							string[] values = new string[3];
						
							if( GServeManager.Instance != null )
							{
								values[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
							}
							else
							{
								values[0] = "0";
							}
						
							values[1] = itemData.Name;
						
							values[2] = GameManager.Instance.LocalPlayer.Level.ToString();
						
							GameAnalytics.LogEvent("BOUGHT_WITH_HARD_CURRENCY", keys, values, 3, false );
						}
					} else {				
						// Can't buy, get rid of it
						Debug.Log("Can't buy item " + itemData.Name + ", destroying placeble");
						Destroy(placeableObj);
						break;
					}
					
					// analytics
					string[] keysBuy = { "PlayerID", "PlayerLevel", "ItemID" };
					string[] valuesBuy = new string[3];
					
					if( GServeManager.Instance != null )
					{
						valuesBuy[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
					}
					else
					{
						valuesBuy[0] = "0";
					}
					
					valuesBuy[1] = GameManager.Instance.LocalPlayer.Level.ToString();
					
					valuesBuy[2] = itemData.Name;
					
					GameAnalytics.LogEvent("BUY_ITEM", keysBuy, valuesBuy, 3, false);
					  
					/// track store purchases
					string[] storeKeys = { "PlayerID", "ItemID" };
					string[] storeValues = new string[2];
					
					if( GServeManager.Instance != null )
					{
						storeValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
					}
					else
					{
						storeValues[0] = "0";
					}

					storeValues[1] = itemData.Name;

					string eventName = string.Empty;
					switch(itemData.Category)
					{
						case "CarnivalToys":
							eventName = "STORE_CARNIVAL_TOYS_PURCHASE_SUCCCESS";
							break;
					case "Decorations":
							eventName = "STORE_DECORATIONS_PURCHASE_SUCCCESS";
							break;
					case "Trailer":
							eventName = "STORE_EXCLUSIVE_TRAILER_PURCHASE_SUCCCESS";
							break;
					case "MidwayGames":
							eventName = "STORE_MIDWAY_GAMES_PURCHASE_SUCCESS";
							break;
					case "VendingStands":
							eventName = "STORE_VENDING_STANDS_PURCHASE_SUCCESS";
							break;
					default:
							break;
					}

					if( eventName != string.Empty)
					{
						GameAnalytics.LogEvent(eventName,storeKeys, storeValues, storeKeys.Length);
					}
				}
				break;
				
			case PlacingController.Action.Cancel:
				// analytics
				string[] placeKeys = { "PlayerID", "ItemID" };
				string[] placeValues = new string[2];
				
				if( GServeManager.Instance != null )
				{
					placeValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				}
				else
				{
					placeValues[0] = "0";
				}					 
							  
				placeValues[1] = itemData.Name;
			
				string eventName2 = string.Empty;
				switch(itemData.Category)
				{
					case "CarnivalToys":
						eventName2 = "STORE_CARNIVAL_TOYS_PURCHASE_UNSELECT";
						break;
					case "Decorations":
						eventName2 = "STORE_DECORATIONS_PURCHASE_UNSELECT";
						break;
					case "Trailer":
						eventName2 = "STORE_EXCLUSIVE_TRAILER_PURCHASE_UNSELECT";
						break;
					case "MidwayGames":
					eventName2 = "STORE_MIDWAY_GAMES_PURCHASE_UNSELECT";
						break;
					case "VendingStands":
						eventName2 = "STORE_VENDING_STANDS_PURCHASE_UNSELECT";
						break;
					default:
						break;
				}

				if( eventName2 != string.Empty )
				{
					GameAnalytics.LogEvent(eventName2, placeKeys, placeValues, placeKeys.Length );
				}
			
				// Cancel, destroy it
				Destroy(placeableObj);
				ExitPlacing();
				break;
				
			case PlacingController.Action.Remove:
				// Remove, destroy it
				Destroy(placeableObj);
				ExitPlacing();
				break;
			}
		} else {
			// Placement of an existing object
			switch (pc.PlacingAction) {
			case PlacingController.Action.Remove:
				if (GameManager.Instance.LocalPlayer.SellItem(itemData)) {
					RemovePlaceableObject(placeableObj, false);
					// Add in logic for limits after removed
					if (itemData.Category == "VendingStands") {
						foreach (LimitPlaceable limitPlaceable in NumberOfPlaceablesByCategory) {
							if (limitPlaceable.category == "VendingStands") {
								--limitPlaceable.numberOfPlaceable;
							}
						}
					}
				}
				break;
			}
		}
	}
	
	protected IEnumerator DoPlacing(GameObject placeableObj, Cost extraCost) {
		CurrentPlaceableObject = placeableObj;
		PlacingController pc = placeableObj.GetComponent<PlacingController>();
		if (!pc) {
			Debug.LogError("Missing placing controller", placeableObj);
		}
		
		// Remember if the placeable is already placed
		Placeable placeable = placeableObj.GetComponent<Placeable>();
		bool isNew = !_scene.PlaceableObjects.Contains(placeableObj);
		
		// Find the item data for this object
		ItemName itemName = placeableObj.GetComponent<ItemName>();
		if (itemName == null) {
			Debug.LogError("Missing item name component on placeable object:", placeableObj);
		}
		ItemData itemData = itemName.Data;
		if (itemData == null) {
			Debug.LogError("Invalid item name " + itemName.Name, placeableObj);
		}
		
		// See whether we can refund
		bool canSell = GameManager.Instance.LocalPlayer.CanSellItem(itemData);
		
		// Wait for the placing controller to finish
		yield return StartCoroutine(pc.DoPlacing(isNew, canSell));
		
		if (isNew) {
			// Placement of a new object
			switch (pc.PlacingAction) {
			case PlacingController.Action.Add:
				// Try to buy the item (do this before adding it to the game in case it fails and we
				// have to cancel)
				if (placeable.Placed) {
					if (GameManager.Instance.LocalPlayer.BuyItem(itemData, extraCost)) {
						// Add the placeable to the scene
						AddPlaceableObject(placeableObj, false);
						QuestManager.Instance.SendQuestEvent(QuestType.QuestBuild, itemData.Name);
						
						if (itemData.Category == "VendingStands") {
							foreach (LimitPlaceable limitPlaceable in NumberOfPlaceablesByCategory) {
								if (limitPlaceable.category == "VendingStands") {
									++limitPlaceable.numberOfPlaceable;
								}
							}
						}
						
						if (itemData.Cost.HardCurrency > 0) {
							string[] keys = { "PlayerID", "PlaceableID", "PlayerLevel" };	
							string[] values = new string[3];
							
							if( GServeManager.Instance != null )
							{
								values[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
							}
							else
							{
								values[ 0 ] = "0";
							}
							
							values[ 1 ] = itemData.Name;
							
							values[ 2 ] = GameManager.Instance.LocalPlayer.Level.ToString();
							
							GameAnalytics.LogEvent("BOUGHT_WITH_HARD_CURRENCY", keys, values, 3, false);
						}
					} else {
						// Can't buy, get rid of it
						Debug.Log("Can't buy item " + itemData.Name + ", destroying placeble");
						Destroy(placeableObj);
						break;
					}
				
					// analytics
					string[] keysBuy = { "PlayerID", "PlayerLevel", "ItemID" };
					string[] valuesBuy = new string[3];
					
					if( GServeManager.Instance != null )
					{
						valuesBuy[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
					}
					else
					{
						valuesBuy[0] = "0";
					}
					
					valuesBuy[1] = GameManager.Instance.LocalPlayer.Level.ToString();

					valuesBuy[2] = itemData.Name;
				
					GameAnalytics.LogEvent("BUY_ITEM", keysBuy, valuesBuy, 3, false);
					
					/// track store purchases
					string[] storeKeys = { "PlayerID", "ItemID" };
					string[] storeValues = new string[2];
					
					if( GServeManager.Instance != null )
					{
						storeValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
					}
					else
					{
						storeValues[0] = "0";
					}

					storeValues[1] = itemData.Name;
					
					string eventName = string.Empty;
					switch(itemData.Category)
					{
						case "CarnivalToys":
							eventName = "STORE_CARNIVAL_TOYS_PURCHASE_SUCCCESS";
							break;
						case "Decorations":
							eventName = "STORE_DECORATIONS_PURCHASE_SUCCCESS";
							break;
						case "Trailer":
							eventName = "STORE_EXCLUSIVE_TRAILER_PURCHASE_SUCCCESS";
							break;
						case "MidwayGames":
							eventName = "STORE_MIDWAY_GAMES_PURCHASE_SUCCESS";
							break;
						case "VendingStands":
							eventName = "STORE_VENDING_STANDS_PURCHASE_SUCCESS";
							break;
						default:
							break;
					}

					if( eventName != string.Empty)
					{
						GameAnalytics.LogEvent(eventName,storeKeys, storeValues, storeKeys.Length);
					}
				}
				break;
				
			case PlacingController.Action.Cancel:
				// analytics
				string[] placeKeys = { "PlayerID", "ItemID" };
				string[] placeValues = new string[2];
				
				if( GServeManager.Instance != null )
				{
					placeValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				}
				else
				{
					placeValues[0] = "0";
				}					 
							  
				placeValues[1] = itemData.Name;
			
				string eventName2 = string.Empty;
				switch(itemData.Category)
				{
					case "CarnivalToys":
						eventName2 = "STORE_CARNIVAL_TOYS_PURCHASE_UNSELECT";
						break;
					case "Decorations":
						eventName2 = "STORE_DECORATIONS_PURCHASE_UNSELECT";
						break;
					case "Trailer":
						eventName2 = "STORE_EXCLUSIVE_TRAILER_PURCHASE_UNSELECT";
						break;
					case "MidwayGames":
						eventName2 = "STORE_MIDWAY_GAMES_PURCHASE_UNSELECT";
						break;
					case "VendingStands":
						eventName2 = "STORE_VENDING_STANDS_PURCHASE_UNSELECT";
						break;
					default:
						break;
				}

				if( eventName2 != string.Empty )
				{
					GameAnalytics.LogEvent(eventName2, placeKeys, placeValues, placeKeys.Length );
				}
				
				// Cancel, destroy it
				Destroy(placeableObj);
				ExitPlacing();
				break;
				
			case PlacingController.Action.Remove:
				// Remove, destroy it
				Destroy(placeableObj);
				ExitPlacing();
				break;
			}
		} else {
			// Placement of an existing object
			switch (pc.PlacingAction) {
			case PlacingController.Action.Remove:
				if (GameManager.Instance.LocalPlayer.SellItem(itemData)) {
					RemovePlaceableObject(placeableObj, false);
					// Add in logic for limits after removed
					if (itemData.Category == "VendingStands") {
						foreach (LimitPlaceable limitPlaceable in NumberOfPlaceablesByCategory) {
							if (limitPlaceable.category == "VendingStands") {
								--limitPlaceable.numberOfPlaceable;
							}
						}
					}
				}
				break;
			}
		}
	}
	
	protected void SetMainGridBounds(GridBounds bounds) {
		for (int i = 0; i < _mainGrid.Width; ++i) {
			for (int j = 0; j < _mainGrid.Height; ++j) {
				Tile tile = _mainGrid.Tiles[i, j];
				
				if (bounds.IsInside(i, j)) {
					// Clear flags
					tile.Flags &= ~TileFlags.OutOfBounds;
				} else {
					// Set flags
					tile.Flags |= TileFlags.OutOfBounds;
				}
			}
		}
	}
	
	public void OpenSocialMenu() {
		ExitPlacing();
		GameManager.Instance.OpenSocialMenu();
		
		_scene.BroadcastMessage("OnHideUI");
	}
	
	public void OpenFriendsMenu() {
		ExitPlacing();
		GameManager.Instance.OpenFriendMenu();
		
		_scene.BroadcastMessage("OnHideUI");
	}
	
	public void OpenShopMenu() {
		ExitPlacing();
		GameManager.Instance.OpenShopMenu();
		
		_scene.BroadcastMessage("OnHideUI");
	}
	
	public void GoToTicketOffice() {
		ExitPlacing();
		GameManager.Instance.GoToTicketOffice();
	}

	public void GoToTrailers() {
		ExitPlacing();
		GameManager.Instance.GoToTrailers();
	}

	public void GoToUpgrades() {
		ExitPlacing();
		GameManager.Instance.GoToUpgrades();
	}
	
	public void HideGiftBalloon()
	{
		SimultaneousHarvestBehaviorControl shbc = _scene.GetPlaceableByComponent<SimultaneousHarvestBehaviorControl>();
		if(shbc != null && shbc.gameObject != null)
		{
			shbc.HideGiftBalloon();
		}
	}
	
	public void ShowGiftBalloon()
	{
		SimultaneousHarvestBehaviorControl shbc = _scene.GetPlaceableByComponent<SimultaneousHarvestBehaviorControl>();
		if(shbc != null && shbc.gameObject != null)
		{
			shbc.ShowGiftBalloon();
		}
	}
	
	public void PopGiftReward()
	{
		SimultaneousHarvestBehaviorControl shbc = _scene.GetPlaceableByComponent<SimultaneousHarvestBehaviorControl>();
		if(shbc != null && shbc.gameObject != null)
		{
			shbc.PopGiftReward();
		}
	}
	IEnumerator ShowAllowNotification()
	{
		_showingPopupNotification = true;
		
		// set up default popup
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 1;
		popup.Title = "Notifications";
		popup.Message = "Circus City would like to send you notifications. These can be turned off in the Settings. Would you like to turn them on?";
		popup.ButtonOneLabel = "Yes";
		popup.ButtonOneScriptToInvoke = this;
		popup.ButtonOneMethodToInvoke = "CloseNotificationsPopupYes";
		popup.ButtonTwoLabel = "No";
		popup.ButtonTwoScriptToInvoke = this;
		popup.ButtonTwoMethodToInvoke = "CloseNotificationsPopupNo";
		popup.ButtonCancelScriptToInvoke = null;
		popup.ButtonCancelMethodToInvoke = string.Empty;

		PopupManager.Instance.ShowPopup(popup);

		while( _showingPopupNotification )
		{
			yield return null;
		}
		
		if( UIManager.instance != null )
		{
			UIManager.instance.blockInput = true;
		}
		
		if( NonUIHitManager.Instance != null )
		{
			NonUIHitManager.Instance.BlockInput = true;
		}
		
		yield return new WaitForSeconds(1.0f);

		if( UIManager.instance != null )
		{
			UIManager.instance.blockInput = false;
		}
		
		if( NonUIHitManager.Instance != null )
		{
			NonUIHitManager.Instance.BlockInput = false;
		}

		if( TutorialManager.Instance != null )
		{
			TutorialManager.Instance.NewLocal();
		}
	}
	
	void CloseNotificationsPopupYes()
	{
		CloseNotificationsPopup( true );
	}
	void CloseNotificationsPopupNo()
	{
		CloseNotificationsPopup( false );
	}
	
	void CloseNotificationsPopup( bool enable )
	{
		if( enable )
		{
			PlayerPrefs.SetInt("PushNotificationsEnabled", 2 );
		}
		else
		{
			PlayerPrefs.SetInt("PushNotificationsEnabled", 1 );
		}

		GameManager.Instance.PushNotificationsEnabled = enable;
		CLocalNotification.ToggleEnable( enable );
		CPushNotification.ToggleEnable( enable );
		_showingPopupNotification = false;

		PopupManager.Instance.ClosePopup();
	}
}
