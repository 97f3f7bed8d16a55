/*
 * Fills two bound collections for a page. One holds the premiums listed in the premium config,
 * each with title, icon, description, remaining and purchase time and a price list; the other
 * holds the cost resources the player owns. Refresh rebuilds both when the page opens and whenever
 * the UserProfileUpdate message fires. RefreshPerSec only updates the remaining-time fields once a
 * second. OnBringIn starts both, and OnDismiss stops them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;

namespace VelviVo
    {
    /// <summary>
    /// 数据绑定过，换页面会自动赋值，主界面显示会自动更新
    /// </summary>
    public class Weapon_Premium : AbstractPage
    {
        #region 属性
        public Collection<PremiumModel> PremiumList
            {
            get
                {
                return _privatePremiumList;
                }
            }
        public Collection<PremiumCostModel> OwnList
            {
            get
                {
                return _privateOwnList;
                }
            }
        #endregion
        #region 字段
        private readonly Collection<PremiumModel> _privatePremiumList = new Collection<PremiumModel>();
        private readonly Collection<PremiumCostModel> _privateOwnList = new Collection<PremiumCostModel>();

        #endregion

        #region 方法
        public override void OnCreate()
            { }
        public override void OnBringIn()
            {
            // Refresh runs first so the list exists before the one-second timer starts updating
            // it.
            Refresh();
            InvokeRepeating("RefreshPerSec", 0f, 1f);
            Messenger.AddListener("UserProfileUpdate", Refresh);
            }
        public override void OnDismiss(bool destroyed)
            {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // CancelInvoke with no arguments stops every pending Invoke on this component,
            // including RefreshPerSec.
            CancelInvoke();
            base.OnDismiss(destroyed);
            }

        private void Refresh()
            {
            var total = CfgDataCollection.GetPremiumCfgData().displayPremiums.Length;
            for (int i = 0; i < total; i++)
                {
                // Model i mirrors displayPremiums[i], and RefreshPerSec relies on this order.
                var model = UIBindingHelper.GetItem(i, PremiumList);
                var type = CfgDataCollection.GetPremiumCfgData().displayPremiums[i];
                var item = CfgDataCollection.GetPremiumCfgData().GetPremium(type);
                model.Id = item.Id;
                model.data = item;
                var time = ProfileMgr.PremiumsProfile.GetTimeLeft(item.Type);
                model.Title = LocalizeUtils.GetPremiumName(item.Type);
                model.Icon = UIDataUtils.GetPremiumSprite_Small(item.Id);
                model.LeftTime = TimeFormatter.FormatTime(time);
                model.PurchaseTime = TimeFormatter.FormatTime(item.Time);
                model.HasTime = time > 0;
                model.Desc = GetDesc(item);
                for (int j = 0; j < item.Price.Length; j++)
                    {
                    var costModel = UIBindingHelper.GetItem(j, model.PriceList);
                    costModel.Icon = UIDataUtils.GetCostSprite(item.Price[j].CostType);
                    costModel.Val = item.Price[j].CostValue.ToString();
                    // Prices the player cannot afford get a red-orange tint instead of white.
                    costModel.ValColor = ResHelper.IsResEnough(item.Price[j]) ? Color.white : (Color)new Color32(250, 90, 50, 255);
                    }
                // RemoveMoreoutItem is given the count just filled, here for the price list and
                // below for each bound list.
                PageHepler.RemoveMoreoutItem(item.Price.Length, model.PriceList);
                }
            PageHepler.RemoveMoreoutItem(total, PremiumList);
            string[] types = new string[]
            {
        "P1","P2","P3","P4","P5","P6"
            };
            int cnt = 0;
            // Only types with a positive amount get an entry, packed one after another through
            // cnt, so OwnList positions need not match positions in types.
            for (int i = 0; i < types.Length; i++)
                {
                int ownCnt = ResHelper.GetResAmount(types[i]);
                if (ownCnt > 0)
                    {
                    var model = UIBindingHelper.GetItem(cnt, OwnList);
                    model.costType = types[i];
                    model.Icon = UIDataUtils.GetCostSprite(types[i]);
                    model.Val = ownCnt.ToString();
                    model.ValColor = new Color32(51, 51, 51, 255);
                    cnt++;
                    }
                }
            PageHepler.RemoveMoreoutItem(cnt, OwnList);
            }
        /// <summary>
        /// Updates only the countdown fields and skips entries whose Id is 0 or less.
        /// </summary>
        private void RefreshPerSec()
            {
            int total = PremiumList.Count;
            for (int i = 0; i < total; i++)
                {
                var model = PremiumList.GetItem(i);
                if (model.Id > 0)
                    {
                    var type = CfgDataCollection.GetPremiumCfgData().displayPremiums[i];
                    var item = CfgDataCollection.GetPremiumCfgData().GetPremium(type);
                    var time = ProfileMgr.PremiumsProfile.GetTimeLeft(item.Type);
                    model.LeftTime = TimeFormatter.FormatTime(time);
                    model.HasTime = time > 0;
                    }
                }
            }

        /// <summary>
        /// Appends the effect value by type. Multipliers show as 'x' with the value truncated (2.7
        /// gives x2), and percentage types are scaled by 100 and truncated (0.25 gives +25%).
        /// NpcReward shows the raw value, and other types leave value empty, so the result ends
        /// with a space.
        /// </summary>
        static string GetDesc(Premium item)
            {
            string desc = LocalizeUtils.GetPremiumDesc(item.Type);
            string value = "";
            switch (item.Type)
                {
                case PremiumType.AdgAddTimes:
                    value = "x" + (int)item.Affect;
                    break;
                case PremiumType.AdgRewardMultiple:
                    value = "x" + (int)item.Affect;
                    break;
                case PremiumType.AdgAddPercentage:
                    value = "+" + (int)(item.Affect * 100f) + "%";
                    break;
                case PremiumType.NpcReward:
                    value = "+" + item.Affect;
                    break;
                case PremiumType.AddCoinsPercentage:
                    value = "+" + (int)(item.Affect * 100f) + "%";
                    break;
                case PremiumType.RPBonusPoints:
                    value = "+" + (int)(item.Affect * 100f) + "%";
                    break;
                case PremiumType.VpBonusPoints:
                    value = "+" + (int)(item.Affect * 100f) + "%";
                    break;
                }
            return $"{desc} {value}";
            }
        #endregion
        }
    }
