/*
 * Drives a player plane through approach, deck landing, taxiing, stopping and take-off on its own
 * side's aircraft carrier, and runs a deck auto-repair handshake while the plane is stopped.
 * OnUpdate runs one handler per frame for CurrentState; the handlers move the plane by setting the
 * player transform directly, using DOTween tweens for the touchdown and the wheels. The owner also
 * calls SpeedChangeOnTerrain, which is what sets the Stop state. LandHeight (plane height above
 * the deck plus deck height from a downward raycast) is the height every landing, sliding and
 * take-off check compares against. Auto-repair moves a local state one step at a time, and each
 * step waits for the server to echo the previous state.
 */
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.ObscuredTypes;
using VelviVo;

namespace Dravinix
{
    public class TakeOffAndLandControl
    {
        /// <summary>
        /// Resolves the carrier and its TakeOffAndLandBounds lazily and tries again on each read
        /// until they are found; as a side effect it also fills aircraftCarrier, which OnOutRange
        /// and OnInRange read without a null check.
        /// </summary>
        TakeOffAndLandBounds ValidBounds
        {
            get
            {
                if (!validBounds)
                {
                    UnitManager player = BattleContext.CurrentPlayer;
                    if (player)
                    {
                        aircraftCarrier = BattlefieldUnitsMgr.Inst.GetAircraftCarrier(player.InfiniteBattleCamp);
                        if (aircraftCarrier)
                        {
                            validBounds = aircraftCarrier.GetComponent<TakeOffAndLandBounds>();
                        }
                    }
                }

                return validBounds;
            }
        }

        readonly Dictionary<string, float> specialPlaneOffsetYDict = new();

        /// <summary>
        /// Reused raycast buffer; only the first five ship-layer hits below the plane are
        /// considered.
        /// </summary>
        readonly RaycastHit[] _hitInfos = new RaycastHit[5];

        /// <summary>
        /// One shared request object; its state is changed in place and resent for every
        /// auto-repair step.
        /// </summary>
        readonly AutoRepairData autoRepairData = new();

        PlayerControl5 playerCtrl;

        Transform playerTrans;
        Transform planeModeTrans;

        TakeOffAndLandBounds validBounds;
        TakeOffAndLandParams _params;

        UnitManager aircraftCarrier;

        /// <summary>
        /// Height of the plane's pivot above the deck surface, set once in InitPlaneHeightParams.
        /// </summary>
        float planeHeight;
        float terrainHeight;

        /// <summary>
        /// True while the touchdown tween runs, so OnCollideTerrain starts it only once.
        /// </summary>
        bool collideTweening;

        /// <summary>
        /// SmoothDamp velocity for the ground speed; it is reset to zero when touchdown ends so
        /// damping starts fresh.
        /// </summary>
        float speedVelocity;

        PlayerPlaneHierarchyKeeper PlaneKeeper;

        /// <summary>
        /// Wheel local Y captured before any tween moves it; ExpandWheel returns to it and
        /// FoldWheel offsets from it.
        /// </summary>
        float wheelOriginY;

        /// <summary>
        /// Model pitch applied on touchdown, taken from the hangar display rotation.
        /// </summary>
        float stopEulerX;

        BoxCollider planeModelCollider;
        /// <summary>
        /// Original collider height, cached so that scaling and restoring never compound.
        /// </summary>
        float planeColliderSizeY;

        SimpleSpin spinControl;

        float _wheelOffsetY;

        PlaneComponentVisibleController JL;

        /// <summary>
        /// Braking flag: set at touchdown, cleared by DropControl and on entering Stop; it blocks
        /// take-off, climbing and pitch-up.
        /// </summary>
        bool _isStopping;

        /// <summary>
        /// Auto-repair timings: the three durations come from config, and the three timestamps use
        /// Time.realtimeSinceStartup.
        /// </summary>
        float waitingTime;
        float repairTime;
        float interruptTime;
        float repairStartTime;
        float repairEndTime;
        float requireCompleteTime;

