/*
 * Keeps the battle's registry of units and answers questions about the player and their enemies.
 * AddToList records every unit and marks the unit with a player-plane action as the player, and
 * RemoveUnit drops a unit from both lists. Teammate checks compare infinite-battle camp numbers in
 * infinite-battle mode and Camp values otherwise. In online games the player's camp comes from the
 * room manager instead of the player's unit. The lookup methods scan the full list and return the
 * first match, or null.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

public class BattlefieldUnitsMgr : MonoSingleton<BattlefieldUnitsMgr> {

    readonly List<UnitManager> _allUnits = new List<UnitManager>();
    readonly List<UnitManager> _otherUnits = new List<UnitManager>();

    public UnitManager PlayerUnitManager { get; private set; }

    public GameObject Player {
        get {
            // Null while no player unit has been registered.
            return PlayerUnitManager == null ? null : PlayerUnitManager.Keeper.RootObj;
        }
    }

    public Vector3 PlayerPosition {
        get {
            // Falls back to PlayerAutoPilot.CenterPoint when there is no player object, so callers
            // always get a position.
            return Player == null ? PlayerAutoPilot.CenterPoint : Player.transform.position;
        }
    }

    [ShowInInspector]
    public Camp PlayerCamp {
        get {
            if (BattleContext.IsOnlineGame())
                return Photon.GameRoomMgr.Inst.MyCamp;
            // Offline with no player unit, the camp is Neutrality.
            return PlayerUnitManager == null ? Camp.Neutrality : PlayerUnitManager.Camp;
        }
    }

    [ShowInInspector]
    public int PlayerInfiniteBattleCamp {
        get {
            if (BattleContext.IsOnlineGame())
                return Photon.GameRoomMgr.Inst.MyInfiniteBattleCamp;
            // Offline with no player unit this is 0, so any unit with infinite-battle camp 0
            // counts as a teammate.
            return PlayerUnitManager == null ? 0 : PlayerUnitManager.InfiniteBattleCamp;
        }
    }
    
    public bool IsTeammate(Camp camp, int infiniteBattleCamp) {
        return GameModeHelper.IsInfiniteBattleMode(BattleContext.GameMode) ? infiniteBattleCamp == PlayerInfiniteBattleCamp : PlayerCamp == camp;
    }

    protected override void Construct() {
    }

    protected override void Release() {
    }
    
    public int EnemyUnitCount {
        get {
            var count = 0;
            for (var i = 0; i < _allUnits.Count; i++) {
                var u = _allUnits[i];
                if (u == null) continue;
                // Null entries are skipped; a unit counts as an enemy when IsTeammate is false for
                // its camp pair.
                if (!IsTeammate(u.Camp, u.InfiniteBattleCamp))
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Returns the internal list itself, so changes made through it alter the registry.
    /// </summary>
    public List<UnitManager> GetAllUnits() {
        return _allUnits;
    }

    public List<UnitManager> GetOtherUnits() {
        return _otherUnits;
    }

    public bool IsPlayerEnemyExist() {
        for (var i = 0; i < _allUnits.Count; i++) {
            UnitManager u = _allUnits[i];
            if (u == null) continue;
            if (!IsTeammate(u.Camp, u.InfiniteBattleCamp))
                return true;
        }
        return false;
    }

    public void AddToList(UnitManager unitManager) {
        _allUnits.Add(unitManager);
        // The player unit is in _allUnits but never in _otherUnits; adding another player-plane
        // unit replaces PlayerUnitManager.
        if (unitManager.Action is PlayerPlaneAction)
            PlayerUnitManager = unitManager;
        else
            _otherUnits.Add(unitManager);
    }

    public void RemoveUnit(UnitManager unit) {
        // PlayerUnitManager is not reset here.
        _allUnits.Remove(unit);
        _otherUnits.Remove(unit);
    }

    public UnitManager GetUnitManager(byte hashCode) {
        foreach (var unitManager in _allUnits) {
            if (unitManager.HashCode == hashCode)
                return unitManager;
        }
        return null;
    }

    public static bool IsPlayerCareTarget(UnitManager selfUnitManager, UnitManager otherUnitManager) {

        if(selfUnitManager==null|| otherUnitManager == null)
        {
            return false;
        }
        bool result = false;
        // The mode is read from the room manager, and teammate checks use BattleContext.IsTeammate
        // rather than this class's IsTeammate.
        GameMode gameMode = Photon.GameRoomMgr.Inst.GameMode;
        /* 占领jj点模式 */
        if (gameMode == GameMode.FlagRoom) {
            if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager)
                && otherUnitManager.UnitFlag == 1) { // 占点单位，占点状态下才会显示
                result = true;
            }
        }
        /* 二战模式 */
        else if (gameMode == GameMode.WWII) {
            // In this mode teammates are also marked; only Boss units are left out.
            if (otherUnitManager.Action.SpecificType != SpecificType.Boss) { // 鲁塞 不显示标记
                result = true;
            }
        }
        /* 舰队打击 */
        else if (GameModeHelper.IsFleetStrikeMode(gameMode)) {
            if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager)) {
                // Only enemy aircraft patrols, fixed shore units and ship islands are marked.
                result = otherUnitManager.SpecificType == SpecificType.AircraftPatrol
                    || otherUnitManager.SpecificType == SpecificType.FixedShore
                    || otherUnitManager.SpecificType == SpecificType.ShipIsland;
            }
        }
        /* 非打击模式下，显示目标标签 */
        else {
            if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager)) {
                result = true;
            }
        }
        return result;
    }
    public UnitManager GetAircraftCarrier (int infiniteCamp) {
        // Zero or negative camps return null without searching.
        if (0 < infiniteCamp) {
            foreach (var unitManager in _allUnits) {
                if (unitManager.SpecificType == SpecificType.AircraftCarrier && unitManager.InfiniteBattleCamp == infiniteCamp) {
                    return unitManager;
                }
            }
        }
        return null;
    }

    public UnitManager GetShipIsland(byte shipHashCode) {
        foreach (var unitManager in _allUnits) {
            // Matches the ship island whose ParentHashCode equals the ship's hash code.
            if (unitManager.SpecificType == SpecificType.ShipIsland && unitManager.ParentHashCode == shipHashCode) {
                return unitManager;
            }
        }
        return null;
    }

    public UnitManager GetAirbaseCenter() {
        foreach (var unitManager in _allUnits) {
            // Takes the first BaseSector whose facility type, derived from UnitFlag, casts to
            // 10101.
            if (unitManager.SpecificType == SpecificType.BaseSector && (int)AirbaseFacilityUtils.GetFacilityType(unitManager.UnitFlag) == 10101) {
                return unitManager;
            }
        }
        return null;
    }
}
