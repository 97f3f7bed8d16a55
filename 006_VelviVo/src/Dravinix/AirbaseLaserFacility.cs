/*
 * On each model change, turns on rotation followers only for the laser effect that matches the
 * current model. Other effects' followers stay attached but disabled. The base class must run
 * first, because it sets Turret and Barrel.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 激光炮
    /// </summary>
    public class AirbaseLaserFacility : AirbaseWeaponFacility
    {
        protected override void OnAfterModelChange()
        {
            base.OnAfterModelChange();
            EffectFollow();
        }
        private void EffectFollow()
        {
            var effect = transform.Find("Effect");
            if (effect)
            {
                foreach (Transform item in effect)
                {
                    var name = item.name;
                    // Only the final character of the child's name is parsed. For example, a name
                    // ending in "2" matches ModelNumber 2. int.Parse throws if that character is
                    // not a digit.
                    if (int.Parse(name.Substring(name.Length - 1)) == ModelNumber)
                    {
                        var turretFollow = item.gameObject.GetOrAddComponent<FollowRotation>();
                        turretFollow.enabled = true;
                        // The effect root follows the turret and its first child follows the
                        // barrel. GetChild(0) requires every effect to have at least one child.
                        turretFollow.SetTurretFollow(Turret);
                        var childTrans = item.GetChild(0);
                        // Reuses the component on this child across model changes.
                        var barrelFollow = childTrans.gameObject.GetOrAddComponent<FollowRotation>();
                        barrelFollow.enabled = true;
                        barrelFollow.SetBarrelFollow(Barrel);
                    }
                    else
                    {
                        // Effects of other models have their followers, the child's included,
                        // disabled but not removed.
                        var rotaList = item.GetComponentsInChildren<FollowRotation>(true);
                        foreach (var fr in rotaList)
                            fr.enabled = false;
                    }
                }
            }
        }
    }
}
