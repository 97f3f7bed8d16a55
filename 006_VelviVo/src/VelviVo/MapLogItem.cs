/*
 * Turns one map log record into display state for one row of the map log list and for the bubble
 * shown over the map. Each displayed value sits in a bindable Property, and the public properties
 * only forward to it. PopPage_MapLog obtains a MapLogItem per row and calls InitMapGameMode with
 * the record. When the row is tapped, the page reads PosId, LogType, AirbaseLog and the bubble
 * getters. InitMapGameMode picks title text, icon name, fire and invasion flags and a color pair
 * from the log type and, for airbase logs, from battle type and result.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Debugger = Dravinix.Debugger;

namespace VelviVo
{
    public class MapLogItem : ItemContext
    {
        /// <summary>
        /// Backing stores for the bound values; every public property below reads and writes
        /// through GetValue and SetValue instead of a plain field.
        /// </summary>
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<bool> _privateSelectedProperty = new Property<bool>();
        private readonly Property<Color> _privateBgColorProperty = new Property<Color>();
        private readonly Property<Color> _privateIconBgColorProperty = new Property<Color>();
        private readonly Property<bool> _privateShowFireProperty = new Property<bool>();
        private readonly Property<bool> _privateIsInvasionProperty = new Property<bool>();
        /// <summary>
        /// Shown in the row and returned as the bubble title by GetBubbleTitle.
        /// </summary>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        /// <summary>
        /// Relative "time ago" text, or empty for NormalLevel logs; GetBubbleDesc returns it as the
        /// bubble message.
        /// </summary>
        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }

        /// <summary>
        /// Holds a sprite name string chosen per log type in InitMapGameMode.
        /// </summary>
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        /// <summary>
        /// Set and cleared by the page on tap and on dismiss; nothing in this class sets it.
        /// </summary>
        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }


        public Color BgColor
        {
            get => _privateBgColorProperty.GetValue();
            set => _privateBgColorProperty.SetValue(value);
        }


        public Color IconBgColor
        {
            get => _privateIconBgColorProperty.GetValue();
            set => _privateIconBgColorProperty.SetValue(value);
        }


        /// <summary>
        /// Set to true only for airbase logs whose defence failed: an eviction failure, or a failed
        /// plain defence.
        /// </summary>
        public bool ShowFire
        {
            get => _privateShowFireProperty.GetValue();
            set => _privateShowFireProperty.SetValue(value);
        }

        /// <summary>
        /// Set to true for FindAirBaseEnemy logs and for challenge defences that were lost.
        /// </summary>
        public bool IsInvasion
        {
            get => _privateIsInvasionProperty.GetValue();
            set => _privateIsInvasionProperty.SetValue(value);
        }

        /// <summary>
        /// Building key the page focuses the map on; it is copied from the log, but may be replaced
        /// for airbase logs here and in the page's tap handler.
        /// </summary>
        public string PosId;

        public MapLogType LogType;
        /// <summary>
        /// Non-null only after an AirBaseDefense or AirbaseChallenge record; it is reset to null at
        /// the start of each init, so a value from an earlier call does not survive.
        /// </summary>
        public AirbaseLog AirbaseLog { get; set; }

        /// <summary>
        /// PosId, LogType and AirbaseLog are reset first, then the switch sets Title, Icon,
        /// ShowFire, IsInvasion and colors per type; a type with no case only logs an error and
        /// leaves those values as they were.
        /// </summary>
        public void InitMapGameMode(MapLog mapLog)
        {
            if (mapLog.LogType == MapLogType.NormalLevel)
            {
                Time = "";
            }
            else
            {
                // Passes the seconds elapsed between the client's trusted now and the record's
                // creation; a log created 90 minutes ago passes 5400 to GetTimeAgo.
                Time = LocalizeUtils.GetTimeAgo((MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - mapLog.CreateAt).TotalSeconds);
            }

            PosId = mapLog.PosId;
            LogType = mapLog.LogType;
            AirbaseLog = null;
            switch (mapLog.LogType)
            {
                case MapLogType.BossLevel:
                    // The boss name for the record's level fills the "Map_Invasion" template.
                    Title = LanguageManager.GetValue("Map_Invasion", LocalizeUtils.GetBossName(mapLog.Level));

                    Icon = "Build_boss_Base";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorRed();
                    break;
                case MapLogType.NormalLevel:
                    Title = LanguageManager.GetValue("Map_Invasion", LocalizeUtils.GetGameModeName(mapLog.GameMode));
                    Icon = "Build_Enemy_Base";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorRed();
                    break;
                case MapLogType.FindAirBaseEnemy:
                    // A positive OtherPlayerId means a player opponent; otherwise the name comes
                    // from the airbase AI config entry for AIId.
                    if (mapLog.OtherPlayerId > 0)
                    {
                        // Title is assigned inside the callback, so it may arrive after this
                        // method returns; until then Title keeps its earlier value.
                        UserNameCacheUtils.GetUserName(mapLog.OtherPlayerId, name => { Title = LanguageManager.GetValue("Map_Invasion", name); });
                    }
                    else
                    {
                        Title = LanguageManager.GetValue("Map_Invasion", CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(mapLog.AIId).AIName);
                    }

                    Icon = "Build_AirBsse_Red";
                    ShowFire = false;
                    IsInvasion = true;
                    SetColorRed();
                    break;
                // CaolSato and LtGenVictor get the same title, icon and colors; only the stored
                // log type differs.
                case MapLogType.CaolSato:
                    Title = LanguageManager.GetValue("Map_Invasion", LocalizeUtils.GetGameModeName(mapLog.GameMode));
                    Icon = "Build_Boss_Challenge";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorPurple();
                    break;
                case MapLogType.LtGenVictor:
                    Title = LanguageManager.GetValue("Map_Invasion", LocalizeUtils.GetGameModeName(mapLog.GameMode));
                    Icon = "Build_Boss_Challenge";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorPurple();
                    break;
                case MapLogType.Infinite:
                    Icon = "Build_AirSupremacy";
                    // Infinite records are cast to InfiniteMapLog to read BattleTypeEnum; the page
                    // builds Infinite entries as InfiniteMapLog.
                    Title = LanguageManager.GetValue("MapModeOpenTip", LocalizeUtils.GetInfiniteBattleNameLong(((InfiniteMapLog)mapLog).BattleTypeEnum));
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorPurple();
                    break;
                case MapLogType.LevelLimitedTime:
                    // The activity name key is built from the "BATitle_" prefix plus ActMode, then
                    // wrapped in the "MapModeOpenTip" template.
                    Title = LanguageManager.GetValue("MapModeOpenTip", LanguageManager.GetValue("BATitle_" + mapLog.ActMode));
                    Icon = "Build_chan_gui_huo_dong";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorPurple();
                    break;
                case MapLogType.ScoreLimitedTime:
                    Title = LanguageManager.GetValue("MapModeOpenTip", LanguageManager.GetValue("CLG_SC"));
                    Icon = "Build_te_xu_xian_shi";
                    ShowFire = false;
                    IsInvasion = false;
                    SetColorPurple();
                    break;
                // Both airbase types are cast to AirbaseLog and kept on the item so the page can
                // hand it to its airbase panel.
                case MapLogType.AirBaseDefense:
                case MapLogType.AirbaseChallenge:
                    AirbaseLog airbase = (AirbaseLog)mapLog;
                    AirbaseLog = airbase;
                    PosId = airbase.PosId;
                    // Default for airbase logs; only a lost challenge defence turns it back on
                    // below.
                    IsInvasion = false;
                    // Challenge: a lost defence names the challenger through UserAlias and shows
                    // as an invasion in red, and a held defence shows blue; other results leave
                    // Title, Icon and colors unchanged.
                    if (airbase.BattleType == AirbaseAttackType.Challenge)
                    {
                        if (airbase.AttackResult == AirbaseBattleResult.DefendFailed)
                        {
                            Title = LanguageManager.GetValue("LoseStarToChallenger", airbase.UserAlias);
                            SetColorRed();
                            Icon = "Build_AirBsse_Red";
                            ShowFire = false;
                            IsInvasion = true;
                        }
                        else if (airbase.AttackResult == AirbaseBattleResult.DefendSuccess)
                        {
                            Title = LanguageManager.GetValue("DefendBaseSuccessful");
                            SetColorBlue();
                            Icon = "Build_AirBsse_Blue";
                            ShowFire = false;
                        }
                    }
                    else if (airbase.BattleType == AirbaseAttackType.Eviction)
                    {
                        if (airbase.AttackResult == AirbaseBattleResult.DefendFailed)
                        {
                            Title = LanguageManager.GetValue("ChallengeFail");
                            SetColorYellow();
                            Icon = "Build_AirBsse_Blue_Destroy";
                            ShowFire = true;
                        }
                    }
                    else
                    {
                        // Any other battle type points focus at the fixed building key "v9"
                        // instead of the log's PosId; text, icon, fire and colors follow from
                        // success alone.
                        PosId = "v9";
                        bool success = airbase.AttackResult == AirbaseBattleResult.DefendSuccess;
                        Title = LanguageManager.GetValue(success ? "AirbaseDefendSuccessDesc" : "AirbaseDefendFailedDesc");
                        Icon = success ? "Build_AirBsse_Blue" : "Build_AirBsse_Blue_Destroy";
                        ShowFire = !success;
                        if (success)
                        {
                            SetColorBlue();
                        }
                        else
                        {
                            SetColorYellow();
                        }
                    }

                    break;
                default:
                    // Reached by any type without a case.
                    Debugger.LogError($"{mapLog.LogType} 未设置Title 和 Icon");
                    break;
            }
        }

        /// <summary>
        /// GetBubbleTitle and GetBubbleDesc are read by PopPage_MapLog.DelayDispBubble for the
        /// bubble's title and message.
        /// </summary>
        public string GetBubbleTitle()
        {
            return Title;
        }

        public string GetBubbleDesc()
        {
            return Time;
        }

        /// <summary>
        /// Each color helper parses two fixed hex strings; the first becomes the icon background
        /// and the second the row background, so both always change together.
        /// </summary>
        private void SetColorRed()
        {
            ColorUtility.TryParseHtmlString("#ff6c64", out var color);
            IconBgColor = color;
            ColorUtility.TryParseHtmlString("#ff9999", out color);
            BgColor = color;
        }

        private void SetColorYellow()
        {
            ColorUtility.TryParseHtmlString("#edbe35", out var color);
            IconBgColor = color;
            ColorUtility.TryParseHtmlString("#ffe09b", out color);
            BgColor = color;
        }

        private void SetColorBlue()
        {
            ColorUtility.TryParseHtmlString("#7d9eff", out var color);
            IconBgColor = color;
            ColorUtility.TryParseHtmlString("#c9dbff", out color);
            BgColor = color;
        }

        private void SetColorPurple()
        {
            ColorUtility.TryParseHtmlString("#a34ce2", out var color);
            IconBgColor = color;
            ColorUtility.TryParseHtmlString("#da9dff", out color);
            BgColor = color;
        }
    }
}
