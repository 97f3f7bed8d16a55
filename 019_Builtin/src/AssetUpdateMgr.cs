using Builtin.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The launcher's steps, in order: the built-in loading page, the asset package, the language, the
/// server state, then scene Level1.
/// </summary>
public class AssetUpdateStep
{
    public BuiltinLoadingPage LoadingPage { get; private set; }

    public async UniTask<bool> InitPackage()
    {
        return await ResourcePackageUtils.InitDefaultPackage();
    }

    public void ShowLoadingPage()
    {
        LoadingPage = BuiltinPageMgr.ShowBasePage("BuiltinLoadingPage") as BuiltinLoadingPage;
        // When the page is not a BuiltinLoadingPage, LoadingPage stays null and every later
        // progress or error call on it is skipped.
        LoadingPage?.SetLoadingProgress(0f, 0.5f, 0.3f);
    }

    public void LoadLanguage()
    {
        LanguageManager.Inst.LoadLanguage();
    }

    public async UniTask<bool> CheckServerState()
    {
        return await ServerStateChecker.Inst.CheckServerState();
    }

    public void ShowServerError()
    {
        LoadingPage?.StopLoadProgressWith(0f, "ConnectFailed");
    }

    public async UniTask EnterGame()
    {
        LoadingPage?.SetLoadingProgress(-1f, 1f, 1f);
        await SceneManager.LoadSceneAsync(LevelName.LEVEL1, LoadSceneMode.Single);
    }
}

public class AssetUpdateMgr
{
    private readonly AssetUpdateStep _step;

    public AssetUpdateMgr(AssetUpdateStep step)
    {
        _step = step;
    }

    public void Start()
    {
        // Start returns before any step runs to its end, and the caller gets no result back.
        Run().Forget();
    }

    private async UniTask Run()
    {
        // On a failed package init the run stops before the language loads or any page shows.
        if (!await _step.InitPackage())
        {
            return;
        }
        _step.LoadLanguage();
        _step.ShowLoadingPage();
        Debug.Log("AssetUpdate: package ready, checking the server state");
        // On a failed server check the loading page stays with the connect-failed message, and
        // Level1 is never loaded.
        if (!await _step.CheckServerState())
        {
            _step.ShowServerError();
            return;
        }
        Debug.Log("AssetUpdate: entering " + LevelName.LEVEL1);
        await _step.EnterGame();
    }
}
