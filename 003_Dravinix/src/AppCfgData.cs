/*
 * Maps a flat JSON object of app tuning values onto this class's public properties by reflection.
 * Each property whose name matches a JSON key is converted to the property's type and assigned. A
 * missing key is logged as an error, and an exception is caught and logged per property, so one
 * bad value does not stop the rest. The parsed dictionary is kept so that per-terrain keys such as
 * "SkyOffset_<terrain>" can be looked up later, falling back to the base property.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
namespace Dravinix
{
    public class AppCfgData : TextCfgData
    {
        #region 配置文件定义

        /// <summary>
        /// GetProperties returns the public properties, including inherited ones such as
        /// ConfigFileName, which is why Load skips some names. The static constructor caches them
        /// once for all instances.
        /// </summary>
        private static PropertyInfo[] _properties;

        static AppCfgData()
        {
            _properties = typeof(AppCfgData).GetProperties();
        }

        #region fields

        /// <summary>
        /// Load looks each property up by its exact name, so renaming a property changes the JSON
        /// key it reads.
        /// </summary>
        public float AllowPvpRematchRate { get; private set; }
        public int SkyOffset { get; private set; }
        public int CrashAltitude { get; private set; }
        public bool DisplayFakeBullet { get; private set; }
        public int FakeBulletCnt { get; private set; }
        public int FakeBulletSpeed { get; private set; }
        public float FakeBulletMinItv { get; private set; }
        public float FakeBulletMaxItv { get; private set; }
        public int FakeBulletRandomArea { get; private set; }
        public int FakeBulletRange { get; private set; }
        public float ShowGameModeDelay { get; private set; }
        public float FirstWaveWaitTime { get; private set; }
        public float WaveFixedWaitTime { get; private set; }
        public float WaveStartDelayTime { get; private set; }

        // 回合 Info
        public float TimeInfoFadein { get; private set; }
        public float TimeInfoFadeout { get; private set; }
        public float TimeInfoSustain { get; private set; }

        // 倒计时 Reward
        public float TimeRewardFadein { get; private set; }
        public float TimeRewardFadeout { get; private set; }
        public float TimeRewardSustain { get; private set; }

        // 倒计时 Task
        public float TimeTaskFadein { get; private set; }
        public float TimeTaskFadeout { get; private set; }
        public float TimeTaskSustain { get; private set; }

        public float M2mTriggerSqrDis { get; private set; }

        public float EnterAnimCameraNCP { get; private set; }

        public int RefreshMapInterval { get; private set; }

        public int PromptCollectGoldVal { get; private set; }
        public int PromptCollectChipVal { get; private set; }
        public int PromptCollectOtherVal { get; private set; }

        public float GlobalChatInterval { get; private set; }
        public float FriendChatInterval { get; private set; }
        public float TeamChatInterval { get; private set; }
        public int GlobalChatMaxCount { get; private set; }
        public float WWWTimeOut { get; private set; }

        public int ServerTimezoneOffsetSeconds { get; private set; }


        /// <summary>
        /// 用户等级达到该值首次登陆时会推送公告
        /// </summary>
        public int AutoPopADLevel { get; private set; }
        /// <summary>
        /// 满意度推送开关
        /// </summary>
        public bool QuestionnaireVisible { get; private set; }

        /// <summary>
        /// 满意度推送等级
        /// </summary>
        public int QuestionnaireLevel { get; private set; }

        /// <summary>
        /// 满意度调查问题
        /// </summary>
        public string QuestionnaireUrl { get; private set; }

        /// <summary>
        /// 上传apk信息到服务器
        /// </summary>
        public bool UploadAPKInfo { get; private set; }

        /// <summary>
        /// 对战中途断线
        /// </summary>
        public bool DisconnectInBattle { get; private set; }

        public float GravityArg { get; private set; }

        /// <summary>
        /// 上升消耗
        /// </summary>
        public int ClimboutConsumption { get; private set; }

        /// <summary>
        /// 水平翻滚消耗
        /// </summary>
        public int HoriRollConsumption { get; private set; }

        /// <summary>
        /// 180回头消耗
        /// </summary>
        public int FlipFlopConsumption { get; private set; }

        public float SpeedUpConsumption { get; private set; }

        public int CloseDefer_CPA { get; private set; }
        public int CloseDefer_LTA { get; private set; }
        public int CloseDefer_ColSato { get; private set; }
        public int CloseDefer_LeGenVictor { get; private set; }

        /// <summary>
        /// b4344 新增用于标记1v1的对战总时长的表格，用于同步服务器修改的总时长，单位为秒
        /// </summary>
        public int RoundTime1v1 { get; private set; }

        public int RoundTime2v2 { get; private set; }

        public int OverTimePvp { get; private set; }

        #endregion
        #endregion

        public override string ConfigFileName
        {
            get { return "appCfg"; }
        }

        /// <summary>
        /// Kept after Load, with converted values written back, for the terrain lookups in
        /// GetSkyOffset and GetCrashAltitude.
        /// </summary>
        private Dictionary<string, object> _dict;

        protected override void Load(string txt)
        {
            _dict = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            if (_dict != null && _properties != null)
            {
                foreach (var property in _properties)
                {
                    try
                    {
                        var name = property.Name;
                        // These two names are class members, not config keys, and are never read
                        // from the JSON.
                        if (name != "ConfigFileName" && name != "CfgDataContent")
                        {
                            if (_dict.ContainsKey(name))
                            {
                                var val     = _dict[name];
                                var type    = property.PropertyType;
                                // A null conversion result leaves the property at its previous
                                // value.
                                var vv      = DravinixExtensions.ConvertToBaseType(val, type);
                                if (vv != null)
                                {
                                    // Storing the converted value back means later lookups in
                                    // _dict see the typed value instead of the raw JSON value.
                                    _dict[name] = vv;
                                    property.SetValue(this, vv, null);
                                }
                            }
                            else
                            {
                                // A missing key leaves the property at its default or earlier
                                // value.
                                UnityEngine.Debug.LogError(name + " 字段未配置!");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
            else
            {
                // Reached when the root is not a JSON object or when no properties were cached.
                UnityEngine.Debug.LogError("数据配置错误!");
            }
        }
        public int GetSkyOffset(string terrainName)
        {
            var name = "SkyOffset_" + terrainName;
            // For terrain "X" the key is "SkyOffset_X", and SkyOffset is passed as the fallback
            // when that key is absent.
            return _dict.GetInt(name, SkyOffset);
        }

        public int GetCrashAltitude(TerrainName terrainName)
        {
            // The key uses the enum member's name, so the JSON override keys must match the
            // TerrainName names.
            var name = "CrashAltitude_" + terrainName.ToString();
            return _dict.GetInt(name, CrashAltitude);
        }
    }
}
