/*
 * Holds one scene's placeable GameObjects and its grid bounds, and saves both to a SaveObject
 * under "Placeables" and "CurrentBounds" and loads them back. Load appends to the existing list
 * and then updates the per-category counts in SceneManager, while Clear destroys every placeable
 * and resets the bounds. The lookups scan the list in order and match by PrefabName, by
 * BehaviorBase category or by component type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Details of a scene.
/// </summary>
public class Scene {
  private List<GameObject> _placeableObjects;
  private GridBounds _currentBounds;

  // ====================================================================
  public Scene() { 
    _placeableObjects = new List<GameObject>();
    // Default bounds for a new scene, kept until Load or the setter replaces them.
    _currentBounds = new GridBounds(16,16,32,32);
  }

  // ====================================================================
  public ICollection<GameObject> PlaceableObjects {
    get {
      return _placeableObjects;
    }
  }

  // ====================================================================
  public GridBounds CurrentBounds {
    get {
      return _currentBounds;
    }
    set {
      _currentBounds = value;
    }
  }

  // ====================================================================
  public void Save(SaveObject saveObject, SaveDocument doc) {
    SaveArray placeablesSave = new SaveArray();

    foreach (GameObject gobj in PlaceableObjects) {
      // Objects are saved in list order, and Load reads them back in that same order.
      placeablesSave.Add(SaveUtils.SaveGameObject(gobj, doc));
    }

    saveObject["Placeables"] = placeablesSave;

    // Save Bounds
    SaveArray boundsSave = new SaveArray();
    // The four numbers go in the fixed order X, Y, Width, Height, because Load reads them back by
    // index 0 to 3.
    boundsSave.Add(new SaveNumber(_currentBounds.X));
    boundsSave.Add(new SaveNumber(_currentBounds.Y));
    boundsSave.Add(new SaveNumber(_currentBounds.Width));
    boundsSave.Add(new SaveNumber(_currentBounds.Height));

    saveObject["CurrentBounds"] = boundsSave;
  }

  // =====================================================================
  public void Clear() {
    // Destroy placeables
    foreach (GameObject gobj in PlaceableObjects) {
      Object.Destroy(gobj);
    }
    // Unity defers Destroy to the end of the frame, so the list is emptied here rather than inside
    // the loop, which must not change the list it walks.
    PlaceableObjects.Clear();

    _currentBounds = new GridBounds(false);
  }

  // ===================================================================
  public void Load(SaveObject saveObject, SaveDocument doc) {
    // Load Placeables
    SaveArray placeablesSave = saveObject["Placeables"] as SaveArray;

    foreach (SaveValue sv in placeablesSave) {
      GameObject go = SaveUtils.LoadGameObject(sv, doc);
      // Saved entries that LoadGameObject returns null for are skipped, so the loaded list can be
      // shorter than the saved array.
      if (go != null) {
        _placeableObjects.Add(go);
      }
    }

    SaveArray boundsSave = saveObject["CurrentBounds"] as SaveArray;
    _currentBounds = new GridBounds(false);
    _currentBounds.X = (int) boundsSave[0];
    _currentBounds.Y = (int) boundsSave[1];
    _currentBounds.Width = (int) boundsSave[2];
    _currentBounds.Height = (int) boundsSave[3];

    // Update number of placeables scrolling menu
    for(int i = 0; i < SceneManager.Instance.NumberOfPlaceablesByCategory.Count; i++)
    {
      // Each category's count is recounted from the loaded objects. For example, two placeables
      // whose BehaviorBase.Category is "VendingStands" set that entry to 2.
      int numberOfPlaceablesByCategory = GetNumberOfPlaceablesByCategory(SceneManager.Instance.NumberOfPlaceablesByCategory[i].category);
      SceneManager.Instance.NumberOfPlaceablesByCategory[i].numberOfPlaceable = numberOfPlaceablesByCategory;
    }
  }

  // ====================================================================
  public void BroadcastMessage(string methodName) {
    foreach (GameObject gobj in PlaceableObjects) {
      // With DontRequireReceiver, objects that lack the method are passed over without an error.
      gobj.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }
  }

  // ===================================================================
  public void BroadcastMessage(string methodName, object parameter) {
    foreach (GameObject gobj in PlaceableObjects) {
      gobj.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
    }
  }

  // =====================================================================
  public IEnumerable<GameObject> EnumeratePlaceables(string prefabName) {
    foreach (GameObject placeableObj in PlaceableObjects) {
      PrefabName pn = placeableObj.GetComponent<PrefabName>();
      // This runs lazily over the live list, so removing placeables during the enumeration would
      // throw; the upgrade path copies it into a List first.
      if (pn != null && pn.Name == prefabName) {
        yield return placeableObj;
      }
    }
  }

  // =====================================================================
  public GameObject GetPlaceableByPrefab(string prefabName) {
    foreach (GameObject placeableObj in PlaceableObjects) {
      PrefabName pn = placeableObj.GetComponent<PrefabName>();
      if (pn != null && pn.Name == prefabName) {
        return placeableObj;
      }
    }
    return null;
  }

  // =====================================================================
  public int GetNumberOfPlaceablesByCategory(string category) {
      
  	  int numberOfPlaceable = 0;
  	  foreach (GameObject placeableObj in PlaceableObjects) {
          BehaviorBase behaviorBase = placeableObj.GetComponent<BehaviorBase>(); 
          // Objects without a BehaviorBase are not counted, and the category must match exactly.
          if( behaviorBase != null && behaviorBase.Category.Equals(category) )
  		  {
              numberOfPlaceable++;
  		  }
  	  }
   
      return numberOfPlaceable;
  }

  // =====================================================================
  public T GetPlaceableByComponent<T>() where T : Component {
    foreach (GameObject placeableObj in PlaceableObjects) {
      T comp = placeableObj.GetComponent<T>();
      // The first object carrying T wins and later ones are ignored; the result is null when none
      // has it.
      if (comp != null) {
        return comp;
      }
    }
    return null;
  }
}

[System.Serializable]
public class LimitPlaceable {
  public string category;
  public int numberOfPlaceable;
  public string name = "Limit Placeable";
}
