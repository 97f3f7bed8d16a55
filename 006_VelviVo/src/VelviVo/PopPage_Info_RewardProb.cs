/*
 * Fills a two-column list of reward names and probabilities. Init pads an odd-length input with a
 * blank entry, which also changes the caller's list, and hides the separator line on the last two
 * entries. For example, 5 entries become 6; entries 0 to 3 show a line and entries 4 and 5 do not.
 * Rows are reused by index, and any surplus rows are removed.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class InfoRewardProbItem : ItemContext
    {
        private readonly Property<string> _privateNameProperty = new();
        private readonly Property<string> _privateProbProperty = new();
        private readonly BoolProperty _privateShowLineProperty = new();
        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        public string Prob
        {
            get => _privateProbProperty.GetValue();
            set => _privateProbProperty.SetValue(value);
        }

        public bool ShowLine
        {
            get => _privateShowLineProperty.GetValue();
            set => _privateShowLineProperty.SetValue(value);
        }
    }
    public class PopPage_Info_RewardProb : MonoBehaviourContext
    {
        public Collection<InfoRewardProbItem> ItemList { get; } = new();

        public void Init(List<(string name, string prob)> dataList)
        {
            if (dataList.Count % 2 == 1)
            {
                dataList.Add((string.Empty, string.Empty));
            }

            for (int i = 0; i < dataList.Count; i++)
            {
                var item = ItemList.GetOrAddItem<InfoRewardProbItem>(i);
                item.Name = dataList[i].name;
                item.Prob = dataList[i].prob;
                item.ShowLine = i < dataList.Count - 2;
            }

            PageHepler.RemoveMoreoutItem(dataList.Count, ItemList);
        }
    }
}
