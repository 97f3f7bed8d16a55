/*
 * Bubble that shows the contents of an opened chest. OnBringIn sets localized names for the B, A
 * and S blueprint grades, then parses the "reward" parameter. Entries are separated by '/' and
 * each takes the form type@count. For LT, the total blueprint count is split into grades through
 * chest config. For example, "gold@100/LT@5" gives GoldNum 100, BpNum 5, and grade counts from
 * CalcSznManTreasureBlueprint(5, 305).
 */
namespace VelviVo
{
    using Dravinix;

    /// <summary>
    /// 开宝箱界面Bubble。
    /// </summary>
    public class TreasureBoxBubble : AbstractBubble
    {
        /// <summary>
        /// 奖励金币数。
        /// </summary>
        public int GoldNum
        {
            get => _privateGoldNumProperty.GetValue();
            set => _privateGoldNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateGoldNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励筹码数。
        /// </summary>
        public int ChipNum
        {
            // Filled from the reward type "XP".
            get => _privateChipNumProperty.GetValue();
            set => _privateChipNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateChipNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励皮肤碎片数。
        /// </summary>
        public int PMNum
        {
            // Filled from the reward type "MK".
            get => _privatePMNumProperty.GetValue();
            set => _privatePMNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privatePMNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励图纸数。
        /// </summary>
        public int BpNum
        {
            // Filled from the reward type "LT", and split into BpBNum, BpANum and BpSNum.
            get => _privateBpNumProperty.GetValue();
            set => _privateBpNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateBpNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励图纸B数。
        /// </summary>
        public int BpBNum
        {
            get => _privateBpBNumProperty.GetValue();
            set => _privateBpBNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateBpBNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励图纸A数。
        /// </summary>
        public int BpANum
        {
            get => _privateBpANumProperty.GetValue();
            set => _privateBpANumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateBpANumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励图纸S数。
        /// </summary>
        public int BpSNum
        {
            get => _privateBpSNumProperty.GetValue();
            set => _privateBpSNumProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateBpSNumProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 奖励图纸B名字。
        /// </summary>
        public string BpBName
        {
            get => _privateBpBNameProperty.GetValue();
            set => _privateBpBNameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateBpBNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 奖励图纸A名字。
        /// </summary>
        public string BpAName
        {
            get => _privateBpANameProperty.GetValue();
            set => _privateBpANameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateBpANameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 奖励图纸S名字。
        /// </summary>
        public string BpSName
        {
            get => _privateBpSNameProperty.GetValue();
            set => _privateBpSNameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateBpSNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 页面进入界面回调。
        /// </summary>
        public override void OnBringIn()
        {
            // The same BpType key is formatted with the grade letter to build each name.
            BpBName = LanguageManager.GetValue("BpType", "B");
            BpAName = LanguageManager.GetValue("BpType", "A");
            BpSName = LanguageManager.GetValue("BpType", "S");

            // Falls back to an empty string. In that case nothing is parsed, and the counts keep
            // their earlier values.
            string str = Param.TryPopGet<string>("reward", string.Empty);
            if (!string.IsNullOrEmpty(str))
            {
                string[] strs = str.Split('/');
                foreach (var item in strs)
                {
                    // An entry without '@' gets count 0, as in "gold" becoming 0. A non-numeric
                    // count makes int.Parse throw.
                    string[] infos = item.Split('@');

                    string type = infos[0];
                    int count = infos.Length > 1 ? int.Parse(infos[1]) : 0;

                    // Unknown types are ignored. If a type repeats, the last entry wins.
                    if (type == "gold")
                    {
                        GoldNum = count;
                    }
                    else if (type == "XP")
                    {
                        ChipNum = count;
                    }
                    else if (type == "MK")
                    {
                        PMNum = count;
                    }
                    else if (type == "LT")
                    {
                        BpNum = count;

                        // The split always uses chest id 305, whatever chest was opened.
                        int chestId = 305;
                        var dict = CfgDataCollection.GetChestCfgData().CalcSznManTreasureBlueprint(count, chestId);
                        // A grade missing from the result counts as 0.
                        BpBNum = dict.ContainsKey("B") ? dict["B"] : 0;
                        BpANum = dict.ContainsKey("A") ? dict["A"] : 0;
                        BpSNum = dict.ContainsKey("S") ? dict["S"] : 0;
                    }
                }
            }
        }

        /// <summary>
        /// 放置箭头和body。
        /// </summary>
        public override void PlaceArrowAndBody()
        {
        }
    }
}
