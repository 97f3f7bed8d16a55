/*
 * Holds one player's row in a battle detail table. Init copies a BattleDetailData into bound
 * properties, and tapping the name opens a tag bubble for that player. Each display value is a
 * public wrapper that reads and writes a private property object, so assigning the wrapper is how
 * the row changes. PlayerId is a plain property that Init must set before OnTapName is used.
 */
using Dravinix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;

namespace VelviVo
{
    public class BattleDetailDataItem : ItemContext
    {
        /// <summary>
        /// A plain property, unlike the values below. It stays 0 until Init runs.
        /// </summary>
        public int PlayerId { get; set; }
        
        /// <summary>
        /// Init never assigns this color, so it keeps whatever other code sets.
        /// </summary>
        private readonly ColorProperty _privateBgColorProperty = new ColorProperty();
        public Color BgColor
        {
            get => _privateBgColorProperty.GetValue();
            set => _privateBgColorProperty.SetValue(value);
        }

        private readonly IntProperty _privateLevelProperty = new IntProperty();
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        private readonly Property<string> _privateNameProperty = new Property<string>();
        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        /// <summary>
        /// True when this row's player is the viewing player passed to Init.
        /// </summary>
        private readonly BoolProperty _privateIsSelfProperty = new BoolProperty();
        public bool IsSelf
        {
            get => _privateIsSelfProperty.GetValue();
            set => _privateIsSelfProperty.SetValue(value);
        }

        private readonly Property<string> _privateTeamAvatarProperty = new Property<string>();
        public string TeamAvatar
        {
            get => _privateTeamAvatarProperty.GetValue();
            set => _privateTeamAvatarProperty.SetValue(value);
        }

        private readonly Property<string> _privateTeamNameProperty = new Property<string>();
        public string TeamName
        {
            get => _privateTeamNameProperty.GetValue();
            set => _privateTeamNameProperty.SetValue(value);
        }

        private readonly IntProperty _privateKillProperty = new IntProperty();
        public int Kill
        {
            get => _privateKillProperty.GetValue();
            set => _privateKillProperty.SetValue(value);
        }

        private readonly IntProperty _privateAssistProperty = new IntProperty();
        public int Assist
        {
            get => _privateAssistProperty.GetValue();
            set => _privateAssistProperty.SetValue(value);
        }

        private readonly IntProperty _privateDeathProperty = new IntProperty();
        public int Death
        {
            get => _privateDeathProperty.GetValue();
            set => _privateDeathProperty.SetValue(value);
        }

        private readonly IntProperty _privateCannonDamageProperty = new IntProperty();
        public int CannonDamage
        {
            get => _privateCannonDamageProperty.GetValue();
            set => _privateCannonDamageProperty.SetValue(value);
        }

        /// <summary>
        /// Hit rates are stored as strings formatted by ToPercentString, while damage values stay
        /// integers.
        /// </summary>
        private readonly Property<string> _privateCannonHitRateProperty = new Property<string>();
        public string CannonHitRate
        {
            get => _privateCannonHitRateProperty.GetValue();
            set => _privateCannonHitRateProperty.SetValue(value);
        }

        private readonly IntProperty _privateMissileDamageProperty = new IntProperty();
        public int MissileDamage
        {
            get => _privateMissileDamageProperty.GetValue();
            set => _privateMissileDamageProperty.SetValue(value);
        }

        private readonly Property<string> _privateMissileHitRateProperty = new Property<string>();
        public string MissileHitRate
        {
            get => _privateMissileHitRateProperty.GetValue();
            set => _privateMissileHitRateProperty.SetValue(value);
        }

        private readonly IntProperty _privateCannonTakeDamageProperty = new IntProperty();
        public int CannonTakeDamage
        {
            get => _privateCannonTakeDamageProperty.GetValue();
            set => _privateCannonTakeDamageProperty.SetValue(value);
        }

        private readonly IntProperty _privateMissileTakeDamageProperty = new IntProperty();
        public int MissileTakeDamage
        {
            get => _privateMissileTakeDamageProperty.GetValue();
            set => _privateMissileTakeDamageProperty.SetValue(value);
        }

        public void OnTapName()
        {
            // Encodes the row's PlayerId with the fixed value 9 into the bubble's tag and opens
            // the bubble with BubbleDirection.Down. Before Init runs, the id encoded is 0.
            MonoSingletonAC<BubbleManager>.Inst.Show<TagBubble>(BubbleDirection.Down).PlayerTag = TagUtils.Encode(PlayerId, 9);
        }
        
        /// <summary>
        /// Copies each field straight from the data, renaming some (KillCount to Kill, DeadCount to
        /// Death, the DamageReceived values to the TakeDamage ones). viewPlayerId only decides
        /// IsSelf; for example, data.PlayerId 42 with viewPlayerId 42 marks the row as self.
        /// </summary>
        public void Init(BattleDetailData data, int viewPlayerId)
        {
            Name = data.NickName;
            Level = data.Level;
            IsSelf = data.PlayerId == viewPlayerId;
            PlayerId = data.PlayerId;

            TeamAvatar = data.TeamAvatar;
            TeamName = data.TeamName;
            Kill = data.KillCount;
            Assist = data.Assist;
            Death = data.DeadCount;
            CannonDamage = data.CannonTotalDamage;
            CannonTakeDamage = data.CannonDamageReceived;
            // Rates are formatted once here, so the bound strings do not change if the data object
            // changes after Init.
            CannonHitRate = data.CannonHitRate.ToPercentString();
            MissileDamage = data.MissileTotalDamage;
            MissileTakeDamage = data.MissileDamageReceived;
            MissileHitRate = data.MissileHitRate.ToPercentString();
        }
    }
}
