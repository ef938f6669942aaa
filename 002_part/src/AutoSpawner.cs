/*
 * In Awake, clones the assigned prefab, parents it under this object through Utils.SetParent and
 * renames it to _name; with no prefab it logs an error and spawns nothing.
 */
using UnityEngine;

/// <summary>
/// Automatically spawn a prefab on game start.
/// </summary>

[AddComponentMenu("Utils/Auto Spawner")]
public class AutoSpawner : MonoBehaviour
{
	public GameObject _prefab;
	public string _name;
	GameObject _spawned;

	//--------------------------------------------------------------------------
	public void Awake()
	{
		if (_prefab == null)
		{
			Debug.LogError("Missing prefab", this);
			return;
		}

		_spawned = GameObject.Instantiate(_prefab) as GameObject;
		Utils.SetParent(_spawned.transform, transform);
		_spawned.name = _name;
	}
}
