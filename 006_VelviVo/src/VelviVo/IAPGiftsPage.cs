/*
 * Popup listing the IAP gift offers of one IAPType. Show stores the opening page name and an extra
 * value in statics before opening the page, because the item contexts read them in Refresh and
 * Click. OnBringIn reads the title, tip and type (default Gift) and builds one IAPGiftsItemContext
 * per configured product. It also listens for profile updates so every row's buy state is
 * refreshed, and OnDismiss removes that listener.
 */
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class IAPGiftsPage : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, false);
        }


        private readonly Property<string> _privateTipProperty = new Property<string>();
        public string Tip {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value, false);
        }
        
        private readonly Collection<IAPGiftsItemContext> _privateGoodsList = new Collection<IAPGiftsItemContext>();
        public Collection<IAPGiftsItemContext> GoodsList {
            get => _privateGoodsList;
        }

        /// <summary>
        /// Static, so it holds the last value passed to Show until the next Show overwrites it.
        /// </summary>
        public static string FromPageName
        {
            get;
            private set;
        }

        //只用于此Page，记录一下来源Page需要记录的信息
        public static string ExtraParam
        {
            get;
            private set;
        }

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(Param.TryPopGet("title", string.Empty));
            Tip = Param.TryPopGet("tip", string.Empty);
            var iapType = Param.TryPopGet("iaptype", IAPType.Gift);
            ShowGifts(iapType);
            // Each bring-in adds this listener and each dismiss removes it, keeping the two
            // paired.
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        private void OnUserProfileUpdate()
        {
            // Refresh re-evaluates only the price and purchase flags; names and reward rows set in
            // SetUp are left unchanged.
            for (var idx = 0; idx < GoodsList.Count; idx++)
            {
                var ctx = GoodsList.GetItem(idx);
                ctx.Refresh();
            }
        }

        private void ShowGifts(IAPType iapType)
        {
            var list = CfgDataCollection.GetIAPProductCfgData().GetIAPProductList(iapType);
            int currCnt = 0;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var item = UIBindingHelper.GetItem<IAPGiftsItemContext>(i, GoodsList);
                    var product = list[i];
                    item.SetUp(product);
                    currCnt++;
                }
            }
            // Passes the number of rows filled, which is 0 when no product list is configured for
            // the type.
            PageHepler.RemoveMoreoutItem(currCnt, GoodsList);
        }

        public static void Show(string title, string tip, IAPType iapType, string fromPageName, string extraParam)
        {
            FromPageName = fromPageName;
            ExtraParam = extraParam;
            PageMgr.ShowPopPage("IAPGiftsPage", PageParam.Hash("title", title, "tip", tip, "iaptype", iapType));
        }
    }
}
