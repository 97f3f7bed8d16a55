/*
 * Base class for weapon facilities. It ties the turret idle animation to model swaps: the
 * animation stops before a change, and after it the "GUN" and "BARREL" transforms are found,
 * cached for subclasses and animated. Each frame it checks whether a built attack supporter is
 * within range. It replays the colour effect only when that state flips, and also when selection
 * changes.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 武器设施
    /// </summary>
    public class AirbaseWeaponFacility : AirbaseFacility
    {
        private TurretIdleAnimator _idleAnimator;
        protected Transform Turret;
        protected Transform Barrel;

        /// <summary>
        /// The boost state from the previous frame. The effect plays only on transitions, and
        /// SetSelect reuses this value.
        /// </summary>
        private bool _preAddDamageByAS;
        
        protected override void Awake()
        {
            base.Awake();
            _idleAnimator = GetComponent<TurretIdleAnimator>();
        }

        protected override void OnAfterModelChange()
        {
            base.OnAfterModelChange();

            if (Model && _idleAnimator)
            {
                // Turret and Barrel are assigned only when both Model and the idle animator exist.
                // Otherwise they keep their previous values, which are null at first.
                Turret = Model.Find("GUN");
                Barrel = Turret.Find("BARREL");
                _idleAnimator.Init(Turret, Barrel);
                _idleAnimator.BeginAnim();
            }
        }
        protected override void OnBeforeModelChange()
        {
            base.OnBeforeModelChange();

            if (_idleAnimator)
            {
                _idleAnimator.CloseAnim();
            }
        }

        private AirbaseFacility AttackSupporter => MonoSingleton<AirbaseFacilitySiteMgr>.Inst?.AttackSupporter;

        protected override void Update()
        {
            base.Update();

            bool thisAddDamage = HasImpactByAttackSupporter();
            if (thisAddDamage != _preAddDamageByAS)
            {
                ColorSetter?.PlayEffectOfAttackSupporter(thisAddDamage, IsSelected);
                _preAddDamageByAS = thisAddDamage;
            }
        }

        private bool HasImpactByAttackSupporter()
        {
            // 已建造 && 攻击角不在升级 && 攻击角已建造 && 该设施在攻击角范围内
            if (BoundFacilityData.IsUpgrading) return false;
            // The squared distance is compared with a squared range constant, so no square root is
            // taken. A missing supporter manager or supporter gives false.
            if (AttackSupporter
                && AttackSupporter.BoundFacilityData.IsBuild)
            {
                Vector3 attackFrom = AttackSupporter.transform.position;
                return (transform.position - attackFrom).sqrMagnitude <
                       AirbaseFacilityUtils.SqrAttackSupporterImpactRange;
            }

            return false;
        }

        public override void SetSelect(bool selected)
        {
            if (IsSelected != selected)
            {
                if (ColorSetter != null)
                {
                    // This does not call the base implementation; the effect is replayed with the
                    // stored boost state and the new selection.
                    ColorSetter.PlayEffectOfAttackSupporter(_preAddDamageByAS, selected);
                }
                IsSelected = selected;
            }
        }
    }
}