        /// <summary>
        /// Last state shown in the UI, so tips and notifier calls fire only on a change.
        /// </summary>
        AutoRepairState preAutoRepairState;

        /// <summary>
        /// Subscribes to damage and repair-response messages; the owner must call Dispose to remove
        /// them.
        /// </summary>
        public TakeOffAndLandControl(PlayerControl5 ctrl, Transform playerTF, Transform modelTF)
        {
            playerCtrl = ctrl;
            playerTrans = playerTF;
            planeModeTrans = modelTF;
            Init();

            Messenger<BroadcastDamageData>.AddListener("UnitDecreaseHP", OnUnitDecreaseHP);
            Messenger<AutoRepairData>.AddListener("MSG_AutoRepairData", OnAutoRepairResponse);
        }

        public void Dispose()
        {
            Messenger<BroadcastDamageData>.RemoveListener("UnitDecreaseHP", OnUnitDecreaseHP);
            Messenger<AutoRepairData>.RemoveListener("MSG_AutoRepairData", OnAutoRepairResponse);
        }

        public TakeOffState CurrentState { get; private set; }

        public bool InControlling { get; private set; }

        /// <summary>
        /// Order matters: the wheel origin and collider height are read before any tween or scaling
        /// changes them, and DropControl puts the controller in InRange with control released.
        /// </summary>
        void Init()
        {
            ExecuteOrder executeOrder = playerTrans.GetComponent<ExecuteOrder>();
            PlaneKeeper = executeOrder.Keeper;
            string planeCode = executeOrder.playerPlaneAction.PlaneCode;

            InitPlaneHeightParams(planeCode, executeOrder.playerPlaneAction.EggPlaneCode);

            _params = Loader.ScriptableConfigLoader<TakeOffAndLandParams>("TakeOffAndLandParams");

            // A PlaneComponentVisibleController found below replaces this offset with 0, so the
            // wheel then folds in place.
            _wheelOffsetY = _params.GetWheelFoldOffset(planeCode);
            GetWheelOriginY();

            planeModelCollider = PlaneKeeper.PlaneMaterialLoader.transform.parent.GetComponent<BoxCollider>();
            planeColliderSizeY = planeModelCollider.size.y;

            spinControl = PlaneKeeper.EccentricWheel.GetComponent<SimpleSpin>();

            JL = PlaneKeeper.GetComponentInChildren<PlaneComponentVisibleController>();
            if (JL)
            {
                _wheelOffsetY = 0f;
            }

            DropControl();

            InitAutoRepair();
        }

        /// <summary>
        /// For example, a hangar display y of 0.4 gives planeHeight 2.0, and a deck hit at y 10
        /// gives LandHeight 12.
        /// </summary>
        float LandHeight => planeHeight + terrainHeight;

        /// <summary>
        /// Measures the deck height under the plane into terrainHeight and reports whether that
        /// surface is at or above the landing bounds' origin. It reads the validBounds field, which
        /// OnUpdate's guard has already resolved.
        /// </summary>
        bool CalcDownTerrainHeight()
        {
            int hitCount = Physics.RaycastNonAlloc(playerTrans.position, Vector3.down, _hitInfos, 100f, LayerMgr.LayerMask_Ship);
            if (hitCount > 0)
            {
                // The first hit seeds the maximum; a later hit can raise it only if it is tagged
                // TakeOffPosition.
                float maxY = _hitInfos[0].point.y;
                for (int i = 1; i < hitCount; i++)
                {
                    var hitInfo = _hitInfos[i];
                    if (hitInfo.transform.gameObject.CompareTag("TakeOffPosition"))
                    {
                        float y = hitInfo.point.y;
                        if (y > maxY)
                        {
                            maxY = y;
                        }
                    }
                }
                terrainHeight = maxY;

                return terrainHeight >= validBounds.transform.position.y;
            }
            else
            {
                // With no ship below, LandHeight becomes 0 and the caller treats the plane as off
                // the deck.
                terrainHeight = -planeHeight;

                return false;
            }
        }

