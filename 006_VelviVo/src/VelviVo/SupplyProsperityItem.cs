/*
 * One row of the upgrade popup's prosperity list, showing either an existing facility or a
 * facility type that can still be built. Both Setup overloads fill the same icon and numbered
 * name. Each also clears the other overload's source field, so only one of _airbaseData and
 * _waitBuildConfig is set. Click uses that to pick its action.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class SupplyProsperityItem : ItemContext
    {
        [Property] public string FacilityIcon { get; set; }
        [Property] public string FacilityName { get; set; }
        [Property] public bool WaitBuild { get; set; }
        private AirbaseFacilityData _airbaseData;
        private AirbaseFacilityConfig _waitBuildConfig;
        public void Setup(AirbaseFacilityConfig facilityConfig)
        {
            FacilityIcon = facilityConfig.Icon;
            var number = AirbaseFacilityUtils.GetFacilityCfgNumber(facilityConfig.Id, facilityConfig.HasProduct);
            FacilityName = LocalizeUtils.GetAirbaseFacilityName(facilityConfig.Id, number);
            WaitBuild = true;
            _waitBuildConfig = facilityConfig;
            _airbaseData = null;
        }

        public void Setup(AirbaseFacilityData facilityData)
        {
            // The current config is used first, and NextLevelConfig only when it is null.
            var config = facilityData.Config ?? facilityData.NextLevelConfig;
            FacilityIcon = config.Icon;
            var number = AirbaseFacilityUtils.GetFacilityCfgNumber(config.Id, config.HasProduct);
            FacilityName = LocalizeUtils.GetAirbaseFacilityName(config.Id, number);
            WaitBuild = false;
            _waitBuildConfig = null;
            _airbaseData = facilityData;
        }

        public override void Click()
        {
            // For an existing facility the map selects its scene object if one is found, or leaves
            // its current state otherwise. Then the upgrade popup opens with this facility as
            // facilityData.
            if (_airbaseData != null)
            {
                var facility = AirbaseFacilitySiteMgr.Inst.FindFacility(_airbaseData.Id);
                if (facility != null)
                {
                    MnpltHelper.SelectFacility(facility);
                }
                else
                {
                    MnpltHelper.ExitCurrentState();
                }
                PageMgr.ShowPopPage<PopPage_UpgradeFacility>(PageParam.Hash("facilityData", _airbaseData));
            }
            else if (_waitBuildConfig != null)
            {
                // For an unbuilt type the upgrade popup is closed. The build popup then opens on
                // tab 1 for defense facilities or tab 0 otherwise, focused on this facility id.
                MnpltHelper.ExitCurrentState();
                PageMgr.Hide(nameof(PopPage_UpgradeFacility));
                var facilityId = _waitBuildConfig.Id;
                var index = CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(facilityId) ? 1 : 0;
                PageMgr.ShowPopPage<PopPage_AirbaseBuild>(PageParam.Hash("index", index, "focusFacilityId", facilityId));
            }
        }
    }
}
