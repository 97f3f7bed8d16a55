/*
 * Turns the upgrade arrow each LateUpdate to face away from the main camera. Only its yaw changes,
 * so it stays upright. It does nothing when the environment singleton or its camera is missing.
 */
using UnityEngine;

namespace Dravinix
{
    public class FacilityUpgradeArrow : MonoBehaviour
    {
        private void LateUpdate()
        {
            Billboard();
        }

        private void Billboard()
        {
            // 公告板效果：锁定在面向视口的平面上
            if (MonoSingleton<AirbaseEnv>.Exist() && MonoSingleton<AirbaseEnv>.Inst.MainCamera)
            {
                Vector3 cameraPosition = MonoSingleton<AirbaseEnv>.Inst.MainCamera.transform.position;
                Vector3 thisPos = transform.position;
                // The camera offset is mirrored past the arrow. For example, with the camera at
                // (0,10,-10) and the arrow at the origin, the result is (0,-10,10), which becomes
                // (0,0,10) after the y fix, so the arrow only rotates about the vertical axis.
                Vector3 lookPoint = thisPos + (thisPos - cameraPosition); // 需要朝外的位置
                lookPoint.y = thisPos.y; // 务必保持所看平面的高度一致
                transform.LookAt(lookPoint);
            }
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        
        
    }
}
