/*
 * Makes sure a LocaleManager exists by instantiating its prefab when none is found. Only when it
 * did the spawning does it load the "EN" database in Start. It then destroys its own GameObject
 * one frame later.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Locale/Locale Manager Spawner")]
public class LocaleManagerSpawner : MonoBehaviour {

	public GameObject _localeManagerPrefab;
	
	private bool _spawned;
	
	private void Awake() {
		_spawned = false;
		
		if( LocaleManager.Instance == null ) {
			GameObject.Instantiate( _localeManagerPrefab );
			_spawned = true;
		}
	}
	
	private IEnumerator Start() {
		
		if( _spawned) {
			LocaleManager.Instance.LoadDatabase( "EN" );
		}
		
		yield return null;
		
		GameObject.Destroy( gameObject );
	}
	
}
