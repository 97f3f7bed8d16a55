/*
 * Root component that builds and drives one unit's behaviour. InitUnitManager copies identity,
 * camp and type data from the creation parameter dictionary, adds the matching UnitActionBase
 * subclass to the same GameObject, and initialises it. Born, Revive and Die then keep the
 * battlefield unit list, the action component and the UnitHierarchyKeeper in step. In offline
 * mode, initialisation also performs the birth or revival itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class UnitManager : MonoBehaviour
{
    #region	Public Fields 公共栏

    #region	Business Methods . 业务函数

    /// <summary>
    /// Raw flag from key 166; for airbase facilities InitUnitManager decodes the facility type from
    /// it.
    /// </summary>
    public int UnitFlag { get; private set; }

    [System.NonSerialized]
    public UnitActionBase Action;
    [ShowInInspector("", AttributeColor.Yellow)]
    public bool IsVirtual { get; private set; }
    [ShowInInspector]
    public bool IsMyself { get; private set; }
    public bool IsSpectator { get; private set; }

    [InspectorReadOnly()]
    public UnitType UnitType;
    [InspectorReadOnly()]
    public SpecificType SpecificType;

    public UnitHierarchyKeeper Keeper;
    [InspectorReadOnly]
    public Camp Camp;
    [InspectorReadOnly]
    public int InfiniteBattleCamp;
    [InspectorReadOnly]
    public byte HashCode;
    [InspectorReadOnly]
    public byte ParentHashCode;
    #endregion
    #endregion

    #region	Private Fields 私有栏

    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Guards Die so that repeated death calls remove and tear down the unit only once; Born and
    /// Revive clear it.
    /// </summary>
    private bool _isDie = false;

    void Start()
    {
    }

    #endregion

    #region	Public Methods 共有栏_Get,Set
    #endregion

    #region	Private Methods 私有栏_Set, Get  

    #endregion

    #region Business Methods .业务函数
    /// <summary>
    /// Uses the same keys as UnitActionBase (186 hash, 37 camp, 168 unit type, 165 specific type),
    /// so both components see one identity. UnitFlag is assigned before the action is chosen
    /// because the airbase branch decodes it.
    /// </summary>
    public void InitUnitManager(Dictionary<byte, object> parameters)
    {
        HashCode = parameters.Get((byte)186, (byte)0);
        ParentHashCode = parameters.Get((byte)187, (byte)0);
        Camp = parameters.Get((byte)37, Camp.Null);
        InfiniteBattleCamp = parameters.GetInt((byte)77);
        var unitType = parameters.Get((byte)168, UnitType.PlayerPlane);
        var specificType = parameters.Get((byte)165, SpecificType.PlayerPlane);
        var unitFlag = parameters.Get((byte)166, 0);
        IsVirtual = parameters.Get((byte)197, false);
        IsMyself = parameters.Get((byte)196, false);
        var createTiming = parameters.Get((byte)228, 0);
        // Creation timing 1 marks a spectator; any other value, including a missing key, does not.
        IsSpectator = createTiming == 1;

        UnitType = unitType;
        SpecificType = specificType;
        UnitFlag = unitFlag;
        //初始化动作组件
        if (Action == null)
        {
            // An existing Action is reused, so the component type is chosen only on the first
            // init; later calls just re-run InitUnitAction.
            if (unitType == UnitType.PlayerPlane)
            {
                Action = gameObject.AddComponent<PlayerPlaneAction>();
            }
            else if (unitType == UnitType.AIPlane)
            {
                // Only these four specific types get an AI plane action; any other AIPlane
                // specific type adds no component and logs nothing.
                if (specificType == SpecificType.PlayerPlane ||
                    specificType == SpecificType.AIPlayer ||
                    specificType == SpecificType.Image ||
                    specificType == SpecificType.GeneralCombat)
                {
                    Action = gameObject.AddComponent<AIPlaneAction>();
                }
            }
            else if (unitType == UnitType.RemotePlayerPlane)
            {
                Action = gameObject.AddComponent<MirrorPlaneAction>();
            }
            else if (unitType == UnitType.Etc)
            {
                switch (specificType)
                {
                    case SpecificType.BalloonBomb:
                        Action = gameObject.AddComponent<BalloonBombAction>();
                        break;
                    case SpecificType.AAGun:
                        Action = gameObject.AddComponent<AAGunAction>();
                        break;
                    case SpecificType.AAMissile:
                        Action = gameObject.AddComponent<AAMissileAction>();
                        break;
                    case SpecificType.RadarUnit:
                        Action = gameObject.AddComponent<RadarUnitAction>();
                        break;
                    // AIHero is the one Etc type driven by AIPlaneAction.
                    case SpecificType.AIHero:
                        Action = gameObject.AddComponent<AIPlaneAction>();
                        break;
                    case SpecificType.AircraftCarrier:
                        Action = gameObject.AddComponent<AircraftCarrierAction>();
                        break;
                    case SpecificType.Destoryer:
                        Action = gameObject.AddComponent<DestroyerAction>();
                        break;
                    case SpecificType.CruiseShip:
                        Action = gameObject.AddComponent<ShipIslandAction>();
                        break;
                    default:
                        {
                            if (specificType == SpecificType.AirbaseFacility)
                            {
                                // All airbase facilities share one specific type, so the concrete
                                // action comes from the facility type held in UnitFlag. The four
                                // cannon levels share AAGunAction, and unlisted facility types
                                // fall back to AirBaseFacilityAction.
                                var actType = AirbaseFacilityUtils.GetFacilityType(UnitFlag);
                                switch (actType)
                                {
                                    case AirbaseFacilityType.CannonLv1:
                                    case AirbaseFacilityType.CannonLv2:
                                    case AirbaseFacilityType.CannonLv3:
                                    case AirbaseFacilityType.CannonLv4:
                                        Action = gameObject.AddComponent<AAGunAction>();
                                        break;
                                    case AirbaseFacilityType.MissileLv2:
                                        Action = gameObject.AddComponent<AirBaseFacility_FarAirDefenseMissileAction>();
                                        break;
                                    case AirbaseFacilityType.MissileLv1:
                                        Action = gameObject.AddComponent<AAMissileAction>();
                                        break;
                                    case AirbaseFacilityType.LaserLv1:
                                        Action = gameObject.AddComponent<LaserAction>();
                                        break;
                                    case AirbaseFacilityType.ShieldLv1:
                                        Action = gameObject.AddComponent<AirBaseShieldAction>();
                                        break;
                                    case AirbaseFacilityType.CloudBombLv1:
                                        Action = gameObject.AddComponent<CloudBombAction>();
                                        break;
                                    case AirbaseFacilityType.DroneLv1:
                                        Action = gameObject.AddComponent<DronesHiveAction>();
                                        break;
                                    default:
                                        Action = gameObject.AddComponent<AirBaseFacilityAction>();
                                        break;
                                }
                            }
                            else
                            {
                                // Unknown types are only logged; no component is added, so Action
                                // stays unset for the call below.
                                Debug.LogError("处理新单位详细类型: " + specificType);
                            }
                        }
                        break;
                }
            }
            else
            {
                Debug.LogError("处理新单位类型: " + unitType);
            }
        }
        // Runs on every call, after the component exists, and passes this manager so the action
        // can take its Keeper.
        Action.InitUnitAction(parameters, this);
        // Only in offline mode does initialisation bring the unit to life. In 7v7, a LifeCount of
        // 2 goes through Revive while 3 or more goes through Born; other modes always use Born.
        if (BattleContext.IsOfflineMode)
        {
            if (Photon.GameRoomMgr.Inst.GameMode == Dravinix.Base.EF5.GameMode.ex7v7)
            {
                if (Action.LifeCount < 3)
                {
                    Revive(parameters);
                }
                else
                {
                    Born(parameters);
                }
            }
            else
            {
                Born(parameters);
            }
        }
    }

    /// <summary>
    /// Born and Revive differ only in the action call and the keeper flag. Both register the unit
    /// and clear the death guard.
    /// </summary>
    public void Born(IDictionary<byte, object> parameters)
    {
        BattlefieldUnitsMgr.Inst.AddToList(this);
        Action.Born();
        Keeper.Born(false);
        _isDie = false;
    }

    public void Revive(IDictionary<byte, object> parameters)
    {
        BattlefieldUnitsMgr.Inst.AddToList(this);
        Action.Revive();
        Keeper.Born(true);//重生依然采用born接口
        _isDie = false;
    }

    public void Die(IDictionary<byte, object> parameters)
    {
        if (!_isDie)
        {
            BattlefieldUnitsMgr.Inst.RemoveUnit(this);
            Action.Die();
            Keeper.Die();
            _isDie = true;
        }
        // Broadcast on every call, even when the guard skipped teardown, carrying the hash code
        // and remaining lives.
        Messenger<byte, byte>.Broadcast("UnitDie", HashCode, Action.LifeCount);
    }
    /// <summary>
    /// Editor hook that fills an unassigned Keeper from a UnitHierarchyKeeper on the same
    /// GameObject.
    /// </summary>
    private void OnValidate()
    {
        if (Keeper == null)
        {
            Keeper = GetComponent<UnitHierarchyKeeper>();
        }
    }

    private void OnDestroy()
    {
        // The battlefield manager is touched only when it exists, so destroying a unit after it is
        // gone does not access a missing instance.
        if (BattlefieldUnitsMgr.Exist())
        {
            BattlefieldUnitsMgr.Inst.RemoveUnit(this);
        }
    }
    #endregion

}
