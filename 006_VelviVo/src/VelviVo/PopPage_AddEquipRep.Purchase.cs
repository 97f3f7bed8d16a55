/*
 * Lets the player buy extra equipment storage in units priced in diamonds. OnTapChuckChange moves
 * a counter between 1 and the remaining room, and DisplayResCost recomputes every bound value from
 * that counter. OnTapPurchase pays the total and then asks the server to add the chosen units.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class PopPage_AddEquipRep : AbstractPage
    {        
        private ResCost resCost;
        private int curNum;
        private int minNum;
        private int maxNum;
        
        public override void OnCreate()
        {
            resCost = new ResCost("diamond", CfgDataCollection.GetMiscCfgData().EquipRepPrice);
        }
        
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AddEquipRepTitle"));

            // The counter and limits are set only on a fresh opening; for example, a maximum
            // volume of 100 with 90 in use gives maxNum 10.
            if (!IsReturning)
            {
                curNum = 1;
                minNum = 1;
                CurVal = ProfileMgr.GameEtcProfile.EquipRep;
                maxNum = CfgDataCollection.GetMiscCfgData().EquipRepMaxVolume - ProfileMgr.GameEtcProfile.EquipRep;
            }
            
            DisplayResCost();
        }
        
        public void OnTapChuckChange(object[] param)
        {
            var change = (int)param[0];
            var targetNum = Mathf.Clamp(curNum + change, minNum, maxNum);
            // IsMax still reflects the count before this tap, so pressing plus at the limit shows
            // the storage tip and leaves the count unchanged.
            if (change> 0 && this.IsMax)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ExceedStorageLimit");
                return;
            }
            
            curNum = targetNum;
            DisplayResCost();
        }

        private void DisplayResCost()
        {
            ChuckNum = curNum;
            CostIcon = UIDataUtils.GetCostSprite(resCost.CostType);
            // The total price is units times the unit price, for example 3 units at 20 gives 60,
            // and NewVal below is CurVal plus those units.
            CostValue = curNum * resCost.CostValue;
            IsEnough = ResHelper.IsResEnough(resCost.CostType, CostValue);
            IsMax = curNum >= maxNum;
            IsMin = curNum <= minNum;
            NewVal = CurVal + curNum;
        }

        public void OnTapPurchase()
        {
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(new ResCost(resCost.CostType, CostValue), () =>
            {
                Client.BlockedRequest("PlaneLogic:AddRepoVolume", curNum)
                    .OnRequestSuccess((result) =>
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("PurchaseSuccess");
                        OnTapClose();
                    });
            });
        }
    }
}
