/*
 * Popup where the player picks a gold stake from a comma-separated list in misc config. OnBringIn
 * builds one item per amount and preselects the first. OnSelected moves a single selection mark
 * between the items. OnTapSure passes the chosen amount to the callback taken from the page
 * parameters, then hides the page. The selection handler is subscribed in OnBringIn and removed in
 * OnDismiss, so these two must stay paired.
 */
using System;
using UnityEngine;
using Dravinix;


namespace VelviVo
{
    public class PopPage_SelectStakeGlod : AbstractPage
    {
        private SelectStakeGlodItem curSelectedItem;
        private Action<int> callBack;

        private readonly UIBinding.Collection<SelectStakeGlodItem> _privateGoldList = new UIBinding.Collection<SelectStakeGlodItem>();

        public UIBinding.Collection<SelectStakeGlodItem> GoldList
        {
            get { return this._privateGoldList; }
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return this._privateTitleProperty.GetValue(); }
            set { this._privateTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateStakeTipsProperty = new UIBinding.Property<string>();

        public string StakeTips
        {
            get { return this._privateStakeTipsProperty.GetValue(); }
            set { this._privateStakeTipsProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GuessByGold"));
        }

        public override void OnBringIn()
        {
            callBack = Param.Get<Action<int>>("callBack", null);
            // "tips" must be present in Param, because it is read with the indexer and no default.
            StakeTips = Param["tips"].ToString();
            string stakeList = CfgDataCollection.GetMiscCfgData().ChampionsStakeGlods;
            string[] golds = stakeList.Split(',');
            for (int i = 0; i < golds.Length; i++)
            {
                SelectStakeGlodItem item = UIBinding.UIBindingHelper.GetItem<SelectStakeGlodItem>(i, GoldList);
                // Each comma-separated entry must parse as an integer, or int.Parse throws.
                item.CoinNum = int.Parse(golds[i]);
                // The icon suffix is capped at 3. Items 0, 1 and 2 get 1, 2 and 3, and every later
                // item also uses 3.
                item.GoldIocn = "Icon_GoldPile_" + Mathf.Min(i + 1, 3);
                item.Selected = (false);
            }

            curSelectedItem = null;
            // The first amount starts selected, so OnTapSure has a value even if the player never
            // taps. This requires at least one configured entry.
            curSelectedItem = GoldList.GetItem(0);
            curSelectedItem.Selected = (true);
            GoldList.OnItemSelect += OnSelected;
        }

        public override void OnDismiss(bool destroyed)
        {
            curSelectedItem = null;
            GoldList.OnItemSelect -= OnSelected;
            base.OnDismiss(destroyed);
        }

        private void OnSelected(UIBinding.ItemContext item)
        {
            var selectedItem = item as SelectStakeGlodItem;
            if (selectedItem == null)
                return;
            if (curSelectedItem != null)
                curSelectedItem.Selected = false;
            selectedItem.Selected = (true);
            curSelectedItem = selectedItem;
            // Selection is tracked by the items' Selected flags and curSelectedItem, not by the
            // collection's SelectedItem.
            GoldList.SelectedItem = null;
        }

        public void OnTapSure()
        {
            if (callBack != null)
            {
                callBack(curSelectedItem.CoinNum);
            }

            // The page hides whether or not a callback was supplied.
            Hide(true);
        }
    }
}
