// The game's own bound list item for one reward row of the battle-result page (own code written from its users).
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class BoundItem : ItemContext
    {
        private readonly Property<string> _privateIconNameProperty = new Property<string>();
        private readonly Property<string> _privateRewardNumProperty = new Property<string>();
        private readonly Property<Color> _privateRewardNumColorProperty = new Property<Color>();
        private readonly Property<string> _privateTopTextProperty = new Property<string>();

        // Resource id of the reward ("gold", "chest_3", ...) and, for chests, the chest level.
        public string resId;
        public int boxLevel;

        public BoundItem()
        {
            RewardNumColor = Color.white;
        }

        public string IconName
        {
            get { return _privateIconNameProperty.GetValue(); }
            set { _privateIconNameProperty.SetValue(value, false); }
        }

        public string RewardNum
        {
            get { return _privateRewardNumProperty.GetValue(); }
            set { _privateRewardNumProperty.SetValue(value, false); }
        }

        public Color RewardNumColor
        {
            get { return _privateRewardNumColorProperty.GetValue(); }
            set { _privateRewardNumColorProperty.SetValue(value, false); }
        }

        public string TopText
        {
            get { return _privateTopTextProperty.GetValue(); }
            set { _privateTopTextProperty.SetValue(value, false); }
        }
    }
}
