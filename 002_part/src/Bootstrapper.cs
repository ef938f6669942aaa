/*
 * Runs once at game start to prepare resolution-dependent assets, then hands control to the first
 * real level. Start builds a font lookup from the BootstrapData asset and shows a progress screen.
 * It then gives each mapped material its HD or SD texture from Resources, one per frame, sets the
 * UI screen divisors to match, and loads the next level asynchronously. The object survives level
 * loads and exposes itself through Instance, so later code can call GetFontRemap to swap in the
 * font and material for the chosen resolution.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Asset listing the materials and fonts that have HD and SD variants; Bootstrapper reads both
/// arrays in Start.
/// </summary>
public class BootstrapData : ScriptableObject
{
    [SerializeField]
    public MaterialMap[] _materialMaps;

    public MaterialMap[] MaterialMaps
    {
        get { return _materialMaps; }
        set { _materialMaps = value; }
    }

    [SerializeField]
    public FontMap[] _fontMaps;

    public FontMap[] FontMaps
    {
        get { return _fontMaps; }
        set { _fontMaps = value; }
    }

    [System.Serializable]
    public class MaterialMap
    {
        [SerializeField]
        public Material _material;

        [SerializeField]
        public string _hdTexturePath;

        [SerializeField]
        public string _sdTexturePath;

        public string HdTexturePath
        {
            get { return _hdTexturePath; }
        }

        public Material Material
        {
            get { return _material; }
        }

        public string SdTexturePath
        {
            get { return _sdTexturePath; }
        }
    }
    
    [System.Serializable]
    public class FontMap
    {
        [SerializeField]
        public TextAsset _font;

        [SerializeField]
        public Material _material;

        [SerializeField]
        public Material _hdMaterial;

        [SerializeField]
        public TextAsset _hdFont;

        [SerializeField]
        public Material _sdMaterial;

        [SerializeField]
        public TextAsset _sdFont;

        public TextAsset Font
        {
            get { return _font; }
        }

        public Material Material
        {
            get { return _material; }
        }

        public TextAsset HdFont
        {
            get { return _hdFont; }
        }

        public Material HdMaterial
        {
            get { return _hdMaterial; }
        }

        public TextAsset SdFont
        {
            get { return _sdFont; }
        }

        public Material SdMaterial
        {
            get { return _sdMaterial; }
        }
    }
}

[AddComponentMenu("Game/Bootstrapper")]
public class Bootstrapper : MonoBehaviour
{
    private static Bootstrapper _instance = null;

    static public Bootstrapper Instance
    {
        get { return _instance; }
    }

    [SerializeField]
    public string _nextLevelName;

    [SerializeField]
    public string _nextEditorLevelName;
   
    [SerializeField]
    public BootstrapData _data;

    public bool UseHD
    {
        // HD is chosen by screen height alone: 480 pixels or more is HD, so a 320-pixel-high
        // screen uses SD textures and a divisor of 2.
        get { return Screen.height >= 480; }
    }

    private Dictionary<TextAsset, BootstrapData.FontMap> _fontDictionary;

    /// <summary>
    /// Returns null when the asset has no map; relies on Start having filled _fontDictionary first.
    /// </summary>
    private BootstrapData.FontMap GetFontMap(TextAsset asset)
    {
        BootstrapData.FontMap fontMap;
        if (_fontDictionary.TryGetValue(asset, out fontMap))
        {
            return fontMap;
        }

        return null;
    }

    /// <summary>
    /// Each call builds a new FontRemap, and UseHD is read at call time, so the choice follows the
    /// current screen height.
    /// </summary>
    public FontRemap GetFontRemap(TextAsset asset)
    {
        BootstrapData.FontMap fontMap = GetFontMap(asset);
        if (fontMap == null)
        {
            return null;
        }

        return new FontRemap
        {
            Font = UseHD ? fontMap.HdFont : fontMap.SdFont,
            Material = UseHD ? fontMap.HdMaterial : fontMap.SdMaterial
        };
    }

    void OnDestroy()
    {
        _instance = null;
    }

    private void Awake()
    {
        // Kept across level loads so Instance and the font dictionary stay valid after Start loads
        // the next level.
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    /// <summary>
    /// Keeps the screen's landscape side matching how the device is held: when the device reports
    /// one landscape side while the screen shows the other, the screen flips; portrait and flat
    /// orientations change nothing.
    /// </summary>
    private void Update()
    {
        if ((Input.deviceOrientation == DeviceOrientation.LandscapeLeft) &&
            (Screen.orientation == ScreenOrientation.LandscapeRight))
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            return;
        }

        if ((Input.deviceOrientation == DeviceOrientation.LandscapeRight) &&
            (Screen.orientation == ScreenOrientation.LandscapeLeft))
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
            return;
        }     
    }

    private IEnumerator Start()
    {
        // Read once so every texture and divisor in this load uses the same choice.
        bool useHD = UseHD;

        _fontDictionary = new Dictionary<TextAsset, BootstrapData.FontMap>();
        foreach(BootstrapData.FontMap map in _data.FontMaps)
        {
            // Dictionary.Add throws if two maps share the same font asset.
            _fontDictionary.Add(map.Font, map);
        }

        ProgressControl.Instance.ShowProgressScreen();
        ProgressControl.Instance.StatusText = "Loading...";

        iPhoneSettings.screenCanDarken = false;

        foreach(BootstrapData.MaterialMap map in _data.MaterialMaps)
        {
            string texPath = useHD ? map.HdTexturePath : map.SdTexturePath;

            // Only logged; the existing texture is still replaced when the load succeeds.
            if(map.Material.mainTexture != null)
            {
                UnityEngine.Debug.Log("Non null texture at " + map.Material.name);
            }

            UnityEngine.Debug.Log("Loading " + texPath + "...");

            // If the load fails or the asset is not a Texture2D, the material keeps whatever
            // texture it had.
            Texture2D texture = Resources.Load(texPath) as Texture2D;
            if (texture != null)
            {
                map.Material.mainTexture = texture;
            }
            
            // Yielding after each material spreads the loads over frames so the progress screen
            // can redraw.
            yield return null;
        }
        
        if (useHD)
        {
            EZScreenPlacement.ScreenDivisor = Vector2.one;
            SimpleSprite.ScreenDivisor = Vector2.one;
            UIScrollList.ScreenDivisor = Vector2.one;
        }
        else
        {
            // SD screens halve UI placement and sprite sizing in both axes.
            EZScreenPlacement.ScreenDivisor = new Vector2(2, 2);
            SimpleSprite.ScreenDivisor = new Vector2(2, 2);
            UIScrollList.ScreenDivisor = new Vector2(2, 2);
        }
       
        // Runs last, after every texture and divisor is set, so the next level starts with the
        // final assets.
        AsyncOperation async = Application.LoadLevelAsync(Application.isEditor ? _nextEditorLevelName : _nextLevelName);
        yield return async;
    }

    public class FontRemap
    {
        public TextAsset Font;
        public Material Material;
    }
}
