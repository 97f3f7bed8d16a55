/*
 * Binds one level row of the firework reward track, which has one free reward and two advanced
 * rewards. SetData copies icons and "x"-prefixed amounts from the config and asks the profile for
 * the free and advanced claim states by the level's Index. The tap handlers read those states: a
 * ready reward is claimed through a blocking server request, a locked advanced reward shows an
 * unlock tip, and anything else opens a reward bubble.
 */
using System;
using UnityEngine;
using Dravinix;
namespace VelviVo
{
    public class SpringFestActRewardItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Set at the end of SetData. Every tap handler reads it, so a tap before SetData finds it
        /// null.
        /// </summary>
        private SpringFestActFireworkRewardData _cfgItem;

        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateFreeIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateFreeAmountProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateFreeStateProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateAdvIcon1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAdvAmount1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAdvIcon2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAdvAmount2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateAdvStateProperty = new UIBinding.Property<int>();

        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }

        public string FreeIcon
        {
            get { return _privateFreeIconProperty.GetValue(); }
            set { _privateFreeIconProperty.SetValue(value, false); }
        }

        public string FreeAmount
        {
            get { return _privateFreeAmountProperty.GetValue(); }
            set { _privateFreeAmountProperty.SetValue(value, false); }
        }

        public int FreeState
        {
            get { return _privateFreeStateProperty.GetValue(); }
            set { _privateFreeStateProperty.SetValue(value, false); }
        }

        public string AdvIcon1
        {
            get { return _privateAdvIcon1Property.GetValue(); }
            set { _privateAdvIcon1Property.SetValue(value, false); }
        }

        public string AdvAmount1
        {
            get { return _privateAdvAmount1Property.GetValue(); }
            set { _privateAdvAmount1Property.SetValue(value, false); }
        }

        public string AdvIcon2
        {
            get { return _privateAdvIcon2Property.GetValue(); }
            set { _privateAdvIcon2Property.SetValue(value, false); }
        }

        public string AdvAmount2
        {
            get { return _privateAdvAmount2Property.GetValue(); }
            set { _privateAdvAmount2Property.SetValue(value, false); }
        }

        public int AdvState
        {
            get { return _privateAdvStateProperty.GetValue(); }
            set { _privateAdvStateProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Reads FreeRewards[0], AdvRewards[0] and AdvRewards[1] directly, so each config row needs
        /// at least one free and two advanced rewards. The second argument of
        /// GetFireworkRewardState picks the track: false for free and true for advanced, the same
        /// flag the claim requests send.
        /// </summary>
        public void SetData(SpringFestActFireworkRewardData data)
        {
            this.Level = data.Lv;
            this.FreeIcon = data.FreeRewards[0].resId.GetRewardIcon();
            this.FreeAmount = "x" + data.FreeRewards[0].amount.ToString();
            this.FreeState = (int)ProfileMgr.SpringFestActProfile.GetFireworkRewardState(data.Index, false);
            this.AdvIcon1 = data.AdvRewards[0].resId.GetRewardIcon();
            this.AdvAmount1 = "x" + data.AdvRewards[0].amount.ToString();
            this.AdvIcon2 = data.AdvRewards[1].resId.GetRewardIcon();
            this.AdvAmount2 = "x" + data.AdvRewards[1].amount.ToString();
            this.AdvState = (int)ProfileMgr.SpringFestActProfile.GetFireworkRewardState(data.Index, true);
            this._cfgItem = data;
        }

        /// <summary>
        /// A ready free reward is claimed with the advanced flag false. The analytics call gets
        /// true for this free track, the reverse of the request flag. Any other state just shows
        /// the free reward's bubble.
        /// </summary>
        private void OnTapFree()
        {
            if (FreeState == (int)SpringFestActFireworkState.ReadyToReceive)
            {
                Client.BlockedRequest("SpringFestActLogic:ReceiveFireworkReward", this._cfgItem.Index, false).OnRequestSuccess(result =>
                {
                    GA.GameAnalysis.GA_SpringFest_ReceiveFireworkReward(true, this._cfgItem);
                });
                return;
            }
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(this._cfgItem.FreeRewards[0]);
        }

        /// <summary>
        /// Checks run in order. A ready advanced reward is claimed. Otherwise, if the free track
        /// has left UnReady while the advanced track is still UnReady, the unlock tip shows. Only
        /// after both checks does args[0] pick which advanced reward, 0 or 1, gets a bubble.
        /// </summary>
        private void OnTapAdv(params object[] args)
        {
            if (AdvState == (int)SpringFestActFireworkState.ReadyToReceive)
            {
                Client.BlockedRequest("SpringFestActLogic:ReceiveFireworkReward", this._cfgItem.Index, true).OnRequestSuccess(result =>
                {
                    GA.GameAnalysis.GA_SpringFest_ReceiveFireworkReward(false, this._cfgItem);
                });
                return;
            }
            if(FreeState != (int)SpringFestActFireworkState.UnReady && AdvState == (int)SpringFestActFireworkState.UnReady)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("UnlockAdvancedTip");
                return;
            }
            // Parsing the string form accepts the slot index whether it arrives as an int or as
            // text.
            var idx = int.Parse(args[0].ToString());
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(this._cfgItem.AdvRewards[idx]);
        }
    }
}
