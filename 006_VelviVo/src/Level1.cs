/*
 * Drives the login scene from startup to the first gameplay scene. Construct creates missing
 * singletons and the OneSDKMgr object and wires callbacks. Start waits for SDK initialisation,
 * initialises LanviRoMgr and logs in silently; a successful login leads through
 * AccountLoginSuccess and ShowSelectServerPage to Enter, whose Login request, once answered,
 * starts the LoginSuccess coroutine. LoginSuccess connects realtime, applies server config and
 * Photon auth, then chains three pending-session checks; only if all three report false does Next
 * load the next scene or start the tutorial. The _loadingPage field is shared along this path and
 * is only assigned in Enter.
 */
#define USE_TALKINGDATA

using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelviVo;
using Random = UnityEngine.Random;
using Dravinix;
using Photon;
using Dravinix.LanviRo;
using Dravinix.OneSDK;
using Cysharp.Threading.Tasks;
using GA;
using Utils = Dravinix.Utils;

/// <summary>
/// Scene-level singleton whose prefab fields are instantiated only when no matching instance
/// already exists.
/// </summary>
public class Level1 : MonoSingleton<Level1>
{
    public AudioManager AudioManager;
    public PhotonPlugin PhotonPrefab;
    public Dravinix.Realtime.RealtimeMgr RealtimeMgrPrefab;

    /// <summary>
    /// When false, LoadServerConfig still clears server config data but ignores any ConfigData in
    /// the login reply.
    /// </summary>
    public bool AllowLoadServerConfig = true;

    /// <summary>
    /// Assigned in Enter; Login, LoginSuccess and Next dereference it, so they must not run before
    /// Enter.
    /// </summary>
    private LoadingPage _loadingPage;

    /// <summary>
    /// Optional; when unset, PageMgr.UIParent keeps whatever value it already had.
    /// </summary>
    public Transform UIParent;

    /// <summary>
    /// Runs the setup steps in order: singletons first, then the SDK object, then the callbacks and
    /// config reads in Init.
    /// </summary>
    protected override void Construct()
    {
        Debug.Log("进入 " + GetType().Name);

        Dravinix.Logic.HotupdateEntry.Init();

        // 设置存储界面的父级
        if (UIParent != null)
        {
            PageMgr.UIParent = UIParent;
        }

        // 初始化单例
        InitSingleton();

        CheckOneSDK();

        // The scheduled server check is stopped here and restarted in Start only after the SDK has
        // initialised.
        MonoSingletonAC<ServerStateChecker>.Inst.StopScheduleCheck();
        TimeEx.ResumeTime();

        FilterWordManager.Init();
        FPSController.SetUp();
        Init();
    }

    /// <summary>
    /// 检查创建OneSDK物体
    /// </summary>
    private void CheckOneSDK()
    {
        // The Exist guard stops a second instance from being created when this scene is entered
        // again.
        if (!Dravinix.OneSDK.OneSDKMgr.Exist())
        {
            var gameObject = Instantiate(Loader.GameObjectLoader("OneSDKMgr"));
            gameObject.AddComponent<DontDestroy>();
        }
    }

    private void Init()
    {
        // Hands AsyncRPCHelper the callbacks it uses for data import, the disconnect page, tips
        // and input toggling.
        AsyncRPCHelper.Init(ProfileMgr.ImportGameData, PageHepler.ShowDisconnectPage, MonoSingletonAC<TipsMgr>.Inst.Create, PageHepler.SetInputEnabled);
        UserProfile.Init();

        TimeManager.InitServerTimezoneOffsetSeconds((float)CfgDataCollection.GetAppCfgData().ServerTimezoneOffsetSeconds);

        // The lambda is evaluated on every call, so it reflects which pages are active at that
        // moment rather than at setup.
        BGMController.CanPlayBirdSound = () => PageMgr.IsPageActive("MainPage") || PageMgr.IsPageActive("CloseUpPage");
    }

