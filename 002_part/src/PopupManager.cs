/*
 * Defines the data for popups and quest popups, plus a singleton component that keeps a single
 * popup on screen and queues every other show request. Each show method first checks _popup; if
 * one is up, it enqueues a closure of itself with its arguments. Otherwise BringInPopup takes an
 * instance from GameObjectPool, records whether Escape may close it, and brings its panel in.
 * ClosePopup starts the panel's dismiss and hooks DestroyPopupOnDismissDelegate, which returns the
 * popup to the pool, clears the shared state and replays the next queued request.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate string PathFromGUIDDelegate(string path);

/// <summary>
/// Filled by callers and handed to PopupControl.SetInfo; each button pairs a target script with the
/// name of a method on it.
/// </summary>
public struct PopupInfo
{
	public int PopupID;
	public string Title;
	public string Message;
	public int IconOneID;
	public int IconTwoID;
	public string ButtonOneLabel;
	public string ButtonTwoLabel;
	public string ButtonThreeLabel;
	public MonoBehaviour ButtonOneScriptToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;
	public MonoBehaviour ButtonThreeScriptToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	public string ButtonOneMethodToInvoke;
	public string ButtonTwoMethodToInvoke;
	public string ButtonThreeMethodToInvoke;
	public string ButtonCancelMethodToInvoke;
}

public enum SaveValueType
{
	Invalid,
	Object,
	Array,
	String,
	Number,
	Bool
}

public enum QuestType
{
	QuestWord,
	QuestReachLevel,
	QuestFarm,
	QuestHarvest,
	QuestBuild,
	QuestShop,
	QuestFriend,
	QuestRefine,
	QuestSend,
	QuestPurify,
	QuestEmploy,
	QuestVisit,
	
	/// <summary>
	/// Equals the count of quest types listed above it, 12, since the enum counts up from zero.
	/// </summary>
	NumberOfQuest,
}

public struct QuestPopupInfo
{
	public int QuestTypeID;
	public string Title;
	public string Message;
	public string SendingMessage;
	public int IconOneID;
	public string RewardLabelSoft;
	public string RewardLabelXp;
	public string SendLabelTime;
	public string ButtonOneLabel;
	public string ButtonTwoLabel;
	public MonoBehaviour ButtonOneScriptToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	public string ButtonOneMethodToInvoke;
	public string ButtonTwoMethodToInvoke;
	public string ButtonCancelMethodToInvoke;
}

[AddComponentMenu("Game/Popup Manager")]
public class PopupManager : MonoBehaviour
{
	private static PopupManager _instance;

	public static PopupManager Instance
	{
		get
		{
			// Found by a scene search on first use; OnDestroy clears it so a later access searches
			// again.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
			}

			return _instance;
		}
	}

	/// <summary>
	/// Indexes _popups, like PopupInfo.PopupID.
	/// </summary>
	public enum PopupWindowType
	{
		Small
	}

	[System.Serializable]
	public class Popups
	{
		public GameObject _popupWindow;

		public GameObject PopupWindow
		{
			get { return _popupWindow; }
		}
	}

	/// <summary>
	/// Indexed by PopupInfo.PopupID: 0 the common popup, 1 the notifications popup.
	/// </summary>
	public Popups[] _popups;

	[System.Serializable]
	public class WindowIcons
	{
		public GameObject _windowIcon;

		public GameObject WindowIcon
		{
			get { return _windowIcon; }
		}
	}

	public WindowIcons[] _icons;

	public WindowIcons[] Icons
	{
		get { return _icons; }
	}

	public GameObject _levelUpPrefab;
	public GameObject _endShowPrefab;
	public GameObject _aboutPrefab;
	public GameObject _conflictPrefab;
	public GameObject _receivedGiftPrefab;

	// The popup on screen; one at a time, the others wait in _pending.
	private GameObject _popup;
	/// <summary>
	/// Set by BringInPopup and read through isDismissablePopup.
	/// </summary>
	private bool _dismissable;
	private Queue<System.Action> _pending = new Queue<System.Action>();
	/// <summary>
	/// Held between ShowPopupOffers and CollectOffersReward.
	/// </summary>
	private Reward _offersReward;

	private void OnDestroy()
	{
		_instance = null;
	}

	public bool isPopup
	{
		get { return _popup != null; }
	}

	/// <summary>
	/// True when closing is all that the popup's cancel does, so Escape may close it.
	/// </summary>
	public bool isDismissablePopup
	{
		get { return _popup != null && _dismissable; }
	}

	public bool ShowingPopup()
	{
		return _popup != null;
	}

	public void ShowPopup(PopupInfo popupInfo)
	{
		// The closure keeps popupInfo, so the popup shows unchanged once the queue reaches it.
		if (_popup != null)
		{
			_pending.Enqueue(delegate { ShowPopup(popupInfo); });
			return;
		}

		// Escape may close the popup only when cancel names ClosePopup, whatever the script.
		// ShowSimplePopup sets cancel to this and ClosePopup, so it gives true; ShowPopupOffers
		// leaves cancel null, so it gives false. An out-of-range PopupID throws on the array
		// index.
		GameObject popup = BringInPopup(_popups[popupInfo.PopupID].PopupWindow,
		                                popupInfo.ButtonCancelScriptToInvoke != null && popupInfo.ButtonCancelMethodToInvoke == "ClosePopup");
		popup.GetComponent<PopupControl>().SetInfo(popupInfo);
	}

	public void ShowSimplePopup(string title, string message, PopupWindowType type)
	{
		PopupInfo popup = new PopupInfo();
		// Small is 0, so this picks the first entry of _popups.
		popup.PopupID = (int)type;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = this;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.ButtonCancelScriptToInvoke = this;
		popup.ButtonCancelMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		ShowPopup(popup);
	}

	/// <summary>
	/// The reward is paid when the player presses OK.
	/// </summary>
	public void ShowPopupOffers(string title, string message, Reward reward)
	{
		if (_popup != null)
		{
			_pending.Enqueue(delegate { ShowPopupOffers(title, message, reward); });
			return;
		}

		// Assigned only after the queue check, so a queued offer does not replace the reward of an
		// offer still on screen.
		_offersReward = reward;

		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = this;
		popup.ButtonOneMethodToInvoke = "CollectOffersReward";
		popup.IconOneID = 0;
		ShowPopup(popup);
	}

	private void CollectOffersReward()
	{
		// The null check and the reset below make a second call pay nothing.
		if (_offersReward != null)
		{
			GameManager.Instance.LocalPlayer.ApplyReward(_offersReward);
			_offersReward = null;
		}
		// Closes even when there was no reward to pay.
		ClosePopup();
	}

	/// <summary>
	/// The level reward itself was paid by LocalPlayer; this only shows it.
	/// </summary>
	public void ShowLevelUp(LocalPlayer.LevelUpEventArgs levelUpEventArgs)
	{
		if (_popup != null)
		{
			_pending.Enqueue(delegate { ShowLevelUp(levelUpEventArgs); });
			return;
		}

		GameObject popup = BringInPopup(_levelUpPrefab, true);
		LevelUpRewardHandler handler = popup.GetComponent<LevelUpRewardHandler>();

		handler.Level = levelUpEventArgs.NewLevel;
		handler.LevelReached.Text = levelUpEventArgs.NewLevel.ToString();
		handler.HardCurrencyRewarded.Text = levelUpEventArgs.Reward.HardCurrency.ToString();

		List<ItemData> items = levelUpEventArgs.UnlockedItemsList;
		handler.ItemsUnlocked.Text = items.Count.ToString();

		// A decoration, when there is one, comes last in the list and has its own image.
		bool decoration = items.Count > 0 && items[items.Count - 1].Category == "Decorations";
		handler.DecorationUnlockedImage.SetActiveRecursively(decoration);

		GameObject[] slots = { handler.UnlockedItemLeft, handler.UnlockedItemCenter, handler.UnlockedItemRight };
		// With two items, the left and center slots show their names and the right one hides.
		// Items past the third get no slot but still count in ItemsUnlocked.
		for (int i = 0; i < slots.Length; i++)
		{
			bool used = i < items.Count;
			slots[i].SetActiveRecursively(used);
			if (used)
			{
				slots[i].GetComponentInChildren<SpriteText>().Text = items[i].Text;
			}
		}
	}

	public void ShowEndShow(string text, GameObject performerPrefab, SimultaneousHarvestBehavior behavior, int slot)
	{
		if (_popup != null)
		{
			_pending.Enqueue(delegate { ShowEndShow(text, performerPrefab, behavior, slot); });
			return;
		}

		GameObject popup = BringInPopup(_endShowPrefab, false);
		EndShowHandler handler = popup.GetComponent<EndShowHandler>();

		handler.simultaneousHarvestBehavior = behavior;
		handler.slot = slot;
		handler._text.Text = text;

		// The handler destroys this child when the player collects.
		GameObject performer = Instantiate(performerPrefab) as GameObject;
		performer.transform.localPosition = Vector3.zero;
		Utils.SetParent(performer.transform, handler._performerRing.transform);
	}

	public void ShowAbout()
	{
		if (_popup != null)
		{
			// No arguments to capture, so the method itself is queued.
			_pending.Enqueue(ShowAbout);
			return;
		}

		BringInPopup(_aboutPrefab, true);
	}

	/// <summary>
	/// The device and online buttons call the given methods, which close the popup.
	/// </summary>
	public void ShowConflict(ConflictInfo info)
	{
		if (_popup != null)
		{
			_pending.Enqueue(delegate { ShowConflict(info); });
			return;
		}

		GameObject popup = BringInPopup(_conflictPrefab, false);
		popup.GetComponent<ConflictBannerHandler>().SetSavesData(info);
	}

	/// <summary>
	/// The gift inbox (GServeRemoteUserManager.GiftList); accepting the gifts closes it.
	/// </summary>
	public void ShowReceivedGift()
	{
		if (_popup != null)
		{
			_pending.Enqueue(ShowReceivedGift);
			return;
		}

		BringInPopup(_receivedGiftPrefab, false).GetComponent<ReceivedGift>().Populate();
	}

	/// <summary>
	/// Only starts the dismiss; the next popup shows once it completes.
	/// </summary>
	public void ClosePopup()
	{
		if (_popup != null)
		{
			// Without a UIPanelBase, nothing happens: _popup stays set and the queue does not
			// advance.
			UIPanelBase panel = _popup.GetComponent<UIPanelBase>();
			if (panel)
			{
				// Removing before adding leaves a single registration when ClosePopup is called
				// again during the dismiss.
				panel.RemoveDismissDelegate(DestroyPopupOnDismissDelegate);
				panel.AddDismissDelegate(DestroyPopupOnDismissDelegate);
				panel.Dismiss();
			}
		}
	}

	private GameObject BringInPopup(GameObject prefab, bool dismissable)
	{
		// The popup is set before the panel comes in, so any show request from here on is queued.
		_popup = GameObjectPool.Instance.Acquire(prefab);
		_dismissable = dismissable;

		UIPanelBase panel = _popup.GetComponent<UIPanelBase>();
		if (panel)
		{
			// A pooled instance may still carry a registration from before; clearing it leaves
			// ClosePopup as the one place that attaches it.
			panel.RemoveDismissDelegate(DestroyPopupOnDismissDelegate);
			panel.BringIn();
		}

		return _popup;
	}

	private void DestroyPopupOnDismissDelegate(UIPanelBase panel)
	{
		panel.RemoveDismissDelegate(DestroyPopupOnDismissDelegate);
		// State is cleared before dequeuing because the replayed request checks _popup and would
		// queue itself again if it were still set.
		GameObjectPool.Instance.ReleaseRecursive(_popup);
		_popup = null;
		_dismissable = false;

		if (_pending.Count > 0)
		{
			// One request runs per dismiss; the rest wait for that popup to be dismissed in turn.
			_pending.Dequeue()();
		}
	}
}
