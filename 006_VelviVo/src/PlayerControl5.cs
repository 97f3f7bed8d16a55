/*
 * Drives the player plane each frame. StartOfPlayerControl must run before UpdateOfPlayerControl,
 * because it fetches parts from ExecuteOrder and builds FlyControl and AerobaticsManager. It
 * creates TakeOffAndLandControl only in fleet strike mode and loads flight parameters. Each update
 * resets the model anchor once and lets take-off and landing control claim the whole frame.
 * Otherwise it runs either the aerobatics manager or normal steering plus forward travel.
 * StartAerobatic and SetSpecialReset switch between these branches through IsAerobatic and the
 * flags.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

/// <summary>
///     飞行控制5.0
///     1、水平与垂直速度相互独立
/// 	2、加入响应式斥力控制
/// 	3、增加偏移获取Api
/// 	4、上升加入半自动推力调整
/// 	5、SplitPlaneModel视角逻辑重写，添加初始计算
/// 	6、无穿梭模式下原点稳定
/// 	7、舵面逻辑调整
/// 	8、飞行角度平滑方式调整，以抑制过度形变
/// </summary>
public class PlayerControl5 : MonoBehaviour
{
    #region 成员变量

    /// <summary>
    /// Chooses the branch in UpdateOfPlayerControl. StartAerobatic sets it and SetSpecialReset
    /// clears it.
    /// </summary>
    public bool IsAerobatic;
    /// <summary>
    /// Filled through the out parameter of UpdateParams and passed to setFighterLocal every
    /// normal-flight frame.
    /// </summary>
    public float maxFighterAngle;

    /// <summary>
    /// While true and not aerobatic, the manager keeps getting Update alongside normal steering.
    /// Only StartOfPlayerControl clears it here.
    /// </summary>
    public bool AerobaticLastStep { get; set; }

    private Transform modelTF;
    /// <summary>
    /// Makes ResetModelAnchor run only on the first update after start.
    /// </summary>
    private bool _resetFighter = false;
    private AerobaticType _aerobaticType = AerobaticType.None;
    public AerobaticType AerobaticType => _aerobaticType;

    public ExecuteOrder executeOrder;
    public SpeedControl speedControl;
    public FlyControl flyControl;
    public Dravinix.TakeOffAndLandControl takeOffControl;

    #endregion

    private AerobaticsManager _aerobaticsManager;
    private PlayerPlaneAction _playerPlaneAction;

    #region 初始化

    /// <summary>
    /// takeOffControl is null outside fleet strike mode, hence the check.
    /// </summary>
    private void OnDestroy()
    {
        if (takeOffControl != null)
        {
            takeOffControl.Dispose();
        }
    }

    /// <summary>
    ///     玩家开始初始化
    /// </summary>
    public void StartOfPlayerControl()
    {
        // Resets aerobatic state so updates begin in normal flight, with Prepare pending for the
        // next aerobatic.
        _resetFighter = false;

        IsAerobatic = false;
        _aerobaticFlag = true;
        AerobaticLastStep = false;
        _aerobaticType = AerobaticType.None;

        // executeOrder must be fetched first, since the next lines read its fields and FlyControl
        // needs modelTF.
        executeOrder = GetComponent<ExecuteOrder>();
        _playerPlaneAction = executeOrder.playerPlaneAction;
        modelTF = executeOrder.FightRotate;
        speedControl = executeOrder.speedControl;

        flyControl = new FlyControl(transform, modelTF);
        flyControl.initTransfomrAndScript(executeOrder);
        if (GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode)) {
            takeOffControl = new TakeOffAndLandControl(this, transform, modelTF);
        } else {
            takeOffControl = null;
        }

        _aerobaticsManager = new AerobaticsManager();
        _aerobaticsManager.Init(executeOrder);

        Vector3 localEulerAngles;
        // Three outputs: the zoom camera's default local position, the model's local Euler angles
        // and maxFighterAngle.
        CfgDataCollection.GetFlyControllerParam().UpdateParams(flyControl.flyControlParams
            , _playerPlaneAction.PlaneProperty.RotateSpeed, ProfileMgr.PlaneProfile.CurrentPlane
            , out executeOrder.zoomCameraCombine.DefaultLocalPosition, out localEulerAngles, out maxFighterAngle);

        executeOrder.ModelMaster.localEulerAngles = localEulerAngles;
    }

    public void UpdateOfPlayerControl()
    {
        if (!_resetFighter)
        {
            _resetFighter = true;
            executeOrder.ResetModelAnchor();
        }

        // 处理检视状态下的起落
        takeOffControl?.OnUpdate();

        // TakeOffControl完全地控制着飞机的外表和位移就不做其它转动了
        if (takeOffControl != null && takeOffControl.InControlling)
        {
            // Skips input, aerobatics and forward travel for this frame.
            return;
        }

        var inputVector2 = ControlInputMgr.Inst.Output;
        flyControl.OnUpdate(inputVector2);

        if (IsAerobatic)
        {
            // The first aerobatic frame calls Prepare instead of Update. Only SetSpecialReset or
            // StartOfPlayerControl sets the flag again.
            if (_aerobaticFlag)
            {
                _aerobaticFlag = false;
                _aerobaticsManager.Prepare();
            }
            else
            {
                _aerobaticsManager.Update();
            }
        }

        else
        {
            if (AerobaticLastStep)
            {
                _aerobaticsManager.Update();
            }

            flyControl.setGravityMove(inputVector2, true);
            flyControl.setFighterLocal(inputVector2, maxFighterAngle);
            flyControl.DoGeneralFollow();

            // During the enter animation, steering still applies but the plane does not move
            // forward.
            if (EnterAnimMgr.Inst.IsPlaying) return;
            float speed = speedControl.GetSpeed();
            // Rejects NaN, infinity, zero and negative speeds, so travel is only forward.
            if (!float.IsNaN(speed) && !float.IsInfinity(speed) && speed > 0)
            {
                // Local forward travel of speed times deltaTime, e.g. 100 at 0.02 s moves 2 units.
                transform.Translate(0, 0, speed * Time.deltaTime);
            }
        }
    }

    #endregion

    #region 特技
    private bool _aerobaticFlag = true;

    /// <summary>
    /// 特技特殊处理
    /// </summary>
    public void SetSpecialReset()
    {
        // Ends the aerobatic, keeps the manager updating for one more step phase and arms Prepare
        // for the next one.
        IsAerobatic = false;
        AerobaticLastStep = true;
        _aerobaticFlag = true;
    }

    /// <summary>
    /// 刷新状态并开始特技
    /// </summary>
    public void StartAerobatic(AerobaticType aerobaticType, bool isHorizontalLeft)
    {
        // Leaves _aerobaticFlag unchanged, so whether Prepare runs depends on an earlier reset.
        _aerobaticType = aerobaticType;
        IsAerobatic = true;
        _aerobaticsManager.IsHorizontalLeft = isHorizontalLeft;
    }
    
    #endregion
    #region private function

    /// <summary>
    /// 获取当前飞行控制参数
    /// </summary>
    public FlyCtlParams GetFlyCtrParams()
    {
        return flyControl.flyControlParams;
    }

    #endregion
}
