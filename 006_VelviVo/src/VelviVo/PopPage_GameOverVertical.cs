/*
 * An abstract vertical game-over page. After the base refresh, it adds chest-upgrade rewards and
 * sets the right-side bounty flags once the game is over. The bubble methods open GeneralBubble
 * with a localized title and message. GeneralBubble reads these as "title" and "msg", and with no
 * duration passed it schedules no timed hide. The fail-help option is always off for this page.
 */
using Photon.Pun;
using Dravinix.ObscuredTypes;
using System;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.CfgData;
using Dravinix.GameFramework;
using Dravinix.Realtime;
using Dravinix.Singleton;

namespace VelviVo
{
    public abstract class PopPage_GameOverVertical : PopPage_GameOverPage
    {
        #region bingdings
        public int MoneyT
        {
            get { return _privateMoneyTProperty.GetValue(); }
            set {  _privateMoneyTProperty.SetValue(value);}
        }
        
        public bool HasRightBounds
        {
            get { return _privateHasRightBoundsProperty.GetValue(); }
            set {  _privateHasRightBoundsProperty.SetValue(value);}
        }

        protected readonly UIBinding.IntProperty _privateMoneyTProperty = new UIBinding.IntProperty();
        protected readonly UIBinding.BoolProperty _privateHasRightBoundsProperty = new UIBinding.BoolProperty();
        #endregion

        #region override methods
        public override void OnRefresh()
        {
            base.OnRefresh();

            // Before game over only the base refresh applies, and none of the reward fields below
            // are touched.
            if (!BattleManager.IsGameOver)
                return;

            HasBounds = FightStatusDataMgr.IsChestUpgrade;
            // A chest upgrade adds three reward entries, for gold, gray blueprint and chip. Each
            // shows its increase with a "+" prefix, such as "+50".
            if (FightStatusDataMgr.IsChestUpgrade)
            {
                BoundItem boundItem = new BoundItem();
                boundItem.resId = "gold";
                boundItem.IconName = "RW_Icon_Gold";
                boundItem.RewardNum = "+" + FightStatusDataMgr.ChestIncreaseGold;
                Bounds.Add(boundItem);
                BoundItem boundItem2 = new BoundItem();
                boundItem2.resId = "blueprint_Gray";
                boundItem2.IconName = "RW_Icon_Blueprint_Gray";
                boundItem2.RewardNum = "+" + FightStatusDataMgr.ChestIncreaseBlueprint;
                Bounds.Add(boundItem2);
                BoundItem boundItem3 = new BoundItem();
                boundItem3.resId = "T1";
                boundItem3.IconName = "RW_Icon_Chip";
                boundItem3.RewardNum = "+" + FightStatusDataMgr.ChestIncreaseChip;
                Bounds.Add(boundItem3);
            }
            
            TeamChestContributeScore = FightStatusDataMgr.TeamChestContributeScore;
            MoneyT = FightStatusDataMgr.RewardMoneyT;
            // True when either value is positive. For example, contribute score 0 with MoneyT 15
            // gives true.
            HasRightBounds = TeamChestContributeScore > 0 || MoneyT > 0;
            
            // The "no victory bonus" tip appears only when there are no bound items and no
            // right-side bounty.
            if (Bounds.Count <= 0 && !HasRightBounds)
                BoundsTip = LanguageManager.GetValue("GetNoVictoryBonus");
            else
                BoundsTip = string.Empty;
        }

        public void ShowStarBubble()
        {
            var title = LanguageManager.GetValue("Star");
            var desc = LanguageManager.GetValue("ResultBubble_Stars");
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightDown,
                PageParam.Hash("title", title, "msg", desc));
        }
        
        public void ShowMoneyTBubble()
        {
            string moneyT = LanguageManager.GetValue("LegionCash");
            string moneyTtext = LanguageManager.GetValue("ResultBubble_LegionCash");
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightDown,
                PageParam.Hash("title", moneyT, "msg", moneyTtext));
        }

        /// <summary>
        /// Overridden to return false, so this page never offers fail help.
        /// </summary>
        protected override bool CanShowFailHelp()
        {
            return false;
        }
        #endregion
    }
}
