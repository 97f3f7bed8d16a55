/*
 * Parses the activity-mode JSON. Its "week" object gives the stored week start day and a random
 * seed, and named sub-objects, plus the whole dictionary, are handed to other activity profiles.
 * IsUpdatedThisWeek compares the stored day with the client's current week start.
 */
using System;
using Dravinix.MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class ActivityModeProfile : JsonProfile,IProfile {

        #region data
        private string lastWeekFirstDay = string.Empty;
        /// <summary>
        /// -1 means no week data was loaded.
        /// </summary>
        private int randomSeed = -1;


        public int RandomSeed {
            get {
                return randomSeed;
            }
        }

        public string LastWeekFirstDay {
            get {
                return lastWeekFirstDay;
            }
        }
        #endregion

        #region json data

        protected override void Load(string json)
        {

            var dic = Json.Deserialize(json) as Dictionary<string, object>;

            // dic is null here if the JSON is not an object; LoadWeekInfoData treats that the same
            // as missing week data.
            LoadWeekInfoData(dic);

            //主题活动 短信限时活动 通用充值活动。活动一般关系到付费，全部放在充值协议里
            ProfileMgr.GM_DrGhostProfile.LoadProfile((Dictionary<string, object>)DataUtil.TryGetDictionary(dic, "DrGhost"));
            ProfileMgr.GM_ColSatoProfile.LoadProfile((Dictionary<string, object>)DataUtil.TryGetDictionary(dic, "ColSato"));
            ProfileMgr.GM_LtGenVictorProfile.LoadProfile((Dictionary<string, object>)DataUtil.TryGetDictionary(dic, "LtGenVictor"));
            // These two profiles receive the whole dictionary rather than a sub-object.
            ProfileMgr.LimitedTimeActivityProfile.LoadProfile(dic);

            ProfileMgr.CommonPayActivityProfile.LoadProfile(dic);
        }

        private void LoadWeekInfoData(Dictionary<string, object> dic)
        {
            try {
                Dictionary<string, object> weekDic = null;
                if (dic != null && dic.ContainsKey("week")) {
                    weekDic = dic["week"] as Dictionary<string, object>;
                }

                // A missing or non-object "week" resets both fields to their defaults instead of
                // keeping the old values.
                if (weekDic == null) {
                    lastWeekFirstDay = string.Empty;
                    randomSeed = -1;
                }
                else {
                    lastWeekFirstDay = DataUtil.TryGetString(weekDic, "day", string.Empty);
                    randomSeed = DataUtil.TryGetInt(weekDic, "seed", -1);
                }
            }catch(Exception e) {
                Debugger.LogError("解析周信息出错");
                Debugger.LogError(e.StackTrace);

            }
        }
        #endregion





        #region public

        public bool IsUpdatedThisWeek
        {
            get
            {
                // The comparison is on the "yyyy-MM-dd" string, so the stored "day" must use that
                // format; an empty stored day never matches.
                if(TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd") != lastWeekFirstDay) {
                    return false;
                }

                return true;
            }
        }
        #endregion
    }
}
