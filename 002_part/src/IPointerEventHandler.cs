public interface IPointerEventHandler
{
    void OnPointerEvent(ref PointerEvent pointerEvent);
}
