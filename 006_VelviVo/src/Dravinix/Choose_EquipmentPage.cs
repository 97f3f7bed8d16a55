/*
 * Shows the equipment install page for a single plane code taken from the page parameters. It
 * overrides SelectedPlane so the inherited logic works on that plane. The base refresh runs only
 * when a plane code was resolved; otherwise only HasPlane, set to false, changes.
 */
using GA;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

namespace Dravinix
{
    public class Choose_EquipmentPage : Equipment_Install
    {

        public bool HasPlane
        {
            get => _privateHasPlaneProperty.GetValue();
            set => _privateHasPlaneProperty.SetValue(value);
        }

        protected override string SelectedPlane => PlaneCode;

        private string PlaneCode { get; set; }

        readonly BoolProperty _privateHasPlaneProperty = new BoolProperty();

        protected override void RefreshWhenBringIn()
        {
            var param = Param;
            var raw_planeCode = param.TryGet<string>("planeCode");
            // Maps the raw "planeCode" parameter through PlaneCodeMgr before use. The second
            // output is discarded.
            PlaneCode = PlaneCodeMgr.GetRealPlaneCode(raw_planeCode, out _);
            HasPlane = !string.IsNullOrEmpty(PlaneCode);
            if (HasPlane)
            {
                // Skipped when no plane resolves, so the inherited refresh never runs with an
                // empty SelectedPlane.
                base.RefreshWhenBringIn();
            }
        }
    }
}
