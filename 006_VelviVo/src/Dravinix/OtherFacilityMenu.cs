/*
 * Shows an information panel over a facility of the enemy airbase or another airbase being viewed.
 * Show fills a title and a level, plus either a plane type or a list of attribute lines, and then
 * activates the panel. OnUpdate keeps the panel over the facility on screen, while Hide clears the
 * facility and deactivates it. Attribute lines are computed from all facilities and the buff table
 * of whichever airbase is being viewed.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using VelviVo;
using Math = System.Math;

namespace Dravinix
{
    public class OtherFacilityMenu : UGUIMonoContext
    {
        #region 界面属性
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneNatureProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Attribute line items that RefreshAttrs reuses by index. RefreshAttrs then passes the
        /// count of items it filled to RemoveMoreoutItem.
        /// </summary>
        private readonly Collection<OtherFacilityAttrDescItem> _privateAttrList = new Collection<OtherFacilityAttrDescItem>();

        private RectTransform _rectTransform;

        public string Title
        {
            get
            {
                return this._privateTitleProperty.GetValue();
            }

            set
            {
                this._privateTitleProperty.SetValue(value);
            }
        }
        
        public string Level
        {
            get
            {
                return this._privateLevelProperty.GetValue();
            }

            set
            {
                this._privateLevelProperty.SetValue(value);
            }
        }        
        
        public string PlaneNature
        {
            get
            {
                return this._privatePlaneNatureProperty.GetValue();
            }

            set
            {
                this._privatePlaneNatureProperty.SetValue(value);
            }
        }

        public Collection<OtherFacilityAttrDescItem> AttrList
        {
            get
            {
                return this._privateAttrList;
            }
        }

        #endregion
        
        public AirbaseFacility Facility { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            this._rectTransform = this.GetComponent<RectTransform>();
        }

        public void Show(AirbaseFacility facility)
        {
            // Showing the same facility again returns at once without refreshing. Hide resets
            // Facility to null, so the next Show rebuilds everything.
            if (this.Facility?.Equals(facility) == true)
            {
                return;
            }
            this.Facility = facility;
            
            // Hangar plane facilities show the plane name, a category level tinted by class colour
            // and the plane type, with no attribute lines.
            if (facility is AirbaseHangarPlane planeFacility)
            {
                var planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeFacility.PlaneCode);
                this.Title = LocalizeUtils.GetPlaneName(planeFacility.PlaneCode, "");
                // ToHtmlStringRGB returns six hex digits without '#', so the next line adds the
                // prefix.
                var colorHexCode = ColorUtility.ToHtmlStringRGB(UIDataUtils.GetPlaneClassTextColor(planeEtcInfo.Category));
                this.Level = LocalizeUtils.FormatStringHighlight(LanguageManager.GetValue("Lev", planeEtcInfo.Category.ToString()), "#" + colorHexCode);
                this.PlaneNature = $"{LanguageManager.GetAddColonValue("Type", AppendPos.Right)}{LocalizeUtils.GetPlaneNature(planeEtcInfo.Nature)}";
                
                // Index 0 is passed as the count of items in use, because this branch writes no
                // attribute lines.
                PageHepler.RemoveMoreoutItem(0, this.AttrList);
            }
            else
            {
                this.Title = AirbaseFacilityUtils.GetFacilityName(facility.FacilityId, facility.type);

                var facilityData = this.Facility.BoundFacilityData;
                // A level of 0 or below is displayed as level 1.
                var showLevel = Mathf.Max(1, facilityData.Level);
                this.Level = showLevel > 0 ? LanguageManager.GetValue("Lev", showLevel) : string.Empty;
                this.PlaneNature = string.Empty;
                
                this.RefreshAttrs();
            }

            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.Facility = null;
            this.gameObject.SetActive(false);
        }
        
        private void RefreshAttrs()
        {
            var allFacility = new List<AirbaseFacilityData>();
            // When neither view mode is active, the facility list stays empty and buff stays null
            // when passed to GetFacilityDisplayData.
            Dictionary<int, float> buff = null;
            if (Level2_Airbase.IsViewEnemyAirbase)
            {
                var building = Level2_Airbase.EnemyBuilding;
                var facilities = building.GetFacilities();
                // The property pattern skips a null or empty facility map.
                if (facilities is { Count: > 0 })
                {
                    foreach (var kvp in facilities)
                    {
                        allFacility.Add(kvp.Value);
                    }
                }
                buff = building.AirbaseData.Buff;
            }
            else if (ViewOtherAirbaseUtils.IsViewOtherAirbase)
            {
                var building = ViewOtherAirbaseUtils.OtherAirbaseData;
                var facilities = building.Facility;
                if (facilities is { Count: > 0 })
                {
                    foreach (var kvp in building.Facility)
                    {
                        allFacility.Add(kvp.Value);
                    }
                }
                buff = building.Buff;
            }
            
            var forceType = this.Facility.FacilityId;
            var level = this.Facility.BoundFacilityData.Level;
            var displayDatas = ViewOtherAirbaseUtils.GetFacilityDisplayData(forceType, level, allFacility, buff);

            // Counts only the lines actually written, so skipped attributes do not use up an item
            // slot.
            var index = 0;
            if (displayDatas is { Count: > 0 })
            {
                foreach (var attr in displayDatas)
                {
                    var baseValue = attr.baseValue;
                    // An attribute with a base value of 0 or less gets no line.
                    if (baseValue <= 0)
                    {
                        continue;
                    }
                    var item = UIBindingHelper.GetItem<OtherFacilityAttrDescItem>(index++, this.AttrList);
                    var display = LocalizeUtils.GetFacilityDisplayAttrName(attr.displayAttr);
                    // The bonus is the base value times attr.addValue. Example: base 150 with 0.1
                    // gives +15, rounded to two decimals and highlighted after the base. A zero or
                    // negative bonus shows the base value alone.
                    var addValue = baseValue * attr.addValue;
                    if (addValue > 0)
                    {
                        item.AttrDesc =
                            $"{LanguageManager.GetAddColonValue(display, AppendPos.Right)} {baseValue} <color=#FEEC9A>+{Math.Round(addValue, 2)}</color>";
                    }
                    else
                    {
                        item.AttrDesc = $"{LanguageManager.GetAddColonValue(display, AppendPos.Right)} {baseValue}";
                    }
                }
            }
            
            // Passes the number of lines written, so items from that index onward are handled by
            // RemoveMoreoutItem.
            PageHepler.RemoveMoreoutItem(index, this.AttrList);
        }
        
        public void OnUpdate(Camera mainCamera, RectTransform parentRect)
        {
            this.UpdatePosition(mainCamera, parentRect);
        }

        private void UpdatePosition(Camera mainCamera, RectTransform parentRect)
        {
            // Needs Facility set by Show, and the position stays unchanged when the conversion
            // fails.
            var worldPos = this.Facility.transform.position;
            Vector2 anchorPos = default;
            if (this.GetAnchoredPosition(mainCamera, parentRect, worldPos, ref anchorPos))
            {
                this._rectTransform.anchoredPosition = anchorPos;
            }
        }

        private bool GetAnchoredPosition(Camera mainCamera, RectTransform parentRect, Vector3 worldPos, ref Vector2 anchorPos)
        {
            // Wraps the shared helper and supplies PageMgr's UI camera.
            return AirbaseFacilityUtils.GetAnchoredPosition(mainCamera, PageMgr.UICam, parentRect, worldPos, ref anchorPos);
        }
    }
}
