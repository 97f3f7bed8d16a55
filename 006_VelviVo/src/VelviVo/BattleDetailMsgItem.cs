/*
 * Turns a chat message that carries a battle report into a list item. SetUp reads the sender
 * fields, marks the item as the local player's when the ids match, and parses the JSON text
 * content to pick a localized title and icon by game mode. Update refreshes a relative "time ago"
 * tip from the server timestamp. Tapping opens a detail popup with the raw battle JSON. SetUp has
 * to run first, because Update and the tap handler rely on _sentTime, _battleData and _gameMode,
 * which it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class BattleDetailMsgItem : TextMsgItem
    {
        /// <summary>
        /// Expects "msgId" to be present and boxed as a long. A missing key makes the indexer
        /// throw, and a boxed int makes the unboxing cast throw.
        /// </summary>
        public void SetUp(IDictionary<string, object> msg)
        {
            Visible = true;
            long msgId = (long) msg["msgId"];
            PlayerId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderId);
            TeamId = ChatMessageExtensions.GetMessageContent<int>(msg, ChatMessageAttribute.SenderTeamId);
            MsgId = (long) msgId;
            IsMe = PlayerId == UserProfile.Inst.PlayerId;
            // The local player sees the localized "you" label instead of their own alias.
            Alias = IsMe ? LanguageManager.GetValue(Constant.YOU) : ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.SenderAlias);
            IsVip = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.IsVip);
            var isAdmin = ChatMessageExtensions.GetMessageContent<bool>(msg, ChatMessageAttribute.SMT);
            _sentTime = ChatMessageExtensions.GetMessageContent<long>(msg, ChatMessageAttribute.ServerTimestamp);
            // The alias style is derived from the VIP and admin flags read just above.
            AliasType = PageHepler.GetAliasType(IsVip, isAdmin);

            BattleMail = LanguageManager.GetValue("BattleMail");

            _battleData = ChatMessageExtensions.GetMessageContent<string>(msg, ChatMessageAttribute.TextContent);
            // The text content is itself a JSON object. Its "md" key gives the game mode id, and
            // "fb" equal to 1 marks a training match.
            var battleData = Dravinix.MiniJSON.Json.Deserialize(_battleData) as Dictionary<string, object>;
            GameMode tgm = (GameMode)DataUtil.TryGetInt(battleData, "md");
            bool isTraining = DataUtil.TryGetInt(battleData, "fb") == 1;
            // Kept for OnTapShowDetail, which checks it for infinite modes and passes it to the
            // popup.
            _gameMode = tgm;
            // Each known mode sets both the title Msg and the icon. Only the 1V1, 2V2 and 4V4
            // cases switch to a training title when fb is 1.
            switch (tgm)
            {
                case GameMode.EF5_1V1:
                    Msg = LanguageManager.GetValue(isTraining ? "1V1Training" : "EmailTitle_1V1");
                    ModeIcon = "BattleReport_1V1";
                    break;
                case GameMode.EF5_2V2:
                    Msg = LanguageManager.GetValue(isTraining ? "2V2Training" : "EmailTitle_2V2");
                    ModeIcon = "BattleReport_2V2";
                    break;
                case GameMode.EF5_4V4:
                    Msg = LanguageManager.GetValue(isTraining ? "4V4Training" : "EmailTitle_4V4");
                    ModeIcon = "BattleReport_4V4";
                    break;
                case GameMode.EW_200V200:
                    Msg = LanguageManager.GetValue("EmpireWar");
                    ModeIcon = "BattleReport_WorldWar";
                    break;
                case GameMode.EF5_ControlPoint:
                    Msg = LanguageManager.GetValue("AirSupremacy_CaptureFlag");
                    ModeIcon = "BattleReport_Flag";
                    break;
                case GameMode.EF5_DuelOf400:
                    Msg = LanguageManager.GetValue("AirSupremacy_Scuffle");
                    ModeIcon = "BattleReport_Scuffle";
                    break;
                case GameMode.EF5_FleetRaid:
                    Msg = LanguageManager.GetValue("AirSupremacy_FleetRaid");
                    ModeIcon = "BattleReport_ShipRaid";
                    break;
                case GameMode.EF5_WCS2018_1:
                    Msg = LanguageManager.GetValue(Constant.PHOTON_VER_CHAMPIONSLEAGUE_1);
                    ModeIcon = "BattleReport_ChampionsCup01";
                    break;
                case GameMode.EF5_WCS2018_2:
                    Msg = LanguageManager.GetValue(Constant.PHOTON_VER_CHAMPIONSLEAGUE_2);
                    ModeIcon = "BattleReport_ChampionsCup02";
                    break;
                case GameMode.EF5_WCS2018_3:
                    Msg = LanguageManager.GetValue(Constant.PHOTON_VER_CHAMPIONSLEAGUE_3);
                    ModeIcon = "BattleReport_ChampionsCup03";
                    break;
                default:
                    // Ids above 1000 carry an activity mode offset by 1000. For example, md 1003
                    // becomes ActMode 3 with the level challenge icon. Any other unlisted id
                    // leaves Msg and ModeIcon as they were.
                    if ((int)tgm > 1000)
                    {
                        int teamMode = (int)tgm - 1000;
                        ActMode mode = (ActMode)teamMode;
                        Msg = LocalizeUtils.GetActModeName(mode);
                        ModeIcon = "BattleReport_LevelChallenge";
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Compares Time.time with the last refresh, so the tip is recomputed at most once every
        /// 0.5 seconds rather than every frame.
        /// </summary>
        public void Update()
        {
            if(Time.time - _lastUpdateTime <= 0.5f)
                return;

            _lastUpdateTime = Time.time;
            // 时间差（秒）
            var s = Mathf.RoundToInt((float)((TimeManager.Inst.ServerTimestamp_MS - _sentTime)/1000d));
            if(s < 60)
            {
                SetTip(LanguageManager.GetValue("JustNow"));
                return;
            }

            if(s < 3600)
            {
                // Integer division floors the value, so 90 s shows 1 minute and 3599 s shows 59.
                SetTip(LanguageManager.GetValue("MinutesAgo", s/60));
                return;
            }

            if(s < 86400)
            {
                // This tier covers 3600 to 86399 s, showing 1 to 23 hours.
                SetTip(LanguageManager.GetValue("HoursAgo", s/3600));
                return;
            }
            
            // From 86400 s up, whole days are shown; for example, 200000 s gives 2.
            SetTip(LanguageManager.GetValue("DaysAgo", s / 86400));
        }

        /// <summary>
        /// Subclasses may override how the formatted age is shown; the base simply stores it in
        /// Tip.
        /// </summary>
        protected virtual void SetTip(string time)
        {
            Tip = time;
        }

        private void OnTapShowDetail()
        {
            // Returns without opening anything when BlockWhenOnlyChat reports true.
            if(PageHepler.BlockWhenOnlyChat()) return;
            // Infinite battle modes get their own popup, which receives only the JSON. Every other
            // mode also passes the mode id.
            if (GameModeHelper.IsInfiniteBattleMode(_gameMode))
            {
                PageMgr.ShowPopPage("PopPage_BattleDetailInfinite", PageParam.Hash("data", _battleData));
            }
            else
            {
                PageMgr.ShowPopPage(Constant.PopPage_BattleDetail, PageParam.Hash("data", _battleData, "gameModeId", _gameMode));
            }
        }

        protected readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        protected readonly UIBinding.Property<string> _privateModeIconProperty = new UIBinding.Property<string>();

        public string ModeIcon
        {
            get => _privateModeIconProperty.GetValue();
            set => _privateModeIconProperty.SetValue(value);
        }

        /// <summary>
        /// Starts at 0, so the first Update once Time.time passes 0.5 s fills the tip.
        /// </summary>
        float _lastUpdateTime = 0;
        /// <summary>
        /// Server send time in milliseconds, set by SetUp.
        /// </summary>
        long _sentTime = 0;

        readonly UIBinding.Property<string> _privateBattleMailProperty = new UIBinding.Property<string>();

        public string BattleMail
        {
            get { return _privateBattleMailProperty.GetValue(); }
            set { _privateBattleMailProperty.SetValue(value); }
        }
        public int PlayerId;
        public int TeamId;
        /// <summary>
        /// Raw JSON string from the message, handed unparsed to the detail popup.
        /// </summary>
        string _battleData;
        GameMode _gameMode;
    }
}
