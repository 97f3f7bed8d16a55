/*
 * Holds the data for one player's row on the in-battle score board, exposed as bindable properties
 * for the UI. Init is the entry point: it copies the fields of a PlayerAgent plus the rank and
 * scores worked out by the caller, then builds two icon lists from the agent's premium and
 * equipment buffs. Each public property stores its value in a matching UIBinding property object.
 * GenerateBuffIcons reuses list slots by index and reports how many it filled, which drives the
 * HasPrototypes and HasMySteries flags. OnTapName is the only input the row handles, and it
 * toggles whether the player tag is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Layer = Dravinix.E5LayerMask.Type;
namespace VelviVo
{
    public class InfiniteBattleScoreItem : UIBinding.ItemContext
    {

        protected readonly UIBinding.Property<bool> _privateIsMySelfProperty = new UIBinding.Property<bool>();
        public bool IsMySelf
        {
            get { return _privateIsMySelfProperty.GetValue(); }
            set { _privateIsMySelfProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Set by GenerateBuffIcons to true only when the agent's premium list has at least one
        /// entry.
        /// </summary>
        protected readonly UIBinding.BoolProperty _privateHasPrototypesProperty = new UIBinding.BoolProperty();
        public bool HasPrototypes
        {
            get { return _privateHasPrototypesProperty.GetValue(); }
            set { _privateHasPrototypesProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Set by GenerateBuffIcons to true only when the agent's strengthened equipment list has
        /// at least one entry.
        /// </summary>
        protected readonly UIBinding.BoolProperty _privateHasMySteriesProperty = new UIBinding.BoolProperty();
        public bool HasMySteries
        {
            get { return _privateHasMySteriesProperty.GetValue(); }
            set { _privateHasMySteriesProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTeamAvatarProperty = new UIBinding.Property<string>();
        public string TeamAvatar
        {
            get { return _privateTeamAvatarProperty.GetValue(); }
            set { _privateTeamAvatarProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTeamNameProperty = new UIBinding.Property<string>();
        public string TeamName
        {
            get { return _privateTeamNameProperty.GetValue(); }
            set { _privateTeamNameProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateRankProperty = new UIBinding.Property<int>();
        public int Rank
        {
            get { return _privateRankProperty.GetValue(); }
            set { _privateRankProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateFlagScoreProperty = new UIBinding.Property<int>();
        public int FlagScore
        {
            get { return _privateFlagScoreProperty.GetValue(); }
            set { _privateFlagScoreProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateKillProperty = new UIBinding.Property<int>();
        public int Kill
        {
            get { return _privateKillProperty.GetValue(); }
            set { _privateKillProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateDeathProperty = new UIBinding.Property<int>();
        public int Death
        {
            get { return _privateDeathProperty.GetValue(); }
            set { _privateDeathProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateLifeCountProperty = new UIBinding.Property<int>();
        public int LifeCount
        {
            get { return _privateLifeCountProperty.GetValue(); }
            set { _privateLifeCountProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateDamageProperty = new UIBinding.Property<int>();
        public int Damage
        {
            get { return _privateDamageProperty.GetValue(); }
            set { _privateDamageProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<int> _privateScoreProperty = new UIBinding.Property<int>();
        public int Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Text shown for remaining lives, built in Init as "remaining/total", while LifeCount
        /// keeps the bare number.
        /// </summary>
        protected readonly UIBinding.Property<string> _privatePlaneCntProperty = new UIBinding.Property<string>();
        public string PlaneCnt
        {
            get { return _privatePlaneCntProperty.GetValue(); }
            set { _privatePlaneCntProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Toggled by OnTapName and never set by Init, so whether the tag shows does not depend on
        /// the player data.
        /// </summary>
        private readonly UIBinding.Property<bool> _privatePlayerTagVisibleProperty = new UIBinding.Property<bool>();
        public bool PlayerTagVisible
        {
            get { return _privatePlayerTagVisibleProperty.GetValue(); }
            set { _privatePlayerTagVisibleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePlayerTagProperty = new UIBinding.Property<string>();
        public string PlayerTag
        {
            get { return _privatePlayerTagProperty.GetValue(); }
            set { _privatePlayerTagProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRankIconProperty = new UIBinding.Property<string>();
        public string RankIcon
        {
            get { return _privateRankIconProperty.GetValue(); }
            set { _privateRankIconProperty.SetValue(value, false); }
        }

        /// <summary>
        /// True only while the battle is still running and the agent is flagged inactive.
        /// </summary>
        protected readonly UIBinding.Property<bool> _privateIsInactiveProperty = new UIBinding.Property<bool>();
        public bool IsInactive
        {
            get { return _privateIsInactiveProperty.GetValue(); }
            set { _privateIsInactiveProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Cleared once the battle is over, so rank state is shown only during play.
        /// </summary>
        protected readonly UIBinding.Property<bool> _privateDispRankStateProperty = new UIBinding.Property<bool>();
        public bool DispRankState
        {
            get { return _privateDispRankStateProperty.GetValue(); }
            set { _privateDispRankStateProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<Color> _privateBgColorProperty = new UIBinding.Property<Color>();
        public Color BgColor
        {
            get { return _privateBgColorProperty.GetValue(); }
            set { _privateBgColorProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Holds the battle's game mode enum cast to int, so bindings can compare it as a number.
        /// </summary>
        protected readonly UIBinding.Property<int> _privateGameModeProperty = new UIBinding.Property<int>();
        public int GameMode
        {
            get { return _privateGameModeProperty.GetValue(); }
            set { _privateGameModeProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Icons for the agent's premium buffs, one per id in PlayerAgent.Premium, filled by
        /// SetPremiumIcons.
        /// </summary>
        protected readonly UIBinding.Collection<BuffItem> _privatePrototypes = new UIBinding.Collection<BuffItem>();
        public UIBinding.Collection<BuffItem> Prototypes
        {
            get { return _privatePrototypes; }
        }

        /// <summary>
        /// Icons for the agent's strengthened equipment, one per string in
        /// PlayerAgent.StrengthenEquip, filled by SetEquipIcons.
        /// </summary>
        protected readonly UIBinding.Collection<BuffItem> _privateMySteries = new UIBinding.Collection<BuffItem>();
        public UIBinding.Collection<BuffItem> MySteries
        {
            get { return _privateMySteries; }
        }

        Dravinix.Base.EF5.GameMode _gameMode;

        /// <summary>
        /// Rank, flag score, damage and score come from the caller, and every other field is read
        /// from the player or the battle state. GenerateBuffIcons runs last, after all the plain
        /// fields are set.
        /// </summary>
        public void Init(PlayerAgent player, int rank, int flagScore, int damage, int playerScore)
        {
            Name = player.NickName;
            // A tag of "A1B" is shown as "#A1B".
            PlayerTag = "#" + player.PlayerTag;
            TeamName = player.TeamName;
            Level = player.Level;
            TeamAvatar = player.TeamAvatar;
            Rank = rank;
            FlagScore = flagScore;
            Kill = player.KillCount;
            Death = player.DieCount;
            Damage = damage;
            Score = playerScore;
            // With LifeCount 2 and TotalLifeCount 3 this gives "2/3".
            PlaneCnt = player.LifeCount.ToString() + "/" + player.TotalLifeCount.ToString();
            LifeCount = player.LifeCount;
            // The row counts as the local player's when the agent's hash code equals the one
            // stored in BattleContext.
            IsMySelf = player.HashCode == BattleContext.PlayerHashCode;
            // Once the game is over this is always false, whatever the agent's own inactive flag
            // says.
            IsInactive = player.IsInactive && !BattleManager.IsGameOver;
            DispRankState = !BattleManager.IsGameOver;
            GameMode = (int)BattleContext.GameMode;

            GenerateBuffIcons(player);
        }

        /// <summary>
        /// Fills both icon collections and then sets the two Has flags from the counts returned.
        /// </summary>
        private void GenerateBuffIcons(PlayerAgent agent)
        {
            // Uses the agent's bool conversion, so a missing agent returns here and leaves both
            // collections and both flags as they were.
            if (!agent)
                return;

            IList<int> premiumBuffs = agent.Premium;
            IList<string> equipBuffs = agent.StrengthenEquip;

            int prototypesCnt = SetPremiumIcons(premiumBuffs, this.Prototypes);

            int equipsCnt = SetEquipIcons(equipBuffs, this.MySteries);


            HasPrototypes = prototypesCnt > 0;
            HasMySteries = equipsCnt > 0;
        }
        /// <summary>
        /// Writes one equipment buff icon per string into the collection, reusing slot i for entry
        /// i, and returns the number written. A null list clears the collection and returns 0,
        /// which makes HasMySteries false.
        /// </summary>
        private int SetEquipIcons(IList<string> buffs, UIBinding.Collection<BuffItem> collection)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }

            int count = buffs.Count;
            for (int i = 0; i < count; i++)
            {
                // GetItem fetches slot i of the collection, and the sprite is looked up from the
                // equipment buff string.
                UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = UIDataUtils.GetEquipmentBuffIconInBattle(buffs[i], true);
            }
            // Called with the number of filled slots after every entry has been written.
            PageHepler.RemoveMoreoutItem(count, collection);
            return count;

        }
        /// <summary>
        /// Works the same way as SetEquipIcons, but each int is cast to PremiumType before its icon
        /// is looked up. With the list {3, 7} it fills slots 0 and 1 and returns 2.
        /// </summary>
        private int SetPremiumIcons(IList<int> buffs, UIBinding.Collection<BuffItem> collection)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }


            int count = buffs.Count;
            for (int i = 0; i < count; i++)
            {
                UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = UIDataUtils.GetBuffIconInBattle((PremiumType)buffs[i], true);
            }
            PageHepler.RemoveMoreoutItem(count, collection);
            return count;
        }

        /// <summary>
        /// Each tap flips the flag, so two taps restore the original state.
        /// </summary>
        public void OnTapName()
        {
            PlayerTagVisible = !PlayerTagVisible;
        }
    }
}
