/*
 * Drives a performer balloon's display: slot, green and red lights indexed 0 to 5, an arrow turned
 * to an angle from _arrowAngles, a pooled disc image and a progress bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerformerBalloonControl : MonoBehaviour 
{
	private int _light;
	public GameObject _arrow;
	public GameObject _disc;
	
	public UIProgressBar _progBar;
	public List<GameObject> _greenLights;
	public List<GameObject> _redLights;
	public List<GameObject> _slotLights;
		
	public List<float> _arrowAngles;
	

	/// <summary>
	/// Each light list needs at least six entries.
	/// </summary>
	public void ResetLights()
	{
		for(int i = 0; i < 6; i++)
		{
			_greenLights[i].active = false;
			_redLights[i].active = false;
		}
	}
	
	public void SetArrowPosition(int pos)
	{
		_light = pos;
		// pos indexes _arrowAngles directly, and that value is the z rotation in degrees.
		_arrow.transform.localEulerAngles = new Vector3(0f, 0f, _arrowAngles[_light]);
	}
	
	public void EnableGreenLight(int nSlot)
	{
		_greenLights[nSlot].active = true;
		_redLights[nSlot].active = false;
	}
	
	/// <summary>
	/// num 3 lights slots 0–2; num 0 or less lights none; 6 or more lights all.
	/// </summary>
	public void SetNumEnabledSlots(int num)
	{
		ResetLights();
		//enable slots from start
		for(int i = 0; i < 6; i++)
		{
			if(i < num)
				_slotLights[i].active = true;
			else
				_slotLights[i].active = false;
		}
	}
	
	public void SetDiscTexture(GameObject imagePrefab)
	{
		// Only the first child goes back to the pool before the new image is acquired.
		if(_disc.transform.childCount != 0)
		{
			GameObject child = _disc.transform.GetChild(0).gameObject;
			GameObjectPool.Instance.Release(child);
		}
		GameObject trueDisc = GameObjectPool.Instance.Acquire(imagePrefab);
		trueDisc.transform.localPosition = Vector3.zero;
		Utils.SetParent(trueDisc.transform, _disc.transform);
	}
	
	public void UpdateProgressBar(float percent)
	{
		_progBar.Value = percent;	
	}
}
