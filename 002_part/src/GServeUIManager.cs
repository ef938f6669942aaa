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

	// Its button opens the store page of the new version.
	public void ShowUpdateAvailablePopup()
	{
		ShowPopup("New update is available!", "The game you currently have installed is not up to date!", "Update",
			GServeManager.Instance, "OpenUpdatePage");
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
		ShowPopup(title, message, "OK", PopupManager.Instance, "ClosePopup");
	}

	private void ShowPopup(string title, string message, string label, UnityEngine.MonoBehaviour script, string method)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = 0;
		popup.Title = title;
		popup.Message = message;
		popup.ButtonOneLabel = label;
		popup.ButtonOneScriptToInvoke = script;
		popup.ButtonOneMethodToInvoke = method;
		popup.IconOneID = 0;
		PopupManager.Instance.ShowPopup(popup);
	}
}
