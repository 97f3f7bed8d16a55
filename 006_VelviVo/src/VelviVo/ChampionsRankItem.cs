/*
 * Holds the bindable values for one row of a ranking list. Each public property with a UIBinding
 * attribute forwards its getter and setter to a backing property object, so the binding layer
 * reaches the value by the attribute's name. PlayerId and TeamId are ordinary fields without the
 * attribute, so they travel with the row without being bound.
 */
using Newtonsoft.Json;

using Dravinix;
using DravinixCfgData;
using UnityEngine;


namespace VelviVo
{
    public class ChampionsRankItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Plain fields outside the binding system; setting them updates nothing in the view.
        /// </summary>
        public int PlayerId;
        public int TeamId;

        /// <summary>
        /// The background pair uses protected backing fields, unlike the rest, so a derived item
        /// type can reach them directly; BKGColor uses the Color-specific ColorProperty instead of
        /// the generic Property.
        /// </summary>
        protected readonly UIBinding.Property<string> _privateBKGSpriteProperty = new UIBinding.Property<string>();
        [UIBinding("BKGSprite")] public string BKGSprite { get { return _privateBKGSpriteProperty.GetValue(); } set { _privateBKGSpriteProperty.SetValue(value, false); } }
        protected readonly UIBinding.ColorProperty _privateBKGColorProperty = new UIBinding.ColorProperty();
        [UIBinding("BKGColor")] public Color BKGColor { get { return _privateBKGColorProperty.GetValue(); } set { _privateBKGColorProperty.SetValue(value, false); } }

        private readonly UIBinding.Property<int> _privateRankProperty = new UIBinding.Property<int>();
        [UIBinding("Rank")] public int Rank { get { return _privateRankProperty.GetValue(); } set { _privateRankProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        [UIBinding("RankSprite")] public string RankSprite { get { return _privateRankSpriteProperty.GetValue(); } set { _privateRankSpriteProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        [UIBinding("Level")] public int Level { get { return _privateLevelProperty.GetValue(); } set { _privateLevelProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        [UIBinding("UserAlias")] public string UserAlias { get { return _privateUserAliasProperty.GetValue(); } set { _privateUserAliasProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<string> _privateAliasTypeProperty = new UIBinding.Property<string>();
        [UIBinding("AliasType")] public string AliasType { get { return _privateAliasTypeProperty.GetValue(); } set { _privateAliasTypeProperty.SetValue(value, false); } }
        private readonly UIBinding.Property<int> _privateScoreProperty = new UIBinding.Property<int>();
        [UIBinding("Score")] public int Score { get { return _privateScoreProperty.GetValue(); } set { _privateScoreProperty.SetValue(value, false); } }

    }
}
