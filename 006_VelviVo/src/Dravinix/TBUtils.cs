/*
 * Helpers for entering and leaving territory battles. They parse a region number from a group id,
 * make sure a usable plane exists, check account age, time since joining the team, the feature
 * switch and reputation before entry, and confirm before leaving a group.
 */
using System;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace Dravinix
{
	public static class TBUtils
	{
        /// <summary>
        /// 获取Group的Region
        /// </summary>
        public static int GroupId2Region(string groupId)
        {
            // 格式为TBG_阵营_演习编号 如TBG_0_1
            string[] s = groupId.Split('_');
            // Stays 0 if the last segment is not a number.
            int result;
            // 最后编号为演习类型
            Int32.TryParse(s[s.Length - 1], out result);
            return result;
        }
        
        /// <summary>
        /// 检测相关飞机
        /// </summary>
        public static bool CheckPlane(int regionId, Action selectedCallback = null)
        {
            PlaneCategory planeCategory;
            // Also returns the plane category that the plane chooser needs when no plane is
            // available.
            var planeCode = ProfileMgr.TerritoryProfile.GetUsefulPlane(regionId, out planeCategory);
            if (planeCode == null)
            {
                // The method returns false right after opening the chooser. The callback runs
                // later on selection and ignores which plane was chosen.
                VelviVo.PageHepler.ChoosePlane(GameMode.EMPIRE_WAR, ActMode.AIRBASE, planeCategory, (planeCode_, eggPlaneCode_) =>
                {
                    if (selectedCallback != null)
                    {
                        selectedCallback();
                    }
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// 入口（进入领土战界面，创建房间）检测玩家信息
        /// </summary>
        public static bool CheckJoinRule()
        {
            // 注册30天内新用户被允许每天游玩一次
            var reginTime = DateTime.Parse(Singleton<UserProfile>.Inst.CreateAt);
            // Compares the server's date and time with the parsed registration time. For example,
            // an account created 29.5 days ago counts as new.
            var isNewPlayer = (MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom - reginTime).TotalDays < 30;

            // Seconds since the user actually joined the current team, measured by the server
            // timestamp.
            double timedifferBteweenNowJoinTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp -
                                                  ProfileMgr.TeamProfile.Myself.RealyJoinTeamTime ;
            if (isNewPlayer) // 注册小于30天的每天只能进行1次领土战演习
            {
                // The check uses time since joining the team, not the calendar day. 10 * 3600 =
                // 36000 seconds, so a new player who joined 9 hours ago is refused.
                if (timedifferBteweenNowJoinTime < 10 * 3600) // 10小时
                {
                    string tip = LanguageManager.GetValue("JoinEmpireWarFailedTip1");
                    VelviVo.TipsMgr.Inst.Create(tip);
                    return false;
                }
            }
            else // 注册30天以上的玩家需要进入公会7天以后才允许
            {
                // 86400 * 7 = 604800 seconds since joining the team.
                if (timedifferBteweenNowJoinTime < 86400 * 7) // 7天
                {
                    string tip = LanguageManager.GetValue("JoinEmpireWarFailedTip7");
                    VelviVo.TipsMgr.Inst.Create(tip);
                    return false;
                }
            }
            
            // The feature switch is checked after the join-time rules, so a player blocked by both
            // sees the join-time tip.
            if (!GameFuncMgr.IsTerritoryModeOpen()) // 领土战开关没有打开
            {
                string message = LanguageManager.GetValue("EmpireWarLockTip1");
                VelviVo.TipsMgr.Inst.Create(message);
                return false;
            }

            // Reputation is checked last, and its result becomes the method's result.
            return VelviVo.PageHepler.CheckReputation();
        }

		/// <summary>
        /// 推出领土站
        /// </summary>
        /// <type name="T">委托参数的值未知</type>
        /// <param name="action">委托</param>
        /// <param name="val">委托的参数</param>
        public static void ExitTerritory<T>(Action<T> action, T val)
        {
            // Inside a group, the action runs only after the user presses Ok and the group has
            // been left. Cancel does nothing. Outside a group, the action runs at once.
            if (TBGroupMgr.Inst.InGroup())
            {
                VelviVo.DialogPage.Show("Tip",
                                        LanguageManager.GetValue("QuitEmpireWarConfirmMsg"),
                                        "", "Cancel", null,
                                        "Ok", () =>
                                        {
                                            TBGroupMgr.Inst.LeaveGroup();
                                            if (action != null) action.Invoke(val);
                                        });
            }
            else
            {
                if (action != null) action.Invoke(val);
            }
        }

        /// <summary>
        /// 推出领土站
        /// </summary>
        /// <param name="action"></param>
        public static void ExitTerritory(Action action)
        {
            // Same flow as the generic overload, for an action with no argument.
            if (TBGroupMgr.Inst.InGroup())
            {
                VelviVo.DialogPage.Show("Tip",
                                        LanguageManager.GetValue("QuitEmpireWarConfirmMsg"),
                                        "", "Cancel", null,
                                        "Ok", () =>
                                        {
                                            TBGroupMgr.Inst.LeaveGroup();
                                            if (action != null) action.Invoke();
                                        });
            }
            else
            {
                if (action != null) action.Invoke();
            }
        }
    }
}
