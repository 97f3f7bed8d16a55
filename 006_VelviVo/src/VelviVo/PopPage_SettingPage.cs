/*
 * Settings popup with two tabs and a stack of back actions. Sub-views push handlers with
 * SetFuncBack. OnTapReturn pops and runs the top handler. ReturnActive is true while the stack
 * holds anything. Switching tabs or reopening the page empties the stack.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SettingPage : AbstractPage
    {
        private Stack<Action> OnTapBack = new Stack<Action>();

        private readonly UIBinding.BoolProperty _privateReturnActiveProperty = new UIBinding.BoolProperty();

        public bool ReturnActive
        {
            get { return this._privateReturnActiveProperty.GetValue(); }
            set { this._privateReturnActiveProperty.SetValue(value, false); }
        }
        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();

        public int ActiveIndex
        {
            get { return this._privateActiveIndexProperty.GetValue(); }
            set { this._privateActiveIndexProperty.SetValue(value, false); }
        }

        public override void OnBringIn()
        {
            // Reopening shows the tab that was last active.
            ClickTabBtn(new object[] { ActiveIndex });
            ClearFuncBack();
        }

        public override void OnCreate()
        {

        }

        public override void OnDismiss(bool destroyed)
        {

        }

        public void ClearFuncBack()
        {
            OnTapBack.Clear();
            AutoSetActive();
        }
        
        public void SetFuncBack(Action onTapBack)
        {
            // Pushing the same delegate as the current top is ignored, so repeated calls do not
            // need repeated back taps.
            if (OnTapBack.Count == 0 || onTapBack != OnTapBack.Peek())
            {
                OnTapBack.Push(onTapBack);
            }
            AutoSetActive();
        }

        public void OnTapReturn()
        {
            // Pop throws on an empty stack. The return control is meant to be active only when
            // ReturnActive is true.
            OnTapBack.Pop()();
            AutoSetActive();
        }

        private void AutoSetActive()
        {
            ReturnActive = OnTapBack.Count > 0;
        }

        public void ClickTabBtn(object[] param)
        {
            if (param.Length == 0)
                return;
            ActiveIndex = (int)param[0];
            // Index 0 opens the Settings tab page. Any other value opens Customize.
            ShowTabPage(ActiveIndex == 0 ? "Setting_Settings" : "Setting_Customize");
            ClearFuncBack();
        }
    }
}
