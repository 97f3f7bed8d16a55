/*
 * Defines the binding items for the team chest help popup and the popup itself. The page reads a
 * 1-based "stage" from Param, then splits the localized intro text on newlines and puts one text
 * item on each line. It adds one chest box for each entry of the team chest reward config, in the
 * order they are enumerated. The box whose position matches the stage is marked as current, and
 * TeamChestBox.SetUpReward fills each box with three reward rows: gold, chips and blueprints.
 */
using System;
using UIBinding;

namespace VelviVo
{
    /// <summary>
    /// Holds one reward row inside a chest box: an icon name and a count text.
    /// </summary>
    public class TeamChestBoxReward : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        private readonly Property<string> _privateNumProperty = new Property<string>();
        public string Num
        {
            get { return _privateNumProperty.GetValue(); }
            set { _privateNumProperty.SetValue(value); }
        }
    }

    public class TextWithNoImageItem : ItemContext
    {
        private readonly Property<string> _privateMsgProperty = new Property<string>();
        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value); }
        }
    }

    public class TeamChestBox: ItemContext
    {
        private readonly Property<string> _privateChestIconProperty = new Property<string>();
        public string ChestIcon
        {
            get { return _privateChestIconProperty.GetValue(); }
            set { _privateChestIconProperty.SetValue(value); }
        }

        private readonly Property<string> _privateLevelProperty = new Property<string>();
        public string Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateCurrentBoxVisibleProperty = new BoolProperty();
        public bool CurrentBoxVisible
        {
            get { return _privateCurrentBoxVisibleProperty.GetValue(); }
            set { _privateCurrentBoxVisibleProperty.SetValue(value); }
        }
        
        private readonly Collection<TeamChestBoxReward> _privateItemList = new Collection<TeamChestBoxReward>();
        public Collection<TeamChestBoxReward> ItemList => _privateItemList;

        /// <summary>
        /// Fills slots 0, 1 and 2 of ItemList through UIBindingHelper.GetItem, and each amount is
        /// shown with an "x" in front, e.g. a gold amount of 50 becomes "x50".
        /// </summary>
        public void SetUpReward(Dravinix.TeamChestRewardCfgItem cfg)
        {
            var gold = UIBindingHelper.GetItem<TeamChestBoxReward>(0, ItemList);
            gold.Icon = "RW_Icon_Gold";
            gold.Num = "x" + cfg.goldAmt.ToString();

            var chip = UIBindingHelper.GetItem<TeamChestBoxReward>(1, ItemList);
            chip.Icon = "RW_Icon_Chip";
            chip.Num = "x" + cfg.chipAmt.ToString();

            var bp = UIBindingHelper.GetItem<TeamChestBoxReward>(2, ItemList);
            bp.Icon = "RW_Icon_Blueprint_Gray";
            bp.Num = "x" + cfg.bpAmt.ToString();
        }
    }

    public class PopPage_TeamChestHelp : AbstractPage
    {
        /// <summary>
        /// This is a 1-based stage number, and the default of 0 marks no box, because chest_cnt + 1
        /// is always at least 1.
        /// </summary>
        private int currentBoxStage;
        
        readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        private readonly Collection<TextWithNoImageItem> _privateTextList = new Collection<TextWithNoImageItem>();
        public Collection<TextWithNoImageItem> TextList => _privateTextList;
        
        private readonly Collection<TeamChestBox> _privateBoxList = new Collection<TeamChestBox>();
        public Collection<TeamChestBox> BoxList => _privateBoxList;

        public override void OnCreate()
        {
            
        }
        
        public override void OnBringIn()
        {
            currentBoxStage = Param.TryGet("stage", 0);
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamChest"));
            InitPage();
        }

        void InitPage()
        {
            // Each newline-separated line of the localized intro becomes one text item, in order.
            var flags = LanguageManager.GetValue("TeamChestIntro").Split('\n');
            var text_cnt = flags.Length;
            for (var i = 0; i < text_cnt; i++)
            {
                UIBindingHelper.GetItem<TextWithNoImageItem>(i, TextList).Msg = flags[i];
            }

            var chest_cnt = 0;
            // In each config entry, Key is used for the level label and Value is passed to
            // SetUpReward as the reward config.
            var dict = Dravinix.CfgDataCollection.GetTeamChestRewardCfgData().GetCfgList();
            foreach (var cfg in dict)
            {
                var box = UIBindingHelper.GetItem<TeamChestBox>(chest_cnt, BoxList);
                box.ChestIcon = "Icon_TeamPvpChest";
                box.Level = LanguageManager.GetValue("Lev", cfg.Key);
                // For example, with stage 2, only the second box (chest_cnt 1) is marked as the
                // current box.
                box.CurrentBoxVisible = (chest_cnt + 1) == currentBoxStage;
                box.SetUpReward(cfg.Value);
                chest_cnt += 1;
            }
        }
    }
}
