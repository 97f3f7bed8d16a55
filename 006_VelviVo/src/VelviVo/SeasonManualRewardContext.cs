/*
 * Backs one level row of the season manual reward track, holding a common and a rare reward slot
 * plus their display values as UIBinding properties. A tap on a slot checks that slot's state:
 * state 1 sends the reward's k2 key and amount to PageHepler.CheckExceedBefore with a receive
 * method as the callback, and any other state shows a reward bubble instead. The receive methods
 * ask the season manual profile to claim the reward for this row's Level, then refresh the season
 * manual page if one is returned.
 */
using DG.Tweening;
using System;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class SeasonManualRewardContext : ItemContext
    {
        /// <summary>
        /// Each display value lives in its own UIBinding property object, which the public
        /// properties below wrap one to one.
        /// </summary>
        private readonly UIBinding.Property<string> _privateCommonBgProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCommonIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateCommonAmtProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Vector3Property _privateCommonScaleProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.IntProperty _privateCommonStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateRareBgProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRareIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRareEffectProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector3Property _privateRareScaleProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.IntProperty _privateRareAmtProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRareStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateIsOpenProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateHasPrivilegeProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateUnlockEffectProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector3Property _privateLockIconScaleProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.FloatProperty _privateLockIconAlphaProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateLineNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateSeasonIdProperty = new UIBinding.Property<int>();

        /// <summary>
        /// Reward data for the two slots. The tap handlers read k1 and k2 from each, pass k2 as the
        /// resource key, and parse it as an integer id for chests. rareRes may be null, which
        /// OnTapRare handles separately.
        /// </summary>
        public RewardContentItem commonRes;
        public RewardContentItem rareRes;
        public string CommonBg
        {
            get => _privateCommonBgProperty.GetValue();
            set => _privateCommonBgProperty.SetValue(value);
        }

        public string CommonIcon
        {
            get => _privateCommonIconProperty.GetValue();
            set => _privateCommonIconProperty.SetValue(value);
        }

        public int CommonAmt
        {
            get => _privateCommonAmtProperty.GetValue();
            set => _privateCommonAmtProperty.SetValue(value);
        }

        public Vector3 CommonScale
        {
            get => _privateCommonScaleProperty.GetValue();
            set => _privateCommonScaleProperty.SetValue(value);
        }

        public int CommonState
        {
            get => _privateCommonStateProperty.GetValue();
            set => _privateCommonStateProperty.SetValue(value);
        }

        public string RareBg
        {
            get => _privateRareBgProperty.GetValue();
            set => _privateRareBgProperty.SetValue(value);
        }

        public string RareIcon
        {
            get => _privateRareIconProperty.GetValue();
            set => _privateRareIconProperty.SetValue(value);
        }

        public string RareEffect
        {
            get => _privateRareEffectProperty.GetValue();
            set => _privateRareEffectProperty.SetValue(value);
        }

        public Vector3 RareScale
        {
            get => _privateRareScaleProperty.GetValue();
            set => _privateRareScaleProperty.SetValue(value);
        }

        public int RareAmt
        {
            get => _privateRareAmtProperty.GetValue();
            set => _privateRareAmtProperty.SetValue(value);
        }

        public int RareState
        {
            get => _privateRareStateProperty.GetValue();
            set => _privateRareStateProperty.SetValue(value);
        }

        public bool IsOpen
        {
            get => _privateIsOpenProperty.GetValue();
            set => _privateIsOpenProperty.SetValue(value);
        }

        public bool HasPrivilege
        {
            get => _privateHasPrivilegeProperty.GetValue();
            set => _privateHasPrivilegeProperty.SetValue(value);
        }

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        public string UnlockEffect
        {
            get => _privateUnlockEffectProperty.GetValue();
            set => _privateUnlockEffectProperty.SetValue(value);
        }

        public Vector3 LockIconScale
        {
            get => _privateLockIconScaleProperty.GetValue();
            set => _privateLockIconScaleProperty.SetValue(value);
        }
        public float LockIconAlpha
        {
            get => this._privateLockIconAlphaProperty.GetValue();
            set => this._privateLockIconAlphaProperty.SetValue(value);
        }
        public string LineName
        {
            get => _privateLineNameProperty.GetValue();
            set => _privateLineNameProperty.SetValue(value);
        }

        public int SeasonId
        {
            get => _privateSeasonIdProperty.GetValue();
            set => _privateSeasonIdProperty.SetValue(value);
        }

        /// <summary>
        /// Only CommonState 1 starts a claim; with any other value the tap just shows what the
        /// common reward is.
        /// </summary>
        private void OnTapCommon()
        {
            if (CommonState == 1)
            {
                PageHepler.CheckExceedBefore(commonRes.k2, CommonAmt, DoReceiveCommon, ResAddType.Receive);
            }
            else
            {
                ShowBubble(commonRes);
            }
        }

        /// <summary>
        /// Checks run in order: a missing rare reward, then a claimable state, then the
        /// no-privilege hint before the bubble.
        /// </summary>
        private void OnTapRare()
        {
            // With no rare reward set, the privilege info page is shown and RareState is never
            // read.
            if (rareRes == null)
            {
                PageMgr.ShowTipPage("PopPage_SMPrivilegeInfo");
                return;
            }
            if (RareState == 1)
            {
                PageHepler.CheckExceedBefore(rareRes.k2, RareAmt, DoReceiveRare, ResAddType.Receive);
            }
            else
            {
                // Without the privilege a tip message is created first, but the bubble is still
                // shown after it.
                if (!HasPrivilege)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("TapAcePassPopMessage");
                }
                ShowBubble(rareRes);
            }
        }

        /// <summary>
        /// Picks the bubble by reward kind: any k1 starting with "chest" opens a chest bubble, and
        /// everything else goes to the activity manager's reward bubble; both use
        /// BubbleDirection.DOWN.
        /// </summary>
        private void ShowBubble(RewardContentItem item)
        {
            if (item.k1.StartsWith("chest"))
            {
                // int.Parse throws a FormatException when k2 is not a plain integer, so chest
                // rewards need a numeric id in k2.
                PageHepler.CallChestBubble(int.Parse(item.k2), -1, BubbleDirection.DOWN);
            }
            else
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(item, BubbleDirection.DOWN, 0, 0);
            }
        }

        /// <summary>
        /// Runs as the CheckExceedBefore callback; the profile claims the common reward of this
        /// row's Level and is given RefreshSeasonManualPage as its completion callback.
        /// </summary>
        private void DoReceiveCommon()
        {
            SeasonManualProfile s = ProfileMgr.SeasonManualProfile;
            s.ReceiveCommonReward(Level, RefreshSeasonManualPage);
        }

        /// <summary>
        /// Same flow as DoReceiveCommon, but for the rare reward of this row's Level.
        /// </summary>
        private void DoReceiveRare()
        {
            SeasonManualProfile s = ProfileMgr.SeasonManualProfile;
            s.ReceiveRareReward(Level, RefreshSeasonManualPage);
        }

        /// <summary>
        /// Looks the page up with GetExistedPage; the if (p) check skips the refresh when no page
        /// is returned.
        /// </summary>
        private void RefreshSeasonManualPage()
        {
            SeasonManualPage p = (SeasonManualPage)PageMgr.GetExistedPage("SeasonManualPage");
            if (p)
            {
                p.OnReceiveRewardSuccess();
            }
        }
    }

}
