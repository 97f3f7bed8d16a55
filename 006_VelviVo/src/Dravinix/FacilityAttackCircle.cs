/*
 * Shows a range circle parented at a facility's origin. The radius sets the circle's horizontal
 * scale, and a radius of 0 or less hides the circle instead.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 设施攻击圈（用于显示某些可保护方格的武器设施的保护范围）
    /// </summary>
    public class FacilityAttackCircle : MonoBehaviour
    {
        public SpriteRenderer circleSR;
        public Transform circleTrans;

        public void Show(Transform facility, float radius)
        {
            if (radius <= 0)
            {
                Hide();
                return;
            }

            // The radius is divided by 2200 before it is used as the x and z scale, with y kept at
            // 1. For example, 4400 gives a scale of 2.
            radius /= 2200f;

            transform.SetParent(facility);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            circleTrans.localScale = new Vector3(radius, 1, radius);
            
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
