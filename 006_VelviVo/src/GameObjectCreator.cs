/*
 * Builds battle units in the scene from a byte-keyed parameter dictionary. Each creator reads the
 * plane code, weapons, position and orientation from the dictionary and writes type entries back
 * into it. It then instantiates a prefab and passes the same dictionary to
 * UnitManager.InitUnitManager, so the overwritten entries are what initialization sees. The local
 * player gets a "Player" shell with the model parented inside it. Remote, robot and NPC planes go
 * through InstantiateAIPlane, while ground units, ships and airbase facilities load Etc prefabs
 * named after their type. CreateDisplayPlane returns a bare model with its physics and gameplay
 * components removed.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public static class GameObjectCreator
{
    /// <summary>
    /// 生成本玩家对应的飞机，玩家身份的飞机
    /// </summary>
    public static UnitHierarchyKeeper CreateLocalPlayer(Dictionary<byte, object> parameters)
    {
        // Direct casts make these entries required: a missing key throws KeyNotFoundException and
        // a wrong type throws InvalidCastException. Only the bomb is optional, and it stays an
        // empty string when absent.
        var planeCode = (string)parameters[(byte)ByteCode.PlaneCode];
        string cannonCode = ((CannonProperty)parameters[(byte)ByteCode.FireWeaponCannonType]).WeaponName;
        string missileCode = ((MissileProperty)parameters[(byte)ByteCode.FireWeaponMissileType]).WeaponName;
        string bombCode = "";
        if (parameters.TryGetValue((byte)ByteCode.FireWeaponBombType, out var value))
        {
            bombCode = ((BombProperty)value).WeaponName;
        }
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = (Vector3)parameters[(byte)ByteCode.InitOrientation];
        var skinHashCode = (string)parameters[(byte)ByteCode.PlaneSkin];
        // These writes change the caller's dictionary and must come before InitUnitManager, which
        // receives the same object.
        parameters[(byte)ByteCode.UnitType] = UnitType.PlayerPlane;
        parameters[(byte)ByteCode.SpecificType] = SpecificType.Player;
        parameters[(byte)ByteCode.UnitForceType] = (int)ForceType.None;

        var unitHierarchyKeeper = InstantiatePlayerPlane(planeCode, skinHashCode, cannonCode, missileCode, bombCode, new Coord { Position = initPosition, Angle = initOrientation });
        var unitManager = unitHierarchyKeeper.UnitManager;
        // The cast holds because InstantiatePlayerPlane builds its result from the
        // PlayerPlaneHierarchyKeeper of the "Player" shell.
        CameraManager.Inst.MainCamera = ((PlayerPlaneHierarchyKeeper)unitHierarchyKeeper).MainCamera;

        unitManager.InitUnitManager(parameters);

        return unitHierarchyKeeper;
    }

    /// <summary>
    /// The skin travels as eggPlaneCode and selects both the plane name and the prefab name. Both
    /// the model prefab and the "Player" shell must load; otherwise an error is logged and null is
    /// returned.
    /// </summary>
    private static UnitHierarchyKeeper InstantiatePlayerPlane(string plane, string eggPlaneCode, string cannon, string missile, string bomb, Coord coord)
    {
        var planeName = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(plane, eggPlaneCode);
        var prefabName = CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(planeName, eggPlaneCode);

        var goPrefab = Loader.PlayerPlanePrefabLoader(prefabName);

        var goPlayer = Loader.GameEctPrefabLoader("Player");
        if (goPrefab != null && goPlayer != null)
        {
            var playerPlaneHierarchyKeeper =
                Object.Instantiate(goPlayer, coord.Position, Quaternion.Euler(coord.Angle)).GetComponent<
                    PlayerPlaneHierarchyKeeper>();

            // The model becomes a child of EccentricWheel. SyncRatation links it to the shell's
            // Master, and it sits 0.05 units along local x with no local rotation.
            var go = Object.Instantiate(goPrefab, playerPlaneHierarchyKeeper.EccentricWheel);
            go.name = "Model";
            var syncRatation = go.AddComponent<SyncRatation>();
            syncRatation.master = playerPlaneHierarchyKeeper.Master;
            syncRatation.client = go.transform;
            go.transform.localPosition = new Vector3(0.05f, 0, 0);
            go.transform.localRotation = Quaternion.identity;

            playerPlaneHierarchyKeeper.SetUp(plane, eggPlaneCode, planeName, prefabName, cannon, missile, bomb, go.GetComponent<PlayerPlanePrefabHierarchyKeeper>());

            return playerPlaneHierarchyKeeper;
        }

        Debug.LogError($"{plane} not exit ");
        return null;
    }

    /// <summary>
    /// 生成其他玩家对应的飞机，远端玩家身份的飞机
    /// </summary>
    public static UnitHierarchyKeeper CreateMirrorPlayer(Dictionary<byte, object> parameters)
    {
        var planeCode = (string)parameters[(byte)ByteCode.PlaneCode];
        var skinHashCode = (string)parameters[(byte)ByteCode.PlaneSkin];
        string cannonCode = ((CannonProperty)parameters[(byte)ByteCode.FireWeaponCannonType]).WeaponName;
        string missileCode = ((MissileProperty)parameters[(byte)ByteCode.FireWeaponMissileType]).WeaponName;
        // Using "as" turns a wrong-typed bomb entry into a null code instead of an exception, and
        // an absent bomb also gives null here, not "" as for the local player.
        string bombCode = (parameters.TryGetValue((byte)ByteCode.FireWeaponBombType, out var bomb) ? bomb as BombProperty : null)?.WeaponName;
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = (Vector3)parameters[(byte)ByteCode.InitOrientation];
        parameters[(byte)ByteCode.UnitType] = UnitType.RemotePlayerPlane;
        parameters[(byte)ByteCode.SpecificType] = SpecificType.Player;
        parameters[(byte)ByteCode.UnitForceType] = (int)ForceType.None;
        // Remote players use the AI plane prefab but keep SpecificType.Player. Object.Destroy is
        // deferred to the end of the frame, so the Control component still exists while
        // InitUnitManager runs.
        var unitHierarchyKeeper = InstantiateAIPlane(planeCode, skinHashCode, SpecificType.Player, cannonCode, missileCode, bombCode, new Coord { Position = initPosition, Angle = initOrientation });
        var unitManager = unitHierarchyKeeper.UnitManager;
        Object.Destroy(unitHierarchyKeeper.Control);
        unitManager.InitUnitManager(parameters);
        return unitHierarchyKeeper;
    }

    private static AIPlaneHierarchyKeeper InstantiateAIPlane(string plane, string eggPlaneCode, SpecificType specificType, string cannon, string missile, string bomb, Coord coord)
    {
        // Bosses look up their name from the plane code alone, and all other types include the
        // skin. The prefab name is always resolved with an empty skin, so on this path the skin
        // does not pick the prefab.
        string planeName = specificType == SpecificType.Boss
            ? CfgDataCollection.GetPlaneCodeMgr().GetBossPlaneName(plane)
            : CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(plane, eggPlaneCode);
        var prefabName = CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(planeName, "");
        var goPrefab = Loader.OtherPlanePrefabLoader(prefabName);
        if (goPrefab != null)
        {
            var unitHierarchyKeeper = Object.Instantiate(goPrefab, coord.Position, Quaternion.Euler(coord.Angle)).GetComponent<AIPlaneHierarchyKeeper>();
            unitHierarchyKeeper.SetUp(plane, eggPlaneCode, planeName, prefabName, specificType, cannon, missile, bomb);
            return unitHierarchyKeeper;
        }

        Debug.LogError("飞机模型不存在 " + plane);
        return null;
    }

    /// <summary>
    /// 生成机器人玩家对应的飞机
    /// </summary>
    public static UnitHierarchyKeeper CreateVirtualPlayer(Dictionary<byte, object> parameters)
    {
        var planeCode = (string)parameters[(byte)ByteCode.PlaneCode];
        string cannonCode = ((CannonProperty)parameters[(byte)ByteCode.FireWeaponCannonType]).WeaponName;
        string missileCode = ((MissileProperty)parameters[(byte)ByteCode.FireWeaponMissileType]).WeaponName;
        string bombCode = (parameters.TryGetValue((byte)ByteCode.FireWeaponBombType, out var bomb) ? bomb as BombProperty : null)?.WeaponName;
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = (Vector3)parameters[(byte)ByteCode.InitOrientation];
        var skinHashCode = (string)parameters[(byte)ByteCode.PlaneSkin];
        parameters[(byte) ByteCode.UnitType] = UnitType.AIPlane;
        parameters[(byte) ByteCode.SpecificType] = SpecificType.AIPlayer;
        parameters[(byte) ByteCode.UnitForceType] = (int)ForceType.None;
        var unitHierarchyKeeper = InstantiateAIPlane(planeCode, skinHashCode, SpecificType.AIPlayer, cannonCode, missileCode, bombCode, new Coord { Position = initPosition, Angle = initOrientation });
        unitHierarchyKeeper.UnitManager.InitUnitManager(parameters);
        return unitHierarchyKeeper;
    }

    /// <summary>
    /// Player, AIPlayer, Boss and Leader all become NPC planes, ground and ship types go to
    /// CreatEtcUnit, and Pilotless has its own builder. Any other value returns null, and a missing
    /// SpecificType key throws.
    /// </summary>
    public static UnitHierarchyKeeper CreateUnit(Dictionary<byte, object> parameters)
    {
        var specificType = (SpecificType) parameters[(byte) ByteCode.SpecificType];
        switch (specificType)
        {
            case SpecificType.Player:
                return CreateNpcPlane(parameters);
            case SpecificType.AIPlayer:
                return CreateNpcPlane(parameters);
            case SpecificType.Boss:
                return CreateNpcPlane(parameters);
            case SpecificType.BalloonBomb:
            case SpecificType.AAGun:
            case SpecificType.AAMissile:
            case SpecificType.RadarUnit:
            case SpecificType.FlightDeckShip:
            case SpecificType.DestroyerShip:
            case SpecificType.ShipIsland:
                return CreatEtcUnit(parameters);
            case SpecificType.Pilotless:
                return CreatePilotless(parameters);
            case SpecificType.Leader:
                return CreateNpcPlane(parameters);
        }

        return null;
    }

    //区分是Airbase的哪一部分
    public static UnitHierarchyKeeper CreateAirBaseFacility(int facilityId, AirbaseFacilityType airbaseFacilityType, int facilityLevel, int slot, byte hashCode ,Dictionary<byte, object> parameters)
    {
        AirbaseFacilityCommonType facilityCommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(airbaseFacilityType);
        string facilityName = $"AirbaseFacility_{facilityCommonType}";
        parameters[(byte) ByteCode.UnitType] = UnitType.Etc;
        var initPosition = (Vector3)parameters[(byte) ByteCode.InitPosition];
        var go = Object.Instantiate(Loader.EtcUnitPrefabLoader(facilityName), initPosition, Quaternion.identity);
        var hierarchyKeeper = go.GetComponent<UnitHierarchyKeeper>();
        // Only facility keepers load their facility data; a center keeper additionally decides
        // whether to show its upgrade effect.
        switch (hierarchyKeeper)
        {
            case AirBaseFacilityHierarchyKeeper facilityHierarchyKeeper:
            {
                facilityHierarchyKeeper.LoadFacility(facilityId, facilityLevel);

                switch (facilityHierarchyKeeper)
                {
                    case AirbaseCenterHierarchyKeeper centerHierarchyKeeper:
                    {
                        //这里传的tipType = 0是有特化的，如果自定义数据表，需要重构这边的代码做特化处理
                        int upgradeTipType = (int)parameters.GetValueOrDefault((byte) ByteCode.AirbaseCenter_BuildingType, 0);
                        centerHierarchyKeeper.ShowUpgradeEffect(upgradeTipType > 0);
                        break;
                    }
                }
                break;
            }
        }
        var unitManager = hierarchyKeeper.UnitManager;
        go.name = $"{facilityName}_{hashCode}";
        unitManager.InitUnitManager(parameters);
        return hierarchyKeeper;
    }

    /// <summary>
    /// The incoming SpecificType is kept and only UnitType is set. Every weapon is optional: each
    /// lookup gets a null default and uses ?., so an absent property yields a null code. No skin is
    /// passed.
    /// </summary>
    private static UnitHierarchyKeeper CreateNpcPlane(Dictionary<byte, object> parameters)
    {
        var spcType = (SpecificType) parameters[(byte) ByteCode.SpecificType];
        var planeCode = (string)parameters[(byte)ByteCode.PlaneCode];
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = (Vector3)parameters[(byte)ByteCode.InitOrientation];
        parameters[(byte)ByteCode.UnitType] = UnitType.AIPlane;
        string cannonCode = parameters.Get((byte)ByteCode.FireWeaponCannonType, (CannonProperty)null)?.WeaponName;
        string missileCode = parameters.Get((byte)ByteCode.FireWeaponMissileType, (MissileProperty)null)?.WeaponName;
        string bombCode = (parameters.TryGetValue((byte)ByteCode.FireWeaponBombType, out var bomb) ? bomb as BombProperty : null)?.WeaponName;
        var unitHierarchyKeeper = InstantiateAIPlane(planeCode, "", spcType, cannonCode, missileCode, bombCode, new Coord { Position = initPosition, Angle = initOrientation });
        unitHierarchyKeeper.UnitManager.InitUnitManager(parameters);
        return unitHierarchyKeeper;
    }

    private static UnitHierarchyKeeper CreatEtcUnit(Dictionary<byte, object> parameters)
    {
        // Prefab names are fixed per type, with "RadarUnit" as the starting value. isOnShip
        // requires the OnShip key to be present and its byte value to be above 0, which switches
        // AA guns and missiles to their ship variants.
        var specificType = (SpecificType)parameters[(byte) ByteCode.SpecificType];
        string prefabName = "RadarUnit";
        bool isOnShip = parameters.ContainsKey((byte)ByteCode.OnShip) && parameters.Get((byte)ByteCode.OnShip, (byte)0) > 0;
        switch (specificType)
        {
            case SpecificType.RadarUnit:
                prefabName = "RadarUnit";
                break;
            case SpecificType.BalloonBomb:
                prefabName = "BalloonBomb";
                break;
            case SpecificType.AAGun:
                prefabName = isOnShip ? "AAGunOnShip" : "AAGun";
                break;
            case SpecificType.AAMissile:
                prefabName = isOnShip ? "AAMissileOnShip" : "AAMissile";
                break;
            case SpecificType.FlightDeckShip:
                prefabName = "AircraftCarrier";
                break;
            case SpecificType.DestroyerShip:
                prefabName = "Destroyer";
                break;
            case SpecificType.ShipIsland:
                var parentShip = parameters.GetInt((byte) ByteCode.AAGunHost, (int)AAGunHost.init);
                // Only a host equal to FlightDeckShip picks the carrier island. Any other value,
                // including the init default used when the key is absent, picks the destroyer
                // island.
                prefabName = parentShip == (int) AAGunHost.FlightDeckShip ? "ShipIslandOnCarrier" : "ShipIslandOnDestroyer";
                break;
        }
        parameters[(byte)ByteCode.UnitType] = UnitType.Etc;
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = Quaternion.Euler((Vector3)parameters[(byte)ByteCode.InitOrientation]);
        var hierarchyKeeper = Object.Instantiate(Loader.EtcUnitPrefabLoader(prefabName), initPosition, initOrientation).GetComponent<UnitHierarchyKeeper>();
        hierarchyKeeper.UnitManager.InitUnitManager(parameters);
        return hierarchyKeeper;
    }

    /// <summary>
    /// Always loads the "P1" prefab and sets it up with "P1" codes. The object name is made unique
    /// with the instance ID, for example "Pilotless_-12345". That generated name then overwrites
    /// PlaneCode in the dictionary before InitUnitManager reads it, and the unit is typed Etc
    /// although its keeper is an AI plane keeper.
    /// </summary>
    private static UnitHierarchyKeeper CreatePilotless(Dictionary<byte, object> parameters)
    {
        var initPosition = (Vector3)parameters[(byte)ByteCode.InitPosition];
        var initOrientation = Quaternion.Euler((Vector3)parameters[(byte)ByteCode.InitOrientation]);
        var go = Object.Instantiate(Loader.EtcUnitPrefabLoader("P1"), initPosition, initOrientation);
        var aiPlaneHierarchyKeeper = go.GetComponent<AIPlaneHierarchyKeeper>();
        string cannonCode = parameters.Get((byte)ByteCode.FireWeaponCannonType, (CannonProperty)null)?.WeaponName;
        string missileCode = parameters.Get((byte)ByteCode.FireWeaponMissileType, (MissileProperty)null)?.WeaponName;
        string bombCode = (parameters.TryGetValue((byte)ByteCode.FireWeaponBombType, out var bomb) ? bomb as BombProperty : null)?.WeaponName;
        aiPlaneHierarchyKeeper.SetUp("P1", "P1", "", "P1", SpecificType.Pilotless, cannonCode, missileCode, bombCode);
        go.name = "Pilotless_" + go.GetInstanceID();

        parameters[(byte)ByteCode.PlaneCode] = go.name;
        parameters[(byte)ByteCode.UnitType] = UnitType.Etc;
        aiPlaneHierarchyKeeper.UnitManager.InitUnitManager(parameters);
        return aiPlaneHierarchyKeeper;
    }

    /// <summary>
    /// 创建用于展示的飞机，飞机没有额外物理组件
    /// </summary>
    public static GameObject CreateDisplayPlane(string planeCode)
    {
        var planeName = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(planeCode, "");
        var prefab = Loader.PlayerPlanePrefabLoader(CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(planeName, ""));
        if (prefab)
        {
            var go = Object.Instantiate(prefab);
            var hierarchyKeeper = go.GetComponent<PlayerPlanePrefabHierarchyKeeper>();
            if (hierarchyKeeper)
            {
                Object.DestroyImmediate(hierarchyKeeper);
            }

            var fighterOnTrigger = go.GetComponent<FighterOnTrigger>();
            if (fighterOnTrigger)
            {
                Object.DestroyImmediate(fighterOnTrigger);
            }

            var rigidbody = go.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                Object.DestroyImmediate(rigidbody);
            }

            var collider = go.GetComponent<Collider>();
            if (collider)
            {
                Object.DestroyImmediate(collider);
            }

            var materialLoader = go.GetComponentInChildren<PlaneMaterialLoader>();
            if (materialLoader)
            {
                materialLoader.Load(planeName);
            }

            return go;
        }
        else
        {
            return null;
        }
    }
}
