/*
 * Keeps one record per ActMode for the common paid activity, covering only the 2v2 modes in
 * relativeModes. LoadProfile rebuilds these records from each mode's sub-dictionary.
 * GetActModeRecord creates records on demand and caches them, so loading and later lookups share
 * the same instances. The request methods send the mode's enum name to MapLogic server calls.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;
namespace Dravinix
{
    // 常规付费活动数据
    public class CommonPayActivityProfile : IProfile
    {
        // 需要关联的活动
        public static readonly ActMode[] relativeModes = new[] {ActMode.C_2v2, ActMode.B_2v2, ActMode.A_2v2, ActMode.S_2v2 };
        
        // 判断活动模式是否需要关联活动
        public static bool IsRelativeMode(ActMode actMode)
        {
            // Linear scan over the fixed relativeModes array.
            foreach (var mode in relativeModes)
            {
                if(mode == actMode)
                    return true;
            }
            return false;
        }

        private Dictionary<ActMode, CommonPayActivityRecordItem> recordDic = new Dictionary<ActMode, CommonPayActivityRecordItem>();

        public void LoadProfile(Dictionary<string, object> profileDataDic)
        {
            try
            {
                // Clearing happens before the null check, so null input leaves no records until
                // GetActModeRecord recreates them.
                recordDic.Clear();
                if (profileDataDic == null)
                    return;
                foreach (var mode in relativeModes)
                {
                    var record = GetActModeRecord(mode);
                    // Each mode's data sits under its enum name, such as "C_2v2".
                    var actModeRecorDic = DataUtil.TryGetDictionary(profileDataDic, mode.ToString());
                    record.LoadRecord(mode, actModeRecorDic);
                }
            }
            catch (Exception e)
            {
                // Parse errors are logged and swallowed, so records loaded before the failure are
                // kept.
                Debugger.LogError("常规付费 - 活动模式数据解析错误:");
                Debugger.LogError(e.StackTrace);
            }
        }
        
        // 获取活动模式记录
        public CommonPayActivityRecordItem GetActModeRecord(ActMode mode)
        {
            CommonPayActivityRecordItem record = null;
            recordDic.TryGetValue(mode, out record);
            if (record == null)
            {
                record = new CommonPayActivityRecordItem(mode);
                recordDic[mode] = record;
            }
            return record;
        }
        
        /// <summary>
        /// 获取需要领取礼金的活动模式
        /// </summary>
        /// <returns></returns>
        public ActMode GetNeedReceiveActMode()
        {
            ActMode unknown = ActMode.Unknown;
            // Returns the first mode whose record reports NeedReceive, or Unknown if none does.
            // Dictionary enumeration order is not guaranteed, so with several pending modes the
            // one returned is unspecified.
            foreach (KeyValuePair<ActMode, CommonPayActivityRecordItem> kv in recordDic)
            {
                if (kv.Value.NeedReceive())
                {
                    unknown = kv.Key;
                    break;
                }
            }
            return unknown;
        }

        public UniTask<JsonRPCResult> JoinCommonPayActivity(ActMode actMode)
        {
            return Client.BlockedRequest("MapLogic:JoinCommonPayActivity", actMode.ToString());
        }
        
        /// <summary>
        /// 新手引导中增加常规付费活动
        /// </summary>
        /// <param name="actMode"></param>
        /// <returns></returns>
        public UniTask<JsonRPCResult> JoinCommonPayActivityInTutorial(ActMode actMode)
        {
            return Client.BlockedRequest("MapLogic:JoinCommonPayActivityInTutorial", actMode.ToString());
        }
        
        /// <summary>
        /// 领取活动礼金
        /// </summary>
        /// <param name="actMode">活动所属模式</param>
        public  void ReceiveCommonPayActivity(ActMode actMode)
        {
            // The request task is neither returned nor awaited, so callers cannot observe its
            // result.
            Client.BlockedRequest("MapLogic:ReceiveCommonPayActivity", actMode.ToString());

        }
        
    }
}
