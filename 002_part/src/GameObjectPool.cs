/*
 * Reuses game objects per prefab so they need not be instantiated and destroyed repeatedly. Each
 * prefab maps to a Pool whose stack holds inactive free instances parented under the pool. Acquire
 * pops one, or instantiates when the stack is empty, and records it in _objects; Release or
 * ReleaseRecursive push it back and deactivate it. Initial pools are filled in Awake and
 * deactivated on the first Update. The pool survives level loads, and after each load every object
 * still on loan is destroyed and the free ones are deactivated again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Utils/Game Object Pool")]
public class GameObjectPool : MonoBehaviour
{
    public void Awake()
    {
        // The pool and its free children persist across scene loads.
        DontDestroyOnLoad(gameObject);

        foreach (InitialPool pool in _initialPools)
        {
            Pool p = new Pool();
            p.IsInitial = true;
            p.Prefab = pool.Prefab;
            _pools.Add(pool.Prefab, p);

            // Created objects stay active until the first Update deactivates them.
            for (int i = 0; i < pool.Count; ++i)
            {
                GameObject go = Instantiate(pool.Prefab) as GameObject;
                DontDestroyOnLoad(go);
                go.transform.parent = transform;
                p.FreeStack.Push(go);
            }
        }

        _initialized = false;
    }

    /// <summary>
    /// Deactivation waits for the first Update, after Awake has filled every initial pool.
    /// </summary>
    public void Update()
    {
        if (!_initialized)
        {
            foreach (var pool in _pools.Values)
            {
                foreach (var obj in pool.FreeStack)
                {
                    obj.SetActiveRecursively(false);
                }
            }

            _initialized = true;
        }
    }

    public GameObject Acquire(GameObject prefab)
    {
        Pool pool;
        // Unknown prefabs get a pool on demand, marked not initial, so ClearCache(true) can remove
        // it.
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new Pool();
            pool.Prefab = prefab;
            _pools.Add(prefab, pool);
        }

        if (pool.FreeStack.Count == 0)
        {
            // A fresh instance keeps the prefab's own transform and is active; it is still
            // recorded so Release can return it.
            GameObject newObject = Instantiate(prefab) as GameObject;
            DontDestroyOnLoad(newObject);
            _objects.Add(newObject, pool);
            return newObject;
        }
        else
        {
            GameObject go = pool.FreeStack.Pop();
            go.transform.parent = null;
            // A reused instance is reset to the prefab's local transform, which acts as world
            // values because its parent was just cleared.
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
            go.transform.localScale = prefab.transform.localScale;
            _objects.Add(go, pool);
            go.SetActiveRecursively(true);
            return go;
        }
    }

    public void Release(GameObject go)
    {
        Pool pool;
        // Objects not handed out by Acquire, or already released, are ignored, so a second Release
        // does nothing.
        if (!_objects.TryGetValue(go, out pool))
        {
            // This object does not currently exist in the pool
            return;
        }

        _objects.Remove(go);
        pool.FreeStack.Push(go);
        go.transform.parent = transform;
        go.SetActiveRecursively(false);
    }

    /// <summary>
    /// Returns the object and every acquired descendant in one pass; descendants that are not
    /// pooled stay attached and are deactivated with their pooled ancestor.
    /// </summary>
    public void ReleaseRecursive(GameObject go)
    {
        Pool pool;
        if (!_objects.TryGetValue(go, out pool))
        {
            // This object does not currently exist in the pool
            return;
        }

        _collect.Clear();
        RecurseChildren(go);

        // Every collected object is reparented before any is deactivated, so deactivating one
        // cannot reach a pooled descendant still under it.
        foreach (var child in _collect)
        {
            child.transform.parent = transform;
        }

        foreach (var child in _collect)
        {
            child.SetActiveRecursively(false);
            _objects.Remove(child);
        }
    }

    /// <summary>
    /// Depth-first: descendants are pushed onto their free stacks before their ancestor.
    /// </summary>
    void RecurseChildren(GameObject go)
    {
        foreach (Transform child in go.transform)
        {
            RecurseChildren(child.gameObject);
        }

        Pool pool;
        if (!_objects.TryGetValue(go, out pool))
        {
            // This object does not currently exist in the pool
            return;
        }

        _collect.Add(go);
        pool.FreeStack.Push(go);
    }

    private class Pool
    {
        public GameObject Prefab;
        public Stack<GameObject> FreeStack = new Stack<GameObject>(50);
        public bool IsInitial;
    }

    /// <summary>
    /// Destroys every object still on loan; used after a level load.
    /// </summary>
    private void DestroyAcquiredObjects()
    {
        foreach (KeyValuePair<GameObject, Pool> kv in _objects)
        {
            DestroyImmediate(kv.Key);
        }

        _objects.Clear();
    }

    private void DisablePoolObjects()
    {
        foreach (var kv in _pools)
        {
            foreach (GameObject o in kv.Value.FreeStack)
            {
                o.SetActiveRecursively(false);
            }
        }
    }


    [ContextMenu("Clear Cache")]
    public void ClearCache()
    {
        ClearCache(true);
    }

    /// <summary>
    /// Destroys free instances and removes their pools; with keepInitial true, pools from
    /// _initialPools are kept. Objects on loan are untouched and stay in _objects.
    /// </summary>
    public void ClearCache(bool keepInitial)
    {
        var clearKeys = new List<GameObject>();

        foreach (var kv in _pools)
        {
            if (keepInitial && kv.Value.IsInitial)
            {
                continue;
            }

            foreach (GameObject o in kv.Value.FreeStack)
            {
                DestroyImmediate(o);
            }

            kv.Value.FreeStack.Clear();
            clearKeys.Add(kv.Key);
        }

        foreach (var key in clearKeys)
        {
            _pools.Remove(key);
        }
    }

    private Dictionary<GameObject, Pool> _pools = new Dictionary<GameObject, Pool>(20);
    private Dictionary<GameObject, Pool> _objects = new Dictionary<GameObject, Pool>(100);
    private List<GameObject> _collect = new List<GameObject>(50);
    private bool _initialized;

    private static GameObjectPool _instance = null;

    public static GameObjectPool Instance
    {
        get
        {
            if (_instance == null)
            {
                // Looked up once and cached; OnDestroy clears it again.
                _instance = FindObjectOfType(typeof(GameObjectPool)) as GameObjectPool;
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void OnLevelWasLoaded(Int32 level)
    {
        // Skipped until the first Update has run.
        if (_initialized)
        {
            DestroyAcquiredObjects();
            DisablePoolObjects();
        }
    }

	#region InitialPool Class

	[System.Serializable]
    public class InitialPool
    {
        public GameObject Prefab
        {
            get { return _prefab; }
        }

        public int Count
        {
            get { return _count; }
        }

        [SerializeField]
        public GameObject _prefab;

        [SerializeField]
        public int _count;
    }
    #endregion

    [SerializeField]
    public InitialPool[] _initialPools;
}
