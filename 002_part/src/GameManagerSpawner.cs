/*
 * Creates the persistent GameManager from a prefab when none exists, optionally loads the saved
 * session, then removes itself.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Game/Game Manager Spawner")]
public class GameManagerSpawner : MonoBehaviour
{
    public GameObject _gameManagerPrefab;
    public bool _loadGame;

    private void Awake()
    {
        _spawned = false;
        if (GameManager.Instance == null)
        {
            Instantiate(_gameManagerPrefab);

            _spawned = true;
        }
    }

    private bool _spawned;

    /// <summary>
    /// Only the spawner that created the manager triggers loading; it destroys itself one frame
    /// later.
    /// </summary>
    private IEnumerator Start()
    {
        if (_spawned && _loadGame)
            GameManager.Instance.TryLoadSession();
		
        yield return null;
		
        Destroy(gameObject);
    }
}
