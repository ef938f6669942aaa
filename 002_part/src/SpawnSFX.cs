/*
 * Plays the assigned spawn clip once when the object starts, if SFX are enabled, after stopping
 * one earlier one-shot clip.
 */
using UnityEngine;

public class SpawnSFX : MonoBehaviour {

    public AudioClip _spawnSFX;

	// Use this for initialization
	void Start () {
        if (_spawnSFX && GameManager.Instance.SFXEnabled)
        {
            Destroy(GameObject.Find("One shot audio"));
            AudioSource.PlayClipAtPoint(_spawnSFX, Camera.main.transform.position);
        }
	}

}
