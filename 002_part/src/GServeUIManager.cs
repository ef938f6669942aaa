/// <summary>
/// The service's popups (through PopupManager), shown by GServeCustomNotificationHandler.
/// </summary>
public class GServeUIManager
{
	private static GServeUIManager _instance;

	public static GServeUIManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GServeUIManager();
			return _instance;
		}
	}

	public void ShowUpdateAvailablePopup()
	{
		ShowPopup("New update is available!", "The game you currently have installed is not up to date!");
	}

	public void ShowPrimaryUserChangedPopup()
	{
		ShowPopup("Account Changed!", "Your active account has changed.");
	}

	public void ShowSessionInvalidPopup()
	{
		ShowPopup("Session Invalid!", "Your account has been used on another device.");
	}

	private void ShowPopup(string title, string message)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = "OK";
		popup.ButtonOneScriptToInvoke = PopupManager.Instance;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
	}
}
