/*
 * Carries one pointer update through a chain of IPointerEventHandler components, with each
 * dispatcher passing the same event on by reference.
 */
using UnityEngine;

public struct PointerEvent
{
    public enum Type { NoChange, Move, Press, Drag, Tap, Release };

    public int Id;
    public Type EventType;
    public Collider PressedCollider;
    public bool HasHit;
    public RaycastHit HitInfo;
    public Ray TestRay;
    public Vector3 DevicePosition;
    public bool IsFiltered;

    public void DispatchTo(GameObject go)
    {
        // GetComponents also returns disabled components, so their handlers are called too.
        // Handlers run in component order, and changes each handler makes are visible to the next
        // one and to the caller.
        Component[] components = go.GetComponents<Component>();
        foreach (Component component in components)
        {
            IPointerEventHandler pointerEventHandler = component as IPointerEventHandler;
            if (pointerEventHandler != null)
                pointerEventHandler.OnPointerEvent(ref this);
        }
    }
}
