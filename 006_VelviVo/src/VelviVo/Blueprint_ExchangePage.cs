/*
 * Shows a fixed list of blueprint prop resources, each with its owned amount against a limit that
 * depends on the player's level, once the feature is unlocked. OnBringIn scrolls to the top, fills
 * the list and subscribes to profile updates. OnDismiss unsubscribes before the base dismissal.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Blueprint_ExchangePage : AbstractPage
    {
        private readonly Property<string> _privateLockHintProperty = new Property<string>();

        public string LockHint
        {
            get { return _privateLockHintProperty.GetValue(); }
            set { _privateLockHintProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateUnlockProperty = new BoolProperty();

        public bool Unlock
        {
            get { return _privateUnlockProperty.GetValue(); }
            set { _privateUnlockProperty.SetValue(value); }
        }

        private readonly Collection<BlueprintPropContext> _privateItemList = new Collection<BlueprintPropContext>();

        public Collection<BlueprintPropContext> ItemList
        {
            get { return _privateItemList; }
        }

        public ScrollRect scroll;

        /// <summary>
        /// Sets the display order: item i in ItemList always shows entry i of this list.
        /// </summary>
        private readonly List<string> _displayRes = new List<string>()
        {
            "LTZHK_C",
            "LTZHK_B",
            "LTZHK_A",
            "LTZHK_S",

            "LTJZ_C",
            "LTJZ_B",
            "LTJZ_A",
            "LTJZ_S",
            "LTJZ_RY",

            "CJJB",
        };
        public override void OnCreate()
        {
            // The hint is built once at creation, using the unlock level from the misc config.
            LockHint = LanguageManager.GetValue("UnlockAtPlayerLevel", CfgDataCollection.GetMiscCfgData().UnlockBlueprintPropLv);
        }
        public override void OnBringIn()
        {
            scroll.verticalNormalizedPosition = 1;
            RefreshItemList();
            Messenger.AddListener("UserProfileUpdate", RefreshItemList);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshItemList);
            base.OnDismiss(destroyed);
        }
        /// <summary>
        /// When the feature is locked, this returns before touching any item, so existing items
        /// keep their last values.
        /// </summary>
        void RefreshItemList()
        {
            Unlock = GameFuncMgr.IsBlueprintPropUnlock();
            if (!Unlock) return;
            var cfgData = CfgDataCollection.GetBpPropMiscCfgData();
            var lv = Singleton<UserProfile>.Inst.Level;
            // Items are reused by index, so refreshing rewrites the same contexts rather than
            // adding new ones.
            for (int i = 0; i < _displayRes.Count; i++)
            {
                var item = UIBindingHelper.GetItem<BlueprintPropContext>(i, ItemList);
                var itemId = _displayRes[i];
                item.resId = itemId;
                item.Icon = UIDataUtils.GetCostSprite(itemId, false);
                item.ItemName = LocalizeUtils.GetBlueprintPropName(itemId);
                item.OwnAmt = ProfileMgr.MiscResProfile.GetResAmount(itemId);
                item.LimitAmt = cfgData.GetLimitAmount(itemId, lv);
                // This is float division, so 5 owned of a limit of 10 gives 0.5. Owning 12 against
                // a limit of 10 gives 1.2, and FullStock becomes true.
                item.Progress = (float)item.OwnAmt / item.LimitAmt;
                item.FullStock = item.OwnAmt >= item.LimitAmt;
                item.ParticleName = UIDataUtils.GetParticleName(itemId);
            }
        }
    }
}
