/*
 * Drives an orthographic, tilted game camera and turns pointer input into map panning, zooming and
 * object taps. Each frame, Update runs CheckCamera, which reads mouse input on Windows
 * editor/player builds and touches elsewhere. A one-pointer drag pans the camera, a two-finger
 * pinch or the scroll wheel changes orthographicSize, and the flags isMoving, isScaleing,
 * isDownOpt and isCanActiveObj record whether the gesture was a tap or a drag. A tap that did not
 * drag is then resolved by CheckInteractive, which raycasts onto the Interactive layer. Every pan
 * and zoom first projects the four view corners onto the Ground layer and rejects moves that would
 * push them outside CameraRange0..CameraRange2. The static Move* helpers tween the camera so that
 * a world point sits on its view axis.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hotfix
{
    /// <summary>
    /// Orthographic camera tilted by cameraEulerAngles; drags, pinches and scrolls are clamped so
    /// the ground corners stay inside CameraRange0..CameraRange2.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// A negative near plane keeps geometry up to 50 units behind the camera position visible;
        /// farClipPlane is also the length of every ground raycast in this class.
        /// </summary>
        public const float nearClipPlane = -50f;
        public const float farClipPlane = 1000f;
        public const float defaultOrthographicSize = 10.0f;
        public const float canvasPlaneDistance = -25.0f;
        /// <summary>
        /// Must be assigned before Start runs, since Start and every static helper dereference it.
        /// </summary>
        public static Camera mainCam;

        /// <summary>
        /// x is the smallest and y the largest allowed orthographicSize, so zoom stays in 5..15.
        /// </summary>
        private static Vector2 orthographicSizeMM = new Vector2(5, 15);
        /// <summary>
        /// Stays 0 until Start sets it, and a mask of 0 makes every ground raycast miss.
        /// </summary>
        public static int hitGroundLayer = 0;
        public static Vector3 cameraEulerAngles = new Vector3(40, -30, 0);
        /// <summary>
        /// Start replaces this with transform.forward * deviationDistance, so adding it to a ground
        /// point puts the camera back along its own view direction, with that point on the view
        /// axis.
        /// </summary>
        private static Vector3 deviation = new Vector3(93.42445f, 128.5575f, -127.6928f);
        /// <summary>
        /// Shared scratch buffers for CalculateCorners; an entry in outcorners keeps its previous
        /// hit when that corner's ray misses the ground.
        /// </summary>
        private static Vector3[] corners = new Vector3[4];
        private static Vector3[] outcorners = new Vector3[4];

        /// <summary>
        /// Screen position at press time, compared with the current pointer to tell a tap from a
        /// drag.
        /// </summary>
        private Vector3 firstPosition;
        // 0 伪裝為3D坐標的 屏幕坐標（用於移動屏幕）
        private Vector3[] beginPositions;
        private Vector3[] endPositions;
        private bool isMoving = false;
        private bool isScaleing = false;
        private int hitLayer;
        /// <summary>
        /// Gates CheckInteractive; a drag past moveOptDist clears it, and Update sets it again once
        /// no pan or pinch is running.
        /// </summary>
        private bool isCanActiveObj = false;

        private Vector3 cameraSrcPosition;
        private float src2touchLenth;
        /// <summary>
        /// Finger distances in pixels at pinch start and now; their difference drives the zoom.
        /// </summary>
        private float curr2touchLenth;
        private const float scrollZoomSpeed = 1000;
        private const float pinchZoomSpeed = 0.02f;

        private const float deviationDistance = -200f;

        private const float moveDistanceScale = 1f; // 地圖滑動倍率
        /// <summary>
        /// Drag threshold in pixels, rescaled by Start from the screen size.
        /// </summary>
        private float moveOptDist = 5f;

        /// <summary>
        /// True from a press until the pointer drags, a second finger lands or a tap is handled, so
        /// only a clean tap selects an object.
        /// </summary>
        private bool isDownOpt = false;
        /// <summary>
        /// orthographicSize when the pinch began; pinch zoom is computed from this, not from the
        /// current size.
        /// </summary>
        private float orthographicSize;

        /// <summary>
        /// Lower x/z bound for projected view corners; CameraRange2 is the upper bound.
        /// </summary>
        public static Vector3 CameraRange0;
        public static Vector3 CameraRange2;

        /// <summary>
        /// Shared SmoothDamp velocity carried between FollowHuman calls.
        /// </summary>
        private static Vector3 currentVelocity = new Vector3();

        public bool isShowDebugLines;

        private void Start()
        {
            // For a 1080x1920 screen this gives (1 + 1) * 5 = 10 pixels, so larger screens need a
            // longer drag before a press stops counting as a tap.
            moveOptDist = (Screen.height / 1920f + Screen.width / 1080f) * 5f;
            Logger.Log($"moveOptDist:{moveOptDist}");
            beginPositions = new Vector3[2];
            endPositions = new Vector3[2];
            transform.rotation = Quaternion.Euler(cameraEulerAngles);

            hitLayer = LayerMask.GetMask("Interactive");
            hitGroundLayer = LayerMask.GetMask("Ground");

            mainCam.orthographic = true;
            mainCam.nearClipPlane = nearClipPlane;
            mainCam.farClipPlane = farClipPlane;
            mainCam.orthographicSize = defaultOrthographicSize;

            // The rotation is set a few lines earlier, so forward already points along the tilted
            // view here.
            deviation = transform.forward * deviationDistance;

            if (!mainCam.transform.GetComponent<AudioListener>())
            {
                mainCam.gameObject.AddComponent<AudioListener>();
            }

            // 15 - 5 = 10; GetMoveDistanceScale divides by this, so Start must run before any
            // drag.
            move_dist_scale_range = orthographicSizeMM.y - orthographicSizeMM.x;
        }

        private void Update()
        {
            // Input runs before the tap check, so a release that ended a drag has already cleared
            // isDownOpt; the flag is re-enabled only after the tap check, which keeps the release
            // frame of a drag from also selecting.
            CheckCamera();
            if (isCanActiveObj) CheckInteractive();
            if (!isMoving && !isScaleing)
            {
                isCanActiveObj = true;
            }
        }

        private float GetMoveDistanceScale()
        {
            // Maps zoom 5..15 onto a pan multiplier of 1..2, e.g. size 10 gives (10 - 5) / 10 * 1
            // + 1 = 1.5, so a zoomed-out view pans faster per pixel.
            return (mainCam.orthographicSize - orthographicSizeMM.x) / move_dist_scale_range * moveDistanceScale + 1;
        }

        private static Ray cornerRay;
        private static float corner_x;
        private static float corner_y;
        /// <summary>
        /// Builds the four corners of the view rectangle that the camera would have at _position
        /// with _orthographicSize, using half-height size and half-width size * aspect along the
        /// camera's right and up axes, then casts each along the view direction onto the Ground
        /// layer into outcorners.
        /// </summary>
        private void CalculateCorners(Vector3 _position, float _orthographicSize)
        {

            corner_x = _orthographicSize * mainCam.aspect;
            corner_y = _orthographicSize;
            corners[0] = _position - mainCam.transform.right * corner_x - mainCam.transform.up * corner_y;//左下
            corners[1] = _position - mainCam.transform.right * corner_x + mainCam.transform.up * corner_y;//左上
            corners[2] = _position + mainCam.transform.right * corner_x + mainCam.transform.up * corner_y;//右上
            corners[3] = _position + mainCam.transform.right * corner_x - mainCam.transform.up * corner_y;//右下

            for (int i = 0; i < corners.Length; ++i)
            {
                cornerRay = new Ray(corners[i], mainCam.transform.forward);
                // Indices follow the order above: 0 bottom-left, 1 top-left, 2 top-right, 3
                // bottom-right; the bounds checks rely on this order.
                if (Physics.Raycast(cornerRay, out RaycastHit hit, farClipPlane, hitGroundLayer)) outcorners[i] = hit.point;
            }
        }
        private static Vector3 offset_position;
        private static Vector3 src_position;
        private static Vector3 real_position;
        /// <summary>
        /// Pans by the world-space difference between the two screen points unprojected at depth
        /// 200, without ground raycasts or zoom scaling, then clamps like MoveCameraToTargetpoint.
        /// </summary>
        private void MoveCameraToTargetpointOld()
        {
            if (!GuideManager.IsGuide)
            {
                Vector3 srcPos = mainCam.ScreenToWorldPoint(new Vector3(beginPositions[0].x, beginPositions[0].y, 200));
                Vector3 targetPos = mainCam.ScreenToWorldPoint(new Vector3(endPositions[0].x, endPositions[0].y, 200));
                offset_position = (srcPos - targetPos) * moveDistanceScale;
                src_position = mainCam.transform.position;
                real_position = mainCam.transform.position + offset_position;
                CalculateCorners(real_position, mainCam.orthographicSize);


                if (outcorners[0].z < CameraRange0.z || outcorners[2].z > CameraRange2.z)
                {
                    real_position = new Vector3(real_position.x, src_position.y, src_position.z);
                }
                if (outcorners[1].x < CameraRange0.x || outcorners[3].x > CameraRange2.x)
                {
                    real_position = new Vector3(src_position.x, src_position.y, real_position.z);
                }
                mainCam.transform.position = real_position;
            }

            beginPositions[0] = endPositions[0];
        }

        private static Vector3 dirt_move;
        private static float dirt_move_dist;
        private static float move_dist_scale_range;
        /// <summary>
        /// Pans so the ground under the pointer follows it: both screen points are raycast onto the
        /// ground and the camera moves by their difference, scaled by zoom. It does nothing while a
        /// guide runs or if either ray misses the ground.
        /// </summary>
        private void MoveCameraToTargetpoint()
        {
            if(!GuideManager.IsGuide
                &&
                Physics.Raycast(mainCam.ScreenPointToRay(beginPositions[0]), out RaycastHit srcHit, farClipPlane, hitGroundLayer) 
                &&
                Physics.Raycast(mainCam.ScreenPointToRay(endPositions[0]), out RaycastHit destHit, farClipPlane, hitGroundLayer))
            {



                dirt_move = (srcHit.point - destHit.point).normalized;
                dirt_move_dist = Vector3.Distance(destHit.point, srcHit.point);
                // The direction times the distance is just srcHit.point - destHit.point; e.g. a
                // 2-unit ground drag at size 10 moves the camera 3 units.
                offset_position = dirt_move * dirt_move_dist * GetMoveDistanceScale();
                src_position = mainCam.transform.position;
                real_position = mainCam.transform.position + offset_position;
                CalculateCorners(real_position, mainCam.orthographicSize);


                // If the bottom-left corner falls below the z bound or the top-right goes above
                // it, the move keeps its new x but restores y and z, so the camera can still slide
                // along the edge.
                if (outcorners[0].z < CameraRange0.z || outcorners[2].z > CameraRange2.z)
                {
                    real_position = new Vector3(real_position.x, src_position.y, src_position.z);
                }
                // The same idea for x, checked on the top-left and bottom-right corners; the x
                // part is restored while z keeps whatever the first check left.
                if (outcorners[1].x < CameraRange0.x || outcorners[3].x > CameraRange2.x)
                {
                    real_position = new Vector3(src_position.x, src_position.y, real_position.z);
                }
                mainCam.transform.position = real_position;
            }
            // Runs even when nothing moved, so each call pans only by the motion since the
            // previous call.
            beginPositions[0] = endPositions[0];

        }

        /// <summary>
        /// Tests the proposed size at the current position first and drops the whole change if any
        /// corner would leave the bounds; only an accepted size is then clamped to 5..15, so e.g.
        /// 16 passing the check ends up as 15.
        /// </summary>
        private void ScaleCameraOrthographicSize(float _size)
        {
            CalculateCorners(mainCam.transform.position, _size);
            if (!(outcorners[0].z < CameraRange0.z || outcorners[2].z > CameraRange2.z || outcorners[1].x < CameraRange0.x || outcorners[3].x > CameraRange2.x))
            {
                mainCam.orthographicSize = _size;
                if (mainCam.orthographicSize < orthographicSizeMM.x)
                {
                    mainCam.orthographicSize = orthographicSizeMM.x;
                }
                else if (mainCam.orthographicSize > orthographicSizeMM.y)
                {
                    mainCam.orthographicSize = orthographicSizeMM.y;
                }
            }

        }
        private void CheckCamera()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Presses that land on UI are ignored, so no pan or tap starts from them.
                    if (!EventSystem.current.IsPointerOverGameObject())
                    {
                        beginPositions[0] = Input.mousePosition;
                        firstPosition = Input.mousePosition;
                        isMoving = true;
                        isScaleing = false;
                        isDownOpt = true;
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    isMoving = false;
                    isScaleing = false;
                }

                if (isMoving)
                {
                    endPositions[0] = Input.mousePosition;
                    // Once the pointer has gone further than moveOptDist from the press point,
                    // this press can no longer select an object.
                    if (Vector3.Distance(firstPosition, endPositions[0]) > moveOptDist)
                    {
                        isCanActiveObj = false;
                        isDownOpt = false;
                    }
                    MoveCameraToTargetpoint();
                }

                float scroll = Input.GetAxis("Mouse ScrollWheel");
                if (scroll != 0 && !GuideManager.IsGuide)
                {
                    // A scroll value of 0.1 at a 0.016 s frame shrinks the size by 1.6, zooming
                    // in; the sign of the scroll sets the direction.
                    ScaleCameraOrthographicSize(mainCam.orthographicSize - Time.deltaTime * scroll * scrollZoomSpeed);
                }
            }
            else if (Input.touchCount > 0)
            {
                // Touch handling runs only when the platform check above fails.
                if (Input.touchCount == 1)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Began)
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            beginPositions[0] = touch.position;
                            firstPosition = touch.position;
                            isMoving = true;
                            isScaleing = false;
                            isDownOpt = true;
                        }
                    }
                    else if (touch.phase == TouchPhase.Moved)
                    {
                        if (isMoving)
                        {
                            endPositions[0] = touch.position;
                            if (Vector3.Distance(firstPosition, endPositions[0]) > moveOptDist)
                            {
                                isCanActiveObj = false;
                                isDownOpt = false;
                            }
                            MoveCameraToTargetpoint();
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        isMoving = false;
                        isScaleing = false;
                    }
                }
                else if (Input.touchCount == 2)
                {
                    Touch t0 = Input.GetTouch(0);
                    Touch t1 = Input.GetTouch(1);
                    // Any second finger cancels the pending tap.
                    isDownOpt = false;
                    if (t0.phase == TouchPhase.Began)
                    {
                        beginPositions[0] = t0.position;
                        firstPosition = t0.position;
                        cameraSrcPosition = mainCam.transform.position;
                        src2touchLenth = Vector2.Distance(beginPositions[0], beginPositions[1]);
                        orthographicSize = mainCam.orthographicSize;
                        isCanActiveObj = false;
                        isMoving = false;
                        isScaleing = true;
                    }
                    if (t1.phase == TouchPhase.Began)
                    {
                        beginPositions[1] = t1.position;
                        cameraSrcPosition = mainCam.transform.position;
                        // Recomputed here because this is the first moment both begin positions
                        // are from the current pinch.
                        src2touchLenth = Vector2.Distance(beginPositions[0], beginPositions[1]);
                        orthographicSize = mainCam.orthographicSize;
                        isCanActiveObj = false;
                        isMoving = false;
                        isScaleing = true;
                    }
                    if (t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved)
                    {
                        if (!GuideManager.IsGuide)
                        {
                            curr2touchLenth = Vector2.Distance(t0.position, t1.position);
                            // Spreading the fingers 100 pixels beyond their starting distance
                            // lowers the size by 100 * 0.02 = 2 from its start value, zooming in.
                            ScaleCameraOrthographicSize(orthographicSize + (src2touchLenth - curr2touchLenth) * pinchZoomSpeed);
                        }
                    }
                    // When one finger lifts, panning resumes from the remaining finger's current
                    // position, so the view does not jump to where that finger first landed.
                    if (t1.phase == TouchPhase.Ended)
                    {
                        beginPositions[0] = t0.position;
                        isMoving = true;
                        isScaleing = false;
                    }
                    if (t0.phase == TouchPhase.Ended)
                    {
                        beginPositions[0] = t1.position;
                        isMoving = true;
                        isScaleing = false;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the hit with the highest sort among everything on the Interactive layer under the
        /// screen point, so overlapping objects resolve to one.
        /// </summary>
        private void CheckInteractive(Vector3 position)
        {
            RaycastHit[] hits = Physics.RaycastAll(mainCam.ScreenPointToRay(position), farClipPlane, hitLayer);
            if (hits.Length > 0)
            {
                InteractiveObj top = hits[0].collider.GetComponent<InteractiveObj>();
                for (int i = 1; i < hits.Length; i++)
                {
                    InteractiveObj other = hits[i].collider.GetComponent<InteractiveObj>();
                    if (top.sort < other.sort) top = other;
                }
                if (top) top.OnInteractived();
            }
            // Cleared after every check, so one tap triggers at most one interaction.
            isDownOpt = false;
        }
        private void CheckInteractive()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (Input.GetMouseButtonUp(0) && isDownOpt)
                {
                    CheckInteractive(Input.mousePosition);
                }
            }
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Ended && isDownOpt)
                {
                    CheckInteractive(touch.position);
                }
            }
        }

        /// <summary>
        /// Jumps without a tween; pos is the ground point to centre on.
        /// </summary>
        public static void ImmediateMoveCamera(Vector3 pos)
        {
            mainCam.transform.position = pos + deviation;
        }

        public static void ForceMoveCamera(Vector3 pos, float duration = 1f)
        {
            // Finishes any running camera tween and fires its callbacks first, so an earlier
            // move's completion work still runs before the new tween starts.
            mainCam.transform.DOComplete(true);
            mainCam.transform.DOMove(pos + deviation, duration);
        }

        /// <summary>
        /// ShieldOperationMask is switched on here and off only in this tween's completion
        /// callback, before OnMoveEnd runs.
        /// </summary>
        public static void MoveCamera(Vector3 pos, float duration = 1f, TweenCallback OnMoveEnd = null)
        {
            mainCam.transform.DOComplete(true);
            Main.ShieldOperationMask(true);
            mainCam.transform.DOMove(pos + deviation, duration).OnComplete(() =>
            {
                Main.ShieldOperationMask(false);
                OnMoveEnd?.Invoke();
            });
        }

        /// <summary>
        /// Resets zoom to the default at once and then tweens the position over the given duration.
        /// </summary>
        public static void MoveCameraDefaultOrthographicSize(Vector3 pos, float duration, TweenCallback OnMoveEnd = null)
        {
            mainCam.orthographicSize = defaultOrthographicSize;
            mainCam.transform.DOComplete(true);
            Main.ShieldOperationMask(true);
            mainCam.transform.DOMove(pos + deviation, duration).OnComplete(() =>
            {
                Main.ShieldOperationMask(false);
                OnMoveEnd?.Invoke();
            });
        }

        private const float moveCameraSecondsPerUnit = 0.035f;
        /// <summary>
        /// Same as the overload above, but the duration comes from the distance between the current
        /// look-at point and pos.
        /// </summary>
        public static void MoveCameraDefaultOrthographicSize(Vector3 pos, TweenCallback OnMoveEnd = null)
        {
            float duration = 0.5f;
            // 0.035 s per unit, e.g. 20 units takes 0.7 s; if the view axis hits no ground the
            // default 0.5 s stays.
            if (Physics.Raycast(new Ray(mainCam.transform.position, mainCam.transform.forward), out RaycastHit hit, farClipPlane, hitGroundLayer)) duration = Vector3.Distance(pos, hit.point) * moveCameraSecondsPerUnit;
            mainCam.orthographicSize = defaultOrthographicSize;
            mainCam.transform.DOComplete(true);
            Main.ShieldOperationMask(true);
            mainCam.transform.DOMove(pos + deviation, duration).OnComplete(() =>
            {
                Main.ShieldOperationMask(false);
                OnMoveEnd?.Invoke();
            });
        }

        /// <summary>
        /// Returns the ground point on the camera's view axis, or Vector3.zero when the ray hits no
        /// ground.
        /// </summary>
        public static Vector3 GetCurrLookAtPosition()
        {
            cornerRay = new Ray(mainCam.transform.position, mainCam.transform.forward);
            if (Physics.Raycast(cornerRay, out RaycastHit hit, farClipPlane, hitGroundLayer)) return hit.point;
            return Vector3.zero;
        }

        /// <summary>
        /// Records the current look-at point before moving so the return leg can go back to it.
        /// </summary>
        public static void MoveCameraAndBack(Vector3 pos, TweenCallback OnMoveEnd, float duration, float delay)
        {
            mainCam.transform.DOComplete(true);
            Main.ShieldOperationMask(true);
            Vector3 back = GetCurrLookAtPosition();
            mainCam.transform.DOMove(pos + deviation, duration).OnComplete(() =>
            {
                OnMoveEnd?.Invoke();
                // OnMoveEnd runs at the target, then after delay the camera returns over the same
                // duration; the shield stays on through both legs.
                mainCam.transform.DOMove(back + deviation, duration).SetDelay(delay).OnComplete(() =>
                {
                    Main.ShieldOperationMask(false);
                });
            });
        }

        /// <summary>
        /// Eases toward pos over about 0.5 s; needs calling every frame, and the velocity is shared
        /// across all calls.
        /// </summary>
        public static void FollowHuman(Vector3 pos)
        {
            mainCam.transform.position = Vector3.SmoothDamp(mainCam.transform.position, pos + deviation, ref currentVelocity, 0.5f);
        }
    }
}
