/*
 * Shows a share pop-up for one of four invite kinds, chosen by the shareType param: EF5, TK2, RTS
 * or anniversary squad. OnBringIn fills the title, tips, a highlighted code line and a link line
 * for that kind, and stores the bare link in _url. OnTapCopy and OnTapShare later rebuild text
 * from _url and the same code source, so they rely on OnBringIn having run first. Copy puts plain
 * label-plus-value text on the system clipboard, while share passes a message and the link to
 * ShareBinding.
 */
using PolySDKApi;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_InvitePilot : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Property<string> _privateTips1Property = new Property<string>();

        private readonly Property<string> _privateTips3Property = new Property<string>();

        private readonly Property<string> _privateInviteCodeProperty = new Property<string>();

        private readonly Property<string> _privateInviteUrlProperty = new Property<string>();
        /// <summary>
        /// ShareType is compared against these values. AnniversarySquad is 2 and RTSShareType is 3,
        /// so the numeric order differs from the order of the branches.
        /// </summary>
        public static int EF5ShareType = 0;
        public static int TK2ShareType = 1;
        public static int AnniversarySquad = 2;
        private string _url;
        private int ShareType;
        public static int RTSShareType = 3;

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public string Tips1
        {
            get { return _privateTips1Property.GetValue(); }
            set { _privateTips1Property.SetValue(value); }
        }

        public string Tips3
        {
            get { return _privateTips3Property.GetValue(); }
            set { _privateTips3Property.SetValue(value); }
        }

        public string InviteCode
        {
            get { return _privateInviteCodeProperty.GetValue(); }
            set { _privateInviteCodeProperty.SetValue(value); }
        }

        public string InviteUrl
        {
            get { return _privateInviteUrlProperty.GetValue(); }
            set { _privateInviteUrlProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Defaults to EF5 when no shareType is given. A value matching none of the four leaves
            // every text unset and _url null.
            ShareType = Param.TryGet("shareType", EF5ShareType);
            if (ShareType == EF5ShareType)
            {
                RefreshEF5Share();
            }
            else if (ShareType == TK2ShareType)
            {
                RefreshTK2Share();
            }
            else if (ShareType == RTSShareType)
            {
                RefreshRTSShare();
            }
            else if (ShareType == AnniversarySquad)
            {
                RefreshAnniversarySquadShare();
            }
        }

        private void RefreshEF5Share()
        {
            Tips1 = "EnterComradeGiftCodePlaceTip".GetValue();
            Tips3 = "CopyLinkToShare".GetValue();
            Title = "PilotLeagueTab1".GetValue().ToTitleUpper();
            // The label gets a colon appended at the end and is wrapped in highlight markup; the
            // code follows it unhighlighted.
            InviteCode = ("MyComradeGiftCode".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B")
                         + ProfileMgr.InviteProfile.GetInviteCode();
            // EF5 builds its link from the invite code, the URL-encoded alias and the tag
            // "EF5Share". The other kinds take a ready-made link from their profile.
            _url = ServerConfig.GetInvitationUrl(ProfileMgr.InviteProfile.GetInviteCode(),
                Utils.UrlEncode(Singleton<UserProfile>.Inst.UserAlias), "EF5Share");
            InviteUrl = ("MyInvitationLink".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B") + _url;
        }

        private void RefreshTK2Share()
        {
            Tips1 = "RecommendToFriendTip".GetValue();
            Tips3 = "ShareLinkToFriendTip".GetValue();
            Title = "RecommendToFriend".GetValue().ToTitleUpper();
            InviteCode = ("MyRecommendCode".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B")
                         + ProfileMgr.VGRecommendTK2Profile.GetInviteCode();
            _url = ProfileMgr.VGRecommendTK2Profile.GetInvitationUrl();
            InviteUrl = ("MyRecommendLink".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B") + _url;
        }

        private void RefreshRTSShare()
        {
            // Both tip keys switch to their _GrandWarfare variants when the channel check in
            // GameConfigExtensions returns true.
            Tips1 = (GameConfigExtensions.IsGoogleOrRustoreChannel() ? "RecommendRTSToFriendTip_GrandWarfare" : "RecommendRTSToFriendTip").GetValue();
            Tips3 = (GameConfigExtensions.IsGoogleOrRustoreChannel() ? "ShareRTSLinkToFriendTip_GrandWarfare" : "ShareRTSLinkToFriendTip").GetValue();
            Title = "RecommendToFriend".GetValue().ToTitleUpper();
            InviteCode = ("MyRecommendCode".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B")
                         + ProfileMgr.VGRecommendRTSProfile.GetInviteCode();
            _url = ProfileMgr.VGRecommendRTSProfile.GetInvitationUrl();
            InviteUrl = ("MyRecommendLink".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B") + _url;
        }
        private void RefreshAnniversarySquadShare()
        {
            Tips1 = "JoinGroupTip".GetValue();
            Tips3 = "InviteFriendJoinGroupTip".GetValue();
            Title = "PilotLeagueTab1".GetValue().ToTitleUpper();
            // The squad id appears where the other kinds show an invite code.
            InviteCode = ("MyGroupID".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B") + ProfileMgr.AnniversarySquadProfile.SquadId.ToString();
            _url = ProfileMgr.AnniversarySquadProfile.GetInvitationUrl();
            InviteUrl = ("MyInvitationLink".GetAddColonValue(AppendPos.End)).FormatStringHighlight("#2A3A4B") + _url;
        }

        public override void OnDismiss(bool destroyed)
        {
        }

        /// <summary>
        /// Analytics is recorded only for the anniversary squad, after the share call.
        /// </summary>
        public void OnTapShare()
        {
            ShareTo();
            if (ShareType == AnniversarySquad)
            {
                GA.GameAnalysis.GA_AnniversaryInviteFriend();
            }
        }

        /// <summary>
        /// Clipboard text repeats the labels without highlight markup, with the code on the first
        /// line and the link on the second. The success tip shows even when no branch matched and
        /// nothing was copied.
        /// </summary>
        public void OnTapCopy()
        {
            if (ShareType == EF5ShareType)
            {
                GUIUtility.systemCopyBuffer = "MyComradeGiftCode".GetAddColonValue(AppendPos.End)
                    + ProfileMgr.InviteProfile.GetInviteCode()
                    + "\n" + "MyInvitationLink".GetAddColonValue(AppendPos.End) + _url;
            }
            else if (ShareType == TK2ShareType)
            {
                GUIUtility.systemCopyBuffer = "MyRecommendCode".GetAddColonValue(AppendPos.End)
                    + ProfileMgr.VGRecommendTK2Profile.GetInviteCode()
                    + "\n" + "MyRecommendLink".GetAddColonValue(AppendPos.End) + _url;
            }
            else if (ShareType == RTSShareType)
            {
                GUIUtility.systemCopyBuffer = "MyRecommendCode".GetAddColonValue(AppendPos.End)
                                              + ProfileMgr.VGRecommendRTSProfile.GetInviteCode()
                                              + "\n" + "MyRecommendLink".GetAddColonValue(AppendPos.End) + _url;
            }
            else if (ShareType == AnniversarySquad)
            {
                // This branch labels the copied link MyGroupLink, while the screen shows
                // MyInvitationLink.
                GUIUtility.systemCopyBuffer = $"{"MyGroupID".GetAddColonValue(AppendPos.End)}{ProfileMgr.AnniversarySquadProfile.SquadId}\n" + "MyGroupLink".GetAddColonValue(AppendPos.End) + _url;
            }

            TipsMgr.Inst.Create("CopySuccessful");
        }

        /// <summary>
        /// Each branch passes the full message, ending in a newline and the link, plus the bare
        /// link as a second argument.
        /// </summary>
        private void ShareTo()
        {
            if (ShareType == EF5ShareType)
            {
                // The first out value is discarded; only the second is used as the message prefix.
                LocalizeUtils.GetDistributionShareText(out string _, out string value);
                ShareBinding.ShareTextTo(
                    value + ProfileMgr.InviteProfile.GetInviteCode() + "\n" + _url, _url);
            }
            else if (ShareType == TK2ShareType)
            {
                string inviteTipKey = "DownloadTK2Tip";
                string inviteMsgKey = "DownloadTK2Message";

                inviteTipKey.GetValue();
                // The message key is formatted with the recommend code, then followed by a newline
                // and the link.
                ShareBinding.ShareTextTo(
                    inviteMsgKey.GetValue(ProfileMgr.VGRecommendTK2Profile.GetInviteCode())+ "\n" + _url, _url);
            }
            else if(ShareType == RTSShareType)
            {
                string inviteTipKey = "DownloadRTSTip";
                string inviteMsgKey = "DownloadRTSMessage";

                inviteTipKey.GetValue();
                ShareBinding.ShareTextTo(
                    inviteMsgKey.GetValue(ProfileMgr.VGRecommendRTSProfile.GetInviteCode())+ "\n" + _url
                    , _url);
            }
            else if (ShareType == AnniversarySquad)
            {
                string inviteTipKey = "8AnniversaryShareTitle";
                string inviteMsgKey = "8AnniversaryShareMsg";

                inviteTipKey.GetValue();
                ShareBinding.ShareTextTo(
                    inviteMsgKey.GetValue(ProfileMgr.AnniversarySquadProfile.SquadId) + "\n" + _url, _url);
            }
        }
    }
}
