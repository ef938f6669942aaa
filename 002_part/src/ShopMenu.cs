/*
 * Keeps a current tab and whether the panel is shown, and rebuilds the scroll list from scratch
 * through PopulateTab whenever either changes, the store reports products, or the tutorial moves
 * on. Each list button carries its ItemData or IAPInfo in its data. One tap handler uses that data
 * either to run the requirement and cost checks and the type-specific purchase, or to hand the
 * product to the store. Store callbacks refresh the list, and a bought pack credits its tickets
 * and then saves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop: its tabs list the items of the item database, and the ticket office also lists the
/// store's ticket packs. Tapping an item buys it the way its item type is bought; tapping a ticket
/// pack asks the store. While the tutorial runs, the shop lists only the tutorial's items and
/// enables only the one the tutorial has enabled.
/// </summary>
[AddComponentMenu("UIHandlers/Shop Menu")]
public class ShopMenu : MonoBehaviour
{
	private static ShopMenu _instance;

	public static ShopMenu Instance
	{
		get
		{
			if (_instance == null)
			{
				// Found by scene search on first use and cached; OnDestroy clears it so a later
				// scene's shop is found again.
				_instance = FindObjectOfType(typeof(ShopMenu)) as ShopMenu;
			}

			return _instance;
		}
	}

	[System.Serializable]
	public class ShopTab
	{
		/// <summary>
		/// Matched by GoToTab and shown as the tab title; GoToTicketOffice and GoToUpgrades expect
		/// tabs named TicketOffice and Tents.
		/// </summary>
		public string _name;
		public UIButton _button;
		/// <summary>
		/// An item belongs to the tab when its category is listed here or its type is in
		/// _itemTypes.
		/// </summary>
		public string[] _categories;
		public ItemType[] _itemTypes;
		/// <summary>
		/// When set, the store's ticket packs follow the items in this tab's list.
		/// </summary>
		public bool _ticketPacks;
	}

	[System.Serializable]
	public class TicketPack
	{
		public string _iapId;
		/// <summary>
		/// Tickets credited for a purchase of _iapId; TicketsOf reads it for both the label and the
		/// reward.
		/// </summary>
		public int _hardCurrency;
	}

	public UIPanelBase _shopPanel;
	public UIScrollList _scrollList;
	public SpriteText _tabTitle;
	public UIPanelBase _freeTicketsPanel;

	// An ItemButton with the SpriteText children "Name" and "Cost".
	public GameObject _itemButtonPrefab;

	// An ItemButton with a ButtonIapHandler.
	public GameObject _ticketPackButtonPrefab;

	public ShopTab[] _tabs;
	public TicketPack[] _ticketPacks;

	/// <summary>
	/// Products the store confirmed; cleared before each request in Start, and PopulateTab builds
	/// one pack button per entry.
	/// </summary>
	public List<IAPInfo> _validIAPIDs = new List<IAPInfo>();

	private bool _showingShop;
	private ShopTab _currentTab;
	/// <summary>
	/// The tutorial's enabled item when the list was last built, or null outside the tutorial;
	/// Update compares against it.
	/// </summary>
	private string _shownShopItemEnabled;

	public bool ShowingShop
	{
		get { return _showingShop; }
	}

	private void Awake()
	{
		foreach (ShopTab tab in _tabs)
		{
			// Every tab button shares OnSelectTab, which finds its tab by comparing the tapped
			// object.
			tab._button.AddInputDelegate(OnSelectTab);
		}
		// At least one tab must be configured; the first is shown until another is chosen.
		_currentTab = _tabs[0];
	}

	private void Start()
	{
		CInAppPurchase.Init(new CMyInAppPurchaseDelegate(), "YOUR_STORE_PUBLIC_KEY", gameObject.name);

		if (CInAppPurchase.IsAvailable())
		{
			string[] productIdentifiers = new string[_ticketPacks.Length];
			for (int i = 0; i < _ticketPacks.Length; i++)
			{
				productIdentifiers[i] = _ticketPacks[i]._iapId;
			}

			_validIAPIDs.Clear();
			CInAppPurchase.RequestProductData(productIdentifiers, 30000);
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Update()
	{
		// The tutorial may enable another item while the shop is open.
		if (_showingShop && TutorialManager.Instance != null && TutorialManager.Instance.RunningTutorial &&
		    TutorialManager.Instance.CurrentShopItemEnabled != _shownShopItemEnabled)
		{
			// PopulateTab stores the new value, so the list is rebuilt once per change, not every
			// frame.
			PopulateTab();
		}
	}

	public void OpenShop()
	{
		_shopPanel.BringIn();
		_showingShop = true;
		PopulateTab();
	}

	public void CloseShop()
	{
		_scrollList.ClearList(true);
		_shopPanel.Dismiss();
		_showingShop = false;
	}

	public void GoToTab(string tabName)
	{
		foreach (ShopTab tab in _tabs)
		{
			if (tab._name == tabName)
			{
				_currentTab = tab;
				// A hidden shop only remembers the tab, and OpenShop builds it later. An unknown
				// name falls through to the warning and keeps the current tab.
				if (_showingShop)
				{
					PopulateTab();
				}
				return;
			}
		}

		Debug.LogWarning("ShopMenu::GoToTab - no tab " + tabName);
	}

	public void GoToTicketOffice()
	{
		GoToTab("TicketOffice");
		// The tab is switched first, so OpenShop builds the ticket office directly; when the shop
		// is already shown, GoToTab has rebuilt it and no second build happens.
		if (!_showingShop)
		{
			OpenShop();
		}
	}

	public void GoToUpgrades()
	{
		GoToTab("Tents");
		if (!_showingShop)
		{
			OpenShop();
		}
	}

	private void OnSelectTab(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			foreach (ShopTab tab in _tabs)
			{
				if (tab._button.gameObject == ptr.targetObj.transform.gameObject)
				{
					GoToTab(tab._name);
				}
			}
		}
	}

	private bool InTab(ItemData item, ShopTab tab)
	{
		foreach (string category in tab._categories)
		{
			// An item matching both a category and a type is listed once, since the first match
			// returns.
			if (item.Category == category)
			{
				return true;
			}
		}

		foreach (ItemType itemType in tab._itemTypes)
		{
			if (item.ItemType == itemType)
			{
				return true;
			}
		}

		return false;
	}

	private void PopulateTab()
	{
		_scrollList.ClearList(true);

		if (_tabTitle != null)
		{
			_tabTitle.Text = _currentTab._name;
		}

		TutorialManager tutorial = TutorialManager.Instance;
		bool runningTutorial = tutorial != null && tutorial.RunningTutorial;
		// Recorded before building so Update can tell when the tutorial enables another item.
		_shownShopItemEnabled = runningTutorial ? tutorial.CurrentShopItemEnabled : null;

		LocalPlayer player = GameManager.Instance.LocalPlayer;

		foreach (ItemData item in GameManager.Instance.ItemDatabase)
		{
			if (!InTab(item, _currentTab))
			{
				continue;
			}

			if (runningTutorial && !tutorial.ShopItemData.Contains(item.Name))
			{
				continue;
			}

			GameObject go = Instantiate(_itemButtonPrefab) as GameObject;
			go.name = item.Name;
			go.transform.FindChild("Name").GetComponent<SpriteText>().Text = item.Text;

			string costText;
			// The first case that applies sets the label. A failed requirement shows the minimum
			// level, and a hard-currency cost shows tickets even if coins are also due. Otherwise
			// coins are shown, so a cost of 0 tickets and 500 coins reads 500 coins.
			if (player.CheckRequirements(item.Requirements) != Requirements.CheckResult.Success)
			{
				costText = "Level " + item.Requirements.MinimumLevel;
			}
			else if (item.Cost.HardCurrency > 0)
			{
				costText = item.Cost.HardCurrency + " tickets";
			}
			else
			{
				costText = item.Cost.SoftCurrency + " coins";
			}
			go.transform.FindChild("Cost").GetComponent<SpriteText>().Text = costText;

			ItemButton button = go.GetComponent<ItemButton>();
			// The button carries the ItemData itself, which OnSelectItem reads back to buy it.
			button.data = item;
			button.AddInputDelegate(OnSelectItem);

			if (runningTutorial)
			{
				button.controlIsEnabled = item.Name == tutorial.CurrentShopItemEnabled;

				// Only the enabled button gets the tutorial arrow, which is parented to it so it
				// moves with the list entry and is handed to the tutorial manager.
				if (button.controlIsEnabled && tutorial._arrowPrefab != null)
				{
					GameObject arrow = Instantiate(tutorial._arrowPrefab) as GameObject;
					arrow.name = tutorial._arrowPrefab.name;
					arrow.transform.parent = go.transform;
					arrow.transform.localPosition = new Vector3(-66f, 0f, -15f);
					tutorial.ArrowToDestroy = arrow;
				}
			}

			_scrollList.AddItem(go);
		}

		// Ticket packs are left out during the tutorial, and only products the store confirmed are
		// listed.
		if (_currentTab._ticketPacks && !runningTutorial)
		{
			foreach (IAPInfo iapInfo in _validIAPIDs)
			{
				GameObject go = Instantiate(_ticketPackButtonPrefab) as GameObject;
				go.name = iapInfo.IapId;

				ButtonIapHandler handler = go.GetComponent<ButtonIapHandler>();
				handler.NameText.Text = iapInfo.Description;
				// The ticket count comes from _ticketPacks by product id; an id missing there
				// shows 0 tickets.
				handler.DescriptionText.Text = TicketsOf(iapInfo.IapId) + " tickets";
				// A negative cost leaves the price blank; a cost of 1.5 with symbol $ reads $1.50.
				handler.CurrencyText.Text = iapInfo.Cost >= 0 ? iapInfo.CurrencySymbol + iapInfo.Cost.ToString("0.00") : string.Empty;

				ItemButton button = go.GetComponent<ItemButton>();
				button.data = iapInfo;
				button.AddInputDelegate(OnSelectItem);

				_scrollList.AddItem(go);
			}
		}

		_scrollList.RepositionItems();
	}

	private void OnSelectItem(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
		{
			return;
		}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ItemButton button = ptr.targetObj.transform.gameObject.GetComponent<ItemButton>();
			if (button == null)
			{
				return;
			}

			// data holds either an ItemData or an IAPInfo, so at most one of the two branches
			// runs.
			ItemData item = button.data as ItemData;
			if (item != null)
			{
				BuyItem(item);
			}

			IAPInfo iapInfo = button.data as IAPInfo;
			if (iapInfo != null)
			{
				CInAppPurchase.BuyProduct(iapInfo.IapId);
			}
		}
	}

	private void BuyItem(ItemData item)
	{
		LocalPlayer player = GameManager.Instance.LocalPlayer;

		// Requirements are checked before cost, so a locked item shows the level popup even when
		// it is also unaffordable.
		if (player.CheckRequirements(item.Requirements) != Requirements.CheckResult.Success)
		{
			ShowPopupNeedLevel();
			return;
		}

		Cost.CheckResult costResult = player.CheckCost(item.Cost);
		// CheckResult is tested as flags: a missing hard currency wins over a missing soft
		// currency, so lacking both shows the tickets popup.
		if ((costResult & Cost.CheckResult.FailedHardCurrency) != 0)
		{
			ShowPopupNeedTickets();
			return;
		}
		if (costResult != Cost.CheckResult.Success)
		{
			ShowPopupNeedMoney();
			return;
		}

		// The shop closes for purchases handed to SceneManager; a currency exchange keeps it open.
		switch (item.ItemType)
		{
		case ItemType.Placeable:
			CloseShop();
			SceneManager.Instance.BuyPlaceable(item);
			break;
		case ItemType.TerrainExpansion:
			CloseShop();
			SceneManager.Instance.BuyTerrainExpansion(item);
			break;
		case ItemType.PlaceableUpgrade:
			CloseShop();
			SceneManager.Instance.BuyPlaceableUpgrade(item);
			break;
		case ItemType.CurrencyExchange:
			GameManager.Instance.ExchangeCurrency(item);
			break;
		}
	}

	private void ShowFreeTickets()
	{
		_freeTicketsPanel.BringIn();
	}

	#region In-app purchase

	private int TicketsOf(string iapId)
	{
		foreach (TicketPack pack in _ticketPacks)
		{
			if (pack._iapId == iapId)
			{
				return pack._hardCurrency;
			}
		}

		// An id not in _ticketPacks counts as 0 tickets; if an id is repeated, the first pack
		// wins.
		return 0;
	}

	/// <summary>
	/// The store answered with its products (in _validIAPIDs).
	/// </summary>
	public void PopulateProducts()
	{
		// A hidden shop is not rebuilt; OpenShop lists the products when it next opens.
		if (_showingShop)
		{
			PopulateTab();
		}
	}

	/// <summary>
	/// The store did not answer; the ticket office lists the products known so far.
	/// </summary>
	public void CheckProductsInIAP()
	{
		Debug.Log("ShopMenu::CheckProductsInIAP - " + _validIAPIDs.Count + " products");
		PopulateProducts();
	}

	public void OnIAPPurchaseSucceeded(string productIdentifier)
	{
		int tickets = TicketsOf(productIdentifier);
		// An unknown product grants nothing and skips the save; otherwise the tickets are credited
		// and the game is saved at once.
		if (tickets > 0)
		{
			Reward reward = new Reward(false);
			reward.HardCurrency = tickets;
			GameManager.Instance.LocalPlayer.ApplyReward(reward);
			GameManager.Instance.Save();
		}
	}

	#endregion

	#region Popups

	private void ShowPopup(string title, string message)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = PopupManager.Instance;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.ButtonCancelScriptToInvoke = PopupManager.Instance;
		popup.ButtonCancelMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
	}

	private void ShowPopupGoToTicketOffice(string title, string message)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = "Ticket Office";
		// The button calls GoToTicketOffice on SceneManager by method name, so a method with that
		// name must exist there.
		popup.ButtonOneScriptToInvoke = SceneManager.Instance;
		popup.ButtonOneMethodToInvoke = "GoToTicketOffice";
		popup.ButtonTwoLabel = "Cancel";
		popup.ButtonTwoScriptToInvoke = PopupManager.Instance;
		popup.ButtonTwoMethodToInvoke = "ClosePopup";
		popup.ButtonCancelScriptToInvoke = PopupManager.Instance;
		popup.ButtonCancelMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
	}

	public void ShowPopupNeedTickets()
	{
		ShowPopupGoToTicketOffice("Not enough tickets", "You need more tickets. Get some at the Ticket Office!");
	}

	public void ShowPopupNeedMoney()
	{
		ShowPopupGoToTicketOffice("Not enough coins", "You need more coins. Exchange tickets for coins at the Ticket Office!");
	}

	public void ShowPopupNeedLevel()
	{
		ShowPopup("Locked", "You can't have this yet. Keep playing to unlock it!");
	}

	public void ShowPopupNoVideoReady()
	{
		ShowPopup("No video", "There is no video to watch right now. Please try again later.");
	}

	public void ShowPopupAdColonyReward(int tickets)
	{
		ShowPopup("Thank you", "You received " + tickets + " tickets for watching the video!");
	}

	public void ShowPopupBuyIAPSucceeded()
	{
		ShowPopup("Thank you", "Your purchase was successful!");
	}

	public void ShowPopupBuyIAPFailed()
	{
		ShowPopup("Purchase failed", "Your purchase could not be completed.");
	}

	#endregion
}
