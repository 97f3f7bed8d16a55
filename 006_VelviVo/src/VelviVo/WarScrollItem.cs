/*
 * Declares the bindable state of one territory-battle row; the WarScrollItem.WarGroup.cs half
 * fills it in from TBGroup data. Each public property forwards to its own private BoolProperty,
 * IntProperty or Property<string> through GetValue and SetValue, so every read and write goes
 * through the binding library object rather than a plain field. IconList is the only member
 * without a setter: the collection object stays fixed, and its items are filled in place.
 */
using Dravinix;
using Dravinix.Audio;
using Dravinix.Effect;
using static Dravinix.MailHandler;
using BindingCore;
using UGUIBinding;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public partial class WarScrollItem : ItemContext
    {
        /// <summary>
        /// True when the player's team is the group's attacker, as set in SetUp.
        /// </summary>
        private readonly BoolProperty _privateIsOffenseProperty = new BoolProperty();

        /// <summary>
        /// Field_IsOffense
        /// </summary>
        public bool IsOffense
        {
            get => _privateIsOffenseProperty.GetValue();
            set => _privateIsOffenseProperty.SetValue(value);
        }

        private readonly Property<string> _privateTerritoryProperty = new Property<string>();

        /// <summary>
        /// Field_Territory
        /// </summary>
        public string Territory
        {
            get => _privateTerritoryProperty.GetValue();
            set => _privateTerritoryProperty.SetValue(value);
        }

        private readonly Property<string> _privateWarTimeProperty = new Property<string>();

        /// <summary>
        /// Field_WarTime
        /// </summary>
        public string WarTime
        {
            get => _privateWarTimeProperty.GetValue();
            set => _privateWarTimeProperty.SetValue(value);
        }

        /// <summary>
        /// Avatar of the opposing side: the defender's or attacker's team avatar, or an NPC avatar
        /// number turned into a string.
        /// </summary>
        private readonly Property<string> _privateLegionAvatarProperty = new Property<string>();

        /// <summary>
        /// Field_LegionAvatar
        /// </summary>
        public string LegionAvatar
        {
            get => _privateLegionAvatarProperty.GetValue();
            set => _privateLegionAvatarProperty.SetValue(value);
        }

        private readonly Property<string> _privateLegionNameProperty = new Property<string>();

        /// <summary>
        /// Field_LegionName
        /// </summary>
        public string LegionName
        {
            get => _privateLegionNameProperty.GetValue();
            set => _privateLegionNameProperty.SetValue(value);
        }

        /// <summary>
        /// Text in the form "filled/maximum" for the player's camp, such as "3/5".
        /// </summary>
        private readonly Property<string> _privateMemberCntProperty = new Property<string>();

        /// <summary>
        /// Field_MemberCnt
        /// </summary>
        public string MemberCnt
        {
            get => _privateMemberCntProperty.GetValue();
            set => _privateMemberCntProperty.SetValue(value);
        }

        /// <summary>
        /// Holds 0 to 3 as returned by WarStatus: 0 means the player can sign up, 1 means joining
        /// is blocked, 2 means the player is signed up as a fighter, and 3 means the battle is
        /// finished. OnTapJoin branches on this value.
        /// </summary>
        private readonly IntProperty _privateJoinWarProperty = new IntProperty();

        /// <summary>
        /// Field_JoinWar
        /// </summary>
        public int JoinWar
        {
            get => _privateJoinWarProperty.GetValue();
            set => _privateJoinWarProperty.SetValue(value);
        }

        /// <summary>
        /// Region level text; while the battle is unfinished, SetUp adds a plane requirement in
        /// brackets.
        /// </summary>
        private readonly Property<string> _privateTerritoryTipsProperty = new Property<string>();

        /// <summary>
        /// Field_TerritoryTips
        /// </summary>
        public string TerritoryTips
        {
            get => _privateTerritoryTipsProperty.GetValue();
            set => _privateTerritoryTipsProperty.SetValue(value);
        }

        /// <summary>
        /// Holds one ImageItem per camp slot; FillIcon fills it through UIBindingHelper.GetItem.
        /// </summary>
        private readonly Collection<ImageItem> _privateIconList = new Collection<ImageItem>();

        /// <summary>
        /// Field_IconList
        /// </summary>
        public Collection<ImageItem> IconList
        {
            get => _privateIconList;
        }

        private readonly Property<string> _privateLocalWarTimeProperty = new Property<string>();

        /// <summary>
        /// Field_LocalWarTime
        /// </summary>
        public string LocalWarTime
        {
            get => _privateLocalWarTimeProperty.GetValue();
            set => _privateLocalWarTimeProperty.SetValue(value);
        }

        /// <summary>
        /// Win or fail icon name with a language suffix, set only for finished battles.
        /// </summary>
        private readonly Property<string> _privateResultIconProperty = new Property<string>();

        /// <summary>
        /// Field_ResultIcon
        /// </summary>
        public string ResultIcon
        {
            get => _privateResultIconProperty.GetValue();
            set => _privateResultIconProperty.SetValue(value);
        }

        private readonly Property<string> _privateResultBgIconProperty = new Property<string>();

        /// <summary>
        /// Field_ResultBgIcon
        /// </summary>
        public string ResultBgIcon
        {
            get => _privateResultBgIconProperty.GetValue();
            set => _privateResultBgIconProperty.SetValue(value);
        }

        /// <summary>
        /// True while the group allows spectators and is not finished; OnGroupPropertyUpdate
        /// recomputes it.
        /// </summary>
        private readonly BoolProperty _privateSpectateOpenProperty = new BoolProperty();

        /// <summary>
        /// Field_SpectateOpen
        /// </summary>
        public bool SpectateOpen
        {
            get => _privateSpectateOpenProperty.GetValue();
            set => _privateSpectateOpenProperty.SetValue(value);
        }

        /// <summary>
        /// Requires team edit permission and is forced to false once the battle is finished.
        /// </summary>
        private readonly BoolProperty _privateCanSetGroupProperty = new BoolProperty();

        /// <summary>
        /// Field_CanSetGroup
        /// </summary>
        public bool CanSetGroup
        {
            get => _privateCanSetGroupProperty.GetValue();
            set => _privateCanSetGroupProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsSpectatorProperty = new BoolProperty();

        /// <summary>
        /// Field_IsSpectator
        /// </summary>
        public bool IsSpectator
        {
            get => _privateIsSpectatorProperty.GetValue();
            set => _privateIsSpectatorProperty.SetValue(value);
        }

        /// <summary>
        /// Cleared by GetLeftTime once the countdown reaches zero, and set to false for finished
        /// battles.
        /// </summary>
        private readonly BoolProperty _privateCanSpectateProperty = new BoolProperty();

        /// <summary>
        /// Field_CanSpectate
        /// </summary>
        public bool CanSpectate
        {
            get => _privateCanSpectateProperty.GetValue();
            set => _privateCanSpectateProperty.SetValue(value);
        }

        private readonly Property<string> _privateSpectatorMemberCntProperty = new Property<string>();

        /// <summary>
        /// Field_SpectatorMemberCnt
        /// </summary>
        public string SpectatorMemberCnt
        {
            get => _privateSpectatorMemberCntProperty.GetValue();
            set => _privateSpectatorMemberCntProperty.SetValue(value);
        }
    }
}
