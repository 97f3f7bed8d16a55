/*
 * Shows the user agreement popup and blocks startup until the player accepts. Show selects
 * Simplified Chinese or English and installs a static link handler that opens read-only popups for
 * three link names. It then loads the channel-specific text when that asset location is valid, or
 * the generic text otherwise. Its agree callback sets LanviRo.UserAgreementMgr.UserAgreed.
 * CheckUserAgreement runs Show only when that flag is false and then awaits the flag.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.LanviRo;

namespace Dravinix { 
    public static class UserAgreementMgr { 
        public static async UniTask Show() {
            var systemLanguage = LanguageManager.CurrentLanguage;
            // Every language other than Simplified Chinese falls back to English, so every asset
            // name starts with one of those two enum names.
            if (systemLanguage != SystemLanguage.ChineseSimplified)
                systemLanguage = SystemLanguage.English;
            // The handler is a static field, so each call to Show replaces the previous handler.
            LanviRoPopupAgreement.OnClickLinkFallback = async (clickArgs, text) => 
            {
                if (clickArgs == "agreement") {
                    LanviRoPopupAgreement popRefuse = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
                    // ToLower applies only to the literal, so English yields "English_agreement".
                    string assetName = systemLanguage + "_Agreement".ToLower();
                    popRefuse.ShowText(AgreementType.UseAgreement, LanguageManager.GetValue("用户协议"), Loader.LoadAsset<TextAsset>(assetName).text);
                    popRefuse.ConfirmBtnText.text = LanguageManager.GetValue("Confirm");
                    popRefuse.SetupIcon(systemLanguage);
                    popRefuse.ShowAgreeBtns(false);
                } else if (clickArgs == "privacy") {
                    LanviRoPopupAgreement popRefuse = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
                    string assetName = systemLanguage + "_Privacy".ToLower();
                    popRefuse.ShowText(AgreementType.Privacy,  LanguageManager.GetValue("隐私政策"), Loader.LoadAsset<TextAsset>(assetName).text);
                    popRefuse.ConfirmBtnText.text = LanguageManager.GetValue("Confirm");
                    popRefuse.SetupIcon(systemLanguage);
                    popRefuse.ShowAgreeBtns(false);
                } else if (clickArgs == "mi") {
                    LanviRoPopupAgreement popRefuse = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
                    var miText = Loader.LoadAsset<TextAsset>("ChineseSimplified_privacy_mi").text;
                    popRefuse.ShowText(AgreementType.Privacy, "小米游戏服务隐私政策", miText);
                    popRefuse.ConfirmBtnText.text = LanguageManager.GetValue("Confirm");
                    popRefuse.SetupIcon(systemLanguage);
                    popRefuse.ShowAgreeBtns(false);
                }
            };
            // For example "ChineseSimplified_common_" followed by the channel id. It falls back to
            // "ChineseSimplified_common" when YooAsset reports the location as invalid.
            var path = systemLanguage + "_" + "Common".ToLower() + "_" + GameFramework.GameConfig.ChannelId;
            if (!YooAsset.YooAssets.CheckLocationValid(path))
                path = systemLanguage + "_" + "Common".ToLower();
            
            var bundle = Loader.LoadAsset<TextAsset>(path);
            var userGuideContent = bundle.text;
            var pop = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
            pop.ShowText(AgreementType.Agreement, LanguageManager.GetValue("CommonUserGuideTitle"),userGuideContent);
            pop.AgreeBtnText.text = LanguageManager.GetValue("Agree");
            pop.DisagreeBtnText.text = LanguageManager.GetValue("Refuse");
            pop.ConfirmBtnText.text = LanguageManager.GetValue("Confirm");
            pop.SetupIcon(systemLanguage);
            // Only these three agreement types set the flag; any other type leaves it unchanged.
            pop.OnTapAgreeCallback = agreementType =>
            {
                if(agreementType == AgreementType.UseAgreement || agreementType == AgreementType.Privacy|| agreementType == AgreementType.Agreement)
                {
                    Serilog.Log.Information("用户同意协议,保存状态");
                    LanviRo.UserAgreementMgr.UserAgreed = true;
                }
            };
        }


        public static async UniTask CheckUserAgreement() {
            // WaitUntil checks the flag every frame, so the caller's await finishes only after an
            // agree tap sets UserAgreed.
            if (!LanviRo.UserAgreementMgr.UserAgreed) {
                await Show();
                await UniTask.WaitUntil(()=> LanviRo.UserAgreementMgr.UserAgreed);
            }
        }
    }
}
