/*
 * Popup for writing a mail addressed to all team members. OnCreate clears the fields and hooks
 * change handlers that trim the title and content to their configured maximum lengths as they
 * change. OnTapSend checks send permission, strips newlines from the title, rejects empty or
 * sensitive text, then sends a blocked request with the filtered text and the sender's team title.
 * Each failed check shows a tip and returns without hiding the page.
 */
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SendTeamMail : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return this._privateTitleProperty.GetValue(); }
            set { this._privateTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateMailTitleProperty = new UIBinding.Property<string>();

        public string MailTitle
        {
            get { return this._privateMailTitleProperty.GetValue(); }
            set { this._privateMailTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateMailContentProperty = new UIBinding.Property<string>();

        public string MailContent
        {
            get { return this._privateMailContentProperty.GetValue(); }
            set { this._privateMailContentProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateMailReceiverProperty = new UIBinding.Property<string>();

        public string MailReceiver
        {
            get { return this._privateMailReceiverProperty.GetValue(); }
            set { this._privateMailReceiverProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            MailTitle = string.Empty;
            MailContent = string.Empty;
            _privateMailTitleProperty.OnChange += OnMailTitleChange;
            _privateMailContentProperty.OnChange += OnMailContentChange;
        }

        public override void OnBringIn()
        {
            // These are set on every bring-in, while the fields cleared in OnCreate are only reset
            // once.
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("LegionMailTitle"));
            MailReceiver = LanguageManager.GetValue("AllLegionMember");
        }

        public override void OnDismiss(bool destroyed)
        {
        }

        public void OnTapSend()
        {
            // Permission for the current user id is checked before any text is examined.
            if (!ProfileMgr.TeamProfile.CanSendMail(Singleton<UserProfile>.Inst.id))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SendMailPermissionTip");
                return;
            }

            // The emptiness test runs on the title after RemoveNewline has been applied.
            MailTitle = InputFilter.RemoveNewline(MailTitle);
            if (string.IsNullOrEmpty(MailTitle))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MailTitleIsNull");
                return;
            }

            bool hasSensitiveWords = false;
            int maxLength = CfgDataCollection.GetMiscCfgData().MailTitleMaxLength;
            // A non-positive config value falls back to 16 characters. Content falls back to 300
            // in the same way below.
            if (maxLength <= 0)
                maxLength = 16;
            // Filter also receives the length limit. Its result is written back only when no
            // sensitive words were reported.
            var title = InputFilter.Filter(MailTitle, out hasSensitiveWords, maxLength);
            if (hasSensitiveWords)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MailTitleContainsSensitiveWords");
                return;
            }

            MailTitle = title;

            // Content is not passed through RemoveNewline, unlike the title.
            if (string.IsNullOrEmpty(MailContent))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MailContentIsNull");
                return;
            }

            maxLength = CfgDataCollection.GetMiscCfgData().MailContentMaxLength;
            if (maxLength <= 0)
                maxLength = 300;
            var content = InputFilter.Filter(MailContent, out hasSensitiveWords, maxLength);
            if (hasSensitiveWords)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MailContentContainsSensitiveWords");
                return;
            }

            MailContent = content;
            // Sends title, content and the sender's team title cast to int. The page hides right
            // after the request is issued, without waiting for the reply. The fields are cleared
            // only in the success callback.
            Client.BlockedRequest("MailLogic:SendTeamMail", MailTitle, MailContent, (int) ProfileMgr.TeamProfile.GetTeamTitle(Singleton<UserProfile>.Inst.id))
            .OnRequestSuccess(t =>
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("MailSentSuccessfully");
                MailTitle = string.Empty;
                MailContent = string.Empty;
            });
            Hide(true);
        }

        /// <summary>
        /// Runs on every change to MailTitle, including the writes in OnTapSend. For example, with
        /// a limit of 16, a 20-character title is cut to its first 16 characters.
        /// </summary>
        public void OnMailTitleChange(bool forceChange)
        {
            int nameMaxLength = CfgDataCollection.GetMiscCfgData().MailTitleMaxLength;
            if (nameMaxLength <= 0)
                nameMaxLength = 16;
            // This uses the same fallback as OnTapSend. The SetValue(..., true) call
            // re-enters this handler, but the second pass is already within the limit.
            if (MailTitle != null && MailTitle.Length > nameMaxLength)
            {
                _privateMailTitleProperty.SetValue(MailTitle.Substring(0, nameMaxLength), true);
            }
        }

        /// <summary>
        /// Mirrors the title handler, with a fallback limit of 300. For example, a 305-character
        /// text keeps its first 300 characters, and the re-entered call then finds it within the
        /// limit.
        /// </summary>
        public void OnMailContentChange(bool forceChange)
        {
            int nameMaxLength = CfgDataCollection.GetMiscCfgData().MailContentMaxLength;
            if (nameMaxLength <= 0)
                nameMaxLength = 300;
            if (MailContent != null && MailContent.Length > nameMaxLength)
            {
                _privateMailContentProperty.SetValue(MailContent.Substring(0, nameMaxLength), true);
            }
        }
    }
}
