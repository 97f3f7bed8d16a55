/*
 * Keeps the player's timed premiums per PremiumType and works out how much time each has left.
 * Load parses each entry as a remaining duration, plus an optional start time after '@'.
 * GetTimeLeft subtracts the server time elapsed since that start. IsActive, IsAnyActive and the
 * snapshot all build on GetTimeLeft, and purchases are sent to the server.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dravinix
{
    public class PremiumsProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Built lazily on first access. Later it changes only when TakeSnapshoot runs, not when
        /// Load runs.
        /// </summary>
        public PremiumSnapshot Snapshot
        {
            get
            {
                if (_snapshot == null)
                {
                    TakeSnapshoot();
                }
                return _snapshot;
            }
        }

        protected override void Load(string json)
        {
            var dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            // Both maps are cleared before the null check, so unparsable JSON leaves no premiums
            // active.
            _startedTime.Clear();
            _timeLeft.Clear();

            if (dict == null)
                return;

            try
            {
                foreach (var kvp in dict)
                {
                    // Keys are premium IDs mapped to a type by config. Two IDs of the same type
                    // overwrite each other, with the later entry kept.
                    int premiumID = int.Parse(kvp.Key);
                    var dataStrings = kvp.Value.ToString().Split('@');
                    var premiumType = CfgDataCollection.GetPremiumCfgData().GetPremiumType(premiumID);
                    _timeLeft[premiumType] = double.Parse(dataStrings[0], CultureInfo.InvariantCulture);
                    if (dataStrings.Length == 2)
                    {
                        _startedTime[premiumType] = double.Parse(dataStrings[1], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // A missing start time is stored as 0.
                        _startedTime[premiumType] = 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Entries parsed before the exception stay loaded; the rest are lost.
                UnityEngine.Debug.LogError(e);
            }
        }

        public float GetTimeLeft(PremiumType pType)
        {
            double dtLeft = 0;
            if (_timeLeft.ContainsKey(pType))
            {
                dtLeft = _timeLeft[pType];
            }
            if (dtLeft > 0)
            {
                double startTime = 0;
                if (_startedTime.ContainsKey(pType))
                {
                    startTime = _startedTime[pType];
                }
                // Remaining time is the stored value minus the elapsed time. For example, 3600
                // stored with start 1000 and ServerTime 1600 gives 3000. With no start time, the
                // whole ServerTime is subtracted.
                dtLeft -= (MonoSingleton<TimeManager>.Inst.ServerTime - startTime);
            }
            if (dtLeft < 0)
            {
                dtLeft = 0;
            }
            return (float)dtLeft;
        }

        public float GetTimeLeft(int premiumID)
        {
            var premiumType = CfgDataCollection.GetPremiumCfgData().GetPremiumType(premiumID);
            return GetTimeLeft(premiumType);
        }

        public bool IsActive(PremiumType pType)
        {
            return GetTimeLeft(pType) > 0;
        }

        public UniTask<JsonRPCResult> PurchasePremium(int premiumID)
        {
            return Client.BlockedRequest("StoreLogic:PurchasePremium", premiumID);
        }

        #region private

        private PremiumSnapshot _snapshot;

        private Dictionary<PremiumType, double> _timeLeft = new Dictionary<PremiumType, double>();
        private Dictionary<PremiumType, double> _startedTime = new Dictionary<PremiumType, double>();
        #endregion

        #region snapshoot
        public PremiumSnapshot TakeSnapshoot()
        {
            if (null == _snapshot)
            {
                _snapshot = new PremiumSnapshot();
            }

            if (null == _snapshot.ActivePremiums)
            {
                _snapshot.ActivePremiums = new List<int>();
            }
            else
            {
                _snapshot.ActivePremiums.Clear();
            }

            // Checks PremiumType values 1 through 7 and records the active ones as ints.
            for (int i = 1; i <= 7; i++)
            {
                if (IsActive((PremiumType)i))
                {
                    _snapshot.ActivePremiums.Add(i);
                }
            }
            return _snapshot;
        }

        public bool IsAnyActive()
        {
            bool result = false;
            // Iterates only types that were loaded, since Load sets a start time for every type it
            // reads.
            foreach (var type in _startedTime.Keys)
            {
                result = IsActive(type);
                if (result)
                {
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
