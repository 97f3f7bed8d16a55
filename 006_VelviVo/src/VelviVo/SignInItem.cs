using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// View model for one day cell in the sign-in calendar. Each property pushes its changes to the
    /// bound UI.
    /// </summary>
    public class SignInItem : ItemContext
    {
        public SignInData data;

        public bool CanReceive
        {
            get {return _privateCanReceiveProperty.GetValue();}
            set {_privateCanReceiveProperty.SetValue(value);}
        }
        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();

        public int Day
        {
            get {return _privateDayProperty.GetValue();}
            set {_privateDayProperty.SetValue(value);}
        }
        private readonly IntProperty _privateDayProperty = new IntProperty();

        public string DayStr
        {
            get {return _privateDayStrProperty.GetValue();}
            set {_privateDayStrProperty.SetValue(value);}
        }
        private readonly Property<string> _privateDayStrProperty = new Property<string>();

        public string ItemName
        {
            get {return _privateItemNameProperty.GetValue();}
            set {_privateItemNameProperty.SetValue(value);}
        }
        private readonly Property<string> _privateItemNameProperty = new Property<string>();

        public string Icon
        {
            get {return _privateIconProperty.GetValue();}
            set {_privateIconProperty.SetValue(value);}
        }
        private readonly Property<string> _privateIconProperty = new Property<string>();

        public string Amount
        {
            get {return _privateAmountProperty.GetValue();}
            set {_privateAmountProperty.SetValue(value);}
        }
        private readonly Property<string> _privateAmountProperty = new Property<string>();

        public bool CheckMark
        {
            get {return _privateCheckMarkProperty.GetValue();}
            set {_privateCheckMarkProperty.SetValue(value);}
        }
        private readonly BoolProperty _privateCheckMarkProperty = new BoolProperty();

        public bool CanClick
        {
            get {return _privateCanClickProperty.GetValue();}
            set {_privateCanClickProperty.SetValue(value);}
        }
        private readonly BoolProperty _privateCanClickProperty = new BoolProperty();

        public bool IsFJ
        {
            get {return _privateIsFJProperty.GetValue();}
            set {_privateIsFJProperty.SetValue(value);}
        }
        private readonly BoolProperty _privateIsFJProperty = new BoolProperty();

        public string FJIcon
        {
            get {return _privateFJIconProperty.GetValue();}
            set {_privateFJIconProperty.SetValue(value);}
        }
        private readonly Property<string> _privateFJIconProperty = new Property<string>();

        public bool IsSingleReward
        {
            get {return _privateIsSingleRewardProperty.GetValue();}
            set {_privateIsSingleRewardProperty.SetValue(value);}
        }
        private readonly Property<bool> _privateIsSingleRewardProperty = new Property<bool>();

        public string AnotherIcon
        {
            get {return _privateAnotherIconProperty.GetValue();}
            set {_privateAnotherIconProperty.SetValue(value);}
        }
        private readonly Property<string> _privateAnotherIconProperty = new Property<string>();

        public string AnotherItemName
        {
            get {return _privateAnotherItemNameProperty.GetValue();}
            set {_privateAnotherItemNameProperty.SetValue(value);}
        }
        private readonly Property<string> _privateAnotherItemNameProperty = new Property<string>();

        public string AnotherAmount
        {
            get {return _privateAnotherAmountProperty.GetValue();}
            set {_privateAnotherAmountProperty.SetValue(value);}
        }
        private readonly Property<string> _privateAnotherAmountProperty = new Property<string>();

        public void SetUp(SignInData data)
        {
            // An empty k1 on the second reward means the day grants only one reward. This is set
            // first so the second-reward fields below are filled only when that reward exists.
            IsSingleReward = string.IsNullOrEmpty(data.anotherReward.k1);

            this.data = data;

            // A reward whose k1 is "FJ" shows a plane texture picked by k2 instead of a reward
            // icon. The unused icon is cleared so a reused cell does not keep the previous image.
            IsFJ = data.reward.k1 == "FJ";
            if (IsFJ)
            {
                FJIcon = UIDataUtils.GetPlaneTexturePath(data.reward.k2);
                Icon = string.Empty;
            }
            else
            {
                Icon = UIDataUtils.GetRewardIcon(data.reward);
                FJIcon = string.Empty;
            }

            Amount = GetAmoutStr(data.reward.k1, data.reward.amount);
            ItemName = LocalizeUtils.GetRewardResName(data.reward);

            // On single-reward days the Another* fields are not touched and keep whatever they
            // held before.
            if (!IsSingleReward)
            {
                AnotherIcon =  UIDataUtils.GetRewardIcon(data.anotherReward);
                AnotherItemName = LocalizeUtils.GetRewardResName(data.anotherReward);
                AnotherAmount = GetAmoutStr(data.anotherReward.k1, data.anotherReward.amount);
            }

            // This is only the initial label. Reflash on the page overwrites DayStr with "Today"
            // or the numbered day.
            DayStr =  LanguageManager.GetValue("Day_"+data.Day);
            Day = data.Day;
        }

        /// <summary>
        /// Chests and planes show no count. Everything else shows "x" plus the amount, so 50 gives
        /// "x50".
        /// </summary>
        static string GetAmoutStr(string id,int amount)
        {
            if(id == "chest" || id == "FJ")
                return string.Empty;
            return string.Format("x{0}",amount);

        }

        /// <summary>
        /// Reads data set in SetUp, so it must not be tapped before SetUp has run.
        /// </summary>
        public void OnTapAnotherReward()
        {
            ActivityManager.Inst.ShowOARewardBubble(data.anotherReward, BubbleDirection.BottomLeft);
        }
    }
}
