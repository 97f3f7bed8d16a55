/*
 * Builds an info popup that lists all ranks two per row, with their rank sprites and a localized
 * name. The model holds the title, subtitle and row collection. The page fills them once in
 * OnCreate from the rank config's MaxRank; OnBringIn is empty, so the rows persist across
 * bring-ins. Rows alternate background alpha, and a row whose second rank passes MaxRank hides its
 * second icon through Active.
 */
using UnityEngine;
using VelviVo;
using Dravinix;
using UnityEngine.UI;

namespace VelviVo
{
    /// <summary>
    /// Binding model holding the title, subtitle and rows that the page sets through StandardModel.
    /// </summary>
    public class PopPage_LeagueBpIntroPageModel : AbstractModel
    {
        public PopPage_LeagueBpIntroPageModel(AbstractPage basePage) : base(basePage) { }

        readonly UIBinding.Collection<BpIntroItem> _privateBpIntroItemList = new UIBinding.Collection<BpIntroItem>();
        public UIBinding.Collection<BpIntroItem> BpIntroItemList
        {
            get { return _privateBpIntroItemList; }
        }

        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateSubTitleProperty = new UIBinding.Property<string>();
        public string SubTitle
        {
            get { return _privateSubTitleProperty.GetValue(); }
            set { _privateSubTitleProperty.SetValue(value, false); }
        }
    }

    /// <summary>
    /// One row pairing an odd rank with the next even rank, plus its background tint.
    /// </summary>
    public class BpIntroItem : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privatePVPProperty = new UIBinding.Property<string>();
        public string PVP
        {
            get { return _privatePVPProperty.GetValue(); }
            set { _privatePVPProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateCOMProperty = new UIBinding.Property<string>();
        public string COM
        {
            get { return _privateCOMProperty.GetValue(); }
            set { _privateCOMProperty.SetValue(value, false); }
        }

        readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();
        public bool Active
        {
            get { return _privateActiveProperty.GetValue(); }
            set { _privateActiveProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateIcon1Property = new UIBinding.Property<string>();
        public string Icon1
        {
            get { return _privateIcon1Property.GetValue(); }
            set { _privateIcon1Property.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateIcon2Property = new UIBinding.Property<string>();
        public string Icon2
        {
            get { return _privateIcon2Property.GetValue(); }
            set { _privateIcon2Property.SetValue(value, false); }
        }

        readonly UIBinding.ColorProperty _privateBKGColorProperty = new UIBinding.ColorProperty();
        public Color BKGColor
        {
            get { return _privateBKGColorProperty.GetValue(); }
            set { _privateBKGColorProperty.SetValue(value, false); }
        }
    }

    public class PopPage_LeagueBpIntroPage : AbstractPage<PopPage_LeagueBpIntroPageModel>
    {
        public override void OnBringIn()
        {

        }

        public override void OnCreate()
        {
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("LeagueBpIntroTitle"));
            StandardModel.SubTitle = LanguageManager.GetValue("RankTitle");

            var unusedColor = new Color32(182, 192, 217, 255);
            var darkColor = new Color32(182, 192, 217, 110);
            var maxRank = CfgDataCollection.GetRankEtcCfgData().MaxRank;
            // Two ranks per row, rounded up: MaxRank 10 gives 5 rows, and MaxRank 9 gives
            // ceil(4.5) = 5 rows.
            var times = Mathf.Ceil((float)maxRank / 2);
            for (int i = 0; i < times; i++)
            {
                // Row i covers ranks 2i+1 and 2i+2, e.g. i = 2 gives 5 and 6.
                int rank1 = (i * 2 + 1);
                var item = new BpIntroItem();
                // The localization key joins both ranks, e.g. "Rank_5/6"; with an odd MaxRank the
                // last key still names the rank past the end, such as "Rank_9/10".
                item.Name = LanguageManager.GetValue("Rank_" + rank1 + "/" + (rank1 + 1));
                // Even rows use full alpha (255) and odd rows the same tint at alpha 110, which
                // gives striped rows.
                item.BKGColor = i % 2 == 0 ? unusedColor : darkColor;
                item.Icon1 = UIDataUtils.GetRankSprite(rank1);
                int rank2 = rank1 + 1;
                // Here rank2 must not exceed maxRank. With an odd maxRank such as 9, the
                // last row (9, 10) hides its second icon.
                if (rank2 <= maxRank)
                {
                    item.Active = true;
                    item.Icon2 = UIDataUtils.GetRankSprite(rank2);
                }
                else
                {
                    item.Active = false;
                }
                // Items are appended rather than reused, so this relies on OnCreate running once
                // per page instance.
                StandardModel.BpIntroItemList.Add(item);
            }
        }
    }
}
