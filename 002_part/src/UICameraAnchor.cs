/*
 * Cameras are resolved on enable, and each late update then reprojects the element through them.
 */
using UnityEngine;

[AddComponentMenu("Utils/UI Camera Anchor"), ExecuteInEditMode]
public class UICameraAnchor : MonoBehaviour
{
	public Camera _mainCamera;
	public Camera _uiCamera;
	public Transform _anchor;
	public float depth = 1000f;
	
	private Transform _transform;

	public Transform Anchor
	{
		set
		{
			_anchor = value;
		}
		get
		{
			return _anchor;
		}
	}

	void Awake()
	{
		_transform = transform;
	}

	void OnEnable()
	{
		if (_mainCamera == null)
		{
			// This falls back only when no camera was set in the inspector; if one is still null,
			// LateUpdate does nothing.
			_mainCamera = Camera.mainCamera;
			if (_mainCamera == null)
			{
				Debug.LogError("Missing main camera", this);
			}
		}

		if (_uiCamera == null)
		{
			_uiCamera = UIManager.mainCamera;
			if (_uiCamera == null)
			{
				Debug.LogError("Missing UI camera", this);
			}
		}
	}

	/// <summary>
	/// This runs after every Update, so any anchor movement from this frame is already applied.
	/// </summary>
	void LateUpdate()
	{
		if (_mainCamera != null && _uiCamera != null)
		{
			if (_anchor != null)
			{
				Vector3 pos = _mainCamera.WorldToViewportPoint(_anchor.position);
				// Viewport z is the distance from the camera, so the element sits depth units
				// (1000 by default) in front of the UI camera.
				pos.z = depth;
				_transform.position = _uiCamera.ViewportToWorldPoint(pos);
			}
			else
			{
				Vector3 pos = _uiCamera.WorldToViewportPoint(_transform.position);
				pos.z = depth;
				_transform.position = _uiCamera.ViewportToWorldPoint(pos);
			}
		}
	}
}