    /// <summary>
    /// 初始化单例
    /// </summary>
    private void InitSingleton()
    {
        // Each Exist check keeps this method repeatable without creating duplicate managers.
        if (!MonoSingleton<AudioManager>.Exist())
        {
            Instantiate(AudioManager);
        }

        if (!MonoSingleton<TimeManager>.Exist())
        {
            // Passing the component type to the GameObject constructor adds that component as the
            // object is created.
            new GameObject("TimeManager", new Type[] { typeof(TimeManager) });
        }

        if (!MonoSingleton<GameEnv>.Exist())
        {
            new GameObject("GameEnv", new Type[] { typeof(GameEnv) });
        }

        if (!MonoSingleton<PoolManager>.Exist())
        {
            new GameObject("PoolManager", new Type[] { typeof(PoolManager) });
        }
    }

    #region Level1

    /// <summary>
    /// async void, so an exception here cannot be awaited or caught by a caller; UniTask.WaitUntil
    /// polls once per frame until SDKInit.Inited is true.
    /// </summary>
    private async void Start()
    {
        await UniTask.WaitUntil(() => SDKInit.Inited);

        // debuggable and isChinaVersion hold the same value; isDeveloper is true outside the China
        // version, and on Android even inside it.
        bool debuggable = GameConfigExtensions.IsChinaVersion();
        bool isDeveloper = (!GameConfigExtensions.IsChinaVersion() || Dravinix.GameFramework.GameConfig.Platform == Dravinix.GameFramework.Platform.Android);
        bool isChinaVersion = GameConfigExtensions.IsChinaVersion();
        await LanviRoMgr.Init(Dravinix.GameFramework.GameConfig.GameSymbol, Dravinix.GameFramework.GameConfig.ChannelId, debuggable, isDeveloper, isChinaVersion,
                Identifys.DeviceId, LanguageManager.CurrentLanguage,
                null,
                null,
            null, callback =>
            {
                // Only the "Logout" action is handled; every other callback action is ignored.
                if (callback.Action == "Logout")
                {
                    Utils.Logout(true);
                }
            });
        // 检测服务器是否可用
        MonoSingletonAC<ServerStateChecker>.Inst.StartScheduleCheck();

        // 自动登录
        LanviRoMgr.LoginSilent(loginResult => { AccountLoginSuccess(loginResult.Data); });

    }

    // 账户登录回调
    private void AccountLoginSuccess(LoginData loginData)
    {
        // RoleState 2 shows a dialog instead of continuing; the token is stored only after
        // CancelDeleteRoleData succeeds, and the return keeps the normal path from also running.
        if (loginData.RoleState == 2)
        {
            DialogPage.Show("Tip", "RevokeDeleteAccountConfirmMsg", null, "QuitGame", Utils.QuitGame, "Login", async () =>
           {
               var result = await OneSDKMgr.Inst.CancelDeleteRoleData(loginData.RoleId);
               if (result.Successful)
               {
                   Identifys.SetUserToken(loginData.UserToken, loginData.RoleId);
                   ShowSelectServerPage();
               }
               else
               {
                   MonoSingletonAC<TipsMgr>.Inst.Create("RevokeDeleteAccountFailed");
               }
           }, false, false, null, "H_BTN_Red_S");
            return;
        }

        // The token must be set before the server page, since Enter and the login request follow
        // from it.
        Identifys.SetUserToken(loginData.UserToken, loginData.RoleId);

        ShowSelectServerPage();
    }

