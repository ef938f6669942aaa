/*
 * Holds a prefab reference assigned at runtime; the private field is not serialized by Unity.
 */
using UnityEngine;

[AddComponentMenu("Utils/Prefab Reference")]
public class PrefabReference : MonoBehaviour
{
    public GameObject Prefab 
    {
        get { return _prefab; }
        set { _prefab = value; }
    }

    GameObject _prefab;
}
