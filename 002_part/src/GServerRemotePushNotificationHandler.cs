/*
 * Parses a push-notification payload of '#'-separated key:value entries into a reward, bonus
 * amounts and popup text, then sets the game manager's push-notification flag.
 * HandleNotificationText is the entry point. It parses first, so the reward and bonuses are set
 * before CheckPushNotification can run. Fields are never reset, so a later message overwrites only
 * the keys it contains.
 */
using System;
using UnityEngine;

public class GServerRemotePushNotificationHandler
{
	/// <summary>
	/// Fixed at construction. HandleNotificationText uses it to decide whether the push flag is
	/// cleared, checked at once or left set.
	/// </summary>
	private bool _launchByNotification;

	private Reward _notificationReward;

	private string _popupText;

	private int _bonusSC;

	private int _bonusHC;

	private int _bonusXp;

	public GServerRemotePushNotificationHandler(bool launch)
	{
		this._launchByNotification = launch;
		this._notificationReward = new Reward(false);
		this._popupText = string.Empty;
	}

	public bool LaunchByNotification
	{
		get
		{
			return this._launchByNotification;
		}
	}

	public Reward NotificationReward
	{
		get
		{
			return this._notificationReward;
		}
	}

	public string PopupText
	{
		get
		{
			return this._popupText;
		}
	}

	public int BonusHC
	{
		get
		{
			return this._bonusHC;
		}
	}

	public int BonusSC
	{
		get
		{
			return this._bonusSC;
		}
	}

	public int BonusXp
	{
		get
		{
			return this._bonusXp;
		}
	}

	public void HandleNotificationText(string message)
	{
		this.ParseMessage(message);
		GameManager.Instance.HasPushNotification = true;
		// When the app was launched by the notification, neither branch runs and
		// HasPushNotification stays true.
		if (!this._launchByNotification && !GameManager.Instance.IsApplicationActivated)
		{
			GameManager.Instance.HasPushNotification = false;
		}
		else if (!this._launchByNotification && GameManager.Instance.IsApplicationActivated)
		{
			GameManager.Instance.CheckPushNotification();
		}
	}

	private void ParseMessage(string text)
	{
		// Example: "SC:100#HC:5#ShowText:Hi: there" sets SoftCurrency 100, HardCurrency 5 and
		// popup text "Hi: there", because each entry is split at its first colon only.
		string[] entries = text.Split(new char[]
		{
			'#'
		});
		foreach (string parts in entries)
		{
			string[] pair = parts.Split(new char[]
			{
				':'
			}, 2);
			if (pair != null)
			{
				// Keys are case-sensitive and only the XP key accepts two spellings. Item and
				// unknown keys are ignored.
				switch (pair[0])
				{
				case "SC":
				{
					int softCurrency;
					// A value that does not parse as an int leaves the earlier value in place. The
					// same holds for every numeric key below.
					if (int.TryParse(pair[1], out softCurrency))
					{
						this._notificationReward.SoftCurrency = softCurrency;
						Debug.Log("[Set Push Notification Reward] - SoftCurrency" + this._notificationReward.SoftCurrency);
					}
					break;
				}
				case "HC":
				{
					int hardCurrency;
					if (int.TryParse(pair[1], out hardCurrency))
					{
						this._notificationReward.HardCurrency = hardCurrency;
						Debug.Log("[Set Push Notification Reward] - HardCurrency" + this._notificationReward.HardCurrency);
					}
					break;
				}
				case "Xp":
				case "XP":
				{
					int xp;
					if (int.TryParse(pair[1], out xp))
					{
						this._notificationReward.Xp = xp;
						Debug.Log("[Set Push Notification Reward] - Xp" + this._notificationReward.Xp);
					}
					break;
				}
				case "Fame":
				{
					int fame;
					if (int.TryParse(pair[1], out fame))
					{
						this._notificationReward.Fame = fame;
					}
					break;
				}
				case "Item":
				{
					break;
				}
				// The bonus keys fill separate fields, not the Reward object.
				case "BonusSC":
				{
					int bonusSC;
					if (int.TryParse(pair[1], out bonusSC))
					{
						this._bonusSC = bonusSC;
						Debug.Log("[Set Push Notification Reward] - Bonus SC" + this._bonusSC);
					}
					break;
				}
				case "BonusHC":
				{
					int bonusHC;
					if (int.TryParse(pair[1], out bonusHC))
					{
						this._bonusHC = bonusHC;
						Debug.Log("[Set Push Notification Reward] - Bonus HC" + this._bonusHC);
					}
					break;
				}
				case "BonusXp":
				{
					int bonusXp;
					if (int.TryParse(pair[1], out bonusXp))
					{
						this._bonusXp = bonusXp;
						Debug.Log("[Set Push Notification Reward] - Bonus XP" + this._bonusXp);
					}
					break;
				}
				case "ShowText":
				{
					// The text is taken as-is, including any further colons.
					this._popupText = pair[1];
					break;
				}
				}
			}
		}
	}
}
