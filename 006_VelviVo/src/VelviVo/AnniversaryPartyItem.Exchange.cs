/*
 * Drives one row of the anniversary party exchange list. Refresh reads the row's config and the
 * player's profile, then fills the bound display properties and decides whether an exchange is
 * possible and, if not, why. It records that reason in _state, so the tap handlers can show the
 * right tip. A confirmed exchange sends a blocked server request and then runs Callback, which the
 * owning page sets so it can redraw every row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UIBinding;
using DG.Tweening;

namespace VelviVo
{
    public partial class AnniversaryPartyItem
    {
        /// <summary>
        /// Reward list for this row; entry 0 supplies the reward icon, amount, bubble and analytics
        /// value.
        /// </summary>
        private List<RewardContentItem> _res;
        private int _index;
        private List<RewardContentItem> _exchangeItems = new List<RewardContentItem>();
        public Action Callback;
        /// <summary>
        /// 0 means the exchange is allowed, 1 means the limit is not reached but a cost item is
        /// short, and 2 means the exchange limit is reached.
        /// </summary>
        private int _state;

        public void Refresh(int index)
        {
            _index = index;
            AnniversaryPartyItemData data = CfgDataCollection.GetAnniversaryPartyCfgData().GetData(index);
            ItemCnt = data.Items.Count;

            // Exchanges already made for this row, compared with data.Limit; for example, 3 of 5
            // leaves the row open and sets ProgressScale x to 0.6.
            int count = ProfileMgr.AnniversaryEventProfile.GetExchangeCount(_index);
            bool exchangable = count < data.Limit;
            _state = exchangable ? 0 : 2;
            BtnText = LanguageManager.GetValue(exchangable ? "Exchange" : "AllExchanged");
            for(int i = 0; i < data.Items.Count; ++i)
            {
                int amount = ProfileMgr.MiscResProfile.GetResAmount(data.Items[i]);
                // Any single short item blocks the exchange, but the loop keeps going so every
                // slot still shows its "held/needed" text.
                if(amount < data.Amounts[i])
                {
                    exchangable = false;
                }

                if(i == 0)
                {
                    Item1 = UIDataUtils.GetRewardIcon(data.Items[i]);
                    Amount1 = $"{amount}/{data.Amounts[i]}";
                }
                else if(i == 1)
                {
                    Item2 = UIDataUtils.GetRewardIcon(data.Items[i]);
                    Amount2 = $"{amount}/{data.Amounts[i]}";
                }
                else
                {
                    // Indices 2 and above all write to slot 3.
                    Item3 = UIDataUtils.GetRewardIcon(data.Items[i]);
                    Amount3 = $"{amount}/{data.Amounts[i]}";
                }
            }

            _exchangeItems = CfgDataUtils.ParseRewardList(CfgDataCollection.GetAnniversaryPartyCfgData().ExchangeItems[index]);
            // Only downgrades state 0 to 1; a row already at its limit stays at 2 even if items
            // are also short.
            if(!exchangable && _state == 0)
            {
                _state = 1;
            }

            RewardIcon = UIDataUtils.GetRewardIcon(data.Reward[0]);
            RewardAmount = "x" + data.Reward[0].amount;
            _res = data.Reward;
            ExchangeInfo = LanguageManager.GetValue("DailyExchangeAmount", count, data.Limit);
            Exchangable = exchangable;
            ProgressText = $"{count}/{data.Limit}";
            // The float cast keeps the fraction; integer division would give 0 until the limit is
            // reached.
            ProgressScale = new Vector3((float)count / data.Limit, 1f, 1f);
        }

        private void OnTapExchange()
        {
            // The tip depends on _state: state 2 shows the daily limit message and state 1 shows
            // the not-enough-items message.
            if(!Exchangable)
            {
                if(_state == 2)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("DailyMaxExchangeLimitTip");
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughItems");
                }
            }
            else
            {
                DialogPage.Show(LanguageManager.GetValue("ConfirmExchange"),
                    LanguageManager.GetValue("ConfirmExchangeTip", LocalizeUtils.GetRewardResName(_res[0])), "",
                    "Cancel",
                    null,
                    "Ok",
                    () =>
                    {
                        Client.BlockedRequest("AnniversaryEventLogic:ExchangePartyItem", _index)
                            .OnRequestCompleted(result =>
                            {
                                // Callback is invoked without a null check, so it must be assigned
                                // before a confirmed exchange completes.
                                Callback();
                                GA.GameAnalysis.GA_AnniversaryParty(_res[0]);
                            });
                    }, true, true, null, "H_BTN_Red_S");
            }
        }

        private void OnTapReward()
        {
            // Rows 0 and 1 open the bubble to the right and later rows open it to the left.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_res[0], _index <= 1 ? BubbleDirection.Right : BubbleDirection.Left);
        }

        private void OnTapItem(params object[] args)
        {
            // args[0] must be an int slot index into _exchangeItems, which Refresh parses from
            // ExchangeItems for this row.
            int index = (int)args[0];
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_exchangeItems[index],
                _index <= 1 ? BubbleDirection.Right : BubbleDirection.Left);
        }
    }
}
