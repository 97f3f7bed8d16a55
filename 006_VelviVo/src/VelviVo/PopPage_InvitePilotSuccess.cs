/*
 * Shows the rewards tied to an inviter. OnCreate fills the title, two reward icons and their
 * amounts from the first two entries of the invite config's BindRewards. It also builds a tip that
 * names the inviter, taken from the userAlias param with highlighting. The close control starts
 * hidden. Tapping a reward opens a bubble for the reward at the tapped index.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_InvitePilotSuccess : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Property<string> _privateIcon1Property = new Property<string>();

        private readonly Property<string> _privateIcon2Property = new Property<string>();

        private readonly IntProperty _privateNum1Property = new IntProperty();

        private readonly IntProperty _privateNum2Property = new IntProperty();

        private readonly Property<string> _privateTipProperty = new Property<string>();

        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public string Icon1
        {
            get { return _privateIcon1Property.GetValue(); }
            set { _privateIcon1Property.SetValue(value); }
        }

        public string Icon2
        {
            get { return _privateIcon2Property.GetValue(); }
            set { _privateIcon2Property.SetValue(value); }
        }

        public int Num1
        {
            get { return _privateNum1Property.GetValue(); }
            set { _privateNum1Property.SetValue(value); }
        }

        public int Num2
        {
            get { return _privateNum2Property.GetValue(); }
            set { _privateNum2Property.SetValue(value); }
        }

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
            Title = "Tip".GetValue().ToTitleUpper();
            var bindRewards = CfgDataCollection.GetInviteCfgData().BindRewards;
            // BindRewards must hold at least two entries. Index 0 feeds Icon1 and Num1, and index
            // 1 feeds Icon2 and Num2.
            Icon1 = UIDataUtils.GetRewardIcon(bindRewards[0]);
            Icon2 = UIDataUtils.GetRewardIcon(bindRewards[1]);
            Num1 = bindRewards[0].amount;
            Num2 = bindRewards[1].amount;
            // The alias is popped from Param with a null default and then passed through
            // FormatStringHighlight into the tip text.
            string inviterAlias = Param.TryPopGet("userAlias", (string)null);
            Tip = "InvitePilotSuccessTip".GetValue(inviterAlias.FormatStringHighlight(colorCode: "#23397E"));
            CloseVisible = false;
        }

        public override void OnBringIn(){}

        public void OnTapReward(params object[] @params)
        {
            // The first param must be a boxed int index into BindRewards; for example, 1 shows the
            // second reward. Any other boxed type makes the cast throw InvalidCastException.
            var rewardIndex = (int)@params[0];
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(
                CfgDataCollection.GetInviteCfgData().BindRewards[rewardIndex]);
        }
    }
}
