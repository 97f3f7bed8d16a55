/*
 * Hosts a tabbed popup whose tabs show sub-pages through ShowTabPage. Tabs 0 and 1 both open
 * "OA_Activity" with the tab index cast to OAType, and tab 2 opens "OA_Bulletin" without it.
 * OnBringIn picks the start tab from the "activeIndex" param, which defaults to 1, and may forward
 * actType and subIndex. Refresh moves off tab 0 once the newbie activity closes. Tab switches and
 * closing are ignored while the lottery page reports it is animating.
 */
using System.Collections.Generic;



namespace VelviVo
{
    public class PopPage_OA : AbstractPage
    {
        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();
        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<bool> _privateHasNewbieActProperty = new UIBinding.Property<bool>();
        public bool HasNewbieAct
        {
            get { return _privateHasNewbieActProperty.GetValue(); }
            set { _privateHasNewbieActProperty.SetValue(value); }
        }

        /// <summary>
        /// Indexed by tab number 0 to 2; any other index throws ArgumentOutOfRangeException in
        /// ClickTabBtn.
        /// </summary>
        private List<string> _tabPage = new List<string>() { "OA_Activity", "OA_Activity", "OA_Bulletin" };

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
            HasNewbieAct = Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.HasOpenNewbieActivity();
            // The param must hold a boxed int, because unboxing any other type throws
            // InvalidCastException.
            ActiveIndex = Param.ContainsKey("activeIndex") ? (int)Param["activeIndex"] : 1;
            if (Param.ContainsKey("actType"))
            {
                var aType = Param.TryPopGet("actType", Dravinix.ActivityType.ChristmasAct);
                var subidx = Param.TryPopGet("subIndex", Dravinix.ActivityType.ChristmasAct);
                // The three-element form sends actType and subIndex on to the tab page along with
                // the index.
                ClickTabBtn(new object[] { ActiveIndex, aType, subidx });
            }
            else
            {
                ClickTabBtn(new object[] { ActiveIndex });
            }

            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
            // Clearing Param means the next bring-in falls back to tab 1 unless the caller
            // supplies new params.
            Param.Clear();
            base.OnDismiss(destroyed);

            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            // This acts only when the newbie tab existed, is selected and has since closed. It
            // then jumps to tab 1 and updates HasNewbieAct, so it does not fire again.
            if (HasNewbieAct && ActiveIndex == 0 && !Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.HasOpenNewbieActivity())
            {
                ClickTabBtn(new object[] { 1 });
                HasNewbieAct = Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.HasOpenNewbieActivity();
            }
        }


        /// <summary>
        /// param[0] must be a boxed int tab index, and an empty array does nothing. {0, actType,
        /// sub} opens OA_Activity with actType, oaType 0 and subIndex sub. {1, actType} passes
        /// subIndex 0. {2, actType} opens OA_Bulletin with actType only. {2} opens it with no
        /// params.
        /// </summary>
        public void ClickTabBtn(object[] param)
        {
            if ((PageMgr.GetExistedPage("Activity_NewPlaneLottery") as Dravinix.Activity_NewPlaneLottery)?.IsInAnim ?? false)
            {
                return;
            }
            if (param.Length > 0)
            {
                int index = (int)param[0];
                ActiveIndex = index;
                if (param.Length > 1)
                {
                    if (index == 2)
                    {
                        ShowTabPage(_tabPage[index], PageParam.Hash("actType", (Dravinix.ActivityType)param[1]));
                    }
                    else
                    {
                        ShowTabPage(_tabPage[index], PageParam.Hash("actType", (Dravinix.ActivityType)param[1], "oaType", (OAType)index, "subIndex", param.Length > 2 ? param[2] : 0));
                    }

                    return;
                }
                if (index == 2)
                {
                    ShowTabPage(_tabPage[index]);
                }
                else
                {
                    ShowTabPage(_tabPage[index], PageParam.Hash("oaType", (OAType)index));
                }
            }
        }

        public void ClosePage()
        {
            OnTapClose();
        }

        /// <summary>
        /// Closing is blocked while the lottery animation runs, the same guard ClickTabBtn uses.
        /// </summary>
        protected override void OnTapClose()
        {
            if ((PageMgr.GetExistedPage("Activity_NewPlaneLottery") as Dravinix.Activity_NewPlaneLottery)?.IsInAnim ?? false)
            {
                return;
            }
            Hide();
        }
    }
}
