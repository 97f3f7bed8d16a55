/*
 * Forwards trigger hits from this collider to the MissileTrace on its own object or on a parent,
 * which OnValidate and Start look up. An anti-missile collider forwards only colliders on the
 * weapon layer, while an ordinary one forwards every hit.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public class MissileBoxCollider : MonoBehaviour
    {
        public bool IsAntiMissileSystem;
        public MissileTrace MissileTrace;

        private void OnValidate()
        {
            MissileTrace = transform.GetComponentInParent<MissileTrace>();
        }

        void Start()
        {
            // Covers instances whose reference was not filled in by the editor.
            if (MissileTrace == null)
            {
                MissileTrace = transform.GetComponentInParent<MissileTrace>();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (IsAntiMissileSystem && other.gameObject.layer
                != LayerMgr.Layer_Weapon)
            {
                return;
            }

            MissileTrace?.OnChildTriggerEnter(other, IsAntiMissileSystem);
        }
    }
}
