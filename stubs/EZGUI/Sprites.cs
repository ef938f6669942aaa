// Stand-in for the EZ GUI asset: sprites (SpriteRoot, Sprite, SimpleSprite, PackedSprite, UVAnimation),
// SpriteRootMirror and SpriteText. Nothing is drawn; each sprite keeps what callers set and read.
using System;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Vector3 offset;
	public Color color = Color.white;
	protected bool m_hidden;

	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf) { m_hidden = tf; }
	public bool IsHidden() { return m_hidden; }
	public void SetOffset(Vector3 o) { offset = o; }
	public void SetSize(float w, float h) { width = w; height = h; }
	// Nothing is clipped in the stand-in.
	public void Unclip() { }
}

public class Sprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
}

public class SimpleSprite : SpriteRoot
{
	// Pixels per world unit on this device (Bootstrapper sets it).
	public static Vector2 ScreenDivisor = new Vector2(1f, 1f);

	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	public void SetLowerLeftPixel(int x, int y) { lowerLeftPixel = new Vector2(x, y); }
	public void SetPixelDimensions(int x, int y) { pixelDimensions = new Vector2(x, y); }
	// No texture is mapped: the UVs follow the pixel fields above.
	public void InitUVs() { }
	public void UpdateUVs() { }
	public void CalcSize() { SetSize(pixelDimensions.x / ScreenDivisor.x, pixelDimensions.y / ScreenDivisor.y); }
}

// One animation of a PackedSprite: its frames and the frame shown.
[Serializable]
public class UVAnimation
{
	public string name;
	public int frameCount;
	internal int curFrame;

	public int GetFrameCount() { return frameCount; }
	public void SetCurrentFrame(int f) { curFrame = f; }
}

public class PackedSprite : SpriteRoot
{
	public UVAnimation[] animations = new UVAnimation[0];
	int curAnim;
	bool animating;

	public UVAnimation GetCurAnim() { return curAnim < animations.Length ? animations[curAnim] : null; }
	public void SetCurFrame(int f) { UVAnimation a = GetCurAnim(); if (a != null) a.SetCurrentFrame(f); }
	public void PlayAnim(int index) { curAnim = index; SetCurFrame(0); animating = true; }
	public void PlayAnimInReverse(int index) { curAnim = index; SetCurFrame(animations[index].frameCount - 1); animating = true; }
	public bool IsAnimating() { return animating; }
}

// Remembers a sprite's values to tell whether it changed since.
public class SpriteRootMirror
{
	public float width, height;

	public virtual void Mirror(SpriteRoot s) { width = s.width; height = s.height; }
	public virtual bool DidChange(SpriteRoot s) { return s.width != width || s.height != height; }
}

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	bool hidden;

	public string Text { get { return text; } set { text = value; } }
	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf) { hidden = tf; }
	public bool IsHidden() { return hidden; }
}
