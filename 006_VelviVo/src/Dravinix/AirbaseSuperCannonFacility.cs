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
        /// <summary>
        /// Same scheme as the laser facility: the child whose last digit equals ModelNumber follows
        /// Turret and Barrel, and the rest are disabled.
        /// </summary>
        private void EffectFollow()
        {
            var effect = transform.Find("Effect");
            if (effect)
            {
                foreach (Transform item in effect)
                {
                    var name = item.name;
                    // Throws when a child name does not end in a digit.
                    if (int.Parse(name.Substring(name.Length - 1)) == ModelNumber)
                    {
                        item.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(Turret);
                        var childTrans = item.GetChild(0);
                        // Adds a new component on every model change; earlier ones on this child
                        // stay.
                        childTrans.gameObject.AddComponent<FollowRotation>().SetBarrelFollow(Barrel);
                    }
                    else
                    {
                        var rotaList = item.GetComponents<FollowRotation>();
                        foreach (var fr in rotaList)
                            fr.enabled = false;
                    }
                }
            }
        }
    }
}
