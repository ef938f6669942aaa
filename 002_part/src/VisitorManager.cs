/*
 * Keeps the number of wandering visitors in step with the total attraction of placed objects. A
 * coroutine started in Start recomputes the target every period and spawns or removes at most one
 * visitor per check, so the population moves one step at a time. Visitors are instantiated as
 * children of this object, and RemoveVisitor chooses among those children.
 */
using UnityEngine;
using System.Collections;

public class VisitorManager : MonoBehaviour {

    public GameObject[] _visitorsPrefab;
   
    /// <summary>
    /// Read once when Start launches the coroutine; changing it later does not alter the interval.
    /// </summary>
    public float _checkPeriod = 2f;

    int _desiredVisitors;
    /// <summary>
    /// Counts visitors spawned minus those removed; it drops as soon as Kill is called, before the
    /// fade-out finishes.
    /// </summary>
    int _numOfVisitors;

	// Use this for initialization
	void Start () {
        StartCoroutine(CheckVisitors(_checkPeriod));
	}

    IEnumerator CheckVisitors(float checkInterval)
    {
        while (true)
        {
            _desiredVisitors = ComputeVisitorAttraction();

            // Example: a target of 5 with 2 visitors takes three checks, about 6 seconds with the
            // default 2-second period.
            if (_numOfVisitors < _desiredVisitors)
            {
                SpawnRandomVisitor();
            }
            else if (_numOfVisitors > _desiredVisitors)
            {
                RemoveVisitor();
            }

            yield return new WaitForSeconds(checkInterval);
        }
    }
    
    public int ComputeVisitorAttraction()
    {
        int totalAttraction = 0;
        foreach (GameObject obj in SceneManager.Instance.PlaceableObjects)
        {
            VisitorAttractor visitorAttractor = obj.GetComponent<VisitorAttractor>();
            if (visitorAttractor != null)
            {
                totalAttraction += visitorAttractor.Attraction;
            }
        }

        return totalAttraction;
    }

    GameObject SpawnRandomVisitor()
    {
        // Integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can be
        // chosen.
        GameObject obj = (GameObject)Instantiate(_visitorsPrefab[Random.Range(0, _visitorsPrefab.GetLength(0))]);
        obj.transform.parent = transform;
        _numOfVisitors++;

        return obj;
    }

    void RemoveVisitor()
    {
        // Picks any child. The chosen visitor fades out over a second through Kill and is then
        // destroyed by its own Update.
        GameObject visitorObj = transform.GetChild(Random.Range(0, transform.childCount)).gameObject;
        _numOfVisitors--;

        Character visitor = visitorObj.GetComponentInChildren<Character>();
        visitor.Kill();
    }
}
