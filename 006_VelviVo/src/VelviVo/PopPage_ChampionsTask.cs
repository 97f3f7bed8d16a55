/*
 * Hosts the champions task tabs, taking the starting tab from the page parameters and checking
 * once a second whether the season's challenge tab should still be shown. While the map is shown,
 * finger input on it is ignored on open and restored on dismiss. When the active season has no
 * time left, the challenge tab is hidden, the page switches to tab 2 if tab 1 was showing, and the
 * repeating check stops.
 */
using UIBinding;
using UnityEngine;
using System;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChampionsTask : AbstractPage<PopPage_ChampionsTaskModel>
    {
        public override void OnBringIn()
        {
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
            // Defaults to tab 1 when no Index parameter is present; the value indexes TapPageName.
            StandardModel.Index = Param.TryPopGet<int>("Index", 1);

            ShowTabPage(StandardModel.TapPageName[StandardModel.Index]);
            InvokeRepeating("RefreshLeftTime", 0, 1);
        }

        public override void OnCreate()
        {
            StandardModel.Button1Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChallengeTask"));
            StandardModel.Button2Text = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("RankingReward"));
        }

        public override void OnDismiss(bool destroyed)
        {
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
            CancelInvoke("RefreshLeftTime");
            base.OnDismiss(destroyed);
        }

        void RefreshLeftTime()
        {
            var cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            // When there is no active season the expression is null, the comparison is false and
            // the tab is hidden.
            StandardModel.ChallengeVisible = (cfgItem?.EndTime - cfgItem?.NowTime)?.TotalSeconds > 0;
            if(!StandardModel.ChallengeVisible)
            {
                if(StandardModel.Index == 1)
                {
                    StandardModel.ClickButton(2);
                }
                CancelInvoke("RefreshLeftTime");
            }
        }

    }
}
