/*
 * Shows an in-game bubble with a title, a message and, when a countdown delegate is supplied, a
 * remaining-time line refreshed about once a second. OnBringIn reads the direction and calls
 * OnRefresh, which reads the texts and the delegate and sets IgnoreTime to decide whether Update
 * does any work. Update polls the delegate and hides the bubble once it reports zero or less.
 */
using System;
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PlaneBuffInGameBubble : AbstractBubble
    {
        /// <summary>
        /// Supplies the remaining seconds; set in OnRefresh and dropped in OnDismiss.
        /// </summary>
        private Func<int> countDownFunc;
        /// <summary>
        /// Real time of the last label update; it starts at 0, so the first Update after the first
        /// second of runtime refreshes at once.
        /// </summary>
        private float lastUpdateTime;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        private readonly Property<string> _privateMsgProperty = new Property<string>();
        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value, false); }
        }
        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }
        private readonly BoolProperty _privateIgnoreTimeProperty = new BoolProperty();
        public bool IgnoreTime
        {
            get { return _privateIgnoreTimeProperty.GetValue(); }
            set { _privateIgnoreTimeProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            _direction = Param.TryPopGet("direction", BubbleDirection.Top);
            OnRefresh();
        }
        public override void OnRefresh()
        {
            base.OnRefresh();
            Title = Param.TryPopGet("title", string.Empty);
            Msg = Param.TryPopGet("msg", string.Empty);
            countDownFunc = Param.TryPopGet<Func<int>>("countDownFunc", null);
            // With no delegate there is no time line, and Update returns immediately.
            IgnoreTime = countDownFunc == null;
        }
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            countDownFunc = null;
        }

        private void Update()
        {
            if (IgnoreTime)
                return;
            float now = Time.realtimeSinceStartup;
            // Throttles to roughly one refresh per second of real time, which Time.timeScale does
            // not affect.
            if (lastUpdateTime + 1 < now)
            {
                int? countDown = countDownFunc?.Invoke();

                // The delegate can be null here if OnDismiss cleared it while IgnoreTime is still
                // false; that case hides the bubble just like an expired countdown.
                if (countDown == null || countDown <= 0)
                {
                    Hide();
                    return;
                }
                
                LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime((double)countDown.Value);
                lastUpdateTime = now;
            }
        }
    }
}
