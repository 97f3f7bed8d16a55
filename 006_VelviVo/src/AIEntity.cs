/*
 * A serializable data holder for one AI plane. It holds references to the plane's objects and
 * state machine, timers stamped with Time.time, maneuver accumulators and tuning values. The
 * constructor binds the GameObject, creates an AIStateMachine over this entity and pre-fills
 * nearCirclePoints with six zero points. SetIntelligent loads grade-based configuration, choosing
 * the table by online status and game mode, and derives the fire interval and gun rotation speed
 * from plane attributes. setAgility and SetLockDistance override the rotation speeds and lock
 * range afterward.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Dravinix.Base.EF5;
using Dravinix;

[Serializable]
public class AIEntity
{
    #region member field
    /// <summary>
    /// Backing field for targetTransform. The setter also caches the target's UnitManager next to
    /// it.
    /// </summary>
    private Transform _targetTrans;      //当前瞄准的目标
    private UnitManager _targetUnitManager;         //当前瞄准目标的BattleUnit
    #endregion
    #region Tip 信息缓存属性
    #region Entity的成员属性描述
    /// 绑定在FVP上的tag名称
    public string enemyTag;
    public string friendTag;
    /// AI飞机的BattleUnit
    public AIPlaneAction aiPlaneAction;

    /// AI飞机的GameObject
    public GameObject AIObj;
    /// 模型外观
    public Transform fighterTF;
    
    /// AI的状态机
    public AIStateMachine sm;

    /// 是否机器人AI
    public bool isRobotAI;

    // 当前是否可用特技
    public bool isInAerobatic = false;

    // 最后一次进入巡航状态的时刻
    public float lastAerobaticFinishTime = 0;
    /** 发觉玩家特技间隔时间 */
    public float aerobaticAwareTime = 0;

    //是否正在被锁定
    public bool isBeLocked = false;

    // 是否正在被玩家射击状态
    public bool isBeFiring = false;

    /// 当前AI战机到玩家的距离平方。用来做初步的威胁度判断
    public float beFiringDistanceSqrm = 0;

    /// 接触到的玩家攻击武器。主要用于避让的参照。
    public Transform beFiringMissileTF;

    //最后进入摇头的时间
    public float verticalRotateStartTime = 0;

    //最后进入直冲特技的时间
    public float verticalSpeedStartTime = 0;

    /// 当前特技状态
    public AIAerobaticCmd currentSpecialBehaviour;

    /// 最后一次转向的时候
    public float lastChangeDirectionTime = 0;

    /// 当前是否左转
    public bool nearDirectionLeft = false;
    
    /// <summary>
    /// Read and written only by code outside this class. The six placeholder points allow indices 0
    /// to 5 from construction.
    /// </summary>
    public int currentNearIndex = 0;
    
    public float startSpeedUpTime = 0;

    public float speedUpVelocity = 0;

    /// <summary>
    /// 最后一次发射炮弹的时间
    /// </summary>
    public float lastFireMissileTime = 0;
    public float doubleFireProb;

    /// <summary>
    /// 最后一次进入移动状态的时间
    /// </summary>
    public float lastEnterTime = 0;
    public float lastEnterStateTime = 0;
    public float lastEnterBehaviourTime = 0;

    public Quaternion lastRunAwayQuaternion;

    /// <summary>
    /// 最后一次旋转的时间
    /// </summary>
    public float lastRotateTime = 0;
    /// <summary>
    /// Z轴方向的速度。只是用于平滑算法SmoothDamp
    /// </summary>
    public float rotateZVelocity;

    /// <summary>
    /// 是否第一次去瞄准最近的炮塔进行射击。
    /// </summary>
    public float cannonFireFirstTime;

    /// <summary>
    /// 上一次冲向目标射击炮塔次数
    /// </summary>
    public int cannonFireCount = 0;
    
    public float flameTraceLastJudgeTime = 0;

    /// <summary>
    /// 最后一次找摇头的时间，摇头不是总判断
    /// </summary>
    public float lastSearchSpecialBackTime = 0;

    public bool dynamicAgility = false;
    #endregion
    #region Entity的成员属性实现
    public float horizSpeed = 200;

    /// <summary>
    /// 搜索目标时间(散开后对目标搜索的时间)
    /// </summary>
    public float searchTime = 3;

    /// <summary>
    /// 搜索目标时旋转速度
    /// </summary>
    public float searchRotateSpeed = 40;

    /// <summary>
    /// 判甭检索目标的速度
    /// </summary>
    public float otherRotateSpeed = 30;

    /// <summary>
    /// 多少时间进入一次检索状态
    /// </summary>
    public float canSearchTime = 30;

    /// <summary>
    /// 开火概率
    /// </summary>
    public float fireProb = 0.7f;

    /// <summary>
    /// 智能程度
    /// </summary>
    public int intelligent { get; private set; }

    /// 沿袭之前的代码,会和Intelligent有映射关系
    public float AdaptiveDiff { get; private set; }

    /// <summary>
    /// Holds 1999 until SetIntelligent replaces it with the GunRotSpeed attribute.
    /// </summary>
    private float cannonMoveSpeed = 1999;
    /// <summary>
    /// 炮塔最大旋转速度
    /// </summary>
    public float CannonMoveSpeed
    {
        get
        {
            return cannonMoveSpeed;
        }

    }

    public float aerobaticReactDelay = 1;

    /// <summary>
    /// 进入特技的几率
    /// </summary>
    public float enterAerobaticProb = 0.2f;

    /// <summary>
    /// 发觉特技间隔时间
    /// </summary>
    public float aerobaticAwareIntervalTime = 0.5f;

    /// <summary>
    /// 当前视野内判定玩家是否开火的距离 
    /// </summary>
    public readonly float beFiringAwareDistance = Mathf.Pow(900, 2);

    /// <summary>
    /// 当AI被锁定的时候，视野中的玩家是否对AI开火
    /// </summary>
    public bool isFiringRotateTarget = true;

    /// <summary>
    /// 做特技时候的旋转角度
    /// </summary>
    public Vector3 specialRotated = Vector3.zero;

    /// <summary>
    /// 特技用到的角速度
    /// </summary>
    public Vector3 specialRotateVelocity = Vector3.zero;

    /// <summary>
    /// 自动调整到平衡值
    /// </summary>
    public bool isAutoAdjustOver = true;

    /// <summary>
    /// 自动调整平衡值用到的速度
    /// </summary>
    public Vector3 autoAdjustVelocity = Vector3.zero;

    // 当前飞机建议的平衡值
    public Vector3 balanceRotate = Vector3.zero;

    // 当前飞机建议的平衡值
    public Quaternion balanceRotateQua = Quaternion.identity;

    /// <summary>
    /// 中距离转向的时间
    /// </summary>
    public float changeDirectionTime = 30;

    /// <summary>
    /// 是否顺时针方向
    /// </summary>
    public bool currentLeft = true;
    public List<Vector3> nearCirclePoints = new List<Vector3>();

    /// <summary>
    /// 发射导弹的间隔时间
    /// </summary>
    public float fireMissileInterval = 10;

    /// <summary>
    /// 锁敌的有效距离平方
    /// </summary>
    public float sqrLockDistance = Mathf.Pow(2000, 2);
    /// <summary>
    /// 锁敌的距离
    /// </summary>
    public float lockDistance = 2000;

    /// 机炮进入的距离范围
    public readonly float enterCannonDistance = Mathf.Pow(1600, 2);

    /// <summary>
    /// 是否是第一次冲向目标射击炮塔
    /// </summary>
    public bool isCannonFireFirst = true;

    public float flameTraceIntevalTime = 20;

    /// <summary>
    /// 进入可以追尾特技的几率
    /// </summary>
    public float flameTraceProb = 0.3f;
    
    /// <summary>
    /// 目标模拟型单位
    /// </summary>
    public Transform targetTransform
    {
        get
        {
            return _targetTrans;
        }
        set
        {
            // GetComponent runs only when a different transform is assigned, so repeated
            // assignment of the same target costs nothing.
            if(_targetTrans != value)
            {
                _targetTrans = value;
                if(_targetTrans != null)
                {
                    _targetUnitManager = _targetTrans.GetComponent<UnitManager>();
                }
            }
        }
    }
    
    /// <summary>
    /// 目标单位信息
    /// </summary>
    public UnitManager targetUnitManager
    {
        get
        {
            return _targetUnitManager;
        }
    }
    #endregion
    #endregion
    public AIEntity(GameObject aiObj)
    {
        AIObj = aiObj;
        sm = new AIStateMachine(this);
        // 安全处理
        for (int i = 0; i < 6; i++) {
            nearCirclePoints.Add (Vector3.zero);
        }
    }

    #region 函数
    /// <summary>
    /// 返回状态机
    /// </summary>
    /// <returns>状态机</returns>
    public AIStateMachine getFSM()
    {
        return sm;
    }

    /// <summary>
    /// 设置智能性
    /// </summary>
    /// <param name="grade">评级</param>
    public void SetIntelligent (int grade, bool isRobot)
    {
        AIActionPara aaPara = null;
        if(BattleContext.IsOnlineGame())
        {
            // Online games in Victor or Sato mode and all offline games use the ordinary action
            // table. Other online modes use the full-attribute table, keyed by the same grade.
            if(GameModeHelper.IsVictorOrSatoMode(BattleContext.GameMode))
            {
                aaPara = CfgDataCollection.GetAIActionParaCfgData().GetAIActionPara (grade);
            }
            else
            {
                aaPara = CfgDataCollection.GetAIFullAttrActionParaCfgData().GetAIActionPara(grade);
            }
        }
        else
        {
            aaPara = CfgDataCollection.GetAIActionParaCfgData().GetAIActionPara(grade);
        }

        setIntelligentOrdinary (aaPara);

        // 射击速度由AI飞机属性决定
        AIPlaneAttr att = CfgDataCollection.GetAIPlaneAttrCfgData().GetAttr(grade);
        // The interval is the reciprocal of the fire rate. A rate of 0.5 gives 2 seconds between
        // missiles.
        fireMissileInterval = 1 / att.GetAttrValueOrDefault(PlaneAttrType.FireRate);
        /// AI类型
        this.isRobotAI = isRobot;
        this.dynamicAgility = aaPara.dynamicAgility;

        #region 炮塔版AI
        cannonMoveSpeed = att.GetAttrValueOrDefault(PlaneAttrType.GunRotSpeed);
        #endregion
    }

    private void setIntelligentOrdinary(AIActionPara aaPara)
    {
        // intelligent must be set first, because AdaptiveDiff at the end of this method is looked
        // up from it.
        this.intelligent = aaPara.actionLev;
        /// 在进入瞄准后锁位状态之后，瞄准多长时间。
        this.searchTime = aaPara.searchDuration;
        /// 散开期间进入搜索状态概率
        this.canSearchTime = aaPara.searchInterval[UnityEngine.Random.Range(0, aaPara.searchInterval.Length)];
        /// 当瞄准中心靠近玩家刀翼部时可开火概率
        this.fireProb = aaPara.fireProb;
        /// 应该是发现特技到AI响应的时间
        this.aerobaticReactDelay = aaPara.reactDelay;
        /**
        *- 保证在2表现的良好情况下再提升其他智能性的表现
        *- 过程中智能3,4 不"停留、进入摇头机动"的情况
        */
        this.enterAerobaticProb = aaPara.enterSpecialProb;
        /**
         *AI常规飞行模式下双联机炮状态下的联机炮开火模式(近距离风格射击时使用) 
	     */
        this.doubleFireProb = aaPara.doubleMissileProb;
        
        AdaptiveDiff = CfgDataCollection.GetAIMoveStateParamCfgData().GetAiAdaptiveDiff(intelligent);
    }

    public void setAgility(float rotateSpeed)
    {
        this.searchRotateSpeed = rotateSpeed;
        // Non-search turning is always 10 degrees per second slower. A speed of 40 gives 30, which
        // matches the defaults.
        this.otherRotateSpeed = rotateSpeed-10;
    }

    public void SetLockDistance(float lockDistance)
    {
        this.lockDistance = lockDistance;
        // Recomputes the squared range at the same time, so distance checks that use squared
        // values stay consistent.
        this.sqrLockDistance = Mathf.Pow(lockDistance, 2);
    }
    #endregion
}
