/*
 * Holds one PVP bonus package cycle loaded from JSON: start time, interval and target (with config
 * defaults), progress, and achieved and received flags. GetCurrentBonusState turns the flags and
 * elapsed server time into a state, and RecieveBonus sends the claim request.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PvpBonusPkgProfile : JsonProfile
    {
        private double _startTime;
        private bool _isAchieved;
        private bool _isReceived;

        int Interval { get; set; }
        public int Target { get; private set; }
        public int Current { get; private set; }

        /// <summary>
        /// Uses the same time unit as ServerTime. Example: interval 3600, start 1000, now 2000
        /// gives 2600. The value goes negative once the interval has passed.
        /// </summary>
        public double ResetInTime => Interval - (MonoSingleton<TimeManager>.Inst.ServerTime - _startTime);

        /// <summary>
        /// Checks in order: not achieved gives WaitComplete; achieved but not received gives
        /// WaitReceive; received with the interval passed resets Current to 0 and gives
        /// WaitComplete; otherwise WaitStart. Reading this property can therefore change Current.
        /// </summary>
        public PvpBonusPkgState GetCurrentBonusState
        {
            get
            {
                if (_isAchieved)
                {
                    if (_isReceived)
                    {
                        if (MonoSingleton<TimeManager>.Inst.ServerTime - _startTime > Interval)
                        {
                            Current = 0;
                            return PvpBonusPkgState.WaitComplete;
                        }
                        return PvpBonusPkgState.WaitStart;
                    }
                    return PvpBonusPkgState.WaitReceive;
                }
                return PvpBonusPkgState.WaitComplete;
            }
        }
        public PvpBonusPkgProfile()
        {
            this.Current = 0;
            this.Target = 10;
            this.Interval = 0;
        }

        protected override void Load(string jsonRecord)
        {
            // Errors are logged. Fields assigned before the failure keep their new values.
            try
            {
                var dict = Json.Deserialize(jsonRecord) as Dictionary<string, object>;
                if (dict == null)
                    return;

                _startTime = DataUtil.TryGetDouble(dict, "start", 0);
                // "itv" and "tgt" fall back to config values when absent, so the constructor's
                // Target of 10 and Interval of 0 apply only until a successful Load.
                Interval = DataUtil.TryGetInt(dict, "itv", CfgDataCollection.GetPvpBonusPkgCfgData().Interval);
                Target = DataUtil.TryGetInt(dict, "tgt", CfgDataCollection.GetPvpBonusPkgCfgData().Target);
                Current = DataUtil.TryGetInt(dict, "cur", 0);
                // Flags are stored as integers, and any nonzero value counts as true.
                _isAchieved = DataUtil.TryGetInt(dict, "achi", 0) != 0;
                _isReceived = DataUtil.TryGetInt(dict, "rcv",0) != 0;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public UniTask<JsonRPCResult> RecieveBonus()
        {
            return Client.BlockedRequest("TaskLogic:ReceivePvpBonusPackage");
        }
    }
}
