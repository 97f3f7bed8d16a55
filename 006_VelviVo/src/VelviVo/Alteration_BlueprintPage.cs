/*
 * Hosts a tabbed blueprint screen. ActiveIndex selects the tab: 2 is the exchange page, 3 is the
 * ace-plane template and any other value is the blueprint list. ClickButton switches the sub-page,
 * the top tip and the info button together. An exchange mode lives in static state
 * (IsForExchanging, ExchangeResId, ExchangeTargetPlaneCategory). Setting the mode copies the flag
 * into this page and into PopPage_Alteration when they exist; clearing it also restores the tip
 * and broadcasts MSG_RefreshBlueprint. SelectBp2Exchange enters the mode and moves to tab 1, and
 * OnTapCancel leaves it and moves to tab 2.
 */
using System;
using Dravinix;

namespace VelviVo
{
    public class Alteration_BlueprintPage : AbstractPage
    {

        /// <summary>
        /// Backing field for IsForExchanging. Being static, the mode stays set across page
        /// instances.
        /// </summary>
        private static bool _isForExchanging;
        public static PlaneCategory ExchangeTargetPlaneCategory;
        public static string ExchangeResId;

        public int ActiveIndex
        {
            get
            {
                return _privateActiveIndexProperty.GetValue();
            }
            set
            {
                _privateActiveIndexProperty.SetValue(value);
            }
        }
        public string TopTip
        {
            get
            {
                return _privateTopTipProperty.GetValue();
            }
            set
            {
                _privateTopTipProperty.SetValue(value);
            }
        }
        public bool ForExchanging
        {
            get
            {
                return _privateForExchangingProperty.GetValue();
            }
            set
            {
                _privateForExchangingProperty.SetValue(value);
            }
        }
        public bool ShowBtnInfo
        {
            get
            {
                return _privateShowBtnInfoProperty.GetValue();
            }
            set
            {
                _privateShowBtnInfoProperty.SetValue(value);
            }
        }

        public static bool IsForExchanging
        {
            get => _isForExchanging;
            set
            {
                _isForExchanging = value;
                // Both pages are looked up by name and may not be open, hence the null checks
                // before each write.
                var bp = PageMgr.GetExistedPage("Alteration_BlueprintPage") as Alteration_BlueprintPage;
                var pop = PageMgr.GetExistedPage("PopPage_Alteration") as PopPage_Alteration;
                // Leaving exchange mode puts back the default tip and broadcasts a refresh
                // message; entering it changes neither.
                if (!value)
                {
                    if (bp != null)
                    {
                        bp.TopTip = LanguageManager.GetValue("BlueprintIntro");
                    }
                    Messenger.Broadcast("MSG_RefreshBlueprint");
                }

                if (bp != null)
                {
                    bp.ForExchanging = _isForExchanging;
                }
                if (pop != null)
                {
                    pop.StandardModel.ForExchanging = _isForExchanging;
                }
            }
        }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            if (Param.ContainsKey("subIndex"))
            {
                // subIndex is popped with a default of 1. Without it, ActiveIndex keeps its
                // earlier value, and 0 is treated as 1 on the next line.
                ActiveIndex = Param.TryPopGet("subIndex", 1);
               
            }
            int index = ActiveIndex != 0 ? ActiveIndex : 1;
            // While the tutorial is at ED_ACTIVE_PLANE, that step is completed and tab 2 is
            // forced.
            if (HangarGuider.Inst.CurStateIs(TutorialStep.ED_ACTIVE_PLANE))
            {
                HangarGuider.Inst.CompleteCurrentState();
                index = 2;
            }
            
            ClickButton(new object[] { index });
            
        }

        private void ClickButton(object[] param)
        {
            // An empty array is ignored. Otherwise the first element must be a boxed int, or the
            // cast throws.
            if (param.Length == 0) return;

            int index = (int)param[0];
            ActiveIndex = index;
            switch (index)
            {
                case 2:
                    ShowTabPage("Blueprint_ExchangePage");
                    TopTip = LanguageManager.GetValue("BlueprintIntro");
                    ShowBtnInfo = false;
                    break;
                case 3:
                    var pms =  PageParam.Hash("template", BlueprintTemplate.AcePlane);
                    if (pms.ContainsKey("subIndex"))
                    {
                        var sub = Param.TryPopGet("subIndex", 1);
                        pms.Add("subIndex", sub);
                    }
                    // The ace tab reuses Blueprint_BlueprintPage with the AcePlane template. Only
                    // this tab shows the info button, which matches OnTapInfo acting only when
                    // ActiveIndex is 3.
                    ShowTabPage("Blueprint_BlueprintPage", pms);
                    TopTip = LanguageManager.GetValue("AcePlaneIntro");
                    ShowBtnInfo = true;
                    break;
                default:
                    TopTip = LanguageManager.GetValue("BlueprintIntro");
                    ShowTabPage("Blueprint_BlueprintPage");
                    ShowBtnInfo = false;
                    break;
            }

        }

        public void SelectBp2Exchange(string resId)
        {
            // "CJJB" skips the exchange setup but still switches to tab 1.
            if (resId != "CJJB")
            {
                IsForExchanging = true;
                var amount = ProfileMgr.MiscResProfile.GetResAmount(resId);
                var category = (PlaneCategory)(-1);
                if (resId.StartsWith("LTZHK_"))
                {
                    // The part between the first and second underscore must name a PlaneCategory
                    // member, or Enum.Parse throws.
                    category = (PlaneCategory) Enum.Parse(typeof(PlaneCategory), resId.Split('_')[1]);
                    TopTip = LanguageManager.GetValue("ChooseBlueprintMsg",category.FormatPlaneCategoryColor(false), amount.FormatStringHighlight("#343286ff"));
                }
                else
                {
                    // LTJZ_RY keeps category -1. Every other id parses its second underscore part
                    // the same way as above.
                    if (resId != "LTJZ_RY")
                        category = (PlaneCategory) Enum.Parse(typeof(PlaneCategory), resId.Split('_')[1]);
                    TopTip = LanguageManager.GetValue("ChooseBlueprintTip");
                }


                ExchangeResId = resId;
                ExchangeTargetPlaneCategory = category;
            }
            ClickButton(new object[]{ 1 });
        }

        public void OnTapCancel()
        {
            IsForExchanging = false;
            ExchangeResId = string.Empty;
            // Casting -1 means no target category, the same default SelectBp2Exchange starts from.
            ExchangeTargetPlaneCategory = (PlaneCategory) (-1);
            SelectIt2Use();
        }

        public void SelectIt2Use()
        {
            ClickButton(new object[] { 2 });
        }

        public void OnTapInfo()
        {
            if (ActiveIndex == 3)
            {
                PageHepler.ShowInfoPage("AcePlaneRuleMsgTitle", "AcePlaneRuleMsg");
            }
        }
        
        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateTopTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateForExchangingProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateShowBtnInfoProperty = new UIBinding.BoolProperty();
    }

}
