/*
 * Shows a popup recommending another game and sends the player to a store page for it. OnBringIn
 * reads a "type" parameter: "RTS" selects one icon and one link set, and any other value,
 * including none, selects the other. OnTapGo dispatches on the saved type to one of two static
 * methods. Each static method walks a chain of channel checks, and the first check that passes
 * decides the link.
 */
using UnityEngine;
using VelviVo;
using Messegers;

namespace VelviVo
{
    public class PopPage_VGRecommend : AbstractPage
    {
        /// <summary>
        /// Set in OnBringIn and read again in OnTapGo. It stays null when no "type" parameter was
        /// passed, which leads to the non-RTS branch.
        /// </summary>
        private string type;
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRewardsWorthTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateReceiveFreeDiamondTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public string RewardsWorthTip
        {
            get { return _privateRewardsWorthTipProperty.GetValue(); }
            set { _privateRewardsWorthTipProperty.SetValue(value, false); }
        }
        public string ReceiveFreeDiamondTip
        {
            get { return _privateReceiveFreeDiamondTipProperty.GetValue(); }
            set { _privateReceiveFreeDiamondTipProperty.SetValue(value, false); }
        }
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        public void ClickClose()
        {
            OnTapClose();
        }
        public override void OnCreate()
        {
            // The title is set once at creation, upper-cased for title style.
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("IAP_RecommendGames"));
        }
        public override void OnBringIn()
        {
            // Falls back to null when the parameter is absent.
            type = Param.TryPopGet("type", (string)null);
            if (type == "RTS")
            {
                // The RTS icon has a separate variant for the Rustore channel check.
                Icon = Dravinix.GameConfigExtensions.IsRustoreChannel() ? "TankLegionxWorldFront_RTSicon_Rustore" : "TankLegionxWorldFront_RTSicon";
                // Both branches set the same two tips, so only the icon differs between them.
                RewardsWorthTip = LanguageManager.GetValue("RewardsWorthTip", "Icon_Diamond");
                ReceiveFreeDiamondTip = LanguageManager.GetValue("ReceiveFreeDiamondTip");
                return;
            }
            Icon = "LandAirOperation_TKicon";
            RewardsWorthTip = LanguageManager.GetValue("RewardsWorthTip", "Icon_Diamond");
            ReceiveFreeDiamondTip = LanguageManager.GetValue("ReceiveFreeDiamondTip");
        }
        /// <summary>
        /// Branches on the type saved at bring-in, using the same "RTS" test as OnBringIn.
        /// </summary>
        public void OnTapGo()
        {
            if (type == "RTS")
            {
                onTapGoRTS();
                return;
            }
            onTapGoTK2();
        }

        /// <summary>
        /// Static, so it can be called without a page instance. The checks run in order and the
        /// first one that passes wins, so a build that matches several checks opens the earlier
        /// link. The final else opens the same link as the IsLenovoChannel branch.
        /// </summary>
        public static void onTapGoTK2()
        {
            if (Dravinix.GameConfigExtensions.IsAppStoreChina())
            {
                Dravinix.DravinixApplication.OpenURL("https://itunes.apple.com/cn/app/id1531290216");
            }
            else if (Dravinix.GameConfigExtensions.IsAppStoreGlobal())
            {
                Dravinix.DravinixApplication.OpenURL("https://itunes.apple.com/us/app/id1493243618");
            }
            else if (Dravinix.GameConfigExtensions.IsGooglePlay() || Dravinix.GameConfigExtensions.IsSuperJoy())
            {
                // The IsGooglePlay and IsSuperJoy checks share one link.
                Dravinix.DravinixApplication.OpenURL("https://play.google.com/store/apps/details?id=com.volvapps.tk2.google");
            }
            else if (Dravinix.GameConfigExtensions.IsAmazon())
            {
                Dravinix.DravinixApplication.OpenURL("https://www.amazon.com/dp/B083BL2HZG");
            }
            else if (Dravinix.GameConfigExtensions.IsQihooChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://m.app.so.com/detail/index?id=4563683");
            }
            else if (Dravinix.GameConfigExtensions.IsMiChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://game.xiaomi.com/game/62310643");
            }
            else if (Dravinix.GameConfigExtensions.IsHuaweiChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://appgallery.huawei.com/#/app/C102274509");
            }
            else if (Dravinix.GameConfigExtensions.IsDownjoyChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://ng.d.cn/tankezhengfeng/");
            }
            else if (Dravinix.GameConfigExtensions.IsUCChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://www.9game.cn/tkzf/");
            }
            else if (Dravinix.GameConfigExtensions.IsOppoChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://storedl.nearme.com.cn/apk/202303/08/47f6710b6deeca707e8869fcbc46b2c6.apk");
            }
            else if (Dravinix.GameConfigExtensions.IsSelvabexChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://game.selvabex.com.cn/#/detail/76359");
            }
            else if (Dravinix.GameConfigExtensions.IsYYBChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://a.app.qq.com/o/simple.jsp?pkgname=com.tencent.tmgp.tk2.x");
            }
            else if (Dravinix.GameConfigExtensions.IsMeizuChannel())
            {
                Dravinix.DravinixApplication.OpenURL("http://app.flyme.cn/games/public/detail?package_name=com.volvapps.tk2.mz");
            }
            else if (Dravinix.GameConfigExtensions.IsBaiduChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://shouji.baidu.com/detail/3992758");
            }
            else if (Dravinix.GameConfigExtensions.IsAmigoChannel())
            {
                Dravinix.DravinixApplication.OpenURL("http://game.gionee.com/Front/Game/detail/?id=18883");
            }
            else if (Dravinix.GameConfigExtensions.IsLenovoChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://www.taptap.com/app/191811");
            }
            else if (Dravinix.GameConfigExtensions.IsRustoreChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://www.rustore.ru/catalog/app/com.volvapps.tk2.ru");
            }
            else
            {
                Dravinix.DravinixApplication.OpenURL("https://www.taptap.com/app/191811");
            }
        }

        /// <summary>
        /// Only the IsAppStoreGlobal and IsRustoreChannel checks get their own links. Every other
        /// channel falls through to the default link.
        /// </summary>
        public static void onTapGoRTS()
        {
            if (Dravinix.GameConfigExtensions.IsAppStoreGlobal())
            {
                Dravinix.DravinixApplication.OpenURL("https://apps.apple.com/us/app/worldfront/id6748068530");
            }
            else if (Dravinix.GameConfigExtensions.IsRustoreChannel())
            {
                Dravinix.DravinixApplication.OpenURL("https://www.rustore.ru/catalog/app/com.volvapps.rts3d.ru");
            }
            else
            {
                Dravinix.DravinixApplication.OpenURL("https://play.google.com/store/apps/details?id=com.dortarix.grandwarfare.google");
            }
        }
    }
}
