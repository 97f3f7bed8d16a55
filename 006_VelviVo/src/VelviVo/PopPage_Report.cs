/*
 * Popup for reporting another player. OnBringIn reads the player id, source, alias and extra
 * report data from the page parameters. It fills ReasonList with one ReportItem per report type,
 * leaving out the chat-to-friend types unless the report comes from the chat page. OnItemSelect
 * keeps a single item marked through SelectIndex. OnTapConfirm checks the choice and the typed
 * reason, filters the text, then sends the report and handles the result codes.
 */
using UnityEngine;
using UIBinding;
using Effect;
using Dravinix;
using DG.Tweening;

namespace VelviVo
{
    public class ReportItem : ItemContext
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public string Des
        {
            get => _privateDesProperty.GetValue();
            set => _privateDesProperty.SetValue(value);
        }

        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }

        Property<string> _privateTitleProperty = new Property<string>();

        Property<string> _privateDesProperty = new Property<string>();

        Property<bool> _privateSelectedProperty = new Property<bool>();

        public int ReportType { get; private set; }
        
        /// <summary>
        /// Localization keys are numbered from one, so report type 0 reads "ReportTitle_1" and
        /// "ReportDes_1".
        /// </summary>
        public void SetUp(int reportType)
        {
            ReportType = reportType;
            var reportKey = reportType + 1;
            Title = LanguageManager.GetValue("ReportTitle_"+reportKey);
            Des = LanguageManager.GetValue("ReportDes_"+reportKey);
        }
    }

    public class PopPage_Report : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public string ConfirmMsg
        {
            get => _privateConfirmMsgProperty.GetValue();
            set => _privateConfirmMsgProperty.SetValue(value);
        }

        public string ReasonTip
        {
            get => _privateReasonTipProperty.GetValue();
            set => _privateReasonTipProperty.SetValue(value);
        }

        public string InputText
        {
            get => _privateInputTextProperty.GetValue();
            set => _privateInputTextProperty.SetValue(value);
        }
        
        public Collection<ReportItem> ReasonList{
            get => _privateReasonList;
        }
        
        public bool ChooseReason
        {
            get => _privateChooseReasonProperty.GetValue();
            set => _privateChooseReasonProperty.SetValue(value);
        }

        Property<string> _privateTitleProperty = new Property<string>();

        Property<string> _privateConfirmMsgProperty = new Property<string>();

        Property<string> _privateReasonTipProperty = new Property<string>();

        Property<string> _privateInputTextProperty = new Property<string>();

        private Collection<ReportItem> _privateReasonList = new Collection<ReportItem>();

        Property<bool> _privateChooseReasonProperty = new Property<bool>();


        int PlayerId { get; set; }
        ReportSource Source { get; set; }
        string UserAlias { get; set; }
        bool ShowAll { get; set; }
        string ReportData { get; set; }

        int SelectIndex { get; set; }

        public override void OnCreate()
        {
         
        }

        public override void OnBringIn()
        {
            PlayerId = Param.TryPopGet<int>("PlayerId");
            Source = Param.TryPopGet<ReportSource>("Source", ReportSource.Other);
            UserAlias = Param.TryPopGet<string>("UserAlias");
            // Only the chat page source shows every report type.
            ShowAll = Source == ReportSource.ChatPage;
            ConfirmMsg = LanguageManager.GetValue("ReportConfirmTip", UserAlias.FormatStringHighlight("#3F5A99"));
            ReportData = Param.TryPopGet<string>("ReportData");

            Title = LanguageManager.GetValue("ReportIssue").ToTitleUpper();

            var i = 0;
            // The loop covers every type value from 0 through ReportType.Other.
            const int ReportTypeCount = (int)ReportType.Other + 1;
            for (var reportType = 0; reportType < ReportTypeCount; reportType++)
            {
                // For other sources any type whose value lies from Chat through Friend inclusive
                // is skipped, and i counts only the items actually shown, so the list stays
                // contiguous.
                if (ShowAll || reportType < (int)ReportType.Chat || reportType > (int)ReportType.Friend)
                {
                    var item = UIBindingHelper.GetItem<ReportItem>(i++, ReasonList);
                    item.SetUp(reportType);
                    item.Selected = false;
                }
            }
            // Items left over from a longer list built on an earlier opening are removed past
            // index i.
            PageHepler.RemoveMoreoutItem<Collection<ReportItem>>(i, ReasonList);
            ReasonList.SelectedItem = null;
            // The handler added here is removed in OnDismiss, so each opening holds one
            // subscription.
            ReasonList.OnItemSelect += OnItemSelect;
            // -1 means no reason chosen; RefreshReasonTip and OnTapConfirm both test for it.
            SelectIndex = -1;
            ChooseReason = false;
            InputText = string.Empty;
            RefreshReasonTip();
        }

        public override void OnDismiss(bool destroyed)
        {
            ReasonList.OnItemSelect -= OnItemSelect;
        }

        void OnItemSelect(ItemContext itemcontext)
        {
            // SelectIndex holds the PositionIndex of the marked item, which lets the previous one
            // be found and unmarked when another is tapped.
            var index = itemcontext.PositionIndex;
            (itemcontext as ReportItem).Selected = true;
            if (SelectIndex > -1)
            {
                ReasonList.GetItem(SelectIndex).Selected = false;
            }
            SelectIndex = index;
            ChooseReason = true;
            RefreshReasonTip();
        }

        void RefreshReasonTip()
        {
            // Shows [0/1] before any choice and [1/1] after, since only one reason can be chosen.
            ReasonTip = LanguageManager.GetValue("SelectReportTypeTip") + $"[{(SelectIndex == -1 ? 0 : 1)}/1]";
        }

        void OnTapConfirm()
        {
            if (SelectIndex == -1)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ReportTypeEmptyTip");
                return;
            }
            
            // Other is the only type that requires a typed reason; whitespace alone counts as
            // empty.
            var type = (int)(ReasonList.SelectedItem as ReportItem).ReportType;
            if (type == (int)ReportType.Other && InputText.IsNullOrWhiteSpace())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ReportReasonEmptyTip");
                return;
            }

            // The text is passed through InputFilter with 200 as its third argument; if any
            // filtered word was found the report is not sent and the player is told why.
            InputText = InputFilter.Filter(InputText, out var hasFilter, 200);
            if (hasFilter)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ReportReasonContainFilterWord");
                return;
            }
            
            // The request carries the source as an int and the type as chosen. On success the
            // report is recorded for this player, the world and friend message views are told to
            // update and the popup closes. Code -50005 shows the already-reported tip, and any
            // other failure shows the localized request result.
            Client.BlockedRequest("GameLogic:ReportUser", PlayerId, (int)Source, type, ReportData, InputText)
                .OnRequestCompleted(result =>
                {
                    if (result.Success)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("ReportSuccess");
                        ProfileMgr.LocalUserProfile.RecordReportData(PlayerId);
                        Messenger<bool>.Broadcast("UpdateWorldMsg", false);
                        Messenger.Broadcast("UpdateFriendMsg");
                        OnTapClose();
                    }
                    else if (result.Code == -50005)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AlreadyReportTip"));
                    }
                    else
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LocalizeUtils.GetRequestResult(result.Code, result.ErrorMsg));
                    }
                });
        }
    }
}
