using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(SimultaneousHarvestBehavior))]
[AddComponentMenu("Game/Simultaneous Behavior Control")]
public class SimultaneousHarvestBehaviorControl : BehaviorBaseControl
{
	public GameObject _mainBannerPrefab;
	public GameObject _waitForRecipesBalloonPrefab;
	public GameObject _participantListItemPrefab;
	public GameObject _fireworksPrefab;
	
	public GameObject _productionBalloonPrefab;
	
	public GameObject _waitingCollectBalloonPrefab;
	public GameObject _collectingBalloonPrefab;
	public GameObject _sendGiftBalloonPrefab;
	// show or hide the send gift balloon button
	public bool _showGiftBalloon;
	
	// override Awake
	protected override void Awake()
	{
		// also call base class	
		base.Awake();

		// get components
		_simultaneousBehavior = GetComponent<SimultaneousHarvestBehavior>();
		if (_simultaneousBehavior == null)
		{
			Debug.LogError( "Missing Behavior", this);
		}
	}
	
	// Start
	protected void Start()
	{
		if (TutorialManager.Instance.RunningTutorial)
		{
			for (int i=0; i < _simultaneousBehavior.NumProductionSlots; ++i)
			{
				_simultaneousBehavior.StartWaitForRecipe(i);
			}
		}		
	}

	// helper to close the panel up
	private void ClosePanel()
	{
		if (IsBannerShowing(_mainBannerPrefab)==true)
		{
			CloseAttractionsPanel();
			CurrentBannerPanel.Dismiss();
		}		
	}

	// helper to close the panel up
	private void CloseAttractionsPanel()
	{
		if (IsBannerShowing(_mainBannerPrefab)==true)
		{	
			// get reference to the main banner handler on the banner
			BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
			bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(false);
			if (TutorialManager.Instance != null && TutorialManager.Instance.RunningTutorial)
			{
				bannerHandler.CloseAttractionsButton.controlIsEnabled = true;				
			}
		}
	}
	
	public void ShowGiftBalloon()
	{
		_showGiftBalloon = true;
		StartCoroutine(DoShowGiftBalloon() );
	}

	public void HideGiftBalloon()
	{
		_showGiftBalloon = false;
	}
	
	public void PopGiftReward()
	{
		Reward reward = new Reward(false);
		reward.SoftCurrency = 10;
		BroadcastMessage("OnReward", reward, SendMessageOptions.DontRequireReceiver);
	}
	
