/*
 * Shows the pop-up announcing the active new-plane lottery, and fills the background sprite name,
 * the plane's full name and the activity time from the active config each time it opens. With no
 * active config, OnBringIn returns early and the bound values keep what they held before. OnTapGo
 * hides the pop-up and then opens the lottery activity.
 */
using LocalizeTMPro;
using UIBinding;
using VelviVo;

namespace Dravinix
{
    public class PopPage_NewPlaneLotteryTip : AbstractPage
    {
        private readonly Property<string> _privateBGProperty = new Property<string>();        
        
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();    
        
        private readonly Property<string> _privateTimeProperty = new Property<string>();    
        
        public string BG
        {
            get
            {
                return _privateBGProperty.GetValue();
            }
            set
            {
                _privateBGProperty.SetValue(value);
            }
        }
        
        public string PlaneName
        {
            get
            {
                return _privatePlaneNameProperty.GetValue();
            }
            set
            {
                _privatePlaneNameProperty.SetValue(value);
            }
        }
        
        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value);
            }
        }
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            var cfg = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
            if (cfg == default)
            {
                return;
            }
            
            // The background sprite name is the fixed prefix followed by the plane id, so an id of
            // 12 gives NewPlaneOffer_PopBg_12.
            BG = "NewPlaneOffer_PopBg_" + cfg.PlaneId;
            PlaneName = LocalizeUtils.GetPlaneFullName(cfg.PlaneId);
            Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.NewPlaneLottery);
        }

        public void OnTapGo()
        {
            Hide();
            PageHepler.ToActivity(ActivityType.NewPlaneLottery);
        }
    }
}