        /// <summary>
        /// Adds 1.6 to the hangar display height; for example, a display y of 0.4 gives planeHeight
        /// 2.0.
        /// </summary>
        void InitPlaneHeightParams(string planeCode, string eggPlaneCode)
        {
            const float colliderFactor = 1.6f;//战机预制体自带碰撞体的y放缩

            if (specialPlaneOffsetYDict.ContainsKey(planeCode))
            {
                planeHeight = specialPlaneOffsetYDict[planeCode] + colliderFactor;
            }
            else
            {
                var position = CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayPosition_3DHangar(planeCode, eggPlaneCode);
                planeHeight = position.y + colliderFactor;
            }

            var eulerAngles = CfgDataCollection.GetPlaneCodeMgr().GetGetPlaneDisplayRotation_3DHangar(planeCode);
            stopEulerX = eulerAngles.x;
        }

        /// <summary>
        /// Landing is allowed only outside aerobatics, in the InRange state, over the deck, and low
        /// enough: with LandHeight 12 and a tolerance of 1.5, the plane must be at or below 13.5.
        /// </summary>
        public bool CanEnterLandStep()
        {
            if (!playerCtrl.IsAerobatic)
            {
                if (!playerCtrl.AerobaticLastStep)
                {
                    if (CurrentState == TakeOffState.InRange)
                    {
                        //方法内会修正terrainHeight值
                        if (CalcDownTerrainHeight() && playerTrans.position.y <= LandHeight + _params.landToleranceHeight)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        void FallCamera()
        {
        }

        void RiseCamera()
        {
        }

        /// <summary>
        /// Killing the wheel's running tweens first stops a fold and an expand from fighting; an
        /// inactive wheel is skipped.
        /// </summary>
        void FoldWheel()
        {
            if (PlaneKeeper == null || PlaneKeeper.Wheel == null || !PlaneKeeper.Wheel.gameObject.activeInHierarchy) return;

            DOTween.Kill(PlaneKeeper.Wheel);
            float tweenDuration = _params.wheelTweenTime;
            Ease tweenEase = _params.wheelFoldEase;
            // The wheel squashes to 0.2 and is hidden only when the scale tween ends, at which
            // point the alternate visuals are shown.
            PlaneKeeper.Wheel.DOScaleY(0.2f, tweenDuration).OnComplete(() =>
            {
                PlaneKeeper.Wheel.gameObject.SetActive(false);
                if (JL)
                {
                    JL.Visible = true;
                }
            });
            PlaneKeeper.Wheel.DOLocalMoveY(_wheelOffsetY + wheelOriginY, tweenDuration).SetEase(tweenEase);
        }

        /// <summary>
        /// Unlike FoldWheel, this also runs on an inactive wheel, because OnStart reactivates it.
        /// </summary>
        void ExpandWheel()
        {
            if (PlaneKeeper == null || PlaneKeeper.Wheel == null) return;
            DOTween.Kill(PlaneKeeper.Wheel);
            float tweenDuration = _params.wheelTweenTime;
            Ease tweenEase = _params.wheelExpandEase;
            PlaneKeeper.Wheel.DOScaleY(1f, tweenDuration).OnStart(() =>
            {
                PlaneKeeper.Wheel.gameObject.SetActive(true);
                if (JL)
                {
                    JL.Visible = false;
                }
            });
            PlaneKeeper.Wheel.DOLocalMoveY(wheelOriginY, tweenDuration).SetEase(tweenEase);
        }

        /// <summary>
        /// Raises the collider height by colliderSizeFactor while the plane is near the deck;
        /// RestorePlaneCollider sets it back to the cached value.
        /// </summary>
        void ScalePlaneCollider()
        {
            if (planeModelCollider)
            {
                var colliderSize = planeModelCollider.size;
                colliderSize.y = planeColliderSizeY * _params.colliderSizeFactor;
                planeModelCollider.size = colliderSize;
            }
        }

        void RestorePlaneCollider()
        {
            if (planeModelCollider)
            {
                var colliderSize = planeModelCollider.size;
                colliderSize.y = planeColliderSizeY;
                planeModelCollider.size = colliderSize;
            }
        }

        void GetWheelOriginY()
        {
            wheelOriginY = PlaneKeeper.Wheel.localPosition.y;
        }

        /// <summary>
        /// Nothing runs until the carrier bounds exist, which also makes sure aircraftCarrier and
        /// validBounds are set for every handler.
        /// </summary>
        public void OnUpdate()
        {
            if (!ValidBounds) return;

            var personInput = ControlInputMgr.Inst.Output;//玩家手指输入的joystick失透度
            float currentSpeed = playerCtrl.speedControl.GetSpeed();

            switch (CurrentState)
            {
                case TakeOffState.OutRange:
                    OnOutRange();
                    break;
                case TakeOffState.InRange:
                    OnInRange();
                    break;
                case TakeOffState.CollideTerrain:
                    OnCollideTerrain(currentSpeed);
                    break;
                case TakeOffState.SlideOnTerrain:
                    OnSlideTerrain(currentSpeed, personInput);
                    break;
                case TakeOffState.FallOff:
                    OnFallOff();
                    break;
                case TakeOffState.Stop:
                    OnStop(currentSpeed, personInput);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Disables the wheel spin and tells listeners that this controller now moves the plane.
        /// </summary>
        void TakeControl()
        {
            spinControl.enabled = false;
            InControlling = true;
            Messenger<bool>.Broadcast("MSG_TakeOffAndLandControl", true);
        }

        /// <summary>
        /// Returns to InRange rather than OutRange, so after take-off the plane stays eligible to
        /// land while still inside the bounds.
        /// </summary>
        void DropControl()
        {
            spinControl.enabled = true;
            InControlling = false;
            _isStopping = false;
            CurrentState = TakeOffState.InRange;
            Messenger<bool>.Broadcast("MSG_TakeOffAndLandControl", false);
        }

        /// <summary>
        /// Entering the bounds over a live carrier lowers the wheels and enlarges the collider.
        /// </summary>
        void OnOutRange()
        {
            Vector3 playerPos = playerTrans.position;
            if (aircraftCarrier.Action.IsAlive && ValidBounds.IsInBounds(playerPos))
            {
                CurrentState = TakeOffState.InRange;
                ExpandWheel();
                ScalePlaneCollider();
                TextManager.Inst.ShowSmallTip(LanguageManager.GetValue("LandingAllowedTip"), 1f);
            }
        }

        /// <summary>
        /// Touchdown takes precedence; otherwise, leaving the bounds or losing the carrier folds
        /// the wheels and restores the collider.
        /// </summary>
        void OnInRange()
        {
            if (CanEnterLandStep())
            {
                CurrentState = TakeOffState.CollideTerrain;
                TextManager.Inst.HideSmallTip();
            }
            else
            {
                Vector3 playerPos = playerTrans.position;
                if (!ValidBounds.IsInBounds(playerPos) || !aircraftCarrier.Action.IsAlive)
                {//出界或甲板消失
                    CurrentState = TakeOffState.OutRange;
                    FoldWheel();
                    RestorePlaneCollider();
                    TextManager.Inst.HideSmallTip();
                }
            }
        }

        /// <summary>
        /// Runs each frame while stopped: the plane dies if no deck is left below, it returns to
        /// sliding if speed rises, and otherwise it keeps the repair handshake moving and levels
        /// the pitch.
        /// </summary>
        void OnStop(float currentSpeed, Vector2 currentInput)
        {
            //可能处于地面空档，方法内会修正terrainHeight值
            if (!CalcDownTerrainHeight())
            {
                MakePlayerDie();
                ExitAutoRepair();
                return;
            }

            RotateOnTerrain(currentSpeed, currentInput);

            // Speeding up cancels any repair and goes back to sliding with braking cleared, so
            // take-off becomes possible.
            if (currentSpeed > _params.stopSpeed)
            {
                ExitAutoRepair();
                CurrentState = TakeOffState.SlideOnTerrain;
            }
            else
            {
                CheckAutoRepair();

                //恢复重置在降落中被脚本修改过的角度
                Vector3 eulerAngles = playerTrans.eulerAngles;
                if (Mathf.Abs(Mathf.DeltaAngle(eulerAngles.x, 0)) > 0.001)
                {
                    var correctedEulerAngles = eulerAngles;
                    correctedEulerAngles.x = 0f;
                    // Each frame moves a Time.smoothDeltaTime fraction of the way toward zero
                    // pitch, so levelling eases out and stops once within 0.001 degrees.
                    Quaternion rotation = Quaternion.Lerp(Quaternion.Euler(eulerAngles), Quaternion.Euler(correctedEulerAngles), Time.smoothDeltaTime);
                    playerTrans.rotation = rotation;
                }

                Messenger.Broadcast("InStopSpeed");
            }
        }

        /// <summary>
        /// The height condition means the plane must first climb above the landing tolerance, which
        /// the climb in OnSlideTerrain provides.
        /// </summary>
        bool CanTakeoff(float currentSpeed)
        {
            return currentSpeed > _params.takeOffSpeed
                && playerTrans.position.y > LandHeight + _params.landToleranceHeight
                && !_isStopping;
        }

        void MakePlayerDie()
        {
            playerCtrl.executeOrder.Keeper.Model.GetComponent<FighterOnTrigger>().ApplyDamage();
        }

        /// <summary>
        /// Per-frame taxiing: it checks the deck, checks for take-off, turns, moves forward, and
        /// then fixes the height.
        /// </summary>
        void OnSlideTerrain(float currentSpeed, Vector2 currentInput)
        {
            //可能处于地面空档，方法内会修正terrainHeight值
            if (!CalcDownTerrainHeight())
            {
                MakePlayerDie();
                return;
            }

            if (CanTakeoff(currentSpeed))
            {
                DropControl();
                return;
            }

            RotateOnTerrain(currentSpeed, currentInput);
            Move(currentSpeed);

            Vector3 playerPos = playerTrans.position;
            float takeOffSpeed = _params.takeOffSpeed;

            // Below take-off speed and near the deck, the plane is pinned to LandHeight; adding
            // the difference gives exactly LandHeight.
            if (currentSpeed < takeOffSpeed && playerPos.y <= LandHeight + _params.landToleranceHeight)
            {
                playerPos.y += LandHeight - playerTrans.position.y;
            }

            // At take-off speed without braking, the plane climbs risePlaneSpeedFactor units per
            // second until CanTakeoff passes.
            if (!_isStopping && currentSpeed >= takeOffSpeed)
            {
                playerPos.y += Time.deltaTime * _params.risePlaneSpeedFactor;
            }

            // The height is read after Move, so the forward translation from this frame is kept.
            playerTrans.position = playerPos;
        }

        void OnCollideTerrain(float currentSpeed)
        {
            if (collideTweening)
                return;

            // Negative when the plane is above the deck. For example, level at y 13 with
            // LandHeight 12 and speed 20, the target is 20 units ahead horizontally and one local
            // unit down.
            float terrainDis = LandHeight - playerTrans.position.y;
            collideTweening = true;

            //黑洞模式下可能瞬时速度为负，导致着陆位置错误
            float forwardSpeed = Mathf.Max(currentSpeed, 0);
            //根据play down前向量计算出在地面上的投射点
            Vector3 predictedPlanePosition = Vector3.ProjectOnPlane(playerTrans.forward, Vector3.up).normalized * forwardSpeed + playerTrans.TransformPoint(new Vector3(0, terrainDis, 0));

            Vector3 targetEuler = new Vector3(0f, playerTrans.localEulerAngles.y, 0f);

            float tweenDuration = _params.landTerrainTime;
            // The player keeps its yaw and loses pitch and roll, while the model tilts to the
            // hangar pitch; both bounce over landTerrainTime.
            playerTrans.DOLocalRotate(targetEuler, tweenDuration).SetEase(Ease.OutBounce);

            Vector3 planetransEulerAngle = new Vector3(stopEulerX, 0f, 0f);
            planeModeTrans.DOLocalRotate(planetransEulerAngle, tweenDuration).SetEase(Ease.OutBounce);

            TakeControl();
            // Control is taken before the move tween, so the spin and other listeners stop before
            // the plane is driven.
            playerTrans.DOMove(predictedPlanePosition, tweenDuration).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                playerTrans.eulerAngles = targetEuler;
                // On completion it snaps the final rotation, resets the speed damping, and starts
                // sliding in braking mode.
                speedVelocity = 0f;

                CurrentState = TakeOffState.SlideOnTerrain;
                _isStopping = true;//滑行状态就视为制动了

                collideTweening = false;
            });
        }

        void OnFallOff()
        {
            DropControl();
        }

        //根据Aerobatics里的计算修改
        float CalcInputProgressX(Vector2 acceleration)
        {
            // Gives a fraction of the maximum sideways acceleration; for example, with a maximum
            // of 2, an input x of -1 gives 0.5.
            float progressX = 1f / FlightAcceleration.maxAcceleration.x * Mathf.Abs(acceleration.x);
            return progressX;
        }

        /// <summary>
        /// Yaw comes from how far the stick is pushed, with its sign taken from the input
        /// direction; nose-up pitch is added only at take-off speed when not braking.
        /// </summary>
        void RotateOnTerrain(float currentSpeed, Vector2 currentInput)
        {
            Vector2 eulerFactor = Vector2.zero;

            float progressX = CalcInputProgressX(currentInput);

            eulerFactor.y = EasingCurvesUtil.easeInQuad(0,
                playerCtrl.speedControl.originRotateSpeed.y * _params.rotateSpeedFactor,
                 Mathf.Abs(progressX)) * Time.smoothDeltaTime;

            if (currentInput.x < 0f)
            {
                eulerFactor.y = -eulerFactor.y;
            }

            //如果是刹车就要保持着地的水平角度
            if (!_isStopping)
            {
                Vector3 eulerAngle = playerTrans.localEulerAngles;

                if (!_isStopping && currentSpeed >= _params.takeOffSpeed)
                {
                    // Nose-up pitch is negative in euler X, so DeltaAngle grows as the nose rises:
                    // x = 350 gives 10, and pitching continues while that is below risePlaneAngle.
                    if (Mathf.DeltaAngle(eulerAngle.x, 0f) < _params.risePlaneAngle)
                    {
                        eulerFactor.x = -Time.smoothDeltaTime * _params.risePlaneRotateSpeedFactor;
                    }
                }
            }

            playerTrans.Rotate(eulerFactor.x, eulerFactor.y, 0);
        }

        /// <summary>
        /// The owner passes in its speed by reference. A slide that has slowed to stopSpeed becomes
        /// Stop and clears braking; otherwise the speed damps toward maxSpeedOnTerrain when
        /// boosting and toward 0 when not.
        /// </summary>
        public void SpeedChangeOnTerrain(ref ObscuredFloat playerSpeed)
        {
            if (CurrentState == TakeOffState.SlideOnTerrain && playerSpeed <= _params.stopSpeed)
            {
                playerSpeed = 0;
                _isStopping = false;
                CurrentState = TakeOffState.Stop;
                return;
            }

            SpeedControl speedControl = playerCtrl.speedControl;
            // The damping time is takeOffTime when boosting, landStopTime while braking after
            // touchdown, and stopTime otherwise.
            float targetSpeed = speedControl.isSpeedUp ? _params.maxSpeedOnTerrain : 0;
            float smoothTime = speedControl.isSpeedUp ? _params.takeOffTime : _isStopping ? _params.landStopTime : _params.stopTime;
            playerSpeed = Mathf.SmoothDamp(playerSpeed, targetSpeed, ref speedVelocity, smoothTime);
        }

        /// <summary>
        /// Negative speeds are clamped so the plane never rolls backwards.
        /// </summary>
        void Move(float currentSpeed)
        {
            float forwardSpeed = Mathf.Max(currentSpeed, 0);
            Vector3 movementInplaneSpace = new Vector3(0f, 0f, forwardSpeed * Time.smoothDeltaTime);
            Vector3 movement = playerTrans.TransformDirection(movementInplaneSpace);
            //在要停止时不能让玩家屁股撞到地面导致原地不停打转。
            if (_isStopping)
            {
                // Dropping the vertical part stops a pitched plane from driving its tail into the
                // deck and spinning in place.
                movement.y = 0f;
            }

            playerTrans.Translate(movement, Space.World);
        }

        /// <summary>
        /// For the player, a fatal hit cancels repair and any other hit interrupts it, whatever the
        /// current repair state.
        /// </summary>
        void OnUnitDecreaseHP(BroadcastDamageData damageData)
        {
            //玩家受到伤害
            if (damageData.HashCode == BattleContext.CurrentPlayer.HashCode)
            {
                if (damageData.Deadly.IsTrue())
                {
                    ExitAutoRepair();
                }
                else
                {
                    InterruptAutoRepair();
                }
            }
            else if (aircraftCarrier && damageData.HashCode == aircraftCarrier.HashCode)
            {//航母被打掉血了
                // A carrier killed while this controller holds the plane also destroys the plane.
                if (damageData.Deadly.IsTrue() && InControlling)
                {//航母死了，而且玩家在降落中
                    ExitAutoRepair();
                    MakePlayerDie();
                }
            }
        }

        #region AutoRepair

        /// <summary>
        /// Fills the player and carrier hash codes the first time they are available; it keeps
        /// retrying while playerHashCode is still 0.
        /// </summary>
        AutoRepairData AutoRepairData
        {
            get
            {
                if (autoRepairData.playerHashCode == 0)
                {
                    UnitManager player = BattleContext.CurrentPlayer;
                    if (player)
                    {
                        UnitManager aircraftCarrier = BattlefieldUnitsMgr.Inst.GetAircraftCarrier(player.InfiniteBattleCamp);
                        if (aircraftCarrier)
                        {
                            autoRepairData.playerHashCode = player.HashCode;
                            autoRepairData.fixer = aircraftCarrier.HashCode;
                        }
                    }
                }

                return autoRepairData;
            }
        }

        AutoRepairState RepairState => (AutoRepairState)AutoRepairData.state;

        void InitAutoRepair()
        {
            InfiniteBattleFleetStrikeCfgData data = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData();
            waitingTime = data.AutoRepairWaitingTime;
            repairTime = data.AutoRepairNeedTime;
            interruptTime = data.AutoRepairInterruptTime;
        }

        /// <summary>
        /// Called every frame while stopped. Each branch advances the state by one step, and only
        /// once the server reports the previous step.
        /// </summary>
        void CheckAutoRepair()
        {
            switch (RepairState)
            {
                case AutoRepairState.None:
                    EnterWaitingAutoRepair(); break;
                case AutoRepairState.Waiting:
                case AutoRepairState.Interrupt:
                    EnterFixing(); break;
                case AutoRepairState.Fixing:
                    CompleteAutoRepair(); break;
                case AutoRepairState.RepairCompleted:
                    // Until the server confirms completion, the completion is resent every 0.1 s;
                    // 5 s after repairEndTime the state switches to VerificationTimeout.
                    if (ServerRepairState != AutoRepairState.RepairCompleted)
                    {
                        float now = Time.realtimeSinceStartup;
                        if (now >= repairEndTime + 5)
                        {//验证5秒超时
                            AutoRepairData.state = (int)AutoRepairState.VerificationTimeout;
                            RequireAutoRepair();
                        }
                        else if (now > requireCompleteTime + 0.1f)
                        {//0.1秒发似一次验证修复完成的消息
                            AutoRepairData.state = (int)AutoRepairState.RepairCompleted;
                            RequireAutoRepair();
                            requireCompleteTime = now;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A plane at full HP never starts waiting.
        /// </summary>
        void EnterWaitingAutoRepair()
        {
            if (BattleContext.CurrentPlayer.Action.IsFullHp()) return;

            AutoRepairData.state = (int)AutoRepairState.Waiting;
            float now = Time.realtimeSinceStartup;
            // For example, with waitingTime 3 at t = 100, fixing can begin at 103.
            repairStartTime = now + waitingTime;
            RequireAutoRepair();
        }

        void EnterFixing()
        {
            // Waits for the server to confirm Waiting or Interrupt before starting to fix.
            if (ServerRepairState != AutoRepairState.Waiting && ServerRepairState != AutoRepairState.Interrupt) return;

            float now = Time.realtimeSinceStartup;
            if (now >= repairStartTime)
            {
                AutoRepairData.state = (int)AutoRepairState.Fixing;
                repairEndTime = now + repairTime;
                RequireAutoRepair();
            }
        }

        /// <summary>
        /// Completes only after the server reports Fixing and repairTime has passed.
        /// </summary>
        void CompleteAutoRepair()
        {
            if (ServerRepairState != AutoRepairState.Fixing) return;

            float now = Time.realtimeSinceStartup;
            if (now >= repairEndTime)
            {
                AutoRepairData.state = (int)AutoRepairState.RepairCompleted;
                RequireAutoRepair();
                requireCompleteTime = now;
            }
        }

        /// <summary>
        /// Sends None only if some repair state is active, which avoids sending a message that
        /// changes nothing.
        /// </summary>
        void ExitAutoRepair()
        {
            if(AutoRepairData.state > (int)AutoRepairState.None)
            {
                AutoRepairData.state = (int)AutoRepairState.None;
                RequireAutoRepair();
            }
        }

        /// <summary>
        /// Pushes the fixing start to interruptTime from now; CheckAutoRepair treats Interrupt like
        /// Waiting.
        /// </summary>
        void InterruptAutoRepair()
        {
            float now = Time.realtimeSinceStartup;
            repairStartTime = now + interruptTime;
            AutoRepairData.state = (int)AutoRepairState.Interrupt;
            RequireAutoRepair();
        }

        /// <summary>
        /// Shows the UI tip and notifies the notifier only on a state change, and sends the data
        /// only when it belongs to the local player.
        /// </summary>
        void RequireAutoRepair()
        {
            if (preAutoRepairState != RepairState)
            {
                TextManager.Inst.ShowAutoRepairInfo(RepairState);

                BattlefieldMsgNotifier.Inst.OnAutoRepairStateChange(RepairState);

                preAutoRepairState = RepairState;
            }

            if (AutoRepairData.playerHashCode == BattleContext.PlayerHashCode)
            {
                Game.CloudContainer.MsgBridge.ApplyAutoRepairData(AutoRepairData);
            }
        }

        /// <summary>
        /// The last state the server reported for the local player; the step methods gate on it.
        /// </summary>
        AutoRepairState ServerRepairState;

        void OnAutoRepairResponse(AutoRepairData data)
        {
            if (data.playerHashCode != BattleContext.PlayerHashCode) return;

            ServerRepairState = (AutoRepairState)data.state;
        }
        #endregion
    }
}