	private IEnumerator DoShowGiftBalloon()
	{
		while (_showGiftBalloon == true)
		{
			if (!IsBalloonShowing(_sendGiftBalloonPrefab))
			{
				// acquire the balloon panel
				CurrentBalloon = AcquireBalloon(_sendGiftBalloonPrefab);
			}
			yield return null;
		}
		if (IsBalloonShowing(_sendGiftBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	// called when the behavior receives Interact as OnTouchDown Message
	// return true to mark message as handled, false to pass the message to other components
	// default implementation returns true if behavior is disabled or on cooldown	
	protected override bool OnInteract ()
	{		
		// call base
		if (!base.OnInteract())
		{	
			bool anyWaitCollect = false;
			for (int i=0; i < _simultaneousBehavior._numProductionSlots; ++i)
			{
				if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect)
				{
					anyWaitCollect = true;
					break;
				}
			}
			
			if (anyWaitCollect == true)
			{
				for (int i=0; i < _simultaneousBehavior._numProductionSlots; ++i)
				{
					if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect)
					{
						_simultaneousBehavior.CollectSlot(i);
					}
				}
			}
			else
			{
				ShowMainBanner();
			}
			
			// didn't handle this message
			return false;
		}
		return false;
	}
	
	// show the main banner 
	private void ShowMainBanner()
	{
		if (CanShowUI()==false || _mainBannerPrefab == null)
		{
			return;
		}
		
		// ignore interactions if banner is already showing
		if (IsBannerShowing(_mainBannerPrefab))
		{
			return;
		}
		
		// acquire the banner panel
		CurrentBanner = AcquireBanner(_mainBannerPrefab);
		
		// get reference to the main banner handler on the banner
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
		
		// close button on banner
		bannerHandler.CloseButton.scriptWithMethodToInvoke = this;
		bannerHandler.CloseButton.methodToInvoke = "ClosePanel";
		
		// close button on banner
		bannerHandler.CloseAttractionsButton.scriptWithMethodToInvoke = this;
		bannerHandler.CloseAttractionsButton.methodToInvoke = "CloseAttractionsPanel";
		
		// do this when banner is dismissed
		CurrentBannerPanel.AddDismissDelegate(MainBannerDismissDelegate);
		
		// hide the participants panel		
		bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(false);
		
		// init slots
		InitializeSlots();
		
		// clear selected
		_selectedSlot = -1;
		
		// update the production state display
		UpdateShow();
		
		// resize the background if needed
		GameObject bg = bannerHandler.transform.Find("Background").gameObject;
		GameObject goldBar = bannerHandler.transform.Find("BarBottomGolden").gameObject;
		GameObject backplate = bannerHandler.AttractionsPanel.transform.Find("Back").gameObject;
		
		if (bg && goldBar && backplate)
		{
			int newWidth = Screen.width * (int)SimpleSprite.ScreenDivisor.x;
			
			SetSimpleSpriteWidth(backplate, newWidth);
			SetSimpleSpriteWidth(goldBar, newWidth);
			SetSimpleSpriteWidth(bg, newWidth);
			
			// set up the list's viewable area
			bannerHandler.AttractionList.SetViewableAreaPixelDimensions(UIManager.mainCamera, Screen.width, Screen.height);
		}
	}
	
	private SimpleSprite SetSimpleSpriteWidth(GameObject go, int width)
	{
		SimpleSprite newWidthSprite = go.GetComponent<SimpleSprite>();
		newWidthSprite.SetPixelDimensions(width, (int)newWidthSprite.pixelDimensions.y);	
		newWidthSprite.InitUVs();
		newWidthSprite.CalcSize();
		return newWidthSprite;
	}
	
	private void UpdateShow()
	{
		UpdateSlots();
	}

	// delegate called when the main banner is dismissed
	private void MainBannerDismissDelegate(UIPanelBase panel)
	{
		// get reference to the banner handler
		BigTopBannerHandler bannerHandler = panel.gameObject.GetComponent<BigTopBannerHandler>();
		
		for (int i = 0; i < bannerHandler.ParticipantSlots.Length; ++i)
		{
			ParticipantSlotHandler participantSlotHandler = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();
			UIButton selectButton = participantSlotHandler.IdleInfo.gameObject.GetComponent<UIButton>();
			selectButton.RemoveInputDelegate(OnSelectSlot);			
			
			UIButton accelerateButton = bannerHandler.AccelerateButtons[i].gameObject.GetComponent<UIButton>();
			accelerateButton.RemoveInputDelegate(OnAccelerateSlot);			
		}
		
		for (int i = 0; i < bannerHandler.AttractionList.Count; ++i)
		{
			GameObject itemObject = bannerHandler.AttractionList.GetItem(i).gameObject;			
			ParticipantListItemHandler listItemHandler = itemObject.GetComponent<ParticipantListItemHandler>();
			listItemHandler.Button.RemoveInputDelegate(OnSelectAttraction);
		}
		bannerHandler.AttractionList.DetargetList();
	
		panel.RemoveDismissDelegate(MainBannerDismissDelegate);
	}


	// delegate called while slots are waiting for recipes
	private void OnWaitForRecipesProgress()
	{
		// don't do anything if we can't show the UI
		if (CanShowUI()==false || _waitForRecipesBalloonPrefab == null)
		{
			return;
		}
		// if balloon isn't showing, show it
		if (!IsBalloonShowing(_waitForRecipesBalloonPrefab))
		{				
			// if all slots are in the wait for products state, we want to show the waiting balloon
			bool allWaiting = false;
			for (int i=0; i < _simultaneousBehavior.ProductionRecipeSlots.Length; ++i)
			{
				if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.WaitingRecipes)
				{
					allWaiting = true;
				}
				else
				{
					allWaiting = false;
					break;
				}
			}
			
			if (allWaiting == true)
			{
				// acquire the balloon
				CurrentBalloon = AcquireBalloon(_waitForRecipesBalloonPrefab);
			}
		}
	}

