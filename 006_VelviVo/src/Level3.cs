/*
 * Level3 is the transition scene between the hub, the airbase and the battle. Start reads the
 * scene to load next from ClientData, sets screen rotation, sleep timeout and the loading page,
 * resets tweens, time and music, and then starts the matching loader. The loaders step the shared
 * _loadingPage progress forward while scenes load additively, then unload the old scenes and start
 * the next scene's setup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;
using Photon;
using Photon.Pun;
using Cysharp.Threading.Tasks;

public class Level3 : MonoSingleton<Level3>
{
	/// <summary>
	/// Assigned in every branch of Start and then used by the loaders without a null check.
	/// </summary>
	private LoadingPage _loadingPage= null;
	public Transform UIParent;
    public RawImage Logo;
	public static string NextLevel
	{
		get
		{
			return ClientData.NextScene2LoadName;
		}
	}

	protected override void Construct()
	{
        Debug.Log("进入 " + GetType().Name);

		if (UIParent != null)
		{
			PageMgr.UIParent = UIParent;
		}
	}

	private void Start()
	{
        if (NextLevel == "Level4")
        {
			// When the screen is not in portrait, assigning its current value to
			// Screen.orientation fixes it in that landscape direction for the battle.
			if(Screen.orientation!=ScreenOrientation.Portrait&&Screen.orientation!=ScreenOrientation.PortraitUpsideDown)
			{
				//设置横竖屏规则需要注意，下个项目需要大于2个方向的横屏时来调整
				Screen.orientation = Screen.orientation;
			}
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            // In territory battles the loading page opens as a pop page with an empty tip, above
            // the mask page and the territory loading page, and the logo is hidden.
            if (MonoSingletonAC<GameRoomMgr>.Inst.GameMode == GameMode.TerritoryBattle)
            {
                PageMgr.ShowBasePage("TerritoryMaskPage");
                Logo.enabled = false;
				_loadingPage = PageMgr.ShowPopPage("LoadingPage") as LoadingPage;
				_loadingPage.SetLoadingTip(string.Empty);
                PageMgr.ShowPopPage("PopPage_TerritoryBattleLoading");
            }
            else
            {
				_loadingPage = PageMgr.ShowBasePage("LoadingPage") as LoadingPage;
            }
        }
        else
        {
			_loadingPage = PageMgr.ShowBasePage("LoadingPage") as LoadingPage;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
			AppSettings.AutoRotateScreen();
        }

        if (_loadingPage != null)
			_loadingPage.StopLoadProgress();

		DG.Tweening.DOTween.Clear();
		TimeEx.ResumeTime();
		MonoSingleton<BGMController>.Inst.FadeOut();
        // A NextLevel value other than these three cases starts no load.
        switch (NextLevel)
        {
            case "Level2_Airbase":
                {
                    if (MonoSingletonAC<GameRoomMgr>.Exist())
                    {
                        MonoSingletonAC<GameRoomMgr>.Inst.Reset();
                    }
                    PhotonNetwork.Disconnect();
                    MonoSingleton<OnlineStateMgr>.Inst.ChangeOnlineState((int)GameStates.Hangar);
                    LoadAirbase();
                }
                break;
            case "Level4":
                MonoSingleton<OnlineStateMgr>.Inst.ChangeOnlineState((int)GameStates.Battle);
                StartCoroutine(DoLoadBattlefield());
                break;
            case "Level2_3D":
                MonoSingletonAC<GameRoomMgr>.Inst.Reset();
                PhotonNetwork.Disconnect();
                MonoSingleton<OnlineStateMgr>.Inst.ChangeOnlineState((int)GameStates.Hangar);
                StartCoroutine(DoFromBattlefieldToHangar());
                if(!string.IsNullOrEmpty(ClientData.LastScene))
                {
					UnloadScene(ClientData.LastScene);
                }
                break;
        }
	}

    IEnumerator DoFromBattlefieldToHangar()
    {
		// The progress bar moves in two steps with waits of 0.5 s and 0.4 s; the garage tutorial
		// starts only after Level2_3D has finished loading.
		_loadingPage.SetLoadingProgress(0, 0.5f, 2.5f);

		yield return Yielders.GetWaitForSeconds(.5f);
		_loadingPage.SetLoadingProgress(-1, 0.8f, 1);

		yield return Yielders.GetWaitForSeconds(.4f);

        MonoSingleton<BGMController>.Inst.PlayMainMenuMusic();
        yield return Loader.LoadScene("Level2_3D", LoadSceneMode.Additive);
        MonoSingletonAC<TutorialMgr>.Inst.StartGarageTutorial();
    }

    /// <summary>
    /// The airbase scene loads before its terrain scene, with a 1 s pause. Level3 is unloaded
    /// before the airbase scene is made active and its Init runs.
    /// </summary>
    async void LoadAirbase()
    {
		string terrainName = TerrainName.AB_Pict_zhonghaiB.ToString();
		_loadingPage.SetLoadingProgress(0,0.5f, 2.5f);

		await Loader.LoadScene("Level2_Airbase", LoadSceneMode.Additive).ToUniTask();
		_loadingPage.SetLoadingProgress(-1, 0.8f, 1);
			
		await Loader.LoadScene(terrainName, LoadSceneMode.Additive).ToUniTask();
		_loadingPage.SetLoadingProgress(-1, 1, 1);
			
		await UniTask.WaitForSeconds(1);

		await UnloadScene("Level3");
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Level2_Airbase"));
		Level2_Airbase.Inst.Init();
    }

    /// <summary>
    /// Finishes at once if the scene is not loaded; otherwise it waits one frame and then awaits
    /// the unload.
    /// </summary>
    private async UniTask UnloadScene(string sceneName)
    {
        var scene = SceneManager.GetSceneByName(sceneName);
        if (scene.isLoaded)
        {
            await UniTask.Yield();
			await SceneManager.UnloadSceneAsync(scene);
        }
    }

    /// <summary>
    /// Progress rises by deltaTime until it reaches 0.2, gains 0.2 after Level4 loads, and keeps
    /// rising each frame until the room's terrain scene is loaded, then fills to 1. At 60 fps, the
    /// first phase takes about 12 frames.
    /// </summary>
    IEnumerator DoLoadBattlefield()
    {
		ExitGuideIfNotLearnFight();
		// Set back to true only after the in-game music starts, at the end of this coroutine.
		MonoSingletonAC<GameRoomMgr>.Inst.LoadingScnenDisplyEnd = false;

        while (_loadingPage.LoadingProgress < 0.2f)
        {
			_loadingPage.LoadingProgress += Time.deltaTime;
            yield return null;
        }

        yield return Loader.LoadScene("Level4", LoadSceneMode.Additive);//加载战斗场景，由于其他场景正在工作，所以加载会变慢

		_loadingPage.LoadingProgress += 0.2f;
		Scene terrain = SceneManager.GetSceneByName(MonoSingletonAC<GameRoomMgr>.Inst.TerrainName.ToString());

		while (!terrain.isLoaded)
		{
			_loadingPage.LoadingProgress += Time.deltaTime;
			yield return null;
			terrain = SceneManager.GetSceneByName(MonoSingletonAC<GameRoomMgr>.Inst.TerrainName.ToString());
		}

		if(MonoSingletonAC<GameRoomMgr>.Inst.TerrainName == TerrainName.AB_Pict_DPBD1)
		{
			HackPY();
		}
		else
		{
			HackOther();
		}
        while (_loadingPage.LoadingProgress < 1f)
        {
            _loadingPage.LoadingProgress += Time.deltaTime;
            yield return null;
        }

		if(MonoSingletonAC<GameRoomMgr>.Inst.GameMode == GameMode.TerritoryBattle)
		{
			yield return Yielders.GetWaitForSeconds(2);
		}

        MonoSingleton<BGMController>.Inst.PlayInGameMusic(MonoSingletonAC<GameRoomMgr>.Inst.GameMode);
		MonoSingletonAC<GameRoomMgr>.Inst.LoadingScnenDisplyEnd = true;
		// If the screen is still in portrait, it is turned to match the device's landscape side,
		// with LandscapeLeft as the fallback.
		if (Screen.orientation == ScreenOrientation.Portrait||Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
			else
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
		}

    }

	/// <summary>
	/// Used for the AB_Pict_DPBD1 terrain: quality 0 gives 0.75, 1 gives 0.8, and any other level
	/// gives 0.85.
	/// </summary>
	public static void HackPY()
	{
		switch(FPSController.FPSQuality)
		{
		case 0:
			MonoSingleton<AppSettings>.Inst.SetResolution(0.75f);
			break;
		case 1:
			MonoSingleton<AppSettings>.Inst.SetResolution(0.8f);
			break;
		default:
			MonoSingleton<AppSettings>.Inst.SetResolution(0.85f);
			break;
		}
	}

	/// <summary>
	/// Used for other terrains: quality 0 gives 0.85, 1 gives 0.9, and any other level gives 1.
	/// </summary>
	public static void HackOther()
	{
		switch(FPSController.FPSQuality)
		{
		case 0:
			MonoSingleton<AppSettings>.Inst.SetResolution(0.85f);
			break;
		case 1:
			MonoSingleton<AppSettings>.Inst.SetResolution(0.9f);
			break;
		default:
			MonoSingleton<AppSettings>.Inst.SetResolution(1f);
			break;
		}
	}

	/// <summary>
	/// A running tutorial is stopped only when a room exists and its mode is not Tutorial.
	/// </summary>
	void ExitGuideIfNotLearnFight()
	{
		if(MonoSingletonAC<TutorialMgr>.Inst.IsWork
			&&MonoSingletonAC<GameRoomMgr>.Exist()
			&&MonoSingletonAC<GameRoomMgr>.Inst.GameMode != GameMode.Tutorial)
		{
			MonoSingletonAC<TutorialMgr>.Inst.StopWork(true);
		}
	}

	protected override void Release()
	{
	}
}
