/*
 * Static helpers shared across the game: scene loading through the "Level3" scene, logout and
 * account switching, a camera-view test, phone-number matching, the account-binding rule, random
 * strings, quitting, and URL encoding. The scene loaders store the target in
 * ClientData.NextScene2LoadName and load "Level3", which then uses that target.
 */
using Photon;
using Photon.Pun;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Dravinix.LanviRo;
using Dravinix.Realtime;
using Dravinix.RichDebug;
using Dravinix.OneSDK;

namespace Dravinix
{
    public static class Utils
	{
        /// <summary>
		/// 加载场景
		/// </summary>
		public static void LoadLevel(string levelName)
		{
            // Time is resumed first so the load is not stuck behind paused game time.
            TimeEx.ResumeTime();
			ClientData.LastScene = null;
			ClientData.NextScene2LoadName = levelName;
            // LastScene is cleared and the load is not awaited, so the method returns before the
            // scene changes.
            Loader.LoadSceneAsync("Level3");
		}

        public static async void LoadLevel(string lastLevel, string levelName)
		{
            TimeEx.ResumeTime();
            // Unlike the single-argument overload, this one records the scene being left.
            ClientData.LastScene = lastLevel;
			ClientData.NextScene2LoadName = levelName;
			//先Stop全部正在播放的声音再加载场景，避免loading页面有音效切
			UnitsAudioHelper.StopAllClips();
			//UI类型的音频需要单独停止播放，因为UI类型不会随场景释放
			UnitsAudioHelper.StopCurrentUIClip();
			await Loader.LoadSceneAsync("Level3");
        }

        /// <summary>
        /// 加载进度过高
        /// </summary>
        public static void LoadToLevel1()
        {
            TimeEx.ResumeTime();
            Loader.LoadSceneAsync("Level1");
        }

        /// <summary>
		/// 切换账号
		/// </summary>
		public static void SwitchAccount()
		{
            // 抖音渠道要重置用户协议
            if(GameConfigExtensions.IsDouyinChannel())LanviRo.UserAgreementMgr.LoginAgreed = false;
            // Account switching clears the saved session. A plain Logout keeps it by default.
            Logout(clearSavedSession: true);
		}

        /// <summary>
        /// 退出登录
        /// </summary>
        public static void Logout(bool clearSavedSession = false)
		{
            RichDebug.Debug.Log("Logout", Color.red);
            AppSettings.AutoRotateScreen();
            // Removes every object tagged DestroyWhenLogout.
            foreach (var gameObject in GameObject.FindGameObjectsWithTag("DestroyWhenLogout"))
            {
                Object.Destroy(gameObject);
            }

            // Each optional manager is shut down only if it currently exists.
            if (RealtimeMgr.Exist())
            {
                RealtimeMgr.Inst.LogOut();
            }

            if (IMMgr.Exist())
            {
                IMMgr.Inst.Logout();
            }

            if (OnlineStateMgr.Exist())
                OnlineStateMgr.Inst.Clear();

            if (ChatRoomMsgMgr.Exist())
            {
                ChatRoomMsgMgr.Inst.Clear();
            }
            
            SignatureFactoryMgr.Inst.Logout();
            Invoker.Clear();
            SGData.ClearAll();
            TempData.Clear();

            if (KVRepLite.Exist())
            {
                KVRepLite.Inst.Clear();
            }

            AchievementProfile.UnloadAchievementCache();

            LanguageManager.Inst.LoadLanguage();

            // The user profile is reset before the configs are unloaded and the SDK account logs
            // out.
            UserProfile.Inst.Reset();

            CfgDataCollection.UnloadAll();

            if (GameRoomMgr.Exist())
                GameRoomMgr.Inst.Reset();

            OneSDKAccountMgr.Logout(clearSavedSession);

            // Photon is disconnected only while it is connected.
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
            }

            if (OnlineTimeCheckerMgr.Exist())
                OnlineTimeCheckerMgr.Inst.SelfDestroy();

			// Removes all tweens, so none keep running against destroyed objects.
			DG.Tweening.DOTween.Clear();

            // Level2与Level2_Airbase不能直接切, 需要进入Level1再进Level2
            LevelManager.LoadToLevel1();
		}

        /// <summary>
		/// 判断一个世界坐标位置的对象是否出现在摄像机视野范围内
		/// </summary>
		public static bool IsObjInCameraView(Vector3 position, Camera cam)
        {
            // Returns false for a null camera.
            if (cam == null) return false;
            // 获取对象在屏幕坐标系的viewport坐标
            var v = cam.WorldToViewportPoint(position);
            // 大于0小于1表示在摄像机视野范围内
            if (v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1 && v.z > 0 && v.z < cam.farClipPlane)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否是合法手机号
        /// </summary>
        /// <returns></returns>
        public static bool IsPhoneNumber(string phoneNumber)
        {
            return RegexPools.PhoneNumberRegex.IsMatch(phoneNumber);
        }

        /// <summary>
        /// 判断是否需要强制绑定
        /// </summary>
        public static bool NeedBindAccount()
        {
            // No binding is needed if the account is already bound, either locally by its hashed
            // user id or according to the server profile.
            if (AccountLoginTypeMgr.IsAccoutBinded(Identifys.UserIdMd5))
            {
                return false;
            }
            if (ProfileMgr.GameEtcProfile.HasBindAccount)
            {
                return false;
            }

            var logTpye = AccountLoginTypeMgr.GetLoginType();
            // With a known login type, the result follows the server's binding switch. With no
            // login type, it depends only on the listed platforms.
            if (logTpye != AccountLoginType.NONE)
            {
                return ProfileMgr.GameFunctionProfile.IsAccountBindingOpen();
            }
            return GameFramework.GameConfig.Platform == GameFramework.Platform.TALKINGDATA 
                || GameFramework.GameConfig.Platform == GameFramework.Platform.WEIXIN 
                || GameFramework.GameConfig.Platform == GameFramework.Platform.PENGYOU
                || GameFramework.GameConfig.Platform == GameFramework.Platform.PENGYOU_APPLESTORE_IOS;
        }

        /// <summary>
        /// 生成随机值 fingerGestures
        /// </summary>
        public static string GetRandomString(int count)
        {
            int value;
            string res = string.Empty;
            System.Random rd = new System.Random();
            for (int i = 0; i < count; i++)
            {
                value = rd.Next();
                // rd.Next() is never negative, so value falls in 0..35.
                value %= 36;
                if (value < 10)
                {
                    // Values 0 to 9 map to the characters '0' to '9'. For example, 7 + 48 = 55
                    // gives '7'.
                    value += 48;
                }
                else
                {
                    // Values 10 to 35 map to 'A' to 'Z'. For example, 11 + 55 = 66 gives 'B', and
                    // 35 + 55 = 90 gives 'Z'.
                    value += 55;
                }
                res += ((char)value).ToString();
            }
            return res;
        }

		public static void QuitGame()
		{
            Application.Quit();
		}
		
		/// <summary>
		/// 正常converter只会对非ascii字符urlencode, 这里全部编码
		/// </summary>
		/// <returns></returns>
		public static string UrlEncode (string data)
		{
			// Uri.EscapeDataString percent-encodes reserved characters too, so for example a space
			// becomes %20 and "/" becomes %2F.
			return Uri.EscapeDataString(data);
		}
	}
}
