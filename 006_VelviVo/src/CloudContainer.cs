/*
 * Builds the parameter dictionaries that describe new battle units and hands them to
 * GameObjectCreator, and picks the message bridge that matches Photon's offline mode. CreateUnit
 * fills common keys from a UnitPos, then adds per-type property objects taken from grade-indexed
 * config tables or from the UnitPos itself. CreatePlayerPlane gathers the local profile's
 * equipment, tech, premium snapshot and level, lets PropertyCfg produce plane and weapon
 * properties, and adds optional-weapon and bomb keys only when present or allowed by the game
 * mode. Both bridges are created once in the constructor and reused; CaptureFlag forwards an event
 * only in online games.
 */
using System.Collections.Generic;
using Photon;
using Photon.Pun;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

public class CloudContainer
{
    /// <summary>
    /// Both bridges are built once and kept for the container's lifetime; MsgBridge only chooses
    /// between them.
    /// </summary>
    private readonly ICloudMsgBridge _offlineMsgBridge;
    private readonly ICloudMsgBridge _onlineMsgBridge;

    public CloudContainer()
    {
        _onlineMsgBridge = new CloudMsgBridge_Online();
        _offlineMsgBridge = new CloudMsgBridge_Offline();
    }

    /// <summary>
    /// Checked on every access, so changing PhotonNetwork.OfflineMode between calls changes which
    /// bridge the next caller receives.
    /// </summary>
    public ICloudMsgBridge MsgBridge
    {
        get
        {
            if (PhotonNetwork.OfflineMode)
            {
                return _offlineMsgBridge;
            }
            return _onlineMsgBridge;
        }
    }

