/*
 * Represents one tier row of a battle-pass track, with a free reward and a premium reward. SetUp
 * stores the tier config and the track index, then works out the finished, received and claimable
 * flags and the background sprites from the battle-pass profile. Tapping a claim button claims
 * through the profile by track index, and tapping a reward icon shows that reward's bubble. The
 * flags are recomputed only when SetUp runs again, which the battle-pass page does on each profile
 * update.
 */
using UIBinding;
using Dravinix;
namespace VelviVo
{
    public class BattlePassItem : ItemContext
    {
        /// <summary>
        /// Tier config from the last SetUp call. The tap handlers read its rewards, so SetUp must
        /// run before any tap.
        /// </summary>
        private BattlePassCfgItem CfgItem;

        /// <summary>
        /// Track index from SetUp; it selects the profile data and the background sprite set.
        /// </summary>
        private int BtnIdx;

        private readonly IntProperty _privateScoreProperty = new IntProperty();

        public int Score
        {
            get
            {
                return this._privateScoreProperty.GetValue();
            }
            set
            {
                this._privateScoreProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateNormalBgProperty = new Property<string>();

        public string NormalBg
        {
            get
            {
                return this._privateNormalBgProperty.GetValue();
            }
            set
            {
                this._privateNormalBgProperty.SetValue(value, false);
            }
        }

        private readonly BoolProperty _privateNormalRewardReceivedProperty = new BoolProperty();

        public bool NormalRewardReceived
        {
            get
            {
                return this._privateNormalRewardReceivedProperty.GetValue();
            }
            set
            {
                this._privateNormalRewardReceivedProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateExtBgProperty = new Property<string>();

        public string ExtBg
        {
            get
            {
                return this._privateExtBgProperty.GetValue();
            }
            set
            {
                this._privateExtBgProperty.SetValue(value, false);
            }
        }

        private readonly BoolProperty _privateExtRewardReceivedProperty = new BoolProperty();

        public bool ExtRewardReceived
        {
            get
            {
                return this._privateExtRewardReceivedProperty.GetValue();
            }
            set
            {
                this._privateExtRewardReceivedProperty.SetValue(value, false);
            }
        }

        private readonly BoolProperty _privateNormalCanReceiveProperty = new BoolProperty();

        public bool NormalCanReceive
        {
            get
            {
                return this._privateNormalCanReceiveProperty.GetValue();
            }
            set
            {
                this._privateNormalCanReceiveProperty.SetValue(value, false);
            }
        }

        private readonly BoolProperty _privateExtCanReceiveProperty = new BoolProperty();

        public bool ExtCanReceive
        {
            get
            {
                return this._privateExtCanReceiveProperty.GetValue();
            }
            set
            {
                this._privateExtCanReceiveProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// True when the premium reward is earned and not yet claimed, even if the premium tier is
        /// not bought, unlike ExtCanReceive.
        /// </summary>
        private readonly Property<bool> _privateShowExtEfxProperty = new Property<bool>();

        public bool ShowExtEfx
        {
            get
            {
                return this._privateShowExtEfxProperty.GetValue();
            }
            set
            {
                this._privateShowExtEfxProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateNormalRewardIconProperty = new Property<string>();

        public string NormalRewardIcon
        {
            get
            {
                return this._privateNormalRewardIconProperty.GetValue();
            }
            set
            {
                this._privateNormalRewardIconProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateNormalRewardAmtProperty = new Property<string>();

        public string NormalRewardAmt
        {
            get
            {
                return this._privateNormalRewardAmtProperty.GetValue();
            }
            set
            {
                this._privateNormalRewardAmtProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateExtRewardIconProperty = new Property<string>();

        public string ExtRewardIcon
        {
            get
            {
                return this._privateExtRewardIconProperty.GetValue();
            }
            set
            {
                this._privateExtRewardIconProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateExtRewardAmtProperty = new Property<string>();

        public string ExtRewardAmt
        {
            get
            {
                return this._privateExtRewardAmtProperty.GetValue();
            }
            set
            {
                this._privateExtRewardAmtProperty.SetValue(value, false);
            }
        }

        private readonly BoolProperty _privateTaskFinishedProperty = new BoolProperty();

        public bool TaskFinished
        {
            get
            {
                return this._privateTaskFinishedProperty.GetValue();
            }
            set
            {
                this._privateTaskFinishedProperty.SetValue(value, false);
            }
        }

        public void SetUp(BattlePassCfgItem cfgItem, int btnIdx)
        {
            CfgItem = cfgItem;
            Score = cfgItem.Amt;
            BtnIdx = btnIdx;
            // Must run after CfgItem is assigned, because it compares progress against
            // CfgItem.Amt.
            setBgAndRcvState(btnIdx);
            NormalRewardIcon = UIDataUtils.GetRewardIcon(cfgItem.Rwd);
            NormalRewardAmt = cfgItem.Rwd.amount.ToString();
            ExtRewardIcon = UIDataUtils.GetRewardIcon(cfgItem.AdvRwd);
            ExtRewardAmt = cfgItem.AdvRwd.amount.ToString();
        }

        public void OnTapReceiveNormal()
        {
            NewbieTaskUtils.HideBattlePassGuide();
            // Passes the free reward's resource and amount to CheckExceedBeforeAdd; the claim runs
            // only inside its callback.
            PageHepler.CheckExceedBeforeAdd(CfgItem.Rwd.resId, CfgItem.Rwd.amount, delegate
            {
                ProfileMgr.BattlePassProfile.ReceiveReward(BtnIdx);
            }, ResAddType.Receive, false, false, false);
        }

        public void OnTapReceiveExt()
        {
            NewbieTaskUtils.HideBattlePassGuide();

            // The premium claim happens only once the premium tier is bought. Otherwise the tap
            // only hides the guide.
            if (ProfileMgr.BattlePassProfile.IsAdvBuy(BtnIdx))
            {
                ProfileMgr.BattlePassProfile.ReceiveReward(BtnIdx);
            }
        }

        private void setBgAndRcvState(int btnIdx)
        {
            // Example: progress 12 against a tier Amt of 10 marks the tier finished. An unclaimed
            // free reward then makes NormalCanReceive true, while ExtCanReceive also needs the
            // premium tier to be bought.
            TaskFinished = (ProfileMgr.BattlePassProfile.GetAmt(btnIdx) >= CfgItem.Amt);
            // Received state is looked up by this row's PositionIndex, so row positions must match
            // the config tier order.
            NormalRewardReceived = ProfileMgr.BattlePassProfile.IsRewardReceived(btnIdx, PositionIndex, false);
            ExtRewardReceived = ProfileMgr.BattlePassProfile.IsRewardReceived(btnIdx, PositionIndex, true);
            NormalCanReceive = (!NormalRewardReceived && TaskFinished);
            ExtCanReceive = (!ExtRewardReceived && TaskFinished && ProfileMgr.BattlePassProfile.IsAdvBuy(btnIdx));
            ShowExtEfx = (!ExtRewardReceived && TaskFinished);

            // Tracks 0, 1 and 2 use bar sets A, B and C, with the _Active variant when a reward is
            // claimable; any other index leaves both backgrounds unchanged.
            if (btnIdx == 0)
            {
                NormalBg = NormalCanReceive ? "FalconActionListBar_A_01_Active" : "FalconActionListBar_A_01";
                ExtBg = ExtCanReceive ? "FalconActionListBar_A_02_Active" : "FalconActionListBar_A_02";
            }
            else if (btnIdx == 1)
            {
                NormalBg = NormalCanReceive ? "FalconActionListBar_B_01_Active" : "FalconActionListBar_B_01";
                ExtBg = ExtCanReceive ? "FalconActionListBar_B_02_Active" : "FalconActionListBar_B_02";
            }
            else if (btnIdx == 2)
            {
                NormalBg = NormalCanReceive ? "FalconActionListBar_C_01_Active" : "FalconActionListBar_C_01";
                ExtBg = ExtCanReceive ? "FalconActionListBar_C_02_Active" : "FalconActionListBar_C_02";
            }
        }

        public void OnTapNormalReward()
        {
            // Shows the free reward in a bubble pointing down, with zero for both of the last two
            // arguments.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(CfgItem.Rwd, BubbleDirection.Down, 0.0, 0f);
        }

        public void OnTapExtReward()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(CfgItem.AdvRwd, BubbleDirection.Down, 0.0, 0f);
        }
    }

}
