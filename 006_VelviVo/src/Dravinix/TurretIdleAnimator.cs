/*
 * Plays a looping idle sway on a turret and its barrel with DOTween. Init supplies the two
 * transforms. BeginAnim starts a sequence that rotates both at once, waits a random idle interval,
 * and then schedules the next sway from its completion callback, switching the turret's yaw side
 * each cycle. CloseAnim sets a stop flag, kills the running sequence and tweens both parts back to
 * zero rotation.
 */
using DG.Tweening;
using UnityEngine;

namespace Dravinix
{
    public class TurretIdleAnimator : MonoBehaviour
    {
        public Vector2 idleIntervalRange = new Vector2(5f, 15f);
        public Vector2 turretAngleRange = new Vector2(5f, 10f);
        public Vector2 barrelAngleRange = new Vector2(3f, 6f);
        public Vector2 turretRotateTimeRange = new Vector2(0.8f, 1.5f);
        public Vector2 barrelRotateTimeRange = new Vector2(0.6f, 1.2f);
        public float rotateResetDuration = 0.5f;
        public Transform Turret => _turret;
        public Transform Barrel => _barrel;
        private Transform _turret;
        private Transform _barrel;
        private Sequence _sequence;
        private bool _closeAnim = false;
        private int _playCount = 0;
        private int _fireCount = 0;

        public void Init(Transform turret, Transform barrel)
        {
            _turret = turret;
            _barrel = barrel;
        }

        private void PlayAnim()
        {
            if (_closeAnim)
            {
                return;
            }
            ClearTweeningThings();
            _playCount++;
            // Odd counts give a negative yaw and even counts a positive one, so the first sway
            // after BeginAnim (count 1) goes to between -10 and -5 degrees with the defaults. The
            // barrel always pitches to a negative angle.
            float turretAngle = _playCount % 2 == 0 ? UnityEngine.Random.Range(turretAngleRange.x, turretAngleRange.y) : UnityEngine.Random.Range(-turretAngleRange.y, -turretAngleRange.x);
            float barrelAngle = UnityEngine.Random.Range(-barrelAngleRange.y, -barrelAngleRange.x);
            Sequence sequence = _sequence = DOTween.Sequence().SetAutoKill(true);
            if (_turret)
            {
                _sequence.Join(_turret.DOLocalRotate(new Vector3(0, turretAngle, 0), UnityEngine.Random.Range(turretRotateTimeRange.x, turretRotateTimeRange.y)));
            }
            if (_barrel)
            {
                _sequence.Join(_barrel.DOLocalRotate(new Vector3(barrelAngle, 0, 0), UnityEngine.Random.Range(barrelRotateTimeRange.x, barrelRotateTimeRange.y)));
            }
            _sequence.AppendInterval(UnityEngine.Random.Range(idleIntervalRange.x, idleIntervalRange.y)).OnComplete(() =>
            {
                if (!_closeAnim)
                {
                    PlayAnim();
                }
            }).OnKill(() => { if (_sequence == sequence) _sequence = null;}).Play();
        }

        private void ClearTweeningThings()
        {
            _sequence?.Kill();
            StopAllCoroutines();
        }

        [InspectorButton]
        public void BeginAnim()
        {
            // A running sequence blocks a restart, so repeated calls do not stack loops.
            if (_sequence == null)
            {
                _playCount = 0;
                _closeAnim = false;
                PlayAnim();
            }
        }

        [InspectorButton]
        public void CloseAnim()
        {
            // Set before killing so that no completion callback can schedule another sway; the
            // reset tweens below are not stored in _sequence.
            _closeAnim = true;
            ClearTweeningThings();
            if (_turret != null)
            {
                _turret.DOLocalRotate(Vector3.zero, rotateResetDuration);
            }
            if (_barrel != null)
            {
                _barrel.DOLocalRotate(Vector3.zero, rotateResetDuration);
            }
        }
    }
}
