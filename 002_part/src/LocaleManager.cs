using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strings of one language, read from the LangDatabase asset Resources/Languages/&lt;language&gt;.
/// It lives from the level that spawns it on.
/// </summary>
[AddComponentMenu("Locale/Locale Manager")]
public class LocaleManager : MonoBehaviour
{
	private static LocaleManager _instance;

	public static LocaleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LocaleManager)) as LocaleManager;
			}

			return _instance;
		}
	}

	private Dictionary<string, string> _strings = new Dictionary<string, string>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	public void LoadDatabase(string language)
	{
		LangDatabase database = Resources.Load("Languages/" + language) as LangDatabase;
		if (database == null)
		{
			Debug.LogError("Missing language database: " + language);
			return;
		}

		_strings.Clear();
		foreach (LocaleTextEntry entry in database.stringTable)
		{
			_strings[entry.key] = entry.text;
		}
	}

	/// <summary>
	/// A key with no string gives the key itself.
	/// </summary>
	public string GetString(string key)
	{
		string text;
		if (key != null && _strings.TryGetValue(key, out text))
		{
			return text;
		}

		return key;
	}
}
