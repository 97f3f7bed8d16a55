/*
 * Shows one defence entry of the airbase battle log and lets the player claim its reward or start
 * a revenge attack. Init copies an AirbaseLog into bindable properties and three row lists
 * (losses, planes, weapons), chooses the description and score text by battle type and result, and
 * keeps the log for later taps. While the component is enabled, RefreshPerSec runs every second to
 * update the revenge text and CanRevenge. OnTapReceive re-runs Init after a successful claim.
 * OnTapRevenge sends a request, hands a built enemy to Level2_Airbase and loads that level.
 */
using System.Collections.Generic;
using LocalizeTMPro;
using UIBinding;
using UnityEngine;
using UnityEngine.Serialization;
using VelviVo;

namespace Dravinix
{
    public class PopPage_MapLog_Airbase : UGUIMonoContext
    {
        private readonly Property<string> _privateSeasonRankProperty = new Property<string>();
        
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        
        private readonly IntProperty _privateLevelProperty = new IntProperty();

        private readonly Property<string> _privateDescProperty = new Property<string>();
        
        private readonly Property<bool> _privateIsReceivedProperty = new Property<bool>();
        
        private readonly BoolProperty _privateHasRewardProperty = new BoolProperty();
        
        private readonly IntProperty _privateResultProperty = new IntProperty();
        
        private readonly Property<string> _privateRevengeDescProperty = new Property<string>();
        
        private readonly BoolProperty _privateCanRevengeProperty = new BoolProperty();

        private readonly IntProperty _privateRewardAmountProperty = new IntProperty();

        private readonly BoolProperty _privateIsResEmptyProperty = new BoolProperty();

        private readonly Property<bool> _privateShowBottomProperty = new Property<bool>();

        private readonly BoolProperty _privateHideDetailProperty = new BoolProperty();

        private readonly  BoolProperty _privateShowChallengeScoreProperty = new BoolProperty();

        private readonly Property<string> _privateScoreIconProperty = new Property<string>();

        private readonly Property<string> _privateScoreStrProperty = new Property<string>();
        
        public string SeasonRank
        {
            get
            {
                return _privateSeasonRankProperty.GetValue();
            }
            set
            {
                _privateSeasonRankProperty.SetValue(value);
            }
        }
        
        public string UserAlias
        {
            get
            {
                return _privateUserAliasProperty.GetValue();
            }
            set
            {
                _privateUserAliasProperty.SetValue(value);
            }
        }

        public int Level
        {
            get
            {
                return _privateLevelProperty.GetValue();
            }
            set
            {
                _privateLevelProperty.SetValue(value);
            }
        }

        public string Desc
        {
            get
            {
                return _privateDescProperty.GetValue();
            }
            set
            {
                _privateDescProperty.SetValue(value);
            }
        }
        
        public bool IsReceived
        {
            get
            {
                return _privateIsReceivedProperty.GetValue();
            }
            set
            {
                _privateIsReceivedProperty.SetValue(value);
            }
        }
        
