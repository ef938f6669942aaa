/*
 * Converts game objects and common value types to and from save values. A game object is rebuilt
 * by loading its named prefab from Resources and passing each ISaveable component the object saved
 * under its type name, so save and load must agree on prefab and component type names. Vectors
 * become three-number arrays, enums become member names, and dates and time spans become numbers.
 */
using System;
using UnityEngine;

public static class SaveUtils
{
    // a saved game object: its prefab name plus one object per ISaveable component, keyed by the component's type name
    public static SaveValue SaveGameObject(GameObject gameObject, SaveDocument document)
    {
        SaveObject saveObject = new SaveObject();
        // The object must carry a PrefabName component naming a prefab under Resources/Prefabs, or
        // it cannot be loaded back.
        saveObject["Prefab"] = gameObject.GetComponent<PrefabName>().Name;
        SaveComponents(gameObject, saveObject, document);
        return saveObject;
    }

    public static GameObject LoadGameObject(SaveValue value, SaveDocument document)
    {
        SaveObject saveObject = (SaveObject)value;
        // The Prefab entry converts to a string through SaveValue's implicit operator; if the
        // prefab fails to load, null is returned and no component data is read.
        GameObject gameObject = InstantiatePrefab(saveObject["Prefab"]);
        if (gameObject == null)
        {
            return null;
        }

        LoadComponents(gameObject, saveObject, document);
        return gameObject;
    }

    public static void SaveComponents(GameObject gameObject, SaveObject saveObject, SaveDocument document)
    {
        foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
        {
            ISaveable saveable = component as ISaveable;
            if (saveable != null)
            {
                SaveObject componentObject = new SaveObject();
                saveable.Save(componentObject, document);
                // Components of the same type share one key, so the last one saved overwrites the
                // others.
                saveObject[component.GetType().Name] = componentObject;
            }
        }
    }

    // a component with nothing saved under its type name keeps its prefab state
    public static void LoadComponents(GameObject gameObject, SaveObject saveObject, SaveDocument document)
    {
        foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
        {
            ISaveable saveable = component as ISaveable;
            SaveObject componentObject = saveObject[component.GetType().Name] as SaveObject;
            if (saveable != null && componentObject != null)
            {
                saveable.Load(componentObject, document);
            }
        }
    }

    // placeable prefabs are the assets Resources/Prefabs/<prefab name>
    public static GameObject InstantiatePrefab(string name)
    {
        GameObject prefab = Resources.Load("Prefabs/" + name) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Prefab not found: " + name);
            return null;
        }

        return UnityEngine.Object.Instantiate(prefab) as GameObject;
    }

    public static SaveValue SaveVector3(Vector3 vector)
    {
        SaveArray array = new SaveArray();
        // Going through double keeps the float's value to about 15 significant digits, where a
        // direct float-to-decimal conversion keeps only 7.
        array.Add(new SaveNumber((decimal)(double)vector.x));
        array.Add(new SaveNumber((decimal)(double)vector.y));
        array.Add(new SaveNumber((decimal)(double)vector.z));
        return array;
    }

    public static Vector3 LoadVector3(SaveValue value)
    {
        SaveArray array = (SaveArray)value;
        return new Vector3((float)((SaveNumber)array[0]).Value, (float)((SaveNumber)array[1]).Value, (float)((SaveNumber)array[2]).Value);
    }

    public static SaveString SaveEnum<T>(T value)
    {
        return new SaveString(value.ToString());
    }

    // a string argument converts to SaveValue
    public static T LoadEnum<T>(SaveValue value)
    {
        // Enum.Parse throws for a name the enum no longer has, so renaming a member breaks older
        // saves.
        return (T)Enum.Parse(typeof(T), (string)value);
    }

    public static SaveNumber SaveDateTime(DateTime dateTime)
    {
        // ToBinary keeps the DateTime's Kind; a local time comes back from FromBinary in the
        // current time zone.
        return new SaveNumber(dateTime.ToBinary());
    }

    public static DateTime LoadDateTime(SaveValue value)
    {
        return DateTime.FromBinary((long)((SaveNumber)value).Value);
    }

    public static SaveNumber SaveTimeSpan(TimeSpan timeSpan)
    {
        return new SaveNumber(timeSpan.Ticks);
    }

    public static TimeSpan LoadTimeSpan(SaveValue value)
    {
        return new TimeSpan((long)((SaveNumber)value).Value);
    }
}