    /// <summary>
    /// parentHashCode defaults to 0 when no parent is given; the unit's own hash comes from
    /// HashCodeMgr.GetHashCode() on each call.
    /// </summary>
    public UnitHierarchyKeeper CreateUnit(UnitPos unitPos, byte parentHashCode = 0)
    {
        // grade is the lookup key for every config table read in the type switch below.
        int grade = unitPos.grade;
        // Common keys that every unit gets; the switch then adds property keys with Add, which
        // would throw ArgumentException on a duplicate key, and none of these common keys are
        // property keys.
        Dictionary<byte, object> parameters = new Dictionary<byte, object>
        {
            {(byte) UnitParamKey.UnitHashCode, HashCodeMgr.GetHashCode()},
            {(byte) UnitParamKey.ParentHashCode, parentHashCode},
            {(byte) UnitParamKey.SpecificType, unitPos.specificType},
            {(byte) UnitParamKey.Grade, unitPos.grade},
            {(byte) UnitParamKey.WorldPos, unitPos.position},
            {(byte) UnitParamKey.Rotation, unitPos.angle},
            {(byte) UnitParamKey.Camp, unitPos.camp},
            {(byte) UnitParamKey.InfiniteBattleCamp, unitPos.infiniteBattleCamp},
            {(byte) UnitParamKey.UnitFlag, unitPos.unitFlag},
            {(byte) UnitParamKey.Alias, unitPos.alias},
            {(byte) UnitParamKey.UnitCode, unitPos.unitCode},
            {(byte) UnitParamKey.LifeCount, unitPos.lifeCount},
        };

        // The switch has no default, so any other SpecificType reaches GameObjectCreator with only
        // the common keys and no UnitProperties entry.
        switch (unitPos.specificType)
        {
            // All four flying types share one path: the plane, missile and cannon properties come
            // from grade and unit code together.
            case SpecificType.Aircraft:
            case SpecificType.HelicopterA:
            case SpecificType.HelicopterB:
            case SpecificType.VSTOL:
                {
                    PlaneProperty planeProperty;
                    MissileProperty missileProperty;
                    CannonProperty cannonProperty;
                    PropertyCfg.ConfigAIPlaneWithSimpleAttr(grade, unitPos.unitCode, out planeProperty, out missileProperty,
                        out cannonProperty);

                    parameters.Add((byte)UnitParamKey.UnitProperties, planeProperty);
                    parameters.Add((byte)UnitParamKey.CannonProperties, cannonProperty);
                    parameters.Add((byte)UnitParamKey.MissileProperties, missileProperty);
                }
                break;
            case SpecificType.RadarUnit:
                {
                    // Only HP and the three interference values are set from the radar row; other
                    // UnitProperty members keep their defaults.
                    RadarUnitAttr radarAttr = CfgDataCollection.GetRadarAttrCfgData().GetRadarUnitAttr(grade);

                    UnitProperty radarProperty = new UnitProperty
                    {
                        OriginalHP = radarAttr.hp,
                        InterferMLockRng = radarAttr.iMissileLockRange,
                        InterferMLockSpd = radarAttr.iMissileLockSpeed,
                        InterferMTraceAbility = radarAttr.iMissileTraceAbility
                    };

                    parameters.Add((byte)UnitParamKey.UnitProperties, radarProperty);
                }
                break;
            case SpecificType.AAGun:
                {
                    AAGunAttr aaGunAttr = CfgDataCollection.GetAAGunAttrCfgData().GetAAGunAttr(grade);

                    AAGunProperty aaGunProperties = new AAGunProperty
                    {
                        OriginalHP = aaGunAttr.hp,
                        MaxInterval = aaGunAttr.maxInterval,
                        MinInterval = aaGunAttr.minInterval
                    };

                    // SparkInterval is the reciprocal of frequency, so a frequency of 5 gives 0.2;
                    // a frequency of 0 gives float infinity rather than an exception. ColliderSize
                    // is taken from the precision column.
                    CannonProperty cannonProperty = new CannonProperty
                    {
                        Damage = aaGunAttr.damage,
                        Distance = aaGunAttr.fireRange,
                        Speed = aaGunAttr.speed,
                        ColliderSize = aaGunAttr.precision,
                        // 这个是做炮弹
                        WeaponId = WeaponPropertyCfgData.FreeCannonId,
                        SparkInterval = 1.0f / aaGunAttr.frequency,
                        HotTime = aaGunAttr.hotThreshold
                    };

                    parameters.Add((byte)UnitParamKey.UnitProperties, aaGunProperties);
                    parameters.Add((byte)UnitParamKey.CannonProperties, cannonProperty);
                }
                break;
            case SpecificType.AAMissile:
                {
                    AAMissileAttr aaMissileAttr = CfgDataCollection.GetAAMissileAttrCfgData().GetAAMissileAttr(grade);

                    AAMissileProperty aaMissileProperty = new AAMissileProperty
                    {
                        OriginalHP = aaMissileAttr.hp,
                        ReloadSpd = aaMissileAttr.reloadSpd
                    };

                    // LiveTime is fixed at 8 for every grade, and LockTime is the reciprocal of
                    // lockSpeed, so lockSpeed 0.5 gives a LockTime of 2.
                    MissileProperty missileProperty = new MissileProperty
                    {
                        Damage = aaMissileAttr.damage,
                        TraceAbility = aaMissileAttr.traceAbility,
                        LiveTime = 8.0f,
                        ColliderSize = aaMissileAttr.precision,
                        Speed = aaMissileAttr.speed,
                        SpeedUp = aaMissileAttr.acc,
                        LockTime = 1.0f / aaMissileAttr.lockSpeed,
                        WeaponId = WeaponPropertyCfgData.FreeMissileId,
                        LockDistance = aaMissileAttr.lockRange,
                        MaxRotateAngle = aaMissileAttr.traceAngMax
                    };

                    parameters.Add((byte)UnitParamKey.UnitProperties, aaMissileProperty);
                    parameters.Add((byte)UnitParamKey.MissileProperties, missileProperty);
                }
                break;
            case SpecificType.AABalloon:
                {
                    BalloonBombAttr balloonBombAttr = CfgDataCollection.GetBalloonBombAttrCfgData().GetBalloonBombAttr(grade);
                    // The balloon's HP comes from the armor column rather than an hp column.
                    BalloonBombProperty balloonBombProperty = new BalloonBombProperty
                    {
                        OriginalHP = balloonBombAttr.armor,
                        Damage = balloonBombAttr.damage
                    };

                    parameters.Add((byte)UnitParamKey.UnitProperties, balloonBombProperty);
                }
                break;
            // Ground objects and battle labels read HP from the UnitPos itself, not from any
            // config table.
            case SpecificType.GroundObject:
            case SpecificType.BattleLabel:
                {
                    UnitProperty landBuildProperty = new UnitProperty()
                    {
                        OriginalHP = unitPos.hp
                    };
                    parameters.Add((byte)UnitParamKey.UnitProperties, landBuildProperty);
                }
                break;
            case SpecificType.JammingTower:
                {
                    // HP comes from the UnitPos, while the interference lock range is fixed at 0.4
                    // for every grade.
                    UnitProperty barrageJammingTowerProperty = new UnitProperty
                    {
                        OriginalHP = unitPos.hp,
                        InterferMLockRng = 0.4f
                    };
                    parameters.Add((byte)UnitParamKey.UnitProperties, barrageJammingTowerProperty);
                }
                break;

        }

        // The finished dictionary goes to the creator as is, and its result is returned unchanged.
        UnitHierarchyKeeper hierarchyKeeper = GameObjectCreator.CreateUnit(parameters);

        return hierarchyKeeper;
    }

