/*
 * Fires an instant hit-scan laser and plays its beam animation. Fire places the beam at the
 * barrel's muzzle, casts a ray toward the target against terrain, building, unit and water layers,
 * and sends damage for the nearest enemy unit it finds. Shoot then runs a DOTween sequence that
 * keeps the beam on the muzzle, scales it out toward the target, holds it, and shrinks it before
 * handing the laser back to LaserPool.
 */
using DG.Tweening;
using UnityEngine;

namespace Dravinix
{
    public class Laser : MonoBehaviour
    {
        public AnimationCurve showCurve;
        public AnimationCurve hideCurve;
        [Header("---------- Particles ----------")]
        public ParticleSystem lightning;
        public ParticleSystem smoke;
        [Header("---------- Audio ----------")]
        public AudioSource audioInstant;
        public AudioClip clipShowHide;
        [Header("---------- Laser ----------")]
        public float maxScaleX = 10f;
        public float laserLengthPerUnit = 5.4f;

        /// <summary>
        /// Each layer number sets its own bit, so the ray tests all four layers at once.
        /// </summary>
        private static int LayerMask => (1 << LayerMgr.Layer_Terrain) | (1 << LayerMgr.Layer_Building) | (1 << LayerMgr.Layer_FightUnit) | (1 << LayerMgr.Layer_Water);

        public const float AnimTime = 2.1f;
        public const float KeepTime = 2f;
        public const float FollowTime = 2f;
        public const float ShowTime = 0f;
        public const float HideTime = 0.1f;
        private float _maxScaleZ;
        private Sequence _seq;
        private readonly LaserDamageData _damageData = new LaserDamageData();

        public short FireId { get; set; }

        public void Fire(UnitManager attacker, Vector3 targetPos, VirtualBarrel barrel, float distance)
        {
            if (BattleManager.IsGameOver)
            {
                // 战斗结束不发射激光
                return;
            }
            var muzzle = barrel.muzzleTrans;
            transform.SetPositionAndRotation(muzzle.position, muzzle.rotation);
            var thisPosition = transform.position;
            // The ray runs along this direction for the given distance, which can differ from the
            // distance to targetPos.
            var dir = targetPos - thisPosition;
            // RaycastAll does not return hits in distance order, so they are sorted nearest first
            // before the first match is taken.
            var hits = Physics.RaycastAll(muzzle.position, dir, distance, LayerMask);
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
            // Hits with no UnitManager above them, or on the attacker or its own camp, are passed
            // over and the search goes on; the break stops at the first enemy, so at most one unit
            // is damaged per shot.
            for (int i = 0; i < hits.Length; i++)
            {
                var hit = hits[i];
                var hitTransform = hit.collider.gameObject.transform;
                var unitManager = hitTransform.transform.GetComponentInParent<UnitManager>();
                if (unitManager != null && unitManager != attacker && unitManager.Camp != attacker.Camp)
                {
                    ApplyDamage(attacker, unitManager);
                    MonoSingleton<ExplosionManager>.Inst.LaserExplosion_Hit(unitManager.transform);
                    break;
                }
            }

            Shoot(barrel, targetPos);
        }

        /// <summary>
        /// Refills one reused LaserDamageData with this shot's FireId, both hash codes and the send
        /// time before passing it to MsgBridge.
        /// </summary>
        private void ApplyDamage(UnitManager attacker, UnitManager target)
        {
            _damageData.FireId = FireId;
            _damageData.AttackerHashCode = attacker.HashCode;
            _damageData.ClientTime = Time.realtimeSinceStartup;
            _damageData.HashCode = target.HashCode;
            Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
        }

        private void Shoot(VirtualBarrel barrel, Vector3 targetPos)
        {
            // Z scale for the beam length: a target 54 units away at 5.4 units per step gives 54 /
            // 5.4 + 2 = 12.
            _maxScaleZ = (targetPos - transform.position).magnitude / laserLengthPerUnit + 2;
            if (_seq != null && _seq.IsActive())
            {
                _seq.Complete();
                _seq.Kill();
            }
            _seq = DOTween.Sequence();
            // With auto-kill off, the finished sequence stays alive, so _seq can still be checked
            // with IsActive and killed later.
            _seq.SetAutoKill(false);
            _seq.OnComplete(() => LaserPool.DestroyPooled(this));
            // Each tween update re-pins the beam to the muzzle, so the beam follows a moving
            // barrel.
            _seq.OnUpdate(() => transform.SetPositionAndRotation(barrel.muzzleTrans.position, barrel.muzzleTrans.rotation));
            _seq.AppendCallback(() =>
            {
                transform.localScale = Vector3.zero;
                if (audioInstant != null)
                {
                    audioInstant.clip = clipShowHide;
                    audioInstant.Play();
                }

                if (lightning != null && lightning.gameObject.activeSelf)
                {
                    lightning.Play();
                }
                if (smoke != null && smoke.gameObject.activeSelf)
                {
                    smoke.Play();
                }
            });
            // ShowTime is 0, so the beam jumps to full size; the whole run takes 0 + 2 + 0.1 = 2.1
            // seconds, the value of AnimTime.
            _seq.Append(transform.DOScale(new Vector3(maxScaleX, maxScaleX, _maxScaleZ), ShowTime).SetEase(showCurve));
            _seq.AppendInterval(KeepTime);
            _seq.AppendCallback(() =>
            {
                if (audioInstant != null)
                {
                    audioInstant.clip = clipShowHide;
                    audioInstant.Play();
                }
                if(lightning != null && lightning.gameObject.activeSelf)
                {
                    lightning.Stop();
                }
                if (smoke != null && smoke.gameObject.activeSelf)
                {
                    smoke.Stop();
                }
            });
            // X and Y go to 0 while Z keeps the length, so the beam narrows instead of shortening.
            _seq.Append(transform.DOScale(new Vector3(0, 0, _maxScaleZ), HideTime).SetEase(hideCurve));
            _seq.Play();
            UnitsAudioHelper.PlayClip("AirbaseLaserFire", barrel.muzzleTrans.position);
        }

        [InspectorButton("停止")]
        public void StopShot()
        {
            // Passing false kills the sequence without completing it, so the OnComplete that
            // returns the laser to the pool is skipped.
            _seq.Kill(false);
        }
    }
}
