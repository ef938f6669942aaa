/*
 * Plays a one-shot clip for several placeable events, such as placement, taps while building,
 * producing or harvesting, and removal. Each handler that makes a sound first checks that its clip
 * is assigned and that GameManager.Instance.SFXEnabled is true. It then destroys one existing
 * object named "One shot audio", the temporary object AudioSource.PlayClipAtPoint creates, before
 * playing its own clip at the main camera's position.
 */
using UnityEngine;

[AddComponentMenu("SFX/Placeable SFX")]
public class PlaceableSFX : MonoBehaviour {

    /// <summary>
    /// Clips chosen by the event handlers; leaving one unassigned silences that event.
    /// _building_sound serves both OnTapWhileBuilding and OnBuildingStarted.
    /// </summary>
    public AudioClip _building_sound;
    public AudioClip _placedSound;
    public AudioClip _producingSound;
    public AudioClip _sellSound;
    public AudioClip _tapSequentialHarvest;
    public AudioClip _startSequentialHarvest;
    public AudioClip _tapHarvest;

	void Awake () {
	}

    private void OnPlacingStart()
    {
        
    }

    private void OnPlaceableIntersect()
    {
    }

    private void OnPlaceableSeparate()
    {
       
    }

    private void OnRotation(Placeable.RotateAngle angle)
    {
        

    }

    private void OnPlacingEnd(PlacingController.Action action)
    {
        

    }

    private void OnReady()
    {
        // Destroying the earlier one-shot object cuts off a clip still playing from any script, so
        // sounds don't stack; GameObject.Find returns at most one match, so only one earlier clip
        // is removed per call.
        if (_placedSound && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            // Camera.main is dereferenced directly, so a camera tagged MainCamera must exist when
            // this runs.
            AudioSource.PlayClipAtPoint(_placedSound, Camera.main.transform.position);
        }
    }

    private void OnTapWhileBuilding()
    {
        if (_building_sound && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_building_sound, Camera.main.transform.position);
        }
    }

    private void OnTapWhileProducing()
    {
        if (_producingSound && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_producingSound, Camera.main.transform.position);
        }
    }

    private void OnTapHarvest()
    {
        if (_tapHarvest && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_tapHarvest, Camera.main.transform.position);
        }
    }

    private void OnTapSequentialHarvest()
    {
        if (_tapSequentialHarvest && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_tapSequentialHarvest, Camera.main.transform.position);
        }
    }

    private void OnStartSequentialHarvest()
    {
        if (_startSequentialHarvest && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_startSequentialHarvest, Camera.main.transform.position);
        }
    }

    private void OnRemovePlacing(){
        if (_sellSound && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_sellSound, Camera.main.transform.position);
        }
    }


    private void OnBuildingStarted()
    {
        if (_building_sound && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_building_sound, Camera.main.transform.position);
        }
    }

    private void OnBuildingProgress(float progress)
    {
        
    }

    private void OnBuildingCompleted()
    {
        
    }

    private void OnWaitingRepairProgress()
    {
        
    }

    private void OnRepairProgress(float progress)
    {
        
    }

    private void OnRepairCompleted()
    {
        
    }

}
