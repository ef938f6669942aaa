/*
 * Wraps the CFlurry binding with pass-through calls for session setup and immediate event logging,
 * and adds a queue keyed by event name that merges repeated events before sending. Queue methods
 * fold each call into one EventLog entry by counting, replacing or summing its parameters, and
 * every queue call pushes a 60-second timeout forward. Update must be called regularly: it
 * dispatches once the queue holds _maxEventNum distinct names or the timeout passes.
 * DispatchFlurryEvents sends each entry with PlayerID and Count parameters appended, then empties
 * the queue. StartSession also starts the timer.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One queued event: its name, its parameter arrays, Size as the number of parameters it sends, and
/// Count as how many times it was queued. The constructor stores the caller's arrays by reference
/// without copying them, so later summing writes into those same arrays.
/// </summary>
public class EventLog {
	public string EventName;
	public string[] Keys;
	public string[] Values;
	public int Size;
	public int Count;

	/// <summary>
	/// Keys stays null here, which makes DispatchFlurryEvents send only the PlayerID and Count
	/// parameters.
	/// </summary>
	public EventLog(string eventName)
	{
		EventName = eventName;
		Size = 1;
		Count = 0;
	}

	public EventLog(string eventName, string[] keys, string[] values, int size)
	{
		EventName = eventName;
		Keys = keys;
		Values = values;
		Size = size;
		Count = 0;
	}
	
}

public static class GameAnalytics {

	private static int _playerID;
	private static Dictionary<string, EventLog> _events = new Dictionary<string, EventLog>();
	/// <summary>
	/// Number of distinct queued event names that makes Update dispatch before the timeout.
	/// </summary>
	private static int _maxEventNum = 20;
	private const float _queuePeriod = 60f;
	/// <summary>
	/// Time.time value, in seconds, at which Update dispatches; ResetQueueTimer moves it to now
	/// plus _queuePeriod.
	/// </summary>
	private static float _queueTimeout;


	/**
	 * Start a session with Flurry
	 * @param apiKey: The Flurry application API Key
	 */
	public static void StartSession(string apiKey)
	{
		CFlurry.StartSession(apiKey);
		ResetQueueTimer();
	}
	
	/**
	 * Stops the current session started by StartSession(string apiKey)
	 */
	public static void StopSession()
	{
		CFlurry.StopSession();
	}
	
	public static void SetPlayerID(int id)
	{
		_playerID = id;
	}
	
	public static void SetShowErrorInLogEnabled(bool enabled)
	{
		CFlurry.SetShowErrorInLogEnabled(enabled);
	}
	
	public static void SetDebugLogEnabled(bool enabled)
	{
		CFlurry.SetDebugLogEnabled(enabled);
	}
	
	public static void SetUserID(string userID)
	{
		CFlurry.SetUserID(userID);
	}
	
	public static void SetAge(int age)
	{
		CFlurry.SetAge(age);
	}
	
	public static void SetGender(string gender)
	{
		CFlurry.SetGender(gender);
	}
	
	public static string GetFlurryAgentVersion()
	{
		return CFlurry.GetFlurryAgentVersion();
	}
	
	public static void SetSessionContinueSeconds(int seconds)
	{
		CFlurry.SetSessionContinueSeconds(seconds);
	}

	public static void LogEvent(string eventName)
	{
		CFlurry.LogEvent(eventName);
	}
	
	public static void LogEvent(string  eventName, string[] keys, string[] values, int size)
	{
		CFlurry.LogEvent(eventName, keys, values, size);
	}

	public static void LogEvent(string eventName, bool timed)
	{
		CFlurry.LogEvent(eventName, timed);
	}
	
	public static void LogEvent(string eventName, string[] keys, string[] values, int size, bool timed)
	{
		CFlurry.LogEvent(eventName, keys, values, size, timed);
	}
	
	
	public static void EndTimedEvent(string eventName, string[] keys, string[] values, int size)
	{
		CFlurry.EndTimedEvent(eventName, keys, values, size);
	}
	
	public static void SetSessionReportsOnCloseEnabled(bool enabled)
	{
		CFlurry.SetSessionReportsOnCloseEnabled(enabled);
	}
	
	public static void SetSessionReportsOnPauseEnabled(bool enabled)
	{
		CFlurry.SetSessionReportsOnPauseEnabled(enabled);
	}
	
	public static void SetEventLoggingEnabled(bool enabled)
	{
		CFlurry.SetEventLoggingEnabled(enabled);
	}

	/// <summary>
	/// A new name starts with Count 1, and each repeat adds one. A repeat's parameters are ignored,
	/// because the entry keeps whatever the first call stored.
	/// </summary>
	public static EventLog QueueLogEvent(string eventName)
	{
		EventLog eventLog;
		if (_events.TryGetValue(eventName, out eventLog))
		{
			eventLog.Count++;
		}
		else
		{
			eventLog = new EventLog(eventName);
			eventLog.Count = 1;
			_events.Add(eventName, eventLog);
		}
		ResetQueueTimer();
        return eventLog;
	}
	
	/// <summary>
	/// The given count overwrites the merged Count rather than adding to it. For example, passing 5
	/// after two earlier queue calls leaves Count at 5, not 7.
	/// </summary>
	public static void QueueLogEvent(string eventName, int count)
	{
		EventLog eventLog = QueueLogEvent(eventName);
		
		if(eventLog != null) {
			eventLog.Count = count;
			ResetQueueTimer();
		} else {
			Debug.LogError("There was a problem registering Flurry event: " + eventName);	
		}
	}

	public static EventLog QueueLogEvent(string eventName, string[] keys, string[] values, int size)
	{
		EventLog eventLog;
		if (_events.TryGetValue(eventName, out eventLog))
		{
			eventLog.Count++;
		}
		else
		{
			eventLog = new EventLog(eventName, keys, values, size);
			eventLog.Count = 1;
			_events.Add(eventName, eventLog);
		}
		ResetQueueTimer();
        return eventLog;
	}

	public static void QueueLogEvent(string eventName, string[] keys, string[] values, int size, int count)
	{
		EventLog eventLog = QueueLogEvent(eventName, keys, values, size);

		if(eventLog != null) {
			eventLog.Count = count;
			ResetQueueTimer();
		} else {
			Debug.LogError("There was a problem registering Flurry event: " + eventName);	
		}
	}

	/// <summary>
	/// An existing entry takes the new parameters, and its Count goes back to 1.
	/// </summary>
	public static EventLog QueueReplaceLogEvent(string eventName, string[] keys, string[] values, int size)
	{
		EventLog eventLog;
		if (_events.TryGetValue(eventName, out eventLog))
		{
			eventLog.Keys = keys;
			eventLog.Values = values;
			eventLog.Size = size;
			eventLog.Count = 1;
		}
		else
		{
			eventLog = new EventLog(eventName, keys, values, size);
			eventLog.Count = 1;
			_events.Add(eventName, eventLog);
		}
		ResetQueueTimer();
        return eventLog;
	}
	
	public static void QueueReplaceLogEvent(string eventName, string[] keys, string[] values, int size, int count)
	{
		EventLog eventLog = QueueReplaceLogEvent(eventName, keys, values, size);
		
		if(eventLog != null) {
			eventLog.Count = count;
			ResetQueueTimer();
		} else {
			Debug.LogError("There was a problem replacing Flurry event: " + eventName);	
		}
	}

	/// <summary>
	/// Adds each new value to the stored value at the same position, trying int first and then
	/// double. For example, "3" plus "4" gives "7", and "1.5" plus "2" gives "3.5". A position that
	/// parses as neither keeps its old value and logs an error, while Count still increments.
	/// </summary>
	public static EventLog QueueSumValuesLogEvent(string eventName, string[] keys, string[] values, int size)
	{
		EventLog eventLog;
		if (_events.TryGetValue(eventName, out eventLog))
		{
			// When the sizes differ, nothing on the entry changes, not even Count, yet the timer
			// below is still reset.
			if(eventLog.Size != size)
			{
				Debug.LogError("Cannot sum Flurry event values if the number of items is different on event: " + eventName);
			}
			else
			{
				// This loop needs both the stored Values and the new values to hold at least Size
				// entries.
				for(int i=0; i<eventLog.Size; ++i)
				{
					string preV = eventLog.Values[i];
					string nextV = values[i];
					int preInt;
					int nextInt;
					if(int.TryParse(preV, out preInt) && int.TryParse(nextV, out nextInt))
					{
						preV = (preInt + nextInt).ToString();
						eventLog.Values[i] = preV;
					}
					else
					{
						double preD = 0;
						double nextD = 0;
						if(double.TryParse(preV, out preD) && double.TryParse(nextV, out nextD))
						{
							preV = (preD + nextD).ToString();
							eventLog.Values[i] = preV;
						}
						else
						{
							Debug.LogError("Cannot sum Flurry event values. Wrong number formats for event: " + eventName);
						}
					}
				}
				eventLog.Count++;
			}
		}
		else
		{
			eventLog = new EventLog(eventName, keys, values, size);
			eventLog.Count = 1;
			_events.Add(eventName, eventLog);
		}
		
		ResetQueueTimer();

		return eventLog;
	}

	public static void QueueSumValuesLogEvent(string eventName, string[] keys, string[] values, int size, int count)
	{
		EventLog eventLog = QueueSumValuesLogEvent(eventName, keys, values, size);
		
		if(eventLog != null) {
			eventLog.Count = count;
			ResetQueueTimer();
		} else {
			Debug.LogError("There was a problem summing the values of the Flurry event: " + eventName);	
		}
	}

	
	private static void ResetQueueTimer()
	{
		_queueTimeout = Time.time + _queuePeriod;
	}

	public static void Update()
	{
		// Only a non-empty queue is dispatched. The timer is reset after every attempt, so entries
		// kept back by a missing connection wait one more period.
		if((_events.Count >= _maxEventNum || Time.time >= _queueTimeout) && _events.Count > 0)
		{
			DispatchFlurryEvents();
			ResetQueueTimer();
		}
	}
	
	public static void DispatchFlurryEvents()
	{
		// With no internet, the queue is left intact for a later attempt.
		if(_events.Count > 0 && GameManager.Instance.SynchResult != GServeBootstrapFlow.SynchResult.NoInternet)
		{
			string[] controlKeys = { "PlayerID", "Count" };
			// This array is reused for every entry, and only the Count slot is rewritten per
			// event.
			string[] controlValues= { _playerID.ToString(), string.Empty };

			foreach(var pair in _events)
			{
				EventLog eventLog = pair.Value;
				controlValues[1] = eventLog.Count.ToString();
				// Example: Keys {"Level"}, Values {"3"}, Size 1, Count 2 and player 7 send
				// Level=3, PlayerID=7, Count=2 with size 3. Size + 2 is correct only while Size
				// matches the array lengths.
				if(eventLog.Keys != null && eventLog.Keys.Length > 0) {
					List<string> listaKeys = new List<string>(eventLog.Keys);
					listaKeys.Add(controlKeys[0]);
					listaKeys.Add(controlKeys[1]);

					List<string> listaValues = new List<string>(eventLog.Values);
					if(controlValues[0] != null) listaValues.Add(controlValues[0]); else listaValues.Add(string.Empty);
					if(controlValues[1] != null) listaValues.Add(controlValues[1]); else listaValues.Add(string.Empty);

					LogEvent(eventLog.EventName, listaKeys.ToArray(), listaValues.ToArray(), eventLog.Size + 2);
				} else {
					LogEvent(eventLog.EventName, 
					         controlKeys,
					         controlValues, 
					         2);
				}
			}

			// The queue is cleared after the loop, because changing a Dictionary during foreach
			// would throw.
			_events.Clear();
		}
	}


}