    // 如果选中的服务器为空，且可用的服务器多于一个时，自动选择服务器，然后显示服务器界面
    private async void ShowSelectServerPage()
    {
        // Auto-selection runs only while no server is chosen, and only pings when more than one
        // non-test server has a ping address.
        if (string.IsNullOrWhiteSpace(ServerConfig.SelectedServer))
        {
            if (ServerConfig.ServerUrls.Values.Count(t => !t.IsTest && t.PingAddress != null) > 1)
            {
                await ServerConfig.PingServers(ServerConfig.ServerUrls.Values.Where(t => !t.IsTest && t.PingAddress != null).ToList());
                // Example: three pingable servers with role info on exactly one picks that one;
                // with role info on none or two, the non-test server with the lowest PingValue is
                // chosen, including servers that have no ping address.
                if (ServerConfig.ServerUrls.Values.Count(t => !t.IsTest && OneSDKAccountMgr.HasRoleInfo(t.Id)) == 1)
                {
                    ServerConfig.SelectedServer = ServerConfig.ServerUrls.Values.FirstOrDefault(t => !t.IsTest && OneSDKAccountMgr.HasRoleInfo(t.Id))?.Id;
                }
                else
                {
                    ServerConfig.SelectedServer = ServerConfig.ServerUrls.Values.Where(t => !t.IsTest).OrderBy(t => t.PingValue).FirstOrDefault()?.Id;
                }
            }
        }
        // StartAction is wired only when the shown page really is a SelectServerPage.
        if (PageMgr.ShowBasePage("SelectServerPage") is SelectServerPage page)
        {
            page.StartAction = Enter;
        }
    }

    // 进入
    private void Enter()
    {
        // The direct cast throws if the page returned is not a LoadingPage.
        _loadingPage = (LoadingPage)PageMgr.ShowBasePage("LoadingPage");
        _loadingPage.LoadingTip = (string)MonoSingletonAC<TempData>.Inst.Pop("LoadingTip");
        _loadingPage.SetLoadingProgress(0f, 0.7f, Random.Range(0.2f, 0.5f));
        // Local data is cleared before the login request so data from an earlier account is not
        // mixed into the new session.
        ResetLocalData();
        Login();
    }

    // 重置本地数据
    private void ResetLocalData()
    {
        ProfileMgr.UnloadAll();
        if (MonoSingletonAC<TutorialMgr>.Exist())
        {
            MonoSingletonAC<TutorialMgr>.Inst.ResetData();
        }

        if (Singleton<UserProfile>.Exist())
        {
            Singleton<UserProfile>.Inst.Reset();
        }
        LocalUserProfile.ClearKeyCaches();
    }

    // 登录主程序
    private void Login()
    {
        // Also reached from the error dialog's retry, which resumes progress that the failure
        // branch stopped.
        _loadingPage.ResumeLoadProgress();
        var language = (int)LanguageManager.CurrentLanguage;
        // Offset in whole seconds, e.g. UTC+8 gives 28800; Ceiling absorbs the tiny gap from
        // reading Now and UtcNow separately.
        int zone = (int)Math.Ceiling((DateTime.Now - DateTime.UtcNow).TotalSeconds);
        var paramDict = new Dictionary<string, object>()
        {
            { "platform", Dravinix.GameFramework.GameConfig.Platform},
            { "channel", Dravinix.GameFramework.GameConfig.ChannelId},
            { "version", Dravinix.GameFramework.GameConfig.Version },
            { "cfgVersion", CfgUpdateMgr.BasicCfgVersionCode },
            { "versionCode", 0 },
            { "language", language },
            { "zone", zone },
            { "session", OneSDKAccountMgr.Session },
        };
        AsyncJsonRPC.Request("Login", paramDict, Identifys.DeviceId).OnRequestCompleted(async t =>
        {
            // On success the reply's ServerRegion must name an enum member, or Enum.Parse throws
            // before LoginSuccess starts.
            if (t.Success)
            {
                // 保存是否为国际版
                Dravinix.GameFramework.GameConfig.ServerRegion = Enum.Parse<Dravinix.GameFramework.ServerRegion>(t["ServerRegion"].ToString());
                StartCoroutine(LoginSuccess(t));
            }
            else
            {
                // Code -50901 shows a dialog whose only action quits the game.
                if (t.Code == -50901)
                {
                    AntiAddictionConfirmPage.Show("Tip", "UnderageOverGameMsg", "HaveRest", Utils.QuitGame, false);
                }
                else if (t.Code == -50906)
                {
                    // Code -50906 offers the real-name popup, and a successful verification there
                    // logs out.
                    var page = await LanviRoBasePage.ShowPop<LanviRoMessageBox>();
                    page.Show(LanguageManager.GetValue("Tip"), LanguageManager.GetValue("UnverifiedTip"), true);
                    page.SetButtonText(LanguageManager.GetValue("ToVerify"));
                    page.OnActionOk = async () =>
                    {
                        var realNamePage = await LanviRoBasePage.ShowPop<LanviRoPopupRealName>();
                        realNamePage.RealNameVerifiedSuccess = () => Utils.Logout(false);
                    };
                }
                else
                {
                    // Any other code shows the error text; OK calls Login again, rebuilding the
                    // parameters.
                    DialogPage.Show("Tip", t.Code.GetRequestResult(t.ErrorMsg), null, "OK", Login);
                }
                // Every failure branch stops the progress bar.
                _loadingPage.StopLoadProgress();
            }
        });
    }

