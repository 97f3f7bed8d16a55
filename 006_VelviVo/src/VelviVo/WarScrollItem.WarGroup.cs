/*
 * Drives one territory-battle row: SetUp copies a group's state into the bindable properties, and
 * the tap handlers act on that state to join, leave, spectate or view results. SetUp must run
 * first, because it stores _groupId, _battleTime and _regionId and derives JoinWar, which every
 * handler reads. JoinWar comes from WarStatus: 0 means the player has no group and this one has
 * room, 1 means joining is blocked, 2 means the player already fights here, and 3 means the battle
 * is over. CheckInGroup is the shared guard that stops the player from holding a fighter slot and
 * a spectator slot at once.
 */
using System.Collections.Generic;
using Dravinix.Realtime;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public partial class WarScrollItem
    {
        /// <summary>
        /// Set by SetUp and used by every handler to look the group up again in TBGroupMgr, so they
        /// always read current group data.
        /// </summary>
        private string _groupId;
        /// <summary>
        /// Battle start timestamp, copied in SetUp only when the group exists; the countdown and
        /// the spectate cutoff are measured against it.
        /// </summary>
        private long _battleTime;
        private int _regionId;
        /// <summary>
        /// Last whole-second countdown value GetLeftTime acted on, so the bound text is rewritten
        /// only when the second changes.
        /// </summary>
        private int _lastLeftTime;

        public void OnTapJoin()
        {
            // Joining for the first time. The plane check gets OnTapJoin as its callback, and the
            // join request is sent only when the group exists and CheckInGroup finds no
            // conflicting membership.
            if (JoinWar == 0)
            {
                if (!TBUtils.CheckJoinRule()) return;

                var joinGroup = TBGroupMgr.Inst.GetGroup(_groupId);
                if (!TBUtils.CheckPlane(TBUtils.GroupId2Region(_groupId), OnTapJoin)) return;


                if (joinGroup != null)
                {
                    if (CheckInGroup(0))
                    {
                        return;
                    }

                    TBGroupMgr.JoinTerritoryBattleGroup(_groupId, false);
                }
            }
            else if (JoinWar == 2)
            {
                // State 2: the player already fights in this group, so the tap cancels the
                // sign-up.
                TBGroupMgr.Inst.LeaveGroup().OnCommandSuccess(t =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("QuitEmpireWarGroupTip");
                });
            }
            else if (JoinWar == 3)
            {
                // State 3: opens the stored battle detail with the win flag worked out for the
                // player's team.
                var group = TBGroupMgr.Inst.GetGroup(_groupId);
                PageMgr.ShowPopPage("PopPage_BattleDetail", PageParam.Hash("data",
                    group.BattleDetail,
                    "shareVisible",
                    false,
                    "win",
                    group.CheckBattleResult(UserProfile.Inst.TeamId),
                    "gameModeId",
                    GameMode.TerritoryBattle
                ));
            }
            else
            {
                var group = TBGroupMgr.Inst.GetGroup(_groupId);
                // State 1: the tap only explains why joining is refused, either because the battle
                // has started or because the team is full; CheckInGroup then offers to leave any
                // conflicting group.
                if (group.BattleTime <= TimeManager.Inst.ServerTimestamp)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("JoinRoomFailedTip7");
                    return;
                }

                if (group.IsFull(ProfileMgr.TeamProfile.TeamId))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("FullEmpireWarTeam");
                }

                CheckInGroup(0);
            }
        }

        /// <summary>
        /// wantJoinType 1 means joining as a spectator and any other value means joining as a
        /// fighter. A true result means a leave dialog was shown and the caller must stop;
        /// confirming the dialog leaves the current group, and the player then has to tap again.
        /// When the player has no group, the result is false.
        /// </summary>
        private bool CheckInGroup(int wantJoinType)
        {
            var group = TBGroupMgr.Inst.GetMyGroup();
            if (group == null)
                return false;
            var inSpectatorGroup = group.IsSpectator(RealtimeMgr.Inst.ClientId);
            var inBattleGroup = group.IsFighter(RealtimeMgr.Inst.ClientId);
            var otherGroup = group.Id != _groupId;
            bool needSpectatorToast = false;
            bool needBattleToast = false;

            // A fighter slot blocks spectating everywhere, including this group, while a spectator
            // slot blocks spectating only in another group, since spectating the same group again
            // is not a conflict. For example, if the player already spectates this group and asks
            // to spectate, both flags are false and the result is false.
            if (wantJoinType == 1)
            {
                //想加入观战 检测战斗
                needSpectatorToast = inSpectatorGroup && otherGroup;
                needBattleToast = inBattleGroup;
            }
            else
            {
                //想加入战斗 检测观战
                needSpectatorToast = inSpectatorGroup;
                // The reverse holds for fighting: any spectator slot blocks, but a fighter slot
                // blocks only when it belongs to another group.
                needBattleToast = inBattleGroup && otherGroup;
            }

            // When both flags are set, the spectator dialog wins and the battle dialog is not
            // shown.
            if (needSpectatorToast)
            {
                DialogPage.Show(nameof(Localized.Tip), nameof(Localized.InSpectatorTeamTip), string.Empty,
                    nameof(Localized.Cancel),
                    null, nameof(Localized.Ok), () =>
                    {
                        TBGroupMgr.Inst.LeaveGroup().OnCommandSuccess(t =>
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("LeaveSpectatorTip");
                        });
                    },
                    true, true, null, "H_BTN_Red_S");
                return true;
            }

            if (needBattleToast)
            {
                DialogPage.Show(nameof(Localized.Tip), nameof(Localized.InBattleTeamTip), string.Empty,
                    nameof(Localized.Cancel),
                    null, nameof(Localized.Ok), () =>
                    {
                        TBGroupMgr.Inst.LeaveGroup().OnCommandSuccess(t =>
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("QuitEmpireWarGroupTip");
                        });
                    },
                    true, true, null, "H_BTN_Red_S");
                return true;
            }

            return false;
        }

        private void OnTapJoinSpectator()
        {
            // A finished battle (state 3) cannot be spectated.
            if (JoinWar >= 3) return;

            // The button works as a toggle: an existing spectator leaves the group instead.
            if (IsSpectator)
            {
                TBGroupMgr.Inst.LeaveGroup().OnCommandSuccess(t =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("ExitSpectator");
                });
                return;
            }

            //已经开始战斗则不能加入
            var deltaTime = (int)System.Math.Ceiling(_battleTime - TimeManager.Inst.ServerTimestamp);
            // The difference is rounded up, so 0.4 s left still counts as 1 and spectating is
            // allowed; the request fails only once the start time is reached or passed.
            if (deltaTime <= 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                return;
            }

            // CanSpectate was set in SetUp from the spectator capacity and start time, and
            // GetLeftTime clears it once the countdown ends.
            if (!CanSpectate)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("TeamSpectatorLimitTip");
                return;
            }

            var group = TBGroupMgr.Inst.GetGroup(_groupId);
            if (group != null)
            {
                if (CheckInGroup(1))
                {
                    return;
                }

                TBGroupMgr.JoinTerritoryBattleGroupAsSpectator(_groupId, false);
            }
        }

        /// <summary>
        /// 加入观战
        /// </summary>
        private void JoinSpectatorHandle()
        {
            // This popup path checks only the finished state; it skips the timing, capacity and
            // CheckInGroup checks that OnTapJoinSpectator makes.
            if (JoinWar >= 3) return;

            TBGroupMgr.JoinTerritoryBattleGroupAsSpectator(_groupId, false);
        }

        /// <summary>
        /// 离开观战
        /// </summary>
        private void LeaveSpectatorHandle()
        {
            TBGroupMgr.Inst.LeaveGroup().OnCommandSuccess(t =>
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ExitSpectator");
            });
        }


        private void ShowSpectators()
        {
            var group = TBGroupMgr.Inst.GetGroup(_groupId);
            // The popup gets a live group object plus the join and leave handlers above, so it can
            // change this player's spectator state without going back through the row.
            PageMgr.ShowPopPage<PopPage_GroupSpectators>(PageParam.Hash(
                "group", group,
                "leaveAction", new System.Action(LeaveSpectatorHandle),
                "joinAction", new System.Action(JoinSpectatorHandle)
            ));
        }

        public string GroupId => _groupId;

        public void SetUp(string groupId)
        {
            _groupId = groupId;
            // Set before the null check, so edit permission is refreshed even when the group is
            // missing; all other properties then keep their earlier values.
            CanSetGroup = ProfileMgr.TeamProfile.CanEditTeam(Dravinix.UserProfile.Inst.id);

            var group = TBGroupMgr.Inst.GetGroup(groupId);
            if (group != null)
            {
                // 领地数据
                _regionId = group.TerritoryId;

                var place = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(group.TerritoryId);
                // The plane level text is kept apart from TerritoryTips so that it can be added as
                // a requirement only while the battle is unfinished.
                TerritoryTips = UIDataUtils.FormatRegionDeepClr(place.level,
                    LocalizeUtils.GetTerritoryRegionLev(place.level));
                string planeLevelTips = UIDataUtils.FormatRegionDeepClr(place.level,
                    LocalizeUtils.GetTerritory2PlaneLev(place.level));

                Territory = LocalizeUtils.GetTerritoryRegionName(place.id);

                SpectateOpen = group.AllowSpectator && !group.IsFinish();
                IsSpectator = group.IsSpectator(RealtimeMgr.Inst.ClientId);

                {
                    // Shows the opposing side. When the player's team attacks, it shows the
                    // defender, or the NPC team when Defender is 0; otherwise it shows the
                    // attacker, which is also the NPC team when Attacker is 0.
                    if (group.Attacker == ProfileMgr.TeamProfile.TeamId)
                    {
                        if (group.Defender == 0)
                        {
                            LegionName = TerritoryUtils.GetNpcTeamName(Dravinix.GameFramework.GameConfig.Region, group.TerritoryId);
                            LegionAvatar = TerritoryUtils.GetNpcTeamAvatar(group.TerritoryId).ToString();
                        }
                        else
                        {
                            LegionName = group.DefenderTeamName;
                            LegionAvatar = group.DefenderTeamAvatar;
                        }
                    }
                    else if (group.Attacker == 0)
                    {
                        LegionName = TerritoryUtils.GetNpcTeamName(Dravinix.GameFramework.GameConfig.Region, group.TerritoryId);
                        LegionAvatar = TerritoryUtils.GetNpcTeamAvatar(group.TerritoryId).ToString();
                    }
                    else
                    {
                        LegionName = group.AttackerTeamName;
                        LegionAvatar = group.AttackerTeamAvatar;
                    }
                }

                // 填充联盟最大单次可上场人数
                FillIcon(group, IconList, out var joinCount);

                // 状态判断
                JoinWar = WarStatus(group);

                var teamId = ProfileMgr.TeamProfile.TeamId;
                //已经结束
                if (JoinWar == 3)
                {
                    // A result above 0 counts as a win. The foreground icon gets a "_CH" suffix
                    // for Simplified Chinese and "_EN" for every other language; the background
                    // icon has no suffix.
                    var resultStatus = group.CheckBattleResult(teamId);
                    ResultIcon = (resultStatus > 0
                        ? "GlobalWar_Result_Win"
                        : "GlobalWar_Result_Fail") + (LanguageManager.IsChineseSimplified() ? "_CH" : "_EN");
                    ResultBgIcon = resultStatus > 0 ? "GlobalWar_Result_Win" : "GlobalWar_Result_Fail";
                    CanSpectate = false;
                    CanSetGroup = false;
                }
                else
                {
                    // 文本通知
                    TerritoryTips += $"({LanguageManager.GetValue("PlaneRequirement", planeLevelTips)})";
                    // Spectating stays open until the start time, either for a player who already
                    // spectates or while the team's spectator slots are not full.
                    CanSpectate = group.BattleTime > TimeManager.Inst.ServerTimestamp &&
                                  (IsSpectator || !group.IsSpectatorFull(teamId));
                }

                // For example, 3 filled avatars in a 5-slot camp gives "3/5".
                MemberCnt = $"{joinCount}/{group.SingleCampMaxCount}";
                if (SpectateOpen)
                {
                    // Updated only while spectating is open, so when it is closed the text keeps
                    // any earlier value.
                    SpectatorMemberCnt = $"{group.SpectatorCount}/{GroupUtils.GetGroupSpectatorCountLimit(GameMode.TerritoryBattle)}";
                }

                _battleTime = group.BattleTime;
                IsOffense = group.Attacker == ProfileMgr.TeamProfile.TeamId;
                var localTime = TimeUtil.TimestampToLocalTime(group.BattleTime);
                // The localized weekday name is followed directly by the 24-hour time, with no
                // separator.
                LocalWarTime = LanguageManager.GetValue(localTime.DayOfWeek.ToString()) +
                               localTime.ToString("HH:mm");
            }
        }

        private void OnTapSpectateSet()
        {
            var group = TBGroupMgr.Inst.GetGroup(_groupId);
            // A missing group counts as not started and falls through to the permission check.
            if (group?.IsBattleStarted ?? false)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                return;
            }

            if (CanSetGroup)
            {
                PageMgr.ShowPopPage<PopPage_GroupSpectateSetting>(PageParam.Hash(
                    "group", TBGroupMgr.Inst.GetGroup(_groupId)
                ));
            }
        }

        public int GetLeftTime()
        {
            // The difference is rounded up the same way as in OnTapJoinSpectator. Once the value
            // reaches 0 or below, the countdown text is cleared and spectating is closed.
            int delta = (int)System.Math.Ceiling(_battleTime - TimeManager.Inst.ServerTimestamp);
            if (delta != _lastLeftTime)
            {
                if (delta <= 0)
                {
                    WarTime = string.Empty;
                    CanSpectate = false;
                }
                else
                {
                    WarTime = TimeFormatter.FormatTimeByColor(delta);
                }

                _lastLeftTime = delta;
            }

            return delta;
        }

        private static int WarStatus(TBGroup group)
        {
            // __【0 准备报名】点击号召进入准备页面            
            // __【1 开始报名】点击报名，选择阵型进行报名
            // __【2 已经报名】点击取消报名
            // __【3 已经结束】点击可跳转结算详情界面

            if (group.IsFinish())
            {
                return 3;
            }

            // With no group of its own, the player may sign up (0) only before the start time and
            // while the team is not full; every other case without a group is 1.
            var myGroup = TBGroupMgr.Inst.GetMyGroup();
            if (myGroup == null)
            {
                if (group.BattleTime <= TimeManager.Inst.ServerTimestamp)
                {
                    return 1;
                }

                if (!group.IsFull(ProfileMgr.TeamProfile.TeamId))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }

            // Only a fighter slot in this same group gives 2; spectating here, or fighting in
            // another group, gives 1.
            if (myGroup.Id == group.Id && myGroup.IsFighter(RealtimeMgr.Inst.ClientId))
            {
                return 2;
            }


            return 1;
        }

        /// <summary>
        /// Writes exactly SingleCampMaxCount slots. A finished battle takes avatars from its result
        /// JSON, and a running one takes them from the group. For example, with a maximum of 5 and
        /// 3 avatars, slots 0 to 2 get sprites, slots 3 and 4 get empty strings, and memberCnt is 3
        /// (0 when the list is null).
        /// </summary>
        private static void FillIcon(TBGroup group, Collection<ImageItem> iconList, out int memberCnt)
        {
            var isFinish = group.IsFinish();
            IList<string> avatarList = new List<string>();
            if (isFinish)
            {
                avatarList = GetPlayerAvatar(group.BattleDetail, group.Attacker == ProfileMgr.TeamProfile.TeamId);
            }
            else
            {
                avatarList = group.GetAvatars(ProfileMgr.TeamProfile.TeamId, false);
            }

            for (int i = 0; i < group.SingleCampMaxCount; i++)
            {
                var item = UIBindingHelper.GetItem<ImageItem>(i, iconList);
                var icon = avatarList == null || i >= avatarList.Count ? string.Empty : avatarList[i].GetAvatarSprite();
                item.SetUp(icon, group.Id, isFinish);
            }

            memberCnt = avatarList?.Count ?? 0;
        }

        public bool InGroup()
        {
            var group = TBGroupMgr.Inst.GetGroup(_groupId);
            // Requires both a known group and a true result from its Contain check.
            return group != null && group.Contain();
        }

        public void OnTapLocation()
        {
            // The map is entered and centred on the stored territory only after leaving the
            // territory view has finished.
            TBUtils.ExitTerritory(() =>
            {
                Dravinix.MapMgr.EnterMap();
                MapMgr.Inst.CenterCountry(_regionId, 1, true);
            });
        }

        public static List<string> GetPlayerAvatar(string detail, bool isAtk)
        {
            // Reads the "ps" player list from the battle detail JSON and returns an empty list
            // when it is absent.
            var json = Json.Deserialize<Dictionary<string, object>>(detail);
            var playerList = DataUtil.TryGetList(json, "ps");
            var result = new List<string>();
            if (playerList != null)
            {
                foreach (var p in playerList)
                {
                    var player = new BattleDetailData(p);
                    // Players whose PlayerType is not 0 are skipped.
                    if (player.PlayerType != 0) continue;
                    // Read as (attacker and camp 1) or (defender and camp 2): camp 1 holds the
                    // attacking side and camp 2 the defending side.
                    if (isAtk && player.Camp == 1 || !isAtk && player.Camp == 2)
                    {
                        result.Add(player.PlayerAvatar);
                    }
                }
            }

            return result;
        }

        public void OnGroupPropertyUpdate(TBGroup group)
        {
            // Uses the same formula as SetUp but refreshes only the spectate flag, not the other
            // properties.
            SpectateOpen = group.AllowSpectator && !group.IsFinish();
        }
    }
}
