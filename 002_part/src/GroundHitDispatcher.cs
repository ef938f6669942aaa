/*
 * Passes every pointer event that reaches this object straight to the camera, so touching the
 * ground only pans and zooms the view.
 */
using UnityEngine;

[AddComponentMenu("Control/Ground hit dispatcher")]
public class GroundHitDispatcher : MonoBehaviour, IPointerEventHandler
{
    public Camera _camera;

    void Awake()
    {
        if (_camera == null)
        {
            _camera = Camera.mainCamera;
            if (_camera == null)
                Debug.LogWarning("Missing camera", this);
        }
    }

    public void OnPointerEvent(ref PointerEvent pointerEvent)
    {
        pointerEvent.DispatchTo(_camera.gameObject);
    }
}
