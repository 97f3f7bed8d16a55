#define USE_AB

using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix;

#if USE_AB
using YooAsset; // 导入YooAsset命名空间
using UnityEngine.SceneManagement;
#endif

public static class Loader
{
    public static void Init()
    {
        UIBinding.TextBinding.I18NModifier = LanguageManager.GetValue;
        UGUIImageBinding.SpriteLoader = SpriteLoader;
        UGUIRawImageBinding.TextureLoader = TextureLoader;
        UGUIRawImageBinding.TextureSizeLoader = TextureSizeLoader;
        UGUIItemCollectionBinding.PrefabLoader = UIPrefabLoader;
        ConfigDataHelper.ConfigLoader = ConfigLoader;
        CfgDataCollection.ScriptableObjectLoader = ScriptableConfigLoader;
        VelviVo.PageMgr.PageLoader = UIPrefabLoader;
        UnitsAudioHelper.AudioConfigLoader = AudioConfigLoader;
        UnitsAudioHelper.AudioLoader = AudioLoader;
        ShadowManager.ShadowTextureLoader = ShadowTextureLoader;

        AdParams.ScriptableConfigLoader = ScriptableConfigLoader<AdParams>;
        PhotonParams.ScriptableConfigLoader = ScriptableConfigLoader<PhotonParams>;
        EmojiUI.EmojiSetting.TextureLoader = TextureLoader;
        VelviVo.TipsMgr.UIPrefabLoader = PrefabLoader.UIPrefabLoader = UIPrefabLoader;
        VelviVo.TipsMgr.SpriteLoader = SpriteLoader;
        
        CustomUI.ImageText.SpriteLoader = SpriteLoader;
        
        UIBinding.UGUIImageLoopAnimationBinding.SpriteLoader = SpriteLoader;
        
        UIEffect.TextHalo.SpriteLoader = SpriteLoader;
    }
    public static AudioClip AudioLoader(string path)
    {
        return string.IsNullOrEmpty(path) ? null : LoadAsset<AudioClip>($"audio_{path}");
    }

    public static string AudioConfigLoader()
    {
        return LoadAsset<TextAsset>($"audio_AudioConfig").text;
    }

    public static Sprite SpriteLoader(string path)
    {
        return string.IsNullOrEmpty(path) ? null : LoadAsset<Sprite>($"ui_sprite_{path}");
    }
    
    public static Texture2D TextureLoader(string path)
    {
        return string.IsNullOrEmpty(path) ? null : LoadAsset<Texture2D>($"ui_texture_{path}");
    }

    public static Texture2D ShadowTextureLoader(string path)
    {
        return TextureLoader(path.ToUpper());
    }

    public static Texture2D PlaneDisplayTextureLoader(string path)
    {
        return TextureLoader(path.ToUpper());
    }

