/*
 * Runs every quest each frame, decides when a quest popup may appear, and shows one popup at a
 * time. It also keeps a scrolling notification list, the tag list that unlocks quests, and quest
 * progress saved to a local file. The shared state behind the popup is _banner, _showingQuest,
 * _showingQuestName and _popWindowType. StartShowQuestPopup sets this state, and
 * DestroyPopupOnDismissDelegate clears it only once the dismiss has finished. The popup's buttons
 * name their handler methods by string, so those method names must stay as they are. Quests are
 * ticked only after Load or ResetManagerData has set _isLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class QuestManager : MonoBehaviour
{
	/// <summary>
	/// Cached instance; OnDestroy clears it, so the next access searches the scene again.
	/// </summary>
	private static QuestManager _instance;

	public static readonly string SaveFilename = "quest.dat";

	/// <summary>
	/// Holds the name of every quest finished through a popup, plus any tags added by other
	/// callers. AddTag keeps the entries unique.
	/// </summary>
	private List<string> _tags = new List<string>();
	
	public static QuestManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// FindObjectOfType gives null when no QuestManager is in the scene, so Instance
				// can be null.
				_instance = UnityEngine.Object.FindObjectOfType(typeof(QuestManager)) as QuestManager;
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Raised only when Save writes the file successfully.
	/// </summary>
	public EventHandler GameSaved;
	protected void OnGameSaved()
	{
		if (GameSaved != null)
		{
			GameSaved(this, EventArgs.Empty);
		}
	}


	/// <summary>
	/// Ordinals match the numbers GetQuestIcon returns, from Word = 1 to Visit = 12.
	/// </summary>
	public enum NotificationButtonType
	{
		None,
		Word,
		ReachLevel,
		Farm,
		Harvest,
		Build,
		Shop,
		Friend,
		Refine,
		Send,
		Purify,
		Employ,
		Visit
	}
	
	public enum WindowIconType
	{
		None,
		Word,
		ReachLevel,
		Farm,
		Harvest,
		Build,
		Shop,
		Friend,
		Refine,
		Send,
		Purify,
		Employ,
		Visit
	}
	
	[System.Serializable]
	public class QuestPopups
	{
		public GameObject _popupWindow;
		
		public GameObject PopupWindow
		{
			get{ return _popupWindow;}
		}
	}
	
	/// <summary>
	/// Indexed by QuestPopupInfo.QuestTypeID: 1 word, 2 reach, 3 send, 4 sending and 5 reward, so
	/// at least six entries are needed.
	/// </summary>
	public QuestPopups[] _popups;

	[System.Serializable]
	public class WindowIcons
	{
		public GameObject _windowIcon;
		
		public GameObject WindowIcon
		{
			get{ return _windowIcon;}
		}
	}

	public WindowIcons[] _icons;
	
	public WindowIcons[] Icons
	{
		get { return _icons; }
	}
	
	[System.Serializable]
	public class NotificationButtons
	{
		public GameObject _notificationButton;
		
		public GameObject NotificationButton
		{
			get{ return _notificationButton;}
		}
	}
	
	
	/// <summary>
	/// Indexed by GetQuestIcon's result, which ranges from 1 to 12.
	/// </summary>
	public NotificationButtons[] _buttons;


	public GameObject _panelNotification;

	public QuestList[] _questLists;
	
	private GameObject _banner;
	
	private QuestPopupControl _bannerControl;
	
	/// <summary>
	/// Stays true from StartShowQuestPopup until the dismiss completes, so CanShowUI refuses other
	/// quests while a popup is closing.
	/// </summary>
	private bool _showingQuest = false;
	
	private string _showingQuestName = null;
	
	public enum QuestPopupWindowType
	{
		none,
		word,
		reach,
		send,
		sending,
		reward
	}

	/// <summary>
	/// Quest.CheckingDisplaying reads this to decide whether to rebuild its popup, and UpdatePopup
	/// reads it to refresh the sending countdown.
	/// </summary>
	private QuestPopupWindowType _popWindowType = QuestPopupWindowType.none;

	
	private QuestDatabase _questDatabase;
	

	private UIScrollList _scrollList;
	/// <summary>
	/// The database is built before the panel check, so quests exist even when the notification
	/// panel is missing. The panel needs a child named "ScrollList" that carries a UIScrollList.
	/// </summary>
	private void Awake()
	{
		_questDatabase = new QuestDatabase(_questLists);
		if(_panelNotification == null)
		{
			Debug.LogError("panel notification perfab requiered", this);
			return;
		}
		_panelNotification.GetComponent<UIPanelBase>().AddDismissDelegate( new UIPanelBase.DismissCompleteDelegate(PanelItemDismissDelegate));
		_scrollList = _panelNotification.transform.FindChild("ScrollList").gameObject.GetComponent<UIScrollList>();
	}
	private void Start()
	{

	}
	private void OnDestroy()
	{
		_questDatabase = null;
		_instance = null;
	}

	public string GetShowingQuestName()
	{
		return _showingQuestName;
	}

	public QuestPopupWindowType PopWindowType
	{
		get { return _popWindowType; }
	}

	private bool _isLoad = false;
	/// <summary>
	/// Waits for _isLoad so that quests are not ticked before their saved state is applied.
	/// </summary>
	private void Update()
	{
		if(!SceneManager.Instance.IsLocalPlayerScene)
			return;
		if(!_isLoad)
			return;
		Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
		
		foreach(Quest q in coll)
		{
			q.Update();
		}
		
		UpdatePopup();
	}

	//Quest event functions
	public void SendQuestEvent( QuestType type, string questEvent)
	{
		if(type == QuestType.QuestWord ||
		   type == QuestType.QuestReachLevel ||
		   type == QuestType.QuestFriend ||
		   type == QuestType.QuestSend)
		{
			return;
		}

		Debug.Log("[DEBUG]: QuestManager::SendQuestEvent - quest event = "+questEvent);

		Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
		
		foreach(Quest q in coll)
		{
			if(q.QuestState == Quest.QuestStates.Finished)
			{
				Debug.Log("[DEBUG]: QuestManager::SendQuestEvent - quest finished");
				continue;
			}
			if( questEvent == q.QuestEvent && q.QuestType == type)
			{
				q.CurrentEventCount++;
				Debug.Log("[DEBUG]: QuestManager::SendQuestEvent - sent event");
			}
		}
	}


	//Tag functions
	public HashSet<string> TagSet
	{
		// Returns a new copy on each call; Quest.CheckingUnlock asks for it every frame for each
		// inactive quest with tags.
		get{ return new HashSet<string>(_tags); }
	}
	
	public List<string> Tags
	{
		get{ return _tags; }
	}
	
	/// <summary>
	/// The result reflects only the last tag. For example, ["a","b"] where only "a" is new returns
	/// false. An empty array also returns false.
	/// </summary>
	public bool AddTags(string[] tags)
	{
		bool result = false;
		foreach(string t in tags)
		{
			result = AddTag(t);
		}
		return result;
	}
	
	public bool AddTag(string tag)
	{
		bool result = false;
		if(!_tags.Contains(tag))
		{
			_tags.Add(tag);
			result = true;
		}
		return result;
	}
	
	public bool RemoveTags(string[] tags)
	{
		
		bool result = false;
		foreach(string t in tags)
		{
			result = RemoveTag(t);
		}
		return result;
	}
	
	/// <summary>
	/// Removes at most one entry, which is enough because AddTag never adds duplicates.
	/// </summary>
	public bool RemoveTag(string tag)
	{
		
		return _tags.Remove(tag);
	}


	//popup functions
	public bool CanShowUI(Quest showQuest)
	{
		if(_showingQuest)
			return false;
		if(SceneManager.Instance == null)
			return false;
		if(PopupManager.Instance.ShowingPopup())
			return false;

		Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
		foreach(Quest q in coll)
		{
			if(q.QuestState == Quest.QuestStates.WaitingDisplay)
			{
				if(q.checkFinished()  && showQuest.QuestName != q.QuestName && showQuest.QuestState != Quest.QuestStates.DelayDisplay)
				{
					return false;
				}
			}else if(q.QuestState == Quest.QuestStates.DelayDisplay)
			{
				if(showQuest.QuestName != q.QuestName)
				{
					return false;
				}
			}
			
		}

		return !SceneManager.Instance.Placing && 
			!ShopMenu.Instance.ShowingShop && 
			SceneManager.Instance.IsLocalPlayerScene;
	}

	/// <summary>
	/// The showing flags are set before the lookup, and they are cleared again when the name yields
	/// no quest. The notification entry is added before the popup is chosen by the quest's type.
	/// </summary>
	public void StartShowQuestPopup(string questName)
	{
		_showingQuestName = questName;
		_showingQuest = true;

		Debug.Log("[DEBUG]: QuestManager::StartShowQuestPopup - questName = " + questName);

		if (_questDatabase[questName] == null)
		{
			_showingQuestName = null;
			_showingQuest = false;
			
			return;
		}
		
		Quest quest = _questDatabase[questName];		
		AddQuestNotification(quest);
		switch (quest._questType)
		{
		case QuestType.QuestWord:
			StartShowWordPopup(quest);
			break;
		case QuestType.QuestReachLevel:
		case QuestType.QuestFarm:
		case QuestType.QuestHarvest:
		case QuestType.QuestBuild:
		case QuestType.QuestShop:		
		case QuestType.QuestFriend:
		case QuestType.QuestRefine:
		case QuestType.QuestPurify:
		case QuestType.QuestEmploy:
		case QuestType.QuestVisit:
			SartShowReachPopup(quest);
			break;
		case QuestType.QuestSend:
			StartShowSentPopup(quest);
			break;
		default:
			break;
		}
		
	}
	
	private void StartShowWordPopup(Quest quest)
	{
		QuestPopupInfo popupInfo = new QuestPopupInfo();
		popupInfo.QuestTypeID = (int)QuestPopupWindowType.word;
		_popWindowType = QuestPopupWindowType.word;
		popupInfo.Title = quest.QuestName;
		popupInfo.Message = quest.Description;

		popupInfo.IconOneID = (int)WindowIconType.Word;

		popupInfo.RewardLabelSoft = null;
		popupInfo.RewardLabelXp = null;

		popupInfo.ButtonOneScriptToInvoke = this;
		popupInfo.ButtonOneLabel = "OK";
		popupInfo.ButtonOneMethodToInvoke = "CloseWordPopup";
		popupInfo.ButtonCancelScriptToInvoke = this;
		popupInfo.ButtonCancelMethodToInvoke = "CloseWordPopup";
		
		ShowPopup(popupInfo);
	}
	/// <summary>
	/// _showingQuestName is still set at this point because ClosePopup only starts the dismiss.
	/// Adding the quest name as a tag can unlock quests that list it in TagRequired.
	/// </summary>
	private void CloseWordPopup()
	{
		ClosePopup();
		_questDatabase[_showingQuestName].QuestState = Quest.QuestStates.Finished;
		AddTag(_showingQuestName);
		RemoveQuestNotification(_questDatabase[_showingQuestName]);
		
	}
	/// <summary>
	/// A finished quest gets the reward popup (5) and an unfinished one gets the progress popup
	/// (2). Their buttons lead to CloseRewardPopup and CloseUnfinishedPopup.
	/// </summary>
	private void SartShowReachPopup(Quest quest)
	{
		QuestPopupInfo popupInfo = new QuestPopupInfo();
		popupInfo.Title = quest.QuestName;
		popupInfo.Message = quest.Description;
		popupInfo.IconOneID = GetQuestIcon(quest);

		popupInfo.RewardLabelSoft = quest.QuestReward.SoftCurrency.ToString();
		popupInfo.RewardLabelXp = quest.QuestReward.Xp.ToString();

		Debug.Log("[DEBUG]: QuestManager::SartShowReachPopup");

		if(quest.checkFinished())
		{
			Debug.Log("[DEBUG]: QuestManager::SartShowReachPopup - quest finished");
			popupInfo.QuestTypeID = (int)QuestPopupWindowType.reward;
			_popWindowType = QuestPopupWindowType.reward;

			popupInfo.ButtonOneScriptToInvoke = this;
			popupInfo.ButtonOneLabel = "OK";
			popupInfo.ButtonOneMethodToInvoke = "CloseRewardPopup";
			popupInfo.ButtonCancelScriptToInvoke = this;
			popupInfo.ButtonCancelMethodToInvoke = "CloseRewardPopup";
		}else{
			popupInfo.QuestTypeID = (int)QuestPopupWindowType.reach;
			_popWindowType = QuestPopupWindowType.reach;

			popupInfo.ButtonOneLabel = "OK";
			popupInfo.ButtonOneScriptToInvoke = this;
			popupInfo.ButtonOneMethodToInvoke = "CloseUnfinishedPopup";
			popupInfo.ButtonCancelScriptToInvoke = this;
			popupInfo.ButtonCancelMethodToInvoke = "CloseUnfinishedPopup";
		}
		
		ShowPopup(popupInfo);
	}

	/// <summary>
	/// Builds one of three popups. A send that has not started gets the send popup (3). A started
	/// send that is finished gets the reward popup (5). A started send that is still running gets
	/// the sending popup (4), with a button to finish early.
	/// </summary>
	private void StartShowSentPopup(Quest quest)
	{
		QuestPopupInfo popupInfo = new QuestPopupInfo();
		popupInfo.Title = quest.QuestName;
		popupInfo.IconOneID = GetQuestIcon(quest);
		popupInfo.RewardLabelSoft = quest.QuestReward.SoftCurrency.ToString();
		popupInfo.RewardLabelXp = quest.QuestReward.Xp.ToString();
		if(quest.SendQuestbegin) //sending time
		{
			if(quest.checkFinished())  //resoult
			{
				popupInfo.QuestTypeID = (int)QuestPopupWindowType.reward;
				_popWindowType = QuestPopupWindowType.reward;
				popupInfo.Message = quest.Description;
				popupInfo.ButtonOneScriptToInvoke = this;
				popupInfo.ButtonOneLabel = "Finish";
				popupInfo.ButtonOneMethodToInvoke = "CloseRewardPopup";
				
			}else{
				popupInfo.QuestTypeID = (int)QuestPopupWindowType.sending;
				_popWindowType = QuestPopupWindowType.sending;
				popupInfo.Message = null;
				popupInfo.SendingMessage = quest.SendingDescription;
				popupInfo.ButtonOneLabel = "OK";
				popupInfo.ButtonOneScriptToInvoke = this;
				popupInfo.ButtonOneMethodToInvoke = "CloseUnfinishedPopup";
				// The label matches the 1 hard currency that AccelerateSendTime checks and
				// DirectlyFinishSendQuest charges.
				popupInfo.ButtonTwoLabel = "1";
				popupInfo.ButtonTwoScriptToInvoke = this;
				popupInfo.ButtonTwoMethodToInvoke = "AccelerateSendTime";
				popupInfo.ButtonCancelScriptToInvoke = this;
				popupInfo.ButtonCancelMethodToInvoke = "CloseUnfinishedPopup";
			}
		}else{
			popupInfo.QuestTypeID = (int)QuestPopupWindowType.send;
			_popWindowType = QuestPopupWindowType.send;
			popupInfo.Message = quest.Description;
			
			// The fields are joined without zero padding, so 1 hour, 5 minutes and 0 seconds shows
			// as "1:5:0".
			popupInfo.SendLabelTime = 	quest.TimeToSendRange._hours.ToString() + ":"+ 
										quest.TimeToSendRange._minutes.ToString() + ":"+
										quest.TimeToSendRange._seconds.ToString();


			popupInfo.ButtonOneScriptToInvoke = this;
			popupInfo.ButtonOneLabel = "Send Toy";
			popupInfo.ButtonOneMethodToInvoke = "SartSendQuest";
			popupInfo.ButtonCancelScriptToInvoke = this;
			popupInfo.ButtonCancelMethodToInvoke = "NotBeginSendQuest";
		}
		
		ShowPopup(popupInfo);
	}

	private void ShowPopupNeedWorkers()
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = "Sorry";
		popup.Message = "You need one idle worker!";
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = this;
		popup.ButtonOneMethodToInvoke = "ClosePopupNeedWorker";
		popup.ButtonCancelScriptToInvoke = this;
		popup.ButtonCancelMethodToInvoke = "ClosePopupNeedWorker";
		popup.IconOneID = 0;

		PopupManager.Instance.ShowPopup(popup);
	}
	void ClosePopupNeedWorker ()
	{
		PopupManager.Instance.ClosePopup();
	}

	/// <summary>
	/// Starts the send with an idle worker: its timer runs from now and the quest waits in
	/// Background until the time is up. Without an idle worker the need-workers popup shows.
	/// </summary>
	private void SartSendQuest()
	{
		Quest quest = _questDatabase[_showingQuestName];
		quest.StartToBackground();
		ClosePopup();
		LocalPlayer player = GameManager.Instance.LocalPlayer;
		if(player.NumberOfIdleWorkers < 1)
		{
			ShowPopupNeedWorkers();
			return;
		}
		quest.SendWorkerId = player.NumberOfActiveWorkers;
		quest.DateTimeToSend = GameManager.Instance.CurrentTime;
		quest.SendQuestbegin = true;
	}

	/// <summary>
	/// Cancelling sends the quest to Background, where CheckingInBackground queues it again once
	/// checkFinished turns true.
	/// </summary>
	private void NotBeginSendQuest()
	{
		ClosePopup();
		_questDatabase[_showingQuestName].StartToBackground();
	}

	/// <summary>
	/// Only checks whether the player can afford the cost; the charge itself happens in
	/// DirectlyFinishSendQuest.
	/// </summary>
	private void AccelerateSendTime ()
	{
		Cost cost = new Cost();
		cost._hardCurrency = 1;
		cost._softCurrency = 0;
		if (GameManager.Instance.LocalPlayer.CheckCost(cost) == Cost.CheckResult.Success)  
		{
			DirectlyFinishSendQuest();
		}else{
			ShopMenu.Instance.ShowPopupNeedTickets();
		}
	}

	/// <summary>
	/// Charges 1 hard currency and then shows the reward popup through ShowPopup, which releases
	/// the current banner at once. It depends on _showingQuestName still naming the send quest.
	/// </summary>
	public void DirectlyFinishSendQuest()
	{
		PopupManager.Instance.ClosePopup();
		Cost cost = new Cost();
		cost._hardCurrency = 1;
		cost._softCurrency = 0;
		GameManager.Instance.LocalPlayer.ApplyCost(cost);
		
		Quest quest = _questDatabase[_showingQuestName];
		
		QuestPopupInfo popupInfo = new QuestPopupInfo();
		popupInfo.Title = quest.QuestName;
		popupInfo.Message = quest.Description;
		popupInfo.IconOneID = GetQuestIcon(quest);
		popupInfo.RewardLabelSoft = quest.QuestReward.SoftCurrency.ToString();
		popupInfo.RewardLabelXp = quest.QuestReward.Xp.ToString();
		
		popupInfo.QuestTypeID = (int)QuestPopupWindowType.reward;
		_popWindowType = QuestPopupWindowType.reward;
		popupInfo.Message = quest.Description;
		popupInfo.ButtonOneScriptToInvoke = this;
		popupInfo.ButtonOneLabel = "Finish";
		popupInfo.ButtonOneMethodToInvoke = "CloseRewardPopup";
		
		ShowPopup(popupInfo);
	}


	private void CloseUnfinishedPopup()
	{
		ClosePopup();
		_questDatabase[_showingQuestName].StartToBackground();
	}
	
	//close button, prepare reward to give back to player
	private void CloseRewardPopup()
	{
		ClosePopup();
		_questDatabase[_showingQuestName].QuestState = Quest.QuestStates.Finished;
		GameManager.Instance.LocalPlayer.ApplyReward(_questDatabase[_showingQuestName].QuestReward);
		AddTag(_showingQuestName);
		RemoveQuestNotification(_questDatabase[_showingQuestName]);
	}

	/// <summary>
	/// Any current banner is released at once rather than dismissed. Removing the dismiss delegate
	/// before BringIn keeps a reused pooled panel from carrying the release hook that ClosePopup
	/// attaches.
	/// </summary>
	private void ShowPopup(QuestPopupInfo popupInfo)
	{
		if(_banner)
		{
			GameObjectPool.Instance.ReleaseRecursive(_banner) ;
		}
		_banner = GameObjectPool.Instance.Acquire(_popups[popupInfo.QuestTypeID].PopupWindow);
		_bannerControl = _banner.GetComponent<QuestPopupControl>();
		_bannerControl.SetInfo(popupInfo);
		UIPanelBase panel = _banner.GetComponent<UIPanelBase>();
		if(panel)
		{
			panel.RemoveDismissDelegate(DestroyPopupOnDismissDelegate);
			panel.BringIn();
		}
	}
	
	/// <summary>
	/// Only starts the dismiss; the showing state is reset later in DestroyPopupOnDismissDelegate.
	/// </summary>
	private void ClosePopup()
	{
		if(_banner != null)
		{
			UIPanelBase panel = _banner.GetComponent<UIPanelBase>();
			if(panel)
			{
				panel.AddDismissDelegate(DestroyPopupOnDismissDelegate);
				panel.Dismiss();
			}
		}
	}

	/// <summary>
	/// Refreshes the countdown every frame while the sending popup is open. For example, a range of
	/// 1:00:00 with 0:15:30 elapsed shows "0:44:30".
	/// </summary>
	private void UpdatePopup()
	{
		if(_popWindowType == QuestPopupWindowType.sending && _banner != null)
		{
			
			QuestPopupControl popCtrl = _banner.GetComponent<QuestPopupControl>();

			if(popCtrl)
			{
				TimeSpan spanToSend = _questDatabase[_showingQuestName].TimeToSendRange - _questDatabase[_showingQuestName].Elapsed;
				popCtrl._sendLabelTime.Text = spanToSend.Hours.ToString() + ":"+
					spanToSend.Minutes.ToString() + ":"+
						spanToSend.Seconds.ToString();
			}
		}

	}

	/// <summary>
	/// Runs once the dismiss completes. It returns the banner to the pool and resets the showing
	/// state, which lets CanShowUI allow the next quest.
	/// </summary>
	private void DestroyPopupOnDismissDelegate(UIPanelBase panel)
	{
		panel.RemoveDismissDelegate(DestroyPopupOnDismissDelegate);
		GameObjectPool.Instance.ReleaseRecursive(_banner);
		_bannerControl = null;
		_banner = null;
		_showingQuest = false;
		_showingQuestName = null;
		_popWindowType = QuestPopupWindowType.none;
	}

	//functions for notification button
	private void AddQuestNotification (Quest quest)
	{
		if(_scrollList == null)
		{
			return;
		}
		for(int i = 0; i < _scrollList.Count; i ++)
		{
			GameObject listButton = _scrollList.GetItem(i).gameObject;
			ItemButton item = listButton.GetComponentInChildren<ItemButton>();
			if(item != null)
			{
				Quest q = item.data as Quest;
				if(q != null  && q._questName == quest._questName)
				{
					return;
				}
			}
		}
		
		int buttonId = GetQuestIcon(quest);
		
		GameObject button = GameObjectPool.Instance.Acquire(_buttons[buttonId].NotificationButton);
		
		ItemButton itemButton = button.GetComponentInChildren<ItemButton>();
		
		itemButton.data = quest;
		itemButton.AddInputDelegate(OnSelectQuest);


		_scrollList.AddItem(button);
		_scrollList.RepositionItems();
	}

	/// <summary>
	/// A tap reopens the quest's popup and forces Displaying, so Quest.CheckingDisplaying can
	/// switch it to the reward popup once it finishes.
	/// </summary>
	private void OnSelectQuest(ref POINTER_INFO ptr)
	{
		if(ptr.targetObj == null) { return; }
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIButton button = ptr.targetObj.transform.gameObject.GetComponent<ItemButton>();
			if(button != null)
			{		
				Quest quest = button.data as Quest;
				StartShowQuestPopup(quest._questName);
				_questDatabase[_showingQuestName].QuestState = Quest.QuestStates.Displaying;
			}
		}
	}
	
	/// <summary>
	/// Removes only the first entry whose quest name matches.
	/// </summary>
	private void RemoveQuestNotification(Quest quest)
	{
		for(int i = 0; i < _scrollList.Count; i ++)
		{
			GameObject listButton = _scrollList.GetItem(i).gameObject;
			ItemButton item = listButton.GetComponentInChildren<ItemButton>();
			if(item != null)
			{
				Quest q = item.data as Quest;
				if(q != null  && q._questName == quest._questName)
				{
					_scrollList.RemoveItem(i, true);
					return ;
				}
			}
		}
	}

	/// <summary>
	/// When the notification panel is dismissed, this detaches OnSelectQuest from every list
	/// button.
	/// </summary>
	private void PanelItemDismissDelegate(UIPanelBase panel)
	{
		for(int i = 0; i < _scrollList.Count; i ++)
		{
			GameObject listButton = _scrollList.GetItem(i).gameObject;
			listButton.GetComponent<UIButton>().RemoveInputDelegate(OnSelectQuest);
		}
	}

	/// <summary>
	/// These numbers select both the notification button and the popup icon; any type not listed
	/// falls back to 1.
	/// </summary>
	private int GetQuestIcon(Quest quest)
	{
		switch (quest.QuestType)
		{
		case QuestType.QuestWord:
			return 1;
		case QuestType.QuestReachLevel:
			return 2;
		case QuestType.QuestFarm:
			return 3;
		case QuestType.QuestHarvest:
			return 4;
		case QuestType.QuestShop:
			return 6;
		case QuestType.QuestRefine:
			return 8;
		case QuestType.QuestEmploy:
			return 11;
		case QuestType.QuestVisit:
			return 12;
		case QuestType.QuestBuild:
			return 5;
		case QuestType.QuestPurify:
			return 10;
		case QuestType.QuestFriend:
			return 7;
		case QuestType.QuestSend:
			return 9;
		default:
			return 1;
		}
	}

	//save and load functions
	public void ResetManagerData()
	{
		Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
		
		foreach(Quest q in coll)
		{
			q.QuestState = Quest.QuestStates.Inactive;
			q.DateTimeToSend = GameManager.Instance.CurrentTime;
			q.CurrentEventCount = 0;
			q.SendQuestbegin = false;
		}
		

		_bannerControl = null;
		_banner = null;
		_showingQuest = false;
		_showingQuestName = null;
		_popWindowType = QuestPopupWindowType.none;
		_isLoad = true;
		Save();
	}

	public void HideQuestHud()
	{
		_panelNotification.SetActiveRecursively(false);
	}
	public void ShowQuestHud()
	{
		_panelNotification.SetActiveRecursively(true);
	}

	public void Save()
	{
		SaveDocument doc = new SaveDocument();
		Save(doc.Root, doc);
		if (doc.Save(SaveFilename))
		{
			OnGameSaved();
		}
	}

	/// <summary>
	/// When there is no save file, quests get the same reset as ResetManagerData but nothing is
	/// written. _isLoad is set in both cases.
	/// </summary>
	public void Load()
	{
		SaveDocument doc = SaveDocument.Load(SaveFilename);
		if (doc != null)
		{
			Load(doc.Root, doc);
		}
		else
		{
			Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
			
			foreach(Quest q in coll)
			{
				q.QuestState = Quest.QuestStates.Inactive;
				q.DateTimeToSend = GameManager.Instance.CurrentTime;
				q.CurrentEventCount = 0;
				q.SendQuestbegin = false;
			}

		}
		
		_isLoad = true;
	}
	
	/// <summary>
	/// Writes the name, state, send start, event count, SendWorkerId and SendQuestbegin of each
	/// quest. Displaying and DelayDisplay are saved as WaitingDisplay, so after reloading the quest
	/// queues its popup again instead of expecting one to be open.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument doc)
	{
		Dictionary<string, Quest>.ValueCollection coll = _questDatabase.Database.Values;
		
		SaveArray questArray = new SaveArray();
		SaveObject questObject;
		
		foreach(Quest q in coll)
		{
			questObject = new SaveObject();
			questObject["QuestName"] = q.QuestName;

			if(q.QuestState == Quest.QuestStates.Displaying || q.QuestState == Quest.QuestStates.DelayDisplay)
			{
				questObject["QuestStates"] = SaveUtils.SaveEnum<Quest.QuestStates>(Quest.QuestStates.WaitingDisplay);
			}else{
				questObject["QuestStates"] = SaveUtils.SaveEnum<Quest.QuestStates>(q.QuestState);
			}

			questObject["DateTimeToSend"] = SaveUtils.SaveDateTime(q.DateTimeToSend);

			questObject["CurrentEventCount"] = q.CurrentEventCount;

			questObject["SendWorkerId"] = q.SendWorkerId;

			questObject["SendQuestbegin"] = q.SendQuestbegin;

			questArray.Add(questObject);
		}
		saveObject["Quest"] = questArray;
	}
	
	/// <summary>
	/// Applies each saved entry to the quest with the same name. For quests in Background or
	/// WaitingDisplay it also rebuilds the notification button, using Instantiate rather than the
	/// pool. The name of each Finished quest is added back to the tags.
	/// </summary>
	public  void Load(SaveObject saveObject, SaveDocument doc)
	{
		if(!saveObject.Has("Quest"))
			return;

		SaveArray array = saveObject["Quest"] as SaveArray;
		
		foreach(SaveObject questObject in array)
		{
			_questDatabase[(string)questObject["QuestName"]].QuestState = SaveUtils.LoadEnum<Quest.QuestStates>(questObject["QuestStates"]);
			_questDatabase[(string)questObject["QuestName"]].DateTimeToSend = SaveUtils.LoadDateTime(questObject["DateTimeToSend"]);
			_questDatabase[(string)questObject["QuestName"]].CurrentEventCount = (int)questObject["CurrentEventCount"];
			_questDatabase[(string)questObject["QuestName"]].SendWorkerId = (int)questObject["SendWorkerId"];
			_questDatabase[(string)questObject["QuestName"]].SendQuestbegin = (bool)questObject["SendQuestbegin"];

			//notification
			Quest quest = _questDatabase[(string)questObject["QuestName"]];
			if(quest.QuestState == Quest.QuestStates.Finished)
				AddTag(quest.QuestName);
			if(quest.QuestState == Quest.QuestStates.Background ||
			   quest.QuestState == Quest.QuestStates.WaitingDisplay)
			{
				int buttonId = GetQuestIcon(quest);
				
				if(buttonId >= _buttons.Length)
					break;
				
				GameObject button = Instantiate(_buttons[buttonId].NotificationButton) as GameObject;
				ItemButton itemButton = button.GetComponentInChildren<ItemButton>();
				
				itemButton.data = quest;
				itemButton.AddInputDelegate(OnSelectQuest);

				_scrollList.AddItem(button);
				_scrollList.RepositionItems();


			}

		}
		
	}
}
