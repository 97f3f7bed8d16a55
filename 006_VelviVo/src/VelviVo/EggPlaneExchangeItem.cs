/*
 * Builds the bindable view of one exchange row and handles its taps. SetData reads the configured
 * price entries and reward, compares them with the resource amounts and the exchange count that
 * EggPlaneProfile holds for this row's index, and publishes icons, "have/need" strings, progress,
 * button text and a state code. OnTapExchange uses Exchangable and _state either to send a blocked
 * request keyed by _index or to show a tip explaining why it can't. OnTapReward and OnTapItem show
 * a reward bubble whose direction depends on _index. SetData must run before any tap handler,
 * because those handlers read _index, _res, _exchangeItems and Callback, which SetData sets.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class EggPlaneExchangeItem : ItemContext
    {
        /// <summary>
        /// State codes for _state: normal means the row can be exchanged, no-cost means a price
        /// entry is not covered, and all-done means the exchange count has reached the configured
        /// limit.
        /// </summary>
        private const int EXCHANGE_NORMAL = 0;
        private const int EXCHANGE_NOCOST = 1;
        private const int EXCHANGE_ALLDONE = 2;

        /// <summary>
        /// Every bound value is recomputed from the config and the profile on each call. Nothing
        /// from an earlier call is kept except through overwritten slots.
        /// </summary>
        public void SetData(int index, EggPlaneExchangeCfgItem exdata, System.Action callback)
        {
            _index = index;
            ItemCnt = exdata.Price.Count;
            int exchangeTimes = ProfileMgr.EggPlaneProfile.GetExchangeTimes(index);
            // Starts as the count check alone: with 3 exchanges and a Count of 3, it is false and
            // the state becomes all-done before any cost is checked.
            bool exchangable = exchangeTimes < exdata.Count;
            _state = !exchangable ? EXCHANGE_ALLDONE : EXCHANGE_NORMAL;
            BtnText = LanguageManager.GetValue(exchangable ? "Exchange" : "AllExchanged");
            // Any price entry whose held amount is below the required amount clears exchangable.
            // Entry 0 fills slot 1, entry 1 fills slot 2, and every later index writes slot 3, so
            // with more than three entries the last one is shown there.
            for (int i = 0; i < exdata.Price.Count; i++)
            {
                // k2 holds the resource id as text. int.Parse throws if it is not numeric.
                int amount = ProfileMgr.EggPlaneProfile.GetResAmount(int.Parse(exdata.Price[i].k2));
                if (amount < exdata.Price[i].amount)
                {
                    exchangable = false;
                }

                if (i == 0)
                {
                    Item1 = UIDataUtils.GetRewardIcon(exdata.Price[i]);
                    // Shows held over required, for example "5/10" when 5 are held and 10 are
                    // needed.
                    Amount1 = $"{amount}/{exdata.Price[i].amount}";
                }
                else if (i == 1)
                {
                    Item2 = UIDataUtils.GetRewardIcon(exdata.Price[i]);
                    Amount2 = $"{amount}/{exdata.Price[i].amount}";
                }
                else
                {
                    Item3 = UIDataUtils.GetRewardIcon(exdata.Price[i]);
                    Amount3 = $"{amount}/{exdata.Price[i].amount}";
                }
            }

            _exchangeItems = exdata.Price;

            // Comes after the loop so that a missing cost only downgrades a normal row. When both
            // limits are hit, all-done wins and picks the tip shown in OnTapExchange.
            if (!exchangable && _state == EXCHANGE_NORMAL)
            {
                _state = EXCHANGE_NOCOST;
            }

            RewardIcon = UIDataUtils.GetRewardIcon(exdata.Reward);
            RewardAmount = "x" + exdata.Reward.amount;
            _res = exdata.Reward;

            ExchangeInfo = LanguageManager.GetValue("DailyExchangeAmount", exchangeTimes, exdata.Count);
            Exchangable = exchangable;
            ProgressText = $"{exchangeTimes}/{exdata.Count}";
            // The x scale is the fraction of exchanges used, for example 2 of 5 gives 0.4. With a
            // Count of 0, the float division yields NaN or infinity.
            ProgressScale = new Vector3(exchangeTimes * 1.0f / exdata.Count, 1, 1);
            Callback = callback;
        }

        /// <summary>
        /// Invoked first in the success handler of OnTapExchange.
        /// </summary>
        public System.Action Callback;
        /// <summary>
        /// The reward of this row. It is shown after a successful exchange and in the OnTapReward
        /// bubble.
        /// </summary>
        RewardContentItem _res;
        /// <summary>
        /// Row position. It is sent as the Exchange request argument and chooses the bubble
        /// direction.
        /// </summary>
        int _index;


        /// <summary>
        /// Each public property below reads and writes its value only through the GetValue and
        /// SetValue of its private Property field.
        /// </summary>
        private readonly Property<int> _privateItemCntProperty = new Property<int>();

        /// <summary>
        /// Number of price entries, set from exdata.Price.Count in SetData.
        /// </summary>
        public int ItemCnt
        {
            get
            {
                return this._privateItemCntProperty.GetValue();
            }

            set
            {
                this._privateItemCntProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateItem1Property = new Property<string>();

        public string Item1
        {
            get
            {
                return this._privateItem1Property.GetValue();
            }

            set
            {
                this._privateItem1Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateItem2Property = new Property<string>();

        public string Item2
        {
            get
            {
                return this._privateItem2Property.GetValue();
            }

            set
            {
                this._privateItem2Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateItem3Property = new Property<string>();

        public string Item3
        {
            get
            {
                return this._privateItem3Property.GetValue();
            }

            set
            {
                this._privateItem3Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateAmount1Property = new Property<string>();

        public string Amount1
        {
            get
            {
                return this._privateAmount1Property.GetValue();
            }

            set
            {
                this._privateAmount1Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateAmount2Property = new Property<string>();

        public string Amount2
        {
            get
            {
                return this._privateAmount2Property.GetValue();
            }

            set
            {
                this._privateAmount2Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateAmount3Property = new Property<string>();

        public string Amount3
        {
            get
            {
                return this._privateAmount3Property.GetValue();
            }

            set
            {
                this._privateAmount3Property.SetValue(value);
            }
        }

        private readonly Property<string> _privateRewardIconProperty = new Property<string>();

        public string RewardIcon
        {
            get
            {
                return this._privateRewardIconProperty.GetValue();
            }

            set
            {
                this._privateRewardIconProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateRewardAmountProperty = new Property<string>();

        public string RewardAmount
        {
            get
            {
                return this._privateRewardAmountProperty.GetValue();
            }

            set
            {
                this._privateRewardAmountProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateExchangeInfoProperty = new Property<string>();

        public string ExchangeInfo
        {
            get
            {
                return this._privateExchangeInfoProperty.GetValue();
            }

            set
            {
                this._privateExchangeInfoProperty.SetValue(value);
            }
        }

        /// <summary>
        /// True only when the exchange count is under the limit and every price entry is covered.
        /// </summary>
        private readonly Property<bool> _privateExchangableProperty = new Property<bool>();

        public bool Exchangable
        {
            get
            {
                return this._privateExchangableProperty.GetValue();
            }

            set
            {
                this._privateExchangableProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateProgressTextProperty = new Property<string>();

        public string ProgressText
        {
            get
            {
                return this._privateProgressTextProperty.GetValue();
            }

            set
            {
                this._privateProgressTextProperty.SetValue(value);
            }
        }

        private readonly Property<Vector3> _privateProgressScaleProperty = new Property<Vector3>();

        public Vector3 ProgressScale
        {
            get
            {
                return this._privateProgressScaleProperty.GetValue();
            }

            set
            {
                this._privateProgressScaleProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateBtnTextProperty = new Property<string>();

        public string BtnText
        {
            get
            {
                return this._privateBtnTextProperty.GetValue();
            }

            set
            {
                this._privateBtnTextProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Holds one of the three state codes. It is used only to choose the tip when Exchangable
        /// is false.
        /// </summary>
        private int _state;
        /// <summary>
        /// Price entries in slot order, so the index passed to OnTapItem matches the Item1 to Item3
        /// slots.
        /// </summary>
        private List<RewardContentItem> _exchangeItems = new List<RewardContentItem>();

        #region MemberFunction

        /// <summary>
        /// Sends the request only when Exchangable is true. Otherwise it uses _state to choose
        /// between the limit tip and the missing-items tip.
        /// </summary>
        void OnTapExchange()
        {
            if (Exchangable)
            {
                // The success handler runs Callback first, then shows the reward and then logs
                // analytics.
                Client.BlockedRequest("EggPlaneLogic:Exchange", _index).OnRequestSuccess(result =>
                {
                    Callback();
                    PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem> { _res });
                    GA.GameAnalysis.GA_EggPlane_Exchange(_res);
                });
            }
            else
            {
                if (_state == EXCHANGE_ALLDONE)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("DailyMaxExchangeLimitTip");
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughItems");
                }
            }
        }

        void OnTapReward()
        {
            // Rows 0 and 1 open the bubble upward. Every later row, for example row 2, opens it
            // downward.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_res, _index <= 1 ? BubbleDirection.Up : BubbleDirection.Down);
        }

        void OnTapItem(params object[] args)
        {
            // args[0] must be a boxed int and a valid index into _exchangeItems, or the cast or
            // the indexer throws.
            var index = (int)args[0];
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_exchangeItems[index], _index <= 1 ? BubbleDirection.Up : BubbleDirection.Down);
        }

        #endregion
    }
}
