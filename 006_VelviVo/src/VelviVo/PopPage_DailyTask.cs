/*
 * Holds a two-tab popup for daily tasks and achievements. The page sets the tab button texts once,
 * opens the daily task tab on each showing, and blocks finger input on the map while open. The
 * model maps a tab index to a sub-page name and switches tabs on button clicks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UGUIBinding;
using UIBinding;

using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 日常任务
    /// </summary>
    public class PopPage_DailyTask : AbstractPage<PopPage_DailyTaskModel>
    {
        public override void OnBringIn()
        {
            // Map finger input is blocked only while the map controller exists and is in the map;
            // OnDismiss undoes it under the same check.
            if(MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap) UGUIMapController.IgnoreFinger(true);
            
            // Index 1 is the daily task tab; entry 0 of TapPageName is an empty placeholder.
            StandardModel.Index = 1;
            ShowTabPage(StandardModel.TapPageName[StandardModel.Index]);
        }
     
        public override void OnCreate()
        {
            StandardModel.Button1Text = LanguageManager.GetValue("DailyTaskTitle").ToTitleUpper();
            StandardModel.Button2Text = LanguageManager.GetValue("AchievementTitle").ToTitleUpper();
        }

        public override void OnDismiss(bool destroyed)
        {
            if(MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap) UGUIMapController.IgnoreFinger(false);
            base.OnDismiss(destroyed);
        }
    }
    
    
    public class PopPage_DailyTaskModel : PopPageModel2
    {
        public bool ChallengeVisible { 
            get {  return _privateChallengeVisibleProperty.GetValue(); } 
            set {  _privateChallengeVisibleProperty.SetValue(value); } 
        }

        private readonly Property<bool> _privateChallengeVisibleProperty = new Property<bool>();
        
        /// <summary>
        /// Indexed by tab number from 1, so button 1 maps to "DailyTask_TaskCollection" and button
        /// 2 to "DailyTask_Achievement".
        /// </summary>
        public readonly List<string> TapPageName = new List<string>(){
            "",
            "DailyTask_TaskCollection",
            "DailyTask_Achievement",
        };

        public PopPage_DailyTaskModel(AbstractPage basePage) : base(basePage) { }

        public override void ClickButton(params object[] index)
        {
            // Only the first argument is used; e.g. 2 selects the achievement tab.
            Index = Convert.ToInt32(index[0]);
            Page.ShowTabPage(TapPageName[Index]);
        }
        
    }
}
