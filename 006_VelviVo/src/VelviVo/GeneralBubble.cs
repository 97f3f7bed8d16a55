/*
 * A reusable bubble that shows a title and a message, both read from the show parameters. It can
 * also refresh the message once per second from a supplied function and hide itself after an
 * optional duration. OnBringIn resets the Unity invoke timers, reads the parameters and starts the
 * timers. RefreshPerSec runs on the repeating timer. OnDismiss stops the timers, fires the
 * one-shot hide callback and clears it.
 */
using System;
using Dravinix.Singleton;

namespace VelviVo
{
    public class GeneralBubble : AbstractBubble
    {
        #region bindings
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value); }
        }

        public bool AlignLeft 
        {
            get { return _privateAlignLeftProperty.GetValue(); }
            set { _privateAlignLeftProperty.SetValue(value); }
        }
        
        protected readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.BoolProperty _privateAlignLeftProperty = new UIBinding.BoolProperty();
        #endregion

        /// <summary>
        /// Default auto-hide delay in seconds. It is only replaced when a "duration" parameter
        /// arrives, and the new value is kept for later showings.
        /// </summary>
        private float _duration = 3f;
        private Func<string> _getMsgFunc;

        private Action _onHide;
        

        #region override methods
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Stops any refresh or hide timer left from an earlier showing before new ones are
            // scheduled.
            CancelInvoke();
            AutoHide = true;
		  	Title = Param.TryPopGet("title", string.Empty);
            Msg = Param.TryPopGet("msg", string.Empty);
            AlignLeft = Param.TryPopGet("alignLeft", false);
            // When set, this function drives the message text. A null or empty result closes the
            // bubble (see RefreshPerSec).
            _getMsgFunc = Param.TryPopGet("getMsgFunc", (Func<string>) null);

            if (_getMsgFunc != null)
            {
                // No initial delay, so the first refresh runs right away and then repeats every
                // second.
                InvokeRepeating(nameof(RefreshPerSec), 0, 1);
            }

            _onHide = Param.TryPopGet("onHide", (Action) null);
		  	_direction = Param.TryPopGet("direction", BubbleDirection.LeftDown);
		  	// Without a "duration" entry no timed Hide is scheduled here. Convert.ToSingle accepts
		  	// an int or a double value, so 5 becomes 5f.
		  	if (Param.ContainsKey("duration")) 
		  	{
                _duration = Convert.ToSingle(Param.TryPopGet("duration", _duration));
		  		Invoke("Hide", _duration);
		  	}
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
            // The callback runs at most once per showing because it is cleared right after.
            _onHide?.Invoke();
            _onHide = null;
            _getMsgFunc = null;
        }

        public void RefreshPerSec()
        {
            if (_getMsgFunc != null)
            {
                var msg = _getMsgFunc.Invoke();
                if (string.IsNullOrEmpty(msg))
                {
                    OnTapClose();
                }
                else
                {
                    Msg = msg;
                }
            }
        }
        #endregion
    }
}
