/*
 * Shows the live Infinite Battle scoreboard popup and refreshes it once a second while it is open.
 * OnBringIn stores the game mode, refreshes at once and schedules Refresh with InvokeRepeating,
 * and OnDismiss cancels that. Refresh chooses a layout from the runtime type of the battlefield's
 * game controller (camp flag, single scuffle or fleet strike) and fills the Scores collection,
 * reusing items by position. lastDispRank remembers the rank each player last showed, so
 * RefreshRank can mark a rise, a drop or no change with an icon.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using GameController;
using UIBinding;

namespace VelviVo
{
    public class PopPage_InfiniteBattleScore : AbstractPage
    {
        public string ClientClamp01TotalScore
        {
            get
            {
                return _privateClientClamp01TotalScoreProperty.GetValue();
            }
            set
            {
                _privateClientClamp01TotalScoreProperty.SetValue(value, false);
            }
        }

        public string ClientClamp02TotalScore
        {
            get
            {
                return _privateClientClamp02TotalScoreProperty.GetValue();
            }
            set
            {
                _privateClientClamp02TotalScoreProperty.SetValue(value, false);
            }
        }

        public string ClientClamp03TotalScore
        {
            get
            {
                return _privateClientClamp03TotalScoreProperty.GetValue();
            }
            set
            {
                _privateClientClamp03TotalScoreProperty.SetValue(value, false);
            }
        }

        public int GameMode
        {
            get
            {
                return _privateGameModeProperty.GetValue();
            }
            set
            {
                _privateGameModeProperty.SetValue(value, false);
            }
        }

        public string MyRank
        {
            get
            {
                return _privateMyRankProperty.GetValue();
            }
            set
            {
                _privateMyRankProperty.SetValue(value, false);
            }
        }

        public int CampScoreTweenAni
        {
            get
            {
                return _privateCampScoreTweenAniProperty.GetValue();
            }
            set
            {
                _privateCampScoreTweenAniProperty.SetValue(value, false);
            }
        }


        /// <summary>
        /// Rows bound to the scoreboard list; items are fetched or created by index through
        /// UIBindingHelper.GetItem.
        /// </summary>
        public UIBinding.Collection<InfiniteBattleScoreItem> Scores
        {
            get
            {
                return this._privateScores;
            }
        }

        /// <summary>
        /// Hides the player tag on every row before the base close runs.
        /// </summary>
        protected override void OnTapClose()
        {
            for (int i = 0, m = Scores.Count; i < m; i++)
            {
                Scores.GetItem(i).PlayerTagVisible = false;
            }
            base.OnTapClose();
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // The game mode is cast to int so the view can switch on it.
            GameMode = (int)Dravinix.BattleContext.GameMode;
            Refresh();
            // Refresh is found by method name, so renaming it breaks the timer; the first repeat
            // fires one second after this immediate call, then every second.
            InvokeRepeating("Refresh", 1.0F, 1.0F);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // CancelInvoke with no arguments stops every pending Invoke on this component, which
            // includes the repeating Refresh.
            CancelInvoke();
        }

        private void Refresh()
        {
            
            // Controller types are tried in a fixed order and the first match wins. If none match,
            // the call returns without touching any row.
            var campFlagController = Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.GameController as InfiniteBattleCampFlagController;
            if (campFlagController != null)
            {
                RefreshCampFlagMode(campFlagController);
                return;
            }

            var scuffleController = Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.GameController as InfiniteBattleSingleScuffleController;
            if (scuffleController != null)
            {
                RefreshSingleScuffle(scuffleController);
                return;
            }

            var fleetStrikeController = Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.GameController as InfiniteBattleFleetStrikeController;
            if (fleetStrikeController != null)
            {
                RefreshFleetStrike(fleetStrikeController);
                return;
            }
        }

        /// <summary>
        /// Last rank shown per player hash code; nothing in this class clears it, so it persists
        /// across dismiss and bring-in for the page's lifetime.
        /// </summary>
        private Dictionary<byte, int> lastDispRank = new Dictionary<byte, int>();

        private void RefreshCampFlagMode(InfiniteBattleCampFlagController campFlagController)
        {
            RefreshBattleScore(campFlagController);

            var index = 0;
            var models = new List<PlayerAgent>(Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.AllPlayers);
            // Sorts by rank ascending, so ranks 3, 1, 2 become rows 1, 2, 3.
            models.Sort((a, b) => campFlagController.GetPlayerRank(a.HashCode) - campFlagController.GetPlayerRank(b.HashCode));
            // Rank icons are recomputed on the first pass, or when any player already stored has a
            // different rank now. Otherwise existing icons are left as they are. A newly seen
            // player alone does not trigger a recompute.
            bool needRefreshRank = lastDispRank.Count == 0;
            if (!needRefreshRank)
            {
                foreach (var test in lastDispRank) if (test.Value != campFlagController.GetPlayerRank(test.Key))
                    {
                        needRefreshRank = true;
                        break;
                    }
            }
            foreach (var player in models)
            {
                // index++ gives row 0 to the best-ranked player; rows beyond the player count are
                // not touched here.
                var v = UIBinding.UIBindingHelper.GetItem<InfiniteBattleScoreItem>(index++, this.Scores);
                v.Init(player,
                    campFlagController.GetPlayerRank(player.HashCode),
                    player.Score,
                    campFlagController.GetPlayerDamage(player.HashCode),
                    campFlagController.GetPlayerScore(player.HashCode));

                // Background colour depends on the player's camp, mapped to a client camp, and on
                // whether the row is the local player.
                v.BgColor = campFlagController.GetEnemyCampScorePageAndKillInfoColor(campFlagController.GetClientCamp(player.InfiniteBattleCamp), v.IsMySelf);

                if (needRefreshRank) RefreshRank(v, player);
            }
        }

        private void RefreshSingleScuffle(InfiniteBattleSingleScuffleController scuffleController)
        {
            // Shows the local player's rank with a hash prefix, e.g. rank 4 becomes "#4".
            MyRank = "#" + scuffleController.GetPlayerRank(Dravinix.BattleContext.PlayerHashCode);

            var index = 0;
            var models = new List<PlayerAgent>(Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.AllPlayers);
            models.Sort((a, b) => scuffleController.GetPlayerRank(a.HashCode) - scuffleController.GetPlayerRank(b.HashCode));

            bool needRefreshRank = lastDispRank.Count == 0;
            if (!needRefreshRank)
            {
                foreach (var test in lastDispRank) if (test.Value != scuffleController.GetPlayerRank(test.Key))
                    {
                        needRefreshRank = true;
                        break;
                    }
            }
            foreach (var player in models)
            {
                // In this mode 0 is passed where the camp-flag layout passes player.Score.
                var v = UIBinding.UIBindingHelper.GetItem<InfiniteBattleScoreItem>(index++, this.Scores); v.Init(
                    player,
                    scuffleController.GetPlayerRank(player.HashCode),
                    0,
                    scuffleController.GetPlayerDamage(player.HashCode),
                    scuffleController.GetPlayerScore(player.HashCode));

                v.BgColor = scuffleController.GetEnemyCampScorePageColor(v.IsMySelf);
                if (needRefreshRank) RefreshRank(v, player);
            }
        }

        private void RefreshFleetStrike(InfiniteBattleFleetStrikeController fleetStrikeController)
        {
            // Rows follow the leaderboard's own order, with no sort here.
            var datas = fleetStrikeController.GetLeaderboard();
            var index = 0;
            var planeCat = Dravinix.BattleContext.BattlePlaneCat;
            foreach (var data in datas)
            {
                var v = UIBinding.UIBindingHelper.GetItem<InfiniteBattleScoreItem>(index++, this.Scores);
                // The player agent is looked up by the leaderboard entry's player code.
                var player = Dravinix.MonoSingleton<Photon.BattlefieldMgr>.Inst.GetPlayerAgent(data.playerCode);
                // index has already been incremented inside GetItem, so the first row gets rank 1,
                // the second rank 2, and so on.
                v.Init(
                    player,
                    index,
                    fleetStrikeController.GetPlayerStar(planeCat, data),
                    (int)data.totalDamage, 
                    data.Score);
                v.BgColor = fleetStrikeController.GetRankInfoColor(player.InfiniteBattleCamp, v.IsMySelf);
                // Unlike the other two modes, icons are recomputed on every tick.
                RefreshRank(v, player);
            }
        }

        /// <summary>
        /// Sets the icon by comparing against the stored rank, where a higher number is a lower
        /// place. Stored 3 and now 5 gives the red arrow; stored 5 and now 2 gives the green arrow;
        /// equal gives the equal sign. A player seen for the first time gets the equal sign and
        /// their rank is stored.
        /// </summary>
        private void RefreshRank(InfiniteBattleScoreItem model, PlayerAgent player)
        {
            
            if (lastDispRank.ContainsKey(player.HashCode))
            {
                if (lastDispRank[player.HashCode] < model.Rank)
                {
                    model.RankIcon = "Sp_Arrow_Red";
                    lastDispRank[player.HashCode] = model.Rank;
                }
                else if (lastDispRank[player.HashCode] > model.Rank)
                {
                    model.RankIcon = "Sp_Arrow_Green";
                    lastDispRank[player.HashCode] = model.Rank;
                }
                else
                {
                    model.RankIcon = "Sp_Equal_SignBU";
                }
                lastDispRank[player.HashCode] = model.Rank;
            }
            else
            {
                model.RankIcon = "Sp_Equal_SignBU";
                lastDispRank.Add(player.HashCode, model.Rank);
            }
        }

        /// <summary>
        /// Marks the leading client camp for the score tween and shows the totals for client camps
        /// 1 to 3 as text.
        /// </summary>
        private void RefreshBattleScore(InfiniteBattleCampFlagController gameCampFlagController)
        {
            CampScoreTweenAni = gameCampFlagController.FirstRankClientCamp;

            ClientClamp01TotalScore = gameCampFlagController.GetCampScore(1).ToString();
            ClientClamp02TotalScore = gameCampFlagController.GetCampScore(2).ToString();
            ClientClamp03TotalScore = gameCampFlagController.GetCampScore(3).ToString();
        }

        readonly UIBinding.Property<string> _privateClientClamp01TotalScoreProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateClientClamp02TotalScoreProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateClientClamp03TotalScoreProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<int> _privateGameModeProperty = new UIBinding.Property<int>();
        readonly UIBinding.Property<string> _privateMyRankProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<int> _privateCampScoreTweenAniProperty = new UIBinding.Property<int>();

        readonly UIBinding.Collection<InfiniteBattleScoreItem> _privateScores = new UIBinding.Collection<InfiniteBattleScoreItem>();
    }
}
