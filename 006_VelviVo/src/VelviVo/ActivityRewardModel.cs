/*
 * Holds the bindable display state of one reward entry and opens a detail bubble for it when
 * clicked. Init fills every property from a RewardContentItem, though Activity_AnyCharge sets
 * Icon, Amount and rewardItem directly without calling Init. Click branches on the stored reward:
 * entries whose k1 begins with "chest" open a chest bubble keyed by k2 parsed as an int, and all
 * others go to the activity manager's reward bubble, both using Dir as the bubble direction.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class ActivityRewardModel : ItemContext
    {
        /// <summary>
        /// Read by Click; while it is null a click does nothing beyond the base handling.
        /// </summary>
        public RewardContentItem rewardItem;
        public string Icon
        {
            get => m_Icon.GetValue();
            set => m_Icon.SetValue(value, ignoreEvent: false);
        }

        public string PlaneIcon
        {
            get => _privatePlaneIconProperty.GetValue();
            set => _privatePlaneIconProperty.SetValue(value, ignoreEvent: false);
        }

        public string Amount
        {
            get => m_Amount.GetValue();
            set => m_Amount.SetValue(value, ignoreEvent: false);
        }

        public string CatIcon
        {
            get => _privateCatIconProperty.GetValue();
            set => _privateCatIconProperty.SetValue(value, ignoreEvent: false);
        }

        public bool HasCat
        {
            get => _privateHasCatProperty.GetValue();
            set => _privateHasCatProperty.SetValue(value, ignoreEvent: false);
        }

        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value, ignoreEvent: false);
        }

        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value, ignoreEvent: false);
        }

        /// <summary>
        /// Direction passed to whichever bubble Click opens; Init overwrites it, and callers that
        /// skip Init keep DownEndRight.
        /// </summary>
        public BubbleDirection Dir = BubbleDirection.DownEndRight;
        public void Init(RewardContentItem reward, bool pile = false,BubbleDirection dir = BubbleDirection.DownEndRight)
        {
            rewardItem = reward;
            var icon = UIDataUtils.GetRewardIcon(rewardItem, pile);
            // Exactly one of Icon and PlaneIcon receives the icon path and the other is emptied,
            // so a plane reward shows only through the PlaneIcon binding.
            Icon = ResHelper.IsPlane(reward) ? string.Empty : icon;
            PlaneIcon = ResHelper.IsPlane(reward) ? icon : string.Empty;
            Name = LocalizeUtils.GetRewardResName(rewardItem);
            // Amount here is the bare number, for example "50", while Activity_AnyCharge writes
            // "x50" itself.
            Amount = rewardItem.amount.ToString();
            Dir = dir;
        }


        public override void Click()
        {
            base.Click();
            if (rewardItem == null)
            {
                return;
            }

            // Chest rewards carry the chest id in k2; int.Parse throws if it is not an integer
            // string.
            if (rewardItem.k1.StartsWith("chest"))
            {
                PageHepler.CallChestBubble(int.Parse(rewardItem.k2),-1, Dir);
                return;
            }
            
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, Dir, 0, 0);
        }



        protected readonly Property<string> m_Icon = new Property<string>();
        protected readonly Property<string> _privatePlaneIconProperty = new Property<string>();
        protected readonly Property<string> m_Amount = new Property<string>();
        private readonly Property<string> _privateCatIconProperty = new Property<string>();
        private readonly BoolProperty _privateHasCatProperty = new BoolProperty();
        protected readonly IntProperty _privateStateProperty = new IntProperty();
        protected readonly Property<string> _privateNameProperty = new Property<string>();
    }
}
