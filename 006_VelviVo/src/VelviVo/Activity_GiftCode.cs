/*
 * Lets the player type a gift code and exchange it. OnCreate sets the description once, chosen by
 * channel and then region. Code is bound to the input and is cleared both on dismiss and right
 * after each exchange request. OnTapExchange runs two local checks, sends the request, and shows a
 * localized tip if the reply carries an error code.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class Activity_GiftCode : AbstractPage
    {
        public string Des
        {
            get
            {
                return this._privateDesProperty.GetValue();
            }
            set
            {
                this._privateDesProperty.SetValue(value, false);
            }
        }

        public string Code
        {
            get
            {
                return this._privateCodeProperty.GetValue();
            }
            set
            {
                this._privateCodeProperty.SetValue(value, false);
            }
        }

        public override void OnCreate()
        {
            Des = GetDes();
        }

        public override void OnBringIn()
        {

        }

        public override void OnDismiss(bool destroyed)
        {
            Code = string.Empty;
            base.OnDismiss(destroyed);
        }

        public void OnTapExchange()
        {
            // An empty or whitespace-only code shows the tip for this localization key and sends
            // nothing.
            if (Code.IsNullOrWhiteSpace())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("-32059"), Color.red);
                return;
            }
            // A profile-side check that runs before any request is sent. A failure shows a
            // different tip.
            if (!ProfileMgr.GiftCodeExchangeProfile.CanDoExchange(Code))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("-32061"), Color.red);
                return;
            }
            ProfileMgr.GiftCodeExchangeProfile.ExchangeGiftCode(Code).OnRequestSuccess(t => {
                // The reply's "EP_GCReward" entry is read as a dictionary. Only an "errorcode"
                // inside it shows a tip, using that code's string as the localization key. A reply
                // without one shows nothing here.
                if (t.ContainsKey("EP_GCReward"))
                {
                    var resultDict = t["EP_GCReward"] as System.Collections.Generic.Dictionary<string, object>;
                    if (resultDict != null && resultDict.ContainsKey("errorcode"))
                    {
                        var errCodeStr = resultDict["errorcode"].ToString();
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue(errCodeStr), Color.red);
                    }
                }
            });
            // Cleared right after sending, before the reply arrives. The callback does not read
            // Code.
            Code = string.Empty;
        }

        private static string GetDes()
        {
            // The channel check runs first, so it takes priority over the region check.
            if (GameConfigExtensions.IsSuperJoyChannel())
            {
                return LanguageManager.GetValue("GiftTip_OverG");
            }
            if(Dravinix.GameFramework.GameConfig.Region == Dravinix.GameFramework.ServerRegion.Global)
                return LanguageManager.GetValue("GiftTip_Global");
            return LanguageManager.GetValue("GiftTip");
        }
		
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateCodeProperty = new UIBinding.Property<string>();
    }
}
