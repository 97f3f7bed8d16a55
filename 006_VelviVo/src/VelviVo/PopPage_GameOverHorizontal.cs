/*
 * Builds the reward list for the horizontally laid out end-of-battle pages and decides when the
 * failure help may appear. OnRefresh runs the base refresh first. Once the battle is over, it
 * reads FightStatusDataMgr and appends one BoundItem per nonzero reward to Bounds in a fixed
 * order: chest, medal, win gold, kill or ranking gold, diamond, chip, the various scores, moneyT,
 * the three RewardAirBase values, extra rewards and experience. Subclasses call base.OnRefresh
 * first, then fill SubTitle, Score and their own fields on top of this list. CanShowFailHelp is a
 * chain of early exits over the result and the mode.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
    // 绝大部分对局结算界面，由横向布局控制
    public abstract class PopPage_GameOverHorizontal : PopPage_GameOverPage
    {
        public override void OnRefresh()
        {
            base.OnRefresh();
            // Rewards are read only after the battle ends; before that the page keeps only what
            // the base refresh produced.
            if (!BattleManager.IsGameOver)
            {
                return;
            }

            int victoryGold;
            int killGold;

            // A chest entry needs a nonzero RewardChestId and a player who is not spectating; a
            // zero id adds no chest entry at all.
            if (FightStatusDataMgr.RewardChestId != 0 && !BattleContext.IsSpectator)
            {
                BoundItem boundReward = new BoundItem();
                // A positive id is a real chest: the resource id uses the id mapped by
                // GetRealChestId, and the chest name goes into RewardNum.
                if (FightStatusDataMgr.RewardChestId > 0)
                {
                    boundReward.resId = $"chest_{LocalizeUtils.GetRealChestId(FightStatusDataMgr.RewardChestId)}";
                    boundReward.boxLevel = FightStatusDataMgr.BoxLevel;
                    boundReward.IconName = FightStatusDataMgr.RewardChestId.GetChestIcon();
                    boundReward.RewardNum = FightStatusDataMgr.RewardChestId.GetChestName();
                }
                else
                {
                    // Any negative id shows the no-chest icon with the chest-full text and an
                    // empty resId.
                    boundReward.resId = string.Empty;
                    boundReward.IconName = "RW_Icon_NOChest";
                    boundReward.RewardNum = LanguageManager.GetValue("ChestFull");
                    // Records BattleChestFull as true in the local profile preferences; nothing in
                    // this class sets it back.
                    ProfileMgr.LocalUserProfile.Prefs.SetBool("BattleChestFull", true);
                }
                Bounds.Add(boundReward);
            }


            if (FightStatusDataMgr.RewardMedal != 0)
            {
                // Medals may be negative: positive values get a "+" prefix, and negative ones
                // already carry "-" from integer formatting, so -3 shows "-3". The number turns
                // green when MedalAddition is above zero.
                var boundMedal = new BoundItem
                {
                    resId = "medal",
                    IconName = "RW_Medal",
                    RewardNum = (FightStatusDataMgr.RewardMedal > 0 ? "+" : "")
                     + FightStatusDataMgr.RewardMedal,
                    RewardNumColor = FightStatusDataMgr.MedalAddition > 0 ? Color.green : Color.white
                };
                Bounds.Add(boundMedal);
            }

            victoryGold = FightStatusDataMgr.VictoryGold;
            // VictoryGold above zero shows the amount, and -1 is handled as a separate case below;
            // any other value adds no win-gold entry.
            if (victoryGold > 0)
            {
                var boundVictoryGold = new BoundItem
                {
                    resId = "gold",
                    IconName = "RW_Icon_Gold",
                    RewardNum = "+" + FightStatusDataMgr.VictoryGold,
                    TopText = LanguageManager.GetValue("WinBonus"),
                    RewardNumColor = FightStatusDataMgr.GoldAddition > 0 ? Color.green : Color.white
                };
                Bounds.Add(boundVictoryGold);
            }
            else if (victoryGold == -1)
            {
                // A VictoryGold of -1 shows the daily limit text in place of an amount, with no
                // colour override.
                var boundVictoryGold = new BoundItem
                {
                    resId = "gold",
                    IconName = "RW_Icon_Gold",
                    RewardNum = LanguageManager.GetValue("DailyRewardLimit"),
                    TopText = LanguageManager.GetValue("WinBonus")
                };
                Bounds.Add(boundVictoryGold);
            }

            // Kill gold is the part of RewardGold not paid as win gold, and a -1 VictoryGold
            // subtracts nothing. For example, RewardGold 150 with VictoryGold 100 gives 50, and
            // RewardGold 80 with VictoryGold -1 gives 80.
            killGold = FightStatusDataMgr.RewardGold - (victoryGold > 0 ? victoryGold : 0);
            // In infinite battle modes this split is skipped; the two blocks below show KillGold
            // as the kill entry and RewardGold as a ranking reward instead.
            if (killGold > 0 && !GameModeHelper.IsInfiniteBattleMode(FightStatusDataMgr.GameMode))
            {
                var boundVictoryGold = new BoundItem
                {
                    resId = "gold",
                    IconName = "RW_Icon_Gold",
                    RewardNum = "+" + (int)killGold,
                    TopText = LanguageManager.GetValue("Kill"),
                    RewardNumColor = FightStatusDataMgr.GoldAddition > 0 ? Color.green : Color.white
                };
                Bounds.Add(boundVictoryGold);
            }

            if (FightStatusDataMgr.KillGold > 0 && GameModeHelper.IsInfiniteBattleMode(FightStatusDataMgr.GameMode))
            {
                var boundVictoryGold = new BoundItem
                {
                    resId = "gold",
                    IconName = "RW_Icon_Gold",
                    RewardNum = "+" + FightStatusDataMgr.KillGold,
                    TopText = LanguageManager.GetValue("Kill"),
                    RewardNumColor = FightStatusDataMgr.GoldAddition > 0 ? Color.green : Color.white
                };
                Bounds.Add(boundVictoryGold);
            }

            // Here the whole RewardGold is labelled as a ranking reward, shown in addition to the
            // KillGold entry above and with no colour override.
            if (FightStatusDataMgr.RewardGold > 0 && GameModeHelper.IsInfiniteBattleMode(FightStatusDataMgr.GameMode))
            {
                var boundVictoryGold = new BoundItem
                {
                    resId = "gold",
                    IconName = "RW_Icon_Gold",
                    RewardNum = "+" + FightStatusDataMgr.RewardGold,
                    TopText = LanguageManager.GetValue("RankingReward")
                };
                Bounds.Add(boundVictoryGold);
            }

            if (FightStatusDataMgr.RewardDiamond > 0)
            {
                var boundDiamond = new BoundItem
                {
                    resId = "diamond",
                    IconName = "RW_Icon_Diamond",
                    RewardNum = "+" + FightStatusDataMgr.RewardDiamond,
                    TopText = LanguageManager.GetValue("RankingReward")
                };
                Bounds.Add(boundDiamond);
            }

            if (FightStatusDataMgr.RewardChip > 0)
            {
                var boundChip = new BoundItem
                {
                    resId = "T1",
                    IconName = "RW_Icon_Chip",
                    RewardNum = "+" + FightStatusDataMgr.RewardChip,
                    TopText = LanguageManager.GetValue("WinBonus")
                };
                Bounds.Add(boundChip);
            }

            if (FightStatusDataMgr.InfiniteBattleScore > 0)
            {
                var boundInfiniteBattleScore = new BoundItem
                {
                    resId = "infiniteBattleScore",
                    IconName = "RW_Medal_02",
                    RewardNum = "+" + FightStatusDataMgr.InfiniteBattleScore,
                    TopText = LanguageManager.GetValue("AirSupSeasonScore")
                };
                Bounds.Add(boundInfiniteBattleScore);
            }

            if (FightStatusDataMgr.TeamChestContributeScore > 0)
            {
                var boundInfiniteBattleScore = new BoundItem
                {
                    resId = "chestStarT",
                    IconName = "RW_Icon_Star",
                    RewardNum = "+" + FightStatusDataMgr.TeamChestContributeScore
                };
                Bounds.Add(boundInfiniteBattleScore);
            }

            var rewardMoneyT = FightStatusDataMgr.RewardMoneyT;
            if (rewardMoneyT > 0)
            {
                var boundCommander = new BoundItem
                {
                    resId = "moneyT",
                    IconName = "RW_LegionCash",
                    RewardNum = "+" + rewardMoneyT
                };
                Bounds.Add(boundCommander);
            }

            if (FightStatusDataMgr.ChampionsLeagueScore > 0)
            {
                var boundInfiniteBattleScore = new BoundItem
                {
                    resId = "championsLeagueScore",
                    IconName = "RW_Icon_ChampionsCupIconPoints",
                    RewardNum = "+" + FightStatusDataMgr.ChampionsLeagueScore
                };
                Bounds.Add(boundInfiniteBattleScore);
            }


            // The three RewardAirBase values are abbreviated through GetNumberAbbr with 4 as its
            // second argument, unlike the plain numbers used elsewhere.
            if (FightStatusDataMgr.RewardAirBaseJS > 0)
            {
                var boundJS = new BoundItem
                {
                    resId = "JS",
                    IconName = UIDataUtils.GetRewardIcon("JS", false),
                    RewardNum = "+" + LocalizeUtils.GetNumberAbbr(FightStatusDataMgr.RewardAirBaseJS, 4)
                };
                Bounds.Add(boundJS);
            }

            if (FightStatusDataMgr.RewardAirBaseGC > 0)
            {
                var boundGC = new BoundItem
                {
                    resId = "GC",
                    IconName = UIDataUtils.GetRewardIcon("GC", false),
                    RewardNum = "+" + LocalizeUtils.GetNumberAbbr(FightStatusDataMgr.RewardAirBaseGC, 4)
                };
                Bounds.Add(boundGC);
            }

            if (FightStatusDataMgr.RewardAirBaseSY > 0)
            {
                var boundSY = new BoundItem
                {
                    resId = "SY",
                    IconName = UIDataUtils.GetRewardIcon("SY", false),
                    RewardNum = "+" + LocalizeUtils.GetNumberAbbr(FightStatusDataMgr.RewardAirBaseSY, 4)
                };
                Bounds.Add(boundSY);
            }
            
            // Extra rewards keyed by item name are appended in ExtRewards' enumeration order. Only
            // positive values appear, except AirbaseSeasonScore, which is shown even at zero or
            // below; a negative value is shown in red with no "+".
            foreach (var extReward in FightStatusDataMgr.ExtRewards)
            {
                if (extReward.Value > 0 || extReward.Key == nameof(ItemId.AirbaseSeasonScore))
                {
                    var boundItem = new BoundItem
                    {
                        resId = extReward.Key,
                        IconName = UIDataUtils.GetRewardIcon(extReward.Key, false),
                        RewardNum = (extReward.Value > 0 ? "+" : "") + extReward.Value,
                        RewardNumColor = extReward.Value < 0 ? Color.red : Color.white
                    };
                    // KeyBonusStar turns green when it beats the base star count for the current
                    // game mode, for example 5 stars against a base of 3.
                    if ( extReward.Key == nameof(ItemId.KeyBonusStar) && extReward.Value > ProfileMgr.KeyBonusPkgProfile.GetBaseStarNum(BattleContext.GameMode))
                    {
                        boundItem.RewardNumColor = Color.green;
                    }
                    Bounds.Add(boundItem);
                }
            }

            // Experience is appended last, so it is the final entry whenever it is present.
            if (FightStatusDataMgr.RewardExp > 0)
            {
                var boundExp = new BoundItem
                {
                    resId = "exp",
                    IconName = "RW_Icon_xp",
                    RewardNum = "+" + FightStatusDataMgr.RewardExp
                };
                Bounds.Add(boundExp);
            }

            // An empty list shows the no-bonus tip; otherwise the tip is cleared, so a tip from an
            // earlier refresh does not stay on screen.
            if (Bounds.Count <= 0)
            {
                BoundsTip = LanguageManager.GetValue("GetNoVictoryBonus");
            }
            else
            {
                BoundsTip = string.Empty;
            }
        }

        /// <summary>
        /// Fail help is offered only for a plain failure. It is refused when the result is anything
        /// other than Failure, when an ActMode is set, in infinite battle modes, or in
        /// LimitedTimeBattle.
        /// </summary>
        protected override bool CanShowFailHelp()
        {
            if (FightStatusDataMgr.GameResult != GameResult.Failure)
            {
                return false;
            }

            if (FightStatusDataMgr.ActMode != ActMode.None)
            {
                return false;
            }

            if (GameModeHelper.IsInfiniteBattleMode(BattleContext.GameMode))
            {
                return false;
            }

            if (BattleContext.GameMode == GameMode.LimitedTimeBattle)
            {
                return false;
            }

            return true;
        }
    }
}
