/*
 * Drives one off-screen direction arrow on the radar canvas. A setup call picks what it tracks (an
 * enemy or teammate unit, a flag, or a missile) and sets its colour and icon. After that, a
 * per-frame OnUpdate call rotates, positions and sizes it. The target is projected into viewport
 * space and recentred on the screen middle, and the result is mirrored when the target is behind
 * the camera. The resulting angle turns this transform, while ArrowEntity slides along the rotated
 * local y axis toward the screen edge. Fleet strike mode, read once in Awake, swaps in its own
 * setup and update paths.
 */
using System;
using Dravinix.Base.EF5;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UGUIExtend;
using Photon;
using GameController;

namespace Dravinix
{
    public class ArrowBehaviour : MonoBehaviour
    {
        public Transform ArrowEntity;
        public AdvancedImage ArrowSprite;
        public AdvancedImage IconBox;
        public AdvancedImage IconSprite;
        private const float RadarShowDisatanceSqr = 400000000; // 200000 ^ 2
        /// <summary>
        /// Velocity state that Mathf.SmoothDamp carries from frame to frame while easing
        /// ArrowEntity's local y; it must persist between calls or the easing would restart every
        /// frame.
        /// </summary>
        private float _arrowLocalYVelocity;


        private bool _Visible;

        /// <summary>
        /// Shows or hides the arrow, icon box and icon images together. It does not change whether
        /// their GameObjects are active; the setup methods control IconBox.gameObject separately.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                ArrowSprite.visible = value;
                IconBox.visible = value;
                IconSprite.visible = value;
            }
        }

        private FlagHierarchyKeeper _flagHierarchyKeeper;
        private ArrowType _arrowType;
        public bool DispAngle = false;
        /// <summary>
        /// Base size of the arrow image, captured in Awake. SetArrowsSize always scales from this
        /// value rather than from the current size, so the scaling never compounds.
        /// </summary>
        private Vector2 _arrowSize;
        /// <summary>
        /// Angle applied on the previous frame, used as the starting point for LerpAngle smoothing.
        /// </summary>
        private float _lastRotateZAngle;
        /// <summary>
        /// Reused vectors: only z of the rotation and y of the position are ever written, so the
        /// other components stay zero.
        /// </summary>
        private Vector3 _localEulerAngles = Vector3.zero;
        private Vector3 _localPosition = Vector3.zero;
        
