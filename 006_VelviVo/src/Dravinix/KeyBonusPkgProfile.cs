/*
 * Tracks key bonus packages: accumulated stage score, packages held and a buff counter, all loaded
 * from a JSON record through the JsonProfile base. The package limit and the refresh duration come
 * from the misc config and switch at player level 20. HasRewardCanReceive and GetNewStarNum weigh
 * the loaded values against the opening price. CacheNewStarNum and RefreshCacheStar form a pair:
 * cache Current first, then later ask whether it has changed.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.Task;
using Dravinix.Base.EF5;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class KeyBonusPkgProfile : JsonProfile,IProfile
    {
        public int Current { get; set; }//当前累计关卡分数
        public int BuffCount { get; set; }//当前的BuffCount
        
        public int MaxKeyBonusCnt//当前最大的钥匙礼包数量
        {
            get
            {
                // Below level 20 the before-20 value applies; from level 20 on, the after-20 value
                // applies.
                if (Singleton<UserProfile>.Inst.Level < 20)
                {
                    return CfgDataCollection.GetMiscCfgData().KeyBonusPkgCntBefore20;
                }
                else
                {
                    return CfgDataCollection.GetMiscCfgData().KeyBonusPkgCntAfter20;
                }
            }
        }
        public int BonusPkgCnt;//当前的已获钥匙礼包数量

        #region TimeConvert
        double _startTime;
        public int Duration
        {
            get
            {
                if (Singleton<UserProfile>.Inst.Level < 20)
                {
                    return CfgDataCollection.GetMiscCfgData().KeyBonusPkgRefreshTimeBefore20;
                }
                else
                {
                    return CfgDataCollection.GetMiscCfgData().KeyBonusPkgRefreshTimeAfter20;
                }
            }
        }
        public double ResetInTime
        {
            get
            {
                // Seconds left in the refresh period by server time. With Duration 3600, start
                // 1000 and server time 1600 this gives 3000, and the value turns negative once the
                // period has passed.
                double elapsedSeconds = TimeManager.Inst.ServerTime - _startTime;
                return Duration - elapsedSeconds;
            }
        }
        #endregion

        protected override void Load(string jsonRecord)
        {
            try
            {
                var record = MiniJSON.Json.Deserialize(jsonRecord) as Dictionary<string, object>;
                // A record that is not a JSON object leaves all previous values unchanged; parse
                // exceptions are only logged.
                if (record == null)
                {
                    return;
                }

                _startTime = DataUtil.TryGetDouble(record, "start");
                Current = DataUtil.TryGetInt(record, "cur");
                BonusPkgCnt = DataUtil.TryGetInt(record, "bonusCnt");
                BuffCount = DataUtil.TryGetInt(record, "bufCnt");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        public bool IsRecievedAllRwd()
        {
            // True only when no packages are held, whatever Current is.
            return BonusPkgCnt == 0;
        }

        public string GetBoxCntStr()
        {
            return $"{BonusPkgCnt}/{MaxKeyBonusCnt}";
        }
        
        public bool HasRewardCanReceive()
        {
            // Opening needs at least one package and enough score for one opening price.
            return BonusPkgCnt > 0 && Current >= CfgDataCollection.GetMiscCfgData().OpenKeyBonusPkgPrice;
        }
        
        public bool IsCntFull()
        {
            return BonusPkgCnt >= MaxKeyBonusCnt;
        }
        
        public UniTask<JsonRPCResult> RecieveBonus()
        {
            return Client.BlockedRequest("TaskLogic:ReceiveKeyBonus");
        }

        public void RefreshRecord()
        {
            var task = Client.BlockedRequest("TaskLogic:RefreshKeyBonusWhenNoTime");
        }

        public int CacheStarNum { get; set; }

        public bool RefreshCacheStar()
        {
            // A zero score never counts as a change; after CacheNewStarNum the answer stays false
            // until Current moves.
            return Current != 0 && CacheStarNum != Current;
        }

        public int GetBaseStarNum(GameMode gameMode)
        {
            if (gameMode == GameMode.Mode_FlagCaptureMode)
            {
                return 2;
            }

            else
            {
                return 1; //其他1星  
            }
        }

        public int GetNewStarNum(int star)
        {
            // Score beyond what the held packages can absorb earns no stars; with 2 packages at
            // price 10 the cap is 20, so Current 20 returns 0.
            int maxCurrent = BonusPkgCnt * CfgDataCollection.GetMiscCfgData().OpenKeyBonusPkgPrice;
            if (Current >= maxCurrent)
            {
                return 0;
            }

            // The bonus star applies only while the airbase season is ongoing.
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out int opId) == AirBaseSeasonState.OngoIng)
            {
                var facilityResId = ProfileMgr.AirbaseProfile.GetCupFacility2ResId();
                int max = 0;
                int cur = BuffCount;
                // Each listed facility id counts the coming buff and sets a cycle length from 3 to
                // 6; other ids leave max at 0 and add nothing.
                switch (facilityResId)
                {
                    case "KJJD_001":
                        cur++;
                        max = 3;
                        break;
                    case "KJJD_002":
                        cur++;
                        max = 4;
                        break;
                    case "KJJD_003":
                        cur++;
                        max = 5;
                        break;
                    case "KJJD_004":
                        cur++;
                        max = 6;
                        break;
                }

                if (max > 0 && cur > 0)
                {
                    // One extra star is added when the next buff count is a multiple of the cycle.
                    // With KJJD_002 and BuffCount 3, cur is 4 and 4 % 4 is 0, so star grows by 1.
                    star += (cur % max == 0) ? 1 : 0;
                }
            }

            return star;
        }

        public void CacheNewStarNum()
        {
            CacheStarNum = Current;
        }
    }
}
