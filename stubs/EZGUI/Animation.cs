// Stand-in for the EZ GUI asset: EZAnimation and its kinds (AnimatePosition, AnimateScale, AnimateRotation,
// FadeSprite). Nothing moves over time: Do calls the start delegate, sets the end value at once and calls the
// end delegate at the start of the next frame (after the caller has set Data on the returned animation).
using UnityEngine;

public class EZAnimation
{
	public enum ANIM_MODE { To }

	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public object Data;
	protected object subject;

	public object GetSubject() { return subject; }

	public static float linear(float time, float start, float delta, float duration)
	{
		return delta * time / duration + start;
	}

	protected void Run(object subj, System.Action apply, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		subject = subj;
		if (startDel != null)
			startDel(this);
		apply();
		if (endDel != null)
			Engine.Post(() => endDel(this));
	}
}

public class AnimatePosition : EZAnimation
{
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = new AnimatePosition();
		anim.Run(sub, () => sub.transform.localPosition = dest, startDel, del);
		return anim;
	}
}

public class AnimateScale : EZAnimation
{
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = new AnimateScale();
		anim.Run(sub, () => sub.transform.localScale = dest, startDel, del);
		return anim;
	}
}

public class AnimateRotation : EZAnimation
{
	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = new AnimateRotation();
		anim.Run(sub, () => sub.transform.localEulerAngles = dest, startDel, del);
		return anim;
	}
}

public class FadeSprite : EZAnimation
{
	public static FadeSprite Do(SpriteRoot sub, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = new FadeSprite();
		anim.Run(sub, () => sub.SetColor(dest), startDel, del);
		return anim;
	}
}
