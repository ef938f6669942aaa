/*
 * Holds one quest's authored settings (unlock level and tags, type, event target, reward, send
 * duration) together with its runtime progress, and advances it through a small state machine each
 * frame. QuestManager calls Update on every quest once loading is done. An Inactive quest moves to
 * WaitingDisplay once it is unlocked. WaitingDisplay opens the popup at once if the quest is
 * already finished, and otherwise waits ten seconds first. QuestManager's popup buttons then set
 * the state to Background or Finished, and a Background quest queues again when checkFinished
 * turns true. checkFinished reads the player level, the friend count or the counter that
 * QuestManager raises.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
	
[System.Serializable]
public class Quest
{
	public string _questName;

	public string _description;

	public int _minimumLevel;

	public string[] _tagRequired;

	public QuestType _questType;

	public string _questEvent;

	/// <summary>
	/// Target that checkFinished compares against: the event count for counted types, the player
	/// level for QuestReachLevel and the friend count for QuestFriend.
	/// </summary>
	public int _eventCountRequired;

	public Reward _questReward;

	public TimeSpanWrapper _timeToSendRange;

	/// <summary>
	/// Start of a send; Elapsed is measured from this moment while SendQuestbegin is true.
	/// </summary>
	public DateTime _dateTimeToSend;

	private TimeSpan _elapsed;

	private bool _sendQuestbegin;

	public string _sendingDescription;
	

	public bool _enabled = true;

	/// <summary>
	/// Stays -1 until something assigns it, and QuestManager saves and restores it as is.
	/// </summary>
	int _sendWorkerId = -1;

	public int SendWorkerId
	{
		get{ return _sendWorkerId;}
		set{ _sendWorkerId = value;}
	}

	public bool Validate()
	{
		if(_questName == null || _questName == string.Empty)
		{
			Debug.LogWarning("Quest disabled: Unnamed item found in item: ");
			return false;
		}
		
		if((int)_questType < 0 || (int)_questType >= (int)QuestType.NumberOfQuest)
		{
			Debug.LogWarning("Quest disabled: quest type is wrong: " + _questType);
			return false;
		}

		return true;
	}


	public bool Enabled
	{
		get{ return _enabled;}
	}

	public TimeSpan Elapsed
	{
		get{ return _elapsed;}
	}

	public QuestType QuestType
	{
		get{ return _questType;}
		
	}

	public DateTime DateTimeToSend
	{
		get{ return _dateTimeToSend;}
		set{ _dateTimeToSend = value;}
	}

	public TimeSpanWrapper TimeToSendRange
	{
		get{ return _timeToSendRange;}		
	}

	public string SendingDescription
	{
		get{ return _sendingDescription; }
	}

	/// <summary>
	/// Update does nothing for None or Finished, so a quest in either state stays where it is.
	/// </summary>
	public enum QuestStates
	{
		None,
		Inactive,
		WaitingDisplay,
		DelayDisplay,
		Displaying,
		Background,
		Finished,
	}

	private QuestStates _questState;
	
	public QuestStates QuestState
	{
		get { return _questState; }
		set { _questState = value; }
	}



	private int _currentEventCount;
	public int CurrentEventCount
	{
		get { return _currentEventCount; }
		set { _currentEventCount = value; }
	}

	public bool SendQuestbegin
	{
		get  { return _sendQuestbegin; }
		set { _sendQuestbegin = value;}
	}
	public string QuestName
	{
		get{ return _questName;}
	}

	public string Description
	{
		get{ return _description;}
	}

	public int MinimumLevel
	{
		get{ return _minimumLevel;}

	}

	public string[] TagRequired
	{
		get{ return _tagRequired;}
	}

	public string QuestEvent
	{
		get{ return _questEvent;}
	}

	public int EventCountRequired
	{
		get { return _eventCountRequired;}
	}

	public Reward QuestReward
	{
		get{ return _questReward;}
	}


	/// <summary>
	/// Seconds counted up in DelayDisplay; _totalTimer sets the wait to 10 seconds before the popup
	/// is tried again.
	/// </summary>
	private float _timer = 0;
	private float _totalTimer = 10;
	/// <summary>
	/// Returns early outside the local player's scene, so delays and checks pause while that is the
	/// case.
	/// </summary>
	public void Update ()
	{
		if(SceneManager.Instance == null)
			return;
		if(!SceneManager.Instance.IsLocalPlayerScene)
			return;
		if(_questType == QuestType.QuestSend && _sendQuestbegin)
		{
			// Elapsed is refreshed only while a send quest is underway; otherwise it keeps its
			// last value.
			_elapsed =  GameManager.Instance.CurrentTime - _dateTimeToSend;
		}
		
		switch (_questState)
		{
		case QuestStates.None:
			break;
		case QuestStates.Inactive:
			CheckingUnlock();
			break;
		case QuestStates.WaitingDisplay:
			CheckingDisplay();
			break;
		case QuestStates.DelayDisplay:
			DelayDisplay();
			break;
		case QuestStates.Displaying:
			CheckingDisplaying();
			break;
		case QuestStates.Background:
			CheckingInBackground();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Overlaps means any one required tag is enough. For example, required {"A","B"} with the tag
	/// set {"B"} unlocks the quest. An empty list skips the tag check.
	/// </summary>
	private void CheckingUnlock()
	{
		if(GameManager.Instance.LocalPlayer.Level >= _minimumLevel)
		{
			//check tags required
			if(_tagRequired.Length >0)
			{
				HashSet<string> tagset = QuestManager.Instance.TagSet;
				if(tagset.Overlaps(_tagRequired))
				{
					StartWaitingDisplay();
				}
			}else{
				StartWaitingDisplay();
			}
		}
		
	}
	
	public void StartWaitingDisplay()
	{
		_questState = QuestStates.WaitingDisplay;
	}
	
	/// <summary>
	/// Word quests always count as finished, so they are excluded here and always go through the
	/// delay.
	/// </summary>
	private void CheckingDisplay()
	{
		if(QuestManager.Instance.CanShowUI(this))
		{
			if(checkFinished() && _questType != QuestType.QuestWord)
			{
				StartDisplay();
			}else{
				StartDelayDisplay();
			}
		}
	}

	private void StartDelayDisplay()
	{
		_timer = 0;
		_questState = QuestStates.DelayDisplay;
	}

	/// <summary>
	/// Adds frame time until ten seconds have passed, about 600 frames at 60 fps. After that it
	/// asks CanShowUI every frame until a popup is allowed.
	/// </summary>
	private void DelayDisplay()
	{
		if(_timer < _totalTimer)
		{
			_timer += Time.deltaTime;
		}else{
			if(QuestManager.Instance.CanShowUI(this))
			{
				StartDisplay();
			}
		}
	}

	public void StartDisplay()
	{
		_questState = QuestStates.Displaying;
		QuestManager.Instance.StartShowQuestPopup(_questName);
	}

	/// <summary>
	/// When this quest's own popup is open as reach, sending or none and the quest becomes
	/// finished, it asks for the popup again. QuestManager then rebuilds it as the reward version.
	/// </summary>
	private void CheckingDisplaying()
	{
		if(QuestName == QuestManager.Instance.GetShowingQuestName() 
		   && checkFinished() 
		   && QuestManager.Instance.PopWindowType != QuestManager.QuestPopupWindowType.reward
		   && QuestManager.Instance.PopWindowType != QuestManager.QuestPopupWindowType.word
		   && QuestManager.Instance.PopWindowType != QuestManager.QuestPopupWindowType.send)
		{
			QuestManager.Instance.StartShowQuestPopup(_questName);
		}
	}
	
	public void StartToBackground()
	{
		_questState = QuestStates.Background;
	}
	public void CheckingInBackground()
	{
		if(checkFinished())
		{
			Debug.LogWarning("Quest Finished: " + _questName);
			StartWaitingDisplay();
		}
	}

	/// <summary>
	/// Word quests are always finished. QuestSend is finished once it has begun and its send time
	/// has elapsed. Any type not listed reaches the default case and reports false.
	/// </summary>
	public bool checkFinished()
	{
		switch (_questType)
		{
		case QuestType.QuestWord:
			return true;
		case QuestType.QuestReachLevel:
			return GameManager.Instance.LocalPlayer.Level >= _eventCountRequired? true: false;
		case QuestType.QuestFarm:
		case QuestType.QuestHarvest:
		case QuestType.QuestBuild:
		case QuestType.QuestShop:
		case QuestType.QuestRefine:
		case QuestType.QuestPurify:
		case QuestType.QuestEmploy:
		case QuestType.QuestVisit:
			return _currentEventCount >= _eventCountRequired? true: false;
		case QuestType.QuestFriend:
			return GameManager.Instance.LocalPlayer.Friends.Count >= _eventCountRequired? true: false;
		case QuestType.QuestSend:
			return _sendQuestbegin && _elapsed >= (TimeSpan)_timeToSendRange;
		default:
			return false;
		}
	}
}
