/*
 * Coloured marker for one footprint cell during placement. SetState either deactivates the marker
 * or shows it tinted with the valid or invalid colour. Pointer events that hit its collider are
 * passed on to InputTarget, so presses on a marker reach the placing controller.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[AddComponentMenu("Grid System/Visual Tile")]
public class TileVisual : MonoBehaviour, IPointerEventHandler
{
	public enum State
	{
		Hidden,
		Valid,
		Invalid
	}

	public Color _validColor;
	public Color _invalidColor;
	
	protected SpriteRoot _sprite;

	private void Awake()
	{
		_sprite = GetComponent<SpriteRoot>();
		if (_sprite == null)
		{
			Debug.LogError("Missing sprite component", this);
		}
	}
	
    public MonoBehaviour InputTarget
    {
        get;
        set;
    }
    
    public void OnPointerEvent(ref PointerEvent pointerEvent)
    {
        // Unity's object test is false both when the target is unassigned and when it has been
        // destroyed.
        if (InputTarget)
        {
            pointerEvent.DispatchTo(InputTarget.gameObject);
        }
    }
    
	public void SetState(State state)
	{
		switch (state)
		{
		case State.Hidden:
		{
			// Hidden deactivates the whole GameObject, so a hidden marker also stops receiving
			// pointer events.
			gameObject.active = false;
			break;
		}
		
		case State.Valid:
		{
			gameObject.active = true;
			_sprite.SetColor(_validColor);
			break;
		}
		
		case State.Invalid:
		{
			gameObject.active = true;
			_sprite.SetColor(_invalidColor);
			break;
		}
		}
	}
}
