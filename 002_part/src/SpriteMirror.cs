/*
 * Uses the same snapshot-and-compare scheme for Sprite: Mirror stores the base state plus pixel
 * origin and size, and DidChange reports any difference.
 */
using UnityEngine;

public class SpriteMirror : SpriteRootMirror
{
	public Vector2 			lowerLeftPixel;
	public Vector2			pixelDimensions;


	public override void Mirror( SpriteRoot sr )
	{
		base.Mirror( sr );
		var s = (Sprite)sr;
		this.lowerLeftPixel = s.lowerLeftPixel;
		this.pixelDimensions = s.pixelDimensions;
	}

	public override bool DidChange( SpriteRoot sr )
	{
		if( base.DidChange( sr ) ) {
			return true;
		}

		var s = (Sprite)sr;
		// Unity's Vector2 inequality is approximate, so tiny float drift does not count as a
		// change here.
		if( s.lowerLeftPixel != this.lowerLeftPixel ) {
			return true;
		}

		if( s.pixelDimensions != this.pixelDimensions ) {
			return true;
		}

		return false;
	}
	
	
}