    /// <summary>
    /// Unlike CreateUnit, this uses the fixed player hash code, Camp.Me and the local player's
    /// profile keyed by planeCode; planeTrial swaps in full tech and the plane's maximum level.
    /// </summary>
    public UnitHierarchyKeeper CreatePlayerPlane(string planeCode, string eggPlaneCode, string activeCannon,
        string activeMissile,
        string activeBomb, Vector3 position, Vector3 rotation, byte lifeCount = 1, bool planeTrial = false)
    {
        List<string> planeEquipments = ProfileMgr.EquipProfile.GetAllActiveEquipments(planeCode);
        List<string> strengthEquipments = ProfileMgr.EquipProfile.GetAllStrengthenEquipments(planeCode);
        // In trial mode the full tech set replaces the techs recorded for this plane.
        Dictionary<int, int> techDic = planeTrial ? ProfileMgr.TechProfile.GetFullTech() : ProfileMgr.TechProfile.GetTechRecordDic(planeCode);
        PremiumSnapshot premiumSnapshot = ProfileMgr.PremiumsProfile.Snapshot;

        // 试机界面的飞机一律是满级
        int grade = planeTrial ? CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode) : ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode);

        PlaneProperty planeProperty;
        CannonProperty cannonProperty;
        MissileProperty missileProperty;
        BombProperty bombProperty;

        CannonProperty cannonPropertyOption = null;
        MissileProperty missilePropertyOption = null;
        BombProperty bombOptionProperties = null;

        // ConfigPlane receives plane and egg-plane codes, level, active weapon codes, tech,
        // equipment, premium snapshot and game mode, and writes the main and optional weapon
        // properties through its out arguments.
        PropertyCfg.ConfigPlane(planeCode, eggPlaneCode, grade, activeMissile, activeCannon, activeBomb, techDic, planeEquipments,
            strengthEquipments, premiumSnapshot, out planeProperty, out missileProperty,
            out cannonProperty, out bombProperty,
            out missilePropertyOption, out cannonPropertyOption, out bombOptionProperties, BattleContext.GameMode);

        // InfiniteBattleCamp stores Camp.Me cast to int, while Camp keeps the enum value; UnitFlag
        // is 0 and IsSelf is true.
        Dictionary<byte, object> parameters = new Dictionary<byte, object>
        {
            {(byte) UnitParamKey.UnitHashCode, HashCodeMgr.PlayerHashCode},
            {(byte) UnitParamKey.UnitCode, planeCode},
            {(byte) UnitParamKey.Camp, Camp.Me},
            {(byte) UnitParamKey.InfiniteBattleCamp, (int)Camp.Me},
            {(byte) UnitParamKey.WorldPos, position},
            {(byte) UnitParamKey.Rotation, rotation},
            {(byte) UnitParamKey.SpecificType, SpecificType.Aircraft},
            {(byte) UnitParamKey.UnitType, UnitType.PlayerPlane},
            {(byte) UnitParamKey.UnitFlag, 0},


            {(byte) UnitParamKey.UnitProperties, planeProperty},
            {(byte) UnitParamKey.CannonProperties, cannonProperty},
            {(byte) UnitParamKey.MissileProperties, missileProperty},


            {(byte) UnitParamKey.LifeCount, lifeCount},
            {(byte) UnitParamKey.ClientId, RealtimeMgr.Inst.ClientId},
            {(byte) UnitParamKey.IsSelf, true},

            //蛋杀信任飞机
            {(byte) UnitParamKey.Portrait, eggPlaneCode}
        };

        // Optional weapon keys are added only when configuration produced them, so their absence
        // from the dictionary means no option.
        if (cannonPropertyOption != null)
        {
            parameters.Add((byte) UnitParamKey.OptionalCannonProperties, cannonPropertyOption);
        }

        if (missilePropertyOption != null)
        {
            parameters.Add((byte) UnitParamKey.OptionalMissileProperties, missilePropertyOption);
        }

        // The main bomb properties fill the bomb key; the optional bomb key takes the bomb option from
        // configuration, or the main bomb properties when no option was produced.
        if (GameModeHelper.CanUseBomb(BattleContext.GameMode))
        {
            // Indexer assignment rather than Add; when bombs are not allowed in the mode, neither
            // bomb key is present.
            parameters[(byte)UnitParamKey.BombProperties] = bombProperty;
            parameters[(byte)UnitParamKey.OptionalBombProperties] = bombOptionProperties ?? bombProperty;
        }

        // The local player goes through CreateLocalPlayer instead of the CreateUnit path used by
        // other units.
        return GameObjectCreator.CreateLocalPlayer(parameters);
    }

    /// <summary>
    /// When BattleContext does not report an online game, the parameters are dropped and nothing is
    /// sent.
    /// </summary>
    public void CaptureFlag(Dictionary<byte, object> parameters)
    {
        if (BattleContext.IsOnlineGame())
        {
            PhotonClient.RaiseEvent((byte)EventCode.EVENT_PLAYER_CAPTURE_FLAG, parameters, true, null);
        }
    }
}
