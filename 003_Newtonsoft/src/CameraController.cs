/*
 * Positions the board camera and handles dragging, momentum sliding, edge tilting and the switch
 * between an overview and a play view. SetupCamera must run first: it places the camera at the
 * environment's high point, centres it over the board, scales the rig to the board width, and
 * records the reset point and the bounds that the drag and tilt code read. Drags go through
 * GetNewCameraPosition, which slows motion past the inner edge and clamps it, while TiltCamera
 * angles the view near an edge. StopDrag continues the last drag as an eased slide, and TiltBack
 * then eases the camera back inside the inner edge.
 */
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public const float CAMERA_MOVE_TIME = 0.5f;
    public const float CAMERA_RESET_TIME = 1f;
    public const float DEFAULT_DPI = 96;

    /// <summary>
    /// Tiles of slack: the bounds reach EDGE_TILES past the board, and the inner edge, where
    /// resistance and tilt-back start, lies EDGE_TILES inside the bounds.
    /// </summary>
    private const int EDGE_TILES = 2;

    private const float MIN_TILT_ANGLE = 10;
    private const float MAX_TILT_ANGLE = 80;
    private const float SIDE_TILT_ANGLE = 20;
    private const float TILT_THRESHOLD = 2.0f;
    /// <summary>
    /// Scaled drag speed at or above which the slide after a drag runs the full
    /// SLIDE_ANIMATION_MAX_TIME.
    /// </summary>
    private const float SLIDE_LIMIT = 0.15f;
    private const float SLIDE_ANIMATION_MAX_TIME = .2f;

    private const float ZOOM_FOR_16_9_Aspect = .5f;
    private const float ZOOM_FOR_4_3_Aspect = .7f;

    /// <summary>
    /// Last drag delta, which SlideCamera replays with a fading weight after StopDrag.
    /// </summary>
    private Vector2 _lastDelta = new Vector2(0, 0);

    private Vector3 _cameraResetPoint;
    private Vector3 _heroSpawnPosition;

    private Transform _highPoint;
    private Transform _lowPoint;

    /// <summary>
    /// Bounds and resting angles set by SetCameraMovementBoundaries; TiltCamera tilts relative to
    /// _rotX and _rotY.
    /// </summary>
    private float _minZ;
    private float _maxZ;
    private float _minX;
    private float _maxX;
    private float _rotX;
    private float _rotY;

    public Transform HighPoint {
        get {
            // Found lazily by environment name and cached; once found it is reused even if
            // CurrentEnvironment later changes, and a missing child only logs an error and returns
            // null.
            if (_highPoint == null) {
                _highPoint = transform.Find("HighPointEnvironentSettings/" + EnvironmentController.CurrentEnvironment);
                if (_highPoint == null) {
                    Debug.LogError("Camera did not find the high point for this env: " + EnvironmentController.CurrentEnvironment);
                }
            }

            return _highPoint;
        }
    }

    public Transform LowPoint {
        get {
            if (_lowPoint == null) {
                _lowPoint = transform.Find("LowPointEnvironentSettings/" + EnvironmentController.CurrentEnvironment);
                if (_lowPoint == null) {
                    Debug.LogError("Camera did not find the low point for this env: " + EnvironmentController.CurrentEnvironment);
                }
            }

            return _lowPoint;
        }
    }

    public bool InPlayMode { get; private set; }
    public Camera Camera;

    private static float GetMoveSpeed() {
        // Converts pixels to world units at 1.2 units per inch; at 96 dpi one pixel moves 0.0125.
        // Screen.dpi is 0 when it is unknown, so DEFAULT_DPI is used instead.
        return Screen.dpi != 0 ? 1.2f / Screen.dpi : 1.2f / DEFAULT_DPI;
    }

    public void SetupCamera(int height, int width, Vector3 heroPostion) {
        // Order matters: the camera is reset to the high point, the rig moves to the hero spawn,
        // then the camera is centred and the rig scaled, and only after that are the reset point
        // and bounds read.
        SetupCameraAtTransform(Camera, HighPoint);
        _heroSpawnPosition = transform.position = heroPostion;
        var centerCameraPosition = GetCenterCameraPositionOverBoard(width);
        var boardZoomVector = GetZoomVector(width);
        Camera.transform.position = centerCameraPosition;
        transform.localScale = boardZoomVector;
        // Scaling the rig can shift the camera, so x is set back to the board centre while y and z
        // keep their scaled values.
        Camera.transform.position = new Vector3(centerCameraPosition.x, Camera.transform.position.y, Camera.transform.position.z);
        _cameraResetPoint = Camera.transform.localPosition;
        SetCameraMovementBoundaries(height, width, boardZoomVector);
    }

    private void SetCameraMovementBoundaries(int height, int width, Vector3 zoomVector) {
        // Half the board plus EDGE_TILES on each side; with width 8 and centre x 3.5, (8-2)/2+.5+2
        // = 5.5, so x runs from -2 to 9.
        _minX = Camera.transform.position.x - (width - 2) / 2f - .5f - EDGE_TILES;
        _maxX = Camera.transform.position.x + (width - 2) / 2f + .5f + EDGE_TILES;
        _minZ = Camera.transform.position.z-EDGE_TILES;
        // The far bound shrinks as zoom grows: height 10 with zoom 1.3 gives about 10/1.3/2+2 ≈
        // 5.85.
        _maxZ = (height / (zoomVector.z) / 2) + EDGE_TILES;
        _rotX = Camera.transform.eulerAngles.x;
        _rotY = Camera.transform.eulerAngles.y;
    }

    void SlideCamera(float ratio) {
        // ratio runs from 0 to 1, so each update adds the last delta weighted by (1 - ratio), and
        // the slide fades to a stop.
        Camera.transform.position = GetNewCameraPosition(_lastDelta.x * (1 - ratio), _lastDelta.y * (1 - ratio));
        TiltCamera();
    }

    public void CanvasDragCamera(Vector2 delta) {
        // Stops any running slide or tilt-back so the drag has direct control.
        iTween.Stop(Camera.gameObject);
        Camera.transform.position = GetNewCameraPosition(delta.x, delta.y);
        _lastDelta = delta;
        TiltCamera();
    }

    public void StartPlayMode(Transform heroTransform) {
        InPlayMode = true;
        iTween.Stop(Camera.gameObject);
        iTween.MoveTo(Camera.gameObject, LowPoint.position, CAMERA_MOVE_TIME);
        iTween.RotateTo(Camera.gameObject, LowPoint.rotation.eulerAngles, CAMERA_MOVE_TIME);
    }

    public void StopDrag() {
        // Slide time grows with the fourth power of speed. A 20-pixel delta at 96 dpi gives 0.25,
        // capped at 0.15, so the slide lasts 0.2 s; a 6-pixel delta gives 0.075, 0.5^4 = 0.0625,
        // so it lasts about 0.0125 s.
        float speedUsed = Mathf.Max(Mathf.Abs(_lastDelta.x), Mathf.Abs(_lastDelta.y)) * GetMoveSpeed();
        float percentWay = Mathf.Pow(Mathf.Min(speedUsed, SLIDE_LIMIT) / SLIDE_LIMIT, 4);
        float timeToMove = percentWay * SLIDE_ANIMATION_MAX_TIME;

        // Feeds values from 0 to 1 to SlideCamera on this object and calls TiltBack when done.
        iTween.ValueTo(Camera.gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", timeToMove,
            "onupdate", "SlideCamera",
            "onupdatetarget", gameObject,
            "oncomplete", "TiltBack",
            "oncompletetarget", gameObject,
            "easetype", iTween.EaseType.easeOutCubic));
    }

    public void MoveToTile(Tile movesToTile, float moveTime) {
        // Moves the rig rather than the camera, so the camera keeps its offset while it follows a
        // tile.
        iTween.MoveTo(gameObject, iTween.Hash("position", movesToTile.transform.position,
                                              "time", moveTime,
                                              "islocal", false,
                                              "easetype", iTween.EaseType.easeInOutCubic));
    }

    public void StopPlayMode() {
        InPlayMode = false;
        iTween.Stop(Camera.gameObject);
        iTween.Stop(gameObject);
        // The camera's world position is kept while the rig snaps back to the spawn, so the camera
        // does not jump before it eases to the high-point rotation and the local reset point.
        var camLocation = Camera.transform.position;
        transform.position = _heroSpawnPosition;
        Camera.transform.position = camLocation;
        iTween.RotateTo(Camera.gameObject, iTween.Hash("rotation", HighPoint.rotation.eulerAngles,
                        "time", CAMERA_RESET_TIME,
                        "easetype", iTween.EaseType.easeOutCubic));
        iTween.MoveTo(Camera.gameObject, iTween.Hash(
            "position", _cameraResetPoint,
            "islocal", true,
            "time", CAMERA_RESET_TIME,
            "easetype", iTween.EaseType.easeOutCubic));
    }

    private void TiltCamera() {
        float posZ = Camera.transform.position.z;
        float posX = Camera.transform.position.x;

        float newRotX = _rotX;
        float newRotY = _rotY;

        // Within TILT_THRESHOLD of the far bound, the pitch blends toward MAX_TILT_ANGLE: with
        // _maxZ 10, posZ 9 gives ratio 0.5, so a resting 50 becomes 65.
        if (posZ + TILT_THRESHOLD > _maxZ) {
            float ratio = (posZ + TILT_THRESHOLD - _maxZ) / TILT_THRESHOLD;
            float distFromMax = (MAX_TILT_ANGLE - _rotX);
            newRotX = _rotX + ratio * distFromMax;
        }
        else if (posZ - TILT_THRESHOLD < _minZ) {
            float ratio = (_minZ + TILT_THRESHOLD - posZ) / TILT_THRESHOLD;
            float distFromMin = (_rotX - MIN_TILT_ANGLE);
            newRotX = _rotX - ratio * distFromMin;
        }
        // Near a side bound the yaw is recomputed from SIDE_TILT_ANGLE with the same distance
        // ratio.
        if (posX + TILT_THRESHOLD > _maxX) {
            float ratio = (posX + TILT_THRESHOLD - _maxX) / TILT_THRESHOLD;
            float distFromMax = (SIDE_TILT_ANGLE - _rotY);
            newRotY = -(_rotY + ratio * distFromMax);
        }
        else if (posX - TILT_THRESHOLD < _minX) {
            float ratio = (posX - TILT_THRESHOLD - _minX) / TILT_THRESHOLD;
            float distFromMax = (_rotY - SIDE_TILT_ANGLE);
            newRotY = _rotY + ratio * distFromMax;
        }
        var newRot = new Vector3(newRotX, newRotY, Camera.transform.eulerAngles.z);
        Camera.transform.eulerAngles = newRot;
    }

    static Vector3 GetZoomVector(int boardWidth) {
        // Only RATIO_1_5 uses the 16:9 base zoom. Each tile of width adds 0.1: width 8 on 4:3
        // gives 0.7+0.8 = 1.5 on all axes.
        var baseZoom = UIController.AspectRatio == AspectRatio.RATIO_1_5 ? ZOOM_FOR_16_9_Aspect : ZOOM_FOR_4_3_Aspect;
        var scaleDifference = boardWidth/10.0f;

        var boardScale = baseZoom + scaleDifference;
        return new Vector3(boardScale, boardScale, boardScale);
    }

    private static void SetupCameraAtTransform(Camera camera, Transform placementTransform) {
        camera.transform.position = placementTransform.position;
        camera.transform.rotation = placementTransform.rotation;
        camera.transform.localScale = placementTransform.localScale;
    }

    private Vector3 GetCenterCameraPositionOverBoard(int width) {
        var centerTilePosition = GetCenterTilePosition(width);
        var cameraTransform = Camera.transform;
        var centerCameraPosition = cameraTransform.position;
        // Adds the camera's local x and z offsets to the centre tile and keeps the local height,
        // so all three fields are overwritten.
        centerCameraPosition.x = cameraTransform.localPosition.x + centerTilePosition.x;
        centerCameraPosition.y = cameraTransform.localPosition.y;
        centerCameraPosition.z = centerTilePosition.z + cameraTransform.localPosition.z;
        return centerCameraPosition;
    }

    private Vector3 GetNewCameraPosition(float deltaX, float deltaZ) {
        var oldPosition = Camera.transform.position;
        var newZ = HandleForwardAndBackMovement(deltaZ, oldPosition.z);
        var newX = HandleLeftAndRightMovement(deltaX, oldPosition.x);

        // Clamped to the outer bounds after the soft resistance; y never changes during a drag.
        return new Vector3(Mathf.Clamp(newX, _minX, _maxX), oldPosition.y, Mathf.Clamp(newZ, _minZ, _maxZ));
    }

    private float HandleLeftAndRightMovement(float deltaX, float cameraX) {
        var moveSpeed = GetMoveSpeed();
        var maybeCameraX = (-deltaX * moveSpeed) + cameraX;
        var maxCameraX = _maxX - EDGE_TILES;
        var minCameraX = _minX + EDGE_TILES;
        // Past the inner edge, outward motion is divided by a value that grows with the overshoot:
        // 0.5 past the max gives 1.4+1 = 2.4. Motion back inward keeps full speed.
        if (maybeCameraX <= minCameraX || maybeCameraX >= maxCameraX) {
            if (maybeCameraX > maxCameraX && deltaX < 0) {
                moveSpeed /= (1.4f + ((maybeCameraX - maxCameraX) * 2));
            }
            else if (maybeCameraX < minCameraX && deltaX > 0) {
                moveSpeed /= (1.4f + ((minCameraX - maybeCameraX) * 2));
            }
            return (-deltaX * moveSpeed) + cameraX;
        }
        return maybeCameraX;
    }

    private float HandleForwardAndBackMovement(float deltaZ, float cameraZ) {
        var moveSpeed = GetMoveSpeed();
        var maybeCameraZ = (-deltaZ * moveSpeed) + cameraZ;
        var maxCameraZ = _maxZ - EDGE_TILES;
        var minCameraZ = _minZ + EDGE_TILES;
        // Same rule as x, but with a base of 1.2, so the resistance is a little weaker.
        if (maybeCameraZ <= minCameraZ || maybeCameraZ >= maxCameraZ) {
            if (maybeCameraZ > maxCameraZ && deltaZ < 0) {
                moveSpeed /= (1.2f + (maybeCameraZ - maxCameraZ) * 2);
            }
            else if (maybeCameraZ < minCameraZ && deltaZ > 0) {
                moveSpeed /= (1.2f + ((minCameraZ - maybeCameraZ))*2);
            }
            return (-deltaZ * moveSpeed) + cameraZ;
        }
        return maybeCameraZ;
    }

    private static Vector3 GetCenterTilePosition(int width) {
        // Uses column width/2 of row 0, so the board must already be generated. For even widths
        // that tile is right of centre: width 8 uses x 4 and returns 3.5.
        var centerLocation = new Location(width / 2, 0);
        var centerTilePosition = UnityBoard.AllTiles[centerLocation].transform.position;
        var centerX = centerTilePosition.x;
        var centerZ = centerTilePosition.z;
        if (width % 2 == 0) {
            centerX -= .5f;
        }
        return new Vector3(centerX, 0, centerZ);
    }

    void TiltBack() {
        // After a slide, any axis past the inner edge eases back to that edge, and TiltCamera runs
        // on each update so the tilt relaxes; inside the edges nothing moves.
        bool needToTilt = false;
        float posZ = Camera.transform.position.z;
        float posX = Camera.transform.position.x;
        if (posZ > _maxZ - EDGE_TILES) {
            posZ = _maxZ - EDGE_TILES;
            needToTilt = true;
        }
        else if (posZ < _minZ + EDGE_TILES) {
            posZ = _minZ + EDGE_TILES;
            needToTilt = true;
        }
        if (posX > _maxX - EDGE_TILES) {
            posX = _maxX - EDGE_TILES;
            needToTilt = true;
        }
        else if (posX < _minX + EDGE_TILES) {
            posX = _minX + EDGE_TILES;
            needToTilt = true;
        }

        if (needToTilt) {
            iTween.MoveTo(Camera.gameObject, iTween.Hash(
                "z", posZ,
                "x", posX,
                "time", CAMERA_MOVE_TIME,
                "onupdate", "TiltCamera",
                "onupdatetarget", gameObject));
        }
    }
}
