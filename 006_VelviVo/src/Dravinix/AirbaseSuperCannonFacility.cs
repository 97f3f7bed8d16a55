/*
 * After the base class rebuilds the model, activates the effect under "Effect" whose name ends in
 * the current model digit and binds it to the Turret and Barrel found by the base class. Effects
 * for other model digits have their followers disabled.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 超级加农炮（位于右后方的设施）
    /// </summary>
    public class AirbaseSuperCannonFacility : AirbaseWeaponFacility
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
                    // int.Parse reads only the last character, so a non-digit ending throws.
                    if (int.Parse(name.Substring(name.Length - 1)) == ModelNumber)
                    {
                        var turretFollow = item.gameObject.GetOrAddComponent<FollowRotation>();
                        turretFollow.enabled = true;
                        turretFollow.SetTurretFollow(Turret);
                        var childTrans = item.GetChild(0);
                        // Reuses the component on this child across model changes.
                        var barrelFollow = childTrans.gameObject.GetOrAddComponent<FollowRotation>();
                        barrelFollow.enabled = true;
                        barrelFollow.SetBarrelFollow(Barrel);
                    }
                    else
                    {
                        // The followers are switched off rather than destroyed, and the true
                        // argument also reaches inactive children, so a later model change can
                        // re-enable them.
                        var rotaList = item.GetComponentsInChildren<FollowRotation>(true);
                        foreach (var fr in rotaList)
                            fr.enabled = false;
                    }
                }
            }
        }
    }
}
