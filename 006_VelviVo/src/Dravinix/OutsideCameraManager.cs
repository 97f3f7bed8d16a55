/*
 * Keeps one of the main and map cameras enabled and records which slot is current. The UI camera's
 * enabled state is left alone. DefaultExecutionOrder(-1) makes its Unity callbacks run before
 * scripts at the default order.
 */
using UnityEngine;

namespace Dravinix
{
    [DefaultExecutionOrder(-1)]
    public class OutsideCameraManager : MonoSingleton<OutsideCameraManager>
    {
        /// <summary>
        /// Reading this can switch cameras. When the current slot has no camera, including None, it
        /// falls back to MainCamera.
        /// </summary>
        public UnityEngine.Camera CurrentCamera
        {
            get
            {
                if (GetCamera(CurrentCameraType) == null)
                {
                    SwitchCamera(OutsideCameraType.MainCamera);
                }

                return GetCamera(CurrentCameraType);
            }
        }
        public OutsideCameraType CurrentCameraType { get; private set; }

        public UnityEngine.Camera UICamera;
        public UnityEngine.Camera MainCamera;
        public UnityEngine.Camera MapCamera;

        private OutsideCameraType[] _cameraValues;

        private UnityEngine.Camera GetCamera(OutsideCameraType idx)
        {
            switch (idx)
            {
                case OutsideCameraType.UICamera:
                    return UICamera;
                case OutsideCameraType.MainCamera:
                    return MainCamera;
                case OutsideCameraType.MapCamera:
                    return MapCamera;
                default: return null;
            }
        }

        protected override void Construct()
        {
            // SwitchCamera walks this array, so Construct must have run before any switch.
            _cameraValues = (OutsideCameraType[]) System.Enum.GetValues(typeof(OutsideCameraType));
        }

        protected override void Release()
        {
        }

        public void SwitchCamera(OutsideCameraType camType)
        {
            SwitchCamera(Inst.GetCamera(camType));
        }

        private bool SwitchCamera(UnityEngine.Camera newCamera)
        {
            // GetCamera(None) hits the default case and returns null, so both tests reject the
            // same input.
            if ((newCamera == Inst.GetCamera(OutsideCameraType.None)) || (newCamera == null))
            {
                return false;
            }

            var newCamType = OutsideCameraType.None;

            foreach (var type in _cameraValues)
            {
                // Null slots and the UI camera are never enabled or disabled here.
                if (Inst.GetCamera(type) == null || type == OutsideCameraType.UICamera)
                {
                    continue;
                }

                var isMatch = (Inst.GetCamera(type) == newCamera);
                if (isMatch)
                {
                    newCamType = type;
                }

                Inst.GetCamera(type).enabled = isMatch;
            }

            CurrentCameraType = newCamType;
            Debug.Log($"[{CurrentCameraType}]Switch To[{newCamType}]");
            // Passing UICamera, or a camera in no slot, disables every other camera, sets the type
            // to None and returns false. The next CurrentCamera read then switches back to
            // MainCamera.
            return newCamType != OutsideCameraType.None;
        }
    }
}
