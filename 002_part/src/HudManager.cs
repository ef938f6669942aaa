using UnityEngine;

/// <summary>
/// The HUD: the player's coins, tickets, XP and level, and the buttons of the game's menus. The
/// buttons name their methods (below) in the HUD prefab.
/// </summary>
[AddComponentMenu("UIHandlers/Hud Manager")]
public class HudManager : MonoBehaviour
{
	private static HudManager _instance;

	public static HudManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(HudManager)) as HudManager;
			}

			return _instance;
		}
	}

	// Where flying rewards land.
	public GameObject _coinsObject;
	public GameObject _xpObject;
	public GameObject _hcObject;

	public SpriteText _coinsText;
	public SpriteText _xpText;
	public SpriteText _hcText;
	public SpriteText _levelText;

	public GameObject CoinsObject
	{
		get { return _coinsObject; }
	}

	public GameObject XpObject
	{
		get { return _xpObject; }
	}

	public GameObject HcObject
	{
		get { return _hcObject; }
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Update()
	{
		if (GameManager.Instance == null || GameManager.Instance.LocalPlayer == null)
		{
			return;
		}

		LocalPlayer player = GameManager.Instance.LocalPlayer;
		_coinsText.Text = player.SoftCurrency.ToString();
		_hcText.Text = player.HardCurrency.ToString();
		_xpText.Text = player.Xp.ToString();
		_levelText.Text = player.Level.ToString();
	}

	#region Buttons

	private void OpenShop()
	{
		SceneManager.Instance.OpenShopMenu();
	}

	private void GoToTicketOffice()
	{
		SceneManager.Instance.GoToTicketOffice();
	}

	private void OpenFriends()
	{
		SceneManager.Instance.OpenFriendsMenu();
	}

	private void OpenSocial()
	{
		SceneManager.Instance.OpenSocialMenu();
	}

	private void Redesign()
	{
		if (SceneManager.Instance.Redesigning)
		{
			SceneManager.Instance.ExitRedesign();
		}
		else
		{
			SceneManager.Instance.EnterRedesign();
		}
	}

	private void GoHome()
	{
		GameManager.Instance.LoadLocalScene();
	}

	private void OpenAbout()
	{
		PopupManager.Instance.ShowAbout();
	}

	private void ToggleSFX()
	{
		GameManager.Instance.SFXEnabled = !GameManager.Instance.SFXEnabled;
	}

	private void ToggleMusic()
	{
		GameManager.Instance.MusicEnabled = !GameManager.Instance.MusicEnabled;
	}

	private void TogglePushNotifications()
	{
		bool enable = !GameManager.Instance.PushNotificationsEnabled;
		GameManager.Instance.PushNotificationsEnabled = enable;
		CLocalNotification.ToggleEnable(enable);
		CPushNotification.ToggleEnable(enable);
	}

	#endregion
}
