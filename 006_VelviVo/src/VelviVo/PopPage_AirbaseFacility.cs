/*
 * Shows the details of one airbase facility in a popup. On each bring-in, OnBringIn resolves which
 * facility to show and what level to display, then fills the bound Title, Desc and BuffDesc
 * strings and initialises the child AirbaseFacilityDetail with that level. The facility id
 * survives a return to the page. The detail view must be found in OnCreate before any bring-in.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 机场建筑详情页面
    /// </summary>
    public class PopPage_AirbaseFacility : AbstractPage
    {
        /// <summary>
        /// Found among the child components in OnCreate and reused on every bring-in, so OnBringIn
        /// depends on OnCreate having run first.
        /// </summary>
        private AirbaseFacilityDetail _detail;
        
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Desc
        {
            get => _privateDescProperty.GetValue();
            set => _privateDescProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateDescProperty = new UIBinding.Property<string>();
        
        public string BuffDesc
        {
            get => _privateBuffDescProperty.GetValue();
            set => _privateBuffDescProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateBuffDescProperty = new UIBinding.Property<string>();

        public string CenterLevelTip
        {
            get => _privateCenterLevelTipProperty.GetValue();
            set => _privateCenterLevelTipProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateCenterLevelTipProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Only overwritten when the page is opened fresh, so returning to the page shows the same
        /// facility again.
        /// </summary>
        private int FacilityId { get; set; }

        public override void OnCreate()
        {
            _detail = GetComponentInChildren<AirbaseFacilityDetail>();
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                FacilityId = Param.TryPopGet<int>("FacilityId");
            }
            var facilityData = ProfileMgr.AirbaseProfile.GetFacility(FacilityId);
            // An explicit "Level" parameter overrides the stored facility level; without one, the
            // profile's current level is used.
            var level = Param.TryPopGet<int>("Level", facilityData.Level);
            // An unbuilt facility reports level 0 but is displayed as level 1, so a facility at
            // level 0 still shows first-level values in the detail view.
            if (level == 0)
            {
                level = 1;
            }
            var type = AirbaseFacilityUtils.GetFacilityType(FacilityId);
            Title = AirbaseFacilityUtils.GetFacilityName(FacilityId, type).ToTitleUpper();
            Desc = LocalizeUtils.GetAirbaseFacilityDesc(type);
            _detail.Init(FacilityId, level, AirbaseFacilityAttrState.Buff);
            // Cleared on every bring-in so that text set for a shield facility does not carry over
            // when the page is reused for another facility.
            BuffDesc = string.Empty;
            // Only the shield facility gets extra buff text, and only once the center facility has
            // been built.
            if (type == AirbaseFacilityType.Shield)
            {
                var centerData = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.Center);
                if (centerData.IsBuild)
                {
                    BuffDesc = LanguageManager.GetValue("AirbaseCenterShieldBuffDesc");
                }
            }
        }
    }
}
