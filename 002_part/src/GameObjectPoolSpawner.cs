/*
 * Instantiates the pool prefab only if no pool exists yet, then destroys itself.
 */
using System;

using UnityEngine;

[AddComponentMenu("Utils/Game Object Pool Spawner")]
public class GameObjectPoolSpawner : MonoBehaviour
{
	private void Awake()
	{
		if (GameObjectPool.Instance == null)
		{
			Instantiate(_gameObjectPoolPrefab);
		}
		Destroy(gameObject);
	}

    [SerializeField]
    public GameObject _gameObjectPoolPrefab;
}
