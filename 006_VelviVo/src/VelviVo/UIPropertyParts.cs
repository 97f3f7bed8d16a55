// The game's UI binding framework: what its code generator writes for [UIProperty] partial properties (a backing
// Property/Collection named as the bindings look it up). Written by hand from the declarations.
using UIBinding;

namespace VelviVo
{
    public partial class AirBaseSeasonLevelChangedPage
    {
        /// <summary>
        /// Field names follow "_private" + name + "Property", which is what a binding path of just
        /// "SeasonTitle" becomes in SingleBinding.OnValidate. Renaming a field breaks those
        /// bindings. The fields are readonly, so subscribers keep the same Property object, and
        /// setters only change the value inside it.
        /// </summary>
        private readonly Property<string> _privateSeasonTitleProperty = new Property<string>();
        public partial string SeasonTitle { get => _privateSeasonTitleProperty.GetValue(); set => _privateSeasonTitleProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonIdProperty = new Property<string>();
        public partial string SeasonId { get => _privateSeasonIdProperty.GetValue(); set => _privateSeasonIdProperty.SetValue(value); }
        private readonly Property<string> _privateForwardLevelIconProperty = new Property<string>();
        public partial string ForwardLevelIcon { get => _privateForwardLevelIconProperty.GetValue(); set => _privateForwardLevelIconProperty.SetValue(value); }
        private readonly Property<string> _privateForwardLevelProperty = new Property<string>();
        public partial string ForwardLevel { get => _privateForwardLevelProperty.GetValue(); set => _privateForwardLevelProperty.SetValue(value); }
        private readonly Property<string> _privateForwardLevelProgressProperty = new Property<string>();
        public partial string ForwardLevelProgress { get => _privateForwardLevelProgressProperty.GetValue(); set => _privateForwardLevelProgressProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelIconProperty = new Property<string>();
        public partial string CurLevelIcon { get => _privateCurLevelIconProperty.GetValue(); set => _privateCurLevelIconProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelProperty = new Property<string>();
        public partial string CurLevel { get => _privateCurLevelProperty.GetValue(); set => _privateCurLevelProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelProgressProperty = new Property<string>();
        public partial string CurLevelProgress { get => _privateCurLevelProgressProperty.GetValue(); set => _privateCurLevelProgressProperty.SetValue(value); }
    }
    public partial class AirBaseSeasonRewardItem
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        public partial string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value); }
        private readonly Property<string> _privateNameProperty = new Property<string>();
        public partial string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value); }
    }
    public partial class AirBaseSeasonRewardPage
    {
        private readonly Property<string> _privateSeasonTitleProperty = new Property<string>();
        public partial string SeasonTitle { get => _privateSeasonTitleProperty.GetValue(); set => _privateSeasonTitleProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonIdProperty = new Property<string>();
        public partial string SeasonId { get => _privateSeasonIdProperty.GetValue(); set => _privateSeasonIdProperty.SetValue(value); }
        private readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
        public partial string SeasonTime { get => _privateSeasonTimeProperty.GetValue(); set => _privateSeasonTimeProperty.SetValue(value); }
        private readonly Property<string> _privateLevelIconProperty = new Property<string>();
        public partial string LevelIcon { get => _privateLevelIconProperty.GetValue(); set => _privateLevelIconProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelProperty = new Property<string>();
        public partial string CurLevel { get => _privateCurLevelProperty.GetValue(); set => _privateCurLevelProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelProgressProperty = new Property<string>();
        public partial string CurLevelProgress { get => _privateCurLevelProgressProperty.GetValue(); set => _privateCurLevelProgressProperty.SetValue(value); }
        private readonly Property<string> _privateDestroyCntProperty = new Property<string>();
        public partial string DestroyCnt { get => _privateDestroyCntProperty.GetValue(); set => _privateDestroyCntProperty.SetValue(value); }
        private readonly Property<string> _privateBeDestroyedCntProperty = new Property<string>();
        public partial string BeDestroyedCnt { get => _privateBeDestroyedCntProperty.GetValue(); set => _privateBeDestroyedCntProperty.SetValue(value); }
        /// <summary>
        /// Collection fields carry no "Property" suffix. The processed path of "RewardList" is
        /// "_privateRewardListProperty", which does not match this field, so only the path as
        /// written can reach it.
        /// </summary>
        private readonly Collection<AirBaseSeasonRewardItem> _privateRewardList = new Collection<AirBaseSeasonRewardItem>();
        public partial Collection<AirBaseSeasonRewardItem> RewardList => _privateRewardList;
    }
    public partial class AirBaseSeasonStageChestBubble
    {
        private readonly Collection<Infobar> _privateBubbleInfoItemList = new Collection<Infobar>();
        public partial Collection<Infobar> BubbleInfoItemList => _privateBubbleInfoItemList;
        private readonly Property<string> _privateChestNameProperty = new Property<string>();
        public partial string ChestName { get => _privateChestNameProperty.GetValue(); set => _privateChestNameProperty.SetValue(value); }
        /// <summary>
        /// BoolProperty backs bool members. Other value types use their own property classes below
        /// rather than Property&lt;T&gt;.
        /// </summary>
        private readonly BoolProperty _privateProbRwdHavLJProperty = new BoolProperty();
        public partial bool ProbRwdHavLJ { get => _privateProbRwdHavLJProperty.GetValue(); set => _privateProbRwdHavLJProperty.SetValue(value); }
        private readonly BoolProperty _privateProbRwdHavMKProperty = new BoolProperty();
        public partial bool ProbRwdHavMK { get => _privateProbRwdHavMKProperty.GetValue(); set => _privateProbRwdHavMKProperty.SetValue(value); }
    }
    public partial class AirBaseSeasonStageRewardItem
    {
        private readonly Property<string> _privateLevelIconProperty = new Property<string>();
        public partial string LevelIcon { get => _privateLevelIconProperty.GetValue(); set => _privateLevelIconProperty.SetValue(value); }
        private readonly Property<string> _privateBoxIconProperty = new Property<string>();
        public partial string BoxIcon { get => _privateBoxIconProperty.GetValue(); set => _privateBoxIconProperty.SetValue(value); }
        private readonly Property<string> _privateCurLevelProperty = new Property<string>();
        public partial string CurLevel { get => _privateCurLevelProperty.GetValue(); set => _privateCurLevelProperty.SetValue(value); }
        /// <summary>
        /// A float value suits CustomBoundsNumericBinding, whose default bounds 0 and 1 pass a 0–1
        /// progress through unchanged.
        /// </summary>
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        public partial float Progress { get => _privateProgressProperty.GetValue(); set => _privateProgressProperty.SetValue(value); }
        private readonly FloatProperty _privateMaxScoreProgressProperty = new FloatProperty();
        public partial float MaxScoreProgress { get => _privateMaxScoreProgressProperty.GetValue(); set => _privateMaxScoreProgressProperty.SetValue(value); }
        /// <summary>
        /// An int index fits IndexActiveBinding: state 2 shows the third target and hides the rest.
        /// </summary>
        private readonly IntProperty _privateBoxStateProperty = new IntProperty();
        public partial int BoxState { get => _privateBoxStateProperty.GetValue(); set => _privateBoxStateProperty.SetValue(value); }
        private readonly Property<string> _privatePointImgProperty = new Property<string>();
        public partial string PointImg { get => _privatePointImgProperty.GetValue(); set => _privatePointImgProperty.SetValue(value); }
        private readonly Property<string> _privateEndPointImgProperty = new Property<string>();
        public partial string EndPointImg { get => _privateEndPointImgProperty.GetValue(); set => _privateEndPointImgProperty.SetValue(value); }
        private readonly BoolProperty _privateIsFirstProperty = new BoolProperty();
        public partial bool IsFirst { get => _privateIsFirstProperty.GetValue(); set => _privateIsFirstProperty.SetValue(value); }
        private readonly Property<string> _privateLevelNeedProperty = new Property<string>();
        public partial string LevelNeed { get => _privateLevelNeedProperty.GetValue(); set => _privateLevelNeedProperty.SetValue(value); }
    }
}
