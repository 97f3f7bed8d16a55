/*
 * A popup that lists a chest's blueprint drop chances, one PropInfoItem row per entry. OnBringIn
 * reads ChestId and builds _props from chest config in two passes over grades C, B, A and S. The
 * first pass adds single blueprints by grade, and the second adds complete-set cards. It then
 * copies the entries into PropInfoList, reusing rows by position and hiding any rows left over
 * from earlier openings.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.CfgData;

namespace VelviVo
{
    /// <summary>
    /// 道具概率
    /// </summary>
    public class PropInfoItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string>
            _privateNameProperty = new UIBinding.Property<string>();

        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privatePropProperty = new UIBinding.Property<string>();

        public string Prop
        {
            get => _privatePropProperty.GetValue();
            set => _privatePropProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool>
            _privateVisibleProperty = new UIBinding.Property<bool>();

        public bool Visible
        {
            get => _privateVisibleProperty.GetValue();
            set => _privateVisibleProperty.SetValue(value);
        }
    }


    public class PopPage_PropInfoPage : AbstractPage
    {
        private readonly UIBinding.Property<string>
            _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Collection<PropInfoItem>
            _privatePropInfoList =
                new UIBinding.Collection<PropInfoItem>();

        public UIBinding.Collection<PropInfoItem> PropInfoList =>
            _privatePropInfoList;

        /// <summary>
        /// The starting value is always overwritten in OnBringIn, which falls back to 0 when
        /// ChestId is absent.
        /// </summary>
        private int cheatId = 11;
        /// <summary>
        /// Keyed by display name; Add throws if two entries localize to the same name.
        /// </summary>
        private Dictionary<string, float> _props = new Dictionary<string, float>();

        public override void OnBringIn()
        {
            cheatId = Param.Get("ChestId", 0);
            _props.Clear();
            // Maps a grade to the share of that grade's chance taken by its complete-set card. It
            // may be null or lack a grade, which counts as 0.
            Dictionary<string, float> cardProb = CfgDataCollection.GetChestCfgData().GetBpCardProb(cheatId);
            //先添加单张式样的
            foreach (string cat in cats)
            {
                float bpTypeProb = CfgDataCollection.GetChestCfgData().GetBlueprintProb(cheatId, cat);
                if (bpTypeProb > 0f)
                {
                    float percent = 0f;
                    if (cardProb != null && cardProb.ContainsKey(cat))
                    {
                        percent = cardProb[cat];
                    }

                    // The single-card chance excludes the card share. Example: B has a chance of
                    // 0.2 and a card share of 0.1, giving 0.2 × 0.9 = 0.18.
                    _props.Add(LocalizeUtils.GetBpTypeName(cat), bpTypeProb * (1f - percent));
                }
            }

            //再添加一次全部完整式样的。不是累加效果，而是替换式样某个等级的卡片。
            foreach (string cat in cats)
            {
                if (cardProb != null && cardProb.ContainsKey(cat))
                {
                    float percent = cardProb[cat];
                    if (percent > 0f)
                    {
                        // For C the base is the remainder after B, A and S, not C's configured
                        // chance (the first pass does use the configured one). Example: B 0.2, A
                        // 0.05 and S 0.01 give cProb 0.74; a share of 0.1 gives 0.074.
                        if (cat == "C")
                        {
                            //除B,A,S外剩余的部分算作C
                            float cProb = 1f - (CfgDataCollection.GetChestCfgData().GetBlueprintProb(cheatId, "B") +
                                                CfgDataCollection.GetChestCfgData().GetBlueprintProb(cheatId, "A") +
                                                CfgDataCollection.GetChestCfgData().GetBlueprintProb(cheatId, "S"));
                            _props.Add(LanguageManager.GetValue("BlueprintCardTitle", cat), percent * cProb);
                        }
                        else
                        {
                            float bpProb = CfgDataCollection.GetChestCfgData().GetBlueprintProb(cheatId, cat);
                            _props.Add(LanguageManager.GetValue("BlueprintCardTitle", cat), percent * bpProb);
                        }
                    }
                }
            }

            int count = 0;
            foreach (var item in _props)
            {
                PropInfoItem p = PropInfoList.GetOrAddItem(count);
                p.Name = item.Key;
                // "P2" formats as a percentage with two decimals, so 0.18 becomes 18.00% with
                // culture-dependent symbol placement.
                p.Prop = item.Value.ToString("P2");
                p.Visible = true;
                count++;
            }
            // Rows past the new count are hidden rather than removed, so the list keeps its
            // largest size.
            for (; count < PropInfoList.Count; count++)
            {
                PropInfoList.GetItem(count).Visible = false;
            }
        }

        /// <summary>
        /// Both passes iterate the grades in this order.
        /// </summary>
        List<string> cats = new List<string>() { "C", "B", "A", "S" };

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ItemsProbability"));
        }

        public override void OnDismiss(bool destroyed)
        {
        }
    }
}
