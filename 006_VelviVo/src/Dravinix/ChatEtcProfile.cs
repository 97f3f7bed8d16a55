/*
 * Tracks how many free world-chat messages were sent today and reports whether another is allowed,
 * treating the count as 0 once the stored refresh day has passed.
 */
using System.Collections.Generic;
namespace Dravinix
{
    public class ChatEtcProfile:IProfile
    {
        #region 字段
        private int _refreshTime;
        private int _freeChatCountToday;

        /// <summary>
        /// 是否已经到了新的一天
        /// </summary>
        private bool InNewDay => !TimeUtil.IsSameDay(TimeUtil.UNIX_START.AddSeconds(_refreshTime + Singleton<UserProfile>.Inst.Zoom), MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);

        /// <summary>
        /// Reads as 0 once the refresh time, shifted by the user's Zoom seconds, falls on a
        /// different day from the client clock.
        /// </summary>
        public int FreeChatCountToday => InNewDay ? 0 : _freeChatCountToday;

        public bool CanSendFreeWorldMsg => FreeChatCountToday < CfgDataCollection.GetMiscCfgData().WorldChatFreeCount;

        #endregion
        
        
        /// <summary>
        /// 加载聊天信息
        /// FreeCount:今日发送免费世界聊天的次数
        /// Time:该信息的上一次更新时间
        /// </summary>
        /// <param name="dict"></param>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict==null)
            {
                return;
            }

            // Keys absent from dict keep their previous values instead of resetting.
            _freeChatCountToday = dict.TryGetInt("FreeCount", _freeChatCountToday);
            _refreshTime = dict.TryGetInt("Time", _refreshTime);
        }
       
    }
}
