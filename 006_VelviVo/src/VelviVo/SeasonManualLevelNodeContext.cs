/*
 * Holds the bindable values for one level node of the season manual: an icon name, an anchored
 * position, a level and a score. Each public property is a thin wrapper that reads and writes its
 * own UIBinding property object, so the values are stored in those objects rather than in plain
 * fields.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class SeasonManualLevelNodeContext : ItemContext
    {
        private readonly UIBinding.Property<string> _privateNodeIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector2Property _privateAnchorPosProperty = new UIBinding.Vector2Property();
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();

        public string NodeIcon
        {
            get => _privateNodeIconProperty.GetValue();
            set => _privateNodeIconProperty.SetValue(value);
        }

        public Vector2 AnchorPos
        {
            get => _privateAnchorPosProperty.GetValue();
            set => _privateAnchorPosProperty.SetValue(value);
        }

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }
    }
}
