/*
 * Asset holding the localized strings as an array of key and text pairs.
 */
using UnityEngine;

[System.Serializable]
public class LocaleTextEntry
{
	public string key;
	public string text;
}

public class LangDatabase : ScriptableObject {

	public LocaleTextEntry[] stringTable;

}
