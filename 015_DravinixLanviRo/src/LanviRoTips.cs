/*
 * A short-lived tip popup that keeps at most one instance showing through a static reference.
 * SetContent destroys any other tip still on screen, takes over the static slot, shows the message
 * and closes itself after 2 seconds. Calling SetContent again on the same instance restarts that
 * timer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix.LanviRo
{
    public class LanviRoTips : LanviRoBasePage
    {
        /// <summary>
        /// The tip showing right now. TipHide clears it, but only if it still points at the
        /// instance that is closing.
        /// </summary>
        private static LanviRoTips _lanviRoTips = null;
        
        public Text content;
        private Coroutine _tipHideCoroutine;
        
        public void SetContent(string msg)
        {
            Debug.Log("LanviRoTips : " + msg);
            // 如果已有旧实例且不是自己，销毁旧实例
            if (_lanviRoTips != null && _lanviRoTips != this)
            {
                if (_lanviRoTips._tipHideCoroutine != null)
                {
                    StopCoroutine(_lanviRoTips._tipHideCoroutine);
                    _lanviRoTips._tipHideCoroutine = null;
                }
                // Destroying the old tip's GameObject also stops any coroutines still running on
                // it.
                Object.Destroy(_lanviRoTips.gameObject);
            }

            _lanviRoTips = this;
            // Calling again on the same instance restarts the 2-second timer instead of adding a
            // second one.
            if (_tipHideCoroutine != null)
            {
                StopCoroutine(_tipHideCoroutine);
                _tipHideCoroutine = null;
            }
            if (content == null)
            {
                Debug.LogWarning("LanviRoTips: content 未绑定。");
            }
            else
            {
                content.text = msg;
            }
            _tipHideCoroutine = StartCoroutine(TipHide(2));
        }

        private IEnumerator TipHide(int countdownTime)
        {
            yield return new WaitForSeconds(countdownTime);
            Close();

            // A newer tip may already hold the slot, and this check keeps it from being cleared.
            if (_lanviRoTips == this)
            {
                _lanviRoTips = null;
            }
            _tipHideCoroutine = null;
        }
    }
}
