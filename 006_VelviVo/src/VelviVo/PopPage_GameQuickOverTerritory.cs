/*
 * Result popup for a territory battle, built on PopPage_GameOverTerritory. On bring-in it takes
 * the region id from the page parameters and derives the result title and score change from the
 * region's level, the battle result and whether the local player attacked. It then fills the
 * Bounds list from the reward values in FightStatusDataMgr. Once the list is built, a coroutine
 * plays each reward item's tween one after another, and returning closes the page and enters the
 * map.
 */
using System.Collections;
using Dravinix;
using Dravinix.Base;

namespace VelviVo
{
    public class PopPage_GameQuickOverTerritory : PopPage_GameOverTerritory
    {
        public UnityEngine.Transform boundsParent;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Score = string.Empty;
            int regionId = Param.TryPopGet<int>("regionId");

            var cfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            GameResult gameResult = FightStatusDataMgr.GameResult;
            TerritoryWarRole overRole = BattleContext.CurrentPlayerTerritoryRole;
            TerritoryName = LocalizeUtils.GetTerritoryRegionResult(regionId, cfg.level, gameResult, overRole);
            // The score is computed from two flags: whether the local player's role is Attacker
            // and whether the result is Victory.
            TerritoryScore = GetGainScore(cfg, overRole == TerritoryWarRole.Attacker, gameResult == GameResult.Victory);
            DisplayRewards();
            StartCoroutine(PlayeRewardsTween());
        }

        public override void OnRefresh()
        {
        }

        private void DisplayRewards()
        {
            // The list is cleared first, so rewards from an earlier showing are not carried over.
            Bounds.Clear();
            if (FightStatusDataMgr.RewardChestId != 0)
            {
                var item = new BoundItem();
                // A positive chest id shows that chest. A negative one shows the no-chest icon and
                // the chest-full text and stores the BattleChestFull preference. An id of 0 adds
                // no chest item.
                if (FightStatusDataMgr.RewardChestId > 0)
                {
                    item.resId = "chest_" + LocalizeUtils.GetRealChestId(FightStatusDataMgr.RewardChestId).ToString();
                    item.boxLevel = FightStatusDataMgr.BoxLevel;
                    item.IconName = UIDataUtils.GetChestIcon(FightStatusDataMgr.RewardChestId);
                    item.RewardNum = LocalizeUtils.GetChestName(FightStatusDataMgr.RewardChestId);
                }
                else
                {
                    item.IconName = "RW_Icon_NOChest";
                    item.RewardNum = LanguageManager.GetValue("ChestFull");
                    ProfileMgr.LocalUserProfile.Prefs.SetBool("BattleChestFull", true);
                }
                Bounds.Add(item);
            }
            if (FightStatusDataMgr.RewardMedal != 0)
            {
                // Positive medals get a "+", while negative ones keep their own minus sign.
                var item = new BoundItem { IconName = "RW_Medal", RewardNum = (FightStatusDataMgr.RewardMedal > 0 ? "+" : "") + FightStatusDataMgr.RewardMedal.ToString() };
                Bounds.Add(item);
            }

            // Victory gold above 0 is shown as the win bonus, in green when a gold addition
            // applies; the value -1 shows the daily limit text instead.
            int victoryGold = FightStatusDataMgr.VictoryGold;
            if (victoryGold > 0)
            {
                var item = new BoundItem { IconName = "RW_Icon_Gold", RewardNum = "+" + FightStatusDataMgr.VictoryGold.ToString(),TopText = LanguageManager.GetValue("WinBonus"),
                    RewardNumColor = FightStatusDataMgr.GoldAddition > 0 ? UnityEngine.Color.green : UnityEngine.Color.white};
                Bounds.Add(item);
            }
            else if (victoryGold == -1)
            {
                var item = new BoundItem { IconName = "RW_Icon_Gold", RewardNum = LanguageManager.GetValue("DailyRewardLimit"), TopText = LanguageManager.GetValue("WinBonus") };
                Bounds.Add(item);
            }

            // Only a positive victory gold is taken out of the total. E.g. RewardGold 150 with
            // victory gold 100 leaves 50 kill gold, while with -1 all 150 counts as kill gold.
            int normalGold = FightStatusDataMgr.RewardGold - (victoryGold > 0 ? victoryGold : 0);
            if (normalGold > 0)
            {
                var item = new BoundItem { IconName = "RW_Icon_Gold", RewardNum = "+" + normalGold.ToString(),TopText = LanguageManager.GetValue("Kill"),
                    RewardNumColor = FightStatusDataMgr.GoldAddition > 0 ? UnityEngine.Color.green : UnityEngine.Color.white};
                Bounds.Add(item);
            }

            if (FightStatusDataMgr.TeamChestContributeScore > 0)
            {
                var item = new BoundItem { IconName = "RW_Icon_Star", RewardNum = "+" + FightStatusDataMgr.TeamChestContributeScore.ToString() };
                Bounds.Add(item);
            }

            int moneyT = FightStatusDataMgr.RewardMoneyT;
            if (moneyT > 0)
            {
                var item = new BoundItem { IconName = "RW_LegionCash", RewardNum = "+" + moneyT.ToString() };
                Bounds.Add(item);
            }

            if (FightStatusDataMgr.RewardExp > 0)
            {
                var item = new BoundItem { IconName = "RW_Icon_xp", RewardNum = "+" + FightStatusDataMgr.RewardExp.ToString() };
                Bounds.Add(item);
            }

            // With no reward items at all, a tip text is shown instead; otherwise the tip is
            // cleared.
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
        /// Waits 0.2 seconds of real time, unaffected by time scale, then runs each reward item's
        /// tween in turn, each one starting after the previous DoTween yield ends. Without
        /// boundsParent nothing plays.
        /// </summary>
        private IEnumerator PlayeRewardsTween()
        {
            if (boundsParent != null)
            {
                yield return Yielders.GetWaitForSecondsRealtime(0.2f);
                var tweenItems = boundsParent.GetComponentsInChildren<TweenGameResultRewardItem>();
                foreach (var tweenItem in tweenItems)
                    yield return tweenItem.DoTween();
            }
        }

        private void OnTapReturn()
        {
            OnTapClose();
            MapMgr.EnterMap();
        }
    }
}
