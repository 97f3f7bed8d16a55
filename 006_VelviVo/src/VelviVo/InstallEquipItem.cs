/*
 * Installs a stored equipment item onto a plane, with confirmation and payment. OnTapInstall first
 * refuses when the target plane already has active equipment of the same type, and names the item
 * that must come off. Otherwise it prices the install from config, picks the plane name to show,
 * opens a pay page, and sends the install request after the purchase. On success it reports
 * analytics, broadcasts messages and shows a plane score tip that compares the score read before
 * the request with the one read after.
 */
using UIBinding;
using Dravinix;
using DravinixExtension;
using GA;

namespace VelviVo
{
    public class InstallEquipItem : EquipItem
    {
        public void OnTapInstall()
        {
            // The check uses this item's equipType and selectedPlane, so SetUp must have run; an
            // empty result means no equipment of this type is active.
            var oldEquipFullIdx = ProfileMgr.EquipProfile.GetActiveEquipment(this.selectedPlane, this.equipType);
            if (!string.IsNullOrEmpty(oldEquipFullIdx))
            {
                var oldDetail = EquipmentRecordIndexDetail.DissectToDetail(oldEquipFullIdx);
                var oldEquipEffect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(oldDetail.equipType, oldDetail.effectIdx);
                var oldEquipEffectValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(oldDetail.code, oldDetail.level, oldDetail.idxInLevel, oldDetail.effectIdx);
                var effect = $"{LocalizeUtils.GetEquipmentEffect(oldEquipEffect)} +{oldEquipEffectValue * 100}%";
                var oldEquipName = LocalizeUtils.GetEquipmentName(oldDetail);
                var newEquipName = LocalizeUtils.GetEquipmentName(EquipmentRecordIndexDetail.DissectToDetail(this.EquipIdx));
                DialogPage.Show(LanguageManager.GetValue("CannotInstallEquip", newEquipName), LanguageManager.GetValue("UninstallPreToInstallNew", effect, oldEquipName), "", "OK", null, true, true);
                return;
            }

            var detail = EquipmentRecordIndexDetail.DissectToDetail(this.EquipIdx);
            // The price depends on the target plane, the equipment type and the equipment level.
            var price = CfgDataCollection.GetEquipmentSynthesizeCfgData().GetInstallPrice(this.selectedPlane,detail.equipType, detail.level);
            // The effect type here comes from the equipment code, not from detail.equipType as in
            // the check above.
            var et = EquipmentUtils.GetEquipmentType(detail.code);
            var EquipEffect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(et, detail.effectIdx);
            var EquipAttrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
            string equipName = LocalizeUtils.GetEquipmentName(detail);

            // Unlike the display in EquipItem.SetUp, this percent is not fixed to one decimal.
            var effectDesc = LocalizeUtils.GetEquipmentEffect(EquipEffect) + " +" + (EquipAttrValue * 100) + "%";

            string who = string.Empty;
            //需要注装
            var shownEggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode, false);
            if (shownEggPlaneCode.IsNullOrWhiteSpace())
            {
                //只是穿装备
                if (ProfileMgr.PlaneProfile.IsPlaneUsable(selectedPlane))
                {
                    who = LocalizeUtils.GetPlaneFullName(selectedPlane);
                }
                else
                {
                    who = LocalizeUtils.GetPlaneFullName(ProfileMgr.EggPlaneProfile.GetUsableEggPlane(selectedPlane));
                }
            }
            else
            {
                if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(shownEggPlaneCode))
                {
                    who = LocalizeUtils.GetPlaneFullName(shownEggPlaneCode);
                }
                else if (ProfileMgr.PlaneProfile.IsPlaneUsable(selectedPlane))
                {
                    who = LocalizeUtils.GetPlaneFullName(selectedPlane);
                }
                else
                {
                    who = LocalizeUtils.GetPlaneFullName(ProfileMgr.EggPlaneProfile.GetUsableEggPlane(selectedPlane));
                }
            }

            var resPrice = price;
            PayConfirmPage.ShowPayPage("InstallEquipment", LanguageManager.GetValue("ConfirmIninstall", equipName, who, effectDesc), "", "Cancel", null, resPrice
                , () =>
                {
                    Singleton<PurchaseWorkflow>.Inst.StartPurchase(resPrice, () =>
                    {
                        var mixedPlaneCode = shownEggPlaneCode.IsNullOrWhiteSpace() ? this.selectedPlane : shownEggPlaneCode;
                        // The score is read before the install request, on the shown egg plane
                        // when there is one, so the tip can compare the score before and after.
                        var lastPlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(mixedPlaneCode);
                        ProfileMgr.EquipProfile.InstallEquipment(this.selectedPlane, this.EquipIdx).OnRequestSuccess(p =>
                        {
                            GA.GameAnalysis.GA_InstallEquipment(resPrice, detail.equipType, detail.level, this.selectedPlane);
                            Messenger.Broadcast("InstallEquipmentSuccess");
                            mixedPlaneCode = shownEggPlaneCode.IsNullOrWhiteSpace() ? this.selectedPlane : shownEggPlaneCode;
                            var newPlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(mixedPlaneCode);
                            PageMgr.ShowTipPage<PlaneScoreUpdateTip>(PageParam.Hash("last", lastPlaneScore, "new", newPlaneScore));
                            if (detail.equipType == EquipmentType.Pod)
                            {
                                // Installing a pod also tells the menu to switch pods for the
                                // selected plane.
                                Messenger<string>.Broadcast("SwitchPodInMenu", this.selectedPlane);
                            }

                            Messenger.Broadcast("MSG_HanPlaneSort");
                        });

                    }, null, null);
                }, "Install");
        }
    }
}
