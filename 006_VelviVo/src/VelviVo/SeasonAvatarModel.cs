/*
 * List-item models for avatars. AvatarModel exposes bound icon, selection, ownership, clock and
 * border values, and its Click either requests an avatar change, shows a VIP tip or opens the buy
 * popup. OnTapClock opens a bubble whose message is built by a callback from the avatar's
 * remaining time. SeasonManualAvatarModel adds an opened flag and derives a season number from the
 * avatar id.
 */
using System;
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class AvatarModel : ItemContext
    {
        /// <summary>
        /// Config key used for the lookups, change requests, buy popup and localization keys below.
        /// </summary>
        public string avatarId;
        protected readonly Property<string> _privateIconProperty = new Property<string>();
        protected readonly BoolProperty _privateSelectedProperty = new BoolProperty();
        protected readonly BoolProperty _privateOwnProperty = new BoolProperty();
        private readonly BoolProperty _privateShowClockProperty = new BoolProperty();
        private readonly UIBinding.IntProperty _privateBorderIndexProperty = new UIBinding.IntProperty();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        
        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value, false); }
        }  

        public bool Own
        {
            get { return _privateOwnProperty.GetValue(); }
            set { _privateOwnProperty.SetValue(value, false); }
        }

        public bool ShowClock
        {
            get => _privateShowClockProperty.GetValue();
            set => _privateShowClockProperty.SetValue(value, false);
        }

        public int BorderIndex
        {
            get => _privateBorderIndexProperty.GetValue();
            set => _privateBorderIndexProperty.SetValue(value);
        }

        /// <summary>
        /// If owned, a change request is sent only when this avatar differs from the current one,
        /// so tapping the equipped avatar does nothing. If not owned, a VIP-type avatar for a
        /// non-VIP user shows a tip and stops; otherwise the buy popup opens with this id.
        /// </summary>
        public override void Click()
        {
            base.Click();
            var info = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(this.avatarId);
            if (Own)
            {
                if (Singleton<UserProfile>.Inst.UserAvatar != this.avatarId)
                {
                    Client.BlockedRequest("ProfileLogic:ChangeAvatar", this.avatarId);                    
                }
            }
            else
            {
                if (info.type == AvatarType.VIP && !ProfileMgr.VipProfile.IsVip())
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NeedVIP"), Color.white);
                    return;
                }

                PageMgr.ShowPopPage("PopPage_BuyAvatar", PageParam.Hash("id", this.avatarId));               
            }
        }
        /// <summary>
        /// Reads the localized ActRwd_Avatar&lt;id&gt; text, which must have at least two
        /// newline-separated lines: the first becomes the bubble title and the second the message
        /// body.
        /// </summary>
        public void OnTapClock()
        {
            var infoText = LanguageManager.GetValue($"ActRwd_Avatar{this.avatarId}");

            var lines = infoText.Split(new[] { '\n' });
            MonoSingletonAC<BubbleManager>.Inst.Show(
                "GeneralBubble",
                BubbleDirection.Upper,
                PageParam.Hash(
                    "title",
                    lines[0],
                    "getMsgFunc",
                    new Func<string>(() =>
                        {
                            // Evaluated when the bubble calls it; returns null once the remaining
                            // seconds reach zero or below.
                            var remainSeconds = ProfileMgr.AvatarProfile.GetRemainSeconds(this.avatarId);
                            if (remainSeconds <= 0)
                            {
                                return null;
                            }
                            var message = "";
                            // For avatar "206", the second line is a format string whose first
                            // placeholder is filled with 30.
                            if (this.avatarId == "206")
                            {
                                message = string.Format(lines[1], 30);
                            }
                            else
                            {
                                message = lines[1];
                            }
                            // The result is the body, a blank line, the remaining-time label, and
                            // the time in its two largest units.
                            return message + "\n\n" + LanguageManager.GetAddColonValue("RemainingTime") + TimeFormatter.FormatTime(remainSeconds, TimeFormatter.TimeUnitType.LargestTwoUnit);
                        })));
        }
    }
    public class SeasonManualAvatarModel : AvatarModel
    {
        /// <summary>
        /// Strips "Avatar_" and parses the rest, so "Avatar_5" gives 5.
        /// </summary>
        public int SeasonId => avatarId.Replace("Avatar_", string.Empty).TryParseInt();
        private readonly BoolProperty _privateOpenedProperty = new BoolProperty();
        public bool Opened
        {
            get => _privateOpenedProperty.GetValue();
            set => _privateOpenedProperty.SetValue(value, false);
        }
    }
}
