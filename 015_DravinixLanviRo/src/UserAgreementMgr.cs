/*
 * Keeps the user's consent to the agreement in DravinixPlayerPrefs. The consent key carries a
 * stamp cut from the agreement asset's path, so a new stamp makes UserAgreed read false until
 * consent is given again. Reading UserAgreed refreshes that stamp and, when the result is false,
 * also clears LoginAgreed.
 */
using System.Linq;
using UnityEngine.Scripting;
using YooAsset;

namespace Dravinix.LanviRo
{
    [Preserve]
    public static class UserAgreementMgr
    {
        private const string AgreedAgreement = "AgreedAgreement";

        public static string UpdateTime { get; private set; }

        /// <summary>
        /// Until the getter has run, UpdateTime is null and the key is the bare name, so setting
        /// the value first writes only that one key.
        /// </summary>
        private static string Key =>
            string.IsNullOrWhiteSpace(UpdateTime) ? AgreedAgreement : "AgreedAgreement_" + UpdateTime;

        /// <summary>
        /// 判断用户在注册前是否已阅读使用用户协议和隐私权政策
        /// </summary>
        public static bool UserAgreed
        {
            get
            {
                {
                    // 获取最新的协议更新时间
                    UpdateTime = YooAssets.GetAssetInfos("agreement_privacy").First().AssetPath.Substring(17, 8);
                    var result = DravinixPlayerPrefs.GetInt(Key, 0) != 0 && DravinixPlayerPrefs.GetInt(AgreedAgreement, 0) != 0;
                    if (result == false)
                    {
                        LoginAgreed = false;
                    }

                    return result;
                }
            }
            set
            {
                DravinixPlayerPrefs.SetInt(Key, value ? 1 : 0);
                DravinixPlayerPrefs.SetInt(AgreedAgreement, value ? 1 : 0);
                DravinixPlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 登录执行弹出协议 点击登录才生效
        /// </summary>
        public static bool LoginAgreed
        {
            // True without any stored flag whenever the login agreement is not shown.
            get => !LanviRoMgr.AgreementVisibleOnLogin || DravinixPlayerPrefs.GetInt("LoginAgreed", 0) == 1;
            set
            {
                DravinixPlayerPrefs.SetInt("LoginAgreed", value ? 1 : 0);
                DravinixPlayerPrefs.Save();
            }
        }
    }
}
