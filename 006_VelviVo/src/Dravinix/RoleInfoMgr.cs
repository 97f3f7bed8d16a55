/*
 * Sends the current player's role snapshot (ids, name, level, creation time, gold and diamond) to
 * the SDK layer, at most once per sixty seconds of game time. A persistent singleton keeps the
 * last submit time. Each call checks that throttle first. If the player is logged in, it builds a
 * RoleInfo and awaits OneSDKMgr's submission. Then, if a login account type is set, it builds a
 * second SDKRoleInfo record and hands it to OneSDKBinding without waiting.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.GameFramework;
using Dravinix.OneSDK;
using Dravinix.Realtime;
using Dravinix.LanviRo;

namespace Dravinix
{
    public class RoleInfoMgr : MonoSingletonAC<RoleInfoMgr>
    {
        private const float SubmitInterval = 60.0f;
        /// <summary>
        /// Starting at minus the interval lets the first call pass the throttle: at Time.time 0, 0
        /// - (-60) = 60, which is not below 60.
        /// </summary>
        private float _lastSubmitTime = -SubmitInterval;

        /// <summary>
        /// Returns nothing awaitable, so callers cannot wait for either submission to finish.
        /// </summary>
        public async void SubmitRoleInfo()
        {
            // Example: with the last submit at 100 s, a call at 130 s gives 30 < 60 and returns
            // early.
            if (UnityEngine.Time.time - _lastSubmitTime < SubmitInterval)
                return;

            // The time is recorded before the login check, so a call made while logged out still
            // starts a new interval.
            _lastSubmitTime = UnityEngine.Time.time;
            if (OneSDKAccountMgr.IsLogin)
            {
                // CreateAt is parsed, shifted back eight hours, converted to a Unix timestamp and
                // truncated to long; both records reuse this value.
                var createTime = (long)TimeManager.GetUnixTimeStamp(DateTime.Parse(Singleton<UserProfile>.Inst.CreateAt).AddHours(-8));
                var roleInfo = new RoleInfo()
                {
                    RoleId = Identifys.UserId,
                    PlayerId = Singleton<UserProfile>.Inst.PlayerId.ToString(),
                    RoleName = Singleton<UserProfile>.Inst.UserAlias,
                    ServerId = GameConfig.ServerId,
                    Version = GameConfig.Version,
                    ChannelId = GameConfig.ChannelId,
                    CreateTime = createTime.ToString(),
                    RoleLevel = Singleton<UserProfile>.Inst.Level.ToString(),
                    Balance = new List<RoleBalanceInfo>()
                    {
                        new RoleBalanceInfo()
                        {
                            // These balance ids match the Ext dictionary keys in the second
                            // record.
                            BalanceId = "gold",
                            Balance = Singleton<UserProfile>.Inst.Gold.ToString(),
                        },
                        new RoleBalanceInfo()
                        {
                            BalanceId = "diamond",
                            Balance = Singleton<UserProfile>.Inst.Diamond.ToString()
                        }
                    }
                };

                // The second submission starts only after this one completes.
                await OneSDKMgr.Inst.SubmitRoleInfo(roleInfo);
                // LoginAccountType is nullable, and its value is passed to SubmitExtraData.
                if (OneSDKAccountMgr.LoginAccountType != null)
                {
                    var sdkRoleInfo = new SDKRoleInfo()
                    {
                        RoleId = roleInfo.RoleId,
                        RoleName = roleInfo.RoleName,
                        RoleLevel = Singleton<UserProfile>.Inst.Level,
                        ServerId = GameConfig.ServerId,
                        ServerName = LocalizeUtils.GetServerName(GameConfig.ServerId),
                        CreateTime = createTime,
                        Ext = new Dictionary<string, string>()
                        {
                            { "gold", Singleton<UserProfile>.Inst.Gold.ToString() },
                            { "diamond", Singleton<UserProfile>.Inst.Diamond.ToString() },
                        }
                    };
                    // Only for this channel id are the saved credential's account id and a fixed
                    // key attached.
                    if (GameConfig.ChannelId == "huawei")
                    {
                        sdkRoleInfo.SdkAccountId = OneSDKAccountMgr.GetSavedLoginCredential().AccountId;
                        sdkRoleInfo.SdkAccountKey = "unionId";
                    }
                    // Forget() discards the task, so the method returns without waiting for this
                    // call.
                    OneSDKBinding.SubmitExtraData(sdkRoleInfo, OneSDKAccountMgr.LoginAccountType.Value).Forget();
                }
            }
        }

        protected override void Construct()
        {
            name = GetType().ToString();
            // Keeps the manager and its throttle time across scene loads.
            DontDestroyOnLoad(gameObject);
            gameObject.tag = "DestroyWhenLogout";
        }

        protected override void Release()
        {
        }
    }
}