	// delegate called when waiting for recipes is over
	private void OnWaitForRecipesCompleted()
	{
		// balloon panel is still showing so dismiss it
		if (IsBalloonShowing(_waitForRecipesBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}	

	// setup the slots
	private void InitializeSlots()
	{
		// get reference to the banner handler
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
			
		// for each particpant slot
		for (int i = 0; i < bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; ++i)
		{
			ParticipantSlotHandler participantSlotHandler = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();
			// get the button
			UIButton button = participantSlotHandler.IdleInfo.gameObject.GetComponent<UIButton>();				
			// record the slot number in the button's data
			button.data = i;
			// set it up so we can select a slot
			button.AddInputDelegate(OnSelectSlot);
			
			// do the same for the accelerate buttons
			UIButton accelerateButton = bannerHandler.AccelerateButtons[i].gameObject.GetComponent<UIButton>();
			accelerateButton.data = i;			
			accelerateButton.AddInputDelegate(OnAccelerateSlot);
		}
		
		for (int i = bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; i < bannerHandler.ParticipantSlots.Length; ++i)
		{
			// disable the features related to this disabled slot
			bannerHandler.ParticipantSlots[i].gameObject.SetActiveRecursively(false);
		}
		
		// init the accelerate all button
		UIButton accelerateAllbutton = bannerHandler.AccelerateButton.gameObject.GetComponent<UIButton>();
		accelerateAllbutton.scriptWithMethodToInvoke = this;
		accelerateAllbutton.methodToInvoke = "AccelerateAll";	
		bannerHandler.AccelerateButton.gameObject.SetActiveRecursively(false);
	}
	
	// update the interface whenever one of the slots changes state
	private void UpdateSlots()
	{		
		// get reference to the banner handler
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
				
		for (int i = 0; i < bannerHandler.ParticipantSlots.Length - _numSlotsDisabled; ++i)
		{
			// get a reference to the particpant slot handler
			ParticipantSlotHandler participantSlotHandler = bannerHandler.ParticipantSlots[i].GetComponent<ParticipantSlotHandler>();
					
			if (i < _simultaneousBehavior.NumProductionSlots)
			{
				// hide the locked
				participantSlotHandler.LockedInfo.gameObject.SetActiveRecursively(false);
				
				// change the slot's art depending on recipe type and state
				HarvestRecipe harvestRecipe = _simultaneousBehavior.GetRecipeOnSlot(i);

				// if there is no recipe, this is an empty slot
				if (harvestRecipe == null)
				{
					// turn the active off
					participantSlotHandler.ActiveInfo.gameObject.SetActiveRecursively(false);
					// the participants, show
					participantSlotHandler.InfoParticipants.gameObject.SetActiveRecursively(true);
					// turn the lights off
					participantSlotHandler.ShowLights.gameObject.SetActiveRecursively(false);
					// the locked, off
					participantSlotHandler.LockedInfo.gameObject.SetActiveRecursively(false);
					// active off
					participantSlotHandler.ActiveInfo.gameObject.SetActiveRecursively(false);
					// for now, show the idle
					participantSlotHandler.IdleInfo.gameObject.SetActiveRecursively(true);
				}				
				else
				{					
					// clear the image sprite position
					if (participantSlotHandler.ImageSpritePos.transform.childCount != 0)
					{
						// get rid of the current disc
						GameObject discGameObject = participantSlotHandler.ImageSpritePos.transform.GetChild(0).gameObject;
						GameObjectPool.Instance.Release(discGameObject);					
					}

					// acquire the attraction art
					GameObject attractionArt = GameObjectPool.Instance.Acquire(harvestRecipe.ThumbImagePrefab);
				
					attractionArt.transform.localPosition = Vector3.zero;
					
					Utils.SetParent(attractionArt.transform, participantSlotHandler.ImageSpritePos);
					
					if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.Producing)
					{
						// turn the idle off
						participantSlotHandler.IdleInfo.gameObject.SetActiveRecursively(false);
						// turn the active on
						participantSlotHandler.ActiveInfo.gameObject.SetActiveRecursively(true);
						// turn the lights on
						participantSlotHandler.ShowLights.gameObject.SetActiveRecursively(true);	
						// turn the participants on
						participantSlotHandler.InfoParticipants.gameObject.SetActiveRecursively(true);
						// turn the locked off
						participantSlotHandler.LockedInfo.gameObject.SetActiveRecursively(false);
						// turn the idle off
						participantSlotHandler.IdleInfo.gameObject.SetActiveRecursively(false);
						
						
						UIButton activeButton = participantSlotHandler.ActiveInfo.gameObject.GetComponent<UIButton>();
						activeButton.Hide(false);
						
						// set the various information labels
						participantSlotHandler.RewardCoinsText.Text = _simultaneousBehavior.TotalReward[i].SoftCurrency.ToString();
						participantSlotHandler.RewardXpText.Text = _simultaneousBehavior.TotalReward[i].Xp.ToString();
						participantSlotHandler.TimeLeftText.Text = Utils.FormattedTimeSpan(_simultaneousBehavior.SlotRemaining[i]);
						// set the progress bar value
						participantSlotHandler.ProgressBar.Value = _simultaneousBehavior.SlotPercentage[i];
						
						// set the TOTAL cost to accelerate production
						bannerHandler.AccelerateButtons[i].gameObject.transform.Find("TicketsCost").GetComponent<SpriteText>().Text = _simultaneousBehavior.TotalCostToAccelerateProduction[i].HardCurrency.ToString();
					}
					else
					{				
						// turn the idle off
						participantSlotHandler.IdleInfo.gameObject.SetActiveRecursively(false);
						// turn the active on
						participantSlotHandler.ActiveInfo.gameObject.SetActiveRecursively(true);
						// turn the participants off
						participantSlotHandler.InfoParticipants.gameObject.SetActiveRecursively(false);	
						// turn the lights off
						participantSlotHandler.ShowLights.gameObject.SetActiveRecursively(false);
						
						UIButton activeButton = participantSlotHandler.ActiveInfo.gameObject.GetComponent<UIButton>();
						activeButton.Hide(true);
					}
				}
			}
			else
			{
				// turn the participants on
				participantSlotHandler.InfoParticipants.gameObject.SetActiveRecursively(true);	
				// the locked info
				participantSlotHandler.LockedInfo.gameObject.SetActiveRecursively(true);
				
				UIButton lockedButton = participantSlotHandler.LockedInfo.gameObject.GetComponent<UIButton>();
				lockedButton.scriptWithMethodToInvoke = this;
				lockedButton.methodToInvoke = "GoToUpgrades";
				lockedButton.controlIsEnabled = true;
				lockedButton.enabled = true;
				// turn the idle off
				participantSlotHandler.IdleInfo.gameObject.SetActiveRecursively(false);
				// active off
				participantSlotHandler.ActiveInfo.gameObject.SetActiveRecursively(false);
				// the lights
				participantSlotHandler.ShowLights.gameObject.SetActiveRecursively(false);				
			}
		}
		
		// we are going to setup and show the accelerate all button
		// yes, if it is still active
		if (_simultaneousBehavior.NumFilledSlots > 1)
		{
			bannerHandler.AccelerateButton.gameObject.transform.Find("TicketsCost").GetComponent<SpriteText>().Text = _simultaneousBehavior.CostToAccelerateAll.HardCurrency.ToString();
			bannerHandler.AccelerateButton.gameObject.SetActiveRecursively(true);
		}
		else
		{
			bannerHandler.AccelerateButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	// helper called when a slot's accelerate speed button is pressed
	private void OnAccelerateSlot(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;	
		}
		
		// on a tap evt
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{						
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
	
			AccelerateSlotProduction((int)button.data);
		}			
	}
	
	
	// helper called when a slot is selected
	private void OnSelectSlot(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;	
		}
		
		// on a tap evt
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{						
			// see if we tapped on a UIButton
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
	         if (button != null)                
	         {
                if (!(button.data is int))
					return;					
                _selectedSlot = (int)button.data;
							
				// get reference to the banner handler so we can show the attractions panel
				BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
				bannerHandler.AttractionsPanel.gameObject.SetActiveRecursively(true);

				// now fill in the list
				FillParticipantsSlots();
			}
		}	
	}
	
	private void FillParticipantsSlots()
	{			
		// get reference to the banner handler so we can show the attractions panel
		BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
		
		// check if its already filled or not
		if (bannerHandler.AttractionList.Count != 0)
		{
			return;
		}
		
		// get the recipes and sort them
		IEnumerable<HarvestRecipe> sortedRecipes = _simultaneousBehavior.Recipes.OrderBy(i => i.Order);
		
		// go through recipes and build text
		foreach (HarvestRecipe recipe in sortedRecipes)
		{
			// get the list item object
			GameObject listItem = GameObjectPool.Instance.Acquire(_participantListItemPrefab);
			ParticipantListItemHandler participantListItemHandler = listItem.GetComponent<ParticipantListItemHandler>();

			// setup various labels
			participantListItemHandler.ActName.Text = recipe.Text;
			participantListItemHandler.Cost.Text = recipe.Cost.SoftCurrency.ToString();			

			string coinsAndXp =  string.Format("{0}c, {1}xp", 
				recipe.Reward.SoftCurrency.ToString(),	
				recipe.Reward.Xp.ToString());
			
			participantListItemHandler.RewardCoins.Text = coinsAndXp;

			participantListItemHandler.Duration.Text = Utils.FormattedTimeSpanExtended(recipe.TimeToProduce);
			
			UIButton button = participantListItemHandler.Button.GetComponent<UIButton>();
			PackedUISprite lockedInfo = participantListItemHandler.LockedInfo.GetComponent<PackedUISprite>();
			lockedInfo.SetSize(button.width, button.height);
						
			// check to see how many available participants we have, keep broader scope around here so we can use it throughout the function
			int availableParticipants = 0;
			int numParticipantsInUse = 0;
			
			// get the tag value, first make sure we have something to check
			for(int i = 0; i < _simultaneousBehavior.NumProductionSlots; ++i)
			{
				HarvestRecipe recipeInSlot = _simultaneousBehavior.ProductionRecipeSlots[i];
				// if a slot is currently assigned this recipe, increment the value flagging the number of participans currently in use
				if (recipe == recipeInSlot)
				{
					numParticipantsInUse++;
				}
			}
			
			// take into consider the num of participants on the slots currently
			if (recipe.Requirements.RequiredTags.Count() > 0)
			{
				availableParticipants = (GameManager.Instance.LocalPlayer.GetTagValue(recipe.Requirements.RequiredTags[0]) - numParticipantsInUse);
			}
			
			if (availableParticipants > 0)
			{
					participantListItemHandler.NumberParticipantsAvailable.Hide(false);
					participantListItemHandler.NumberParticipantsAvailable.Text = availableParticipants + " Available";
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
					{
						sprite.Hide(false);
					});				
				
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
					{
							sprite.Hide(true);
					});
				
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
					{
							sprite.Hide(true);
					});

			}
			else
			{						
				participantListItemHandler.NumberParticipantsAvailable.Hide(true);
				
				Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
				{
					sprite.Hide(true);
				});				
			
				Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
				{
						sprite.Hide(false);
				});
			
				Utils.RecurseComponents<SpriteText>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
				{
						sprite.Hide(false);
				});
			}
		
				// check to see if this recipe is activated and unlocked
				if (GameManager.Instance.LocalPlayer.CheckRequirements(recipe.Requirements) == Requirements.CheckResult.Success && TutorialManager.Instance.RunningTutorial == false)
				{					
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteRoot sprite){
						sprite.SetColor(new Color(1,1,1,0));
					});
					
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteText text){
						text.SetColor(new Color(1,1,1,0));
					});
						
					// enable the button
					button.controlIsEnabled = true;
					
					// if we have an arrow, delete 
					if (listItem.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null)
					{
						Transform arrowTransform = listItem.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
						arrowTransform.parent = null;
						Destroy(arrowTransform.gameObject);
					}						
				}
				else if ((TutorialManager.Instance.RunningTutorial == true) && (recipe.Name == TutorialManager.Instance.CurrentRecipe))
				{
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteRoot sprite){
						sprite.SetColor(new Color(1,1,1,0));
					});
					
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteText text){
						text.SetColor(new Color(1,1,1,0));
					});
					
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
					{
						sprite.Hide(true);
					});				
				
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
					{
							sprite.Hide(true);
					});
				
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
					{
							sprite.Hide(true);
					});
					
					participantListItemHandler.NumberParticipantsAvailable.Hide(true);
					
					// enable the button
					button.controlIsEnabled = true;
					
					// add the arrow to the list item object - check if it has it
					if (listItem.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) == null)
					{
						GameObject arrow = Instantiate(TutorialManager.Instance._arrowPrefab) as GameObject;
						arrow.name = TutorialManager.Instance._arrowPrefab.name;						
						arrow.transform.parent = listItem.transform;
						
						// for now, this needs to be set manually <sigh>
						arrow.transform.localPosition = new Vector3(-8, 66, -20);
					}					
				}
				else
				{
					// if we have an arrow, delete 
					if (listItem.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null)
					{
						Transform arrowTransform = listItem.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
						arrowTransform.parent = null;
						Destroy(arrowTransform.gameObject);
					}
					
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteRoot sprite){
						sprite.SetColor(new Color(1,1,1,1));
					});
					
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.LockedInfo.gameObject, delegate(SpriteText text){
						text.SetColor(new Color(1,1,1,1));
					});
					
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
					{
						sprite.Hide(true);
					});				
				
					Utils.RecurseComponents<SpriteRoot>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
					{
							sprite.Hide(true);
					});
				
					Utils.RecurseComponents<SpriteText>(participantListItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
					{
							sprite.Hide(true);
					});
					
					participantListItemHandler.NumberParticipantsAvailable.Hide(true);
				
					// disable the button
					button.controlIsEnabled = false;
					
					participantListItemHandler.NumberParticipantsAvailable.Text = string.Empty;
				}

			GameObject largeImage = GameObjectPool.Instance.Acquire(recipe.LargeImagePrefab);
		
			largeImage.transform.localPosition = new Vector3(0, 0, -5);
			
			Utils.SetParent(largeImage.transform, participantListItemHandler.ImageSpritePos);

			SpriteRoot sprite = largeImage.GetComponent<SpriteRoot>();
			sprite.Unclip();
						
			// set data on button
			button.data = recipe;
			button.AddInputDelegate(OnSelectAttraction);
			
			// the list item container should be the parent container of our button/image/etc., it will manage
			// these elements for us and resize itself to represent the bounds of the thing
			UIListItemContainer listItemContainer = listItem.GetComponent<UIListItemContainer>();
			listItemContainer.ScanChildren();
			
			// add to list
			bannerHandler.AttractionList.AddItem(listItem);
		}

		bannerHandler.AttractionList.RepositionItems();	
}
	
	// helper called when an attraction is selected
	private void OnSelectAttraction(ref POINTER_INFO ptr)
	{
		// attraction can only be selected when the recipes state is in effect
		if (_simultaneousBehavior.CurrentProductionState[_selectedSlot] != SimultaneousHarvestBehavior.ProductionState.WaitingRecipes)
		{
			return;	
		}
		
		if (ptr.targetObj == null)
		{
			return;	
		}
		
		// on a tap evt
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{						
			// see if we tapped on a UIButton
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
	         if (button != null)                
	         {
                if (!(button.data is HarvestRecipe))
					return;					
                HarvestRecipe recipeToStart = (HarvestRecipe)button.data;

				// exit if player can't afford recipe
				Cost.CheckResult result = GameManager.Instance.LocalPlayer.CheckCost(recipeToStart.Cost);
				if (result == Cost.CheckResult.FailedSoftCurrency)
				{
					ClosePanel();
					ShopMenu.Instance.ShowPopupNeedMoney();
					return;
				}
				else if (result == Cost.CheckResult.FailedHardCurrency)
				{
					ClosePanel();
					ShopMenu.Instance.ShowPopupNeedTickets();
					return;
				}
				
				// check see how many of the recipe we have already, aka, how many participants are being used by simultaneous		
				int numParticipantsInUse = 0;
				
				// get the tag value, first make sure we have something to check
				for(int i = 0; i < _simultaneousBehavior.NumProductionSlots; ++i)
				{
					HarvestRecipe recipeInSlot = _simultaneousBehavior.ProductionRecipeSlots[i];
					// if a slot is currently assigned this recipe, increment the value flagging the number of participans currently in use
					if (recipeToStart == recipeInSlot)
					{
						numParticipantsInUse++;
					}
				}
				
				if (recipeToStart.Requirements.RequiredTags.Count() > 0)
				{
					// check to see how many of this participant we have and then minus the number being used
					int availableParticipants = GameManager.Instance.LocalPlayer.GetTagValue((recipeToStart.Requirements.RequiredTags[0]));
					if (availableParticipants <= numParticipantsInUse)
					{
						return;	
					}
					else
					{
						ParticipantListItemHandler listItemHandler = ptr.targetObj.transform.parent.gameObject.GetComponent<ParticipantListItemHandler>();
						
						int numParticipantsAvailable = availableParticipants - numParticipantsInUse - 1;
						// take into consider num participants required
						if (numParticipantsAvailable > 0)
						{
							// show the participants available side and update the number text
							Utils.RecurseComponents<SpriteRoot>(listItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
							{
								sprite.Hide(false);
							});				
						
							Utils.RecurseComponents<SpriteRoot>(listItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
							{
									sprite.Hide(true);
							});
						
							Utils.RecurseComponents<SpriteText>(listItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
							{
									sprite.Hide(true);
							});
							
							listItemHandler.NumberParticipantsAvailable.Text = numParticipantsAvailable + " Available";
							listItemHandler.NumberParticipantsAvailable.Hide(false);
						}
						else
						{
							// hide the number label
							listItemHandler.NumberParticipantsAvailable.Hide(true);
							
							Utils.RecurseComponents<SpriteRoot>(listItemHandler.ParticipantsAvailable.gameObject, delegate(SpriteRoot sprite)
							{
								sprite.Hide(true);
							});				
						
							Utils.RecurseComponents<SpriteRoot>(listItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteRoot sprite)
							{
									sprite.Hide(false);
							});
						
							Utils.RecurseComponents<SpriteText>(listItemHandler.ParticipantsUnavailable.gameObject, delegate(SpriteText sprite)
							{
									sprite.Hide(false);
							});
						}
					}
				}
				
				// assign recipe to the slot
				_simultaneousBehavior.SetSlotRecipe(_selectedSlot, recipeToStart);
				
				// log that the player selected an attraction
				string[] parameterKeys = { "PlayerID",
											"Recipe"};
				string[] parameterValues = new string[2];
				
				// might not be signed in, so PlayerID might be null
				if (GServeManager.Instance != null)
				{
					parameterValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
				}
				else
				{
					parameterValues[0] = "0";
				}
				
				parameterValues[1] = recipeToStart.Name;

				// Log it
				GameAnalytics.LogEvent("SELECTED_ATTRACTION", parameterKeys, parameterValues, 2);
				
				// hide the participants panel
				CloseAttractionsPanel();
	
				// update the production state display
				UpdateShow();				
				
				StartSlotProduction(_selectedSlot);
	
				// remove the arrow and notify the tutorial manager that we are done selecting an recipe
				if (TutorialManager.Instance != null && TutorialManager.Instance.RunningTutorial == true && recipeToStart.Name == TutorialManager.Instance.CurrentRecipe)
				{
					TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name, TutorialPlaceableStates.RecipeSelectionCompleted);	
				}
			}
		}	
	}
	
	// start production on a slot
	private void StartSlotProduction(int slot)
	{
		// subtract the cost from the local player
		if (GameManager.Instance.LocalPlayer.ApplyCost(_simultaneousBehavior.GetRecipeOnSlot(slot).Cost) == true)
		{
			// start production on my slot
			_simultaneousBehavior.DoneSelectingRecipeForSlot(slot);
						
			// set up the parameter keys
			string[] parameterKeys = { "PlayerID",
				                        "Attraction0",
										"Attraction1",
										"Attraction2",
										"Attraction3",
								 	  	"Attraction4"};
			string[] parameterValues = new string[6];
			
			if (GServeManager.Instance != null)
			{
				parameterValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
			}
			else
			{
				parameterValues[0] = "0";
			}
		
			
			// add to the parameter values the recipe types
			for (int i = 0; i < 5; ++i)
			{
				if (i < _simultaneousBehavior.NumFilledSlots)
				{
					if (_simultaneousBehavior.GetRecipeOnSlot(i) != null)
					{
						parameterValues[i + 1] = _simultaneousBehavior.GetRecipeOnSlot(i).Name;
					}
					else
					{
						parameterValues[i + 1] = string.Empty;
					}
				}
				else
				{			
					parameterValues[i + 1] = string.Empty;
				}
			}
			
			BroadcastMessage("OnStartSimultaneousHarvest", SendMessageOptions.DontRequireReceiver);
			
			
			
			// Log it
			GameAnalytics.LogEvent("STARTED_PERFORMANCES", parameterKeys, parameterValues, 6, false);
		}
		else
		{
			ClosePanel();
			ShopMenu.Instance.ShowPopupNeedMoney();
			
			// set up the parameter keys
			string[] parameterKeys = { "PlayerID",
				                        "PlaceableID",
										"PlayerLevel"};
			string[] parameterValues = new string[3];
			
			if (GServeManager.Instance != null)
			{
				parameterValues[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
			}
			else
			{
				parameterValues[0] = "0";
			}
			parameterValues[1] = gameObject.name;
			parameterValues[2] = GameManager.Instance.LocalPlayer.Level.ToString();
			
			// Log it
			GameAnalytics.LogEvent("OUT_OF_MONEY", parameterKeys, parameterValues, 3, false);
		}
	}

	// helper called when the accelerate all button is pressed
	private void AccelerateAll()
	{
		if (IsBannerShowing(_mainBannerPrefab)==false)
		{
			return;	
		}

		// apply the cost of accelerating speed
		if (GameManager.Instance.LocalPlayer.ApplyCost(_simultaneousBehavior.CostToAccelerateAll) == true)
		{
			// accelerate for each filled slot
			for (int i = 0; i < _simultaneousBehavior.NumProductionSlots; ++i)
			{
				if (_simultaneousBehavior.ProductionRecipeSlots[i] == null) continue;
				// accelerate production for this slot
				_simultaneousBehavior.AccelerateProductionForSlot(i);
				
				string[] parameterKeys = { 	"AttractionID",
											"PlayerLevel"};
				string[] parameterValues = new string[2];

				parameterValues[0] = _simultaneousBehavior.ProductionRecipeSlots[i].Name;
				parameterValues[1] = GameManager.Instance.LocalPlayer.Level.ToString();

				// Log it
				GameAnalytics.QueueLogEvent("ACCELERATED_PERFORMANCES", parameterKeys, parameterValues, 2);

			}
		}
		else
		{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
	}

	// helper called when a slot's accelerate speed button is pressed
	private void AccelerateSlotProduction(int slot)
	{
		if (IsBannerShowing(_mainBannerPrefab)==false)
		{
			return;	
		}
		if (_simultaneousBehavior.CurrentProductionState[slot] != SimultaneousHarvestBehavior.ProductionState.Producing)
		{
			return;
		}

		// apply the cost of accelerating speed
		if (GameManager.Instance.LocalPlayer.ApplyCost(_simultaneousBehavior.TotalCostToAccelerateProduction[slot]) == true)
		{
			// accelerate production for this slot
			_simultaneousBehavior.AccelerateProductionForSlot(slot);
			
			string[] parameterKeys = { 	"AttractionID",
										"PlayerLevel"};
			string[] parameterValues = new string[2];
			parameterValues[0] = _simultaneousBehavior.ProductionRecipeSlots[slot].Name;
			parameterValues[1] = GameManager.Instance.LocalPlayer.Level.ToString();
			// Log it
			GameAnalytics.QueueLogEvent("ACCELERATED_PERFORMANCES", parameterKeys, parameterValues, 2);
		}
		else
		{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
		
		// close no matter what
		ClosePanel();
	}
	
	// delegate called when production starts
	private void OnProductionStarted()
	{
		if (IsBannerShowing(_mainBannerPrefab)==false)
		{
			return;	
		}
		
		// update the production state display
		UpdateShow();
	}
	
	// delegate called when a recipe starts producing
	private void OnProductionRecipeStarted()
	{
		// replace the disk on the balloon panel
		if (IsBalloonShowing(_productionBalloonPrefab))
		{
			PerformerBalloonControl balloonControl = CurrentBalloon.GetComponent<PerformerBalloonControl>();	
			balloonControl.SetDiscTexture(_simultaneousBehavior.CurrentRecipe.ThumbImagePrefab);
		}
		
		if (IsBannerShowing(_mainBannerPrefab))
		{
			UpdateShow();
		}
	}
	
	// delegate called when production progress occurs on a slot
	private void OnProductionProgress(int slot)
	{
		// set up notifications during production
		if(_notification == null && GameManager.Instance != null && GameManager.Instance.NotificationsManager != null)
		{
			// skip the notification setup if we're running a tutorial
			if(TutorialManager.Instance == null || TutorialManager.Instance.RunningTutorial != true)
			{
				_notification =	new NotificationsManager.Notification(NotificationsManager.NotificationType.Performance,
					"Your Circus just completed a show! Play now to collect your earnings!",
					System.DateTime.UtcNow + _simultaneousBehavior.SlotRemaining[slot] + new System.TimeSpan(0, 0, 5),
					"Open Circus");
				GameManager.Instance.NotificationsManager.Add(_notification);
			}
		}
		
		// if banner is showing update the time left and progress bar
		if (IsBannerShowing(_mainBannerPrefab))
		{
			// get reference to the banner handler so we can show the attractions panel
			BigTopBannerHandler bannerHandler = CurrentBanner.GetComponent<BigTopBannerHandler>();
			ParticipantSlotHandler participantSlotHandler = bannerHandler.ParticipantSlots[slot].GetComponent<ParticipantSlotHandler>();
			participantSlotHandler.TimeLeftText.Text = Utils.FormattedTimeSpan(_simultaneousBehavior.SlotRemaining[slot]);
			participantSlotHandler.ProgressBar.Value = _simultaneousBehavior.SlotPercentage[slot];
			if ((_simultaneousBehavior.SlotRemaining[slot].TotalSeconds < 0.2f) && (_simultaneousBehavior.AcceleratedProduction[slot] == false))
			{
				participantSlotHandler.ProgressBar.Value = 1f;
			}
			else
			{
				// value needs to be clamped between (1.0f, 0.0f)
				participantSlotHandler.ProgressBar.Value = Mathf.Max(_simultaneousBehavior.SlotPercentage[slot] - 0.01f, 0);
			}
		}
		
		// the UI was disabled
		if (CanShowUI() == false || _productionBalloonPrefab == null)
		{
			return;
		}
		
		// if balloon isn't showing, create it and initialize it
		PerformerBalloonControl performerBalloonControl;
		if (!IsBalloonShowing(_productionBalloonPrefab))
		{
			// acquire the balloon
			CurrentBalloon = AcquireBalloon(_productionBalloonPrefab);
			performerBalloonControl = CurrentBalloon.GetComponent<PerformerBalloonControl>();		
			
			// if a recipe was already selected for this slot, update the green lights and pick the disk texture -
			// some special cases since the _simultaneousBehavior.CurrentRecipe is not reflect the current state of the recipe in the slot

			// get the number of valid slots
			performerBalloonControl.SetNumEnabledSlots(_simultaneousBehavior.ProductionRecipeSlots.Length);
			// update which disk to show
			performerBalloonControl.SetDiscTexture(_simultaneousBehavior.ProductionRecipeSlots[slot].ThumbImagePrefab);			
		}

		// update the slot indicators
		performerBalloonControl = CurrentBalloon.GetComponent<PerformerBalloonControl>();		

		// update progress bar, this need to be dynamically calculated for each frame and update
		// we are going to find the slot with the least amount of time left to update	
		int closestSlot = 0;
		double recipeTimeLeft = 0;
		bool firstRecipeFound = true;
		// loop through how many slots we could possibly have
		for (int i = 0; i < _simultaneousBehavior.ProductionRecipeSlots.Length; ++i)
		{
		
			if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.Producing)
			{ 
				performerBalloonControl.EnableGreenLight(i);
			}	
		
			if (firstRecipeFound == true)
			{
				//make sure we are account for when the recipe is in a WaitingRecipes OR WaitingCollect state
				if (_simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.Producing)
				{		
					closestSlot = i;
					recipeTimeLeft = _simultaneousBehavior.SlotRemaining[i].TotalSeconds;
					firstRecipeFound = false;
				}
			}
			else
			{	
				if (_simultaneousBehavior.SlotRemaining[i].TotalSeconds < recipeTimeLeft && _simultaneousBehavior.CurrentProductionState[i] == SimultaneousHarvestBehavior.ProductionState.Producing)			
				{
					closestSlot = i;
					recipeTimeLeft = _simultaneousBehavior.SlotRemaining[i].TotalSeconds;
				}
			}
		}
		
		performerBalloonControl.SetArrowPosition(closestSlot);
		
		performerBalloonControl.SetDiscTexture(_simultaneousBehavior.ProductionRecipeSlots[closestSlot].ThumbImagePrefab);
		performerBalloonControl.UpdateProgressBar(_simultaneousBehavior.SlotPercentage[closestSlot]);				
	}
	
	// delegate called when production is completed
	private void OnProductionCompleted()
	{
		if (IsBannerShowing(_mainBannerPrefab)==true)
		{
			ClosePanel();
		}
		if (IsBalloonShowing(_productionBalloonPrefab)==true)
		{
			CurrentBalloonPanel.Dismiss();
		}
		
		if (TutorialManager.Instance.RunningTutorial == true)
		{
			TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name, TutorialPlaceableStates.ProducingCompleted);	
		}
		
		SpawnFireworks();
		
		// clear notifications
		if(_notification != null)
		{
			GameManager.Instance.NotificationsManager.Remove(_notification);
			_notification = null;
		}
	}
	
	private void SpawnFireworks()
	{
		if (_fireworksPrefab == null)
		{
			return;	
		}
		
		GameObject fireworks = Instantiate( _fireworksPrefab ) as GameObject;
		
		Vector3 position = fireworks.transform.localPosition;
		fireworks.transform.parent = _balloonAnchor.transform;
		fireworks.transform.localPosition = position;
		Destroy(fireworks, 4.0f);
	}	
	
	// delegate called while waiting for collection
	private void OnCollectWaitProgress()
	{
		// don't do anything if we can't show the UI or there is no prefab for this
		if (CanShowUI()==false || _waitingCollectBalloonPrefab == null)
		{
			return;
		}
		
		// balloon isn't showing, show it
		if (!IsBalloonShowing(_waitingCollectBalloonPrefab))
		{				
			// acquire the balloon
			CurrentBalloon = AcquireBalloon(_waitingCollectBalloonPrefab);
		}
	}
	
	// delegate called when waiting for collection is over
	private void OnCollectWaitCompleted()
	{
		// balloon panel is still showing so dismiss it
		if (IsBalloonShowing(_waitingCollectBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}		
	
	
	private void OnCollectStart()
	{
		string[] parameterKeys = {  "PlaceableID",
										"PlayerLevel"};
		string[] parameterValues = new string[2];
		parameterValues[0] = gameObject.name;
		parameterValues[1] = GameManager.Instance.LocalPlayer.Level.ToString();
		GameAnalytics.QueueLogEvent("COLLECT", parameterKeys, parameterValues, 2);		
	}

	// delegate called when collect progress occurs
	private void OnCollectProgress()
	{
		// the UI was disabled
		if (CanShowUI() == false || _collectingBalloonPrefab == null)
		{
			return;
		}
		
		// if balloon isn't showing, create it and initialize it
		if (!IsBalloonShowing(_collectingBalloonPrefab))
		{
			// acquire the balloon
			CurrentBalloon = AcquireBalloon(_collectingBalloonPrefab);			
		}
		
		ProgressBalloonHandler progressBalloonHandler = CurrentBalloon.GetComponent<ProgressBalloonHandler>();	
		progressBalloonHandler.ProgressBar.Value = _simultaneousBehavior.CurrentPercentage;
	}

	// delegate called when collecting is completed
	private void OnCollectCompleted()
	{
		// balloon panel is still showing so dismiss it
		if (IsBalloonShowing(_collectingBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
		
		if (TutorialManager.Instance.RunningTutorial == true)
		{
			TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name, TutorialPlaceableStates.CollectingCompleted);
		}	
	}	
	
	private void GoToUpgrades()
	{
		ClosePanel();
		ShopMenu.Instance.GoToUpgrades();
	}
	
	protected override void GoToTicketOffice()
	{
		ClosePanel();
		base.GoToTicketOffice();
	}
	
	SimultaneousHarvestBehavior _simultaneousBehavior;
	
	// which slot is selected
	int _selectedSlot;

	int _numSlotsDisabled;	
};
