/*
 * Shows an averaged frame rate in the object's SpriteText, refreshed every updateInterval seconds
 * and colored by speed.
 */
using System;

using UnityEngine;

public class FPS : MonoBehaviour
{	
    public float updateInterval = 0.5F;
    private float accum   = 0; // FPS accumulated over the interval
    private int   frames  = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private SpriteText fpsText;

    void Start()
	{
		fpsText = gameObject.GetComponent<SpriteText>();
		// Without a SpriteText the component disables itself, so Update never runs.
		if(!fpsText)
		{
			Debug.Log("UtilityFramesPerSecond needs a SpriteText component!");
			enabled = false;
			return;
		}

        timeleft = updateInterval;
    }

    void Update()
	{
        timeleft -= Time.deltaTime;
        // Per-frame rate scaled by timeScale; at deltaTime 0.02 and timeScale 1 this adds 50.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
        if( timeleft <= 0.0 )
		{
			// Mean of the per-frame rates since the last refresh, not frames divided by elapsed
			// time.
			float fps = accum/frames;
			string format = System.String.Format("FPS: {0:F2}",fps);
			fpsText.Text = format;
			 
			// Below 10 is red, 10 to under 30 is yellow, 30 and above is green.
			if(fps < 10)
				fpsText.SetColor(Color.red);
			else if(fps < 30)
				fpsText.SetColor(Color.yellow);
			else
				fpsText.SetColor(Color.green);
				
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
        }
    }
}
