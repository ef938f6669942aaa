/*
 * Drives the user interface of a sequential harvest building. It reads state from the
 * SequentialHarvestBehavior on the same object and turns taps, button presses and production or
 * collection phase handlers into banners, balloons, analytics events and tutorial notifications.
 * Tapping the object while recipes are awaited or production runs opens the main banner. Its slot
 * buttons lead to OnSelectSlot, which opens an attraction list whose items lead to
 * OnSelectAttraction. Choosing a recipe writes it into the slot remembered in _selectedSlot and
 * redraws everything through UpdateShow. Banner buttons reach StartProduction,
 * AccelerateProduction, ClosePanel and the navigation methods by method name, and
 * MainBannerDismissDelegate unhooks the input delegates added while the banner was open.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// Unity adds the required SequentialHarvestBehavior when this component is added, so the
/// GetComponent call in Awake normally finds it.
/// </summary>
[RequireComponent(typeof(SequentialHarvestBehavior))]
[AddComponentMenu("Game/Sequential Behavior Control")]
public class SequentialHarvestBehaviorControl : BehaviorBaseControl {
	public GameObject _mainBannerPrefab = null;

	public GameObject _waitForRecipesBalloonPrefab = null;
	public GameObject _participantListItemPrefab = null;
	public GameObject _fireworksPrefab = null;

	public GameObject _productionBalloonPrefab = null;
	
	public GameObject _waitingCollectBalloonPrefab = null;
	public GameObject _collectingBalloonPrefab = null;
	
	public GameObject _sendGiftBalloonPrefab = null;
	/// <summary>
	/// Loop condition for DoShowGiftBalloon. ShowGiftBalloon sets it and HideGiftBalloon clears it,
	/// which ends the loop and dismisses the balloon.
	/// </summary>
	public bool _showGiftBalloon = false;
	/// <summary>
	/// Number of trailing entries in ParticipantSlots that are hidden and never wired. For example,
	/// with 8 slots, indices 0 to 4 are used and 5 to 7 are deactivated.
	/// </summary>
	private int _numSlotsDisabled = 3;
	
	private SequentialHarvestBehavior _sequentialBehavior;
	
	/// <summary>
	/// Slot index carried from a slot tap to the following recipe choice. It is reset to -1 each
	/// time the banner opens, set from the tapped button's data in OnSelectSlot, and passed to
	/// SetSlotRecipe in OnSelectAttraction.
	/// </summary>
	private int _selectedSlot;

	protected override void Awake() {
		base.Awake();
		_sequentialBehavior = GetComponent<SequentialHarvestBehavior>();
		if( _sequentialBehavior == null ) {
			// Logs with this component as context. Every later use of _sequentialBehavior would
			// fail if it is missing.
			Debug.LogError( "Missing Behavior", this );
		}
	}
	
	protected void Start(){
		// While a tutorial runs, the behavior is put into waiting-for-recipes as soon as the
		// object starts.
		if(TutorialManager.Instance.RunningTutorial){
			_sequentialBehavior.StartWaitForRecipes();
		}
	}
	
	/// <summary>
	/// Stored by name as the close button's methodToInvoke, so a rename must update that string. It
	/// does nothing unless the main banner is showing. If recipes are still awaited, it restarts
	/// the wait before closing the attraction subpanel and dismissing the banner.
	/// </summary>
	private void ClosePanel(){
		if(IsBannerShowing(_mainBannerPrefab)){
			if(_sequentialBehavior.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingRecipes){
				_sequentialBehavior.StartWaitForRecipes();
			}
			
			CloseAttractionsPanel();
		
			CurrentBannerPanel.Dismiss();
		}
	}
	
	/// <summary>
	/// Hides only the attraction list subpanel and leaves the banner open. During a tutorial it
	/// re-enables the close-attractions button.
	/// </summary>
	private void CloseAttractionsPanel(){
		if(IsBannerShowing(_mainBannerPrefab)){
			BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
			
			bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(false);
			
				if(TutorialManager.Instance != null && TutorialManager.Instance.RunningTutorial){
					bannerHandler.CloseAttractionsButton.controlIsEnabled = true;
				}
		}
	}
	
	public void ShowGiftBalloon(){
		_showGiftBalloon = true;
	
		// Each call starts its own polling coroutine. All of them stop once _showGiftBalloon is
		// false.
		StartCoroutine(DoShowGiftBalloon());
	}
	
	public void HideGiftBalloon(){
		_showGiftBalloon = false;
	}
	
	public void PopGiftReward(){
		// Fixed reward of 10 soft currency. BroadcastMessage sends OnReward to this object and its
		// children, and DontRequireReceiver avoids an error when nothing handles it.
		Reward reward = new Reward(false);
		reward.SoftCurrency = 10;//Referral Gift Reward
		
		BroadcastMessage("OnReward", reward, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Checks once per frame and reacquires the gift balloon if another balloon has replaced it or
	/// it was dismissed. After the flag clears, it dismisses the current balloon only if that
	/// balloon is still the gift balloon, so another balloon stays open.
	/// </summary>
	private IEnumerator DoShowGiftBalloon(){
		while(_showGiftBalloon){
			if(!IsBalloonShowing(_sendGiftBalloonPrefab)){
				CurrentBalloon = AcquireBalloon(_sendGiftBalloonPrefab);
			}
			
			yield return null;
		}
		
		if(IsBalloonShowing(_sendGiftBalloonPrefab)){
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	// Click to show main banner
	protected override bool OnInteract() {
		// A true result from the base class means it already consumed the tap, so this override
		// reports false and does nothing more.
		if (base.OnInteract() == true) {
			return false;
		}

		switch (_sequentialBehavior.CurrentProductionState) {
			case SequentialHarvestBehavior.ProductionState.WaitingRecipes:
				BroadcastMessage("OnTapSequentialHarvest", SendMessageOptions.DontRequireReceiver);
				ShowMainBanner();
				return true;
				
			case SequentialHarvestBehavior.ProductionState.Producing:
				BroadcastMessage("OnTapSequentialHarvest", SendMessageOptions.DontRequireReceiver);
				ShowMainBanner();
				return true;
				
			// Collecting is triggered directly from the tap without opening any UI. The method
			// then falls through to return false, just as for states not listed.
			case SequentialHarvestBehavior.ProductionState.WaitingCollect:
				_sequentialBehavior.Collect();
				break;
		}
		
		return false;
	}
	
	/// <summary>
	/// The early returns keep a second call from acquiring the banner again and stacking duplicate
	/// delegates. The order matters: buttons and the dismiss delegate are wired first, then
	/// InitializeSlots wires and hides slots before UpdateShow draws them.
	/// </summary>
	private void ShowMainBanner() {
		if ( CanShowUI() == false || _mainBannerPrefab == null ) {
			return;
		}
		
		if( IsBannerShowing(_mainBannerPrefab) ) {
			return;
		}
	
		CurrentBanner = AcquireBanner( _mainBannerPrefab );
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();

		// CloseButton
		bannerHandler.CloseButton.scriptWithMethodToInvoke = this;
		bannerHandler.CloseButton.methodToInvoke = "ClosePanel";
		
		// CloseAttractionsButton
		bannerHandler.CloseAttractionsButton.scriptWithMethodToInvoke = this;
		bannerHandler.CloseAttractionsButton.methodToInvoke = "CloseAttractionsPanel";

		// Paired with the removal at the end of MainBannerDismissDelegate, so each opening
		// registers exactly one dismiss handler.
		CurrentBannerPanel.AddDismissDelegate(MainBannerDismissDelegate);

		bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(false);
		
		InitializeSlots();
	 	// No slot is selected until the player taps one.
	 	_selectedSlot = -1;
		UpdateShow();
		
		GameObject background = (bannerHandler.transform.FindChild("Background")).gameObject;
		GameObject barTopGolden = (bannerHandler.transform.FindChild("BarTopGolden")).gameObject;
		GameObject barBottomGolden = (bannerHandler.transform.FindChild("BarBottomGolden")).gameObject;
		GameObject attractionListPanelBack = (bannerHandler.AttractionsPanel.transform.FindChild("Back")).gameObject;
		
		if( background && barTopGolden && barBottomGolden && attractionListPanelBack ){
			// The cast truncates the divisor before multiplying. Screen.width 960 with
			// ScreenDivisor.x 2 gives 1920, while a divisor of 1.5 becomes 1 and gives 960.
			int screenWidth = Screen.width * (int)SimpleSprite.ScreenDivisor.x;
			
			SetSimpleSpriteWidth(attractionListPanelBack, screenWidth);
			SetSimpleSpriteWidth(barTopGolden, screenWidth);
			SetSimpleSpriteWidth(barBottomGolden, screenWidth);
			SetSimpleSpriteWidth(background, screenWidth);
			
			// The attraction list's visible area is set to the full screen size in pixels.
			bannerHandler.AttractionList.SetViewableAreaPixelDimensions(UIManager.mainCamera,Screen.width,Screen.height);
		}
	}
	
	/// <summary>
	/// Changes only the width and keeps the sprite's current pixel height, then calls InitUVs and
	/// CalcSize after resizing. Callers ignore the returned sprite.
	/// </summary>
	private SimpleSprite SetSimpleSpriteWidth(GameObject go,int width){
		SimpleSprite sprite = go.GetComponent<SimpleSprite>();
		
		sprite.SetPixelDimensions(width, (int)sprite.pixelDimensions.y);
		
		sprite.InitUVs();
		sprite.CalcSize();
		
		return sprite;
	}
	
	/// <summary>
	/// Redraws the per-slot widgets first, then the banner-wide totals and buttons.
	/// </summary>
	private void UpdateShow() {
		UpdateSlots();
		UpdateShowInfo();
	}

	/// <summary>
	/// Undoes the input wiring from InitializeSlots and FillParticipantsSlots. It loops over every
	/// slot, including the trailing disabled ones. It ends by removing itself so the next
	/// ShowMainBanner call registers it afresh.
	/// </summary>
	private void MainBannerDismissDelegate(UIPanelBase panel) {
		BigTopBannerHandler bannerHandler = panel.gameObject.GetComponent<BigTopBannerHandler>();

		for ( int i = 0; i < bannerHandler.ParticipantSlots.Length; ++i ) {
			ParticipantSlotHandler slot = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();
			
			// Remove Click delegates
			UIButton idleInfoButton = slot.IdleInfo.gameObject.GetComponent<UIButton>();
			idleInfoButton.RemoveInputDelegate(OnSelectSlot);
			UIButton activeInfoButton = slot.ActiveInfo.gameObject.GetComponent<UIButton>();
			activeInfoButton.RemoveInputDelegate(OnSelectSlot);
			UIButton activeInfoButtonBg = (slot.ActiveInfo.gameObject.transform.FindChild("background")).GetComponent<UIButton>();
			activeInfoButtonBg.RemoveInputDelegate(OnSelectSlot);
		}
		
		for ( int i = 0; i < bannerHandler.AttractionList.Count; ++i ) {
			GameObject go = bannerHandler.AttractionList.GetItem( i ).gameObject;
			ParticipantListItemHandler item = go.GetComponent<ParticipantListItemHandler>();

			item.Button.RemoveInputDelegate(OnSelectAttraction);
		}
		bannerHandler.AttractionList.DetargetList();

		panel.RemoveDismissDelegate(MainBannerDismissDelegate);
	}

	/// <summary>
	/// Acquires the waiting balloon only when UI may be shown and it is not already up, so repeated
	/// calls reuse one balloon.
	/// </summary>
	private void OnWaitForRecipesProgress() {
		if ( CanShowUI() == false || _waitForRecipesBalloonPrefab == null ) {
			return;
		}
	
		if ( IsBalloonShowing( _waitForRecipesBalloonPrefab ) == false ) {
			CurrentBalloon = AcquireBalloon( _waitForRecipesBalloonPrefab );
		}
	}

	private void OnWaitForRecipesCompleted() {
		// Dismisses only when the current balloon is this prefab's, so a different balloon is left
		// alone.
		if ( IsBalloonShowing( _waitForRecipesBalloonPrefab ) ) {
			CurrentBalloonPanel.Dismiss();
		}
	}

	/// <summary>
	/// Stores the slot index in the data field of three buttons per slot: active info, idle info
	/// and the active info background. OnSelectSlot reads the index back from whichever button was
	/// tapped.
	/// </summary>
	private void InitializeSlots() {
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
		
		for ( int i = 0; i < bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; ++i ) {
			ParticipantSlotHandler slot = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();
			
			// Fill Click delegates
			UIButton activeInfoButton = slot.ActiveInfo.gameObject.GetComponent<UIButton>();
			activeInfoButton.data = i;
			activeInfoButton.AddInputDelegate(OnSelectSlot);
			UIButton idleInfoButton = slot.IdleInfo.gameObject.GetComponent<UIButton>();
			idleInfoButton.data = i;
			idleInfoButton.AddInputDelegate(OnSelectSlot);
			UIButton activeInfoButtonBg = (slot.ActiveInfo.gameObject.transform.FindChild("background")).GetComponent<UIButton>();
			activeInfoButtonBg.data = i;
			activeInfoButtonBg.AddInputDelegate(OnSelectSlot);
		}
		
		// Deactivates the last _numSlotsDisabled slots, so UpdateSlots and the UI never show them.
		for ( int i = bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; i < bannerHandler.ParticipantSlots.Length; ++i ) {
			bannerHandler.ParticipantSlots[i].gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Each visible slot falls into one of three cases. An index at or above NumProductionSlots is
	/// locked and links to upgrades. A slot without a recipe is idle, or unavailable while
	/// production runs. A slot with a recipe shows its thumbnail and, if it is the slot now
	/// producing, its timer and rewards. For example, with NumProductionSlots 2, slot 2 onward is
	/// locked.
	/// </summary>
	private void UpdateSlots() {
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
		
		for ( int i = 0; i < bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; ++i ) {
			ParticipantSlotHandler slot = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();

			if( i < _sequentialBehavior.NumProductionSlots ) {
				slot.LockedInfo.gameObject.SetActiveRecursively(false);

				HarvestRecipe recipe = _sequentialBehavior.GetRecipeOnSlot(i);
				if (recipe == null) {
					slot.ActiveInfo.gameObject.SetActiveRecursively(false);


					slot.InfoParticipants.gameObject.SetActiveRecursively(false);
					
					slot.ShowLights.gameObject.SetActiveRecursively(false);

					slot.NameBanner.gameObject.SetActiveRecursively(false);
					
					if( _sequentialBehavior.CurrentProductionState != SequentialHarvestBehavior.ProductionState.Producing ) {
						slot.IdleInfo.gameObject.SetActiveRecursively(true);
						slot.UnavailableInfo.gameObject.SetActiveRecursively(false);
					}else{
						slot.IdleInfo.gameObject.SetActiveRecursively(false);
						slot.UnavailableInfo.gameObject.SetActiveRecursively(true);
					}
					
					
					
					// Returns the old thumbnail to the pool so an emptied slot shows no stale
					// image.
					if (slot.ImageSpritePos.transform.childCount != 0) {
						GameObject oldObject = slot.ImageSpritePos.transform.GetChild(0).gameObject;
						GameObjectPool.Instance.Release(oldObject);
					}
				} else {
					// Releases the previous thumbnail before acquiring a new one, so repeated
					// redraws do not pile up images under ImageSpritePos.
					if (slot.ImageSpritePos.transform.childCount != 0) {
						GameObject oldObject = slot.ImageSpritePos.transform.GetChild(0).gameObject;
						GameObjectPool.Instance.Release(oldObject);
					}
					
					GameObject recipeImage = GameObjectPool.Instance.Acquire(recipe.ThumbImagePrefab);
					recipeImage.transform.localPosition = Vector3.zero;
					Utils.SetParent(recipeImage.transform, slot.ImageSpritePos);

					// Only the slot currently producing shows its name, rewards, remaining time
					// and progress.
					if (_sequentialBehavior.CurrentProductionState == SequentialHarvestBehavior.ProductionState.Producing && _sequentialBehavior.CurrentProductionSlot == i) {
						slot.IdleInfo.gameObject.SetActiveRecursively(false);
						
						slot.ActiveInfo.gameObject.SetActiveRecursively(true);
						
						
						slot.InfoParticipants.gameObject.SetActiveRecursively(true);
						
						slot.ShowLights.gameObject.SetActiveRecursively(true);

						slot.NameBanner.gameObject.SetActiveRecursively(true);
						
						slot.UnavailableInfo.gameObject.SetActiveRecursively(false);
						
						UIButton activeInfoGo = slot.ActiveInfo.gameObject.GetComponent<UIButton>();
						activeInfoGo.Hide(false);
						
						slot.NameText.Text = recipe.Text;
						// The coin and XP figures are the behavior's TotalReward, not the
						// individual recipe's reward.
						slot.RewardCoinsText.Text = _sequentialBehavior.TotalReward.SoftCurrency.ToString();
						slot.RewardXpText.Text = _sequentialBehavior.TotalReward.Xp.ToString();
						slot.TimeLeftText.Text = Utils.FormattedTimeSpan(_sequentialBehavior.CurrentRemaining);
						slot.ProgressBar.Value = _sequentialBehavior.CurrentPercentage;
					} else {
						// A filled slot that is not producing keeps ActiveInfo active but hides
						// its button, the reverse of the Hide(false) above.
						slot.IdleInfo.gameObject.SetActiveRecursively(false);
						slot.ActiveInfo.gameObject.SetActiveRecursively(true);
						
						slot.InfoParticipants.gameObject.SetActiveRecursively(false);
						
						slot.ShowLights.gameObject.SetActiveRecursively(false);
						
						slot.NameBanner.gameObject.SetActiveRecursively(false);
						
						slot.UnavailableInfo.gameObject.SetActiveRecursively(false);
						UIButton activeInfoGo = slot.ActiveInfo.gameObject.GetComponent<UIButton>();
						activeInfoGo.Hide(true);
					}
					 
				}
			} else {
				slot.LockedInfo.gameObject.SetActiveRecursively(true);
				
				// The locked slot's button is routed by name to GoToUpgrades and explicitly
				// enabled.
				UIButton LockedUIButton = slot.LockedInfo.gameObject.GetComponent<UIButton>();
				LockedUIButton.scriptWithMethodToInvoke = this;
				LockedUIButton.methodToInvoke = "GoToUpgrades";
				LockedUIButton.controlIsEnabled=true;
				LockedUIButton.enabled = true;
				
				slot.IdleInfo.gameObject.SetActiveRecursively(false);
				slot.ActiveInfo.gameObject.SetActiveRecursively(false);

				slot.InfoParticipants.gameObject.SetActiveRecursively(false);
				slot.ShowLights.gameObject.SetActiveRecursively(false);
				slot.NameBanner.gameObject.SetActiveRecursively(false);
				
				slot.UnavailableInfo.gameObject.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Writes the banner totals. It then switches the buttons by state: while recipes are awaited,
	/// the perform button shows only if at least one slot is filled and acceleration is hidden.
	/// Otherwise the accelerate button shows with its hard currency cost and is disabled once
	/// production is already accelerated.
	/// </summary>
	private void UpdateShowInfo() {
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();

		bannerHandler.DurationText.Text = Utils.FormattedTimeSpan(_sequentialBehavior.TotalTime);
		bannerHandler.CostText.Text = _sequentialBehavior.TotalCost.SoftCurrency.ToString();
		bannerHandler.RewardCoinsText.Text = _sequentialBehavior.TotalReward.SoftCurrency.ToString();
		bannerHandler.RewardXpText.Text = _sequentialBehavior.TotalReward.Xp.ToString();
		
		if (_sequentialBehavior.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingRecipes) {
			// Set start production delegate
			bannerHandler.PerformShowButton.scriptWithMethodToInvoke = this;
			bannerHandler.PerformShowButton.methodToInvoke = "StartProduction";
			
			// With no filled slots the perform button is hidden. The LineUpText prompt replaces
			// the show info below.
			if(_sequentialBehavior.NumFilledSlots == 0) {
				bannerHandler.PerformShowButton.gameObject.SetActiveRecursively(false);
			} else {
				bannerHandler.PerformShowButton.gameObject.SetActiveRecursively(true);
			}

			bannerHandler.AccelerateButton.gameObject.SetActiveRecursively(false);
			
			bannerHandler.InfoShowBase.gameObject.SetActiveRecursively(true);
			
			if(_sequentialBehavior.NumFilledSlots == 0) {
				bannerHandler.InfoShow.gameObject.SetActiveRecursively(false);
				bannerHandler.LineUpText.gameObject.SetActiveRecursively(true);
			} else {
				bannerHandler.InfoShow.gameObject.SetActiveRecursively(true);
				bannerHandler.LineUpText.gameObject.SetActiveRecursively(false);
			}
			
			UIButton buyTicketsButton = bannerHandler.BuyTicketsButton.gameObject.GetComponent<UIButton>();
			// The ticket button is wired to GoToTicketOffice in both states.
			if (buyTicketsButton)
			{
				buyTicketsButton.methodToInvoke = "GoToTicketOffice";
				buyTicketsButton.scriptWithMethodToInvoke = this;
			}
			
			
		} else {
			// Set start accelerate production delegate
			bannerHandler.AccelerateButton.scriptWithMethodToInvoke = this;
			bannerHandler.AccelerateButton.methodToInvoke = "AccelerateProduction";
			// Acceleration can be bought once. After AcceleratedProduction is set, the button
			// stays visible but disabled.
			bannerHandler.AccelerateButton.controlIsEnabled = !_sequentialBehavior.AcceleratedProduction;
			bannerHandler.AccelerateCostText.Text = _sequentialBehavior.TotalCostToAccelerateProduction.HardCurrency.ToString();
			
			bannerHandler.PerformShowButton.gameObject.SetActiveRecursively(false);
			bannerHandler.AccelerateButton.gameObject.SetActiveRecursively(true);
			
			bannerHandler.InfoShowBase.gameObject.SetActiveRecursively(false);
			
			UIButton buyTicketsButton = bannerHandler.BuyTicketsButton.gameObject.GetComponent<UIButton>();
			if (buyTicketsButton)
			{
				buyTicketsButton.methodToInvoke = "GoToTicketOffice";
				buyTicketsButton.scriptWithMethodToInvoke = this;
			}
		}
	}

	/// <summary>
	/// Reacts to taps only. Buttons whose data is not an int are ignored. The slot index is
	/// recorded in any state, but the attraction list opens only while recipes are awaited.
	/// </summary>
	private void OnSelectSlot(ref POINTER_INFO ptr) {
		if (ptr.targetObj == null) {
			return;
		}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
			if (button != null) {
				if(!(button.data is int)){
					return;
				}
				
				_selectedSlot = (int)button.data;

				BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();

				if (_sequentialBehavior.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingRecipes) {
					// The panel is activated before FillParticipantsSlots adds items to its list.
					bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(true);
					
					// Show participants AFTER
					FillParticipantsSlots();
					
				}

			}
		}
	}

	/// <summary>
	/// Builds the attraction list once. If the list already has items it is left unchanged, so
	/// later slot taps reuse it. Recipes are added in ascending Order. Each item's button carries
	/// its HarvestRecipe in data for OnSelectAttraction.
	/// </summary>
	private void FillParticipantsSlots() {
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
		
		if(bannerHandler.AttractionList.Count != 0)
			return;
		
		IOrderedEnumerable<HarvestRecipe> recipesOrdered = _sequentialBehavior.Recipes.OrderBy(i => i.Order);
		
		// Add list items
		foreach (HarvestRecipe recipe in recipesOrdered ) {
			GameObject item = GameObjectPool.Instance.Acquire( _participantListItemPrefab );
			ParticipantListItemHandler handler = item.GetComponent<ParticipantListItemHandler>();
			
			handler.ActName.Text = recipe.Text;
			handler.Cost.Text = recipe.Cost.SoftCurrency.ToString();
			// For example, a reward of 50 coins and 10 XP reads "50c, 10xp".
			string RewardText = string.Format("{0}c, {1}xp", recipe.Reward.SoftCurrency.ToString(), recipe.Reward.Xp.ToString());		
			handler.RewardCoins.Text = RewardText;
			handler.Duration.Text = Utils.FormattedTimeSpanExtended(recipe.TimeToProduce);
			
			UIButton button = handler.Button.GetComponent<UIButton>();
			PackedUISprite lockedInfo = handler.LockedInfo.GetComponent<PackedUISprite>();
			
			// Sizes the lock overlay to match the item's button.
			lockedInfo.SetSize(button.width, button.height);
			
			GameObject largeImage = GameObjectPool.Instance.Acquire(recipe.LargeImagePrefab);
			
			// The image sits 5 units in front of its anchor on the z axis.
			largeImage.transform.localPosition = new Vector3(0,0,-5);
			Utils.SetParent(largeImage.transform, handler.ImageSpritePos);
			
			SpriteRoot largeImageSpriteroot = largeImage.GetComponent<SpriteRoot>();
			largeImageSpriteroot.Unclip();
			
			// Fill Click delegates
			handler.Button.data = recipe;
			handler.Button.AddInputDelegate(OnSelectAttraction);
			
			// Test if we have requirements for this item
			if(GameManager.Instance.LocalPlayer.CheckRequirements(recipe.Requirements) == Requirements.CheckResult.Success 
				&& !TutorialManager.Instance.RunningTutorial)
			{
				// Requirements are met and no tutorial runs. The lock overlay is made fully
				// transparent, the button is enabled and any leftover tutorial arrow is removed.
				// During a tutorial this branch never runs, even when requirements are met.
				Utils.RecurseComponents<SpriteRoot>(handler.LockedInfo.gameObject,delegate(SpriteRoot sprite) {
					sprite.SetColor(new Color(1.0f,1.0f,1.0f,0.0f));
				});
				Utils.RecurseComponents<SpriteText>(handler.LockedInfo.gameObject,delegate(SpriteText text) {
					text.SetColor(new Color(1.0f,1.0f,1.0f,0.0f));
				});
				
				handler.Button.controlIsEnabled = true;
				
				if(item.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null )
				{
					Transform arrowPointer = item.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
					arrowPointer.parent = null;
					Destroy(arrowPointer.gameObject);
				}
				
			}
			else
			{
				// During a tutorial, only the recipe named by CurrentRecipe is unlocked, whether
				// or not its requirements are met. It gets an arrow child named after the arrow
				// prefab, and that name lets FindChild detect an existing arrow and avoid adding a
				// second one.
				if((TutorialManager.Instance != null 
					&& TutorialManager.Instance.RunningTutorial 
					&& recipe.Name == TutorialManager.Instance.CurrentRecipe))
				{
	
				
					//hide lock and make it appear as unlocked
					Utils.RecurseComponents<SpriteRoot>(handler.LockedInfo.gameObject,delegate(SpriteRoot sprite) {
						sprite.SetColor(new Color(1.0f,1.0f,1.0f,0.0f));
					});
					Utils.RecurseComponents<SpriteText>(handler.LockedInfo.gameObject,delegate(SpriteText text) {
						text.SetColor(new Color(1.0f,1.0f,1.0f,0.0f));
					});
				
					handler.Button.controlIsEnabled = true;
					
					if(item.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) == null )
					{
						GameObject arrowPointer = Instantiate(TutorialManager.Instance._arrowPrefab) as GameObject;
						arrowPointer.name = TutorialManager.Instance._arrowPrefab.name;
						arrowPointer.transform.parent = item.transform;
						arrowPointer.transform.localPosition = new Vector3(-8f,66,-20);
					}
				}
				else{
					// Every other recipe removes any arrow, shows the lock fully opaque and
					// disables its button.
					if(item.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null )
					{
						Transform arrowPointer = item.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
						arrowPointer.parent = null;
						Destroy(arrowPointer.gameObject);
					}
				
				
					//show the lock
					Utils.RecurseComponents<SpriteRoot>(handler.LockedInfo.gameObject,delegate(SpriteRoot sprite) {
						sprite.SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
					});
					Utils.RecurseComponents<SpriteText>(handler.LockedInfo.gameObject,delegate(SpriteText text) {
						text.SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
					});
				
					//get the UIButton component and disable it
					handler.Button.controlIsEnabled = false;
				}
			}
			
			UIListItemContainer itemContainer = item.GetComponent<UIListItemContainer>();
			// ScanChildren runs before AddItem. RepositionItems then lays out the list once after
			// all items are added.
			itemContainer.ScanChildren( );
		
			
			bannerHandler.AttractionList.AddItem( item );
		}
		
		bannerHandler.AttractionList.RepositionItems();			
		
		
		
	}

	/// <summary>
	/// Works only while recipes are awaited and only on taps. The recipe comes from the button's
	/// data and goes into the slot stored in _selectedSlot. Without a GServeManager the logged
	/// PlayerID is "0". The subpanel then closes and the banner redraws, and in the tutorial a
	/// match with CurrentRecipe notifies the TutorialManager.
	/// </summary>
	private void OnSelectAttraction(ref POINTER_INFO ptr) {
		if (_sequentialBehavior.CurrentProductionState != SequentialHarvestBehavior.ProductionState.WaitingRecipes) {
			return;
		} 
		
		if (ptr.targetObj == null) {
			return;
		}
		
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
			if (button != null) {
				HarvestRecipe recipe = button.data as HarvestRecipe;
				if (recipe != null) {
					_sequentialBehavior.SetSlotRecipe(_selectedSlot, recipe);
					
					string[] paramNames1 = {"PlayerID", "Recipe"};
					string[] paramValues1 = new string[2];
					if(GServeManager.Instance != null){
						paramValues1[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
					}else{
						paramValues1[0] = "0";
					}
					paramValues1[1] = recipe.Name;
					
					GameAnalytics.LogEvent("SELECTED_ATTRACTION", paramNames1,paramValues1, 2);
					
					CloseAttractionsPanel();
					
					UpdateShow();
					
					if(TutorialManager.Instance != null && TutorialManager.Instance.RunningTutorial){
						if(recipe.Name == TutorialManager.Instance.CurrentRecipe){
							TutorialManager.Instance.NotifyPlaceableEvent(this.gameObject.name, TutorialPlaceableStates.RecipeSelectionCompleted);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stored by name as the perform button's methodToInvoke. It does nothing unless recipes are
	/// awaited and at least one slot is filled. If ApplyCost accepts TotalCost, recipe selection
	/// ends, listeners are told and the run is logged. Otherwise the panel closes, the need-money
	/// popup appears and OUT_OF_MONEY is logged with the player level.
	/// </summary>
	private void StartProduction() {
		if (_sequentialBehavior.CurrentProductionState != SequentialHarvestBehavior.ProductionState.WaitingRecipes) {
			return;
		} 
		
		if(_sequentialBehavior.NumFilledSlots!=0){
			if (GameManager.Instance.LocalPlayer.ApplyCost( _sequentialBehavior.TotalCost )) {
				_sequentialBehavior.DoneSelectingRecipes();
				
				string[] paramNames1 = {"PlayerID","Attraction0","Attraction1","Attraction2","Attraction3","Attraction4"};
				string[] paramValues1 = new string[6];
				
				if(GServeManager.Instance != null){
					paramValues1[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				}else{
					paramValues1[0] = "0";
				}

				// Fills Attraction0 to Attraction4. Slot i gets its recipe name only if i is below
				// NumFilledSlots and a recipe is present. For example, with NumFilledSlots 2,
				// slots 0 and 1 are named and the other three are empty strings.
				for(int i = 0; i < 5; i++){
					if(i < _sequentialBehavior.NumFilledSlots){
						if (_sequentialBehavior.GetRecipeOnSlot(i) != null) {
							paramValues1[i+1] = _sequentialBehavior.GetRecipeOnSlot(i).Name;
						}else{
							paramValues1[i+1] = string.Empty;
						}
					}else{
						paramValues1[i+1] = string.Empty;
					}
				}
				
				// Broadcast after DoneSelectingRecipes, so receivers see the behavior with recipe
				// selection already finished.
				BroadcastMessage( "OnStartSequentialHarvest", SendMessageOptions.DontRequireReceiver );
				GameAnalytics.LogEvent("STARTED_PERFORMANCES", paramNames1, paramValues1, 6, false);
				
			} else {
				ClosePanel();
				ShopMenu.Instance.ShowPopupNeedMoney();
				//Analytics
				const string indicator = "OUT_OF_MONEY";
				string[] paramNames = {"PlayerID", "PlaceableID", "PlayerLevel"};
				string[] paramValues = new string[3];
				if(GServeManager.Instance != null){
					paramValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				}else{
					paramValues[0] = "0";
				}
				paramValues[1] = this.gameObject.name;
				paramValues[2] = GameManager.Instance.LocalPlayer.Level.ToString();
				GameAnalytics.LogEvent(indicator, paramNames, paramValues, 3, false);
			}
		}
	}

	/// <summary>
	/// Requires the banner to be open and production to be running. It charges
	/// TotalCostToAccelerateProduction and either accelerates and queues an analytics event with
	/// the current recipe name, or shows the need-tickets popup. The panel closes after success or
	/// failure, but not after the early returns.
	/// </summary>
	private void AccelerateProduction() {
		if (IsBannerShowing( _mainBannerPrefab ) == false) {
			return;
		} else if (_sequentialBehavior.CurrentProductionState != SequentialHarvestBehavior.ProductionState.Producing) {
			return;
		} else if (GameManager.Instance.LocalPlayer.ApplyCost( _sequentialBehavior.TotalCostToAccelerateProduction ) == true) {
			_sequentialBehavior.AccelerateProduction();
			
			
		string[] paramNames = {"AttractionID", "PlayerLevel" };
		string[] paramValues = new string[2];
		
		paramValues[0] = _sequentialBehavior.CurrentRecipe.Name;
		paramValues[1] = GameManager.Instance.LocalPlayer.Level.ToString();
		
		GameAnalytics.QueueLogEvent( "ACCELERATED_PERFORMANCES", paramNames, paramValues,2);
		
		
		}else{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
		
		ClosePanel();
	}

	/// <summary>
	/// The banner is redrawn only if it is open.
	/// </summary>
	private void OnProductionStarted() {
		if ( IsBannerShowing( _mainBannerPrefab ) == false ) {
			return;
		}

		UpdateShow();
	}
	
	/// <summary>
	/// Swaps the production balloon's disc to the new current recipe and redraws the banner when
	/// each is showing.
	/// </summary>
	private void OnProductionRecipeStarted() {
		if ( IsBalloonShowing( _productionBalloonPrefab ) == true ) {
			PerformerBalloonControl balloonControl = CurrentBalloon.GetComponent<PerformerBalloonControl>();
			
			balloonControl.SetDiscTexture( _sequentialBehavior.CurrentRecipe.ThumbImagePrefab );
		}
		
	
		if ( IsBannerShowing( _mainBannerPrefab ) == true ) {
			UpdateShow();
		}
	}

	private void OnProductionProgress() {
		// Schedules at most one local notification per run, and not during a tutorial. It fires 5
		// seconds after the remaining time, so 10 minutes left means 10 minutes 5 seconds from now
		// in UTC. OnProductionCompleted removes it and clears the field.
		if (_notification == null && GameManager.Instance != null && GameManager.Instance.NotificationsManager != null) {
			if (TutorialManager.Instance == null || !TutorialManager.Instance.RunningTutorial) {
				_notification = new NotificationsManager.Notification(NotificationsManager.NotificationType.Performance, "Your Circus just completed a show! Play now to collect your earnings!", DateTime.UtcNow + _sequentialBehavior.CurrentRemaining + new TimeSpan(0, 0, 5), "Open Circus");
				GameManager.Instance.NotificationsManager.Add(_notification);
			}
		}
		
		if ( IsBannerShowing( _mainBannerPrefab ) == true ) {
			BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
			
			ParticipantSlotHandler slot = bannerHandler.ParticipantSlots[_sequentialBehavior.CurrentProductionSlot].GetComponent<ParticipantSlotHandler>();

			slot.TimeLeftText.Text = Utils.FormattedTimeSpan( _sequentialBehavior.CurrentRemaining );
			slot.ProgressBar.Value = _sequentialBehavior.CurrentPercentage;
			
			// Within 0.2 seconds of the end, unless accelerated, the slot shows a full 100%.
			// Otherwise it shows one point less than the real value, clamped at zero. The "00%"
			// format multiplies by 100, so 0.5 shows "49%" and 0.005 shows "00%".
			if( _sequentialBehavior.CurrentRemaining.TotalSeconds < 0.2f && !_sequentialBehavior.AcceleratedProduction ) {
				slot.PercentText.Text = "100%";
				slot.ProgressBar.Value = 1.0f;
			} else {
				slot.PercentText.Text = Mathf.Max( _sequentialBehavior.CurrentPercentage - 0.01f, 0.0f ).ToString( "00%" );
				slot.ProgressBar.Value = Mathf.Max( _sequentialBehavior.CurrentPercentage - 0.01f, 0.0f );
			}
		}

		// The balloon part below is skipped when UI cannot be shown or no production balloon
		// prefab is set. The banner update above still runs.
		if ( CanShowUI() == false || _productionBalloonPrefab == null ) {
			return;
		}
		
		// On first acquisition, the balloon gets as many enabled slots as there are filled slots,
		// plus the current recipe's disc.
		if ( IsBalloonShowing( _productionBalloonPrefab ) == false ) {
			CurrentBalloon = AcquireBalloon( _productionBalloonPrefab );
			
			PerformerBalloonControl balloonControl = CurrentBalloon.GetComponent<PerformerBalloonControl>();
			
			balloonControl.SetNumEnabledSlots( _sequentialBehavior.NumFilledSlots );
			balloonControl.SetDiscTexture( _sequentialBehavior.CurrentRecipe.ThumbImagePrefab );
		}
		
		PerformerBalloonControl balloonCtrl = CurrentBalloon.GetComponent<PerformerBalloonControl>();
		
		balloonCtrl.SetArrowPosition( _sequentialBehavior.CurrentProductionSlot );

		// Lights are inclusive up to the producing slot, so slot 2 lights 0, 1 and 2.
		for( int i = 0; i <= _sequentialBehavior.CurrentProductionSlot; ++i ) {
			balloonCtrl.EnableGreenLight( i );
		}
		
		// The balloon shows progress of the current recipe, while the banner slot shows the
		// behavior's CurrentPercentage.
		balloonCtrl.UpdateProgressBar(_sequentialBehavior.CurrentRecipePercentage);
	}

	/// <summary>
	/// Closes the banner and production balloon, tells the tutorial, spawns fireworks and removes
	/// the pending notification. Clearing _notification lets the next run schedule a new one.
	/// </summary>
	private void OnProductionCompleted() {
		if ( IsBannerShowing( _mainBannerPrefab ) == true ) {
			ClosePanel();
		}
		
		if ( IsBalloonShowing( _productionBalloonPrefab ) == true ) {
			CurrentBalloonPanel.Dismiss();
		}
		
		//Notify Tutorial Manager that this circus finished producing
		if(TutorialManager.Instance.RunningTutorial){
			TutorialManager.Instance.NotifyPlaceableEvent(this.gameObject.name, TutorialPlaceableStates.ProducingCompleted);
		}

		SpawnFireworks();
		
		if (_notification != null) {
			GameManager.Instance.NotificationsManager.Remove(_notification);
			_notification = null;
		}
	}

	private void SpawnFireworks() {
		if ( _fireworksPrefab == null ) {
			return;
		}

		GameObject firework = (GameObject) GameObject.Instantiate( _fireworksPrefab );
		// The prefab's own local position is saved before reparenting under _balloonAnchor and
		// reapplied afterward, so it becomes an offset from the anchor. The instance is destroyed
		// after 4 seconds.
		Vector3 fireworkPos = firework.transform.localPosition;
		firework.transform.parent = _balloonAnchor.transform;
		firework.transform.localPosition = fireworkPos;

		GameObject.Destroy( firework, 4.0f );
	}

	private void OnCollectWaitProgress() {
		if ( CanShowUI() == false || _waitingCollectBalloonPrefab == null ) {
			return;
		}
	
		// Shows the waiting-to-collect balloon once and reuses it on later calls.
		if ( IsBalloonShowing( _waitingCollectBalloonPrefab ) == false ) {
			CurrentBalloon = AcquireBalloon( _waitingCollectBalloonPrefab );
		}
	}
	
	private void OnCollectWaitCompleted() {
		if ( IsBalloonShowing( _waitingCollectBalloonPrefab ) ) {
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	/// <summary>
	/// Only queues a COLLECT analytics event with this object's name and the player level.
	/// </summary>
	private void OnCollectStart() { //Analytics
		string[] paramNames1 = {"PlaceableID", "PlayerLevel"};
		string[] paramValues1 = new string[2];
		paramValues1[0] = this.gameObject.name;
		paramValues1[1] = GameManager.Instance.LocalPlayer.Level.ToString();
		GameAnalytics.QueueLogEvent( "COLLECT", paramNames1, paramValues1,2);
	}

	private void OnCollectProgress() {
		if ( CanShowUI() == false || _collectingBalloonPrefab == null ) {
			return;
		}
		
		if ( IsBalloonShowing( _collectingBalloonPrefab ) == false ) {
			CurrentBalloon = AcquireBalloon( _collectingBalloonPrefab );
		}
		
		// The collecting balloon's bar follows the behavior's CurrentPercentage.
		ProgressBalloonHandler progressBalloon = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
		progressBalloon.ProgressBar.Value = _sequentialBehavior.CurrentPercentage;
	}

	private void OnCollectCompleted() {
		// Dismisses only the collecting balloon and leaves any other balloon open.
		if ( IsBalloonShowing( _collectingBalloonPrefab ) ) {
			CurrentBalloonPanel.Dismiss();
		}
		
		//Notify Tutorial Manager that this circus was collected
		if(TutorialManager.Instance.RunningTutorial){
			TutorialManager.Instance.NotifyPlaceableEvent(this.gameObject.name, TutorialPlaceableStates.CollectingCompleted);
		}
	}
	
	/// <summary>
	/// Stored by name on locked slot buttons. It closes the banner before navigating to upgrades.
	/// </summary>
	private void GoToUpgrades(){
		ClosePanel();
		ShopMenu.Instance.GoToUpgrades();
	}
	
	/// <summary>
	/// Closes the banner before the base class handles the ticket office navigation.
	/// </summary>
	protected override void GoToTicketOffice(){
		ClosePanel();	
		
		base.GoToTicketOffice();
	}
}