    private IEnumerator LoginSuccess(JsonRPCResult jsonRPCResult)
    {
        // A zero player id aborts the sequence with the loading page still shown.
        if (Singleton<UserProfile>.Inst.id == 0)
        {
            DialogPage.Show("错误", "玩家id为0");
            yield break;
        }

        ProfileMgr.LocalSettings.Reload();
        Debug.Log("LoginSuccess : " + Singleton<UserProfile>.Inst.id);

        // The settings upgrade runs only when an old version is recorded and it is earlier than
        // 2.7.0.
        if (!string.IsNullOrEmpty(AppSettings.OldVersion) && Dravinix.GameFramework.Utils.BeforeVersion(AppSettings.OldVersion, "2.7.0"))
        {
            ProfileMgr.LocalSettings.VersionUpgrade();
        }

        // Progress is paused for the whole anti-addiction check and resumed afterwards.
        _loadingPage.StopLoadProgress();
        yield return StartCoroutine(MonoSingletonAC<AntiAddictionMgr>.Inst.Check());
        _loadingPage.ResumeLoadProgress();

        ProfileMgr.LocalUserProfile.ImportLocalUserData();

        MonoSingletonAC<RoleInfoMgr>.Inst.SubmitRoleInfo();

        // Blocks until realtime login succeeds, which can wait indefinitely after a timeout.
        yield return LoadRealtime(jsonRPCResult);

        LoadServerConfig(jsonRPCResult);

        OnRegister();

        GameAnalysis.Login();

        HashCodeMgr.Reset();

        MonoSingletonAC<GameRoomMgr>.Inst.Reset();
        LoadPhotonPlugin();

        // Each check runs only when the previous one reported false, and Next starts only if all
        // three did; the coroutine does not wait for this chain.
        Dravinix.Realtime.TBGroupMgr.CheckGroup().OnCommandCompleted(t1 =>
        {
            if (!t1)
            {
                Dravinix.Realtime.CLGroupMgr.CheckGroup().OnCommandCompleted(t2 =>
                {
                    if (!t2)
                    {
                        PhotonHelper.JoinUnfinishedBattle().OnCommandCompleted(t3 =>
                        {
                            if (!t3)
                            {
                                StartCoroutine(Next());
                            }
                        });
                    }
                }
              );
            }
        });

        if (MonoSingletonAC<AdManager>.Exist())
        {
            MonoSingletonAC<AdManager>.Inst.SetUserId(Identifys.UserId + ":" + Dravinix.GameFramework.GameConfig.ChannelId);
        }

    }

    private void LoadServerConfig(JsonRPCResult jsonRPCResult)
    {
        ConfigDataHelper.ClearServerConfigData();
        // The config collection is unloaded only when loading is allowed and the reply contains
        // ConfigData.
        if (AllowLoadServerConfig && jsonRPCResult.TryGetValue("ConfigData", out var configData))
        {
            CfgDataCollection.UnloadAll();
            if (configData is Dictionary<string, object> data)
            {
                foreach (var kv in data)
                {
                    // Each value is cast to string, so a non-string value throws
                    // InvalidCastException.
                    ConfigDataHelper.SetServerConfigData(kv.Key, (string)kv.Value);
                }
            }
        }
    }

