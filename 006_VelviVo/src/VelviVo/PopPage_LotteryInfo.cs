/*
 * Info popup for the equipment lottery event. On each bring-in it sets a localized, uppercased
 * title and fills three rule lists through RuleTipsFactory, one from the activity's time and two
 * from fixed text keys.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_LotteryInfo : AbstractPage
    {
        #region Bindings

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public Collection<RuleTips> TimeDes => _privateTimeDes;
        public Collection<RuleTips> RlueDes => _privateRlueDes;
        public Collection<RuleTips> WishDes => _privateWishDes;
        
        private readonly Collection<RuleTips> _privateTimeDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateRlueDes = new Collection<RuleTips>();
        private readonly Collection<RuleTips> _privateWishDes = new Collection<RuleTips>();
        
        #endregion Bindings

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("LotteryEventDesTitle"));
            // The time rows come from ActivityManager's time for the EquipLottery activity, so
            // that singleton has to be available when the page opens.
            RuleTipsFactory.InitRules(TimeDes, ActivityManager.Inst.GetActivityTime(ActivityType.EquipLottery));
            RuleTipsFactory.InitRules(RlueDes, "LotteryEventRuleDes");
            RuleTipsFactory.InitRules(WishDes, "WishEquipmentDes");
        }
        
    }
}
