/*
 * Holds the champions task page's tab state: ChallengeVisible for the binding, plus the tab page
 * names indexed by Index.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Dravinix;
using YooAsset;
using UnityEngine.UI.Extensions;

namespace VelviVo
{
    public class PopPage_ChampionsTaskModel : PopPageModel2
    {
        public bool ChallengeVisible
        {
            get => this._privateChallengeVisibleProperty.GetValue();
            set => this._privateChallengeVisibleProperty.SetValue(value);
        }

        private readonly Property<bool> _privateChallengeVisibleProperty = new Property<bool>();

        /// <summary>
        /// Entry 0 is empty, so the button numbers 1 and 2 index their pages directly.
        /// </summary>
        public readonly List<string> TapPageName = new List<string>()
        {
            "",
            "DailyTask_ChallengeTask",
            "PopPage_ChampionsRankRwd",
        };

        public PopPage_ChampionsTaskModel(AbstractPage basePage) : base(basePage)
        {

        }

        public override void ClickButton(params object[] index)
        {
            // Takes the first argument as the tab number. For example, ClickButton(2) sets Index
            // to 2 and shows PopPage_ChampionsRankRwd.
            Index = Convert.ToInt32(index[0]);
            Page.ShowTabPage(TapPageName[Index]);
        }
    }
}
