/*
 * Keeps the player's recharge-fund state from the server: expiry, recharged amount, target amount
 * or amounts, state, and bitmasks of received rewards. LoadProfile refreshes every field on each
 * call, except the target, which is parsed only while none has been stored yet.
 * IsRegisterAfter270, true when rcv reads as -1, picks between one target with the single mask
 * _rcv and a list of targets with one mask per index in _rcv27. GetTaskState checks the mask bit
 * first, then the medal or level goal from the fund config, and ReceiveReward requests a reward
 * only for a completed task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dravinix
{
    public class FundationProfile : IProfile
    {
        private int _expireTime;
        private float _targetAmt;
        private List<float> _targetAmtList = null; // 元对应档位的amt列表
        private int _state;
        private int _rcv;
        private List<int> _rcv27;
        private float _amount;

        public void LoadProfile(Dictionary<string, object> content)
        {
            try
            {
                if (content != null)
                {
                    _expireTime = DataUtil.TryGetInt(content, "et", 0);
                    _rcv = DataUtil.TryGetInt(content, "rcv", -1);
                    _rcv27 = DataUtil.TryGetIntList(content, "rcv27");

                    if (_targetAmtList == null && _targetAmt == 0) // 不存在以上俩种情况, 就算是挂了一个没有档位的基金, 也要解析一次，后面的if会保证只解析第一次
                    {
                        if (IsRegisterAfter270())
                        {
                            // 'tg' is split on '/' and parsed with invariant culture; for example,
                            // "6/30/98" gives [6, 30, 98]. Empty segments are dropped. A
                            // non-numeric segment throws into the empty catch, so amt and st are
                            // not updated on that call.
                            _targetAmtList = DataUtil.TryGetString(content, "tg", "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll(x => float.Parse(x, CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            _targetAmt = DataUtil.TryGetFloat(content, "tg", 0);
                        }
                    }

                    _amount = DataUtil.TryGetFloat(content, "amt", 0);
                    _state = DataUtil.TryGetInt(content, "st");
                }
            }
            catch (System.Exception)
            {
            }
        }

        public bool IsRegisterAfter270()
        {
            return _rcv == -1;
        }

        public int GetRecMaskNum(int idx)
        {
            // An index past the end reads as 0, meaning no rewards have been received for that
            // index.
            if (idx < _rcv27.Count) return _rcv27[idx];
            else return 0;
        }

        public bool AchieveRechargeTarget(int activeIdx = -1)
        {
            // activeIdx -1 compares against the single _targetAmt; any other value compares
            // against that entry of _targetAmtList. The HighLiminted state always gives false.
            if (_state != (int)FundationState.HighLiminted)
            {
                if (activeIdx == -1)
                {
                    return GetCurrentRechargeAmount() >= _targetAmt;
                }
                else
                {
                    float pAmt = _targetAmtList[activeIdx];
                    return GetCurrentRechargeAmount() >= pAmt;
                }
            }
            return false;
        }

        public float GetTargetAmt()
        {
            // In the list form the last entry is returned, or 0 when the list is empty.
            if (!IsRegisterAfter270())
                return _targetAmt;
            else
                return _targetAmtList.LastOrDefault();
        }

        public bool IsOpen()
        {
            if (_state == (int)FundationState.HighLiminted)
                return false;

            return _expireTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        }

        /// <summary>
        /// 格林时间
        /// </summary>
        public DateTime GetEndTime()
        {
            // Zoom is added to the UNIX expiry in seconds before conversion. GetStartTime
            // subtracts the configured sustain length from the same sum.
            double t = _expireTime + Singleton<UserProfile>.Inst.Zoom;
            return TimeManager.UNIX_START.AddSeconds(t);
        }

        /// <summary>
        /// 格林时间
        /// </summary>
        public DateTime GetStartTime()
        {
            double t = _expireTime + Singleton<UserProfile>.Inst.Zoom - CfgDataCollection.GetFundationCfgData().GetSustain();
            return TimeManager.UNIX_START.AddSeconds(t);
        }

        public RewardTaskState GetTaskState(int taskId, int index = -1)
        {
            // Bit taskId of the chosen mask marks a received reward. For example, taskId 3 tests 1
            // << 3 = 8, so a mask of 10 (8 + 2) gives Received. index -1 uses _rcv; any other
            // index uses that _rcv27 entry.
            if (((index == -1 ? _rcv : GetRecMaskNum(index)) & (1 << taskId)) > 0)
            {
                return RewardTaskState.Received;
            }

            RewardTaskCfgItem taskItem = CfgDataCollection.GetFundationCfgData().GetTask(taskId, ProfileMgr.FundationProfile.IsRegisterAfter270());

            // Target type "m" compares season medals and "l" compares level. Any other type, or a
            // missing task, stays Ongoing.
            if (taskItem != null)
            {
                if (taskItem.targetType == "m")
                {
                    if (ProfileMgr.MedalProfile.GetCurrentSeasonMedal() >= taskItem.targetAmount)
                    {
                        return RewardTaskState.Completed;
                    }
                }
                else if (taskItem.targetType == "l" && Singleton<UserProfile>.Inst.Level >= taskItem.targetAmount)
                {
                    return RewardTaskState.Completed;
                }
            }

            return RewardTaskState.Ongoing;
        }

        public void ReceiveReward(int taskId, int activeIdx)
        {
            // The state is checked again locally before the blocking request, and analytics are
            // sent only on success.
            if (GetTaskState(taskId, activeIdx) == RewardTaskState.Completed)
            {
                Client.BlockedRequest("OALogic:ReceiveFundationRwd270", taskId, activeIdx).OnRequestSuccess(t => {
                    GA.GameAnalysis.GA_ReceiveFundation(taskId, activeIdx);
                });
            }
        }

        public float GetCurrentRechargeAmount()
        {
            return _amount;
        }
    }
}
