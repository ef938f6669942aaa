/*
 * Finds the one scene instance on first access and caches it until destroyed, and shows, hides or
 * relabels the load screen object it points at.
 */
using UnityEngine;

/// <summary>
/// The loading screen. It lives from the first level on, so it survives level loads.
/// </summary>
[AddComponentMenu("UIHandlers/Progress Control")]
public class ProgressControl : MonoBehaviour
{
	private static ProgressControl _instance;

	public static ProgressControl Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ProgressControl)) as ProgressControl;
			}

			return _instance;
		}
	}

	public LoadScreenHandler _loadScreen;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	public string StatusText
	{
		get { return _loadScreen.StatusText.Text; }
		set { _loadScreen.StatusText.Text = value; }
	}

	/// <summary>
	/// _loadScreen must be assigned; each member here reads it without a null check.
	/// </summary>
	public void ShowProgressScreen()
	{
		_loadScreen.gameObject.SetActiveRecursively(true);
	}

	public void ShowProgressScreen(string status)
	{
		ShowProgressScreen();
		StatusText = status;
	}

	public void HideProgressScreen()
	{
		_loadScreen.gameObject.SetActiveRecursively(false);
	}
}
