/*
 * Keeps the player's graphics options in PlayerPrefs and applies each one to Unity's
 * QualitySettings or to components in the scene when it is assigned. Each option is a static
 * property whose setter both stores the value and applies it, so assigning a property to itself
 * re-applies the stored value. The overall level, the effect toggle and the resolution are also
 * held in static int caches that start at -1 and load from PlayerPrefs on first read.
 * SetQualityLevel caps High options at Medium on low-memory devices and then re-applies the stored
 * options. ApplyQualityLevel drives the other options from one level and then writes PlayerPrefs
 * to disk.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Dravinix;
using Dravinix.BattleEfx;

/// <summary>
/// 控制SDK中的AppSettings和其他效果的质量设置
/// </summary>
public static class QualityController
{
    /// <summary>
    /// -1 means not loaded yet; the getter replaces it with the stored value, or 1 when nothing is
    /// stored.
    /// </summary>
    private static int _cachedQualityLevel = -1;

    /// <summary>
    /// The setter only caches and stores the level and applies nothing; ApplyQualityLevel sets the
    /// dependent options after assigning it.
    /// </summary>
    public static QualityLevel QualityLevel
    {
        get
        {
            if (_cachedQualityLevel == -1)
            {
                _cachedQualityLevel = PlayerPrefs.GetInt("QualityLevel", 1);
            }
            return (QualityLevel)_cachedQualityLevel;
        }
        set
        {
            _cachedQualityLevel = (int)value;
            PlayerPrefs.SetInt("QualityLevel", _cachedQualityLevel);
        }
    }

    /// <summary>
    /// Per-level tables indexed by the level's integer value. Each has three entries, so a level
    /// outside 0–2 throws IndexOutOfRangeException in the Set* helpers that read them. This scale
    /// goes to AppSettings.SetResolution.
    /// </summary>
    public static float[] ResolutionScale = new float[]
    {
        1.0f,
        0.85f,
        0.7f
    };

    /// <summary>
    /// Every entry is 0, so QualitySettings.antiAliasing receives 0 at any level.
    /// </summary>
    public static int[] AntiAliasScale = new int[]
    {
        0,
        0,
        0
    };

    /// <summary>
    /// Passed to QualitySettings.globalTextureMipmapLimit, the number of top mip levels skipped: 1
    /// halves each texture side and 2 quarters it.
    /// </summary>
    public static int[] TextureLimitScale = new int[]
    {
        0,
        1,
        2
    };

    /// <summary>
    /// Shadow distance in world units for QualitySettings.shadowDistance; the entry at index 2
    /// gives a distance of 0.
    /// </summary>
    public static float[] ShadowDistanceScale = new float[]
    {
        100,
        50,
        0
    };

    public static bool IsSupportQualityLevel(int qualityLevel)
    {
        // The int is cast without a range check.
        return IsSupportQualityLevel((QualityLevel)qualityLevel);
    }

    /// <summary>
    /// Only High can be refused. It is refused when system memory is 2000 MB or less: 2048 passes,
    /// 2000 fails. Every other level returns true.
    /// </summary>
    public static bool IsSupportQualityLevel(QualityLevel qualityLevel)
    {
        if (qualityLevel == QualityLevel.High)
        {
            var systemMemorySize = SystemInfo.systemMemorySize;
            // In the editor, a stored "systemMemorySize" key replaces the device value, so the
            // low-memory branch can be reached on any machine.
            if (Application.isEditor && PlayerPrefs.HasKey("systemMemorySize"))
            {
                systemMemorySize = PlayerPrefs.GetInt("systemMemorySize");
            }
            var isLowMemory = systemMemorySize <= 2000;
            if (isLowMemory)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Meant to run at startup. On low-memory devices it first demotes each option stored as High
    /// to Medium, then re-applies the stored options through their setters. LutifyEnable and
    /// EffectEnable are not re-applied here.
    /// </summary>
    public static void SetQualityLevel()
    {
        if (!IsSupportQualityLevel(QualityLevel.High))
        {
            if (QualityLevel == QualityLevel.High)
            {
                QualityLevel = QualityLevel.Medium;
            }

            if (AntiAliasing == QualityLevel.High)
            {
                AntiAliasing = QualityLevel.Medium;
            }

            if (Resolution == QualityLevel.High)
            {
                Resolution = QualityLevel.Medium;
            }

            if (TextureLimit == QualityLevel.High)
            {
                TextureLimit = QualityLevel.Medium;
            }

            if (Shadow == QualityLevel.High)
            {
                Shadow = QualityLevel.Medium;
            }
        }

        Dravinix.RichDebug.Debug.LogBold("QualityLevel : " + QualityLevel.ToString());
        // Self-assignment runs the setter, which writes the same value back and calls
        // SetAntiAlias.
        AntiAliasing = AntiAliasing;
        // The Resolution setter skips values equal to its cache. This line therefore applies the
        // resolution only when the cache is still -1 or differs from the stored value. A demotion
        // above has already applied it.
        Resolution = (QualityLevel)PlayerPrefs.GetInt("Resolution", 1);
        AnisotropicFilteringEnable = AnisotropicFilteringEnable;
        TextureLimit = TextureLimit;
        Shadow = Shadow;
    }

    /// <summary>
    /// Returns early when the level is unchanged, so passing the current level re-applies nothing,
    /// even if single options were changed separately since.
    /// </summary>
    public static void ApplyQualityLevel(int level)
    {
        var newState = (QualityLevel)level;
        if (QualityLevel == newState)
        {
            return;
        }

        // Assigned first because the lines below read QualityLevel to derive each option.
        QualityLevel = newState;
        // 响应设置刷新
        AnisotropicFilteringEnable = QualityLevel != QualityLevel.Low; // 低配模式：关闭贴图过滤
        LutifyEnable = QualityLevel == QualityLevel.High;              // 仅高配：开启滤镜
        EffectEnable = QualityLevel != QualityLevel.Low;               // 低配模式：关闭特效
        AntiAliasing = QualityLevel;
        TextureLimit = QualityLevel;
        Shadow = QualityLevel;
        Resolution = QualityLevel;
        // 持久化设置
        Save();
    }

    /// <summary>
    /// Same lazy -1 cache scheme as the level; when nothing is stored the default is 1, which means
    /// on.
    /// </summary>
    private static int _cachedEffectEnable = -1;

    /// <summary>
    /// The setter also enables or disables flare layers, lens flares and every AnimalController
    /// that FindObjectsOfType returns at that moment. FindObjectsOfType returns only active
    /// objects, so inactive ones and objects created later keep their own enabled state.
    /// </summary>
    public static bool EffectEnable
    {
        get
        {
            if (_cachedEffectEnable == -1)
            {
                _cachedEffectEnable = PlayerPrefs.GetInt("EffectEnable", 1);
            }
            return _cachedEffectEnable != 0;
        }
        set
        {
            _cachedEffectEnable = value ? 1 : 0;
            PlayerPrefs.SetInt("EffectEnable", _cachedEffectEnable);
            Debug.Log("EffectEnable : " + value.ToString());
            SetFlareLayer(value);

            AnimalController[] controllers = GameObject.FindObjectsOfType<AnimalController>();
            if (controllers != null)
            {
                for (int i1 = 0; i1 < controllers.Length; i1++)
                {
                    AnimalController controller = controllers[i1];
                    controller.enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Public so other code can switch flares without changing the stored EffectEnable value.
    /// </summary>
    public static void SetFlareLayer(bool value)
    {
        var flareLayers = GameObject.FindObjectsOfType<FlareLayer>();
        if (flareLayers != null)
        {
            for (int i1 = 0; i1 < flareLayers.Length; i1++)
            {
                FlareLayer flareLayer = flareLayers[i1];
                flareLayer.enabled = value;
            }
        }

        var sunFlareFlares = GameObject.FindObjectsOfType<LensFlare>();
        if (sunFlareFlares != null)
        {
            for (int i1 = 0; i1 < sunFlareFlares.Length; i1++)
            {
                LensFlare sunFlare = sunFlareFlares[i1];
                sunFlare.enabled = value;
            }
        }
    }

    /// <summary>
    /// Not cached: each read goes to PlayerPrefs. The setter enables or disables every active
    /// Lutify component in the scene.
    /// </summary>
    public static bool LutifyEnable
    {
        get
        {
            return PlayerPrefs.GetInt("LutifyEnable", 1) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("LutifyEnable", value ? 1 : 0);
            Debug.Log("LutifyEnable : " + value.ToString());
            var lutifys = GameObject.FindObjectsOfType<Lutify>();
            if (lutifys != null)
            {
                for (int i1 = 0; i1 < lutifys.Length; i1++)
                {
                    var lutify = lutifys[i1];
                    lutify.enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Switches texture anisotropic filtering globally through QualitySettings; the default is on.
    /// </summary>
    public static bool AnisotropicFilteringEnable
    {
        get
        {
            return PlayerPrefs.GetInt("AnisotropicFilteringEnable", 1) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("AnisotropicFilteringEnable", value ? 1 : 0);
            Debug.Log("AnisotropicFilteringEnable : " + value.ToString());
            QualitySettings.anisotropicFiltering = value ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
        }
    }

    public static QualityLevel AntiAliasing
    {
        get
        {
            return (QualityLevel)PlayerPrefs.GetInt("AntiAliasing", 1);
        }
        set
        {
            PlayerPrefs.SetInt("AntiAliasing", (int)value);
            Debug.Log("AntiAliasing : " + value.ToString());
            SetAntiAlias(value);
        }
    }

    /// <summary>
    /// Lazy cache for Resolution; -1 means not yet read from PlayerPrefs.
    /// </summary>
    private static int _cachedResolution = -1;

    public static QualityLevel Resolution
    {
        get
        {
            if (_cachedResolution == -1)
            {
                _cachedResolution = PlayerPrefs.GetInt("Resolution", 1);
            }
            return (QualityLevel)_cachedResolution;
        }
        set
        {
            // Equal values are skipped, so AppSettings.SetResolution runs only when the level
            // actually changes.
            if (_cachedResolution != (int)value)
            {
                _cachedResolution = (int)value;
                PlayerPrefs.SetInt("Resolution", _cachedResolution);
                Debug.Log("Resolution : " + value.ToString());
                SetResolution(value);
            }
        }
    }

    public static QualityLevel TextureLimit
    {
        get
        {
            return (QualityLevel)PlayerPrefs.GetInt("TextureLimit", 1);
        }
        set
        {
            PlayerPrefs.SetInt("TextureLimit", (int)value);
            Debug.Log("TextureLimit : " + value.ToString());
            SetTextureLimit(value);
        }
    }

    public static QualityLevel Shadow
    {
        get
        {
            return (QualityLevel)PlayerPrefs.GetInt("ShadowQuality", 1);
        }
        set
        {
            PlayerPrefs.SetInt("ShadowQuality", (int)value);
            Debug.Log("ShadowQuality : " + value.ToString());
            SetShadow(value);
        }
    }

    /// <summary>
    /// 跟着分辨率变化的，不单独设置
    /// </summary>
    private static void SetResolution(QualityLevel qualityLevel)
    {
        // If the scene has no AppSettings, the level is still stored but no scale is applied.
        AppSettings settings = GameObject.FindObjectOfType<AppSettings>();
        if (settings != null)
        {
            int level = (int)qualityLevel;
            var scale = ResolutionScale[level];
            settings.SetResolution(scale);
        }
    }

    private static void SetAntiAlias(QualityLevel qualityLevel)
    {
        int level = (int)qualityLevel;
        QualitySettings.antiAliasing = AntiAliasScale[level];
    }

    private static void SetTextureLimit(QualityLevel qualityLevel)
    {
        int level = (int)qualityLevel;
        QualitySettings.globalTextureMipmapLimit = TextureLimitScale[level];
    }

    /// <summary>
    /// Medium uses hard shadows only at medium resolution, and High uses all shadows at high
    /// resolution. The distance is then read from ShadowDistanceScale by the level's integer value.
    /// </summary>
    private static void SetShadow(QualityLevel qualityLevel)
    {
        if (qualityLevel == QualityLevel.Low)
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }
        else if (qualityLevel == QualityLevel.Medium)
        {
            QualitySettings.shadows = ShadowQuality.HardOnly;
            QualitySettings.shadowResolution = ShadowResolution.Medium;
        }
        else if (qualityLevel == QualityLevel.High)
        {
            QualitySettings.shadows = ShadowQuality.All;
            QualitySettings.shadowResolution = ShadowResolution.High;
        }

        int level = (int)qualityLevel;
        QualitySettings.shadowDistance = ShadowDistanceScale[level];
    }

    public static void Save()
    {
        // Writes PlayerPrefs to disk. The setters above only change the values in memory until
        // this runs or the application quits normally.
        PlayerPrefs.Save();
    }
}
