/*
 * Spins its transform about Forward at Speed degrees per second, restarting from -90 degrees about
 * Z on each enable. GetLapUseTime gives seconds per turn, for example 36 for Speed 10.
 */
using UnityEngine;

namespace Dravinix.LanviRo
{
    public class LoadingRotate : MonoBehaviour
    {
        public float Speed = 10;
        public Vector3 Forward = new Vector3(0, 0, 1);

        private void OnEnable()
        {
            transform.localEulerAngles = new Vector3(0, 0, -90);
        }

        private void Update()
        {
            transform.Rotate(Speed * Time.deltaTime * Forward);
        }

        public float GetLapUseTime()
        {
            if (Speed == 0)
            {
                return float.MaxValue;
            }

            return 360 / Speed;
        }
    }
}
