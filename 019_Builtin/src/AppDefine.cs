/*
 * Holds three startup types. LanguageManager chooses the game language from a saved preference,
 * the device language or a default. It loads that language's text table through the builtin loader
 * and serves lookups that fall back to the key itself, collecting loading-tip keys after each
 * load. Level0 sets invariant culture, copies configuration into the server-state checker and
 * starts the asset update steps. RuntimeGameConfigMgr resolves the channel id from configuration
 * or the application identifier, then derives the platform from that id, so its two steps must run
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dravinix;
using Dravinix.Common;
using Dravinix.GameFramework;
using Serilog;
using Serilog.Debugging;
using UnityEngine;
using Debug = UnityEngine.Debug;
 
public class LanguageManager : MonoSingleton<LanguageManager>
{
    /// <summary>
    /// PlayerPrefs key under which SetLanguage stores the language enum name; DetectCurrentLanguage
    /// parses it back on the next start.
    /// </summary>
    private const string LanguageKey = "Language";
    /// <summary>
    /// Static so the static helpers such as IsCJK, IsChinese and GetLanguageSpace can read it
    /// without the instance; Construct fills it through DetectCurrentLanguage before any text is
    /// loaded.
    /// </summary>
    [ShowInInspector("", AttributeColor.Green, false)]
    public static SystemLanguage CurrentLanguage = SystemLanguage.English;
    /// <summary>
    /// When false and nothing is saved, DetectCurrentLanguage keeps DefaultLanguage and ignores the
    /// device language.
    /// </summary>
    public bool AutoDetect = true;
    /// <summary>
    /// Overwritten in Construct by the China-version check in both branches, so the inspector value
    /// is replaced before detection runs.
    /// </summary>
    public SystemLanguage DefaultLanguage = SystemLanguage.English;

    /// <summary>
    /// Languages that auto-detection accepts, each with its name written in that language; a device
    /// language missing here falls back to DefaultLanguage. A saved preference is not checked
    /// against this table.
    /// </summary>
    public static readonly Dictionary<SystemLanguage, string> SupportedLanguages = new Dictionary<SystemLanguage, string>
    {
        { SystemLanguage.English, "English" },
        { SystemLanguage.German, "Deutsch" },
        { SystemLanguage.Spanish, "Español" },
        { SystemLanguage.French, "Français" },
        { SystemLanguage.Italian, "Italiano" },
        { SystemLanguage.ChineseSimplified, "简体中文" },
        { SystemLanguage.ChineseTraditional, "繁體中文" },
        { SystemLanguage.Japanese, "日本語" },
        { SystemLanguage.Portuguese, "Português" },
        { SystemLanguage.Russian, "Русский" },
        { SystemLanguage.Korean, "한국어" },
    };

    private I18N _i18N;
    /// <summary>
    /// Refilled by GetAllLoadingTipKey after every successful language load; static so the static
    /// random-tip getters can use them.
    /// </summary>
    private static readonly List<string> LoadingTipKeys = new List<string>();
    private static readonly List<string> AirBaseLoadingTipKeys = new List<string>();
    
    public ICollection<string> AllKeys => _i18N.AllKeys;

    /// <summary>
    /// Precedence is saved preference first, then the device language when AutoDetect is on, then
    /// DefaultLanguage.
    /// </summary>
    private void DetectCurrentLanguage()
    {
        CurrentLanguage = DefaultLanguage;
        if (PlayerPrefs.HasKey(LanguageKey))
        {
            var language = PlayerPrefs.GetString(LanguageKey);
            try
            {
                // Enum.Parse throws on an unknown name; the catch then deletes the saved value so
                // the next start does not meet it again. The return below means a saved value
                // skips auto-detection even when it failed to parse.
                CurrentLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
            }
            catch (Exception)
            {
                CurrentLanguage = DefaultLanguage;
                PlayerPrefs.DeleteKey(LanguageKey);
                PlayerPrefs.Save();
            }
            return;
        }

        if (AutoDetect)
        {
            CurrentLanguage = Application.systemLanguage;
            // Unity's generic Chinese value is narrowed to Simplified; on Android the country code
            // TW or HK switches it to Traditional.
            if (CurrentLanguage == SystemLanguage.Chinese)
            {
                CurrentLanguage = SystemLanguage.ChineseSimplified;
                if (Application.platform == RuntimePlatform.Android)
                {
                    var s = Android.GetCountry();
                    // ToUpper makes the comparison case-insensitive, so a reply of "tw" also
                    // matches.
                    if (s.ToUpper() == "TW" || s.ToUpper() == "HK")
                    {
                        CurrentLanguage = SystemLanguage.ChineseTraditional;
                    }
                }


            }
            // For example, a device set to Dutch is not in the table and ends on DefaultLanguage.
            if (!SupportedLanguages.ContainsKey(CurrentLanguage))
            {
                CurrentLanguage = DefaultLanguage;
            }
        }
    }

    /// <summary>
    /// Reads the builtin text asset for CurrentLanguage and loads it into the table; when the
    /// loader returns null nothing changes, so the previous text and tip keys stay in use.
    /// </summary>
    public void LoadLanguage()
    {
       var lanContent = Builtin.BuiltinLoader.LoadLanguage(CurrentLanguage);
       if (lanContent != null)
       {
            _i18N.LoadLanguage(lanContent.text);
            GetAllLoadingTipKey();
       }
       
    }
    
    // 随机获取一个LoadingTips ，加,
    private static string GetRandomLoadingTipKey()
    {
        // Random.Range with int arguments excludes the maximum, so rnd is a valid index from 0 to
        // Count - 1.
        if (LoadingTipKeys.Count > 0)
        {
            var rnd = UnityEngine.Random.Range(0,LoadingTipKeys.Count);
            return LoadingTipKeys[rnd];
        }
        // Null when no language has been loaded yet or the loaded table has no tip keys.
        return null;
    }

    // 随机获取一个LoadingTips ，加,
    private static string GetAirBaseRandomLoadingTipKey()
    {
        if (AirBaseLoadingTipKeys.Count > 0)
        {
            var rnd = UnityEngine.Random.Range(0,AirBaseLoadingTipKeys.Count);
            return AirBaseLoadingTipKeys[rnd];
        }
        return null;
    }


    public static string GetRandomLoadingTip()
    {
        return GetValue(GetRandomLoadingTipKey());
    }

    public static string GetAirBaseRandomLoadingTip()
    {
        return GetValue(GetAirBaseRandomLoadingTipKey());
    }


    
    /// <summary>
    /// Rebuilds both tip lists from the current table. A key starting with LoadingTip and
    /// containing no underscore counts for every platform; one with an underscore is kept only if
    /// it contains the platform name anywhere. With platform Official, LoadingTip_Official_3 is
    /// kept and LoadingTip_Global_3 is dropped.
    /// </summary>
    void GetAllLoadingTipKey()
    {
        var id = GameConfig.Platform.ToString();
        LoadingTipKeys.Clear();
        AirBaseLoadingTipKeys.Clear();
        foreach (var key in _i18N.AllKeys)
        {
            if (key.StartsWith("LoadingTip"))
            {
                if (!key.Contains("_"))    //说明全平台通用
                    LoadingTipKeys.Add(key);    
                else  if (key.Contains(id)) //说明平台通 并且匹配
                    LoadingTipKeys.Add(key);
             }
            // Air-base tips are not filtered by platform. Their prefix does not start with
            // LoadingTip, so they never reach the general list.
            if (key.StartsWith("AirbaseLoadingTip"))
                AirBaseLoadingTipKeys.Add(key);
        }
    }



    /// <summary>
    /// CurrentLanguage is set before LoadLanguage, which loads the asset for it. Saving the choice
    /// lets DetectCurrentLanguage restore it on the next start.
    /// </summary>
    public void SetLanguage(SystemLanguage language)
    {
        CurrentLanguage = language;
        TimeFormatter.Reset();
        PlayerPrefs.SetString(LanguageKey, language.ToString());
        PlayerPrefs.Save();
        LoadLanguage();
    }

    public static bool ContainsKey(string key)
    {
        return Inst._i18N.ContainsKey(key);
    }

    /// <summary>
    /// Returns the key itself when the key is non-blank but the lookup yields a blank value, or
    /// when the lookup throws (the exception is logged). A missing translation therefore shows as
    /// its raw key instead of empty text.
    /// </summary>
    public static string GetValue(string key)
    {
        try
        {
            var val = Inst._i18N.GetValue(key); 
            if(!key.IsNullOrWhiteSpace() && val.IsNullOrWhiteSpace())
            {
                return key;
            }
            return val;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return key;
        }
    }

    /// <summary>
    /// Same fallback rules as the key-only overload; the argument is passed to I18N for formatting.
    /// </summary>
    public static string GetValue(string key, object arg0)
    {
        try
        {
            var val = Inst._i18N.GetValue(key, arg0); 
            if(!key.IsNullOrWhiteSpace() && val.IsNullOrWhiteSpace())
            {
                return key;
            }
            return val;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return key;
        }
    }

    public static string GetValue(string key, object arg0, object arg1)
    {
        try
        {
            var val = Inst._i18N.GetValue(key, arg0, arg1); 
            if(!key.IsNullOrWhiteSpace() && val.IsNullOrWhiteSpace())
            {
                return key;
            }
            return val;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return key;
        }
    }

    public static string GetValue(string key, object arg0, object arg1, object arg2)
    {
        try
        {
            var val =  Inst._i18N.GetValue(key, arg0, arg1, arg2);
            if(!key.IsNullOrWhiteSpace() && val.IsNullOrWhiteSpace())
            {
                return key;
            }
            return val;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return key;
        }
    }

    /// <summary>
    /// A null params array, as from passing null explicitly, takes the key-only lookup.
    /// </summary>
    public static string GetValue(string key, params object[] values)
    {
        try
        {
            var val = values == null ? Inst._i18N.GetValue(key) : Inst._i18N.GetValue(key, values);
            if(!key.IsNullOrWhiteSpace() && val.IsNullOrWhiteSpace())
            {
                return key;
            }
            return val;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return key;
        }
    }

    /// <summary>
    /// Pads with a plain space whatever the language; Both and any unlisted position pad both
    /// sides.
    /// </summary>
    public static string GetAddSpaceValue(string key, AppendPos pos = AppendPos.Front)
    {
        switch (pos)
        {
            case AppendPos.Front: return " "+GetValue(key);
            case AppendPos.Rear:
                return GetValue(key)+" ";
            case AppendPos.Both:
            default: return " "+GetValue(key)+" ";
             
        }
    }
    
    /// <summary>
    /// Uses the translated colon from the table. An unlisted position puts it in front, unlike
    /// GetAddSpaceValue, where the default pads both sides.
    /// </summary>
    public static string GetAddColonValue(string key, AppendPos pos = AppendPos.Rear)
    {
        switch (pos)
        {
            case AppendPos.Front: return GetLanguageColon()+GetValue(key);
            case AppendPos.Rear:
                return GetValue(key)+GetLanguageColon();
            case AppendPos.Both:
                return GetLanguageColon()+GetValue(key)+GetLanguageColon();
            default: return GetLanguageColon()+GetValue(key);
        }
    }
    
    // 语言之间的空格 包含 （空格缩进）;（空格图标）等等
    public static string GetLanguageSpace()
    {
        if (IsCJK())//中文 日文等 不需要空格
            return String.Empty; 
        return " ";
    }

    // 中文 日文 韩文
    public static bool IsCJK()
    {
        if (IsChinese() || CurrentLanguage == SystemLanguage.Japanese || CurrentLanguage == SystemLanguage.Korean)
            return true;
        return false;
    }
    
    public static bool IsChinese()
    {
        switch (CurrentLanguage)
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                return true;
        }

        return false;
    }
    
    // 是否简中
    public static bool IsChineseSimplified()
    {
        return CurrentLanguage == SystemLanguage.ChineseSimplified;
    }
    
    // 国际化冒号
    public static string GetLanguageColon()
    {
        // The colon is itself a table entry keyed by ":", so each language can supply its own
        // colon form.
        return GetValue(":");
    }
    
    
    /// <summary>
    /// Wraps str in a rich-text tag, and with val the tag carries a value. GetRT("5", "size", "20")
    /// gives &lt;size=20&gt;5&lt;/size&gt;, and GetRT("Hi", "i") gives &lt;i&gt;Hi&lt;/i&gt;.
    /// </summary>
    public static string GetRT(string str, string richText, string val = null)
    {
        var format = "<{0}={2}>{1}</{0}>";
        if (val == null)
        {
            format = "<{0}>{1}</{0}>";
        }
        return string.Format(format, richText, str, val); 
    } 
    
    public static string GetRT(int num, string richText, string val = null)
    {
        return GetRT(num.ToString(), richText, val); 
    }
    
    // The text alone, in bold: "<b>text</b>".
    public static string GetRT(string str)
    {
        return GetRT(str, "b"); 
    }
    
    /// <summary>
    /// The color becomes RRGGBBAA hex, so Color.red with "x" gives
    /// &lt;color=#FF0000FF&gt;x&lt;/color&gt;.
    /// </summary>
    public static string GetRT<T>(T val, Color color)
    { 
        return string.Format("<color=#{0}>{1}</color>",ColorUtility.ToHtmlStringRGBA(color), val.ToString()); 
    }
    
    /// <summary>
    /// DefaultLanguage must be set before DetectCurrentLanguage, which falls back to it. _i18N is
    /// created after detection and stays empty until LoadLanguage is called.
    /// </summary>
    protected override void Construct ()
    {
        if (GameConfigExtensions.IsChinaVersion())
        {
            DefaultLanguage = SystemLanguage.ChineseSimplified;

        }
        else
        {
            DefaultLanguage = SystemLanguage.English;
        }
        DetectCurrentLanguage();
        _i18N = new I18N();
    }

    protected override void Release ()
    {
    }
}

public class Level0 : MonoSingleton<Level0>
{
    public Transform UIParent;

    protected override void Construct()
    {
        // Invariant culture on this thread keeps number and date formatting independent of the
        // device locale.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        // Server list replies from the checker are passed to ServerConfig.SetServerAddress; the
        // fields below feed the checker's query string.
        ServerStateChecker.Inst.OnServerUrlUpdate = ServerConfig.SetServerAddress;
        ServerStateChecker.Inst.Platform = GameConfig.Platform.ToString();
        ServerStateChecker.Inst.ChannelId = GameConfig.ChannelId;
        ServerStateChecker.Inst.GameSymbol = GameConfig.GameSymbol;
        ServerStateChecker.Inst.GameVersion = GameConfig.Version;
        Debug.Log($"GameConfig.Region : {GameConfig.Region}");
        Debug.Log($"GameConfig.Platform : {GameConfig.Platform}");
        Debug.Log($"GameConfig.ChannelId : {GameConfig.ChannelId}");
        // The updater is started and no reference to it is kept here.
        new AssetUpdateMgr(new AssetUpdateStep()).Start();
    }

    
    protected override void Release()
    {
    }
}

public static class RuntimeGameConfigMgr
{
    /// <summary>
    /// Maps application identifiers to channel ids for builds whose configuration does not already
    /// supply a channel.
    /// </summary>
    private static readonly Dictionary<string, string> IdentifierChannelMap = new Dictionary<string, string>
    {
        { "com.elleza.ef5.x", "GooglePlay_Dravinix" },
        { "com.ixrinia.ef5", "GooglePlay_EllaVex" },
        { "com.volvapps.ef5.x.am", "amigo" },
        { "com.volvapps.ef5.g.baidu", "baidu" },
        { "com.volvapps.ef5.x.downjoy", "downjoy" },
        { "com.volvapps.ef5.x.honor", "honor" },
        { "com.volvapps.ef5.x.huawei", "huawei" },
        { "com.volvapps.ef5.x.lenovo", "lenovo" },
        { "com.volvapps.ef5.x.mz", "meizu" },
        { "com.volvapps.ef5.official", "official" },
        { "com.volvapps.ef5.x.nearme.gamecenter", "oppo" },
        { "com.volvapps.ef5.x.qihu", "qihoo" },
        { "com.volvapps.ef5.x.aligames", "uc" },
        { "com.volvapps.ef5.x.selvabex", "selvabex" },
        { "com.volvapps.ef5.x.mi", "mi" },
        { "com.tencent.tmgp.ef5", "yyb" },
        { "com.elleza.ef5.ru", "rustore" },
    };

    /// <summary>
    /// Configuration takes precedence: when GameConfig.SetupChannelId returns true, the map is not
    /// consulted. An identifier missing from the map only logs an error and leaves ChannelId as it
    /// was.
    /// </summary>
    private static void SetUpChannelId()
    {
        if (GameConfig.SetupChannelId())
        {
            return;
        }
        var identifier = Application.identifier;
        if (IdentifierChannelMap.TryGetValue(identifier, out var channelId))
        {
            GameConfig.ChannelId = channelId;
            return;
        }
        Debug.LogError($"_identifierChannelMap not Contain {identifier}");
    }

    /// <summary>
    /// Checks run top to bottom and the first match wins. Prefixed channels map to their store
    /// platform and a few exact names to Official or Other. Any other id becomes Global, so
    /// "official" gives Official while an unlisted id gives Global.
    /// </summary>
    private static void SetUpPlatformAndRegion()
    {
        if (GameConfig.ChannelId.StartsWith("Amazon_"))
        {
            GameConfig.Platform = Platform.Amazon;
            return;
        }
        if (GameConfig.ChannelId.StartsWith("AppStore_"))
        {
            GameConfig.Platform = Platform.AppStore;
            return;
        }
        if (GameConfig.ChannelId.StartsWith("GooglePlay_"))
        {
            GameConfig.Platform = Platform.GooglePlay;
            return;
        }
        if (GameConfig.ChannelId == "official" || GameConfig.ChannelId == "Douyin")
        {
            GameConfig.Platform = Platform.Official;
            return;
        }
        if (GameConfig.ChannelId == "samsung" || GameConfig.ChannelId == "rustore")
        {
            GameConfig.Platform = Platform.Other;
            return;
        }
        GameConfig.Platform = Platform.Global;
    }

    /// <summary>
    /// The channel must be resolved first because the platform is derived from it.
    /// </summary>
    public static void UpdateGameConfig()
    {
        SetUpChannelId();
        SetUpPlatformAndRegion();
    }
}
