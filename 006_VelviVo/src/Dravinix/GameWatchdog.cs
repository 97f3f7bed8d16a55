/*
 * Holds level-up notices and profile-refresh requests in SGData until a caller acts on them. On a
 * level change the new level is stored and its key broadcast; while the tutorial runs, that step
 * waits in Invoker until the tutorial stops. SeekEvent_PlayerUpgrade then broadcasts "UserLevelUp"
 * and shows the level-up page. A refresh request is acted on at once when a Han or Level2_Airbase
 * singleton exists; otherwise it waits for a later SeekEvent_RequestUpdateUserProfile call.
 */
using UnityEngine;

namespace Dravinix
{
    public static class GameWatchdog
    {
        static string EventKey_PlayerUpgrade = "GWE_PlayerUpgrade";
        static string EventKey_RequestUpdateUserProfile = "GWE_UpdateUserProfile";
        private static int _userLevelBeforeUpgrade = 0;
        private static int _userMedalBeforeAdd;
        static int DelayInvokeGroup = 9006;
        static GameWatchdog()
        {
            UserProfile.OnLevelChanged += PutEvent_PlayerUpgrade;
        }

        public static int UserLevelBeforeUpgrade
        {
            get
            {
                // Reads as at least 1, even when never set or set to 0.
                return Mathf.Max(_userLevelBeforeUpgrade, 1);
            }
            set
            {
                _userLevelBeforeUpgrade = value;
            }
        }

        public static void PutEvent_PlayerUpgrade(int level)
        {
            if (TutorialMgr.Inst.IsWork)
            {
                // The lambda captures level, so the deferred handler uses the level given at the
                // time of the change.
                Invoker.Inst.InvokeEventWhile(() => PlayerUpgradeHandler(level), () => !TutorialMgr.Inst.IsWork, GameWatchdog.DelayInvokeGroup);
            }
            else
            {
                PlayerUpgradeHandler(level);
            }
        }

        private static void PlayerUpgradeHandler(int level)
        {
            SGData.Put(EventKey_PlayerUpgrade, level);
            Messenger.Broadcast(EventKey_PlayerUpgrade);
        }

        public static void SeekEvent_PlayerUpgrade()
        {
            if (SGData.HasKey(EventKey_PlayerUpgrade))
            {
                int lvNew = SGData.PopInt(EventKey_PlayerUpgrade, Singleton<UserProfile>.Inst.Level);
                Messenger<int>.Broadcast("UserLevelUp", lvNew);

                var param = new PageParam();
                param["level"] = lvNew;
                VelviVo.PageMgr.ShowTipPage("PopPage_LevelUpPage", param); 
            }
        }
        public static void PutEvent_RequestUpdateUserProfile()
        {
            SGData.Put(EventKey_RequestUpdateUserProfile, true);
            SGData.Pop("WaitServerResponse");
            if (MonoSingleton<Han>.Exist() || MonoSingleton<Level2_Airbase>.Exist())
            {
                SeekEvent_RequestUpdateUserProfile();
            }
        }



        /// <summary>
        /// Returns true only when a stored request was found and a profile update was requested.
        /// </summary>
        public static bool SeekEvent_RequestUpdateUserProfile()
        {
            if (SGData.HasKey(EventKey_RequestUpdateUserProfile))
            {
                SGData.Pop(EventKey_RequestUpdateUserProfile);
                ProfileUtils.RequestUpdateUserProfile();

                return true;
            }
            return false;

        }
    }
}
