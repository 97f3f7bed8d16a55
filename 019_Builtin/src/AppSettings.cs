/*
 * Sets up the app at the earliest execution order. It resolves the game configuration, then
 * compares the saved build GUID with the running one to tell whether this build starts for the
 * first time. It builds the Serilog logger around a level switch read from preferences and applies
 * quality, culture, screen, sleep and background settings. Every frame Update polls the main
 * display size, the screen size and the orientation; on a change it raises the static events and
 * refreshes resolution or UI scalers. It also averages FPS over half-second windows.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Destructurama;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.Unity3D;
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;
using Debug = UnityEngine.Debug;
using Platform = Dravinix.GameFramework.Platform;
using Random = System.Random;

[DefaultExecutionOrder(Int32.MinValue)]
public class AppSettings : MonoSingleton<AppSettings>
{
    /// <summary>
    /// Set only in OnApplicationQuit; static so other code can check it without the instance.
    /// </summary>
    public static bool AppQuit = false;
    private const string VersionCodeKey = "VersionCode";
    /// <summary>
    /// PlayerPrefs key holding "version(buildGUID)", written on the first launch of each build.
    /// </summary>
    private const string AboutKey = "About";

    /// <summary>
    /// First five characters of the saved About value. It is null when nothing was saved or when
    /// the value was too short to cut.
    /// </summary>
    public static string OldVersion { get; private set; }
    
    /// <summary>
    /// Text between the first pair of parentheses in the saved About value; null when nothing is
    /// saved or nothing matches.
    /// </summary>
    public string OldBuildGUID { get; private set; }
    public static bool IsFirstLaunchApp { get; private set; }
    

    [ShowInInspector("", AttributeColor.Green, false)]
    public LogEventLevel LogLevel => _loggingLevelSwitch.MinimumLevel;

    private int _displaySystemWidth;
    private int _displaySystemHeight;
    /// <summary>
    /// Last scale passed to SetResolution, reused when the display size changes.
    /// </summary>
    private float _screenScale = 1f;
    private Resolution _resolution;
    private ScreenOrientation _screenOrientation;
    private int _screenWidth;
    private int _screenHeight;
    private LoggingLevelSwitch _loggingLevelSwitch;
    private float _timeleft = 0.0f; // Left time for current interval

    /// <summary>
    /// Mean of timeScale / deltaTime over the last window, so it scales with time scale. Since
    /// _timeleft starts at 0, it is first set on the first Update.
    /// </summary>
    public float FPS { get; private set; } = 0;
    private float UpdateInterval = 0.5f; // How often should the number update
    private float _accum = 0f; // FPS accumulated over the interval
    private int _frames = 0; // Frames drawn over the interval
    

    /// <summary>
    /// Static events raised by the per-frame checks in Update.
    /// </summary>
    public static Action OnDisplaysUpdated;
    public static Action OnScreenSizeChanged;
    public static Action OnOrientationChanged;

    protected override void Construct()
    {
        Debug.Log("--------------------------------------------------------------------------------");
        _displaySystemWidth = Display.main.systemWidth;
        _displaySystemHeight = Display.main.systemHeight;
        _resolution = Screen.currentResolution;
        _screenOrientation = Screen.orientation;
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        RuntimeGameConfigMgr.UpdateGameConfig();
        if (PlayerPrefs.HasKey(AboutKey))
        {
            try
            {
                var aboutValue = PlayerPrefs.GetString(AboutKey);
                // A saved "1.2.3(abc)" gives OldVersion "1.2.3" and OldBuildGUID "abc". A value
                // shorter than five characters throws in Substring, and the catch leaves
                // OldVersion null.
                OldVersion = aboutValue.Substring(0,5);
                string pattern = @"\((.*?)\)";
                var match = Regex.Match(aboutValue, pattern);
                if (match.Success)
                {
                    OldBuildGUID = match.Groups[1].Value;
                }
            }
            catch (Exception e)
            {
                OldVersion = null;
                Debug.LogException(e);
            }
        }
        // A build whose GUID differs from the saved one, including when nothing was saved, counts
        // as a first launch and overwrites the record, so the flag is set only on that build's
        // first start.
        if (OldBuildGUID != Application.buildGUID)
        {
            IsFirstLaunchApp = true;
            PlayerPrefs.SetString(AboutKey, $"{GameConfig.Version}({Application.buildGUID})");
            PlayerPrefs.Save();
        }
        Debug.Log($"OldVersion:{OldVersion},OldBuildGUID:{OldBuildGUID},IsFirstLaunchApp:{IsFirstLaunchApp}");
        QualitySettings.SetQualityLevel(6);
        Debug.LogFormat("Quality : {0}", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        useGUILayout = false;

        // The switch is kept in a field so LogLevel can report it and the logger below stays bound
        // to it. The saved LogLevel preference overrides the default, which is Debug in debug
        // builds and Information otherwise.
        _loggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);
        var defaultLevel = Debug.isDebugBuild ? LogEventLevel.Debug : LogEventLevel.Information;
        _loggingLevelSwitch.MinimumLevel = (LogEventLevel)PlayerPrefs.GetInt("LogLevel", (int)defaultLevel);
        // Vector3 and Vector2 are logged as plain x, y, z objects, and each line carries the
        // level, thread id and message.
        Log.Logger = new LoggerConfiguration().Destructure.ByTransforming<Vector3>(r => new {r.x, r.y, r.z}).
            Destructure.ByTransforming<Vector2>(r => new { r.x, r.y }).
            Destructure.UsingAttributes().
            MinimumLevel.ControlledBy(_loggingLevelSwitch).
                Enrich.FromGlobalLogContext().
                Enrich.WithThreadId().
                WriteTo.Unity3D(
                outputTemplate: "[{Level:u3}] [{ThreadId}] {Message:lj}{NewLine}{Exception}").
                CreateLogger();
        // Applies invariant culture to threads that do not set their own.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

        Screen.fullScreen = true;

        // 禁止休眠
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AutoRotateScreen();
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        // Application.lowMemory事件触发并将free_memory设置为空或为空字符串的两种情况:
        // 1.一般只有android或ios系统发出低内存警告的时候。
        // 2.在unity编辑器内运行还有手动触发低内存时，只是在调试时触发了低内存事件，并不会产生警告及强制回收内存。
        Application.lowMemory += ApplicationOnLowMemory;
    }

    public void SetSleepTimeout(int sleepTimeout)
    {
        Screen.sleepTimeout = sleepTimeout;
    }
    
    /// <summary>
    /// Scales the main display's system size while keeping the current full-screen flag; scale 0.5
    /// on a 2560x1440 display gives 1280x720.
    /// </summary>
    public void SetResolution(float scale)
    {
        _screenScale = scale;
        //! 系统的分辨率不能认为是宽 > 高 识别到文件中 系统提供的宽是大于高    
        Display display = Display.main;
        int systemHeight = display.systemHeight;
        int screenWidth = Mathf.RoundToInt(display.systemWidth * _screenScale);
        int screenHeight = Mathf.RoundToInt(systemHeight * _screenScale);
        Debug.Log($"SetResolution {screenWidth}x{screenHeight} {Screen.fullScreen}");
        Screen.SetResolution(screenWidth, screenHeight, Screen.fullScreen);
    }

    public static void AutoRotateScreen()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    
    public static void LockRotateScreen()
    {
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            return;
        }
        Screen.orientation = Screen.orientation;
    }
    
    private void ApplicationOnLowMemory()
    {
        Debug.LogWarning("ApplicationOnLowMemory");
    }

    protected override void Release()
    {
        // Unsubscribes from the static lowMemory event so the handler does not outlive this
        // object.
        Application.lowMemory -= ApplicationOnLowMemory;
    }

    void OnApplicationQuit()
    {
        AppQuit = true;
    }
    
    void Update()
    {
        CheckDisplayChange();
        CheckScreenSizeChange();
        CheckScreenOrientation();
        _timeleft -= Time.deltaTime;
        // Summing timeScale / deltaTime and dividing by the frame count gives the mean. For
        // example, 30 frames of 1/60 s at timeScale 1 sum to 1800, so FPS becomes 60 once the 0.5
        // s window ends.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;
        // Interval ended - update FPS and start new interval
        if (_timeleft <= 0.0)
        {
            FPS = _accum / _frames;
            _timeleft = UpdateInterval;
            _accum = 0.0f;
            _frames = 0;
        }
    }

    void CheckDisplayChange()
    {
        Display display = Display.main;
        //! 酷睿笔记本 display.systemWidth 会是远小于display.systemHeight
        //! 逻辑 亲测iPad的display.systemWidth 是大于display.systemHeight
        //! 酷睿笔记本不一定是1344 也不确定display.systemWidth 是小于1344
        if (display.systemWidth < display.systemHeight)
        {
            // Readings with width below height are ignored, so the stored size stays and no event
            // fires.
            return;
        }
        
        // Only a change against the stored size raises OnDisplaysUpdated and reapplies the last
        // scale through SetResolution.
        if (_displaySystemWidth != display.systemWidth ||
            _displaySystemHeight != display.systemHeight)
        {
            _displaySystemWidth = display.systemWidth;
            _displaySystemHeight = display.systemHeight;
            Debug.Log($"DisplaysUpdated {Display.main.systemWidth}x{Display.main.systemHeight}");
            OnDisplaysUpdated?.Invoke();
            DisplaysUpdated();
        }
    }
    
    void DisplaysUpdated()
    {
        SetResolution(_screenScale);
    }

    void CheckScreenSizeChange()
    {
        // The editor compares the game view size. Devices compare Screen.currentResolution and
        // refresh the stored Screen.width and height only after it changes.
        if (Application.isEditor)
        {
            int width = Screen.width;
            int height = Screen.height;
            if (_screenWidth != width ||
                _screenHeight != height)
            {
                _screenWidth = width;
                _screenHeight = height;
                Debug.Log($"ScreenSizeChanged {_screenWidth}x{_screenHeight}");
                OnScreenSizeChanged?.Invoke();
                UpdateCanvasScalerControllerAndBackgroundSizeAdapter();
            }
        }
        else
        {
            Resolution newResolution = Screen.currentResolution;
            if (_resolution.width != newResolution.width || 
                _resolution.height != newResolution.height)
            {
                _screenWidth = Screen.width;
                _screenHeight = Screen.height;
                _resolution = newResolution;
                Debug.Log($"ScreenSizeChanged {_resolution}");
                OnScreenSizeChanged?.Invoke();
                UpdateCanvasScalerControllerAndBackgroundSizeAdapter();
            }
        }
    }

    /// <summary>
    /// Outside the editor a portrait reading is forced back to LandscapeLeft and reported as a
    /// change. Otherwise any difference from the stored orientation raises the event.
    /// </summary>
    void CheckScreenOrientation()
    {
        if (Screen.orientation == ScreenOrientation.Portrait ||  Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            if (!Application.isEditor)
            {
                Debug.Log($"Screen.orientation Error {Screen.orientation}");
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                OnOrientationChanged?.Invoke();
                _screenOrientation = Screen.orientation;   
                return;
            }
        }
        
        var curOrientation = Screen.orientation;
        if (curOrientation != _screenOrientation)
        {
            Debug.Log($"OrientationChanged {curOrientation} -> {_screenOrientation}");
            OnOrientationChanged?.Invoke();
            _screenOrientation = curOrientation;
        }
    }

    /// <summary>
    /// Runs only when a size change is detected; including inactive objects means hidden UI is
    /// adapted too.
    /// </summary>
    private void UpdateCanvasScalerControllerAndBackgroundSizeAdapter()
    {
        var scalerControllers = FindObjectsByType<CanvasScalerController>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var scalerController in scalerControllers)
        {
            scalerController.SetScaler();
        }
        var backgroundSizeAdapters = FindObjectsByType<UGUIBackgroundSizeAdapter>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var backgroundSizeAdapter in backgroundSizeAdapters)
        {
            backgroundSizeAdapter.AdapteSize();
        }
    }
}