#region 新编队模式 -- 不同队之间温和样式的雷达

        /// <summary>
        /// Set only by SetUpParentUnit; when it is set and on screen, the fleet strike update hides
        /// this arrow.
        /// </summary>
        private UnitManager _parentUnitManager;
        
        #endregion

        private void Awake()
        {
            // The mode is read once here, so this arrow keeps the behaviour chosen at creation.
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
            _arrowSize = ArrowSprite.rectTransform.sizeDelta;

            // SetParent keeps the world position, rotation and scale by default, which is why
            // Start resets localScale to one afterwards.
            if (transform.parent != Radar.Inst.transform)
            {
                transform.SetParent(Radar.Inst.transform);
            }
        }

        private void Start()
        {
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Per-frame entry point. It returns false only when the source or target transform is
        /// missing or inactive, after hiding the arrow. Every other frame returns true, including
        /// every frame in fleet strike mode.
        /// </summary>
        public bool OnUpdate()
        {
            if (_target == null || !_target.gameObject.activeInHierarchy)
            {
                Visible = false;
                return false;
            }

            if (_src == null || !_src.gameObject.activeInHierarchy)
            {
                Visible = false;
                return false;
            }


            if (_isFleetStrikeMode)
            {
                return OnUpdateInFleetStrikeMode();
            }
            
            // Forced visible each frame. SetArrowParentRotate may hide a radar arrow again, and
            // SetArrowLocalPosition hides a flag arrow whose flag is on screen.
            Visible = true;
            

            SetArrowParentRotate(_src, _target);

            // Missile arrows are only rotated and resized; their ArrowEntity offset stays where it
            // was.
            if (_arrowType == ArrowType.RadarArrow || _arrowType == ArrowType.FlagArrow)
            {
                SetArrowLocalPosition(_src, _target);
            }
            
            SetArrowsSize(_src, _target);

            if (_arrowType == ArrowType.FlagArrow && _flagHierarchyKeeper != null)
            {
                IconBox.gameObject.SetActive(_flagHierarchyKeeper.Renderer.gameObject.activeSelf);
            }

            return true;
        }

        /// <summary>
        /// Multiplier applied to the edge offset that SetArrowLocalPosition eases radar and flag
        /// arrows toward.
        /// </summary>
        public float DistanceModule = 1f;
        [SerializeField]
        private Transform _src;
        [SerializeField]
        private Transform _target;

        /// <summary>
        /// Tracks from the player's root to the target's model. The icon box starts hidden, and
        /// only the branches that pick an icon turn it on. Enemies get red, or their camp colour in
        /// the camp-flag mode when that controller is active; teammates get green. Every colour
        /// goes through ModifyColorAlpha.
        /// </summary>
        public void SetUpRadarArrow(UnitManager playerUnit, UnitManager targetUnit)
        {
            _arrowType = ArrowType.RadarArrow;
            _src = playerUnit.Keeper.Root;
            _target = targetUnit.Keeper.Model;
            IconBox.gameObject.SetActive(false);

            if (_isFleetStrikeMode)
            {
                SetUpRadarArrowInFleetStrikeMode(playerUnit, targetUnit);
                return;
            }
            

            if (!BattleContext.IsTeammate(targetUnit, playerUnit))
            {
                if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
                {
                    if (BattlefieldMgr.Inst.GameController is InfiniteBattleCampFlagController campFlagController)
                    {
                        SetArrowColor(ModifyColorAlpha(campFlagController.GetArrowColor(campFlagController.GetClientCamp(targetUnit.InfiniteBattleCamp))));
                    }
                    else
                    {
                        SetArrowColor(ModifyColorAlpha(Color.red));
                    }
                }
                else
                {
                    SetArrowColor(ModifyColorAlpha(Color.red));
                }

                
                

                if (GameRoomMgr.Inst.GameMode == GameMode.DeploymentAirbase)
                {
                    // The cast yields null when the unit is not an airbase facility, and the
                    // facility type then falls back to its default value.
                    var facilityAgent = BattlefieldMgr.Inst.GetUnit(targetUnit.HashCode) as AirBaseFacilityAgent;

                    var facilityType = facilityAgent?.FacilityType ?? default;

                    if (facilityType == AirbaseFacilityType.CommandPostDefence ||
                        CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility((int)facilityType))
                    {
                        IconBox.gameObject.SetActive(true);

                        string assetAddress = UIDataUtils.GetAirbaseFacilityRadarIcon(facilityType);

                        if (!string.IsNullOrEmpty(assetAddress))
                            IconSprite.sprite = Loader.SpriteLoader(assetAddress);
                    }
                    else
                    {
                        IconBox.gameObject.SetActive(false);
                    }

                    if (IconBox.gameObject.activeSelf)
                        MakePixelPerfect(IconSprite, 0.7f);
                }
                else if (targetUnit.SpecificType == SpecificType.Boss)
                {
                    IconBox.gameObject.SetActive(true);
                    IconBox.color = Color.red;

                    IconSprite.sprite = Loader.SpriteLoader("Icon_Target_Boss");
                    MakePixelPerfect(IconSprite, 0.7f);
                }
                else if (targetUnit.SpecificType == SpecificType.Missile)
                {
                    IconBox.gameObject.SetActive(true);
                    IconSprite.sprite = Loader.SpriteLoader("Icon_Anti-aircraft_empty_missile");
                    MakePixelPerfect(IconSprite, 0.7f);
                }

                // Runs after the airbase, boss and missile branches, so for flag targets, or in
                // graveyard PvP mode, this icon replaces theirs. In the switch, a specific type
                // with no case keeps whatever sprite was set before.
                if (BattleManager.IsFlagTarget(targetUnit) ||
                    GameRoomMgr.Inst.GameMode == GameMode.PlayerFlagGraveyardPvp)
                {
                    IconBox.gameObject.SetActive(true);

                    if (GameRoomMgr.Inst.GameMode == GameMode.PlayerFlagGraveyardPvp)
                    {
                        // A UnitFlag of 1 shows the NPC icon; every other value shows the player
                        // icon.
                        IconSprite.sprite = Loader.SpriteLoader(targetUnit.UnitFlag == 1 ? "Icon_NPC" : "Icon_Player");
                    }
                    else
                    {
                        switch (targetUnit.SpecificType)
                        {
                            case SpecificType.AntiAircraftGun:
                                IconSprite.sprite = Loader.SpriteLoader("Icon_Anti-aircraft_guns");
                                break;
                            case SpecificType.Missile:
                                IconSprite.sprite = Loader.SpriteLoader("Icon_Anti-aircraft_empty_missile");
                                break;
                            case SpecificType.Hader:
                                IconSprite.sprite = Loader.SpriteLoader("Icon_Radar");
                                break;
                            case SpecificType.Uav:
                                IconSprite.sprite = Loader.SpriteLoader("Icon_UAV");
                                break;
                            case SpecificType.Balloonbomb:
                                IconSprite.sprite = Loader.SpriteLoader("Icon_Balloonbomb");
                                break;
                            case SpecificType.Plane:
                                IconSprite.sprite = Loader.SpriteLoader("Plane_Versus_E");
                                break;
                        }
                    }

                    MakePixelPerfect(IconSprite, 0.7f);
                }
            }
            else
            {
                SetArrowColor(ModifyColorAlpha(Color.green));

                if (targetUnit.SpecificType == SpecificType.Missile)
                {
                    IconBox.gameObject.SetActive(true);
                    IconSprite.sprite = Loader.SpriteLoader("Icon_Anti-aircraft_empty_missile");
                    MakePixelPerfect(IconSprite, 0.7f);
                }
            }
        }

        /// <summary>
        /// Source and target are the same flag transform. The sizing distance is therefore zero
        /// (factor 1.5, clamped to 1.2), and the direction depends only on the flag's viewport
        /// position. The arrow starts hidden until the first OnUpdate.
        /// </summary>
        public void SetFlagArror(FlagHierarchyKeeper flagHierarchyKeeper)
        {
            _arrowType = ArrowType.FlagArrow;
            _src = flagHierarchyKeeper.transform;
            _target = flagHierarchyKeeper.transform;
            _flagHierarchyKeeper = flagHierarchyKeeper;
            IconBox.gameObject.SetActive(true);
            Visible = false;
        }

        /// <summary>
        /// Keeps whatever colour and icon the arrow already has; only the type and the tracked
        /// transforms change.
        /// </summary>
        public void SetMissileArrow(UnitManager playerUnit, Transform missile)
        {
            _arrowType = ArrowType.MissileArrow;
            _src = playerUnit.Keeper.Root;
            _target = missile;
        }

        /// <summary>
        /// Keeps the RGB channels and replaces alpha with 156 scaled by UIDataUtils.CX.
        /// </summary>
        private static Color ModifyColorAlpha(Color color)
        {
            color.a = 156 * UIDataUtils.CX;
            return color;
        }

        /// <summary>
        /// Rotates this transform so the arrow points at the target. For radar arrows, a target
        /// that is on screen or beyond the show distance hides the arrow and leaves the rotation
        /// unchanged.
        /// </summary>
        private void SetArrowParentRotate(Transform src, Transform target)
        {
            // GetRotateZAngle2 returns -1 for an on-screen target. A real result lies between 90
            // and 450, since Atan2 spans -180..180 before 270 is added, so the sentinel cannot be
            // confused with an angle.
            var angle = GetRotateZAngle2(src, target);

            if (_arrowType == ArrowType.RadarArrow)
            {
                if (angle == -1 || !InShowDistance(src, target))
                {
                    Visible = false;
                    return;
                }
                Visible = true;
            }

            // First reduces the angle below 360, then shifts it by ten degrees: (2a/20 - 1) * 10
            // equals a - 10, so 450 becomes 90 and then 80. LerpAngle moves deltaTime*5 of the way
            // toward that angle each frame along the shortest way round, so crossing 0/360 does
            // not spin the arrow.
            angle %= 360;
            angle = (2 * angle / 20.0f - 1) * 10;
            angle = Mathf.LerpAngle(_lastRotateZAngle, angle, Time.deltaTime * 5);

            _localEulerAngles.z = angle;
            transform.localEulerAngles = _localEulerAngles;
            _lastRotateZAngle = angle;
        }

        /// <summary>
        /// Compares squared lengths, so no square root is needed.
        /// </summary>
        private static bool InShowDistance(Transform src, Transform target)
        {
            var vec = src.position - target.position;
            return vec.sqrMagnitude < RadarShowDisatanceSqr;
        }
        
        /// <summary>
        /// Returns the screen-space angle from the screen centre to the target plus 270 degrees. It
        /// returns -1 when the target is inside the viewport box, and 0 when either transform is
        /// missing. Only the target's position is used; src is only null-checked.
        /// </summary>
        private static float GetRotateZAngle2(Transform src, Transform target)
        {
            var angleZ = 0f;
            if (src && target)
            {
                var targetViewPoint = MonoSingleton<CameraManager>.Inst.CurrentCamera.WorldToViewportPoint(target.position);
                var relativeTargetViewPoint = GetRelativePoint(targetViewPoint);

                if (IsInCameraViewport(relativeTargetViewPoint))
                {
                    return -1;
                }

                if (targetViewPoint.z < 0) // 对方在相机背面，y（竖值）轴镜像反转
                {
                    // Behind the camera, the recentred x is pushed outward. If |x| is between 0.2
                    // and 1, it is multiplied by 5|x| clamped to 1..3, so 0.3 becomes 0.45.
                    // Otherwise, if |x| is below 3, it is multiplied by 3/|x| clamped to 1..3, so
                    // 0.1 becomes 0.3 and 2 becomes 3. Larger values are left alone.
                    var xAbsValue = Mathf.Abs(relativeTargetViewPoint.x);
                    if (xAbsValue > 0.2f && xAbsValue < 1)
                    {
                        xAbsValue *= 5;
                        xAbsValue = Mathf.Clamp(xAbsValue, 1, 3);
                        relativeTargetViewPoint.x = relativeTargetViewPoint.x * xAbsValue;
                    }
                    else if (xAbsValue < 3)
                    {
                        xAbsValue = 3 / xAbsValue;
                        xAbsValue = Mathf.Clamp(xAbsValue, 1, 3);
                        relativeTargetViewPoint.x = xAbsValue * relativeTargetViewPoint.x;
                    }
                }

                // 获取朝向对方需要旋转的角度
                angleZ = Mathf.Atan2(relativeTargetViewPoint.y, relativeTargetViewPoint.x) * 57.29578f + 270;
            }
            return angleZ;
        }

        /// <summary>
        /// 坐标系换算，世界相对屏幕，由左下角变为中心点
        /// </summary>
        /// <param name="targetViewPoint"></param>
        /// <returns></returns>
        private static Vector3 GetRelativePoint(Vector3 targetViewPoint)
        {
            //x的取值为： 从左到右 -0.5 - 0.5 , y与x相同
            Vector3 relativePoint;
            // 下面只是一个坐标系的转化：世界相对屏幕，左下角为零到相对屏幕中心，左下角为负无穷到右上角（是反着的）
            // 坐标系中有物体的时候 中间x,y = 0,0 z = 1000
            // 坐标系物体到了相机后面 x,y = 0,0 z = -1000
            if (targetViewPoint.z < 0) // z是 相机到物体的距离  是在相机的后面进行旋转
            {
                // Example: viewport (0.8, 0.5) in front of the camera becomes (0.3, 0); behind the
                // camera, the same point becomes (-0.3, 0).
                relativePoint = new Vector3(0.5f - targetViewPoint.x, 0.5f - targetViewPoint.y, targetViewPoint.z);
            }
            else
            {
                relativePoint = new Vector3(targetViewPoint.x - 0.5f, targetViewPoint.y - 0.5f, targetViewPoint.z);
            }

            return relativePoint;
        }

        /// <summary>
        /// 物体是否在镜头范围内
        /// </summary>
        /// <param name="targetViewPoint"></param>
        /// <returns></returns>
        private static bool IsInCameraViewport(Vector3 targetViewPoint)
        {
            // Anything behind the camera counts as off-screen. In front, the point must lie within
            // ±0.49 of the centre on both axes, a box slightly smaller than the screen, so a
            // target right at the edge still counts as off-screen.
            if (targetViewPoint.z < 0) // z是 相机到物体的距离  是在相机的后面进行旋转
            {
                return false;
            }

            if ((targetViewPoint.x < -0.49 || targetViewPoint.x > 0.49) ||
                (targetViewPoint.y < -0.49 || targetViewPoint.y > 0.49))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Slides ArrowEntity along this transform's rotated local y axis toward an edge distance.
        /// Nothing moves while the target is on screen, and flag arrows are also hidden then.
        /// </summary>
        private void SetArrowLocalPosition(Transform src, Transform target)
        {
            if (src && target)
            {
                var targetViewPoint = MonoSingleton<CameraManager>.Inst.CurrentCamera.WorldToViewportPoint(target.position);
                var relativeTargetViewPoint = GetRelativePoint(targetViewPoint);
                if (IsInCameraViewport(relativeTargetViewPoint))
                {
                    if (_arrowType == ArrowType.FlagArrow)
                    {
                        Visible = false;
                    }
                    return;
                }


                float finalYPos = 0f;


                if (_arrowType == ArrowType.RadarArrow)
                {
                    // Radar arrows pick one of four fixed offsets. The choice depends on which
                    // side of the camera the target is on and whether its depth along the view
                    // axis is within 500 units.
                    if (relativeTargetViewPoint.z > 0) //相机前面
                    {
                        finalYPos = relativeTargetViewPoint.z < 500 ? 303 : 253;
                    }
                    else // 相机后面
                    {
                        finalYPos = relativeTargetViewPoint.z > -500 ? 354 : 422;
                    }
                }
                else
                {
                    // 旗帜箭头偏移值
                    finalYPos = calcYPos();
                }


                // SmoothDamp eases from the current y toward the offset times DistanceModule. It
                // takes roughly 0.38 s for radar arrows and 0.2 s for flag arrows, using the
                // velocity kept in _arrowLocalYVelocity.
                var currY = ArrowEntity.localPosition.y;

                if (_arrowType == ArrowType.RadarArrow)
                {
                    currY = Mathf.SmoothDamp(currY, finalYPos * DistanceModule, ref _arrowLocalYVelocity, 0.38f);
                }
                else
                {
                    currY = Mathf.SmoothDamp(currY, finalYPos * DistanceModule, ref _arrowLocalYVelocity, 0.2f);
                }


                // Only y is written, so ArrowEntity's local x and z are set back to zero each
                // time.
                _localPosition.y = currY;
                ArrowEntity.localPosition = _localPosition;
            }
        }

        /// <summary>
        /// Scales the arrow image by distance: squared distance times 2.5e-7, capped at 1, is
        /// subtracted from 1.5, then the factor is clamped to 0.8..1.2. At 1000 units this gives
        /// 1e6 * 2.5e-7 = 0.25 and 1.5 - 0.25 = 1.25, clamped to 1.2. At 2000 units or more, the
        /// cap gives 0.5, clamped to 0.8. The size is rewritten only when the unclamped factor
        /// differs from the stored clamped one by more than 0.0001.
        /// </summary>
        private void SetArrowsSize(Transform src, Transform target)
        {
            var dist = src.position - target.position;
            var distSqr = dist.sqrMagnitude * 2.5e-7f;
            if (distSqr > 1)
            {
                distSqr = 1;
            }

            var modSize = 1.5f - distSqr;
            if (Math.Abs(_scaleModule - modSize) > 0.0001f)
            {
                _scaleModule = 1.5f - distSqr;
                _scaleModule = Mathf.Clamp(_scaleModule, 0.8f, 1.2f);
                ArrowSprite.rectTransform.sizeDelta = _arrowSize * _scaleModule;
            }
        }

        private void SetArrowColor(Color color)
        {
            ArrowSprite.color = color;
        }

        private float _scaleModule;

        /// <summary>
        /// Resets the graphic to its sprite's native size, then multiplies that size by scale: 0.7
        /// in SetUpRadarArrow, the default 1 in the fleet strike setup.
        /// </summary>
        private static void MakePixelPerfect(Graphic sprite, float scale = 1f)
        {
            sprite.SetNativeSize();
            var rectTransform = sprite.rectTransform;
            var size = rectTransform.sizeDelta;
            size *= scale;
            rectTransform.sizeDelta = size;
        }

        /// <summary>
        /// Returns the distance from the screen centre to the screen edge, along the direction of
        /// this transform's z rotation, minus a 20-unit margin. angle1 is the angle of the
        /// centre-to-corner diagonal. Each branch decides whether the direction meets a horizontal
        /// edge (half-height divided by cos) or a vertical edge (half-width divided by cos). On
        /// 1920x1080, angle1 is about 29.4, so 0 degrees gives 540 - 20 = 520 and 90 degrees gives
        /// 960 - 20 = 940.
        /// </summary>
        [global::InspectorButton]
        private float calcYPos()
        {
            // 获取ArrowRoot节点的z轴旋转角
            var angle = transform.eulerAngles.z;

            // 计算屏幕中心点 与 坐标户(0,0)原点的距离
            var centerX = Screen.width / 2;
            // Integer division, so an odd width or height loses its half pixel.
            var centerY = Screen.height / 2;

            // 求出坐标系中原点x轴 与 到坐标系原点的连线的角度
            var angle1 = Mathf.Atan2(centerY, centerX) * 57.29578f;

            // 当前获取到的原点偏移由于ArrowRoot是一个长长方形紧靠在坐标系的顶端，还需要一个预设的偏移位置值
            var offset = 20;

            var dist = 0f; //距离

            /*
             * 按照顺时针规定坐标系为一个360度园圈 ： 根据当前角度来计算值
                    正ｙ(第二象限)
                        |  1
                        |
            (第三象限)x<-------z    对调轴    (第一象限)
                        |
                        |  3
             旋转x轴规定-->负ｙ(第四象限)
             旋转z轴规定，以ｙ轴正负轴为准 或 x轴负轴为准
             */
            if (angle >= 90 + angle1 && angle < 180)
            {
                dist = Mathf.Abs(centerY / Mathf.Cos(0.017453292f * (180 - angle)));
            }
            else if (angle > 90 && angle <= 90 + angle1)
            {
                dist = Mathf.Abs(centerX / Mathf.Cos(0.017453292f * (angle - 90)));
            }
            else if (angle >= 0 && angle <= 90 - angle1)
            {
                dist = Mathf.Abs(centerY / Mathf.Cos(0.017453292f * angle));
            }
            else if (angle >= 90 - angle1 && angle <= 90)
            {
                dist = Mathf.Abs(centerX / Mathf.Cos(0.017453292f * (90 - angle)));
            }
            else if (angle >= 270 + angle1 && angle <= 360)
            {
                dist = Mathf.Abs(centerY / Mathf.Cos(0.017453292f * (360 - angle)));
            }
            else if (angle >= 270 && angle <= 270 + angle1)
            {
                dist = Mathf.Abs(centerX / Mathf.Cos(0.017453292f * (angle - 270)));
            }
            else if (angle >= 270 - angle1 && angle <= 270)
            {
                dist = Mathf.Abs(centerX / Mathf.Cos(0.017453292f * (270 - angle)));
            }
            else if (angle >= 180 && angle <= 270 - angle1)
            {
                dist = Mathf.Abs(centerY / Mathf.Cos(0.017453292f * (angle - 180)));
            }

            return dist - offset;
        }
        
#region 新编队模式 -- 不同队之间温和样式的雷达

        /// <summary>
        /// Both are assigned only by the fleet strike setup; in other modes they stay null.
        /// </summary>
        public UnitManager TargetUnitManager { get; private set; }
        public UnitManager SrcUnitManager { get; private set; }

        /// <summary>
        /// Fleet strike styling: green for teammates and red otherwise, applied to the arrow with
        /// ModifyColorAlpha's alpha and to the icon box at full alpha. Only aircraft carriers and
        /// destroyers get an icon, at native size, and only they mark the arrow as a ship arrow.
        /// Other targets keep the icon box hidden, as SetUpRadarArrow hid it before calling here.
        /// </summary>
        private void SetUpRadarArrowInFleetStrikeMode(UnitManager playerUnit, UnitManager targetUnit)
        {
            var enemyIndicatorColor = BattleContext.IsTeammate(targetUnit, playerUnit)
                ? Color.green
                : Color.red;
            SetArrowColor(ModifyColorAlpha(enemyIndicatorColor));
            IconBox.color = enemyIndicatorColor;
            // Clears any icon rotation left from earlier use; ship arrows then set it again on
            // every update.
            IconSprite.transform.localEulerAngles = Vector3.zero;
            _isShipArrow = false;
            
            if (targetUnit.SpecificType == SpecificType.AircraftCarrier)
            {
                IconBox.gameObject.SetActive(true);
                IconSprite.sprite = Loader.SpriteLoader("Icon_AircraftCarrier");
                MakePixelPerfect(IconSprite);
                _isShipArrow = true;
            }
            else if (targetUnit.SpecificType == SpecificType.Destroyer)
            {
                IconBox.gameObject.SetActive(true);
                IconSprite.sprite = Loader.SpriteLoader("Icon_Destroyer");
                MakePixelPerfect(IconSprite);
                _isShipArrow = true;
            }

            SrcUnitManager = playerUnit;
            TargetUnitManager = targetUnit;
        }

        /// <summary>
        /// Uses the same recentred ±0.49 test as the arrows, so a position behind the camera is
        /// never in view.
        /// </summary>
        public static bool IsInCameraView(Vector3 pos)
        {
            var targetViewPoint = MonoSingleton<CameraManager>.Inst.CurrentCamera.WorldToViewportPoint(pos); 
            var relativeTargetViewPoint = GetRelativePoint(targetViewPoint);
            return IsInCameraViewport(relativeTargetViewPoint);
        }

        /// <summary>
        /// 在新编队模式下 -- 针对不同队之间友军显示该敌方船只的方位
        /// </summary>
        /// <returns></returns>
        private bool OnUpdateInFleetStrikeMode()
        {
            // The arrow is hidden when a parent unit is set and on screen. This method always
            // returns true, so in this mode OnUpdate reports false only for missing or inactive
            // transforms.
            var result = true;
            
            if (_parentUnitManager && IsInCameraView(_parentUnitManager.transform.position))
            {
                result = false;
            }

            Visible = result;

            // Checked before rotating. SetArrowParentRotate can still hide a radar arrow during
            // this frame, and position and size are updated regardless.
            if (Visible)
            {
                SetArrowParentRotate(_src, _target);

                if (_arrowType == ArrowType.RadarArrow)
                {
                    SetArrowLocalPosition(_src, _target);
                }

                SetArrowsSize(_src, _target);
                
                if (_isShipArrow)
                {
                    // Sets the icon's world rotation to Euler (0, 1, 0), so it stays nearly
                    // upright instead of turning with the arrow root.
                    IconSprite.transform.eulerAngles = Vector3.up;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Looks up the unit by the target's ParentHashCode; the result feeds the on-screen check
        /// in OnUpdateInFleetStrikeMode.
        /// </summary>
        private void SetUpParentUnit(UnitManager targetUnit)
        {
            _parentUnitManager = BattleContext.GetUnitManager(targetUnit.ParentHashCode);
        }

        private bool _isFleetStrikeMode;
        private bool _isShipArrow;
#endregion
        }
}
