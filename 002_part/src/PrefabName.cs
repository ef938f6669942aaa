/*
 * Holds a prefab name set in the inspector and logs a warning on enable when the name is null or
 * empty.
 */
using UnityEngine;

[AddComponentMenu("Utils/Prefab Name")]
public class PrefabName : MonoBehaviour
{
    public string Name
    {
        get { return _prefabName; }
    }

    [SerializeField]
    public string _prefabName;
    
    void OnEnable()
    {
        if (_prefabName == null ||
            _prefabName.Length == 0)
        {
            Debug.LogWarning("Empty prefab name", this);
        }
    }
}
