/*
 * Places a marker over an airbase facility on each OnUpdate and opens the GHost house popup page
 * when tapped. Setup must run before OnUpdate, because positioning reads the facility's transform.
 */
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class Hud_GHost : UGUIMonoContext
    {
        private AirbaseFacility Facility;

        private RectTransform _rectTransform;

        protected override void Awake()
        {
            base.Awake();
            
            this._rectTransform = this.GetComponent<RectTransform>();
        }

        public void Setup(AirbaseFacility facility)
        {
            this.Facility = facility;
        }

        public void OnUpdate(Camera mainCamera, RectTransform parentRect)
        {
            this.UpdatePosition(mainCamera, parentRect);
        }

        private void UpdatePosition(Camera mainCamera, RectTransform parentRect)
        {
            var worldPos = this.Facility.transform.position;
            Vector2 anchorPos = default;
            // If the conversion fails, the marker keeps its previous anchored position.
            if (AirbaseFacilityUtils.GetAnchoredPosition(mainCamera, PageMgr.UICam, parentRect, worldPos, ref anchorPos))
            {
                this._rectTransform.anchoredPosition = anchorPos;
            }
        }

        private void OnTapKey()
        {
            PageMgr.ShowPopPage("PopPage_AirBaseGHostHouse");
        }
    }
}
