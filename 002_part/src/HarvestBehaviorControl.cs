/*
 * Presents the UI for a placeable driven by a sibling HarvestBehavior. A tap is routed by the
 * current production state to the recipe list, the production banner, collection or cleanup.
 * Handlers named for each stage's progress and completion show, update or dismiss the matching
 * balloon or banner. Balloons and banners use the base control's CurrentBalloon and CurrentBanner,
 * and each completion handler dismisses only when its own prefab is the one showing. Recipe
 * selection and acceleration charge the local player's cost and log analytics events. Production
 * keeps one local notification in _notification until completion removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Harvest behavior control.
/// </summary>
[RequireComponent(typeof(HarvestBehavior))]

[AddComponentMenu("Game/Harvest Behavior Control")]
public class HarvestBehaviorControl : BehaviorBaseControl
{
	// Balloons
	public GameObject _waitingRecipeBalloonPrefab;
	
	// Banners
	public GameObject _recipesBannerPrefab;
	/// <summary>
	/// Pooled once per recipe to build one row of the recipe scroll list; each row needs a
	/// RecipesListItemHandler and a UIListItemContainer.
	/// </summary>
	public GameObject _recipeButtonPrefab;
	/// <summary>
	/// Needs a ProgressBannerHandler plus "Body/icon_left" and "Body/icon_right" children, which
	/// ShowProductionBanner fills.
	/// </summary>
	public GameObject _productionBannerPrefab;

	// Balloons
	public GameObject _productionAnimPrefab;
	/// <summary>
	/// The collecting and cleaning balloons below need a ProgressBalloonHandler, since their
	/// progress handlers write CurrentPercentage into it.
	/// </summary>
	public GameObject _waitingCollectBalloonPrefab;
	public GameObject _collectingBalloonPrefab;
	public GameObject _waitingCleanupBalloonPrefab;
	public GameObject _cleaningBallonPrefab;
	
	/// <summary>
	/// State queries and actions go through this sibling, so it must be set in Awake before any
	/// handler runs.
	/// </summary>
	protected HarvestBehavior _harvestBehavior;

	protected override void Awake()
	{
		base.Awake();
		
		// Get the harvest behavior
		_harvestBehavior = GetComponent<HarvestBehavior>();
		
		if (_harvestBehavior == null)
		{
			// The context argument lets the console select this object.
			Debug.LogError("Missing Behavior", this);
		}
	}
	
	// default tap behavior
	protected override bool OnInteract()
	{
		// False tells the caller the tap was not fully handled; only the recipe banner path and
		// unknown states leave it false.
		bool bHandled = false;
		// If the base control already consumed the tap, report not handled and skip the state
		// dispatch.
		if (base.OnInteract() == true)
		{
			return false;
		}
        
        // Reaches components on this object and its children; with DontRequireReceiver, nobody has
        // to listen.
        BroadcastMessage("OnTapHarvest", SendMessageOptions.DontRequireReceiver);
        
		// call the correct dialog
		switch (_harvestBehavior.CurrentProductionState)
		{
		case HarvestBehavior.ProductionState.WaitingRecipe:
			ShowRecipesBanner();
			break;
		case HarvestBehavior.ProductionState.Producing:
			ShowProductionBanner();
			bHandled = true; // prod banner has no timeout
			break;
		case HarvestBehavior.ProductionState.WaitingCollect:
			_harvestBehavior.Collect(); // this will call collect start and collect complete
			bHandled = true; // no timeout
			break;
		case HarvestBehavior.ProductionState.WaitingCleanup:
			_harvestBehavior.Cleanup();
			bHandled = true; // no timeout
			break;
		// Any other state does nothing and returns false.
		default:
			break;
		}
		
		return bHandled;
	}
	
	/// <summary>
	/// Acquires the waiting-recipe balloon only once; later progress calls see it already showing
	/// and do nothing.
	/// </summary>
	void OnWaitRecipeProgress()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		// Show the waiting for recipe balloon
		if (_waitingRecipeBalloonPrefab != null)
		{
			if (!IsBalloonShowing(_waitingRecipeBalloonPrefab))
			{
				CurrentBalloon = AcquireBalloon(_waitingRecipeBalloonPrefab);
			}
		}
	}
	
	/// <summary>
	/// Dismisses only if the waiting-recipe balloon is current, so another stage's balloon is left
	/// alone.
	/// </summary>
	void OnWaitRecipeCompleted()
	{
		// Hide the waiting for recipe balloon
		if (IsBalloonShowing(_waitingRecipeBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
		
		if(TutorialManager.Instance.RunningTutorial)
			TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name,TutorialPlaceableStates.RecipeSelectionCompleted);
	}
	
	/// <summary>
	/// Fills the recipe banner with one pooled button per recipe; each button's lock, enabled state
	/// and tutorial arrow depend on requirements and the running tutorial.
	/// </summary>
	void ShowRecipesBanner()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_recipesBannerPrefab != null)
		{
			CurrentBanner = AcquireBanner(_recipesBannerPrefab);
		
			// Notify the GUI 
			RecipesBannerHandler recipesMenu = CurrentBanner.GetComponent<RecipesBannerHandler>();
			// Registered so the rows' input delegates are unhooked when the banner closes.
			CurrentBannerPanel.AddDismissDelegate(RecipesBannerDismissDelegate);

			// orderby is a stable ascending sort, so times 60, 30, 30 list as the two 30s in their
			// Recipes order, then 60.
			var sortedRecipes = from recipe in _harvestBehavior.Recipes
				orderby recipe.TimeToProduce
				select recipe;
			
			// Add the recipes to the scroll list
			recipesMenu.ScrollList.ClearList(false);

			foreach (var recipe in sortedRecipes)
			{
				// Acquire the button
				GameObject button = GameObjectPool.Instance.Acquire(_recipeButtonPrefab);
				
				// Setup it's ui (pass recipe to button)
				RecipesListItemHandler buttonHandler = button.GetComponent<RecipesListItemHandler>();
				buttonHandler.NameText.Text = recipe.Text;
				buttonHandler.CostText.Text = recipe.Cost.SoftCurrency.ToString();
				// For example, a reward of 50 soft currency and 10 xp reads "50c, 10xp".
				buttonHandler.RewardText.Text = string.Format("{0}c, {1}xp", recipe.Reward.SoftCurrency, recipe.Reward.Xp);
				buttonHandler.DurationText.Text = Utils.FormattedTimeSpan(recipe.TimeToProduce);
				
				// Acquire the recipe's ui 
				GameObject uiPrefab = GameObjectPool.Instance.Acquire(recipe.ThumbImagePrefab);
				uiPrefab.transform.localPosition = Vector3.zero;
				Utils.SetParent(uiPrefab.transform, buttonHandler.ImageSpritePos.transform);
				
				// Requirements met outside a tutorial unlock the row. During a tutorial only the
				// recipe named CurrentRecipe unlocks and gets an arrow. Everything else, including
				// met recipes that are not the tutorial's, stays locked.
				if(GameManager.Instance.LocalPlayer.CheckRequirements(recipe.Requirements) ==Requirements.CheckResult.Success &&
					TutorialManager.Instance.RunningTutorial == false)
				{
					// Alpha 0 hides the lock overlay's sprites and texts without deactivating
					// them.
					Utils.RecurseComponents<SpriteRoot>(buttonHandler.InfoLocked.gameObject, (sprite) =>
					{					
						sprite.SetColor(new Color(1f,1f,1f,0f));
					});
					Utils.RecurseComponents<SpriteText>(buttonHandler.InfoLocked.gameObject, (text) =>
					{					
						text.SetColor(new Color(1f,1f,1f,0f));
					});
					buttonHandler.Button.controlIsEnabled = true;
				
					// A pooled button may still carry an arrow added on an earlier fill, so it is
					// removed here.
					if(button.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null)
					{
						Transform arrow = button.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
						// Destroy only takes effect at the end of the frame; detaching removes the
						// arrow from the button at once.
						arrow.parent = null;
						Destroy(arrow.gameObject);
					}
				}
				else if(TutorialManager.Instance.RunningTutorial && recipe.Name == TutorialManager.Instance.CurrentRecipe)
				{
					Utils.RecurseComponents<SpriteRoot>(buttonHandler.InfoLocked.gameObject, (sprite) =>
					{					
						sprite.SetColor(new Color(1f,1f,1f,0f));
					});
					Utils.RecurseComponents<SpriteText>(buttonHandler.InfoLocked.gameObject, (text) =>
					{					
						text.SetColor(new Color(1f,1f,1f,0f));
					});
					buttonHandler.Button.controlIsEnabled = true;
					
					// The arrow is found by the prefab's name, so it is renamed after Instantiate
					// appends "(Clone)".
					if(button.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) == null){
						GameObject curArrow = Instantiate(TutorialManager.Instance._arrowPrefab) as GameObject;
						curArrow.name = TutorialManager.Instance._arrowPrefab.name;
						curArrow.transform.parent = button.transform;
						curArrow.transform.localPosition = new Vector3(-66f,0f,-15f);
						curArrow.transform.localRotation = Quaternion.Euler(0f,0f,90f);
					}
					
				}
				else
				{
					// An opaque lock overlay and a disabled button mark a recipe the player cannot
					// pick now.
					Utils.RecurseComponents<SpriteRoot>(buttonHandler.InfoLocked.gameObject, (sprite) =>
					{					
						sprite.SetColor(new Color(1f,1f,1f,1f));
					});
					buttonHandler.Button.controlIsEnabled = false;
				
					if(button.transform.FindChild(TutorialManager.Instance._arrowPrefab.name) != null)
					{
						Transform arrow = button.transform.FindChild(TutorialManager.Instance._arrowPrefab.name);
						arrow.parent = null;
						Destroy(arrow.gameObject);
					}
				}
				
				// Setup button event
				buttonHandler.Button.data = recipe;
				// Removed again in RecipesBannerDismissDelegate when the banner closes.
				buttonHandler.Button.AddInputDelegate(OnSelectRecipe);
				
				UIListItemContainer container = button.GetComponent<UIListItemContainer>();
				// Rescans after the thumbnail and arrow changes so the container knows its current
				// children.
				container.ScanChildren(); 
				
				recipesMenu.ScrollList.AddItem(button);
			}
			// Laid out once, after all rows are added.
			recipesMenu.ScrollList.RepositionItems();
		}
	}
	
	/// <summary>
	/// Runs when the recipe banner is dismissed. It unhooks OnSelectRecipe from every row,
	/// detargets the list, then removes itself so the next ShowRecipesBanner can register it again.
	/// </summary>
	void RecipesBannerDismissDelegate(UIPanelBase panel)
	{
		RecipesBannerHandler recipesMenu = panel.gameObject.GetComponent<RecipesBannerHandler>();

		for (int ndx=0; ndx < recipesMenu.ScrollList.Count; ++ndx)
		{
			GameObject listItem = recipesMenu.ScrollList.GetItem(ndx).gameObject;
			RecipesListItemHandler recipeListItem = listItem.GetComponent<RecipesListItemHandler>();
			recipeListItem.Button.RemoveInputDelegate(OnSelectRecipe);
		}
		
		recipesMenu.ScrollList.DetargetList();
		panel.RemoveDismissDelegate(RecipesBannerDismissDelegate);
	}
	
	/// <summary>
	/// Unmet requirements show the level popup. Otherwise ApplyCost either charges and starts the
	/// recipe, or returns false and the money popup is shown. Both paths log analytics with player
	/// ID "0" when no server manager instance exists.
	/// </summary>
	protected void OnSelectRecipe (ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}
		
		// Only taps count; other pointer events on the row are ignored.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Get the button and data (ptr.targetObj has the wrong button most of the time!)
			UIButton btn = ptr.targetObj.transform.gameObject.GetComponent<UIButton>();
			if (btn != null)
			{
				HarvestRecipe recipe = btn.data as HarvestRecipe;
				
				if (recipe == null)
				{
					return;
				}
				
				if (GameManager.Instance.LocalPlayer.CheckRequirements(recipe.Requirements) != Requirements.CheckResult.Success)
				{
					ShopMenu.Instance.ShowPopupNeedLevel();
				}
				else if (GameManager.Instance.LocalPlayer.ApplyCost(recipe.Cost))
				{    
                    // The recipe starts only after its cost was taken.
                    _harvestBehavior.SelectRecipe(recipe);
                    
                    // Closes the list only if it is still the current banner.
                    if (IsBannerShowing(_recipesBannerPrefab))
					{
						CurrentBannerPanel.Dismiss();
					}
                    // Analytics
                    string[] keys = { 
                           "PlayerID", 
                           "PlayerLevel",
                           "RecipeID"
                    };
                    
                    string[] values = { 
                           ((GServeManager.Instance != null) ? GServeManager.Instance.LocalUser.GetClientID().ToString() : "0"),
                           GameManager.Instance.LocalPlayer.Level.ToString(),
                           recipe.Name
                    };
                    
                    GameAnalytics.LogEvent("VENDING_STAND_SELLING", keys, values, 3, false);
				}
				else
				{
					ShopMenu.Instance.ShowPopupNeedMoney();
                    
                    // Analytics
                    string[] keys = { 
                           "PlayerID",                          
                           "PlaceableID",
                           "PlayerLevel"
                    };

                    string[] values = { 
                           ((GServeManager.Instance != null) ? GServeManager.Instance.LocalUser.GetClientID().ToString() : "0"),
                           gameObject.name,
                           GameManager.Instance.LocalPlayer.Level.ToString()
                    };

    
                    GameAnalytics.LogEvent("OUT_OF_MONEY", keys, values, 3, false);
                }
			}
		}
	}
	
	/// <summary>
	/// Invoked by name from the banner's accelerate button and acts only while the production
	/// banner shows. A failed charge shows the tickets popup instead.
	/// </summary>
	void AccelerateProduction()
	{
		if (!IsBannerShowing(_productionBannerPrefab))
		{
			return;
		}
		
		if (GameManager.Instance.LocalPlayer.ApplyCost(_harvestBehavior.CostToAccelerateProduction))
		{
			_harvestBehavior.AccelerateProduction();

			ProgressBannerHandler banner = CurrentBanner.GetComponent<ProgressBannerHandler>();
			// Matches the rule in ShowProductionBanner that accelerated production leaves the
			// button disabled.
			banner.AccelerateButton.controlIsEnabled = false;
            
            // Analytics
            string[] keys = { 
                   "PlayerID",
                   "PlaceableID",
                   "RecipeID",
                   "PlayerLevel"
            };
            string[] values = { 
                   ((GServeManager.Instance != null) ? GServeManager.Instance.LocalUser.GetClientID().ToString() : "0"),
                   gameObject.name,
                   _harvestBehavior.CurrentRecipe().Name,
                   GameManager.Instance.LocalPlayer.Level.ToString()
            };
            
            GameAnalytics.LogEvent("ACCELERATED_RECIPE", keys, values, 4, false);
		}
		else
		{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
	}

	/// <summary>
	/// On each production update, schedules a completion notification once. It then refreshes the
	/// banner or, with no banner showing, makes sure the production animation balloon is up.
	/// </summary>
	void OnProductionProgress()
	{
		// local notifications
		if (_notification == null)
		{
			if (GameManager.Instance != null && GameManager.Instance.NotificationsManager != null)
			{
                // No notification is scheduled during a tutorial, so this check repeats on every
                // progress call while one runs.
                if(TutorialManager.Instance == null || TutorialManager.Instance.RunningTutorial == false)
                {
    				_notification = new NotificationsManager.Notification(
    					NotificationsManager.NotificationType.Harvest, 
    					LocaleManager.Instance.GetString(_harvestBehavior.CurrentRecipe().LocalNotificationCompletionText), 
    					System.DateTime.UtcNow + _harvestBehavior.CurrentRemaining, "Open Circus");	
    				
    				GameManager.Instance.NotificationsManager.Add(_notification);
                }
			}
		}
		
		// banner
		if (IsBannerShowing(_productionBannerPrefab))
		{
			ProgressBannerHandler banner = CurrentBanner.GetComponent<ProgressBannerHandler>();
			// With under 0.2 s left the banner snaps to full, unless production was accelerated.
			if(_harvestBehavior.CurrentRemaining.TotalSeconds < .2 && ! _harvestBehavior.AcceleratedProduction)
			{
				banner.PercentText.Text = "100%";
				banner.ProgressBar.Value = 1f;
			}
			else
			{
				// Otherwise shows one point under the real fraction, floored at 0. For example,
				// 0.75 shows "74%" and 0.05 shows "04%" under the two-digit "00%" format, and the
				// bar takes the same value.
				banner.PercentText.Text = Mathf.Max(_harvestBehavior.CurrentPercentage - .01f,0).ToString("00%");
				banner.ProgressBar.Value = Mathf.Max(_harvestBehavior.CurrentPercentage - .01f,0);
			}
			banner.TimeRemainingText.Text = Utils.FormattedTimeSpan(_harvestBehavior.CurrentRemaining);
		}
		else if (!IsBalloonShowing(_productionAnimPrefab))
		{
			// ShowProductionAnimBalloon itself returns when UI can't be shown.
			ShowProductionAnimBalloon();
		}
	}
	
	/// <summary>
	/// Dismisses the production banner and balloon only if each is current, then removes the
	/// scheduled notification.
	/// </summary>
	void OnProductionCompleted()
	{
		// banner 
		if (IsBannerShowing(_productionBannerPrefab))
		{
			CurrentBannerPanel.Dismiss();
		}
		
		// production balloon
		if (IsBalloonShowing(_productionAnimPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
		
		if(TutorialManager.Instance.RunningTutorial)
			TutorialManager.Instance.NotifyPlaceableEvent(gameObject.name,TutorialPlaceableStates.ProducingCompleted);
		
		// local notifications
		if (_notification != null)
		{
			GameManager.Instance.NotificationsManager.Remove(_notification);
			// Cleared so the next production schedules a fresh notification.
			_notification = null;
		}
	}

	/// <summary>
	/// CurrentBanner is set before OnProductionProgress so its IsBannerShowing check matches and
	/// fills progress at once.
	/// </summary>
	void ShowProductionBanner()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_productionBannerPrefab != null)
		{
			CurrentBanner = AcquireBanner(_productionBannerPrefab);

			OnProductionProgress();
			ProgressBannerHandler banner = CurrentBanner.GetComponent<ProgressBannerHandler>();
			if (banner == null)
			{
				Debug.LogError("Missing UI handler on object", CurrentBanner);
			}
			
			// The button calls AccelerateProduction by name on this script, so renaming that
			// method breaks the button silently.
			banner.AccelerateButton.methodToInvoke = "AccelerateProduction";
			banner.AccelerateButton.scriptWithMethodToInvoke = this;

			// Shows the hard-currency price, e.g. "x5" for a cost of 5.
			banner.AccelerateCostText.Text = "x" + _harvestBehavior.CostToAccelerateProduction.HardCurrency.ToString();

			banner.AccelerateButton.controlIsEnabled = !_harvestBehavior.AcceleratedProduction;
			
			// Two pooled thumbnails of the producing recipe go under the left and right icon
			// slots; only the right one is flipped.
			GameObject ui1 = GameObjectPool.Instance.Acquire(_harvestBehavior.ProductionRecipe.ThumbImagePrefab);
			GameObject ui2 = GameObjectPool.Instance.Acquire(_harvestBehavior.ProductionRecipe.ThumbImagePrefab);
			Transform icon1 = CurrentBanner.transform.Find("Body/icon_left");
			Transform icon2 = CurrentBanner.transform.Find("Body/icon_right");
			
			Utils.SetParent(ui1.transform, icon1);
			Utils.SetParent(ui2.transform, icon2);
			
			ui1.transform.localPosition = new Vector3(0f, 0f, 0f);
			ui2.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			Utils.SetFlip(ui1.GetComponent<PackedUISprite>(), false);
			Utils.SetFlip(ui2.GetComponent<PackedUISprite>(), true);
		}

	}
	
	void ShowProductionAnimBalloon()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		// Show the production anim balloon
		if (_productionAnimPrefab != null)
		{
			CurrentBalloon = AcquireBalloon(_productionAnimPrefab);
		}
		
	}
	
	/// <summary>
	/// The collect and cleanup handlers follow the same pattern: a progress handler acquires its
	/// balloon once, and a completion handler dismisses only its own balloon.
	/// </summary>
	void OnCollectWaitProgress()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_waitingCollectBalloonPrefab != null)
		{
			if (!IsBalloonShowing(_waitingCollectBalloonPrefab))
			{
				CurrentBalloon = AcquireBalloon(_waitingCollectBalloonPrefab);
			}
		}
	}
	
	void OnCollectWaitCompleted()
	{
		// Hide the waiting for collect balloon
		if (IsBalloonShowing(_waitingCollectBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	void OnCollectStart()
	{
		// Analytics
		string[] keys = { 
               "PlaceableID",
               "PlayerLevel"
		};
		string[] values = { 
               gameObject.name,
               GameManager.Instance.LocalPlayer.Level.ToString()
		};
        
		// Queued instead of logged at once, unlike the other events in this class.
		GameAnalytics.QueueLogEvent("COLLECT", keys, values, 2);
	}
	
	void OnCollectProgress()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_collectingBalloonPrefab != null)
		{
			if (!IsBalloonShowing(_collectingBalloonPrefab))
			{
				CurrentBalloon = AcquireBalloon(_collectingBalloonPrefab);
			}
			
			// The bar is refreshed from CurrentPercentage on every call, not just when the balloon
			// is first shown.
			ProgressBalloonHandler balloon = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
			balloon.ProgressBar.Value = _harvestBehavior.CurrentPercentage;
		}
	}
	
	void OnCollectCompleted()
	{
		if (IsBalloonShowing(_collectingBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}
	
	void OnCleanupWaitProgress()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_waitingCleanupBalloonPrefab != null)
		{
			if (!IsBalloonShowing(_waitingCleanupBalloonPrefab))
			{
				CurrentBalloon = AcquireBalloon(_waitingCleanupBalloonPrefab);
			}
		}
	}
	
	void OnCleanupWaitCompleted()
	{
		if (IsBalloonShowing(_waitingCleanupBalloonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}

	void OnCleaningProgress()
	{
		if (CanShowUI() == false)
		{
			return;
		}
		
		if (_cleaningBallonPrefab != null)
		{
			if (!IsBalloonShowing(_cleaningBallonPrefab))
			{
				CurrentBalloon = AcquireBalloon(_cleaningBallonPrefab);
			}
			
			// Same refresh as collecting: the bar tracks CurrentPercentage on each progress call.
			ProgressBalloonHandler balloon = CurrentBalloon.GetComponent<ProgressBalloonHandler>();
			balloon.ProgressBar.Value = _harvestBehavior.CurrentPercentage;
		}
	}
	
	void OnCleaningCompleted()
	{
		if (IsBalloonShowing(_cleaningBallonPrefab))
		{
			CurrentBalloonPanel.Dismiss();
		}
	}
}
