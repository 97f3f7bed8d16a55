/*
 * Exposes battle-wide state as static reads over the room, battlefield and unit-manager
 * singletons. Each read is guarded by an Exist check, so it falls back to a default (GM_Max,
 * Camp.None, PlaneCategory.Default, 0, null or false) when the singleton is absent. Mode flags are
 * derived from GameMode through GameModeHelper, so they follow whatever the room reports at the
 * moment of the call. The IsTeammate overloads share one rule: in infinite-battle mode two sides
 * match by InfiniteBattleCamp, otherwise by Camp. A static list also tracks live MissileTrace
 * objects; callers register and unregister them, and ResetAllMissile resets them all in one pass.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public static class BattleContext
    {
        //当前对战模式
        public static GameMode GameMode => MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() ? MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.GameMode : GameMode.GM_Max;

        /// <summary>
        /// False when no room manager exists, so a missing room is not treated as closed.
        /// </summary>
        public static bool IsGameClosed => MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() && MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.GameClosed;
        public static bool IsPVPOrCLGMode => GameModeHelper.IsPVPOrCLGMode(GameMode);
        public static PlaneCategory BattlePlaneCat => MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() ? MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.BattlePlaneCat : PlaneCategory.Default;
        public static bool IsVersusMode => GameModeHelper.IsVersusMode(GameMode);

        /// <summary>
        /// True only for the three Champions_Match values; any other mode, including the GM_Max
        /// fallback, gives false.
        /// </summary>
        public static bool IsChmpionsLeagueMode => GameMode == GameMode.Champions_Match_01 || GameMode == GameMode.Champions_Match_02 || GameMode == GameMode.Champions_Match_03;
        public static bool IsSpectator
        {
            get
            {
                // A missing BattlefieldMgr yields a null player, and the && test then returns
                // false instead of reading IsSpectator.
                var player = MonoSingleton<global::Photon.BattlefieldMgr>.Exist() ? MonoSingleton<global::Photon.BattlefieldMgr>.Inst.Player : null;
                return player && player.IsSpectator;
            }
        }
        /// <summary>
        /// Falls back to Camp.None when BattlefieldMgr is absent and also, through ?. and ??, when
        /// it has no Player.
        /// </summary>
        public static Camp PlayerCamp => MonoSingleton<global::Photon.BattlefieldMgr>.Exist() ? MonoSingleton<global::Photon.BattlefieldMgr>.Inst.Player?.Camp ?? Camp.None : Camp.None;
        
        public static bool IsOnlineGame() => GameModeHelper.IsOnlineMode(GameMode);
        public static bool IsOfflineMode => global::Photon.Pun.PhotonNetwork.OfflineMode;
        
        public static bool IsTeammate(Camp campA, Camp campB) => CampHelper.IsTeammate(campA, campB);
        
        public static Dictionary<string,byte> MissileLockedPlayerDict = new();
        public static byte PlayerHashCode => HashCodeMgr.PlayerHashCode;
        
        /// <summary>
        /// Compares against the local camp stored on the room (MyCamp) through CampHelper; with no
        /// room it returns false rather than comparing with a default camp.
        /// </summary>
        public static bool IsPlayerTeamate(Camp camp)
        {
            if (!MonoSingletonAC<global::Photon.GameRoomMgr>.Exist())
            {
                return false;
            }

            return IsTeammate(MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.MyCamp, camp);
        }
        
        /// <summary>
        /// Plain integer equality with the room's MyInfiniteBattleCamp: camp 3 matches only when
        /// the room holds 3, and no room means false.
        /// </summary>
        public static bool IsPlayerTeammateInInfiniteBattle(int infiniteBattleCamp)
        {
            if (!MonoSingletonAC<global::Photon.GameRoomMgr>.Exist())
            {
                return false;
            }

            return MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.MyInfiniteBattleCamp == infiniteBattleCamp;
        }

        /// <summary>
        /// 玩家自己
        /// </summary>
        public static UnitManager CurrentPlayer => MonoSingleton<BattlefieldUnitsMgr>.Exist() ? MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerUnitManager : null;

        /// <summary>
        /// True only when the byte equals HashCodeMgr.PlayerHashCode, which is read fresh on each
        /// call.
        /// </summary>
        public static bool IsLocaPlayer(byte hashCode)
        {
            if (hashCode == PlayerHashCode)
                return true;
            return false;
        }
        
        /// <summary>
        /// 根据hashMode获取UnitMaanger
        /// </summary>
        public static UnitManager GetUnitManager(byte hashCode)
        {
            // Returns null when BattlefieldUnitsMgr is absent; otherwise the lookup is left to
            // that manager.
            return MonoSingleton<BattlefieldUnitsMgr>.Exist() ? MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(hashCode) : null;
        }

        #region 领土机制相关

        public static bool IsTerritoryMode => GameMode == GameMode.Territory;

        /// <summary>
        /// Takes the camp from FightStatusDataMgr.PlayerCamp rather than from this class's
        /// BattlefieldMgr-based PlayerCamp.
        /// </summary>
        public static TerritoryWarRole CurrentPlayerTerritoryRole => TerritoryUtils.GetWarRole(FightStatusDataMgr.PlayerCamp);

        public static int TerritoryId => MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() ? MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.TerritoryId : 0;

        public static TerrainName TerrainName => MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() ? MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.TerrainName : TerrainName.ZhonghaiGuoJ1;
        
        #endregion

        /// <summary>
        /// Each overload reads GameMode afresh. In infinite-battle mode only InfiniteBattleCamp is
        /// compared and Camp is ignored; otherwise only Camp is compared. Both arguments are
        /// dereferenced, so neither may be null.
        /// </summary>
        public static bool IsTeammate(UnitActionBase unitActionBase_01, UnitActionBase unitActionBase_02)
        {
            if (GameModeHelper.IsInfiniteBattleMode(GameMode))
            {
                return unitActionBase_01.InfiniteBattleCamp  == unitActionBase_02.InfiniteBattleCamp;
            }
            return unitActionBase_01.Camp == unitActionBase_02.Camp;
        }
        
        public static bool IsTeammate(UnitManager unitManager_01, UnitManager unitManager_02)
        {
            if (GameModeHelper.IsInfiniteBattleMode(GameMode))
            {
                return unitManager_01.InfiniteBattleCamp == unitManager_02.InfiniteBattleCamp;
            }
            return unitManager_01.Camp  == unitManager_02.Camp;
        }

        public static bool IsTeammate(global::Photon.Unit unit_1, global::Photon.Unit unit_2)
        {
            if (GameModeHelper.IsInfiniteBattleMode(GameMode))
            {
                return unit_1.InfiniteBattleCamp == unit_2.InfiniteBattleCamp;
            }
            return unit_1.Camp == unit_2.Camp;
        }
        
        /// <summary>
        /// The AI side takes its camps from aiEntity.aiPlaneAction, so that member must be set
        /// before this is called.
        /// </summary>
        public static bool IsTeammate(AIEntity aiEntity, global::Photon.Unit unit_2) 
        {
            if (GameModeHelper.IsInfiniteBattleMode(GameMode))
            {
                return aiEntity.aiPlaneAction.InfiniteBattleCamp == unit_2.InfiniteBattleCamp;
            }
            return aiEntity.aiPlaneAction.Camp == unit_2.Camp;
        }
        
        public static bool IsTeammate(AIEntity aiEntity,  UnitManager unitManager) 
        {
            if (GameModeHelper.IsInfiniteBattleMode(GameMode))
            {
                return aiEntity.aiPlaneAction.InfiniteBattleCamp == unitManager.InfiniteBattleCamp;
            }
            return aiEntity.aiPlaneAction.Camp == unitManager.Camp;
        }

        #region 导弹
        
        /// <summary>
        /// AddMissile keeps this list free of duplicates, so RemoveMissile's single-item removal
        /// clears an entry fully.
        /// </summary>
        private static readonly List<MissileTrace> missileList = new();
        /// <summary>
        /// Returns the live list itself, so changes made by callers alter the registry.
        /// </summary>
        public static List<MissileTrace> GetMissileList() => missileList;
        
        public static void AddMissile(MissileTrace missileTrace)
        {
            // Contains is a linear scan, so adding costs time proportional to the number of
            // tracked missiles.
            if (!missileList.Contains(missileTrace))
            {
                missileList.Add(missileTrace);
            }
        }
        public static void RemoveMissile(MissileTrace missileTrace) => missileList.Remove(missileTrace);

        /// <summary>
        /// 重置所有中导弹状态
        /// </summary>
        public static void ResetAllMissile()
        {
            var missiles = GetMissileList();
            if (missiles != null)
            {
                // Walks the list by position and calls RoundReset on each non-null entry; null
                // entries are skipped, not removed.
                for (int j = 0; j < missiles.Count; j++)
                {
                    MissileTrace missileTrace = missiles[j];
                    if (missileTrace != null)
                    {
                        missileTrace.RoundReset();
                    }
                }
            }
        }
        
        #endregion

        #region 军舰
        
        /// <summary>
        /// 当前为军舰
        /// </summary>
        public static bool IsShip(SpecificType specificType) => specificType == SpecificType.Ship || specificType == SpecificType.WarShip;

        #endregion
    }
}
