/*
 * Popup for extending the rent of the currently active egg plane by a chosen number of days.
 * OnBringIn reads the active config and works out how many whole days remain until the event's
 * EndTime, keeping that as the upper bound. The minus and plus handlers move _number between 1 and
 * that bound. Refresh pushes the count, button states and affordability into the bound properties.
 * Confirming checks the blueprint count against the days chosen and asks for extra confirmation
 * when the maximum is picked; Rent then sends the request and updates the local profile.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_RenewEggPlane : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Property<string> _privateMsgProperty = new Property<string>();

        private readonly Property<bool> _privateCanMinusProperty = new Property<bool>();

        private readonly Property<bool> _privateCanPlusProperty = new Property<bool>();

        private readonly Property<string> _privateTimeProperty = new Property<string>();

        private readonly Property<string> _privateBpIconProperty = new Property<string>();

        private readonly Property<int> _privateValProperty = new Property<int>();

        private readonly Property<bool> _privateCanRenewProperty = new Property<bool>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public string Msg
        {
            get => _privateMsgProperty.GetValue();
            set => _privateMsgProperty.SetValue(value);
        }

        public bool CanMinus
        {
            get => _privateCanMinusProperty.GetValue();
            set => _privateCanMinusProperty.SetValue(value);
        }

        public bool CanPlus
        {
            get => _privateCanPlusProperty.GetValue();
            set => _privateCanPlusProperty.SetValue(value);
        }

        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }

        public string BpIcon
        {
            get => _privateBpIconProperty.GetValue();
            set => _privateBpIconProperty.SetValue(value);
        }

        public int Val
        {
            get => _privateValProperty.GetValue();
            set => _privateValProperty.SetValue(value);
        }

        public bool CanRenew
        {
            get => _privateCanRenewProperty.GetValue();
            set => _privateCanRenewProperty.SetValue(value);
        }


        /// <summary>
        /// _number is the days chosen, kept between 1 and _maxNumber and compared directly with
        /// BlueprintNum in both Refresh and OnTapConfirm.
        /// </summary>
        private int _number;
        private int _maxNumber;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ProlongRent"));
            // The count always restarts at one day when the page opens. If there is no active
            // config the method returns before Refresh, so the bounds and texts are not updated.
            _number = 1;
            var eggConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (eggConfig == null)
            {
                return;
            }

            var eggCode = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig().EggPlaneCode;
            Msg = LanguageManager.GetValue("ProlongRentConfirmMsg", LocalizeUtils.GetPlaneShortName(eggCode));
            BpIcon = UIDataUtils.GetRewardIcon("_R-" + eggConfig.BlueprintResId, false);
            // The start time comes from the rent entry stored for this egg plane code in RentDic,
            // 0 when there is none, converted through the time manager.
            var now = MonoSingleton<TimeManager>.Inst.GetServerTime(
                DataUtil.TryGetInt(ProfileMgr.EggPlaneProfile.RentDic, eggCode, 0));
            // Clamping to 0.1 second keeps _maxNumber at least 1 even when EndTime has passed;
            // otherwise, for example, 129600 seconds (1.5 days) round up to 2 days.
            var remainTotalSeconds = Mathf.Max(0.1f, (float) (eggConfig.EndTime - now).TotalSeconds);
            _maxNumber = Mathf.CeilToInt(remainTotalSeconds / 86400f);
            Refresh();
        }

        private void OnTapMinus()
        {
            if (_number > 1)
            {
                _number--;
                Refresh();
            }
        }

        private void OnTapPlus()
        {
            if (_number < _maxNumber)
            {
                _number++;
                Refresh();
            }
        }

        private void OnTapConfirm()
        {
            // Not enough blueprints: offers a jump to the egg plane page at tab index 2 instead of
            // renting.
            if (ProfileMgr.EggPlaneProfile.BlueprintNum < _number)
            {
                DialogPage.Show("NotEnoughEggBlueprint", "NotEnoughEggBlueprintMsg", null, "Cancel", null,
                    "ForwardNow", () => { PageMgr.ShowBasePage("EggPlanePage", PageParam.Hash("index", 2)); });
                return;
            }

            // Picking the maximum runs up to the event end, so the player first sees the time left
            // from now until EndTime, and Rent only runs from the dialog's Confirm button.
            if (_maxNumber == _number)
            {
                var egg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                var remainSeconds = Mathf.Max(0,
                    (float) (egg.EndTime - MonoSingleton<TimeManager>.Inst.ServerNowTime).TotalSeconds);
                var str = LanguageManager.GetValue("ProlongRentConfirmMsg2",
                    TimeFormatter.FormatTime(remainSeconds));
                DialogPage.Show("Tip", str, null, "Cancel", null, "Confirm", Rent);
            }
            else
            {
                Rent();
            }
        }


        private void Rent()
        {
            string eggPlaneCode = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig().EggPlaneCode;
            // The suit plane code is read before the request so the success callback can store
            // both codes in the local profile.
            string planeCode = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode).SuitPlaneCode;
            Client.BlockedRequest("EggPlaneLogic:RentEggPlane", eggPlaneCode, _number)
                .OnRequestSuccess(_ =>
                {
                    ProfileMgr.LocalUserProfile.SetEggPlane(planeCode, eggPlaneCode);
                    ProfileMgr.LocalUserProfile.SetShownEggPlane(planeCode, eggPlaneCode);
                    Hide(true);
                });
        }

        private void Refresh()
        {
            // These flags follow the same limits the tap handlers check, so the minus and plus
            // states match whether a tap would change anything; Time shows the count with the day
            // suffix, e.g. "+2天" for two days.
            CanMinus = _number > 1;
            CanPlus = _number < _maxNumber;
            Time = $"+{_number}天";
            Val = _number;
            CanRenew = ProfileMgr.EggPlaneProfile.BlueprintNum >= _number;
        }
    }
}
