/*
 * Component that lets a scene object carry a PixelMask asset, read and set through a property.
 */
using UnityEngine;

[AddComponentMenu("Utils/Pixel Mask Reference")]
public class PixelMaskReference : MonoBehaviour
{
    public PixelMask PixelMask
    {
        get { return _pixelMask; }
        set { _pixelMask = value; }
    }

    [SerializeField]
    public PixelMask _pixelMask;
}
