/*
 * Represents a chat message that shares a plane, showing the plane's name, short code, category
 * tags, picture and a relative send time. SetUp must run first: it parses the planeInfo JSON into
 * PlaneShareArgs, fills the sender fields from the message and derives the plane display values.
 * Update then refreshes the time text at most every half second. A tap opens the share popup with
 * the same parsed arguments.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class SharePlaneMsgItem : TextMsgItem
    {
        private PlaneShareArgs planeShareArgs;
        public int PlayerId;
        public int TeamId;

        /// <summary>
        /// Time.time of the last tip refresh, used to throttle Update.
        /// </summary>
        private float _lastUpdateTime;
        /// <summary>
        /// Send time in milliseconds, in the same unit as ServerTimestamp_MS in Update.
        /// </summary>
        private long _sentTime;

        private readonly Property<string> _privateTipProperty = new Property<string>();
        private readonly Property<string> _privateLevelImgProperty = new Property<string>();
        private readonly Property<string> _privatePlaneImgProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateLevelBgProperty = new Property<string>();
        private readonly Property<string> _privatePlaneCodeProperty = new Property<string>();

        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value, false);
        }
        public string LevelImg
        {
            get => _privateLevelImgProperty.GetValue();
            set => _privateLevelImgProperty.SetValue(value, false);
        }
        public string PlaneImg
        {
            get => _privatePlaneImgProperty.GetValue();
            set => _privatePlaneImgProperty.SetValue(value, false);
        }
        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value, false);
        }
        public string LevelBg
        { get => _privateLevelBgProperty.GetValue();
            set => _privateLevelBgProperty.SetValue(value, false);
        }
        public string PlaneCode
        {
            get => _privatePlaneCodeProperty.GetValue();
            set => _privatePlaneCodeProperty.SetValue(value, false);
        }
        public void OnTapClick()
        {
            if (PageHepler.BlockWhenOnlyChat())
                return;
            PageMgr.ShowBasePage("PopPage_ShareFighter", PageParam.Hash("PlaneShareArgs", planeShareArgs));
        }
        public void SetUp(IDictionary<string, object> msg)
        {
            planeShareArgs = new PlaneShareArgs();
            string content = DataUtil.TryGetString(msg, "planeInfo", "");
            planeShareArgs.Load(Dravinix.MiniJSON.Json.Deserialize<Dictionary<string, object>>(content));

            Visible = true;
            this.PlayerId = ChatMessageExtensions.GetMessageContent(msg, "SenderId", 0);
            IsMe = PlayerId == UserProfile.Inst.PlayerId;
            _sentTime = ChatMessageExtensions.GetMessageContent(msg, "ServerTimestamp", 0L);
            // When the sender is the local player, the alias shows the localized YOU text instead
            // of the sender's alias.
            Alias = IsMe ? LanguageManager.GetValue("YOU") : ChatMessageExtensions.GetMessageContent<string>(msg, "SenderAlias", null);
            var isSMT = ChatMessageExtensions.GetMessageContent(msg, "SMT", false);
            AliasType = PageHepler.GetAliasType(IsVip, isSMT);
            InitPlaneInfo();
        }
        public void Update()
        {
            // Runs at most once per half second. Because _lastUpdateTime starts at 0, Tip stays
            // unset until an Update call after the first half second of game time.
            if (Time.time - _lastUpdateTime > 0.5f)
            {
                _lastUpdateTime = Time.time;
                // Elapsed whole seconds, rounded; the integer divisions below then floor each
                // unit. For example, 7,250 seconds is past an hour but under a day, so HoursAgo
                // gets 2. A negative value, from a send time ahead of the server clock, is under
                // 60 and shows JustNow.
                int _timeAgo = Mathf.RoundToInt((float)((TimeManager.Inst.ServerTimestamp_MS - this._sentTime) / 1000.0));
                if (_timeAgo < 60)
                {
                    SetTip(LanguageManager.GetValue("JustNow"));
                    return;
                }
                else if (_timeAgo < 60 * 60)
                {
                    SetTip(LanguageManager.GetValue("MinutesAgo", _timeAgo / 60));
                    return;
                }
                else if (_timeAgo < 60 * 60 * 24)
                {
                    SetTip(LanguageManager.GetValue("HoursAgo", _timeAgo / (60 * 60)));
                    return;
                }
                else
                {
                    SetTip(LanguageManager.GetValue("DaysAgo", _timeAgo / (60 * 60 * 24)));
                    return;
                }
            }
        }

        protected void SetTip(string time)
        {
            Tip = time;
        }

        private void InitPlaneInfo()
        {
            PlaneCode = LocalizeUtils.GetPlaneShortName(planeShareArgs.PlaneCode);
            PlaneName = LocalizeUtils.GetPlaneName(planeShareArgs.PlaneCode);

            // The category comes from RealPlaneCode, while the name, short code and picture use
            // PlaneCode.
            Dravinix.PlaneCategory planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeShareArgs.RealPlaneCode);
            // This local shadows the LevelBg property and is copied into it below. A category
            // without a case leaves it empty.
            string LevelBg = string.Empty;
            switch (planeCategory)
            {
                case Dravinix.PlaneCategory.Light: LevelBg = "Sp_Tag_03"; break;
                case Dravinix.PlaneCategory.Medium: LevelBg = "Sp_Tag_01"; break;
                case Dravinix.PlaneCategory.Heavy: LevelBg = "Sp_Tag_02"; break;
                case Dravinix.PlaneCategory.SuperHeavy: LevelBg = "Sp_Tag_04"; break;
            }

            this.LevelBg = LevelBg;
            // Built from the enum name, for example Sp_Heavy for a heavy plane.
            this.LevelImg = "Sp_" + planeCategory;
            this.PlaneImg = UIDataUtils.GetPlaneTexturePath(planeShareArgs.PlaneCode);
        }

    }
}
