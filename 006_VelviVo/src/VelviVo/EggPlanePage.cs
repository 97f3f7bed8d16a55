/*
 * Runs a timed activity page with tabs for login, draw, battle and exchange, plus a gold and
 * diamond counter bar. OnBringIn loads the active config, sets the title and counters, and opens
 * the tab chosen by the param or kept from before. A per-second check reloads the config and
 * closes the page with a notice once no config is active. A profile update message refreshes the
 * counters until OnDismiss cancels the timer and removes that listener.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class EggPlanePage : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateImgBgProperty = new Property<string>();
        private readonly Property<string> _privateEffectProperty = new Property<string>();
        private readonly Property<int> _privateActiveIndexProperty = new Property<int>();
        private readonly Collection<EconomyModel> _privateEconomyList = new Collection<EconomyModel>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public string ImgBg
        {
            get { return _privateImgBgProperty.GetValue(); }
            set { _privateImgBgProperty.SetValue(value); }
        }
        public string Effect
        {
            get { return _privateEffectProperty.GetValue(); }
            set { _privateEffectProperty.SetValue(value); }
        }

        /// <summary>
        /// Both lists are indexed by ActiveIndex; index 0 maps to no tab page and an empty effect
        /// prefix, and an index past 4 throws from the list indexer.
        /// </summary>
        private readonly List<string> _subPageNames = new List<string>{"", "EggPlane_Login", "EggPlane_Draw", "EggPlane_Battle", "EggPlane_Exchange"};
        private readonly List<string> _effectList = new List<string>{"", "UIEfx_EggPlaneLogin", "UIEfx_EggPlaneFight", "UIEfx_EggPlaneFight", "UIEfx_EggPlaneFight" };
        public int ActiveIndex
        {
            get => _privateActiveIndexProperty.GetValue();
            set
            {
                // Reads Config, so it must be assigned first: index 1 uses the "_Bg_01" background
                // and every other index uses "_Bg_02".
                ImgBg = value == 1 ? Config.ImgPrefix + "_Bg_01" : Config.ImgPrefix + "_Bg_02";
                _privateActiveIndexProperty.SetValue(value);
            }
        }
        public Collection<EconomyModel> EconomyList => _privateEconomyList;

        private EggPlaneConfig Config { get; set; }
        public override void OnCreate()
        {
            // The counter bar holds the "gold" and "diamond" entries.
            PageHepler.Init(EconomyList, "gold", "diamond");
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", this.RefreshEconomy);

            // With no active config, only the per-second check starts, and it closes the page
            // with a notice.
            Config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (Config == null)
            {
                InvokeRepeating("RefreshPerSec", 0, 1f);
                return;
            }
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue($"EggPlaneTitle_{Config.Id}"));
            RefreshEconomy();

            // When returning to the page, the previous index is set again, which also recomputes
            // the background from the current Config; otherwise the "index" param is used, with 1
            // as the default.
            ActiveIndex = IsReturning ? ActiveIndex : Param.TryPopGet("index", 1);
            OnTapBtn(new object[]{ ActiveIndex });

            InvokeRepeating("RefreshPerSec", 0, 1f);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", this.RefreshEconomy);
        }

        void RefreshPerSec()
        {
            // The config is re-read each second, so a newly active config replaces the old one,
            // but the title and tab are not rebuilt.
            Config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (Config == null)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                OnTapClose();
            }
        }

        private void RefreshEconomy()
        {
            for(int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }
        /// <summary>
        /// Takes the index as the first element of an object array, as tap arguments are passed.
        /// For example, index 2 opens "EggPlane_Draw" and sets the effect to "UIEfx_EggPlaneFight_"
        /// plus the config's image prefix.
        /// </summary>
        public void OnTapBtn(object[] index)
        {
            if (index.Length == 0) return;

            ActiveIndex = (int)index[0];
            string subPageName = _subPageNames[ActiveIndex];
            if(!string.IsNullOrEmpty(subPageName))
                ShowTabPage(subPageName);

            Effect = _effectList[ActiveIndex] + "_" + Config.ImgPrefix;
        }

        public void OnTapHelp()
        {
            // Items go in heading and text pairs; the final tuple names a sub-page and a callback
            // that fills it with one row for each draw reward.
            PageHepler.ShowInfoPageWithTitle(Title, new object[] {
                LanguageManager.GetValue("ActivityTime"),
                ActivityInfo.GetTime(Config.StartTime, Config.EndTime, true),
                LanguageManager.GetValue("LoginRewards"), 
                LanguageManager.GetValue($"EggPlaneLoginIntro_{Config.Id}"),
                LanguageManager.GetValue("EggPlaneLottery"),
                LanguageManager.GetValue($"EggPlaneLotteryIntro_{Config.Id}"),
                LanguageManager.GetValue("EggPlaneBattle"),
                LanguageManager.GetValue($"EggPlaneBattleIntro_{Config.Id}"),
                LanguageManager.GetValue("EggPlaneExchange"), 
                LanguageManager.GetValue($"EggPlaneExchangeIntro_{Config.Id}"),
                LanguageManager.GetValue("EggPlaneLotteryProbability"),
                ( "PopPage_Info_RewardProb", (Action<MonoBehaviourContext>)(context => {
                    var info = context as PopPage_Info_RewardProb;
                    List<(string, string)> probs = new List<(string, string)>();
                    // Rewards and probabilities are matched by index, so DrawProb must have at
                    // least as many entries as DrawRewards. For example, a probability of 0.25 on
                    // a reward with amount 10 gives the row ("<name>x10", "25%").
                    for(int i = 0; i < Config.DrawRewards.Count; i++)
                    {
                        var rew = Config.DrawRewards[i];
                        var title = LocalizeUtils.GetRewardResName(rew);
                        probs.Add(($"{title}x{rew.amount}", $"{Config.DrawProb[i] * 100f}%"));
                    }

                    info.Init(probs);
                }))
            });
        }

        /// <summary>
        /// Leaves through PageMgr.ReturnPage rather than the base close, and the per-second check
        /// closes the same way.
        /// </summary>
        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }
    }
}
