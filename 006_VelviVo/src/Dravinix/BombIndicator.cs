/*
 * Shows a lock-on marker that glides toward a target position and changes color by state. Awake
 * gives each renderer its own material copy, so the color writes in SetLaunchState and
 * SetFireIdAndLock change only this marker. SetFireIdAndLock marks the marker locked with a
 * positive FireId and shows it. SetUnLock, or the delayed SetUnLockDelay, clears FireId and hides
 * it. Update eases the transform toward TargetPos every frame, and UpdatePosition moves that goal.
 */
using DG.Tweening;
using UnityEngine;

namespace Dravinix
{
    public class BombIndicator : MonoBehaviour
    {
        public int FireId;
        public SpriteRenderer SpriteRenderer;

        /// <summary>
        /// 子圆圈，动态delay消失效果UI
        /// </summary>
        public SpriteRenderer ChildCircle;
        public float smoothTime = 0.3f;

        /// <summary>
        /// Goal that Update eases toward; SetFireIdAndLock sets it to the same point as the
        /// transform so the marker does not slide.
        /// </summary>
        public Vector3 TargetPos;

        /// <summary>
        /// SmoothDamp's running velocity, carried from frame to frame through the ref argument.
        /// </summary>
        private Vector3 velocity = Vector3.zero;
        /// <summary>
        /// Any positive FireId counts as locked; 0 or a negative id does not.
        /// </summary>
        public bool InLock
        {
            get { return FireId > 0; }
        }

        private void OnValidate()
        {
            SpriteRenderer = transform.GetComponent<SpriteRenderer>();
        }

        private void Awake()
        {
            if (SpriteRenderer == null)
            {
                SpriteRenderer = transform.GetComponent<SpriteRenderer>();
            }
            // Copying before any SetColor call keeps color changes off the shared material;
            // SetLaunchState(false) below writes into these copies.
            SpriteRenderer.material = new Material(SpriteRenderer.material);
            if (ChildCircle != null)
            {
                ChildCircle.material = new Material(ChildCircle.material);
            }
            SetLaunchState(false);
        }

        public void UpdatePosition(Vector3 pos)
        {
            TargetPos = pos;
        }

        private void Update()
        {
            transform.position = Vector3.SmoothDamp(transform.position, TargetPos, ref velocity, smoothTime);
        }

        /// <summary>
        /// 锁定显示状态标识，并开始计时解除显示时间
        /// </summary>
        /// <param name="fireId"></param>
        public void SetFireIdAndLock(int fireId,Vector3 pos)
        {
            FireId = fireId;
            transform.position = pos;
            gameObject.SetActive(true);
            var signalColor = new Color32(241, 241, 3, 255);
            SpriteRenderer.material.SetColor("_Color", signalColor);
            SpriteRenderer.material.SetColor("_lineColor", signalColor);
            if (ChildCircle != null)
            {
                ChildCircle.gameObject.SetActive(false);
            }
            TargetPos = pos;
            // The lock clears itself after 20 seconds unless SetUnLock runs first. A later lock
            // before then replaces the earlier timer.
            CancelInvoke(nameof(SetUnLockDelay));
            Invoke(nameof(SetUnLockDelay), 20);
        }

        public void SetUnLock()
        {
            FireId = 0;
            gameObject.SetActive(false);
        }

        public void SetUnLockDelay()
        {
            // Skips the hide when the marker was already unlocked before the timer fired.
            if(!InLock) return;
            
            SetUnLock();
        }

        public void SetLaunchState(bool state)
        {
            // true gives an opaque color, false a grey at alpha 200 of 255; unlike
            // SetFireIdAndLock, this also colors the child circle.
            Color32 normalColor = state ? new Color32(162, 227, 231, 255) : new Color32(215, 215, 215, 200);
            SpriteRenderer.material.SetColor("_Color", normalColor);
            SpriteRenderer.material.SetColor("_lineColor", normalColor);
            if (ChildCircle != null)
            {
                ChildCircle.material.SetColor("_Color", normalColor);
                ChildCircle.material.SetColor("_lineColor", normalColor);
            }
        }

        private void OnDestroy()
        {
            CancelInvoke();
        }

        [InspectorButton("")]
        public void Test()
        {
            SetFireIdAndLock(0,transform.position);
        }
    }
}