    public static GameObject UIPrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"ui_prefab_{path}");
    }

    public static GameObject GameObjectLoader(string key)
    {
        return LoadAsset<GameObject>(key);
    }
    
    public static GameObject LuaUIPrefabLoader(string path)
    {
        return UIPrefabLoader(path);
    }

    public static T ScriptableConfigLoader<T>(string path) where T : ScriptableObject
    {
        return LoadAsset<T>($"config_{path}");
    }
    
    public static ScriptableObject ScriptableConfigLoader(string path)
    {
        return ScriptableConfigLoader<ScriptableObject>(path);
    }

    public static Vector2 TextureSizeLoader(string path)
    {
        return ScriptableConfigLoader<TextureOriginalSizeData>("TextureOriginalSizeData").GetSize(path);
    }

    public static Material PlaneMaterialLoader(string path)
    {
        return LoadAsset<Material>($"plane_material_{path.ToUpper()}");
    }
    
    public static TextAsset ConfigLoader(string path)
    {
        return string.IsNullOrEmpty(path) ? null : LoadAsset<TextAsset>($"config_{path}");
    }
    
    public static byte[] LuaLoader(string fileName)
    {
        return LoadAsset<TextAsset>($"{fileName}.lua").bytes;
    }

    public static GameObject PlayerPlanePrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"FighterPrefabs_{path.ToUpper()}");
    }
    

    public static GameObject MissilePrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"missile_prefab_{path}");
    }

    public static GameObject BombPrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"bomb_prefab_{path}");
    }

    public static GameObject PodPrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"pod_prefab_{path}");
    }

    public static GameObject GameEctPrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"game_etc_prefab_{path}");
    }

    public static TrailRender TrailLoader()
    {
        return GameEctPrefabLoader("Trail").GetComponent<TrailRender>();
    }

    public static GameObject LightLoader(string name)
    {
        return LoadAsset<GameObject>($"PlaneLight_{name}");
    }

    public static Material MaterialLoader(string name)
    {
        return string.IsNullOrEmpty(name) ? null : LoadAsset<Material>($"material_{name}");
    }

    public static GameObject OtherPlanePrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"AIFighterPrefabs_{path.ToUpper()}");
    }

    public static GameObject EtcUnitPrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"etc_unit_prefab_{path}");
    }

    public static BulletMove BulletLoader()
    {
        return GameEctPrefabLoader("InstantBullet").GetComponent<BulletMove>();
    }

    public static GuardGunBulletMove GuardGunBulletLoader()
    {
        return GameEctPrefabLoader("GuardGunBullet").GetComponent<GuardGunBulletMove>();
    }

    public static SuperCannonBulletMove SuperCannonBulletLoader()
    {
        return GameEctPrefabLoader("SuperCannonBullet").GetComponent<SuperCannonBulletMove>();
    }

    public static ElectroGunBulletMove ElectroGunBulletLoader()
    {
        return GameEctPrefabLoader("ElectroGunBullet").GetComponent<ElectroGunBulletMove>();
    }

    public static CloudBomb CloudBombBulletLoader()
    {
        return GameEctPrefabLoader("CloudBomb").GetComponent<CloudBomb>();
    }

    public static TargetRect TargetRectLoader()
    {
        return UIPrefabLoader("TargetRect").GetComponent<TargetRect>();
    }

    public static FlagTargetRect FlagTargetRectLoader()
    {
        return UIPrefabLoader("FlagTargetRect").GetComponent<FlagTargetRect>();
    }

    public static ArrowBehaviour MissileArrowRadarLoader()
    {
        return UIPrefabLoader("MissileArrowRadar").GetComponent<ArrowBehaviour>();
    }
    
    public static ArrowBehaviour ArrowRadarLoader()
    {
        return UIPrefabLoader("ArrowRadar").GetComponent<ArrowBehaviour>();
    }

    public static ArrowBehaviour FlagArrowRadarLoader()
    {
        return UIPrefabLoader("FlagArrow").GetComponent<ArrowBehaviour>();
    }

    public static MissileTrace MissileTraceLoader()
    {
        return GameEctPrefabLoader("MissileTrace").GetComponent<MissileTrace>();
    }

    public static StunGrenadesTrace StunGrenadesTraceLoader()
    {
        return GameEctPrefabLoader("StunGrenadesTrace").GetComponent<StunGrenadesTrace>();
    }

    public static BombTrace BombLoader()
    {
        return GameEctPrefabLoader("BombTrace").GetComponent<BombTrace>();
    }

    public static Laser LaserLoader()
    {
        return GameEctPrefabLoader("Laser").GetComponent<Laser>();
    }

    public static PlaneSmokeControl PlaneSmokeLoader()
    {
        return GameEctPrefabLoader("PlaneSmoke").GetComponent<PlaneSmokeControl>();
    }

    public static MissileChunk MissileChunkLoader()
    {
        return GameEctPrefabLoader("MissileChunk").GetComponent<MissileChunk>();
    }

    public static FakeBullet FakeBulletLoader()
    {
        return GameEctPrefabLoader("FakeBullet").GetComponent<FakeBullet>();
    }

    public static Font FontLoader(string name)
    {
        return LoadAsset<Font>($"font_{name}");
    }

    public static GameObject UIParticlePrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"ui_effect_prefab_{path}");
    }

    public static GameObject WorldParticlePrefabLoader(string path)
    {
        return LoadAsset<GameObject>($"effect_prefab_{path}");
    }

    public static GameObject MapPrefab(string path)
    {
        return LoadAsset<GameObject>($"map_prefab_{path}");
    }

    public static TextAsset LoadFilterWords(string region)
    {
        return LoadAsset<TextAsset>($"FilterWords_{region}");
    }

    #region 真实资源

    /// <summary>
    /// AB包
    /// </summary>
#if USE_AB

    private static async UniTask<T> LoadAssetAsync<T>(string key) where T : UnityEngine.Object
    {
        // 异步加载资源请注意API的使用
        AssetHandle handle = YooAssets.LoadAssetAsync<T>(key);
        await handle.ToUniTask();
        return handle.AssetObject as T;
    }

    public static T LoadAsset<T>(string key) where T : UnityEngine.Object
    {
        return YooAssets.LoadAssetSync<T>(key).AssetObject as T;
    }
    
    #region 加载场景

    public static async UniTask<Scene> LoadSceneAsync(string sceneName, LoadSceneMode loadSceneMode = LoadSceneMode.Single, uint priority = 100)
    {
        var handle = YooAssets.LoadSceneAsync(sceneName, loadSceneMode, LocalPhysicsMode.None, false, priority);
        await handle.ToUniTask();
        return handle.SceneObject;
    }
    
    public static SceneHandle LoadScene(string sceneName, LoadSceneMode loadSceneMode = LoadSceneMode.Single, uint priority = 100)
    {
        var handle = YooAssets.LoadSceneAsync(sceneName, loadSceneMode, LocalPhysicsMode.None, false, priority);
        return handle;
    }

    #endregion
#endif

    #endregion
}
