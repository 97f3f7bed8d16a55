/*
 * Confirms activating an attribute slot on a plane. OnBringIn reads the plane code and slot from
 * the page parameters, looks up the slot's unlock costs, and flags whether the player holds enough
 * gold and T1. OnTapActivate starts a purchase of both costs; on success the page hides and asks
 * the profile to activate the slot.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class PopPage_ActivatePlaneChar : AbstractPage
    {
        private string CurPlaneCode;
        private int Sloat;
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ActivateAttributeSlot"));
        }
        
        public override void OnBringIn()
        {
            CurPlaneCode = this.Param.Get<string>("planeCode");
            Sloat = this.Param.Get("sloat", 0);
            var resList = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetUnlockCharRequireResList(CurPlaneCode, Sloat);
            foreach (var res in resList)
            {
                // Only "T1" and "gold" costs are read. A repeated type keeps its last value, and a
                // missing type leaves the earlier bound value in place.
                if (res.CostType == "T1")
                {
                    RequireChip = res.CostValue;
                }else if (res.CostType == "gold")
                {
                    RequireCoin = res.CostValue;
                }
            }

            CoinEnough = ResHelper.IsResEnough("gold", RequireCoin);
            ChipEnough = ResHelper.IsResEnough("T1", RequireChip);
        }

        public void OnTapActivate()
        {
            var coinCost = new ResCost("gold", RequireCoin);
            var chipCost = new ResCost("T1", RequireChip);
            var resList = new System.Collections.Generic.List<ResCost>
            {
                coinCost,
                chipCost
            };
            if (!ResHelper.IsResEnough(resList))
            {
                this.Hide(true);
            }
            
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(resList, OnPurchaseSuccess);
        }

        private void OnPurchaseSuccess()
        {
            this.Hide(true);
            ProfileMgr.PlaneCharacterProfile.ActivateSubSlot(CurPlaneCode, Sloat, () =>
            {
                // Slot 0 skips the MSG_ActiveTechSlot broadcast; the tip and analytics run for
                // every slot.
                if (Sloat != 0)
                {
                    Messenger<int>.Broadcast("MSG_ActiveTechSlot", Sloat);
                }
                MonoSingletonAC<TipsMgr>.Inst.Create("AttributeSlotActivatedTip");
                GA.GameAnalysis.GA_PlaneCharacter(CurPlaneCode, Sloat, true);
            });
        }
    }
}
