/*
 * Stores a one-bit-per-pixel mask built from a texture's alpha and looks pixels up by integer or
 * normalized coordinates. The bits live in the serialized _data array and are wrapped lazily in a
 * BitArrayRef, so a loaded asset needs no rebuild before GetPixel.
 */
using UnityEngine;

public class PixelMask : ScriptableObject
{
    public int Height
    {
        get { return _height; }
    }

    public int Width
    {
        get { return _width; }
    }

    private BitArrayRef Pixels
    {
        get
        {
            if (_pixels == null)
            {
                _pixels = new BitArrayRef(_data);
            }

            return _pixels;
        }
    }

    /// <summary>
    /// UV is clamped to 0..1 and rounded to the nearest pixel: with width 101, u 0.25 maps to x 25.
    /// </summary>
    public bool GetPixel(float u, float v)
    {
        int x = Mathf.RoundToInt(Mathf.Clamp01(u) * (_width - 1));
        int y = Mathf.RoundToInt(Mathf.Clamp01(v) * (_height - 1));
        return GetPixel(x, y);
    }

    /// <summary>
    /// Row-major, in the same order that Texture2D.GetPixels returns pixels.
    /// </summary>
    public bool GetPixel(int x, int y)
    {
        return Pixels[y * _width + x];
    }

    public void SetFromTexture2D(Texture2D texture)
    {
        _width = texture.width;
        _height = texture.height;
        _pixels = new BitArrayRef(_width * _height);

        Color[] colors = texture.GetPixels();
        for (int i = 0; i < colors.Length; ++i)
        {
            // A pixel counts as set when its alpha exceeds 0.1.
            _pixels[i] = colors[i].a > 0.1f;
        }

        // Copies the packed bytes into the serialized field so the mask persists with the asset.
        _data = _pixels.Data;
    }

    /// <summary>
    /// Builds an opaque RGB texture that is white where the mask is set and black elsewhere.
    /// </summary>
    public Texture2D ToTexture2D()
    {
        Texture2D texture = new Texture2D(_width, _height, TextureFormat.RGB24, false);

        Color[] colors = texture.GetPixels();
        for (int i = 0; i < colors.Length; ++i)
        {
            float value = Pixels[i] ? 1f : 0f;
            colors[i].r = value;
            colors[i].g = value;
            colors[i].b = value;
            colors[i].a = 1f;
        }

        texture.SetPixels(colors);
        texture.Apply();
        return texture;
    }

    [HideInInspector]
    public byte[] _data;

    [HideInInspector]
    public int _width;

    [HideInInspector]
    public int _height;

    private BitArrayRef _pixels;

    private class BitArrayRef
    {
        private byte[] _data;

        public BitArrayRef(byte[] data)
        {
            _data = data;
        }

        public BitArrayRef(int size)
        {
            _data = Alloc(size);
        }

        private static byte[] Alloc(int size)
        {
            // Rounds up with one spare byte: 16 bits take 3 bytes and 10 bits take 2.
            return new byte[size / 8 + 1];
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public bool this[int index]
        {
            get
            {
                // Bit index%8 of byte index/8: index 13 is bit 5 of byte 1.
                return (_data[index >> 3] & (1 << (index % 8))) != 0;
            }
            set
            {
                if (value)
                {
                    _data[index >> 3] |= (byte)(1 << (index % 8));
                }
                else
                {
                    _data[index >> 3] &= (byte)~(1 << (index % 8));
                }
            }
        }
    }
}
