/*
 * Level2 is the singleton for the main hub scene. Construct points PageMgr at this scene's UI
 * parent and camera, starts background services, and subscribes to authentication failures and to
 * the world-map reset message; Release removes both subscriptions. Start then runs the entry
 * sequence as a coroutine: it clears the old page cache, makes Level2_3D the active scene, syncs
 * profile data, and picks the first base page from one-shot flags in SGData or NextPageId. It then
 * waits for the loading bar, unloads Level1 and Level3, and loads the world map. The world map
 * lives in a static field that the static load and unload methods share, and OnPurchaseSuccess
 * sends purchase analytics by product type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Messegers = Messenger;
using Dravinix;
using LanviRo = Dravinix.LanviRo;
using Dravinix.Realtime;
using VelviVo;
using Cysharp.Threading.Tasks;
using static Dravinix.CfgDataCollection;

public class Level2 : MonoSingleton<Level2>
{
    public Transform UIParent;
    public Transform MapCanvas;
    public Canvas UICanvas;
    public MailHandler MailHandler;
    /// <summary>
    /// When true, Start opens four pop pages, lets one frame pass, then hides them again with
    /// Hide(name, true).
    /// </summary>
    public bool CachePage = true;

    /// <summary>
    /// Static, so it outlives this component; InitWorldMap sets it and UnloadWorldMap destroys the
    /// object and clears it to null.
    /// </summary>
    static GameObject worldMap;

    protected override void Construct()
    {
        Debug.Log("进入 " + GetType().Name);

        if (UIParent != null)
        {
            VelviVo.PageMgr.UIParent = UIParent;
        }

        if (UICanvas != null)
        {
            VelviVo.PageMgr.UICam = UICanvas.worldCamera;
        }

        PhotonClientHandler.OnCustomAuthenticationFailedEvent += OnCustomAuthenticationFailed;

		ServerStateChecker.Inst.StartScheduleCheck();

        TextInterceptionMgr.Init(true);

        FPSController.SetUp();
        // The matching RemoveListener in Release keeps the message from calling UnloadWorldMap
        // after this scene has gone.
        Messenger.AddListener("MSG_ResetWorldMap", UnloadWorldMap);
    }

    /// <summary>
    /// Read once by Start: a value above 0 redirects to that page and is then reset to 0, so it
    /// applies to a single scene entry only.
    /// </summary>
    public static int NextPageId{ get; set; }

    IEnumerator Start()
    {
        TutorialUtils.GroupRoomState = 0;
        // Destroy only takes effect at the end of the frame, so the yield lets the leftover cache
        // from the previous scene disappear before new pages are shown.
        if (PageCaches.Exist())
        {
            Destroy(PageCaches.Inst.gameObject);
        }
        yield return null;

        // 激活Level2_3D
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Level2_3D"));

        // 具有邮件功能的物体
        var mail = Instantiate(MailHandler);

		mail.Init(ProfileMgr.TeamProfile.GetRealyJoinTime);

        // 战报同步
        BattleReportHandler.Inst.SyncBattleReport();

        UIMark.MarkMgr.Init();
        // 先重新初始化本地数据再刷新UI
        ProfileMgr.GM_ColSatoProfile.TryResetIfNeed();
        ProfileMgr.GM_LtGenVictorProfile.TryResetIfNeed();
        ProfileMgr.ChampionsLeagueProfile.SyncStakeInfos(null);

        TeamSearchResultMgr.Inst.ResetLastTime();
        
        // The coroutine does not go on to the IAP and order queries until the language load task
        // completes.
        yield return LanviRo.LanviRoMgr.LoadLanguage(LanguageManager.CurrentLanguage).ToCoroutine();
        IAPManager.RequestProductData();
        LanviRo.LanviRoMgr.QueryUncompletedOrder().Forget();

        RoleInfoMgr.Inst.SubmitRoleInfo();

		// The WaitServerResponse key is consumed in both branches: Pop drops it when the watchdog
		// event is found, and PopBool removes it while deciding whether to request the profile
		// update.
		if(GameWatchdog.SeekEvent_RequestUpdateUserProfile())
		{
			SGData.Pop("WaitServerResponse",SGData.DataScope.Game);
		}
		else if(SGData.PopBool("WaitServerResponse",false,SGData.DataScope.Game))
		{
			ProfileUtils.RequestUpdateUserProfile();
		}

        gameObject.AddComponent<NetworkMonitor>();

        if (CachePage)
        {
            VelviVo.PageMgr.ShowPopPage("Store_Discount");
            VelviVo.PageMgr.ShowPopPage("Store_GiftBag");
            VelviVo.PageMgr.ShowPopPage("PopPage_DonateRequest");
            VelviVo.PageMgr.ShowPopPage("PopPage_EquipmentPage");
            yield return null;
            VelviVo.PageMgr.Hide("Store_Discount", true);
            VelviVo.PageMgr.Hide("Store_GiftBag", true);
            VelviVo.PageMgr.Hide("PopPage_DonateRequest", true);
            VelviVo.PageMgr.Hide("PopPage_EquipmentPage", true);
        }

        try
        {
            // Only the first matching case runs, in this order: current group, then NextPageId,
            // then DirectEnterMapUI, then DirectEnterChampionsLeague, and MainPage otherwise.
            if (GroupMgr.Inst.CurrentGroup != null)  // 如果处于群组状态
            {
                TutorialUtils.GroupRoomState = -1;
                VelviVo.PageMgr.ShowBasePage("SocialPage", PageParam.Hash("type", VelviVo.SocialPage.SocialSubPageTyp.GroupPage));
            }
            else if (NextPageId > 0)
            {
                SetMapUIActive(false);
                VelviVo.PageHepler.Redirect(NextPageId);
                NextPageId = 0;
            }
            else if (SGData.Pop("DirectEnterMapUI",SGData.DataScope.Game)!=null)
            {
                EnterMapUI();
                EnterMap();
            }
            else if (SGData.HasKey("DirectEnterChampionsLeague",SGData.DataScope.Game))
            {
                // The value is mapped to a tab index: 102 gives 2, 103 gives 3, and 101 or any
                // other value gives 1. For 101 the ChampionsFromBeBattle flag is also stored.
                var cBattleType = Convert.ToInt32(SGData.Pop("DirectEnterChampionsLeague",SGData.DataScope.Game));//跳哪个赛事

                int index = 1;
                if (cBattleType == 101)
                {
                    //淘汰赛的时候跳到上次投注排位赛游戏
                    SGData.Put("ChampionsFromBeBattle",true,SGData.DataScope.Game);
                    index = 1;
                }
                else if (cBattleType == 102)
                {
                    index = 2;
                }
                else if (cBattleType == 103)
                {
                    index = 3;
                }
                

                // This key is popped as well, so the battle id is used only for this one page
                // open.
                int teamLeagueBattleId = Convert.ToInt32(SGData.Pop("ChampionsLeagueBattleId",SGData.DataScope.Game));
                VelviVo.PageMgr.ShowBasePage("ChampionsLeaguePage", PageParam.Hash("index", index, "championsLeagueBattleId", teamLeagueBattleId));
            }
            else
            {
                VelviVo.PageMgr.ShowBasePage("MainPage");
            }

            // This runs after whichever page was chosen, so map display ends up on only when the
            // current base page is MapUIPage. This also replaces the false set in the NextPageId
            // branch.
            string basePageName = PageCaches.InstAC.CurrentPathPoint.BasePageName;
            // 关闭默认页面的地图显示
            SetMapUIActive(basePageName == "MapUIPage");
        }
        catch (Exception e)
        {
            Debugger.LogError("启动界面错误!");
            Debug.LogException(e);
        }

        yield return null;

        LoadingPage loading = FindObjectOfType<LoadingPage>();
        if (loading != null)
        {
            // The old scenes are unloaded only after the loading bar has filled.
            yield return StartCoroutine(loading.WaitForFilled(1, 0.5f));
        }

        Scene scene = SceneManager.GetSceneByName("Level1");
        if (scene.isLoaded)
        {
            SceneManager.UnloadSceneAsync(scene);
        }

        Scene scene1 = SceneManager.GetSceneByName("Level3");

        AsyncOperation async = null;
        // Captured before the unload starts, because a loaded Level3 is the sign that the player
        // came through the battle transition scene.
        bool isFromBattle = scene1.isLoaded;
        if (scene1.isLoaded)
        {
            async = SceneManager.UnloadSceneAsync(scene1);
        }

        // The world map is only built when the team feature is open; LoadWordMap also skips it if
        // a map already exists.
        if (GameFuncMgr.IsTeamOpened())
        {
            LoadWordMap();
        }
        
        if (async != null)
        {
            yield return async.isDone;
            yield return new WaitForEndOfFrame();
            RetainBattleGroup(isFromBattle);
        }
        else
        {
			RetainBattleGroup(isFromBattle);
        }

        // The group-dismissed tip appears only when returning from Level4 after a group battle
        // while no group is current any more.
        if (ClientData.LastScene == "Level4" &&
           GroupMgr.Inst.CurrentGroup == null &&
           FightStatusDataMgr.IsGroupBattle)
        {
            TipsMgr.Inst.Create("GroupDismissed");
        }
    }

	/// <summary>
	/// GroupRetainFail is popped with a default of 0, so the dialog shows once per stored 1. A
	/// GroupRoomState of 0 becomes 1, while the -1 that Start sets for a current group stays
	/// unchanged.
	/// </summary>
	void RetainBattleGroup(bool isFromBattle)
	{
		if (SGData.PopInt("GroupRetainFail",0,SGData.DataScope.Game) == 1)
		{
            string title = LanguageManager.GetValue("CannotFight");
			string msg = LanguageManager.GetValue("ReputationMsg2");
			DialogPage.Show(title, msg, string.Empty);
		}
        if (TutorialUtils.GroupRoomState == 0)
        {
            TutorialUtils.GroupRoomState = 1;
        }
	}

    void EnterMapUI()
    {
        VelviVo.PageMgr.ShowBasePage<VelviVo.MapUIPage>(PageParam.Hash("fromBattle",true));
    }
    /// <summary>
    /// HasKey does not consume Mark_TerritoryMark, so the key remains for later reads.
    /// </summary>
    void EnterMap()
    {
        if(SGData.HasKey("Mark_TerritoryMark", SGData.DataScope.Game))
        {
            MapMgr.EnterMap();
        }
    }

    public static void LoadWordMap()
    {
        if (!MapMgr.Exist())
        {
            InitWorldMap();
        }
    }

    public static void InitWorldMap()
    {
        Vector3 pos = new Vector3(0, 100, 8000);
        // The prefab is chosen by IsTerritoryNewSeason, and the clone is renamed so that either
        // variant appears as "WorldMap" without Unity's "(Clone)" suffix.
        worldMap = Instantiate(Loader.MapPrefab(ProfileMgr.SeasonProfile.IsTerritoryNewSeason ? "WorldMap" : "WorldMapOld"), pos, Quaternion.identity);
        worldMap.gameObject.name = "WorldMap";
    }

    /// <summary>
    /// Does nothing while no map exists or the territory map page is open. Otherwise it reloads the
    /// territory config that matches the season, destroys the map and clears NeedRefreshMap.
    /// </summary>
    public static void UnloadWorldMap()
    {
        if (worldMap != null && !VelviVo.PageMgr.IsPageActive("TerritoryMapPage"))
        {
			string territoryName = ProfileMgr.SeasonProfile.IsTerritoryNewSeason ? "territory" : "territoryOld";
			GetRealTerritoryCfgData().LoadConfig(ConfigDataHelper.ReadFileContent(territoryName, true));
            Destroy(worldMap);
            worldMap = null;
            ProfileMgr.SeasonProfile.NeedRefreshMap = false;
        }
    }

    void OnCustomAuthenticationFailed(string message)
    {
        VelviVo.DialogPage.Show("Tip", message);
    }

    /// <summary>
    /// 购买IAP成功
    /// </summary>
    /// <param name="orderId"></param>
    /// <param name="productId"></param>
    /// <param name="test"></param>
    public static void OnPurchaseSuccess(string orderId, string productId, bool test)
    {
        Debug.Log("购买成功回调 orderId:" + orderId + " productId:" + productId + " test:" + test);

        // Test purchases skip the three purchase and charge analytics calls, but the per-type
        // handling below still runs.
        if (!test)
        {
            GA.GameAnalysis.PurchaseIAP(productId, test);
            GA.GameAnalysis.ChargeRequest(orderId, productId);
            GA.GameAnalysis.ChargeSuccess(orderId, productId);
        }

        var product = GetIAPProductCfgData().GetProductWithProductId(productId);
        Debug.Log("购买成功回调 IAPType:" + product.IAPType);
        switch (product.IAPType)
        {
            case IAPType.Plane:
                {
                    VelviVo.PopPage_Store.SaveShowPlaneCode(GetFestivalPlaneIapPackData().GetCurrentPushPack().plane);
                    break;
                }
            case IAPType.ComeBack:
                {
                    GA.GameAnalysis.GA_ReturnGiftBuy(product.PrimaryKey);
                    break;
                }
            case IAPType.CoupleRevenge:
                {
                    GA.GameAnalysis.GA_ReturnGoodFortune();
                    break;
                }
            case IAPType.NewbiePlaneGift:
                {
                    GA.GameAnalysis.GA_NewbiePlaneGift();
                    break;
                }
            case IAPType.SprintGift:
                {
                    GA.GameAnalysis.GA_SprintGift(product.PrimaryKey);
                    break;
                }
            case IAPType.AnniversaryGift:
                {
                    // Keys without their own case fall through to default, which reports the key
                    // only if it appears in the custom gift IapArr; IndexOf returns -1 otherwise
                    // and nothing is sent.
                    switch (product.PrimaryKey)
                    {
                        case 804:
                            {
                                GA.GameAnalysis.GA_BuyManualGift();
                                break;
                            }
                        case 805:
                            {
                                GA.GameAnalysis.GA_AnniversaryAdvance();
                                break;
                            }
                        case 808:
                            {
                                TipsMgr.Inst.Create("UnlockAdvancedSuccess");
                                break;
                            }
                        case 813:
                            {
                                TipsMgr.Inst.Create("ManualPurchaseSuccessTip");
                                break;
                            }
                        default:
                            {
                                int index = (Array.IndexOf(GetCustomGiftCfgData().IapArr, product.PrimaryKey));
                                if (index != -1)
                                {
                                    GA.GameAnalysis.GA_ExclusiveCustomGiftPack_Purchased(GetCustomGiftCfgData().IapArr[index]);
                                }
                                break;
                            }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Undoes the two subscriptions made in Construct.
    /// </summary>
    protected override void Release()
    {
        PhotonClientHandler.OnCustomAuthenticationFailedEvent -= OnCustomAuthenticationFailed;
        Messenger.RemoveListener("MSG_ResetWorldMap", UnloadWorldMap);
		NewbieTaskUtils.Release();
    }

    public void SetMapUIActive(bool active)
    {
		VelviVo.UGUIMapController.Inst.DisplayMap(active);
    }
}
