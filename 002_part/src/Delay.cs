/*
 * Turns on the object's particle emission once DelayFactor seconds have passed; if IsLastToDestroy
 * is set, it also destroys the parent ten seconds later.
 */
using UnityEngine;

public class Delay : MonoBehaviour
{
    public float DelayFactor;
    public bool IsLastToDestroy;

    private float GameTime;

    void Awake() {
		particleEmitter.emit = false;
	}

	void Update () {
		GameTime += Time.deltaTime;
		if(GameTime>=DelayFactor) {
			particleEmitter.emit = true;

			if (IsLastToDestroy) {
				Transform rootTransform = gameObject.transform.parent;
				Destroy(rootTransform.gameObject, 10);
			}
		}
	}
}
