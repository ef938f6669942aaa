/*
 * Routes pointer events from a mesh according to Filter. Tap sends taps to the parent object, and
 * every event to the camera. All sends every event only to the parent. None sends events only to
 * the camera. Start warns when there is no pixel mask or readable texture, and puts the rendered
 * mesh into the mesh collider.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
[AddComponentMenu("Control/Mesh hit dispatcher")]
public class MeshHitDispatcher : MonoBehaviour, IPointerEventHandler
{
    public Camera _camera;
    public enum FilterType { Tap, None, All }
    private FilterType _filter;
    public FilterType Filter
    {
        get
        {
            return _filter;
        }
        set
        {
            if (value == FilterType.None)
            {
                // Layer 2 is Unity's built-in Ignore Raycast layer, so None also takes the mesh
                // out of raycasts. Any other value returns it to the default layer 0.
                gameObject.layer = 2;
            }
            else
            {
                gameObject.layer = 0;
            }
            _filter = value;
        }
    }

    void Awake()
    {
        if (_camera == null)
        {
            _camera = Camera.mainCamera;
            if (_camera == null)
                Debug.LogError("Missing camera", this);
        }        
    }

    void Start()
    {
        if (this.collider is MeshCollider)
        {
            var mr = gameObject.GetComponent<PixelMaskReference>();
            if (mr == null || mr.PixelMask == null)
            {
                Debug.LogWarning("Missing pixel mask", this);
                try
                {                
                    var t = renderer.sharedMaterial.mainTexture as Texture2D;
                    // Reading one pixel throws if the texture is missing or not readable, and the
                    // catch block below turns that into a warning.
                    t.GetPixel(0, 0);
                }
                catch
                {
                    Debug.LogWarning("Missing or unreadable texture!", this);
                }                
            }

            MeshCollider meshCollider = (MeshCollider)collider;
            // The collider is given the same mesh as the MeshFilter, so hits match the rendered
            // shape.
            meshCollider.sharedMesh = GetComponent<MeshFilter>().sharedMesh;            
        }        
    }

    public void OnPointerEvent(ref PointerEvent pointerEvent)
    {
        if (Filter == FilterType.Tap) 
        { 
            if (pointerEvent.EventType == PointerEvent.Type.Tap)
            {
                pointerEvent.DispatchTo(transform.parent.gameObject);
            }
            
            pointerEvent.DispatchTo(_camera.gameObject);
        }
        else if (Filter == FilterType.All)
        {
            // With All, the camera receives nothing from this mesh, so dragging on it does not pan
            // the view.
            pointerEvent.DispatchTo(transform.parent.gameObject);
        }
        else
        {
            pointerEvent.DispatchTo(_camera.gameObject);
        }
    }
}
