/*
 * Lets the player pan, zoom and tap a world map seen through a perspective camera kept aligned
 * with the map's rotation. Finger drags move the camera by pixel deltas scaled to the current
 * distance. On release, the smoothed drag speed keeps panning with exponential decay in Update.
 * Wheel or two-finger pinch moves the camera toward the point under the cursor or the pinch
 * centre, and those zoom steps move CurrentFocusLevel through camDisLevel and broadcast
 * MSG_TerritoryLODChange. Update then keeps the view inside MapRect, and taps resolve a territory
 * id from named 2D colliders or, in the divided-board season, from a colour-coded texture.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Dravinix;

/// <summary>
/// Serializable camera tuning values edited in the inspector; nothing in this class reads them.
/// </summary>
[System.Serializable]
public class CameraOrbitParams
{
    [Header("装备安装界面相机的横向偏移")]
    public System.Collections.Generic.List<float> equipExtraXOffset;

    [Header("改造界面相机的横向偏移")]
    public System.Collections.Generic.List<float> extraXOffset;

    [Header("改造界面相机的额外远近视距加成")]
    public System.Collections.Generic.List<float> extraDistance;

    public float xSpeed = 250.0f;

    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;

    public float yMaxLimit = 80f;

    public float xSpeedScale = 0.5f;

    public float ySpeedScale = 0.25f;

    public float zoomMinLimit = 16.0f;

    public float zoomMaxLimit = 21.0f;

    public float zoomSpeed = 10.0f;
}

/// <summary>
/// 地图交互
/// </summary>
public class MapMgrInteraction : MonoBehaviour
{
    /// <summary>
    /// Cached camera; mainCamera may overwrite it with the manager's camera or with one found by
    /// name.
    /// </summary>
    [SerializeField] private Camera mapCamera;
    [Range(1f, 3f)] private float _mouseWheelSensitivity = 2f;
    [Header("相机最近距离")]
    public float minDis = 8f;
    [Header("缩放级别"),InspectorReadOnly]
    public int scaleLevel = 5;
    [Header("缩放距离级别")]
    public float[] camDisLevel = new float[]{8, 16, 25, 0, 0};

    [Header("临界层级"),InspectorReadOnly]
    public int criticalLev = 2;
    //是否惯性
    [Header("惯性")]
    public bool inertia = true;
    /// <summary>
    /// 减速比率
    /// </summary>
    [Header("减速比率")]
    public float decelerationRate = 0.135f;
    /// <summary>
    /// Inset from each map edge, divided by 100 to get map units, that shrinks RealMapRect into
    /// MapRect.
    /// </summary>
    [Header("地图限制显示区域[单位像素(100像素=1米)]")]
    public RectOffset limitBorder;
    /// <summary>
    /// Prefers the OutsideCameraManager's MapCamera, then the serialized field, then a scene object
    /// named MapCamera. It stores the result back on the manager so both share one camera, and it
    /// can return null.
    /// </summary>
    public Camera mainCamera
    {
        get
        {
            if (MonoSingleton<OutsideCameraManager>.Exist() && MonoSingleton<OutsideCameraManager>.Inst.MapCamera != null){
                mapCamera = MonoSingleton<OutsideCameraManager>.Inst.MapCamera;
                return MonoSingleton<OutsideCameraManager>.Inst.MapCamera;
            }
            if (mapCamera == null)
            {
                GameObject mapCameraObject = GameObject.Find("MapCamera");
                if (mapCameraObject != null) mapCamera = mapCameraObject.GetComponent<Camera>();
            }
            if(MonoSingleton<OutsideCameraManager>.Exist())MonoSingleton<OutsideCameraManager>.Inst.MapCamera = mapCamera;
            return mapCamera;
        }
    }

    /// <summary>
    /// Used only once MapMgr reports the divided-board season map ready; otherwise MapSize returns
    /// a fixed size.
    /// </summary>
    public Vector2 mapSize;
    public Transform MainTrans => mainCamera.transform;
    /// <summary>
    /// A zero size marks a rectangle as not yet built, so each is computed lazily once; only
    /// ReloadLimitScale rebuilds _mapRect.
    /// </summary>
    private Rect _mapRect, _realMapRect;
    /// <summary>
    /// Screen pixels per map unit of MapRect height, set in Awake. It turns pixel drags and pinch
    /// changes into world movement.
    /// </summary>
    private float _fixedRate = 1f;
    public float MapWidthScale => transform.localScale.x;
    public float MapHeightScale => transform.localScale.y;

    public Vector2 MapSize
    {
        get
        {
            if (MapMgr.IsReachDivideBoardSeasonAndMapReady)
                return mapSize;
            return new Vector2(136.52f, 61.44f);
        }
    }
    
    /// <summary>
    /// Pan limit: RealMapRect shrunk by limitBorder on each side. With scale 1, width 100, left 200
    /// and right 300, x starts at -48 with width 95, so the edges sit 2 and 3 units inside.
    /// </summary>
    public Rect MapRect
    {
        get
        {
            if (_mapRect.size == Vector2.zero)
            {
                var w = MapWidthScale * (MapSize.x - limitBorder.horizontal/100.0f);
                var h = MapHeightScale * (MapSize.y - limitBorder.vertical / 100.0f);
                _mapRect = new Rect(-(RealMapRect.width / 2f - limitBorder.left / 100.0f),
                    -(RealMapRect.height / 2f - limitBorder.bottom / 100.0f), w, h);
            }
            return _mapRect;
        }
    }

    /// <summary>
    /// Full scaled map centred on the origin; scale 1 and size 100 by 50 give x -50..50 and y
    /// -25..25.
    /// </summary>
    public Rect RealMapRect
    {
        get
        {
            if (_realMapRect.size == Vector2.zero)
            {
                float w = MapWidthScale * MapSize.x;
                float h = MapHeightScale * MapSize.y;
                _realMapRect = new Rect(-w / 2f, -h / 2f, w, h);
            }
            return _realMapRect;
        }
    }

    [ScaleAttribute("SetZoomLevel", 0f, 1f)] 
    public float zoomLevel = 1f;

    //本次触屏是否为逼近操作
    public bool InPinch { get; private set; }
    /// <summary>
    /// The map's plane with its normal along -forward, built in Awake; ScreenPos2MapPanelWorldPos
    /// intersects screen rays with it.
    /// </summary>
    public UnityEngine.Plane plane;
    
    /// <summary>
    /// Order matters here. MaxFitScreenDistance and _fixedRate both read MapRect, and the season
    /// branch caches the BG_1 renderer and its main texture, which GetLocalHitFromScreenPos later
    /// samples for territory ids.
    /// </summary>
    private void Awake()
    {
        camDisLevel[4] = MaxFitScreenDistance;
        _fixedRate = Screen.height / MapRect.height;
        plane = new UnityEngine.Plane(-transform.forward, transform.position);
        if (ProfileMgr.SeasonProfile.IsReachDivideBoardSeason)
        {
            miniMapBGRenderer = transform.Find("BG_1").GetComponent<MeshRenderer>();
            _colorIdTexture = miniMapBGRenderer.material.mainTexture as Texture2D;
        }
    }

    private void OnEnable()
    {
        // Snaps the camera to the map centre at the fitted distance every time the component is
        // enabled.
        CenterMap();
        ExtFingerGestures.OnTapEvt += OnFingerTap;
        ExtFingerGestures.OnDragEvt += OnFingerDrag;
        ExtFingerGestures.OnDoubleTapEvt += OnDoubleTapEvt;
    }

    /// <summary>
    /// Mirrors OnEnable, so the handlers do not run while the component is disabled and are not
    /// added twice when it is re-enabled.
    /// </summary>
    private void OnDisable()
    {
        ExtFingerGestures.OnTapEvt -= OnFingerTap;
        ExtFingerGestures.OnDragEvt -= OnFingerDrag;
        ExtFingerGestures.OnDoubleTapEvt -= OnDoubleTapEvt;
    }

    /// <summary>
    /// 惯性速度
    /// </summary>
    private Vector2 _velocity;
    /// <summary>
    /// True between drag Started and Ended; inertia only runs while it is false.
    /// </summary>
    private bool _isDragging;

    /// <summary>
    /// Drag lifecycle: Started clears inertia, Updated pans and tracks a smoothed speed in pixels
    /// per second, and Ended hands that speed to InertiaMove. Drags are ignored during a pinch.
    /// </summary>
    private void OnFingerDrag(DragGesture gesture)
    {
        if(!mainCamera.enabled) return;
        if(InPinch) return;
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                SetDraggingStatus(true, Vector2.zero);
                break;
            //动起来
            case ContinuousGesturePhase.Updated:
                // Blends toward the instantaneous speed with weight deltaTime*10 (0.16 at 60 fps),
                // so one jittery frame barely shifts the release speed.
                _velocity = Vector2.Lerp(_velocity, gesture.DeltaMove / Time.unscaledDeltaTime,
                    Time.unscaledDeltaTime * 10f);
                FingerGesturesUpdated(gesture.DeltaMove);
                break;
            //玩家手动终止
            case ContinuousGesturePhase.Ended:
                SetDraggingStatus(false, _velocity);
                break;
        }
    }

    private void OnDoubleTapEvt(TapGesture tapGesture)
    {
        if(!mainCamera.enabled) return;
        // Zooms in one level toward the tapped point, and only while above criticalLev; the prefix
        // decrement lowers the level before the tween starts.
        if (this.CurrentFocusLevel <= this.criticalLev) return;
        var clickPos = tapGesture.Position;
        // Aligning the rotation first makes ScreenToWorldPoint at depth Distance land on the map
        // plane under the tap.
        mainCamera.transform.rotation = transform.rotation;
        var targetWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, this.Distance));
        this.CameraTweenMove(targetWorldPos, --CurrentFocusLevel);
    }

    public int SelectedTerritory
    {
        get;
        private set;
    }

    public void ResetSelected()
    {
        SelectedTerritory = 0;
    }

    /// <summary>
    /// Moves the camera opposite to the finger so the map follows it. With _fixedRate 20, a 100
    /// pixel drag moves 5 units at the fitted distance and 2.5 units at half that distance.
    /// </summary>
    private void FingerGesturesUpdated(Vector2 deltaMove)
    {
        var screenPos = MainTrans.position;
        var dist = transform.position.z - screenPos.z;
        var diffRate = dist / MaxFitScreenDistance;
        screenPos -= new Vector3(deltaMove.x, deltaMove.y) * (diffRate / _fixedRate);
        MainTrans.position = screenPos;
    }

    [InspectorButton("CenterMap")]
    public void CenterMap()
    {
        SetDestinationAndDistance(Vector2.zero, MaxFitScreenDistance);
    }

    /// <summary>
    /// Runs the same computation as MapRect and also a fresh fitted distance, even when the cached
    /// values are non-zero.
    /// </summary>
    [InspectorButton("重新Load限制的")] public void ReloadLimitScale()
    {
        var w = MapWidthScale * (MapSize.x - limitBorder.horizontal / 100.0f);
        var h = MapHeightScale * (MapSize.y - limitBorder.vertical / 100.0f);
        _mapRect = new Rect(-(RealMapRect.width / 2f - limitBorder.left / 100.0f),
            -(RealMapRect.height / 2f - limitBorder.bottom / 100.0f), w, h);
        _maxFitScreenDis = GetFrustumDistance();
        camDisLevel[4] = _maxFitScreenDis;
    }

    /// <summary>
    /// Jumps without tweening to a map-local point at that level's distance, then announces the
    /// level.
    /// </summary>
    public void CenterMapPosition(Vector2 ctryPoint, int focusLev)
    {   
        SetDestinationAndDistance(ctryPoint, camDisLevel[focusLev]);
        CurrentFocusLevel = focusLev;
        Messenger<int>.Broadcast("MSG_TerritoryLODChange", CurrentFocusLevel);
    }

    /// <summary>
    /// Map z minus camera z; it is positive when the camera has the lower z, and it is what gets
    /// compared against camDisLevel.
    /// </summary>
    public float Distance => (transform.position - MainTrans.position).z;

    [ShowInInspector(color:(AttributeColor)11)]
    public int CurrentFocusLevel
    {
        get;
        private set;
    }

    /// <summary>
    /// Levels 3 and up count as overview, where taps on the season map select nothing.
    /// </summary>
    public bool IsOverView => CurrentFocusLevel > 2;

    /// <summary>
    /// Zero means not yet computed. Without a camera GetFrustumDistance returns 0, so the next read
    /// tries again.
    /// </summary>
    private float _maxFitScreenDis;
    public float MaxFitScreenDistance
    {
        get
        {
            if (_maxFitScreenDis == 0) _maxFitScreenDis = GetFrustumDistance();
            return _maxFitScreenDis;
        }
    }

    //根据摄像机和Plane的交角计算与plane的理论位置
    private float GetFrustumDistance()
    {
        if (mainCamera == null)
            return 0.0f;
        // Gives the largest whole distance, minus one, at which the view stays inside MapRect on
        // both axes. With fov 60, height 60, width 130 and a 16:9 aspect, the height fit is 51.96
        // and the width fit 63.3, so the result is ceil(51.96) - 1 = 51.
        float fieldOfView = mainCamera.fieldOfView;
        float aspect = mainCamera.aspect;
        float f = fieldOfView * Mathf.Deg2Rad;
        float heightFitDistance = MapRect.height * 0.5f / Mathf.Tan(f * 0.5f);
        float widthFitDistance = MapRect.width / aspect * 0.5f / Mathf.Tan(f * 0.5f);
        return Mathf.Ceil(Mathf.Min(heightFitDistance, widthFitDistance)) - 1f;
    }

    /// <summary>
    /// Aligns the camera with the map and places it distance units back along the map's forward,
    /// from a map-local point.
    /// </summary>
    private void SetDestinationAndDistance(Vector2 point, float distance)
    {
        MainTrans.rotation = transform.rotation;
        MainTrans.position = transform.TransformPoint(point) - transform.forward * distance;
    }

    //设置放大缩小级别
    public void SetZoomLevel(float zoomLevel)
    {
        // zoomLevel is the fraction of MaxFitScreenDistance kept between the camera and the map
        // point under the screen centre. For example, 0.5 with a fitted distance of 51 puts the
        // camera 25.5 away along its current line to that point.
        zoomLevel = Mathf.Clamp01(zoomLevel);
        var targetDis = MaxFitScreenDistance; //放大到极限时的距离
        var hit = GetLocalHitFromScreenPos(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f), out var worldPos);
        // The map origin is used only when the probe reports no hit and left worldPos at zero. A
        // season-map miss outside the texture still keeps the plane point.
        if (worldPos == Vector3.zero && hit == 0)
        {
            worldPos = transform.position;
        }
        
        MainTrans.position = worldPos - (worldPos - MainTrans.position).normalized * targetDis * zoomLevel;
        // Keeps a small offset at zoom 0 so the camera does not sit on the point; the check
        // compares the squared distance with minGap.
        var minGap = 0.01f * transform.localScale.y;
        if ((worldPos - MainTrans.position).sqrMagnitude < minGap)
        {
            MainTrans.position = worldPos - transform.forward * minGap;
        }
    }

    /// <summary>
    /// Outside the season map it raycasts colliders on this object's layer up to 2000 units and
    /// returns 1 only when this object's own collider is hit. In the season map it intersects the
    /// map plane and returns the id sampled from the texture, or 0 outside the BG_1 mesh bounds.
    /// </summary>
    public int GetLocalHitFromScreenPos(Vector3 screenPos, out Vector3 worldPos)
    {
        if (!MapMgr.IsReachDivideBoardSeasonAndMapReady)
        {
            var ray = mainCamera.ScreenPointToRay(screenPos);

            var hits = Physics.RaycastAll(ray.origin, ray.direction, 1000.0f * 2, 1 << gameObject.layer);
            if (hits.Length != 0)
            {
                for (var i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.gameObject != gameObject) continue;
                    worldPos = hits[i].point;
                    return 1;
                }
            }
            worldPos = Vector3.zero;
            return 0;
        }
        
        //重新计算鼠标射线和模拟平面射线交点,该交点就是world position
        ScreenPos2MapPanelWorldPos(screenPos,out worldPos);
            
        // Maps the plane point into BG_1 local space and normalises x and y across the mesh
        // bounds. For example, bounds -5..5 and local x 2.5 give 0.75, which is texel 384 of 512.
        var uvBounds = miniMapBGRenderer.GetComponent<MeshFilter>().sharedMesh.bounds;
            
        var estLocalPos = miniMapBGRenderer.transform.InverseTransformPoint(worldPos);
        float uvX = Mathf.InverseLerp(uvBounds.min.x, uvBounds.max.x, estLocalPos.x);
        float uvZ = Mathf.InverseLerp(uvBounds.min.y, uvBounds.max.y, estLocalPos.y);
        int texX = 0;
        int texY = 0;
        if (uvX < 0 || uvX > 1 || uvZ < 0 || uvZ > 1)
            return 0;
        //贴图坐标
        texX = Mathf.RoundToInt(uvX * textureWidth);
        texY = Mathf.RoundToInt(uvZ * textureHeight);

        //读取该像素点对应的编号
        return DecodeId(_colorIdTexture.GetPixel(texX, texY));
    }

    // 通过screenPos映射得到一个在Plane上的矢量
    public bool ScreenPos2MapPanelWorldPos(Vector3 screenPos, out Vector3 worldPos)
    {
        // worldPos stays at zero and the method returns false when the ray misses the plane, for
        // example when it runs parallel to the plane or points away from it.
        worldPos = Vector3.zero;
        var ray = mainCamera.ScreenPointToRay(screenPos);
        //定义一个模拟平面并以此来射线检测，以保证只检测到xz平面上的射线
        float distance;
        var getPoint = plane.Raycast(ray, out distance);
        if (getPoint)
        {
            worldPos = ray.GetPoint(distance);
        }

        return getPoint;
    }
    
    /// <summary>
    /// Selects or clears a territory and always broadcasts the result, with 0 meaning none.
    /// </summary>
    private void OnFingerTap(TapGesture gesture)
    {
        if(!mainCamera.enabled) return;
        if (!MapMgr.IsReachDivideBoardSeasonAndMapReady)
        {
            // Tapping toggles the selection. With nothing selected, the first 2D collider under
            // the tap named Territory_<number> is chosen, so Territory_12 gives 12; with a
            // selection, any tap clears it.
            var pos = gesture.Position;
            var clickWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, this.Distance));
            // A zero direction with distance 1 turns this into a point query for 2D colliders at
            // the tap position.
            var results = Physics2D.RaycastAll(clickWorldPos, Vector2.zero, 1);
            if (this.SelectedTerritory == 0 && results.Length != 0)
            {
                for (var i = 0; i < results.Length; i++)
                {
                    if (!results[i].collider.name.StartsWith("Territory_")) continue;
                    SelectedTerritory = int.Parse(results[i].collider.name.Split('_')[1]);
                    UnitsAudioHelper.PlayUIClip("TapMapRegion");
                    break;
                }
            }
            else
            {
                this.SelectedTerritory = 0;
            }
            
        }
        else
        {
            var pos = gesture.Position;
            SelectedTerritory = IsOverView ? 0 : GetLocalHitFromScreenPos(pos,out var _);
        }
        
        Messenger<int>.Broadcast("MSG_ClickTerritory", SelectedTerritory);
    }
    

    private void Update()
    {
        // Skips everything, including inertia and border limits, while the map camera is missing
        // or disabled.
        if (!mainCamera || !mainCamera.enabled) return;
        float wheel = 0f;
        var currentPos = Vector2.zero;

        //模拟器（使用鼠标）
        if (Application.isEditor)
        {
            // In the editor the scroll wheel stands in for a pinch, and any non-zero wheel value
            // counts as pinching for this frame.
            wheel = Input.GetAxis("Mouse ScrollWheel");
            InPinch = System.Math.Abs(wheel) > 0;
            currentPos = Input.mousePosition;
        }
        //移动端
        else
        {
            MobilePinch();
        }

        // Editor zoom heads for the map point under the mouse and cancels any inertia first.
        if (InPinch && Application.isEditor)
        {
            //目标点
            GetLocalHitFromScreenPos(currentPos,out var dest);
            //确认目标点
            SetDraggingStatus(false, Vector2.zero);
            WheelMove(dest, wheel);
        }

        // Runs after the zoom so the border clamp sees the frame's final position.
        InertiaMove();
        LimitBorder();
    }

    private void MobilePinch()
    {
        var wheel = 0.0f;
        // Exactly two touches, neither over UI, form a pinch; anything else ends it and resets
        // _pinchBounds.
        if (Input.touchCount == 2 && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) &&
            !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId))
        {
            InPinch = true;
        }
        else
        {
            InPinch = false;
        }

        if (InPinch)
        {
            // The default bounds value marks that no pinch is in progress. On the first pinch
            // frame the two touches and a fixed centre are recorded, and the method returns
            // without zooming.
            if (_pinchBounds == default)
            {
                //减速状态直接终止
                SetDraggingStatus(false,Vector2.zero);
                _pinchBounds.SetMinMax(Input.GetTouch(0).position, Input.GetTouch(1).position);
                _pinchCenter = _pinchBounds.center;
                return ;
            }
        }

        if (InPinch)
        {
            var t0 = Input.GetTouch(0);
            var t1 = Input.GetTouch(1);
            // Compares the previous finger spacing, stored as the bounds diagonal, with the
            // current one. Fingers moving from 300 to 320 pixels apart give wheel -20, and
            // WheelMove2 receives +20, zooming in toward the fixed centre.
            var oSize = _pinchBounds.size.magnitude;
            var nSize = (t0.position - t1.position).magnitude;
            wheel = oSize - nSize;
            wheel = Mathf.Abs(wheel ) > 0.1f ? wheel : 0.0f;
            if (Mathf.Abs(wheel) > 0.1f)
            {
                // The stored spacing only advances once the change passes 0.1 pixels, so slow
                // spreads accumulate instead of being dropped each frame.
                _pinchBounds.SetMinMax(t0.position, t1.position);
                WheelMove2(_pinchCenter, -wheel);
            }
        }
        else
        {
            _pinchBounds = default;
        }
    }

    private Bounds _pinchBounds;
    private Vector2 _pinchCenter;
    private const float WheelRate2Dis = 0.866025f;

    /// <summary>
    /// Moves the camera a fraction dis of its vector to the pinch point, then rechecks the level
    /// and clamps the distance to minDis..MaxFitScreenDistance. With MaxFitScreenDistance 51,
    /// _fixedRate 20 and wheelRate 20, dis is about 0.017.
    /// </summary>
    public void WheelMove2(Vector2 pinchCenter,float wheelRate)
    {
        GetLocalHitFromScreenPos(pinchCenter,out var pinchHitPos);
        
        var loolAt = MainTrans.position;
        //向量是bf之间的连线
        var middleVec3 = pinchHitPos - loolAt;
        var dis = ((1.0f / MaxFitScreenDistance) / _fixedRate) * wheelRate * WheelRate2Dis;
        
        MainTrans.Translate(middleVec3 * dis);
        //直接修改距离
        CheckOutlineLevel();
        loolAt = MainTrans.position;
        var newDis = transform.position - loolAt;
        // The clamp changes only z and keeps the camera's x and y.
        if (newDis.z > MaxFitScreenDistance)
        {
            MainTrans.position = new Vector3(loolAt.x, loolAt.y, transform.position.z - MaxFitScreenDistance); 
        }
        else if (newDis.z < minDis)
        {
            MainTrans.position = new Vector3(loolAt.x, loolAt.y, transform.position.z - minDis);
        }
    }

    //指数衰减
    private void InertiaMove()
    {
        //*惯性
        if (!inertia)
            return;
        //当手松开的时候，同时有惯性速度时
        if (_velocity != Vector2.zero && !_isDragging)
        {
            // Decay is frame-rate independent. For example, 500 px/s over 0.016 s becomes about
            // 484 px/s and moves about 7.8 pixels; speeds below 1 px/s snap to zero, which ends
            // the inertia.
            var deltaTime = Time.unscaledDeltaTime;

            var deltaPosition = Vector2.zero;
            for (var j = 0; j < 2; j++)
            {
                _velocity[j] *= Mathf.Pow(decelerationRate, deltaTime);
                //速度太小只好直接停止
                if (Mathf.Abs(_velocity[j]) < 1.0f)
                    _velocity[j] = 0f;
                deltaPosition[j] += (_velocity[j] * deltaTime);
            }
            //*完成惯性引起的转动
            FingerGesturesUpdated(deltaPosition);
        }
    }

    /// <summary>
    /// Started passes (true, zero) and stops inertia, Ended passes (false, speed) and starts it,
    /// and (false, zero), as pinches use, halts both.
    /// </summary>
    private void SetDraggingStatus(bool startDragging, Vector2 velocity)
    {
        _isDragging = startDragging;
        _velocity = velocity;
    }

    /// <summary>
    /// 使用滚轮来控制镜头的放大缩小
    /// </summary>
    /// <param name="dest">目标点</param>
    /// <param name="wheelAccel">滚轮值加速度</param>
    public void WheelMove(Vector3 dest, float wheelAccel)
    {
        // Clamps to ±0.1, ignores values under 0.01, then moves the camera wheel*sensitivity of
        // the way to dest; for example, 0.1 * 2 covers 20% of the gap.
        wheelAccel = Mathf.Clamp(wheelAccel, -0.1f, 0.1f);
        if ((wheelAccel >= 0.01f) || (wheelAccel <= -0.01f))
        {
            var cameraPos = MainTrans.position;
            
            MainTrans.Translate((dest - cameraPos) * (wheelAccel * this._mouseWheelSensitivity));
            CheckOutlineLevel();
        }

        // The distance limits apply on every call, even when the wheel value was too small to move
        // the camera.
        var loolAt = MainTrans.position;
        var realDest = transform.position - loolAt;

        //这是个双向限制
        if (realDest.z > MaxFitScreenDistance)
        {
            MainTrans.position = new Vector3(loolAt.x, loolAt.y, transform.position.z - MaxFitScreenDistance); 
        }
        else if (realDest.z < minDis)
        {
            MainTrans.position = new Vector3(loolAt.x, loolAt.y, transform.position.z - minDis);
        }
    }

    /// <summary>
    /// Projects the viewport corners onto the map plane, relative to the map position, and shifts
    /// the camera by any overflow past MapRect. A view top of 29 against a rect top of 27 moves the
    /// camera down 2; the top and right checks win when the view is larger than the rect on that
    /// axis.
    /// </summary>
    public void LimitBorder()
    {
        var loolPos = MainTrans.position;

        //地图投影点的坐标
        var mapPos = transform.position;
        
        var dist = mapPos.z - loolPos.z;
        
        var rightTop = MapRect.max;
        var leftBottom = MapRect.min;
        
        //如果当前鼠标注视的点不在合理范围内，那就重新选取
        var topRightVP = mainCamera.ViewportToWorldPoint(new Vector3(1, 1, dist)) - mapPos;
        var bottomLeftVP = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, dist)) - mapPos;
        loolPos.y +=rightTop.y <topRightVP.y? rightTop.y- topRightVP.y:leftBottom.y>bottomLeftVP.y?leftBottom.y- bottomLeftVP.y :0.0f;
        loolPos.x +=rightTop.x<topRightVP.x? rightTop.x- topRightVP.x:leftBottom.x>bottomLeftVP.x?leftBottom.x- bottomLeftVP.x:0.0f;
        MainTrans.position = loolPos;
    }
    /// <summary>
    /// Moves CurrentFocusLevel at most one step per call and broadcasts it. At level 1 with
    /// camDisLevel 8, 16, 25, a distance of 8 or less drops to level 0, and 25 or more rises to
    /// level 2.
    /// </summary>
    public void CheckOutlineLevel()
    {
        var loolPos = MainTrans.position;
        var dist = transform.position.z - loolPos.z;
        if (CurrentFocusLevel > 0 && dist <= camDisLevel[CurrentFocusLevel - 1])
        {
            Messenger<int>.Broadcast("MSG_TerritoryLODChange", --CurrentFocusLevel);
        }
        else if(CurrentFocusLevel < scaleLevel - 1 && dist >= camDisLevel[CurrentFocusLevel +1] )
        {
            Messenger<int>.Broadcast("MSG_TerritoryLODChange", ++CurrentFocusLevel);
        }
    }

    private Vector3 _orgPos;
    private Vector3 _tgtPos;
    private Tweener _camTweener;

    /// <summary>
    /// 镜头动画播放
    /// </summary>
    /// <param name="focusPos"></param>
    /// <param name="tgtLev"></param>
    /// <param name="force"></param>
    /// <param name="onFinish">用来做缩放相机在地图管理器范围内的回调</param>
    public void CameraTweenMove(Vector3 focusPos, int tgtLev, bool force = false, System.Action onFinish = null)
    {
        // The clamped level is assigned before the busy check, so it changes even when a playing
        // tween makes the call return early. force kills the running tween without firing its
        // OnComplete.
        CurrentFocusLevel = Mathf.Clamp(tgtLev, 0, scaleLevel - 1);
        if (this._camTweener != null && this._camTweener.IsActive())
        {
            if (this._camTweener.IsPlaying() && !force) return; //已经有动画
            else
            {
                this._camTweener.Kill(false);
            }
        }

        // Keeps the focus x and y but sets z from the level's distance, so the tween pans and
        // zooms together.
        focusPos.z = this.transform.position.z - this.camDisLevel[CurrentFocusLevel];
        this._orgPos = MainTrans.position;
        this._tgtPos = focusPos;
        // Tweens a 0..1 rate over one second with InOutQuart and lerps between the stored start
        // and target. The level broadcast and onFinish run only when the tween completes.
        this._camTweener = DOTween.To(() => 0f, rate =>
        {
            MainTrans.position = Vector3.Lerp(this._orgPos, this._tgtPos, rate);
        },1,1.0f).SetEase(Ease.InOutQuart).OnComplete(() =>
        {
            Messenger<int>.Broadcast("MSG_TerritoryLODChange", CurrentFocusLevel);
            onFinish?.Invoke();
        });
    }

    public bool CameraTweenning
    {
        get { return this._camTweener!=null && this._camTweener.IsActive() && this._camTweener.IsPlaying(); }
    }
    
    /// <summary>
    /// A forced tween at the current x and y that changes only the distance; asking for the current
    /// level does nothing.
    /// </summary>
    public void SetFocusLevel(int lev)
    {
        if (this.CurrentFocusLevel == lev)
            return;
        MainTrans.rotation = transform.rotation;
        this.CameraTweenMove(MainTrans.position,lev, true);
    }


    /// <summary>
    /// Returns 0 at or below minDis, 1 past camDisLevel[criticalLev], and a linear value between.
    /// With minDis 8, 25 at criticalLev and a distance of 16.5, the result is 0.5.
    /// </summary>
    public float GetMapUIScaleRate()
    {
        var dist = this.Distance;
        if (dist > camDisLevel[criticalLev])
            return 1.0f;
        return dist < minDis ? 0.0f : Mathf.InverseLerp(minDis, camDisLevel[criticalLev], dist);
    }

    /// <summary>
    /// Picks up where GetMapUIScaleRate stops: 0 below camDisLevel[criticalLev], 1 beyond
    /// MaxFitScreenDistance. With 25, 51 and a distance of 38, the result is 0.5.
    /// </summary>
    public float GetUIScaleRate()
    {
        var dist = this.Distance;
        if (dist < camDisLevel[criticalLev])
            return 0.0f;
        if (dist > MaxFitScreenDistance)
            return 1.0f;
        return Mathf.InverseLerp(camDisLevel[criticalLev], MaxFitScreenDistance, dist);
    }
    
    /// <summary>
    /// Returns the xy size of the vertex bounds in mesh space for meshes with more than three
    /// vertices, and zero for exactly three. The bounds start at the origin, so the size always
    /// spans it too.
    /// </summary>
    public static Vector2 MapRectScale(GameObject Target)
    {
        if (Target == null)
        {
            Debug.LogError("WorldMapParent is Null");
        }

        MeshFilter getMeshFilter = Target.GetComponent<MeshFilter>();

        if (getMeshFilter == null)
        {
            Debug.LogError("MeshFilter is Null");
        }

        Mesh meshCaculate = getMeshFilter.sharedMesh;

        if (meshCaculate == null)
        {
            Debug.LogError("mesh is Null");
        }

        if (meshCaculate.vertexCount < 3)
        {
            Debug.LogError("不是一个规整的面片");
        }

        if (meshCaculate.vertexCount > 3)
        {
            Bounds sourceMeshSize = new Bounds();
            for (int i = 0; i < meshCaculate.vertices.Length; i++)
            {
                sourceMeshSize.Encapsulate(meshCaculate.vertices[i]);
            }

            return sourceMeshSize.size;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Texel size that normalised coordinates are scaled to when sampling the id texture and
    /// converting world positions.
    /// </summary>
    public static int textureWidth = 512;

    public static int textureHeight = 512;

    //用于编码id成颜色
    public static Color32 EncodeId(int id)
    {
        // Packs the low 24 bits of the id into r, g and b with alpha 255, so 70000 becomes r 1, g
        // 17, b 112.
        const int shiftBit = 0b1111_1111;
        const int shiftByte = 0b1111_1111;
        
        byte r = (byte)((id >> 16)&shiftBit);
        byte g = (byte)((id >> 8)&shiftByte);
        byte b = (byte)((id)&shiftByte);

        return new Color32(r, g, b, 255);
    }

    //将颜色解码成id
    public static int DecodeId(Color32 color)
    {
        // Rebuilds the id as r<<16 | g<<8 | b, so 1, 17, 112 decodes to 70000; alpha is ignored.
        const int shiftBit = 2;
        const int shiftByte = 1;

        return (color.r << (int)(shiftBit * 8)) | (color.g << (int)(shiftByte * 8)) | (byte)(color.b);
    }
    //计算uvx
    public static int WorldToTexX(float worldX, Bounds bounds)
    {
        // Normalises a coordinate across the bounds and scales it to texels; min -5, size 10 and x
        // 0 give 256.
        return Mathf.RoundToInt((worldX - bounds.min.x) / bounds.size.x * textureWidth);
    }
    
    public static int WorldToTexY(float worldY, Bounds bounds)
    {
        return Mathf.RoundToInt((worldY - bounds.min.y) / bounds.size.y * textureHeight);
    }

    /// <summary>
    /// Set in Awake from the BG_1 child in the divided-board season; the season hit test reads its
    /// mesh bounds and transform.
    /// </summary>
    public MeshRenderer miniMapBGRenderer;
    private Texture2D _colorIdTexture ;
}
