/*
 * Stores a frame-rate level in PlayerPrefs and applies it to Application.targetFrameRate: 0 gives
 * 30, 1 gives 60 and any other value gives 120. SetUp applies the stored level, defaulting to 1.
 */
using UnityEngine;
using Dravinix;
using RichDebug = Dravinix.RichDebug;

public static class FPSController
{
    private const string Key = "FPSQuality";

    private static int _fpsQuality = 0;
    /// <summary>
    /// Reads the stored level and falls back to the cached value when nothing is stored.
    /// </summary>
    public static int FPSQuality => PlayerPrefs.GetInt(Key, _fpsQuality);

    public static void SetUp()
    {
        SetFPSQuality(PlayerPrefs.GetInt(Key, 1));
    }

    public static void SetFPSQuality(FPSQuality quality)
    {
        SetFPSQuality((int)quality);
    }

    public static void SetFPSQuality(int level)
    {
        // A level equal to the cached _fpsQuality, which starts at 0, returns without saving or
        // changing the frame rate.
        if (_fpsQuality == level) return;
        PlayerPrefs.SetInt(Key, level);
        PlayerPrefs.Save();
        _fpsQuality = level;
        if (_fpsQuality == 0)
        {
            SetFPS30();
        }
        else if (_fpsQuality == 1)
        {
            SetFPS60();
        }
        else
        {
            SetFPSUnlimit();
        }
    }

    private static void SetFPS30()
    {
        RichDebug.Debug.LogBold("SetFPS30", Color.red);
        Application.targetFrameRate = 30;
    }

    private static void SetFPS60()
    {
        RichDebug.Debug.LogBold("SetFPS60", Color.red);
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// When called directly, this sets 120 without touching the stored level or the cache.
    /// </summary>
    public static void SetFPSUnlimit()
    {
        RichDebug.Debug.LogBold("SetFPS Unlimit", Color.red);
        Application.targetFrameRate = 120;
    }
}
