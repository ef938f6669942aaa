/*
 * Sends taps that hit a grid tile to that tile's placeable object, then passes every event to the
 * camera. This way placed objects can react to taps while the camera still pans and zooms.
 */
using UnityEngine;

[AddComponentMenu("Control/Grid hit dispatcher")]
[RequireComponent(typeof(Grid))]
public class GridHitDispatcher : MonoBehaviour, IPointerEventHandler
{
    public Camera _camera;
    private Grid _grid;

    void Awake()
    {
        if (_camera == null)
        {
            _camera = Camera.mainCamera;
            if (_camera == null)
                Debug.LogError("Missing camera", this);
        }

        _grid = GetComponent<Grid>();
    }

    public void OnPointerEvent(ref PointerEvent pointerEvent)
    {
        if (pointerEvent.EventType == PointerEvent.Type.Tap && pointerEvent.HasHit)
        {
            // The handler on the placeable runs before the camera's handler, so changes it makes
            // to the event are visible to the camera.
            Tile tile = _grid.GetTileAtWorldPosition(pointerEvent.HitInfo.point);

            if (tile != null && tile.Placeable != null)
                pointerEvent.DispatchTo(tile.Placeable.gameObject);
        }

        // Every event reaches the camera, whether it is a tap or not and whether or not a tile was
        // found.
        pointerEvent.DispatchTo(_camera.gameObject);
    }
}
