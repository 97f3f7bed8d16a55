/*
 * Keeps the party exchange page current while it is shown. On bring-in it refreshes and then
 * re-checks every second until dismissed. If the exchange window has ended, it hands control to
 * the parent anniversary page. If the server day has changed since the last party refresh, it asks
 * the server to refresh the exchanges and redraws only when the profile's refresh time changes.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class Anniversary_Party
    {
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
            // Unity calls RefreshPerSec at once and then every second; CancelInvoke in OnDismiss
            // stops it.
            InvokeRepeating("RefreshPerSec", 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
        }

        private void Refresh()
        {
            // Nothing is drawn until the profile reports exchange data as initialized.
            if(!ProfileMgr.AnniversaryEventProfile.ExchangeInited)
                return;

            double leftTime = CfgDataCollection.GetAnniversaryPartyCfgData().GetLeftTime();
            Time = LanguageManager.GetValue("ExchangeEndsIn") + ": " + TimeFormatter.FormatTime(leftTime);
            if(leftTime <= 0)
            {
                // Assumes AnniversaryPage already exists; the cast result is used without a null
                // check.
                AnniversaryPage theParentPage = PageMgr.GetExistedPage("AnniversaryPage") as AnniversaryPage;
                if(theParentPage.isActiveAndEnabled)
                {
                    theParentPage.OnTapBtn(2);
                }
                // Returns before the rows are refreshed once time has run out.
                return;
            }

            for(int i = 0; i < CfgDataCollection.GetAnniversaryPartyCfgData().ExchangeCount; ++i)
            {
                var item = UIBindingHelper.GetItem<AnniversaryPartyItem>(i, ExchangeList);
                item.Refresh(i);
                // Each row calls this page's Refresh after a completed exchange, so limits and
                // counts update on every row.
                item.Callback = Refresh;
            }
        }

        private void RefreshPerSec()
        {
            if(CfgDataCollection.GetAnniversaryPartyCfgData().IsOpen() && 
               !TimeUtil.IsSameDay(ProfileMgr.AnniversaryEventProfile.PartyRefreshTime, MonoSingleton<TimeManager>.Inst.ServerNowTime))
            {
                // Captured before the request so the response can tell whether the server actually
                // moved the refresh time.
                DateTime lastTime = ProfileMgr.AnniversaryEventProfile.PartyRefreshTime;
                Client.BlockedRequest("AnniversaryEventLogic:TryRefreshPartyExchange").OnRequestCompleted(result =>
                {
                    // The page is redrawn only when the refresh time changed; otherwise nothing is
                    // updated on this tick.
                    if(lastTime != ProfileMgr.AnniversaryEventProfile.PartyRefreshTime)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("RefreshUsedUp");
                        Refresh();
                    }
                });
            }
            else
            {
                Refresh();
            }
        }
    }
}
