/*
 * Moves and zooms the camera from pointer events that dispatchers forward to it. OnPointerEvent
 * records each pointer's screen position and the ids of the first two pressed pointers. Update
 * then runs one of two modes. While a move started by ZoomOut or ZoomTo is in progress, the camera
 * glides back to its start position. Otherwise one pointer pans the camera, two pointers pinch the
 * zoom, and DraggingMode scrolls the view when the pointer nears a screen edge. The pan and scroll
 * modes set an acceleration that Integrate turns into damped, bounded motion. The zoom level
 * always eases toward its target and sets the orthographic size.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Control/Camera controller")]
public class CameraController : MonoBehaviour, IPointerEventHandler
{
    [FlagsAttribute]
    private enum Border { None = 1, Left = 2, Right = 4, Top = 8, Bottom = 16 };

    /// <summary>
    /// Pointer ids index the position arrays directly, so every id must be below this count.
    /// </summary>
    private const int maxPointers = 12;

    public float _damping = 4.0f;
    public float _zoomSpeed = 10.0f;
    public float _zoomRatio = 0.01f;
    public float _initialZoomLevel = 0.8f;
    /// <summary>
    /// The names are reversed in meaning: zoom level 0 gives orthographic size 10, the widest view,
    /// and zoom level 1 gives size 3.
    /// </summary>
    public float _orthoMinZoomSize = 10.0f;
    public float _orthoMaxZoomSize = 3.0f;
    public Vector3 _worldBoundsCenter;
    public Vector3 _worldBoundsSize = new Vector3(100, 100, 100);

    public float _moveToTargetSpeed = 4.0f;

    private int _numPressedPointers;
    private int[] _pressedPointersId;
    private Vector3[] _pointerPositions;
    private Vector3[] _lastPointerPositions;

    private Vector3 _initialPosition;
    private Vector3 _targetPosition;
    private bool _movingToTarget;

    private Vector3 _speed;
    private Vector3 _acceleration;
    private float _zoomLevel;
    private float _targetZoomLevel;
    private bool _zoomEnabled = true;

    private Vector3 _moveToPosition = Vector3.zero;
    private Vector3 _moveFromPosition = Vector3.zero;
    private Border _lastBorder;
    private Vector3 _borderPos = Vector3.zero;
    private Vector3 _innerBorderPos = Vector3.zero;
    private float _maxDist;

    public bool ZoomEnabled { get { return _zoomEnabled; } set { _zoomEnabled = value; } }
    public bool DraggingMode { get; set; }
    public Vector3 DraggingPos { get; set; }

    void Awake()
    {
        _zoomLevel = Mathf.Clamp01(_initialZoomLevel);
        _targetZoomLevel = _zoomLevel;

        _numPressedPointers = 0;
        _pointerPositions = new Vector3[maxPointers];
        _lastPointerPositions = new Vector3[maxPointers];
        // Only the first two pressed pointers are tracked. If three or more are pressed, the count
        // goes past 2 and ControlUpdate neither pans nor zooms.
        _pressedPointersId = new int[2];
    }

    void Start()
    {
        _initialPosition = transform.position;
    }

    public void ZoomOut()
    {
        _targetZoomLevel = 0.0f;
        _targetPosition = _initialPosition;
        _movingToTarget = true;
        _speed = Vector3.zero;
    }

    public void ZoomTo(float zoom)
    {
        _targetZoomLevel = zoom;
        _targetPosition = _initialPosition;
        _movingToTarget = true;
        _speed = Vector3.zero;
    }

    public void OnPointerEvent(ref PointerEvent pointerEvent)
    {
        _pointerPositions[pointerEvent.Id] = pointerEvent.DevicePosition;

        switch (pointerEvent.EventType)
        {
            case PointerEvent.Type.Press:
                if (_numPressedPointers < _pressedPointersId.Length)
                    _pressedPointersId[_numPressedPointers] = pointerEvent.Id;
                _numPressedPointers++;
                // we need this to compute the first drag in the next updates
                for (int i = 0; i < maxPointers; ++i)
                {
                    _lastPointerPositions[i] = _pointerPositions[i];
                }
                break;

            case PointerEvent.Type.Tap:
            case PointerEvent.Type.Release:
                // the finger still pressed takes the first slot
                if (_numPressedPointers == 2 && _pressedPointersId[0] == pointerEvent.Id)
                    _pressedPointersId[0] = _pressedPointersId[1];
                _numPressedPointers--;
                // An extra release, such as a Tap and then a Release for the same finger, cannot
                // drive the count below zero.
                if (_numPressedPointers < 0)
                    _numPressedPointers = 0;
                break;

            default:
                break;
        }
    }

    void Update()
    {
        // A scripted move replaces pointer control until it finishes, but the zoom still updates
        // in both modes.
        if (_movingToTarget)
            MoveToTargetUpdate();
        else
            ControlUpdate();

        UpdateZoom();
    }

    void MoveToTargetUpdate()
    {
        Vector3 targetDir = _targetPosition - transform.position;
        float targetDist = targetDir.magnitude;
        if (targetDist < 0.1f)
        {
            transform.position = _targetPosition;
            _movingToTarget = false;
            return;
        }

        // Each frame the camera covers a fixed fraction of the distance that remains. With a speed
        // of 4 and a frame time of 0.02 s, that is 8% per frame, so the glide slows as it nears
        // the target. It snaps to the target once it is within 0.1.
        transform.position += (targetDir * _moveToTargetSpeed * Time.deltaTime);
    }

    void ControlUpdate()
    {
        _acceleration = Vector3.zero;

        if (DraggingMode)
        {
            _acceleration = DragBuilding(DraggingPos, 0.2f, 0.2f, 0.2f, 0.45f, 700);
        }
        else if (_numPressedPointers == 1)
        {
            // Both screen points are projected onto the ground plane. The camera moves by last
            // minus current, the opposite of the finger, so the ground point under the finger
            // stays under it.
            Vector3 v0 = RaycastIntoPlane(_lastPointerPositions[_pressedPointersId[0]]);
            Vector3 v1 = RaycastIntoPlane(_pointerPositions[_pressedPointersId[0]]);
            Vector3 trans = v0 - v1;
            _lastPointerPositions[_pressedPointersId[0]] = _pointerPositions[_pressedPointersId[0]];
            Vector3 vel = trans * (1.0f / Time.deltaTime);
            // This acceleration, applied over one frame in Integrate, closes half the gap between
            // the current speed and the finger's speed. The speed left when the finger lifts
            // becomes inertia.
            _acceleration = (vel - _speed) * (1.0f / Time.deltaTime) * 0.5f;
        }
        else if (_numPressedPointers == 2)
        {
            Vector3 v0 = _lastPointerPositions[_pressedPointersId[1]] - _lastPointerPositions[_pressedPointersId[0]];
            Vector3 v1 = _pointerPositions[_pressedPointersId[1]] - _pointerPositions[_pressedPointersId[0]];

            float d0 = v0.magnitude;
            float d1 = v1.magnitude;
            // The distance check skips pinches that start with the fingers almost on top of each
            // other. Spreading the fingers 50 pixels with a ratio of 0.01 raises the target zoom
            // by 0.5, and the result is clamped to the range 0 to 1.
            if (d0 > 0.01f && _zoomEnabled)
            {
                float diff = (d1 - d0);
                _targetZoomLevel = Mathf.Clamp01(_targetZoomLevel + (diff * _zoomRatio));
            }

            _lastPointerPositions[_pressedPointersId[0]] = _pointerPositions[_pressedPointersId[0]];
            _lastPointerPositions[_pressedPointersId[1]] = _pointerPositions[_pressedPointersId[1]];
        }

        Integrate();
    }

    void Integrate()
    {
        Bounds worldBounds = new Bounds(_worldBoundsCenter, _worldBoundsSize);
        // The speed is updated before the position, and the new position is passed through
        // Utils.ClampToBounds with the box from the inspector.
        _speed += _acceleration * Time.deltaTime;
        transform.position = Utils.ClampToBounds(transform.position + (_speed * Time.deltaTime), worldBounds);
        // Damping removes a fraction of the speed equal to damping times the frame time. At 4 and
        // 0.02 s, that is 8% per frame.
        _speed -= _speed * Time.deltaTime * _damping;
    }

    void UpdateZoom()
    {
        // Mathf.SmoothStep clamps its last argument to the range 0 to 1. With a zoom speed of 10
        // and a frame time of 0.02 s, t is 0.2, which eases to 0.104, so the zoom covers about 10%
        // of the gap each frame.
        _zoomLevel = Mathf.SmoothStep(_zoomLevel, _targetZoomLevel, _zoomSpeed * Time.deltaTime);

        if (camera.orthographic)
            camera.orthographicSize = Mathf.Lerp(_orthoMinZoomSize, _orthoMaxZoomSize, _zoomLevel);
    }

    private Vector3 RaycastIntoPlane(Vector3 pointerPosition)
    {
        // The ground is the horizontal plane at y = 0, facing up.
        Plane surfacePlane = new Plane(new Vector3(0.0f, 1.0f, 0.0f), 0.0f);
        float enter;
        Ray pointerRay = camera.ScreenPointToRay(pointerPosition);
        surfacePlane.Raycast(pointerRay, out enter);
        return pointerRay.GetPoint(enter);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(_worldBoundsCenter, _worldBoundsSize);
    }

    private Vector3 DragBuilding(Vector3 pointerPosition, float borderLeft, float borderRight, float borderBottom, float borderTop, float speedFactor)
    {
        // The margins are fractions of the screen. With the values passed in (0.2 each, 0.45 at
        // the top) and a 1000 by 600 view, the edge bands are x up to 200, x from 800, y up to 120
        // and y from 330.
        float[] leftRightBorders = new float[] { camera.pixelWidth * borderLeft, camera.pixelWidth * (1.0f - borderRight) };
        float[] bottomTopBorders = new float[] { camera.pixelHeight * borderBottom, camera.pixelHeight * (1.0f - borderTop) };

        // These arrays hold the width of each margin band in pixels, not percentages. In the
        // example they are 200 and 200 across, and 120 and 270 from bottom to top.
        float[] leftRightParcent = new float[] { leftRightBorders[0], camera.pixelWidth - leftRightBorders[1] };
        float[] bottomTopParcent = new float[] { bottomTopBorders[0], camera.pixelHeight - bottomTopBorders[1] };

        Border left = Border.None;
        Border bottom = Border.None;

        // A later check overrides an earlier one, so Right wins over Left and Top wins over Bottom
        // when the bands overlap.
        if (pointerPosition.x <= leftRightBorders[0])
        {
            left = Border.Left;
        }

        if (pointerPosition.x >= leftRightBorders[1])
        {
            left = Border.Right;
        }

        if (pointerPosition.y <= bottomTopBorders[0])
        {
            bottom = Border.Bottom;
        }

        if (pointerPosition.y >= bottomTopBorders[1])
        {
            bottom = Border.Top;
        }

        Border border = left | bottom;
        float speedMultiplier = 0;

        switch (border)
        {
            case Border.None | Border.Left:
                // The world points for a band are projected only when the pointer enters a band
                // different from the last one.
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[0]; // left size
                    _innerBorderPos.y = camera.pixelHeight / 2.0f;
                    _borderPos.x = 0.0f;
                    _borderPos.y = camera.pixelHeight / 2.0f;
                    _maxDist = leftRightParcent[0];
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                // On a side band, the multiplier grows from 0 at the inner line to 1 at the screen
                // edge. At x = 100 in the example, it is (200 - 100) / 200 = 0.5.
                speedMultiplier = (leftRightParcent[0] - pointerPosition.x) / _maxDist;
                break;

            case Border.Left | Border.Top:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[0];
                    _innerBorderPos.y = bottomTopBorders[1];
                    _borderPos.x = 0.0f;
                    _borderPos.y = camera.pixelHeight;
                    _maxDist = Mathf.Abs(Vector3.Distance(_innerBorderPos, _borderPos));
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                // In a corner, the multiplier is 1 at the screen corner and falls to 0 at the
                // distance of the inner corner. Points farther away than that give a negative
                // value, and the camera does not scroll.
                speedMultiplier = (_maxDist - Vector3.Distance(pointerPosition, _borderPos)) / _maxDist;
                break;

            case Border.Left | Border.Bottom:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[0];
                    _innerBorderPos.y = bottomTopBorders[0];
                    _borderPos.x = 0.0f;
                    _borderPos.y = 0.0f;
                    _maxDist = Mathf.Abs(Vector3.Distance(_innerBorderPos, _borderPos));
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                speedMultiplier = (_maxDist - Vector3.Distance(pointerPosition, _borderPos)) / _maxDist;
                break;

            case Border.None | Border.Right:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[1];
                    _innerBorderPos.y = camera.pixelHeight / 2.0f;
                    _borderPos.x = camera.pixelWidth;
                    _borderPos.y = camera.pixelHeight / 2.0f;
                    _maxDist = leftRightParcent[1];
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                speedMultiplier = (leftRightParcent[1] - (camera.pixelWidth - pointerPosition.x)) / _maxDist;
                break;

            case Border.Right | Border.Top:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[1];
                    _innerBorderPos.y = bottomTopBorders[1];
                    _borderPos.x = camera.pixelWidth;
                    _borderPos.y = camera.pixelHeight;
                    _maxDist = Mathf.Abs(Vector3.Distance(_innerBorderPos, _borderPos));
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                speedMultiplier = (_maxDist - Vector3.Distance(pointerPosition, _borderPos)) / _maxDist;
                break;

            case Border.Right | Border.Bottom:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = leftRightBorders[1];
                    _innerBorderPos.y = bottomTopBorders[0];
                    _borderPos.x = camera.pixelWidth;
                    _borderPos.y = 0.0f;
                    _maxDist = Mathf.Abs(Vector3.Distance(_innerBorderPos, _borderPos));
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                speedMultiplier = (_maxDist - Vector3.Distance(pointerPosition, _borderPos)) / _maxDist;
                break;

            case Border.None | Border.Top:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = camera.pixelWidth / 2.0f;
                    _innerBorderPos.y = bottomTopBorders[1];
                    _borderPos.x = (camera.pixelWidth / 2.0f);
                    _borderPos.y = (camera.pixelHeight);
                    _maxDist = bottomTopParcent[1];
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                // The multiplier is measured from the top edge. At y = 500 in the example, it is
                // (270 - 100) / 270 ≈ 0.63.
                speedMultiplier = (bottomTopParcent[1] - (camera.pixelHeight - pointerPosition.y)) / _maxDist;
                break;

            case Border.None | Border.Bottom:
                if (_lastBorder != border)
                {
                    _lastBorder = border;
                    _innerBorderPos.x = camera.pixelWidth / 2.0f;
                    _innerBorderPos.y = bottomTopBorders[0];
                    _borderPos.x = camera.pixelWidth / 2.0f;
                    _borderPos.y = 0.0f;
                    _maxDist = bottomTopParcent[0];
                    _moveToPosition = RaycastIntoPlane(_borderPos);
                    _moveFromPosition = RaycastIntoPlane(_innerBorderPos);
                }
                speedMultiplier = (bottomTopParcent[0] - pointerPosition.y) / _maxDist;
                break;
        }

        // _moveToPosition is still zero before any band has been entered, which prevents a scroll
        // from uncomputed points.
        if (speedMultiplier > 0 && _moveToPosition != Vector3.zero)
        {
            // The ground direction from the inner line toward the screen edge is scaled by
            // multiplier / _maxDist and by speedFactor. Multiplying and dividing by the frame time
            // cancel, so vel does not depend on the frame rate.
            Vector3 v0 = (_moveToPosition - _moveFromPosition) * (speedMultiplier / _maxDist) * speedFactor * Time.deltaTime;
            Vector3 vel = v0 * (1.0f / Time.deltaTime);
            // This uses the same half-gap acceleration as the one-pointer pan.
            return (vel - _speed) * (1.0f / Time.deltaTime) * 0.5f;
        }

        return Vector3.zero;
    }
}