    private void OnRegister()
    {
        // The register event is sent only while the Start tutorial stage is incomplete.
        if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Start))
        {
            GameAnalysis.OnRegister();
        }
    }

    private void LoadPhotonPlugin()
    {
        // An existing PhotonPlugin is reused; the prefab is instantiated only when none is found.
        var photonPlugin = FindObjectOfType<PhotonPlugin>();
        if (photonPlugin == null)
        {
            photonPlugin = Instantiate(PhotonPrefab);
        }
        photonPlugin.SetAuth();
    }

    private IEnumerator LoadRealtime(JsonRPCResult jsonRPCResult)
    {
        if (!MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Exist())
        {
            Instantiate(RealtimeMgrPrefab);
        }
        // Reads connection fields from the login reply; the casts throw if any value is not a
        // string.
        MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.ChatRoomConvId = (string)jsonRPCResult["WSCRConvId"];
        MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.ClientIdPrefix = (string)jsonRPCResult["WSClientIdPrefix"];
        string serverPath = (string)jsonRPCResult["WSServer"];
        MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.Realtime.Url = ServerConfig.ServerUrl.GetReverseProxyUrl(serverPath);
        var signFactory = Singleton<Dravinix.Realtime.SignatureFactoryMgr>.Inst.GetSignatureFactory();
        signFactory.SetSign(jsonRPCResult["WSSign"] as Dictionary<string, object>);
        MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.Realtime.SignatureFactory = signFactory;
        // Client id is prefix, host hash and player id joined by underscores, e.g. "c", "ab12" and
        // 7 give "c_ab12_7".
        MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.Login($"{MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.ClientIdPrefix}_{Singleton<UserProfile>.Inst.HostNameMd5}_{Singleton<UserProfile>.Inst.PlayerId}");
        // Waits at most 10 seconds of unscaled time, so time scale changes do not stretch the
        // timeout.
        for (float connectTime = 0; !MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.IsLogin && connectTime < 10f; connectTime += Time.unscaledDeltaTime)
        {
            yield return null;
        }
        if (!MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.IsLogin)
        {
            // After the timeout a dialog offers logout, while the loop below keeps waiting for a
            // late successful login.
            DialogPage.Show("ConnectFailed", "RebootGameMsg", null, "Retry", () => Utils.Logout(false), false, false, PageParam.Hash("AllowTweenOnDismiss", false));
            while (!MonoSingleton<Dravinix.Realtime.RealtimeMgr>.Inst.IsLogin)
            {
                yield return null;
            }
        }
    }

    private IEnumerator Next()
    {
        // Destroys the cached pages and the current EventSystem before the next scene loads.
        if (MonoSingleton<PageCaches>.Exist())
        {
            Destroy(MonoSingleton<PageCaches>.Inst.gameObject);
        }

        if (EventSystem.current != null)
        {
            Destroy(EventSystem.current.gameObject);
        }

        // A finished Start stage loads Level2_3D additively and then starts the garage tutorial;
        // otherwise the loading bar is driven to 1 and the fight tutorial begins.
        if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Start))
        {
            ClientData.LastScene = "Level0";
            yield return Loader.LoadScene("Level2_3D", LoadSceneMode.Additive, 100u);
            MonoSingletonAC<TutorialMgr>.Inst.StartGarageTutorial();
        }
        else
        {
            _loadingPage.SetLoadingProgress(-1f, 1f, 0.2f);
            MonoSingletonAC<TutorialMgr>.Inst.LearnHowToFight();
        }
    }

    /// <summary>
    /// Main menu music resumes only when Level2_3D is loaded and a BGMController exists.
    /// </summary>
    protected override void Release()
    {
        if (SceneManager.GetSceneByName("Level2_3D").IsValid() && MonoSingleton<BGMController>.Exist())
        {
            MonoSingleton<BGMController>.Inst.PlayMainMenuMusic();
        }
    }
    #endregion
}
