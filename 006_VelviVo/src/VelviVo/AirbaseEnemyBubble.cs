/*
 * Popup bubble for an enemy air base on the map, built from the building popped from the page
 * parameters. Scouting asks the profile to scout the position, hands the building to the airbase
 * level, focuses the map on it and then loads that level. Attacking first checks that the season
 * allows attacks and that attack planes are configured. Changing asks the profile for another
 * enemy at the same position. Each tap hides the bubble first, but Hide does nothing while the
 * tutorial is at its enemy-attack step.
 */
using System;
using Cysharp.Threading.Tasks;
using UIBinding;
using UnityEngine;
using Dravinix;
using HangarStep = Dravinix.TutorialStep;

namespace VelviVo
{
    public class AirbaseEnemyBubble : AbstractBubble
    {
        private MapBuilding_AirbaseEnemy _building;

        [Property] public bool HasView { get; set; }
        [Property] public bool CanChange { get; set; }
        [Property] public int AttackGold { get; set; }
        [Property] public bool PriceEnough { get; set; }
        [Collection("CostResModel")] public Collection<CostResModel> RewardList { get; }

        public override void OnBringIn()
        {
            base.OnBringIn();
            _building = Param.TryPopGet<MapBuilding_AirbaseEnemy>("building", null);
            HasView = _building.HasView;
            // Reward rows are reused by index, and RemoveMoreoutItem then trims the rows past the
            // reward count, so 3 rewards keep rows 0 to 2.
            for (var i = 0; i < _building.Rewards.Count; i++)
            {
                RewardList.GetItem<CostResModel>(i).Init(_building.Rewards[i]);
            }
            PageHepler.RemoveMoreoutItem(_building.Rewards.Count, RewardList);
            CanChange = _building.CanChangeEnemy;
        }

        public async void OnTapView()
        {
            Hide(true);
            await ProfileMgr.MapBuildingProfile.ScoutEnemyAirbase(_building.PosId);
            Level2_Airbase.EnemyBuilding = _building;
            GA.GameAnalysis.GA_ViewAirbaseEnemy(_building.IsAI);
            MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(_building.PosId);
            // Waits for the map controller to report its focus move, then another 0.6 s, before
            // loading the level.
            await UniTask.WaitUntil(() => MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus);
            await UniTask.WaitForSeconds(0.6f);
            Utils.LoadLevel("Level2_Airbase");
        }

        public void OnTapAttack()
        {
            Hide(true);
            if (!ProfileMgr.AirbaseSeasonProfile.CanAttackOther())
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CannotAttackTip"));
                return;
            }
            // Only planes of MaxAttackPlaneCategory are checked. With none, the player is sent to
            // the plane selection popup instead of attacking.
            if (ProfileMgr.AirbaseProfile.GetAttackPlanes(ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory).Count == 0)
            {
                TipsMgr.Inst.Create("ConfigureAttackAircraft");
                PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane");
                return;
            }
            ProfileMgr.AirbaseProfile.Attack(_building);
        }

        public void OnTapChange()
        {
            Hide(true);
            ProfileMgr.AirbaseProfile.ChangeEnemy(_building.PosId);
        }
        
        private void OnTapConfig()
        {
            PageMgr.ShowPopPage("PopPage_ChooseAirbaseAttackPlane");
        }

        public override void Hide(bool eraseOnPathPoint = false)
        {
            // Keeps the bubble open during the tutorial's attack step, so the taps above still run
            // their actions without closing it.
            if (TutorialMgr.Inst.IsWork && HangarGuider.Inst.Step == HangarStep.ATTACK_ENEMY)
            {
                return;
            }
            base.Hide(eraseOnPathPoint);
        }
    }
}
