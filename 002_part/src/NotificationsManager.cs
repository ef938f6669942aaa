using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the local notifications that the buildings and the daily bonus want, and schedules them on
/// the device when the game goes to the background. A notification keeps its time as given, UTC or
/// local; it is turned into local time only when scheduled.
/// </summary>
[AddComponentMenu("Game/Notifications Manager")]
public class NotificationsManager : MonoBehaviour
{
	public enum NotificationType
	{
		Construction,
		Repair,
		Harvest,
		Performance,
		DailyBonus
	}

	public class Notification
	{
		public Notification(NotificationType type, string text, DateTime time, string action)
		{
			Type = type;
			Text = text;
			Time = time;
			Action = action;
		}

		public NotificationType Type { get; private set; }

		public string Text { get; private set; }

		public DateTime Time { get; private set; }

		public string Action { get; private set; }
	}

	private List<Notification> _notifications = new List<Notification>();

	public void Add(Notification notification)
	{
		if (!_notifications.Contains(notification))
		{
			_notifications.Add(notification);
		}
	}

	public void Remove(Notification notification)
	{
		_notifications.Remove(notification);
	}

	/// <summary>
	/// Replaces what the device has scheduled with the notifications still to come.
	/// </summary>
	public void SendNotifications()
	{
		CLocalNotification.CancelAllLocalNotifications();

		foreach (Notification notification in _notifications)
		{
			DateTime time = notification.Time.ToLocalTime();
			if (time > DateTime.Now)
			{
				CLocalNotification.ScheduleNotification(time, notification.Text, notification.Action);
			}
		}
	}

	/// <summary>
	/// Back in the game: nothing stays scheduled. The daily bonus one is added again at the next
	/// pause, so it leaves the list.
	/// </summary>
	public void ClearNotifications()
	{
		CLocalNotification.CancelAllLocalNotifications();
		CLocalNotification.ClearBadgeCount();

		_notifications.RemoveAll(delegate(Notification notification) { return notification.Type == NotificationType.DailyBonus; });
	}
}
