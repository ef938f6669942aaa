using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the device touches into PointerEvents for the world. A touch is cast from the main camera
/// into the colliders; its Press goes to the object hit, and its later events (NoChange, Drag, then
/// Tap or Release) go to the object it pressed, so a drag stays with what it grabbed. A touch that
/// moved further than _dragThreshold pixels ends with Release, otherwise with Tap.
/// </summary>
[AddComponentMenu("Control/Non UI hit manager")]
public class NonUIHitManager : MonoBehaviour
{
    private static NonUIHitManager _instance;

    public float _dragThreshold = 10.0f;

    private class Pointer
    {
        public Collider PressedCollider;
        public Vector3 PressPosition;
        public bool Dragging;
    }

    private Dictionary<int, Pointer> _pointers = new Dictionary<int, Pointer>();

    public static NonUIHitManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NonUIHitManager)) as NonUIHitManager;
            }

            return _instance;
        }
    }

    // While set, new touches are ignored; touches already pressed still end.
    public bool BlockInput { get; set; }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            PointerEvent pointerEvent = new PointerEvent();
            pointerEvent.Id = touch.fingerId;
            pointerEvent.DevicePosition = new Vector3(touch.position.x, touch.position.y, 0);
            pointerEvent.TestRay = cam.ScreenPointToRay(pointerEvent.DevicePosition);
            pointerEvent.HasHit = Physics.Raycast(pointerEvent.TestRay, out pointerEvent.HitInfo);

            Pointer pointer;
            if (touch.phase == TouchPhase.Began)
            {
                if (BlockInput)
                {
                    continue;
                }

                pointer = new Pointer();
                pointer.PressedCollider = pointerEvent.HasHit ? pointerEvent.HitInfo.collider : null;
                pointer.PressPosition = pointerEvent.DevicePosition;
                _pointers[touch.fingerId] = pointer;

                pointerEvent.EventType = PointerEvent.Type.Press;
            }
            else
            {
                if (!_pointers.TryGetValue(touch.fingerId, out pointer))
                {
                    continue;
                }

                if (Vector3.Distance(pointer.PressPosition, pointerEvent.DevicePosition) > _dragThreshold)
                {
                    pointer.Dragging = true;
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    pointerEvent.EventType = (pointer.Dragging || touch.phase == TouchPhase.Canceled) ? PointerEvent.Type.Release : PointerEvent.Type.Tap;
                    _pointers.Remove(touch.fingerId);
                }
                else
                {
                    pointerEvent.EventType = (pointer.Dragging && touch.phase == TouchPhase.Moved) ? PointerEvent.Type.Drag : PointerEvent.Type.NoChange;
                }
            }

            pointerEvent.PressedCollider = pointer.PressedCollider;
            // A tap made while another finger is down belongs to a gesture, not to the object.
            pointerEvent.IsFiltered = Input.touchCount > 1;

            if (pointer.PressedCollider != null)
            {
                pointerEvent.DispatchTo(pointer.PressedCollider.gameObject);
            }
        }
    }
}
