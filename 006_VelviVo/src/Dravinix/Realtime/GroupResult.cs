/*
 * Defines the integer result codes that group operations report, plus stateless helpers for the
 * realtime group layer. GetPlayerProperties and GetPlaneRelatedProperty read the current user's
 * profile singletons and managers and pack the values into dictionaries keyed by the decimal
 * strings of private byte field constants. InGroup and IsPlaneUsedInGroup query the two group
 * managers, GroupMgr and TBGroupMgr, and count a match in either one. The spectator limit depends
 * only on the game mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;

namespace Dravinix.Realtime
{
    /// <summary>
    /// These are plain int constants rather than an enum, so callers compare raw codes. The values
    /// run 1 to 35, then 100, 199 and 255, and no two constants share a value.
    /// </summary>
    public class GroupResult
    {
        /// <summary>
        /// 创建房间失败
        /// </summary>
        public const int CreateGroupFailed = 1;

        /// <summary>
        /// 房间不存在
        /// </summary>
        public const int GroupNotExist = 2;

        /// <summary>
        /// 房间已满
        /// </summary>
        public const int GroupIsFull = 3;

        /// <summary>
        /// 房间已占有此坐位
        /// </summary>
        public const int InGroupExclude = 4;

        /// <summary>
        /// 人已不在房间中
        /// </summary>
        public const int NotInGroupExpected = 5;

        /// <summary>
        /// 坐位不可用
        /// </summary>
        public const int GroupPositionNotAvailable = 6;

        /// <summary>
        /// 房间正在匹配中
        /// </summary>
        public const int GroupIsMatching = 7;

        /// <summary>
        /// 房间人数小于最小开始对战人数
        /// </summary>
        public const int GroupPeerCountLessRequire = 8;

        /// <summary>
        /// 不是所有玩家都已准备,隐藏按钮
        /// </summary>
        public const int NotAllReady = 9;

        /// <summary>
        /// 不能换坐位
        /// </summary>
        public const int CanNotChangeOpinion = 10;

        /// <summary>
        /// 状态不准
        /// </summary>
        public const int GroupStateNotCorrect = 11;

        // 开战信息
        /// <summary>
        /// 房间不满，开会战
        /// </summary>
        public const int GroupNotFull = 12;

        /// <summary>
        /// 群组加冷却中
        /// </summary>
        public const int GroupJoinColdDown = 13;

        /// <summary>
        /// 加入异常
        /// </summary>
        public const int JoinGroupFailed = 14;


        public const int NotInGroup = 15;

        public const int NoPermission = 16;

        public const int NotInTeam = 17;

        public const int DataError = 18;

        public const int NoTargetCity = 19;

        public const int NoPlayerInGroup = 20;

        public const int TargetCityInCorrect = 21;

        public const int InBlackList = 22;

        public const int NotAllowSpectator = 23;

        public const int SpectatorFull = 24;

        /// <summary>
        /// This is distinct from GroupIsFull (3). It reports a full group that still has a way in,
        /// so callers must check it separately from 3.
        /// </summary>
        public const int GroupIsFullButCanJoinSpectator = 25; // 满员了 但是可以爬塔

        public const int InputParamIncorrect = 26; // 输入参数不正确
        public const int GetProfileError = 27;

        /// <summary>
        /// These two are declared out of numeric order; only the assigned values matter, so 28 and
        /// 29 are still both in use.
        /// </summary>
        public const int ClientLose = 29; // 客户端先退出了
        public const int InJoinProgress = 28; // 30秒内禁止加入锁

        public const int AlreadyCancel = 30; // 回合已经重置 不能再次取消等待
        public const int InProgress = 31; // 30秒内已经加入
        public const int CanNotBeSpectator = 32; // 当前场次不可以观看
        public const int NoOpponent = 33; // 没有对手可以匹配
        public const int CanNotChangePosition = 34; // 当前不能换边站
        public const int CanNotChangeCamp = 35; // 当前不能换边

        /// <summary>
        /// This code and the two below sit apart from the 1 to 35 block. 255 is the largest value a
        /// byte can hold.
        /// </summary>
        public const int NotMeetGroupCondition = 100; // 当前没达到场次限制

        public const int DiffServerConnect = 199;

        public const int NotConnected = 255;
    }

    /// <summary>
    /// Every call reads fresh values from the singletons, so each result reflects the profile at
    /// the moment of the call.
    /// </summary>
    public static class GroupUtils
    {
        /// <summary>
        /// Spectator caps per group; only TerritoryBattle uses the larger one.
        /// </summary>
        private static readonly int GroupSpectatorCountLimit = 3;
        private static readonly int GroupSpectatorCountLimit_Territory = 4;

        /// <summary>
        /// The dictionary builders turn each key code into a string with ToString, so 217 becomes
        /// the key "217". IsPlaneUsedInGroup instead passes FIELD_PLANE to Get directly. These
        /// numbers must stay distinct, because a duplicate key in the collection initializer would
        /// throw ArgumentException when the dictionary is built.
        /// </summary>
        private const byte FIELD_RANDOM_PLAYER_ID = 217;
        private const byte FIELD_USER_ID = 52;
        private const byte FIELD_USER_NAME = 7;
        private const byte FIELD_USER_LEVEL = 62;
        private const byte FIELD_USER_AVATAR = 177;
        private const byte FIELD_SERVER_ADDRESS = 216;
        private const byte FIELD_PHOTON_SERVER_ADDRESS = 219;
        private const byte FIELD_REGION = 188;
        private const byte FIELD_CHANNEL_ID = 203;
        private const byte FIELD_APP_VERSION = 48;
        private const byte FIELD_PLATFORM = 210;
        private const byte FIELD_CFG_VER = 184;
        private const byte FIELD_CANNON_CODE = 189;
        private const byte FIELD_MISSILE_CODE = 190;
        private const byte FIELD_BOMB_CODE = 223;
        private const byte FIELD_ACT_MODE = 66;
        private const byte FIELD_PLAYER_TYPE = 228;
        private const byte FIELD_WEAPON_AMOUNT = 156;
        private const byte FIELD_ACTIVE_PREMIUMS = 154;
        private const byte FIELD_LEVEL = 191;
        private const byte FIELD_MAX_UNLOCK_STAGE = 67;
        private const byte FIELD_MEDAL = 182;
        private const byte FIELD_VIP = 179;
        private const byte FIELD_SEASON_MANUAL_PRIVILEGE = 185;
        private const byte FIELD_PLANE = 149;
        private const byte FIELD_EGG_PLANE_CODE = 56;
        private const byte FIELD_PLANE_LEVEL = 161;
        private const byte FIELD_TECH = 155;
        private const byte FIELD_EQUIP = 152;
        private const byte FIELD_STRENGTH = 153;
        private const byte FIELD_TEAM_ID = 69;
        private const byte FIELD_TEAM_NAME = 181;
        private const byte FIELD_TEAM_AVATAR = 180;

        /// <summary>
        /// For example, TerritoryBattle gives 4 and any other mode gives 3.
        /// </summary>
        public static int GetGroupSpectatorCountLimit(GameMode gameMode)
        {
            // 领土战 限制4个人
            if (gameMode == GameMode.TerritoryBattle) return GroupSpectatorCountLimit_Territory;
            return GroupSpectatorCountLimit;
        }

        /// <summary>
        /// 获取玩家信息
        /// </summary>
        /// <returns>The player properties.</returns>
        public static Dictionary<string, object> GetPlayerProperties(int stage, string plane,string eggPlane, string cannon,
            string missile, string bomb, GameMode gameMode, ActMode actMode, int playerType = 0)
        {
            // Any failure while reading profile state is logged through Unity and then rethrown,
            // so the caller still sees the exception and gets no partial dictionary.
            try {

                int medal = Singleton<UserProfile>.Inst.Medal;

                // These keys are always set. The user level is written twice, under
                // FIELD_USER_LEVEL and FIELD_LEVEL. actMode is stored as a byte, not as the enum.
                // The Replace call yields a new string, so ServerConfig.ServerAddress itself is
                // unchanged. The weapon amount is computed from the three weapon codes passed in,
                // not from the active weapons.
                var hash = new Dictionary<string, object>() {
                    {FIELD_RANDOM_PLAYER_ID.ToString(), MonoSingleton<RealtimeMgr>.Inst.ClientId},
                    {FIELD_USER_ID.ToString(), Singleton<UserProfile>.Inst.id},
                    {FIELD_USER_NAME.ToString(), Singleton<UserProfile>.Inst.UserAlias},
                    {FIELD_USER_LEVEL.ToString(), Singleton<UserProfile>.Inst.Level},
                    {FIELD_USER_AVATAR.ToString(), Singleton<UserProfile>.Inst.UserAvatar},
                    {FIELD_SERVER_ADDRESS.ToString(), ServerConfig.ServerAddress.Replace("index", "Photon")},
                    {FIELD_PHOTON_SERVER_ADDRESS.ToString(), PhotonServerCfg.GetServerAddress()},
                    {FIELD_REGION.ToString(), GameConfig.Region.ToString()},
                    {FIELD_CHANNEL_ID.ToString(), GameConfig.ChannelId},
                    {FIELD_APP_VERSION.ToString(), GameConfig.Version},
                    {FIELD_PLATFORM.ToString(), GameConfig.Platform.ToString()},
                    {FIELD_CFG_VER.ToString(), CfgUpdateMgr.BasicCfgVersionCode},

                    {FIELD_CANNON_CODE.ToString(), cannon},
                    {FIELD_MISSILE_CODE.ToString(), missile},
                    {FIELD_BOMB_CODE.ToString(), bomb},
                    {FIELD_ACT_MODE.ToString(), (byte) actMode},

                    {FIELD_PLAYER_TYPE.ToString(), playerType},

                    {FIELD_WEAPON_AMOUNT.ToString(), ProfileMgr.WeaponProfile.GetWeaponAmt(cannon, missile, bomb)},
                    {FIELD_ACTIVE_PREMIUMS.ToString(), ProfileMgr.PremiumsProfile.TakeSnapshoot().ActivePremiums},

                    {FIELD_LEVEL.ToString(), Singleton<UserProfile>.Inst.Level},

                    {FIELD_MAX_UNLOCK_STAGE.ToString(), stage},

                    {FIELD_MEDAL.ToString(), medal},
                    {FIELD_VIP.ToString(), ProfileMgr.VipProfile.IsVip()},
                    {FIELD_SEASON_MANUAL_PRIVILEGE.ToString(), ProfileMgr.SeasonManualProfile.HasPrivilege()}

                };

                // Plane entries are added only for a non-empty plane code; with null or "" the
                // result has no plane, tech or equipment keys. Add cannot hit an existing key here
                // because none of these keys is in the initializer. eggPlane is stored as given,
                // even when null.
                if (!string.IsNullOrEmpty(plane)) {
                    hash.Add(FIELD_PLANE.ToString(), plane);
                    hash.Add(FIELD_EGG_PLANE_CODE.ToString(), eggPlane);
                    hash.Add(FIELD_PLANE_LEVEL.ToString(), ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(plane));
                    hash.Add(FIELD_TECH.ToString(), ProfileMgr.TechProfile.GetTechRecordDic(plane));
                    hash.Add(FIELD_EQUIP.ToString(), ProfileMgr.EquipProfile.GetAllActiveEquipments(plane));
                    hash.Add(FIELD_STRENGTH.ToString(), ProfileMgr.EquipProfile.GetAllStrengthenEquipments(plane));
                }

                // Team keys are written only when the user is in a team; otherwise they are absent
                // rather than empty.
                if (Singleton<UserProfile>.Inst.InTeam)
                {
                    hash[FIELD_TEAM_ID.ToString()] = Singleton<UserProfile>.Inst.TeamId;
                    hash[FIELD_TEAM_NAME.ToString()] = ProfileMgr.TeamProfile.TeamName;
                    hash[FIELD_TEAM_AVATAR.ToString()] = ProfileMgr.TeamProfile.TeamAvatar;
                }

                return hash;
            } catch (System.Exception e) {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// 获取Plane相关的属性
        /// </summary>
        /// <returns>The player properties.</returns>
        public static Dictionary<string, object> GetPlaneRelatedProperty(string plane, string eggPlaneCode)
        {
            // Same pattern as above: log the exception, then rethrow it.
            try {

                // Writes only plane and weapon entries, under the same key strings as
                // GetPlayerProperties. Unlike that method, cannon and missile come from the active
                // weapons in WeaponProfile, no bomb key is written, and plane is not checked for
                // empty.
                var hash = new Dictionary<string, object>() {
                    {FIELD_PLANE.ToString(), plane},
                    {FIELD_EGG_PLANE_CODE.ToString(), eggPlaneCode},
                    {FIELD_PLANE_LEVEL.ToString(), ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(plane)},
                    {FIELD_TECH.ToString(), ProfileMgr.TechProfile.GetTechRecordDic(plane)},
                    {FIELD_EQUIP.ToString(), ProfileMgr.EquipProfile.GetAllActiveEquipments(plane)},
                    {FIELD_STRENGTH.ToString(), ProfileMgr.EquipProfile.GetAllStrengthenEquipments(plane)},
                    {FIELD_CANNON_CODE.ToString(), ProfileMgr.WeaponProfile.ActiveCannon},
                    {FIELD_MISSILE_CODE.ToString(), ProfileMgr.WeaponProfile.ActiveMissile}
                };

                return hash;
            } catch (System.Exception e) {
                Debug.LogException(e);
                throw;
            }
        }

        public static bool InGroup()
        {
            // Because of short-circuit evaluation, TBGroupMgr is asked only when GroupMgr has no
            // current group.
            return MonoSingleton<GroupMgr>.Inst.CurrentGroup != null || MonoSingleton<TBGroupMgr>.Inst.InGroup();
        }

        /// <summary>
        /// 判断一个飞机是否已经在当前群组
        /// </summary>
        public static bool IsPlaneUsedInGroup(string planeCode)
        {
            // Only the local client's own actor entry counts, so other actors using the same plane
            // code do not make this return true.
            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                foreach (var actor in MonoSingleton<GroupMgr>.Inst.CurrentGroup.ActorProperties)
                {
                    // With a null default, an actor that has no plane entry yields null, which
                    // equals planeCode only when planeCode is itself null.
                    if (actor.Key == MonoSingleton<RealtimeMgr>.Inst.ClientId &&
                        actor.Value.Get<string>(FIELD_PLANE, null) == planeCode)
                    {
                        return true;
                    }
                }
            }

            // The TB group is checked whenever the regular group gave no match, including when
            // there is no regular group at all.
            var groupTB = MonoSingleton<TBGroupMgr>.Inst.GetMyGroup();
            if (groupTB != null)
            {
                foreach (var actor in groupTB.ActorProperties)
                {
                    if (actor.Key == MonoSingleton<RealtimeMgr>.Inst.ClientId &&
                        actor.Value.Get<string>(FIELD_PLANE, null) == planeCode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