        public bool HasReward
        {
            get
            {
                return _privateHasRewardProperty.GetValue();
            }
            set
            {
                _privateHasRewardProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// The result is stored as its int value in an IntProperty, and this property casts it in
        /// both directions.
        /// </summary>
        public AirbaseBattleResult Result
        {
            get
            {
                return (AirbaseBattleResult)_privateResultProperty.GetValue();
            }
            set
            {
                _privateResultProperty.SetValue((int)value);
            }
        }
        
        public string RevengeDesc
        {
            get
            {
                return _privateRevengeDescProperty.GetValue();
            }
            set
            {
                _privateRevengeDescProperty.SetValue(value);
            }
        }
        
        public bool CanRevenge
        {
            get
            {
                return _privateCanRevengeProperty.GetValue();
            }
            set
            {
                _privateCanRevengeProperty.SetValue(value);
            }
        }
        
        public int RewardAmount {
            get
            {
                return _privateRewardAmountProperty.GetValue();
            }
            set
            {
                _privateRewardAmountProperty.SetValue(value);
            }
        }
        
        public bool IsResEmpty {
            get
            {
                return _privateIsResEmptyProperty.GetValue();
            }
            set
            {
                _privateIsResEmptyProperty.SetValue(value);
            }
        }
        
        public bool ShowBottom
        {
            get
            {
                return _privateShowBottomProperty.GetValue();
            }
            set
            {
                _privateShowBottomProperty.SetValue(value);
            }
        }
        
        public bool HideDetail
        {
            get
            {
                return _privateHideDetailProperty.GetValue();
            }
            set
            {
                _privateHideDetailProperty.SetValue(value);
            }
        }
        
        public bool ShowChallengeScore
        {
            get
            {
                return _privateShowChallengeScoreProperty.GetValue();
            }
            set
            {
                _privateShowChallengeScoreProperty.SetValue(value);
            }
        }

        public string ScoreIcon
        {
            get
            {
                return _privateScoreIconProperty.GetValue();
            }
            set
            {
                _privateScoreIconProperty.SetValue(value);
            }
        }

        public string ScoreStr
        {
            get
            {
                return _privateScoreStrProperty.GetValue();
            }
            set
            {
                _privateScoreStrProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Set by Init. The tap handlers read it, and RefreshPerSec reads it only after Init has
        /// made CanRevenge true.
        /// </summary>
        public AirbaseLog AirbaseLog { get; set; }

       
        public UIBinding.Collection<VelviVo.CostResModel> ResList { get; } = new UIBinding.Collection<VelviVo.CostResModel>();


        public UIBinding.Collection<MapLogPlaneItem> PlaneList { get; } = new UIBinding.Collection<MapLogPlaneItem>();

        public UIBinding.Collection<MapLogWeaponItem> WeaponList { get; } = new UIBinding.Collection<MapLogWeaponItem>();

        private void OnEnable()
        {
            // A delay of 0 makes the first refresh run at once. OnDisable stops the timer, and
            // enabling the component again restarts it.
            InvokeRepeating(nameof(RefreshPerSec), 0f, 1f);
        }

        private void OnDisable()
        {
            CancelInvoke();
        }

        public void Init(AirbaseLog airbaseLog)
        {
            AirbaseLog = airbaseLog;

            // Only the value 1 counts as already claimed.
            IsReceived = airbaseLog.DefendRwdRcv == 1;
            Result = (AirbaseBattleResult)airbaseLog.AttackResult;
            // CanRevenge starts true when the attack time falls within the season, and
            // RefreshPerSec then narrows it.
            CanRevenge = ProfileMgr.AirbaseSeasonProfile.CheckInSeasonTime(airbaseLog.AttackTime);

            // Losses are listed only for defeats. After a successful defence, rows from an earlier
            // Init are removed here, so IsResEmpty reads true.
            if (Result != AirbaseBattleResult.DefendSuccess)
            {
                var lost = airbaseLog.DefendeLost;
                var count = lost.Count;
                for (int i = 0; i < count; i++)
                {
                    UIBindingHelper.GetItem<CostResModel>(i, ResList).Init(lost[i]);
                }

                PageHepler.RemoveMoreoutItem(count, ResList);
            }
            else
            {
                PageHepler.RemoveMoreoutItem(0, ResList);
            }
            IsResEmpty = ResList.Count <= 0;
            
            var idx = 0;
            if (airbaseLog.Planes != null)
            {
                foreach (var pair in airbaseLog.Planes)
                {
                    // Each plane entry becomes one row. Its key picks the texture, and the plane
                    // counts as destroyed when the value's text form is "0".
                    var item = UIBindingHelper.GetItem<MapLogPlaneItem>(idx++, PlaneList);
                    item.Icon = UIDataUtils.GetPlaneTexturePath(pair.Key);
                    item.IsDestroyed = pair.Value.ToString() == "0";
                }
            }
            // Rows beyond the plane count are removed, so a null Planes map removes every row.
            PageHepler.RemoveMoreoutItem(airbaseLog.Planes?.Count ?? 0, PlaneList);

            idx = 0;
            if (airbaseLog.Weapons != null)
            {
                foreach (var path in airbaseLog.Weapons)
                {
                    var item = UIBindingHelper.GetItem<MapLogWeaponItem>(idx++, WeaponList);
                    // A null weapon entry passes null on to GetWeaponSprite.
                    item.Icon = UIDataUtils.GetWeaponSprite(path?.ToString());
                }
            }
            PageHepler.RemoveMoreoutItem(airbaseLog.Weapons?.Count??0, WeaponList);
            
            // Only the first reward's amount is shown. A null or empty list gives HasReward false
            // and an amount of 0.
            if (airbaseLog.DefenderGetRewards?.Count > 0)
            {
                HasReward = true;
                RewardAmount = airbaseLog.DefenderGetRewards[0].amount;
            }
            else
            {
                HasReward = false;
                RewardAmount = 0;
            }

            // Both flags are reset before the branches below because Init can run again on the
            // same page, for example after a claim.
            HideDetail = false;
            ShowChallengeScore = false;
            if ((int)airbaseLog.BattleType < (int)AirbaseAttackType.Challenge)
            {
                // Battle types below Challenge build their text key from the result's enum name.
                // For example, DefendSuccess reads the key AirbaseDefendSuccessDesc.
                Desc = LanguageManager.GetValue(string.Format("Airbase{0}Desc", airbaseLog.AttackResult));
            }
            else
            {
                ShowChallengeScore = true;
                // Challenge-range combinations not matched below, such as an Eviction the defender
                // won, leave Desc, ScoreIcon and ScoreStr as an earlier Init set them.
                if (airbaseLog.BattleType == AirbaseAttackType.Challenge)
                {
                    if (airbaseLog.AttackResult == AirbaseBattleResult.DefendFailed)
                    {
                        Desc = LanguageManager.GetValue("LoseStarToChallenger");
                        ScoreIcon = "Icon_AirBase_Integral";
                        // The shown score is the AirbaseSeasonScore amount from the losses, or 0
                        // if it is absent. Losing 15 points shows -15.
                        ScoreStr = string.Format("-{0}", ExtractScore(airbaseLog.DefendeLost, "AirbaseSeasonScore"));
                    }
                    else if(airbaseLog.AttackResult == AirbaseBattleResult.DefendSuccess)
                    {
                        Desc = LanguageManager.GetValue("DefendBaseSuccessful");
                        HideDetail = true;
                        ScoreIcon = "RW_Icon_Challenge";
                        var score = ExtractScore(airbaseLog.DefenderGetRewards, "ChallengeCoin");
                        // When no challenge coins were earned, the text is +0 with the
                        // MaxDefenseRewardTip text appended.
                        if (score > 0)
                        {
                            ScoreStr = string.Format("+{0}", score);
                        }
                        else
                        {
                            ScoreStr = "+0(" + LanguageManager.GetValue("MaxDefenseRewardTip") + ")";
                        }
                    }
                }
                else if(airbaseLog.BattleType == AirbaseAttackType.Eviction && airbaseLog.AttackResult == AirbaseBattleResult.DefendFailed)
                {
                    Desc = LanguageManager.GetValue("ChallengeFail");
                    ScoreIcon = "Icon_AirBase_Integral";
                    ScoreStr = string.Format("-{0}", ExtractScore(airbaseLog.DefendeLost, "AirbaseSeasonScore"));
                }
            }

            // Only the rank from GetProgress is used, and it picks the season rank icon.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(airbaseLog.SeasonScore, out var rank);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(rank);
            UserAlias = airbaseLog.UserAlias;
            Level = airbaseLog.CenterLevel;
            var isChallenge = (int)airbaseLog.BattleType >= (int)AirbaseAttackType.Challenge;
            // The bottom bar shows only for entries that are neither challenge nor revenge, and
            // after a successful defence only when a reward exists. A normal entry won with no
            // reward hides it, while a normal entry lost always shows it.
            ShowBottom = !isChallenge && (airbaseLog.BattleType != AirbaseAttackType.Revenge) &&
                         (Result != AirbaseBattleResult.DefendSuccess || HasReward);
            // Fills the revenge text right away instead of waiting for the next timer tick.
            RefreshPerSec();
        }

        /// <summary>
        /// Returns the amount of the first reward whose resId matches. A null, empty or unmatched
        /// list gives 0.
        /// </summary>
        private int ExtractScore(List<RewardContentItem> rewards, string resId)
        {
            var score = 0;
            if (rewards != null && rewards.Count > 0)
            {
                foreach (var reward in rewards)
                {
                    if (reward.resId == resId)
                    {
                        score = reward.amount;
                        break;
                    }
                }
            }

            return score;
        }
        
        private void RefreshPerSec()
        {
            // Does work only while CanRevenge is true. The flag is cleared up front and set again
            // only in the countdown branch. Once the window expires, a revenge is recorded or the
            // season ends, later ticks do nothing until Init runs again.
            if (CanRevenge)
            {
                // Remaining time is the configured limit plus the attack time minus the server
                // time. For example, a limit of 3600, an attack at 1000 and a server time of 4000
                // leave 600.
                var leftTime = CfgDataCollection.GetMiscCfgData().AirbaseRevengeTimeLimit + AirbaseLog.AttackTime -
                               MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                CanRevenge = false;
                // Branch order matters: an expired window wins over a recorded revenge result,
                // which wins over the season check.
                if (leftTime <= 0)
                {
                    RevengeDesc = LanguageManager.GetValue("CannotRevenge");
                }
                else if (AirbaseLog.RevengeTime != 0)
                {
                    // A recorded revenge is reported as successful when its stored result is
                    // DefendSuccess.
                    if (AirbaseLog.RevengeResult == AirbaseBattleResult.DefendSuccess)
                    {
                        RevengeDesc = LanguageManager.GetValue("RevengeSuccessfully");
                    }
                    else
                    {
                        RevengeDesc = LanguageManager.GetValue("RevengeFailed");
                    }
                }
                else if (!ProfileMgr.AirbaseSeasonProfile.CheckInSeasonTime(AirbaseLog.AttackTime))
                {
                    RevengeDesc = LanguageManager.GetValue("SeasonEndTip");
                }
                else
                {
                    CanRevenge = true;
                    RevengeDesc = LanguageManager.GetValue("RevengeLeftTime",
                        TimeFormatter.FormatTime(leftTime));
                }
            }
        }

        public async void OnTapReceive()
        {
            // If the reward was already claimed, only a tip is shown and no request is sent.
            if(IsReceived)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
                return;
            }
            // The request is awaited with the battle id. On failure nothing local changes.
            var res = await Client.BlockedRequest("AirbaseLogic:ReceiveAirbaseLog", AirbaseLog.BattleId);
            if (res.Success)
            {
                // The local log is marked claimed, and Init re-runs so IsReceived, ShowBottom and
                // the other bound values update.
                AirbaseLog.DefendRwdRcv = 1;
                Init(AirbaseLog);
                GA.GameAnalysis.GA_ReceiveDefenseReward(AirbaseLog.IsAI);
            }
        }

        public async void OnTapRevenge()
        {
            // Checks run in this order: attacking is allowed at all, revenge is still open (with a
            // separate tip when a revenge already happened), and the attack lies inside the
            // season.
            if (!ProfileMgr.AirbaseSeasonProfile.CanAttackOther())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("CannotAttackTip"));
                return;
            }
            
            if (!CanRevenge)
            {
                if (AirbaseLog.RevengeTime != 0)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyRevenged");
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("CannotRevenge");   
                }
                return;
            }
            
            if(!ProfileMgr.AirbaseSeasonProfile.CheckInSeasonTime(AirbaseLog.AttackTime))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattlePassEnd_Tip");
                return;
            }
            
            // A failed response ends the handler without a tip.
            var res = await Client.BlockedRequest("AirbaseLogic:ViewRevengeEnemy", AirbaseLog.BattleId);
            if (!res.Success)
            {
                return;
            }

            // If the response has no RevengeRwd, an empty string is stored.
            AirbaseLog.RevengeRwd = res.TryGetString("RevengeRwd", string.Empty);

            var enemy = new MapBuilding_AirbaseEnemy();
            enemy.InitRevengeEnemy(AirbaseLog);
            // The enemy reaches the level through a static field on Level2_Airbase, so it must be
            // set before LoadLevel is called.
            Level2_Airbase.EnemyBuilding = enemy;
            Utils.LoadLevel(nameof(Level2_Airbase));
            
        }
    }
}
