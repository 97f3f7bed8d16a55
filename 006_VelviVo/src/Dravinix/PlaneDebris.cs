/*
 * Moves a pooled debris particle object along a decelerating arc, then fades it and returns it to
 * the pool. StartMove records the launch velocity and picks size, vertical deceleration and
 * lifetime by whether the debris belongs to the player. Update then works out the position from
 * elapsed time each frame. Once the lifetime passes, a coroutine fades the particles' start alpha
 * to zero, waits one second and unspawns the object. OnEnable restores full alpha when the pool
 * reuses it.
 */
using UnityEngine;

namespace Dravinix
{
    public class PlaneDebris : MonoBehaviour
    {
        private float alpha = 1f;
        private bool isMoving;
        private float sustain = 1f;
        private float startTime;
        private const float horizAcc = 1.2f;
        private float vertAcc;
        private Vector2 startHorizDir = Vector2.one;
        private Vector3 currentSpeed = Vector3.zero;
        private string poolName = string.Empty;

        private ParticleSystem[] particleSystemArr;
        /// <summary>
        /// Original start sizes are cached in Awake, so SetSize scales from them on each spawn
        /// instead of compounding earlier scales.
        /// </summary>
        private float[] initStartSizeArr;
        private bool isDestroying;
        private float startHorizSpeed;
        private float startVertSpeed;

        private void Awake()
        {
            InitData();
        }

        private void OnEnable()
        {
            // Reset on each enable so a reused instance starts opaque and can schedule its fade
            // again.
            isDestroying = false;
            alpha = 1f;
            SetAlpha(alpha);
        }

        private void InitData()
        {
            particleSystemArr = GetComponentsInChildren<ParticleSystem>();
            if (particleSystemArr != null)
            {
                initStartSizeArr = new float[particleSystemArr.Length];
                for (int i = 0; i < particleSystemArr.Length; i++)
                {
                    initStartSizeArr[i] = particleSystemArr[i].startSize;
                }
            }
        }

        public void StartMove(string poolName, Vector3 startSpeed, bool isOnPlayer)
        {
            this.poolName = poolName;
            isMoving = true;
            startTime = Time.time;
            startVertSpeed = startSpeed.y;
            var horizSpeed = new Vector2(startSpeed.x, startSpeed.z);
            startHorizSpeed = horizSpeed.magnitude;
            startHorizDir = horizSpeed.normalized;
            // Player debris slows vertically faster (10 against 8), is larger, and vanishes sooner
            // (2 to 2.2 s against 2.6 to 3.2 s).
            if (isOnPlayer)
            {
                vertAcc = 10;
                SetSize(UnityEngine.Random.Range(1f, 2f));
                sustain = UnityEngine.Random.Range(2f, 2.2f);
            }
            else
            {
                vertAcc = 8;
                SetSize(UnityEngine.Random.Range(0.8f, 1.2f));
                sustain = UnityEngine.Random.Range(2.6f, 3.2f);
            }
        }

        private void Update()
        {
            if (!isMoving)
            {
                return;
            }
            // Speeds are computed from elapsed time, not accumulated. With launch velocity (3, 5,
            // 4), the horizontal speed of 5 along (0.6, 0.8) becomes 3.8 after one second, and
            // player debris vertical speed goes from 5 to 5 - 10 = -5.
            float progress = Time.time - startTime;
            Vector2 horizSpeed = (startHorizSpeed - horizAcc * progress) * startHorizDir;
            currentSpeed.x = horizSpeed.x;
            currentSpeed.z = horizSpeed.y;
            currentSpeed.y = startVertSpeed - vertAcc * progress;
            transform.Translate(currentSpeed * Time.deltaTime, Space.World);
            transform.rotation = Quaternion.LookRotation(currentSpeed);
            // isDestroying stops the fade coroutine from being started again on every later frame.
            if (!isDestroying && progress > sustain)
            {
                StartCoroutine("StartDestroy");
            }
        }

        private System.Collections.IEnumerator StartDestroy()
        {
            isDestroying = true;
            // Alpha drops 0.5 per second, so fading from 1 takes about two seconds before the
            // one-second wait and the unspawn.
            while (alpha >= 0)
            {
                alpha -= 0.5f * Time.deltaTime;
                SetAlpha(alpha);
                yield return Yielders.EndOfFrame;
            }
            yield return Yielders.GetWaitForSeconds(1F);
            isMoving = false;
            isDestroying = false;
            PoolManager.Inst.Unspawn(poolName, gameObject);
        }

        private void SetAlpha(float alpha)
        {
            if (particleSystemArr == null) return;
            for (int i = 0; i < particleSystemArr.Length; i++)
            {
                Color col = particleSystemArr[i].startColor;
                col.a = alpha;
                particleSystemArr[i].startColor = col;
            }
        }

        private void SetSize(float sizeScale)
        {
            if (particleSystemArr == null) return;
            for (int i = 0; i < particleSystemArr.Length; i++)
            {
                particleSystemArr[i].startSize = initStartSizeArr[i] * sizeScale;
            }
        }
    }
}
