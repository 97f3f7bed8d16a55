/*
 * Holds ad settings as a Unity asset, with a nested serializable block whose properties pick the
 * Android or iOS value from Application.platform on every read. GetParams chooses the China or
 * Global asset name from GameConfig.Region and passes it to the static ScriptableConfigLoader
 * delegate, which must be assigned before the first call.
 */
using System;
using Dravinix.GameFramework;
using UnityEngine;

[Serializable]
public class TapjoyParam
{
    public string SdkKey
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return _androidKey;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return _iOSKey;
            }
            else
            {
                // Editor, desktop and any other platform get an empty key rather than one of the
                // mobile keys.
                return string.Empty;
            }
        }
    }

    public float Multiplier
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return _androidMultiplier;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return _iOSMultiplier;
            }
            else
            {
                // Off the two mobile platforms the multiplier stays neutral at 1.
                return 1f;
            }
        }
    }

    [SerializeField]
    private string _androidKey = "";
    [SerializeField]
    private float _androidMultiplier = 1f;
    [SerializeField]
    private string _iOSKey = "";
    [SerializeField]
    private float _iOSMultiplier = 1f;
    public string PlacementId = "PointWall";
    public bool EnableLog = true;
}

[CreateAssetMenu(fileName = "AdParams.asset", menuName = "AdParams", order = 2100)]
public class AdParams : ScriptableObject
{
    public bool EnableAd = true;
    public TapjoyParam TapjoyParam;

    public static Func<string,AdParams> ScriptableConfigLoader;

    public static AdParams GetParams()
    {
        string resourceName = GameConfig.Region == ServerRegion.China ? "AdParams_China" : "AdParams_Global";
        return ScriptableConfigLoader(resourceName);
    }
}
