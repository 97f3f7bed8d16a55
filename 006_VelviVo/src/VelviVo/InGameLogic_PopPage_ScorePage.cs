/*
 * Builds the in-battle scoreboard popup. It pairs each teammate with one non-teammate, one row per
 * pair, and fills each row's view-model from the player agents and the active game controller.
 * ScoreItem holds the bound fields for both halves of a row: names, levels, scores, deaths, buff
 * icons and, in champions league mode, HP percentages. PVPScoreItem adds damage dealt and damage
 * taken, read from the PvP or territory controller. The page picks one row type by IsPVPMode at
 * creation; its Update then refreshes the header score text and calls Update on each row of the
 * chosen collection. Rows must go through Init before Update, because Update reads the players
 * that Init stores.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections.Generic;
using System;
using UIBinding;
using Object = UnityEngine.Object;
using Dravinix;
using Dravinix.Audio;
using Dravinix.Base.EF5;
using Dravinix.CfgData;
using static Dravinix.MailHandler;
using Dravinix.ObscuredTypes;
using Photon;

namespace VelviVo
{
    /// <summary>
    /// A bound scoreboard row with a left and a right player; either side may be empty, in which
    /// case NoLeft or NoRight is set and that side's other fields are left as they were.
    /// </summary>
    public class ScoreItem : ItemContext
    {
        /// <summary>
        /// Mode passed to Init; it fixes the score icon and whether scores come from kill counts.
        /// </summary>
        protected GameMode _gameMode;
        /// <summary>
        /// True when the score column shows kill counts instead of Score; set once per Init from
        /// the mode.
        /// </summary>
        private bool _useKillCount;
        /// <summary>
        /// Players stored by Init and read on every UpdateScoreAndDeath call; either may be null.
        /// </summary>
        protected PlayerAgent _leftPlayer;
        protected PlayerAgent _rightPlayer;

        /// <summary>
        /// Each public property wraps a bound property object, writing through SetValue and reading
        /// through GetValue.
        /// </summary>
        protected readonly Property<string> _privateLeftNameProperty = new Property<string>();
        public string LeftName
        {
            get { return _privateLeftNameProperty.GetValue(); }
            set { _privateLeftNameProperty.SetValue(value); }
        }
        protected readonly Property<string> _privateLeftTeamNameProperty = new Property<string>();
        public string LeftTeamName
        {
            get { return _privateLeftTeamNameProperty.GetValue(); }
            set { _privateLeftTeamNameProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateLeftScoreProperty = new IntProperty();
        public int LeftScore
        {
            get { return _privateLeftScoreProperty.GetValue(); }
            set { _privateLeftScoreProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateLeftDeathProperty = new IntProperty();
        public int LeftDeath
        {
            get { return _privateLeftDeathProperty.GetValue(); }
            set { _privateLeftDeathProperty.SetValue(value); }
        }
        protected readonly Property<string> _privateLeftTeamAvatarProperty = new Property<string>();
        public string LeftTeamAvatar
        {
            get { return _privateLeftTeamAvatarProperty.GetValue(); }
            set { _privateLeftTeamAvatarProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateLeftLevelProperty = new IntProperty();
        public int LeftLevel
        {
            get { return _privateLeftLevelProperty.GetValue(); }
            set { _privateLeftLevelProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateRightNameProperty = new Property<string>();
        public string RightName
        {
            get { return _privateRightNameProperty.GetValue(); }
            set { _privateRightNameProperty.SetValue(value); }
        }
        protected readonly Property<string> _privateRightTeamNameProperty = new Property<string>();
        public string RightTeamName
        {
            get { return _privateRightTeamNameProperty.GetValue(); }
            set { _privateRightTeamNameProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateRightScoreProperty = new IntProperty();
        public int RightScore
        {
            get { return _privateRightScoreProperty.GetValue(); }
            set { _privateRightScoreProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateRightDeathProperty = new IntProperty();
        public int RightDeath
        {
            get { return _privateRightDeathProperty.GetValue(); }
            set { _privateRightDeathProperty.SetValue(value); }
        }
        protected readonly Property<string> _privateRightTeamAvatarProperty = new Property<string>();
        public string RightTeamAvatar
        {
            get { return _privateRightTeamAvatarProperty.GetValue(); }
            set { _privateRightTeamAvatarProperty.SetValue(value); }
        }
        protected readonly IntProperty _privateRightLevelProperty = new IntProperty();
        public int RightLevel
        {
            get { return _privateRightLevelProperty.GetValue(); }
            set { _privateRightLevelProperty.SetValue(value); }
        }

        /// <summary>
        /// Tag text is prefixed with "#" in Init and shown or hidden by the matching
        /// PlayerTagVisible flag, which the OnTapName methods toggle.
        /// </summary>
        protected readonly Property<string> _privatePlayerTag_LProperty = new Property<string>();
        public string PlayerTag_L
        {
            get { return _privatePlayerTag_LProperty.GetValue(); }
            set { _privatePlayerTag_LProperty.SetValue(value); }
        }
        protected readonly Property<string> _privatePlayerTag_RProperty = new Property<string>();
        public string PlayerTag_R
        {
            get { return _privatePlayerTag_RProperty.GetValue(); }
            set { _privatePlayerTag_RProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privatePlayerTagVisible_LProperty = new BoolProperty();
        public bool PlayerTagVisible_L
        {
            get { return _privatePlayerTagVisible_LProperty.GetValue(); }
            set { _privatePlayerTagVisible_LProperty.SetValue(value); }
        }
        public bool PlayerTagVisible_R
        {
            get { return _privatePlayerTagVisible_RProperty.GetValue(); }
            set { _privatePlayerTagVisible_RProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privatePlayerTagVisible_RProperty = new BoolProperty();
        private readonly Property<string> _privateScoreSpriteProperty = new Property<string>();
        public string ScoreSprite
        {
            get { return _privateScoreSpriteProperty.GetValue(); }
            set { _privateScoreSpriteProperty.SetValue(value); }
        }

        /// <summary>
        /// Icon rows per side: the Prototypes collections get premium buff icons and the Mysteries
        /// collections get equipment buff icons, both filled by GenerateBuffIcons.
        /// </summary>
        protected readonly Collection<BuffItem> _privateRightPrototypes = new Collection<BuffItem>();
        public Collection<BuffItem> RightPrototypes
        {
            get { return _privateRightPrototypes; }
        }
        protected readonly Collection<BuffItem> _privateRightMysteries = new Collection<BuffItem>();
        public Collection<BuffItem> RightMysteries
        {
            get { return _privateRightMysteries; }
        }
        protected readonly Collection<BuffItem> _privateLeftPrototypes = new Collection<BuffItem>();
        public Collection<BuffItem> LeftPrototypes
        {
            get { return _privateLeftPrototypes; }
        }
        protected readonly Collection<BuffItem> _privateLeftMysteries = new Collection<BuffItem>();
        public Collection<BuffItem> LeftMysteries
        {
            get { return _privateLeftMysteries; }
        }
        /// <summary>
        /// True when the matching icon collection received at least one entry the last time
        /// GenerateBuffIcons ran for that side.
        /// </summary>
        protected readonly BoolProperty _privateHasRightPrototypesProperty = new BoolProperty();
        public bool HasRightPrototypes
        {
            get { return _privateHasRightPrototypesProperty.GetValue(); }
            set { _privateHasRightPrototypesProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privateHasRightMysteriesProperty = new BoolProperty();
        public bool HasRightMysteries
        {
            get { return _privateHasRightMysteriesProperty.GetValue(); }
            set { _privateHasRightMysteriesProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privateHasLeftPrototypesProperty = new BoolProperty();
        public bool HasLeftPrototypes
        {
            get { return _privateHasLeftPrototypesProperty.GetValue(); }
            set { _privateHasLeftPrototypesProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privateHasLeftMysteriesProperty = new BoolProperty();
        public bool HasLeftMysteries
        {
            get { return _privateHasLeftMysteriesProperty.GetValue(); }
            set { _privateHasLeftMysteriesProperty.SetValue(value); }
        }

        /// <summary>
        /// Set in Init when that side's player is null; PVPScoreItem also checks these flags before
        /// asking a controller for damage.
        /// </summary>
        protected readonly BoolProperty _privateNoLeftProperty = new BoolProperty();
        public bool NoLeft
        {
            get { return _privateNoLeftProperty.GetValue(); }
            set { _privateNoLeftProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privateNoRightProperty = new BoolProperty();
        public bool NoRight
        {
            get { return _privateNoRightProperty.GetValue(); }
            set { _privateNoRightProperty.SetValue(value); }
        }

        /// <summary>
        /// Set in Init from the mode; the page's OnTapClose resets it to false for rows in Scores.
        /// </summary>
        protected readonly Property<bool> _privateIsChampionsModeProperty = new Property<bool>();
        public bool IsChampionsMode
        {
            get { return _privateIsChampionsModeProperty.GetValue(); }
            set { _privateIsChampionsModeProperty.SetValue(value); }
        }

        /// <summary>
        /// Percent strings such as "75.0%", set only in champions league mode.
        /// </summary>
        protected readonly Property<string> _privateRightHpProperty = new Property<string>();
        public string RightHp
        {
            get { return _privateRightHpProperty.GetValue(); }
            set { _privateRightHpProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateLeftHpProperty = new Property<string>();
        public string LeftHp
        {
            get { return _privateLeftHpProperty.GetValue(); }
            set { _privateLeftHpProperty.SetValue(value); }
        }

        /// <summary>
        /// Fills the row for one pair of players, then takes a first score reading. Calling it
        /// again on the same item, as OnBringIn does, overwrites the fields of any side that has a
        /// player and re-reads HP.
        /// </summary>
        public void Init(GameMode gameMode, PlayerAgent leftPlayer, PlayerAgent rightPlayer)
        {
            _gameMode = gameMode;
            // Kill counts replace Score in PvP-only, infinite battle, territory war and champions
            // league modes; every other mode shows Score.
            _useKillCount = _gameMode.IsOnlyPVPMode() || _gameMode.IsInfiniteBattleMode() || _gameMode == GameMode.TERRITORY_WAR_MODE || _gameMode.IsChampionsLeagueMode();
            // Modes not listed leave ScoreSprite as it was, which is null on a new item.
            switch (gameMode)
            {
                case GameMode.NORMAL_LEVEL_MODE:
                case GameMode.LEVEL_CHALLENGE_MODE:
                case GameMode.CHLLENGE_TOTEM_MODE:
                case GameMode.WEEKDAY_ChapterBonus_MODE:
                case GameMode.WEEKDAY_HardBonus_MODE:
                case GameMode.WEEKDAY_SpeedBonus_MODE:
                    ScoreSprite = "Icon_Star2";
                    break;
                case GameMode.SCORE_CHANLLENGE_MODE:
                    ScoreSprite = "Icon_Integral_2";
                    break;
                case GameMode.TIMING_CHALLENGE_MODE:
                    ScoreSprite = "Icon_Shoot_Down_Wingman2";
                    break;
                case GameMode.GOLD_TROVE_MODE:
                    ScoreSprite = "Icon_Balloonbomb_2";
                    break;
            }

            IsChampionsMode = gameMode.IsChampionsLeagueMode();

            // A null player makes NoLeft true and skips every left-side field, so those fields
            // keep any earlier values.
            NoLeft = !leftPlayer;
            if (!NoLeft)
            {
                LeftName = leftPlayer.NickName;
                PlayerTag_L = "#" + leftPlayer.PlayerTag;
                LeftTeamName = leftPlayer.TeamName;
                LeftLevel = leftPlayer.Level;
                LeftTeamAvatar = leftPlayer.TeamAvatar;

                // HP text is filled only in champions league mode; in other modes LeftHp is not
                // written.
                if (IsChampionsMode)
                {
                    // When the player's HP is about zero, the text is fixed at 0.0%. Otherwise the
                    // live unit's HP over its TotalHP is used if the battlefield has a unit
                    // manager for the player's hash code; if not, the player's HP is divided by
                    // itself. Example: unit HP 750 and TotalHP 1000 give 0.75, which "P1" formats
                    // as 75.0% under an English culture; the fallback path gives 1, formatted as
                    // 100.0%.
                    var unitMgr = BattlefieldUnitsMgr.Inst.GetUnitManager(leftPlayer.HashCode);
                    float maxHp = leftPlayer.HP;
                    if (Mathf.Approximately(maxHp, 0))
                    {
                        LeftHp = "0.0%";
                    }
                    else
                    {
                        if (unitMgr != null)
                        {
                            maxHp = unitMgr.Action.UnitProperty.TotalHP;
                            LeftHp = Mathf.Min(100, unitMgr.Action.HP / maxHp).ToString("P1");
                        }
                        else
                        {
                            LeftHp = Mathf.Min(100, leftPlayer.HP / maxHp).ToString("P1");
                        }
                    }
                }
            }

            NoRight = !rightPlayer;
            if (!NoRight)
            {
                RightName = rightPlayer.NickName;
                PlayerTag_R = "#" + rightPlayer.PlayerTag;
                RightLevel = rightPlayer.Level;
                RightTeamName = rightPlayer.TeamName;
                RightTeamAvatar = rightPlayer.TeamAvatar;

                if (IsChampionsMode)
                {
                    // The same HP calculation as the left side, applied to the right player.
                    var unitMgr = BattlefieldUnitsMgr.Inst.GetUnitManager(rightPlayer.HashCode);
                    float maxHp = rightPlayer.HP;
                    if (Mathf.Approximately(maxHp, 0))
                    {
                        RightHp = "0.0%";
                    }
                    else
                    {
                        if (unitMgr != null)
                        {
                            maxHp = unitMgr.Action.UnitProperty.TotalHP;
                            RightHp = Mathf.Min(100, unitMgr.Action.HP / maxHp).ToString("P1");
                        }
                        else
                        {
                            RightHp = Mathf.Min(100, rightPlayer.HP / maxHp).ToString("P1");
                        }
                    }
                }
            }

            // Stored before UpdateScoreAndDeath runs at the end of Init so it can read them; null
            // entries are skipped there.
            _rightPlayer = rightPlayer;
            _leftPlayer = leftPlayer;

            // Icons for each side are rebuilt; a null player returns early and leaves that side's
            // icon collections and flags unchanged.
            GenerateBuffIcons(leftPlayer, true);
            GenerateBuffIcons(rightPlayer, false);

            UpdateScoreAndDeath();
        }

        /// <summary>
        /// Fills one side's two icon collections from the agent's Premium and StrengthenEquip
        /// lists, then sets that side's Has flags from the counts the two setters return.
        /// </summary>
        private void GenerateBuffIcons(PlayerAgent agent, bool left)
        {
            if (!agent)
                return;

            var prototypes = agent.Premium;
            var equipBuffs = agent.StrengthenEquip;

            var protoCollection = left ? LeftPrototypes : RightPrototypes;
            var upgradeCollection = left ? LeftMysteries : RightMysteries;

            int protoCount = SetPremiumIcons(prototypes, protoCollection, left);
            int equipCount = SetEquipIcons(equipBuffs, upgradeCollection, left);

            if (left)
            {
                HasLeftPrototypes = protoCount > 0;
                HasLeftMysteries = equipCount > 0;
            }
            else
            {
                HasRightPrototypes = protoCount > 0;
                HasRightMysteries = equipCount > 0;
            }
        }

        /// <summary>
        /// Writes one equipment buff sprite per list entry into collection item i, passes the entry
        /// count to RemoveMoreoutItem, and returns that count. A null list clears the collection
        /// and returns 0, so the side's Has flag becomes false.
        /// </summary>
        private int SetEquipIcons(IList<string> buffs, Collection<BuffItem> collection, bool left)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }

            int count = buffs.Count;
            for (int i = 0; i < count; i++)
                UIBindingHelper.GetItem(i, collection).Sprite = UIDataUtils.GetEquipmentBuffIconInBattle(buffs[i], left);

            PageHepler.RemoveMoreoutItem(count, collection);
            return count;
        }

        /// <summary>
        /// Same as SetEquipIcons, except each int entry is cast to PremiumType before its battle
        /// sprite is looked up.
        /// </summary>
        private int SetPremiumIcons(IList<int> buffs, Collection<BuffItem> collection, bool left)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }

            int count = buffs.Count;
            for (int i = 0; i < count; i++)
                UIBindingHelper.GetItem(i, collection).Sprite = UIDataUtils.GetBuffIconInBattle((PremiumType)buffs[i], left);

            PageHepler.RemoveMoreoutItem(count, collection);
            return count;
        }

        /// <summary>
        /// Refreshes only the score and death counts; names, icons and HP stay as Init left them.
        /// </summary>
        public void Update()
        {
            UpdateScoreAndDeath();
        }

        /// <summary>
        /// Reads live counters from the stored players on each call. Example: with _useKillCount
        /// true and a player on 5 kills and 2 deaths, the side shows 5 and 2 whatever its Score is.
        /// </summary>
        protected void UpdateScoreAndDeath()
        {
            if (_leftPlayer != null)
            {
                LeftScore = _useKillCount ? _leftPlayer.KillCount : _leftPlayer.Score;
                LeftDeath = _leftPlayer.DieCount;
            }
            if (_rightPlayer != null)
            {
                RightScore = _useKillCount ? _rightPlayer.KillCount : _rightPlayer.Score;
                RightDeath = _rightPlayer.DieCount;
            }
        }

        /// <summary>
        /// Toggles the left player's tag visibility; the page's OnTapClose resets it to false.
        /// </summary>
        public void OnTapName_L()
        {
            PlayerTagVisible_L = !PlayerTagVisible_L;
        }

        /// <summary>
        /// The same toggle for the right player's tag.
        /// </summary>
        public void OnTapName_R()
        {
            PlayerTagVisible_R = !PlayerTagVisible_R;
        }
    }

    /// <summary>
    /// Scoreboard row for PvP pages that adds damage dealt and damage taken per side, read from the
    /// battlefield's game controller by player hash code.
    /// </summary>
    public class PVPScoreItem : ScoreItem
    {
        /// <summary>
        /// Init sets only one of these: the territory controller in territory war mode, the PvP
        /// controller otherwise. Each comes from an "as" cast, so it is null when the current
        /// controller has another type.
        /// </summary>
        private GameController.PvpController _pvpController;
        private GameController.TerritoryController _territoryController;

        protected readonly Property<int> _privateRightDamageProperty = new Property<int>();
        public int RightDamage
        {
            get { return _privateRightDamageProperty.GetValue(); }
            set { _privateRightDamageProperty.SetValue(value); }
        }
        protected readonly Property<int> _privateRightTakeDamageProperty = new Property<int>();
        public int RightTakeDamage
        {
            get { return _privateRightTakeDamageProperty.GetValue(); }
            set { _privateRightTakeDamageProperty.SetValue(value); }
        }

        protected readonly Property<int> _privateLeftDamageProperty = new Property<int>();
        public int LeftDamage
        {
            get { return _privateLeftDamageProperty.GetValue(); }
            set { _privateLeftDamageProperty.SetValue(value); }
        }
        protected readonly Property<int> _privateLeftTakeDamageProperty = new Property<int>();
        public int LeftTakeDamage
        {
            get { return _privateLeftTakeDamageProperty.GetValue(); }
            set { _privateLeftTakeDamageProperty.SetValue(value); }
        }

        /// <summary>
        /// Hides rather than overrides ScoreItem.Init, so the damage fields are filled only when
        /// the call is made through a PVPScoreItem reference, as the page does. After the base
        /// Init, NoLeft and NoRight decide which sides are queried.
        /// </summary>
        public new void Init(GameMode gameMode, PlayerAgent leftPlayer, PlayerAgent rightPlayer)
        {
            base.Init(gameMode, leftPlayer, rightPlayer);

            // Territory war reads damage from the territory controller; every other mode,
            // champions league included, uses the PvP controller.
            if (gameMode == GameMode.TERRITORY_WAR_MODE)
            {
                _territoryController = BattlefieldMgr.Inst.GameController as GameController.TerritoryController;
                if (!NoLeft)
                {
                    LeftTakeDamage = _territoryController.GetPlayerBeDamage(leftPlayer.HashCode);
                    LeftDamage = _territoryController.GetPlayerDamage(leftPlayer.HashCode);
                }

                if (!NoRight)
                {
                    RightTakeDamage = _territoryController.GetPlayerBeDamage(rightPlayer.HashCode);
                    RightDamage = _territoryController.GetPlayerDamage(rightPlayer.HashCode);
                }
            }
            else
            {
                _pvpController = BattlefieldMgr.Inst.GameController as GameController.PvpController;
                if (!NoLeft)
                {
                    LeftTakeDamage = _pvpController.GetPlayerBeDamage(leftPlayer.HashCode);
                    LeftDamage = _pvpController.GetPlayerDamage(leftPlayer.HashCode);
                }

                if (!NoRight)
                {
                    RightTakeDamage = _pvpController.GetPlayerBeDamage(rightPlayer.HashCode);
                    RightDamage = _pvpController.GetPlayerDamage(rightPlayer.HashCode);
                }
            }
        }

        /// <summary>
        /// Also hides the base method; the page calls it through the PVPItems collection, so this
        /// version runs. The mode is read again from GameRoomMgr rather than taken from Init. If it
        /// is not territory war, or the territory controller is null, the PvP controller is used
        /// when Init stored one; otherwise only the base counts refresh.
        /// </summary>
        public new void Update()
        {
            base.Update();

            if (GameRoomMgr.Inst.GameMode == GameMode.TERRITORY_WAR_MODE && _territoryController != null)
            {
                if (!NoLeft)
                {
                    LeftTakeDamage = _territoryController.GetPlayerBeDamage(_leftPlayer.HashCode);
                    LeftDamage = _territoryController.GetPlayerDamage(_leftPlayer.HashCode);
                }
                if (!NoRight)
                {
                    RightTakeDamage = _territoryController.GetPlayerBeDamage(_rightPlayer.HashCode);
                    RightDamage = _territoryController.GetPlayerDamage(_rightPlayer.HashCode);
                }
            }
            else if (_pvpController != null)
            {
                if (!NoLeft)
                {
                    LeftTakeDamage = _pvpController.GetPlayerBeDamage(_leftPlayer.HashCode);
                    LeftDamage = _pvpController.GetPlayerDamage(_leftPlayer.HashCode);
                }
                if (!NoRight)
                {
                    RightTakeDamage = _pvpController.GetPlayerBeDamage(_rightPlayer.HashCode);
                    RightDamage = _pvpController.GetPlayerDamage(_rightPlayer.HashCode);
                }
            }
        }
    }

    /// <summary>
    /// Popup page listing score rows for both sides plus a header score. Rows are built once in
    /// OnCreate and, in champions league mode, re-initialised on OnBringIn.
    /// </summary>
    public class PopPage_ScorePage : AbstractPage
    {
        /// <summary>
        /// Header fields bound to the page: OnCreate clears TotalScore and Stage for some modes,
        /// and Update writes Score from the controller.
        /// </summary>
        public string TotalScore
        {
            get { return _privateTotalScoreProperty.GetValue(); }
            set { _privateTotalScoreProperty.SetValue(value); }
        }
        private readonly Property<string> _privateTotalScoreProperty = new Property<string>();

        public string Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }
        private readonly Property<string> _privateScoreProperty = new Property<string>();

        public string Stage
        {
            get { return _privateStageProperty.GetValue(); }
            set { _privateStageProperty.SetValue(value); }
        }
        private readonly Property<string> _privateStageProperty = new Property<string>();

        /// <summary>
        /// Set in OnCreate; chooses whether rows go into PVPItems or Scores, and Update refreshes
        /// only that collection.
        /// </summary>
        public bool IsPVPMode
        {
            get { return _privateIsPVPModeProperty.GetValue(); }
            set { _privateIsPVPModeProperty.SetValue(value); }
        }
        private readonly Property<bool> _privateIsPVPModeProperty = new Property<bool>();

        public Collection<ScoreItem> Scores
        {
            get { return _privateScores; }
        }
        private readonly Collection<ScoreItem> _privateScores = new Collection<ScoreItem>();
        public Collection<PVPScoreItem> PVPItems
        {
            get { return _privatePVPItems; }
        }
        private readonly Collection<PVPScoreItem> _privatePVPItems = new Collection<PVPScoreItem>();

        /// <summary>
        /// Resets the tag toggles and the champions flag on each row in Scores before the base
        /// close runs; rows in PVPItems are not touched.
        /// </summary>
        protected override void OnTapClose()
        {
            for (int i = 0, count = Scores.Count; i < count; ++i)
            {
                var item = Scores.GetItem(i);
                item.PlayerTagVisible_L = false;
                item.PlayerTagVisible_R = false;
                item.IsChampionsMode = false;
            }

            base.OnTapClose();
        }

        public override void OnCreate()
        {
            // TotalScore and Stage are cleared for the first five listed modes; timing challenge,
            // gold trove and any unlisted mode leave them as they are.
            var mode = GameRoomMgr.Inst.GameMode;
            switch (mode)
            {
                case GameMode.NORMAL_LEVEL_MODE:
                case GameMode.LEVEL_CHALLENGE_MODE:
                case GameMode.CHLLENGE_TOTEM_MODE:
                case GameMode.TERRITORY_WAR_MODE:
                case GameMode.SCORE_CHANLLENGE_MODE:
                    TotalScore = null;
                    Stage = null;
                    break;
                case GameMode.TIMING_CHALLENGE_MODE:
                case GameMode.GOLD_TROVE_MODE:
                    break;
            }

            // IsPvpAndFriendly also takes the act mode and the friendly-battle flag, so the same
            // game mode can yield either row type.
            IsPVPMode = GameRoomMgr.Inst.GameMode.IsPvpAndFriendly(GameRoomMgr.Inst.ActMode, GameRoomMgr.Inst.IsFriendlyBattle);

            // Splits non-spectator players into teammates for the left column and everyone else
            // for the right column, keeping AllPlayers order.
            List<PlayerAgent> teammates = new List<PlayerAgent>(4);
            List<PlayerAgent> allies = new List<PlayerAgent>(4);
            var e = BattlefieldMgr.Inst.AllPlayers.GetEnumerator();
            while (e.MoveNext())
            {
                var p = e.Current;
                if (!p.IsSpectator)
                {
                    if (GameRoomMgr.Inst.IsTeammate(p))
                        teammates.Add(p);
                    else
                        allies.Add(p);
                }
            }

            // One row per index up to the longer list, with null on the shorter side. Example: 3
            // teammates and 2 others give 3 rows, and the third row has no right player, so
            // NoRight is set on it.
            int count = Mathf.Max(teammates.Count, allies.Count);
            for (int i = 0; i < count; i++)
            {
                var left = i < teammates.Count ? teammates[i] : null;
                var right = i < allies.Count ? allies[i] : null;

                // The item is typed as PVPScoreItem here, so its hiding Init runs and the damage
                // fields are filled.
                if (IsPVPMode)
                {
                    var scoreItem = new PVPScoreItem();
                    scoreItem.Init(GameRoomMgr.Inst.GameMode, left, right);
                    PVPItems.Add(scoreItem);
                }
                else
                {
                    var scoreItem = new ScoreItem();
                    scoreItem.Init(GameRoomMgr.Inst.GameMode, left, right);
                    Scores.Add(scoreItem);
                }
            }
        }

        /// <summary>
        /// In champions league mode, splits all players again and re-runs Init on the rows in
        /// Scores, reusing items by index through GetOrAddItem, so the HP percentages and other
        /// fields are re-read each time the page is brought in. Spectators are not filtered out of
        /// this split.
        /// </summary>
        public override void OnBringIn()
        {
            if (GameRoomMgr.Inst.GameMode.IsChampionsLeagueMode())
            {
                List<PlayerAgent> teammates = new List<PlayerAgent>(4);
                List<PlayerAgent> allies = new List<PlayerAgent>(4);
                foreach (var p in BattlefieldMgr.Inst.AllPlayers)
                {
                    if (GameRoomMgr.Inst.IsTeammate(p))
                        teammates.Add(p);
                    else
                        allies.Add(p);
                }

                int count = Mathf.Max(teammates.Count, allies.Count);
                for (int i = 0; i < count; i++)
                {
                    var scoreItem = Scores.GetOrAddItem(i);
                    var left = i < teammates.Count ? teammates[i] : null;
                    var right = i < allies.Count ? allies[i] : null;
                    scoreItem.Init(GameRoomMgr.Inst.GameMode, left, right);
                }
            }
        }

        /// <summary>
        /// Sets the header Score from the controller type that matches the current mode, then
        /// refreshes every row of the active collection. Modes not listed keep the previous Score.
        /// </summary>
        private void Update()
        {
            switch (GameRoomMgr.Inst.GameMode)
            {
                case GameMode.NORMAL_LEVEL_MODE:
                case GameMode.LEVEL_CHALLENGE_MODE:
                case GameMode.CHLLENGE_TOTEM_MODE:
                case GameMode.WEEKDAY_ChapterBonus_MODE:
                case GameMode.WEEKDAY_HardBonus_MODE:
                case GameMode.WEEKDAY_SpeedBonus_MODE:
                    var wpc = BattlefieldMgr.Inst.GameController as GameController.PvpController;
                    Score = wpc.ScoreText;
                    break;
                case GameMode.SCORE_CHANLLENGE_MODE:
                    var sccc = BattlefieldMgr.Inst.GameController as GameController.GameCtl_ScoreChallenge;
                    Score = sccc.ScoreText;
                    break;
                case GameMode.TERRITORY_WAR_MODE:
                    {
                        var terr = BattlefieldMgr.Inst.GameController as GameController.TerritoryController;
                        Score = terr.ScoreText;
                    }
                    break;
            }

            // Only the collection chosen by IsPVPMode is refreshed; PVPItems elements are typed
            // PVPScoreItem, so their damage-reading Update runs.
            if (IsPVPMode)
            {
                for (int i = 0; i < PVPItems.Count; i++)
                {
                    PVPItems.GetItem(i).Update();
                }
            }
            else
            {
                for (int i = 0; i < Scores.Count; i++)
                {
                    Scores.GetItem(i).Update();
                }
            }
        }
    }
}
