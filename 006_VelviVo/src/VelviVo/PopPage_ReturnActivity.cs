/*
 * Tabbed popup for the returning-player activities. The six buttons come from two parallel lists:
 * translateList gives each button's title and theme keys, and pageNameList gives the tab page it
 * opens. The same index is also cast to ReturnActivityType. While open, the page refreshes the
 * end-time countdown each second, updates badge counts on "UserProfileUpdate" and tells
 * UGUIMapController to ignore finger input; OnDismiss undoes all three.
 */
using Effect;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ReturnActivity:AbstractPage
    {
        public string EndTime
        {
            get => _privateEndTimeProperty.GetValue();
            set => _privateEndTimeProperty.SetValue(value);
        }

        public Collection<ActivityBtnModel> BtnList
        {
            get => _privateBtnList;
        }

        readonly Property<string> _privateEndTimeProperty = new Property<string>();

        private readonly Collection<ActivityBtnModel> _privateBtnList = new Collection<ActivityBtnModel>();

        /// <summary>
        /// Both lists must keep the same order and length, because the same index selects the text,
        /// the tab page and the ReturnActivityType value.
        /// </summary>
        List<string> translateList = new List<string>() { "ReturnLogin", "ReturnMission", "ReturnInvestment", "ReturnOffer", "ReturnRecharge", "ReturnDiscount" };

        List<string> pageNameList = new List<string>() { "Login", "Task", "GoodFortune", "Offer", "SumRecharge", "Store" };

        ActivityBtnModel lastBtnModel;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            InitBtns();

            BtnList.OnItemSelect += BtnClickHandler;

            // When IsReturning and a tab was picked before, that tab is reopened; otherwise the
            // first button is selected.
            BtnClickHandler(BtnList.GetItem(IsReturning && lastBtnModel != null ? lastBtnModel.PositionIndex : 0));

            InvokeRepeating("RefreshTimePerSec", 0, 1f);
            Messenger.AddListener("UserProfileUpdate", RefreshMarkCnt);
            UGUIMapController.IgnoreFinger(true);
        }

        void InitBtns()
        {
            for (int i = 0; i < translateList.Count; i++)
            {
                var model = UIBindingHelper.GetItem<ActivityBtnModel>(i, BtnList);
                model.Title = LanguageManager.GetValue("ActTitle_" + translateList[i]);
                model.Theme = LanguageManager.GetValue("ActTheme_" + translateList[i]);
                model.rtType = (ReturnActivityType)i;
            }
            RefreshMarkCnt();
        }

        void RefreshMarkCnt()
        {
            for (int i = 0; i < BtnList.Count; i++)
            {
                var model = BtnList.GetItem(i);
                var markCnt = ProfileMgr.ReturnProfile.GetMarkCntByType(model.rtType);
                // Zero shows no badge and counts above nine are capped, so 12 shows "9+" and 3
                // shows "3".
                model.MarkCnt = markCnt == 0 ? string.Empty : markCnt > 9 ? "9+" : markCnt.ToString();
            }
        }

        void RefreshTimePerSec()
        {
            var seconds = ProfileMgr.ReturnProfile.GetRemainSeconds();
            if (seconds > 0)
            {
                EndTime = LanguageManager.GetAddColonValue("EventEndsIn") + TimeFormatter.FormatTimeByColor(seconds, default(TimeFormatter.TimeUnitType), "#F2E86CFF");
            }
            else
            {
                // Once the remaining time runs out the timer stops and EndTime keeps its last
                // text.
                CancelInvoke("RefreshTimePerSec");
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            UGUIMapController.IgnoreFinger(false);
            BtnList.OnItemSelect -= BtnClickHandler;
            CancelInvoke("RefreshTimePerSec");
            Messenger.RemoveListener("UserProfileUpdate", RefreshMarkCnt);
        }

        void BtnClickHandler(UIBinding.Context context)
        {
            var model = context as ActivityBtnModel;
            if (model != null)
            {
                model.Selected = true;
                // The previous button is unmarked unless it is the same one tapped again.
                if (lastBtnModel != null && lastBtnModel != model)
                {
                    lastBtnModel.Selected = false;
                }
                lastBtnModel = model;
                // The tab name is built from the button's position, e.g. position 1 opens
                // "ReturnActivity_Task".
                ShowTabPage("ReturnActivity_" + pageNameList[lastBtnModel.PositionIndex]);
            }
            BtnList.SelectedItem = null;
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }
    }
}
