using UnityEngine; 

/// <summary>
/// Placeable animated child.
/// </summary>
public class PlaceableAnimatedChild : MonoBehaviour
{
	/// <summary>
	/// The animation alignment.
	/// </summary>
	public enum ChildAlignment
	{
		MIDDLE,
		LEFT,
		RIGHT
	}
	
	// animation alignment
	public ChildAlignment _alignment;
	// does this animated child's parent positive/negative offset affect it?
	public bool _doesNotFlip;
	// original x offset
	private float _originalXOffset;
	
	// is this child synced to the parent
	public bool _syncAnimations;
	// the current frame
	private int _curFrame;
	// animation component
	private Animation _anim;
	// PackedSprite
	private PackedSprite _spriteAnim;
	// animation time
	private float _animTime;

	public ChildAlignment Alignment
	{
		get
		{
			return _alignment;
		}
	}
	
	public bool DoesNotFlip
	{
		get
		{
			return _doesNotFlip;
		}
	}
	
	public float OriginalXOffset
	{
		get
		{
			return _originalXOffset;
		}
		set
		{
			_originalXOffset = value;
		}
	}
	
	public bool SyncAnimations
	{
		get
		{
			return _syncAnimations;
		}
	}
	
	void Start()
	{
		// grab the animation component
		_anim = gameObject.GetComponent<Animation>();
		
		// grab the packed sprite
		_spriteAnim = gameObject.GetComponent<PackedSprite>();
	}
	
	void Update ()
	{
		// update the animation
		if (_syncAnimations && _anim && _anim.clip && _anim.clip.length > 0)
		{
			foreach (AnimationState anim in _anim)
			{
				_animTime = anim.time;
				if (_animTime >= _anim.clip.length)
				{
					_animTime -= _anim.clip.length;
					anim.time = _animTime;
					
				}
			}
			
			// the animation is for 0.0 to 1.0, so get that first
			float normalized = _animTime / _anim.clip.length;
			
			// and calculate the current animation frame
			float curFrameTemp = normalized * (_anim.clip.length * _anim.clip.frameRate);
			if ((int)curFrameTemp - 1 != _curFrame)
			{
				// now update our current sprite animation frame
				_curFrame = (int)curFrameTemp - 1;
				_spriteAnim.GetCurAnim().SetCurrentFrame(_curFrame);
			}
		}
	}
}
